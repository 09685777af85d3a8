// The start: plays the engine's part and no more. It starts the game-server stand-in at the
// address that settings.json names, says which root objects each scene holds, loads "Splash"
// and runs frames until the game quits or the frame count given on the command line runs out.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using Bravavia;
using Bravavia.Arena;
using Newtonsoft.Json;
using Sfs2X.Requests;
using Sfs2X.Server;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.Cameras;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
            GameServer server = StartServer();
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
            SceneManager.LoadScene("Splash");
            Engine.Run(frames, () => Application.isQuitting);
            server.Stop();
            return 0;
        }

        /// <summary>The game-server stand-in, on the host and port that settings.json in the jsons bundle names, with the Menu room.</summary>
        public static GameServer StartServer()
        {
            string bundle = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "AssetBundles", "jsons"));
            string settingsJson = bundle.Split("@@asset ").First(a => a.StartsWith("settings.json")).Substring("settings.json".Length);
            var settings = JsonConvert.DeserializeObject<Bravavia.Serializable.Settings>(settingsJson);
            GameServer server = GameServer.Start(settings.host, settings.port);
            // The zone's lobby room, which the login joins.
            server.CreateRoom(new RoomSettings("Menu"));
            return server;
        }
    }

    /// <summary>
    /// The scenes: the root objects each holds and the components they carry. The engine wires
    /// their serialized fields.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        }

        static void Build(string scene)
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            switch (scene)
            {
                case "Splash":
                    new GameObject("SFSManager", typeof(SFSManager), typeof(FacebookManager), typeof(LoginManager), typeof(NotificationManager));
                    new GameObject("AssetBundlesLoader", typeof(AssetBundlesLoader), typeof(Splash));
                    break;
                case "ToMenu":
                    new GameObject("ToMainMenu", typeof(ToMainMenu));
                    break;
                case "Login":
                    new GameObject("Login", typeof(Login));
                    break;
                case "Menu":
                    BuildMenu();
                    break;
                // The loading screen before a battle, which loads "Arena".
                case "ChargeArena":
                    new GameObject("ChargeArena", typeof(ChargeArena));
                    break;
                case "Arena":
                    BuildArena();
                    break;
            }
        }

        /// <summary>
        /// The battle: the ground, the five checkpoints with their turrets, the other players'
        /// avatars waiting as templates, the camera rig over my avatar, the HUD and the managers.
        /// </summary>
        static void BuildArena()
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Sounds", typeof(UIFXManager), typeof(AudioMixerManager));
            // The battle's music: its sources hold their tracks, missing art here.
            Root<ArenaSoundTrack>(music => { foreach (AudioSource track in music.GetComponentsInChildren<AudioSource>(true)) track.clip = new AudioClip { name = track.name }; });
            new GameObject("HashIDs", typeof(HashIDs));
            new GameObject("TimeManager", typeof(TimeManager));
            // The ground the avatars walk on, 100 units wide, its top at y = 0.
            var ground = new GameObject("Ground", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Ground") };
            ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            ground.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
            Root<UIManager>(ui =>
            {
                foreach (string field in new[] { "skillsButon", "numberCD", "skillsButonShadow", "cancelButton", "selectionsSkills" }) Many(ui, field, 18);
                Many(ui, "skillsButonPosition", 6);
                foreach (string field in new[] { "checkpoints", "turrets", "checkpointsMSM", "checkpointsEnd", "checkpointsEndConqquer" }) Many(ui, field, 5);
                Icons(ui, 1, "battleInfoButton", "rewardImageContainer", "rewardTypeImageContainer");
                Icons(ui, 2, "videoAdButton");
                Add(ui, "videoAdButton/Text", typeof(Text));
                Hide(ui, "finalScreen", "popUpVictory", "respawnMessage", "exitPopUP", "AfkCanvas", "WaitingForPlayrsSpiner", "battleInfoCanvas",
                    "tutorialContainer", "warnigTextConatainer", "sniper", "critical", "messageInGame", "messageInGameMiniMAp", "checkpointsMSM",
                    "selectButtonMessage", "selectionsSkills", "cancelButton", "skillsButon", "skillsButonShadow", "checkpoints", "turrets",
                    "shareVirtcoinsIcon", "logoPelvilio", "storeImage", "shareDescription", "battleInfoItem");
            });
            Root<MessageInGameButton>(m => { });
            Root<ArenaTutorialManager>(m => Hide(m, "abilityHand"));
            Root<PlayersManager>(players =>
            {
                Many(players.transform.Find("checkpointsManager").GetComponent<CheckpoinManager>(), "captureBars", 5);
                var checkpoints = new CheckpointTurret[5];
                for (int i = 0; i < 5; i++)
                {
                    // In a ring 8 units from the centre; hidden until the server spawns them.
                    var point = Add(players, "Checkpoint" + (i + 1), typeof(BoxCollider), typeof(NavMeshObstacle), typeof(Animator), typeof(AudioSource));
                    point.transform.position = Quaternion.Euler(0, 72 * i, 0) * new Vector3(0, 0, 8);
                    point.GetComponent<BoxCollider>().size = new Vector3(2, 3, 2);
                    point.GetComponent<BoxCollider>().center = new Vector3(0, 1.5f, 0);
                    checkpoints[i] = point.AddComponent<CheckpointTurret>();
                    Add(checkpoints[i], "turretscanvas", typeof(Canvas)).SetActive(false);
                    point.SetActive(false);
                }
                Replace(players, "turretChck", checkpoints);
                var prefabs = Add(players, "Prefabs");
                prefabs.SetActive(false);
                Replace(players, "strikerNetPlayer", NetPlayer(prefabs, "Striker", typeof(NetPlayers)));
                Replace(players, "fixerNetPlayer", NetPlayer(prefabs, "Fixer", typeof(FixerSkills)));
                Replace(players, "gunnerNetPlayer", NetPlayer(prefabs, "Gunner", typeof(GunnerSkills)));
                // The camera looks straight down on my avatar from 20 units up.
                Transform pivot = Add(players.transform.Find("cameraFollow").GetComponent<FreeLookCam>(), "Pivot").transform;
                pivot.localRotation = Quaternion.Euler(90, 0, 0);
                Camera camera = Camera.main;
                camera.transform.SetParent(pivot, false);
                camera.transform.localPosition = new Vector3(0, 0, -20);
                camera.orthographic = true;
                camera.orthographicSize = 6;
            });
            new GameObject("ArenaNetManager", typeof(ArenaNetManager));
        }

        /// <summary>Another player's avatar of a type, as the scene keeps it to copy: its presenter, effects and sounds, upright collider.</summary>
        static GameObject NetPlayer(GameObject prefabs, string type, Type presenter)
        {
            var avatar = Add(prefabs.transform, type + "NetPlayer", typeof(Animator), typeof(AudioSource), typeof(NavMeshObstacle), typeof(CapsuleCollider),
                Type.GetType("Bravavia." + type + "Avatar, Game"), typeof(NetworkTransformReceiver),
                Type.GetType("Bravavia.Arena." + type + "ParticlesFX, Game"), Type.GetType("Bravavia.Arena." + type + "FXSound, Game"), presenter);
            avatar.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            Add(avatar.transform, "netCanvas", typeof(Canvas));
            Hide(avatar.GetComponent<NetPlayers>(), "messageIcon", "seleccion", "allySelecion");
            return avatar;
        }

        static void BuildMenu()
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Map", typeof(BravaviaGOMap));
            new GameObject("MapAvatar", typeof(BravaviaMoveAvatar));
            new GameObject("StaticBar", typeof(StaticBar));
            new GameObject("BackButton", typeof(Button), typeof(BackButton));
            new GameObject("Condor", typeof(Condor_01));
            new GameObject("Sounds", typeof(SoundGUIManager), typeof(UIFXManager), typeof(AudioMixerManager));
            new GameObject("MenuSoundTrack", typeof(AudioSource), typeof(MenuSoundTrack));
            new GameObject("ChatManager", typeof(ChatManager));
            Root<Chat>(chat =>
            {
                Icons(chat, 1, "deployButton");
                foreach (string part in new[] { "Name", "Time" }) Add(chat, "standarMessage/" + part, typeof(Text));
                Add(chat, "standarMessage/Message", typeof(TextMeshProUGUI));
                Add(chat, "standarMessage/ReportButton", typeof(Button));
                for (int i = 0; i < 3; i++) Add(chat, "chatButton" + i + "/NewMSMIcon");
            });
            Root<MatchmakingManager>(m => Children<Text>(m, 1, "cancelButton"));

            Root<AvatarManager>(avatars => Serialized(avatars, "avatars", new[] {
                Add(avatars, "Striker", typeof(Animator), typeof(StrikerAvatar)), Add(avatars, "Fixer", typeof(Animator), typeof(FixerAvatar)),
                Add(avatars, "Gunner", typeof(Animator), typeof(GunnerAvatar)) }));

            var screens = new GameObject("ScreenManager");
            var menu = AddScreen<NewMenu>(screens, ScreenId.ConquestMap);
            Icons(menu, 1, "battle", "deployServerButton", "smithButton", "infoButton", "indicatorItem", "settingsButton");
            Icons(menu, 2, "menuButton");
            Legend(menu);
            ServerInfoIcons(menu);
            Icons(AddScreen<MainMenu>(screens, ScreenId.Menu), 1, "quickBattleButton", "conquestButton", "settingsButton");
            var settings = AddScreen<Bravavia.Settings>(screens, ScreenId.Settings);
            Icons(settings, 1, "tutorialButton");
            AddScreen<Tutorial>(screens, ScreenId.Tutorial);
            new GameObject("Audio", typeof(VideoPlayer)).transform.SetParent(settings.transform.Find("unityVideoPlayer"), false);
            AddScreen<ScreenCredits>(screens, ScreenId.ScreenCredits);
            AddScreen<MyAccounts>(screens, ScreenId.MyAccount);
            AddScreen<ChangePasswordScreen>(screens, ScreenId.ChangePasswordScreen);
            Icons(AddScreen<CustomizeAvatar>(screens, ScreenId.Customize, "Screen_Customize"), 2, "headButton", "torsoButton", "handsButton", "legsButton", "weaponButton", "bodyColorButton");
            var abilities = AddScreen<SelectAbilities>(screens, ScreenId.SelectAbilities);
            Row(abilities, "abilityItem", "abilitiesList");
            AddScreen<FactionCreateJoin>(screens, ScreenId.FactionCreateJoin);
            Icons(AddScreen<SearchFaction>(screens, ScreenId.SearchFaction), 1, "BtnSearch");
            // The faction screens' pop-ups go under CanvasOverlay and find the faction screen by its name.
            new GameObject("CanvasOverlay", typeof(Canvas));
            var faction = AddScreen<MyFaction>(screens, ScreenId.MyFaction, "ScreenMyFaction");
            Icons(faction, 1, "smithButton", "ImageVC", "ImagePC");
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Icons(Prefab<DonatePopUp>(prefabs, faction, "PopUpDonate"), 1, "VCLogo");
            Prefab<LiderOptionsPopUp>(prefabs, faction, "PopUpOptionsLider");
            Prefab<BannTransPopUp>(prefabs, faction, "PopUpBannearTransfer");
            Prefab<PopUp_AprovalsReject>(prefabs, faction, "PopUpAprovalsInvites");
            // The avatar carousel: its tabs in their group, each list in the scroll container it toggles, the rows it copies.
            var selectAvatar = AddScreen<SelectAvatar>(screens, ScreenId.SelectAvatar);
            Icons(selectAvatar, 1, "smithButton", "leftArrow", "rigthArrow");
            var tabs = Under(selectAvatar, "tabs", typeof(ToggleGroup), "skillsTab", "itemsTab").GetComponent<ToggleGroup>();
            foreach (Toggle tab in tabs.GetComponentsInChildren<Toggle>(true)) tab.group = tabs;
            Under(selectAvatar, "skillsContainer", typeof(ScrollRect), "skillsTable");
            Under(selectAvatar, "itemsContainer", typeof(ScrollRect), "itemsList");
            Add(Prefab<Image>(prefabs, selectAvatar, "skillItem"), "Lock", typeof(Image));
            Prefab<ConsumableItem>(prefabs, selectAvatar, "consumableItem");
            AddScreen<BattleMenu>(screens, ScreenId.MatchMenu);
            AddScreen<Matchmaking>(screens, ScreenId.Matchmaking);
            AddScreen<CreatePrivateMatch>(screens, ScreenId.CreatePrivateMatch);
            AddScreen<JoinPrivateMatch>(screens, ScreenId.JoinPrivateMatch);
            Icons(AddScreen<PrivateMatchLobby>(screens, ScreenId.PrivateMatchLobby), 3, "team1Container", "team2Container");
            AddScreen<ViewServerLocationMap>(screens, ScreenId.ViewServerLocationMap);
            var armor = AddScreen<ShopArmor>(screens, ScreenId.ShopArmor);
            Row(armor, "armorGroupItem", "armorGroupList");
            Row(armor, "armorColorItem", "armorColorList");
            Tabs(armor, "armorToggle");
            Tabs(AddScreen<ShopAvatar>(screens, ScreenId.ShopAvatars, "ScreenShopAvatars"), "avatarsToggle");
            var software = AddScreen<ShopSoftware>(screens, ScreenId.ShopSoftware);
            Row(software, "softwareItem", "softwareList");
            Tabs(software, "softwareToggle");
            var premium = AddScreen<ShopPremium>(screens, ScreenId.ShopPremium);
            Add(premium, "storeItem", typeof(VirtcoinsStoreItem));
            Group(premium, "premiumTabs", "virtcoinsToggle", "serversToggle");
            Tabs(premium, "premiumToggle");
            // The player's servers: the list with a server's details and the totals, editing one, deploying one.
            var myServers = AddScreen<MyServers>(screens, ScreenId.MyServers);
            Icons(myServers, 1, "smithButton", "infoButton");
            ServerInfoIcons(myServers);
            Add(myServers, "InfoGralServer", typeof(InfoGralServers)).SetActive(false);
            ListRow(Prefab<ServerItem>(prefabs, myServers, "serverItem"), Add(myServers, "serversList", typeof(ToggleGroup)).GetComponent<ToggleGroup>());
            AddScreen<MyServerEdit>(screens, ScreenId.MyServerEdit);
            var serverMap = AddScreen<MyServerMap>(screens, ScreenId.MyServerMap);
            Add(serverMap, "Camera", typeof(Camera), typeof(GoShared.GOOrbit));
            Icons(serverMap, 1, "shopButton");
            ListRow(Prefab<PurchasedServerItem>(prefabs, serverMap, "purchasedServerItem"), Add(serverMap, "purchasedServersList", typeof(ToggleGroup)).GetComponent<ToggleGroup>());
            // The conquest lobby keeps the older lobby's name, by which its player card finds it.
            var lobby = AddScreen<ConquestMatchLobby>(screens, ScreenId.ConquestMatchLobby, "ScreenServerUnderAttack");
            foreach (string team in new[] { "teamAttackerContainer", "teamDefenderContainer" })
                foreach (string list in new[] { "/players", "/reserve" }) Add(lobby, team + list, typeof(VerticalLayoutGroup));
            Prefab<PlayerItem>(prefabs, lobby, "playerItemPrefab");
            Prefab<CheckItem>(prefabs, lobby, "checkPointPrefab");
            Prefab<PopUpInfoServerUnderAttack>(prefabs, lobby, "PopUpInfoServerUnderAttack");
            // The older map, which the older main menu opens.
            var conquest = AddScreen<ConquestMap>(screens, ScreenId.Conquest);
            Icons(conquest, 1, "deployServerButton", "infoButton", "smithButton", "indicatorItem");
            Legend(conquest);
            ServerInfoIcons(conquest);
            screens.AddComponent<ScreenManager>();
        }

        /// <summary>A root object with the component, whose children are set up before it wakes.</summary>
        static void Root<T>(Action<T> setup) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            setup(go.AddComponent<T>());
            go.SetActive(true);
        }

        /// <summary>A screen, hidden until ScreenManager shows it, with its Id set as the scene sets it.</summary>
        static T AddScreen<T>(GameObject screens, ScreenId id, string name = null) where T : Bravavia.Screen
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            go.transform.SetParent(screens.transform, false);
            var screen = go.AddComponent<T>();
            Serialized(screen, "id", id);
            return screen;
        }

        /// <summary>A prefab with the component for the owner's field; prefabs wait out of play under a hidden root.</summary>
        static T Prefab<T>(GameObject prefabs, Component owner, string field) where T : Component
        {
            var prefab = Add(prefabs.transform, field, typeof(T)).GetComponent<T>();
            Serialized(owner, field, prefab.gameObject);
            return prefab;
        }

        /// <summary>A list row prefab: a toggle with its highlight graphic, in the list's toggle group.</summary>
        static void Row(Component owner, string item, string list)
        {
            Add(owner, item, typeof(Toggle)).GetComponent<Toggle>().graphic = Add(owner, item + "/Checkmark", typeof(Image)).GetComponent<Image>();
            Group(owner, list, item);
        }

        /// <summary>The named toggles in one toggle group, on the named child.</summary>
        static void Group(Component owner, string group, params string[] toggles)
        {
            var toggleGroup = Add(owner, group, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (string toggle in toggles) owner.transform.Find(toggle).GetComponent<Toggle>().group = toggleGroup;
        }

        /// <summary>A shop's tab bar, with the shop's own tab on and the icon images its code finds by their order.</summary>
        static void Tabs(Component shop, string tab)
        {
            var selector = Add(shop, "StoreSelector", typeof(StoreSelector)).GetComponent<StoreSelector>();
            string[] tabs = { "softwareToggle", "avatarsToggle", "weaponsToggle", "armorToggle", "premiumToggle" };
            Group(selector, "tabs", tabs);
            selector.transform.Find(tab).GetComponent<Toggle>().isOn = true;
            Icons(selector, 1, tabs);
            Icons(selector, 4, "videoRewardButton");
        }

        /// <summary>A serialized field's value, as the scene file gives it.</summary>
        static void Serialized(Component component, string field, object value)
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(component, value); return; }
            }
        }

        /// <summary>The objects of the fields, hidden until the code shows them.</summary>
        static void Hide(Component owner, params string[] fields)
        {
            foreach (string field in fields)
            {
                object value = null;
                for (Type type = owner.GetType(); value == null && type != null; type = type.BaseType)
                    value = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetValue(owner);
                foreach (UnityEngine.Object o in value as UnityEngine.Object[] ?? new[] { (UnityEngine.Object)value })
                    (o is Component c ? c.gameObject : (GameObject)o).SetActive(false);
            }
        }

        /// <summary>A field that the scene gives objects of its own, in place of those the engine wired.</summary>
        static void Replace(Component owner, string field, object value)
        {
            object wired = null;
            for (Type type = owner.GetType(); wired == null && type != null; type = type.BaseType)
                wired = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetValue(owner);
            foreach (UnityEngine.Object o in wired as UnityEngine.Object[] ?? new[] { (UnityEngine.Object)wired })
                UnityEngine.Object.DestroyImmediate(o is Component c ? c.gameObject : o);
            Serialized(owner, field, value);
        }

        /// <summary>An array field of as many children, named like it as the engine names wired ones, each carrying the element's component.</summary>
        static void Many(Component owner, string field, int count)
        {
            Type element = null;
            for (Type type = owner.GetType(); element == null && type != null; type = type.BaseType)
                element = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.FieldType.GetElementType();
            Array items = Array.CreateInstance(element, count);
            for (int i = 0; i < count; i++)
            {
                GameObject child = Add(owner, field + i);
                items.SetValue(element == typeof(GameObject) ? child : (object)(child.GetComponent(element) ?? child.AddComponent(element)), i);
            }
            Serialized(owner, field, items);
        }

        /// <summary>A map's legend: four rows (free, conquered, enemy, premium) that the code fills by their order.</summary>
        static void Legend(Component map) { Children<UnityEngine.UI.Extensions.TextPic>(map, 4, "infoContainer"); }

        /// <summary>The icons of a screen's server details panel.</summary>
        static void ServerInfoIcons(Component screen)
        {
            var serverInfo = screen.transform.Find("serverInfo").GetComponent<ServerInfo>();
            Icons(serverInfo, 1, "vcIcon", "pcIcon", "avatIcon");
            Icons(serverInfo, 2, "hackButton");
        }

        /// <summary>Named children moved under a new child carrying the component, which the code finds as their parent.</summary>
        static GameObject Under(Component owner, string parent, Type component, params string[] children)
        {
            var go = Add(owner, parent, component);
            foreach (string child in children) owner.transform.Find(child).SetParent(go.transform, false);
            return go;
        }

        /// <summary>A list row's toggle, with its highlight, in the list's toggle group.</summary>
        static void ListRow(Component row, ToggleGroup group)
        {
            row.gameObject.AddComponent<RectTransform>();
            row.gameObject.AddComponent<Image>();
            var toggle = row.gameObject.AddComponent<Toggle>();
            toggle.graphic = Add(row, "Checkmark", typeof(Image)).GetComponent<Image>();
            toggle.group = group;
        }

        /// <summary>Icon images under the named child objects, which the code finds by their order.</summary>
        static void Icons(Component owner, int count, params string[] children) { Children<Image>(owner, count, children); }

        static void Children<T>(Component owner, int count, params string[] children) where T : Component
        {
            foreach (string child in children)
                for (int i = 0; i < count; i++)
                    Add(owner, child + "/" + typeof(T).Name + i, typeof(T));
        }

        /// <summary>A child object at the path under the owner, carrying the components.</summary>
        static GameObject Add(Component owner, string path, params Type[] components)
        {
            Transform parent = owner.transform;
            foreach (string name in path.Split('/'))
            {
                Transform child = parent.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            foreach (Type type in components) parent.gameObject.AddComponent(type);
            return parent.gameObject;
        }
    }
}
