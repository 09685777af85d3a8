/*
 * Tests the avatar screens: customising armour and colour, choosing abilities within the computing
 * power, and browsing, deleting and battling from SelectAvatar. The login gives the starter
 * Striker with id 1, followed by any avatars built with Game.NewAvatar. Screen choices reach the
 * server as extension requests, and the tests record them through Game.Answer or
 * AddExtensionHandler closures. Each screen action is followed by Engine.Run, so replies and
 * screen changes are processed before anything is checked.
 */
using System.Linq;
using Bravavia;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AvatarTests
    {
        public AvatarTests()
        {
            Game.Start();
        }

        /// <summary>
        /// Five frames let the screen change finish before the cast. The cast throws if a different
        /// screen is current.
        /// </summary>
        static T Show<T>(ScreenId id) where T : Bravavia.Screen
        {
            ScreenManager.Instance.GoToScreen(id);
            Engine.Run(5);
            return (T)ScreenManager.Instance.CurrentScreen;
        }

        /// <summary>
        /// Opens a customise tab and waits ten frames for its buttons to be built. It then presses
        /// the first button with the item id. First throws if no such button exists.
        /// </summary>
        static void Pick(System.Action tab, int itemId)
        {
            tab();
            Engine.Run(10);
            Object.FindObjectsOfType<CustomizeBtn>().First(b => b.itemId == itemId).TouchBtn();
        }

        [Fact]
        public void CustomizeDressesThePreviewAndSendsTheChoicesOnBack()
        {
            ISFSObject sent = null;
            Game.Answer("avatar_update", p => { sent = p; return Game.Reply(true); });
            Game.EnterMenu();
            var customize = Show<CustomizeAvatar>(ScreenId.Customize);
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            // Preview 0 is the Striker's. The browsing test shows previews ordered Striker, Fixer,
            // Gunner.
            Animator preview = AvatarManager.Instance.Avatars[0].GetComponent<Animator>();

            Pick(customize.HeadButton, 1);
            Pick(customize.TorsoButton, 1);
            Pick(customize.ArmsButton, 1);
            Pick(customize.LegsButton, 1);
            Pick(customize.BodyColorButton, 2);
            // Piece 1 is chosen for each of the four armour tabs and colour 2 for the body, and
            // all five land on the current avatar straight away.
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, new[] { avatar.HeadArmorId, avatar.TorsoArmorId, avatar.ArmArmorId, avatar.FeetArmorId, avatar.BodyColorId });
            // The preview's animator must have received at least one trigger per armour slot.
            Assert.Subset(preview.Triggers, new System.Collections.Generic.HashSet<string> { "Head", "Chest", "Arms", "Legs" });
            // Item 0 takes the head armour off again, setting its id back to 0.
            Pick(customize.HeadButton, 0);
            Assert.Equal(0, avatar.HeadArmorId);

            BackButton.Instance.Back();
            Engine.Run(3);
            Assert.Equal(ScreenId.ConquestMap, ScreenManager.Instance.CurrentScreen.Id);
            // Back sends the choices in one avatar_update and returns to the map. The head is 0
            // after the reset, and the weapon is 1, the starter's from GiveStarterData.
            Assert.Equal(new[] { 0, 1, 1, 1, 2, 1 }, new[] { "arC", "arT", "arB", "arP", "bc", "we" }.Select(sent.GetInt));
        }

        [Fact]
        public void AbilitiesFitTheComputingPowerAndAnErrorRestoresThem()
        {
            ISFSObject sent = null;
            // Every update fails with error 203, so the screen must restore the abilities once the
            // reply arrives.
            Game.Answer("habilidades_update", p => { sent = p; return Game.Reply(false, ("er", 203)); });
            Game.EnterMenu();
            var abilities = Show<SelectAbilities>(ScreenId.SelectAbilities);
            Assert.False(Game.Field<Text>(abilities, "detailStats").gameObject.activeSelf);
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            Toggle activate = Game.Field<Toggle>(abilities, "activateToggle");
            // Shows the ability in the detail panel, then flips the toggle. The toggle acts on
            // whichever ability the panel is showing.
            void Set(Avatar.Ability ability, bool on)
            {
                abilities.UpdateDetailCanvas(ability);
                activate.isOn = on;
            }

            // The first ability starts on (NewAvatar marks it current). Adding the second leaves 0
            // of the starter's 10 computing power.
            Set(avatar.Abilities[1], true);
            Assert.True(avatar.Abilities[1].IsActivated);
            Assert.Equal(0, UserManager.Instance.RemainingComputingPower);
            // With no power left, the passive cannot be turned on, and the toggle springs back to
            // off.
            Set(avatar.PassiveAbilities[0], true);
            Assert.False(avatar.PassiveAbilities[0].IsActivated);
            Assert.False(activate.isOn);
            // Turning the second ability off frees power, so the passive then fits.
            Set(avatar.Abilities[1], false);
            Set(avatar.PassiveAbilities[0], true);
            Assert.True(avatar.PassiveAbilities[0].IsActivated);

            BackButton.Instance.Back();
            Engine.Run(3);
            // At Back the first active ability and the passive are on, so the two arrays sent hold
            // two entries in total.
            Assert.Equal(2, sent.GetSFSArray("habilidades").Size() + sent.GetSFSArray("habilidades_pasivas").Size());
            Assert.Equal(MLManager.GetString(203), Game.Message(Game.PopUp()));
            // After the error the starting state is back: the first ability is on and the passive
            // is off.
            Assert.True(avatar.Abilities[0].IsActivated);
            Assert.False(avatar.PassiveAbilities[0].IsActivated);
            Assert.Equal(ScreenId.ConquestMap, ScreenManager.Instance.CurrentScreen.Id);
        }

        /// <summary>The menu with the starter Striker and these avatars, on SelectAvatar opened by the menu's avatar button.</summary>
        static SelectAvatar OpenSelectAvatar(params ISFSObject[] avatars)
        {
            // Signs in as a guest with no faction. The given avatars follow the starter in the
            // login data.
            Game.EnterMenu(null, null, avatars);
            NewMenu.Instance.AvatarButton();
            Engine.Run(5);
            return (SelectAvatar)ScreenManager.Instance.CurrentScreen;
        }

        [Fact]
        public void BrowsingTheAvatarsShowsTheirStatsAndPreview()
        {
            ISFSObject fixer = Game.NewAvatar(2, AvatarType.Fixer, 2, false);
            // XP and health values set here are not what the stats text shows. The assertions
            // below pin what the screen derives from them.
            fixer.PutLong("xp", 10500);
            var select = OpenSelectAvatar(fixer, Game.NewAvatar(3, AvatarType.Gunner, 3, false));
            Text stats = Game.Field<Text>(select, "statsText");
            GameObject[] previews = AvatarManager.Instance.Avatars;

            // Next moves from the Striker to the Fixer. Only the Fixer's preview, index 1, is
            // active.
            select.Next();
            Engine.Run(2);
            Assert.Equal(AvatarType.Fixer, UserManager.Instance.CurrentAvatar.Type);
            Assert.Equal(new[] { false, true, false }, previews.Select(a => a.activeSelf));
            Assert.Contains("XP:</color> 200/10000", stats.text);
            Assert.Contains("Health:</color> 1620/1620", stats.text);

            // From the Fixer, one Previous returns to the Striker and the second wraps round to
            // the last avatar, the Gunner.
            select.Previous();
            select.Previous();
            Engine.Run(2);
            Assert.Equal(AvatarType.Gunner, UserManager.Instance.CurrentAvatar.Type);
            Assert.True(previews[2].activeSelf);
            Assert.StartsWith("<color=#F07000>Level:</color> 5", stats.text);
            // Counts inactive items too. It finds exactly the one consumable NewAvatar gives.
            Assert.Single(Game.Private<GameObject>(select, "itemsList").GetComponentsInChildren<ConsumableItem>(true));
        }

        [Fact]
        public void DeletingAnAvatarOnConfirmShowsTheNextOne()
        {
            Game.Answer("delete_avatar", p => Game.Reply(true));
            var select = OpenSelectAvatar(Game.NewAvatar(2, AvatarType.Fixer, 2, false), Game.NewAvatar(3, AvatarType.Gunner, 3, false));
            select.Next();
            // Asks for confirmation first. Here the first button confirms the deletion.
            select.DeleteAvatar();
            PopUp popUp = Game.PopUp();
            Assert.Equal(MLManager.GetString("deleteAvatarWarning"), Game.Message(popUp));

            Game.Buttons(popUp)[0].onClick.Invoke();
            Engine.Run(3);
            // The Fixer is gone, and the screen moves on to the avatar after it, the Gunner, with
            // preview 2 showing.
            Assert.Equal(new[] { AvatarType.Striker, AvatarType.Gunner }, UserManager.Instance.Avatars.Select(a => a.Type));
            Assert.Equal(AvatarType.Gunner, UserManager.Instance.CurrentAvatar.Type);
            Assert.True(AvatarManager.Instance.Avatars[2].activeSelf);
        }

        [Fact]
        public void TheServerDeletesAndBattlesWithTheAvatarPicked()
        {
            // current follows the avatar id the server last made current through avatar_update
            // with "ac" 1. deleted and battled copy it when those requests arrive, which shows
            // whether the screen told the server about the pick first.
            int current = 1, deleted = 0, battled = 0;
            Game.Answer("avatar_update", p => { current = p.GetInt("ac") == 1 ? p.GetInt("id") : current; return Game.Reply(true); });
            Game.Answer("delete_avatar", p => { deleted = current; return Game.Reply(true); });
            Game.Server.AddExtensionHandler("quick_battle", (user, p, room) => battled = current);
            var select = OpenSelectAvatar(Game.NewAvatar(2, AvatarType.Fixer, 2, false), Game.NewAvatar(3, AvatarType.Gunner, 3, false));

            // Previous from the Striker wraps to the Gunner, id 3, so the deletion must reach the
            // server after that avatar became current.
            select.Previous();
            select.DeleteAvatar();
            Game.Buttons(Game.PopUp())[0].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(3, deleted);
            Assert.Equal(new[] { 1, 2 }, UserManager.Instance.Avatars.Select(a => a.Id));

            // Next then reaches the Fixer, id 2, and the battle request arrives with it current on
            // the server.
            select.Next();
            select.Battle();
            Engine.Run(3);
            Assert.Equal((AvatarType.Fixer, 2), (UserManager.Instance.CurrentAvatar.Type, battled));
        }

        [Fact]
        public void TheSkillsTableLocksTheSlotsNotYetOpen()
        {
            ISFSObject fixer = Game.NewAvatar(2, AvatarType.Fixer, 2, false);
            // Sets "ni" to 8 instead of the default 5. With "ni" at 8, two slots stay locked,
            // compared with four for the Striker.
            fixer.PutInt("ni", 8);
            var select = OpenSelectAvatar(fixer);
            Transform table = Game.Private<GameObject>(select, "skillsTable").transform;
            // Waits three frames for the table to refresh. It then counts slots whose first child,
            // the lock, is active.
            int Locks()
            {
                Engine.Run(3);
                return table.Cast<Transform>().Count(slot => slot.GetChild(0).gameObject.activeSelf);
            }

            Assert.Equal(4, Locks());
            select.Next();
            Assert.Equal(2, Locks());
        }

        [Fact]
        public void BattleSearchesAMatchOrConquersTheServerAfterARepair()
        {
            // The quick_battle handler puts the player in a room of group "lobby". That room join
            // is what brings up the Matchmaking screen.
            Room lobby = Game.Server.CreateRoom(new RoomSettings("waiting") { GroupId = "lobby" }, true);
            Game.Server.AddExtensionHandler("quick_battle", (user, p, room) => Game.Server.JoinRoom(user, lobby));
            var conquests = new System.Collections.Generic.List<ISFSObject>();
            // The first conquest request fails with error 220, and later ones succeed. Every
            // request is kept for the checks.
            Game.Answer("conquest", p => { conquests.Add(p); return conquests.Count == 1 ? Game.Reply(false, ("er", 220)) : Game.Reply(true); });
            Game.Answer("store_buy_item", p => Game.Reply(true));
            OpenSelectAvatar().Battle();
            Engine.Run(3);
            Assert.Equal(ScreenId.Matchmaking, ScreenManager.Instance.CurrentScreen.Id);

            // These parameters switch Battle to a conquest request for server 7 at latitude 1.5
            // and longitude 2.5.
            ScreenManager.Instance.GoToScreen(ScreenId.SelectAvatar, new System.Collections.Hashtable { { "toConquer", true }, { "serverId", 7 }, { "lat", 1.5 }, { "lon", 2.5 } });
            Engine.Run(5);
            Avatar avatar = UserManager.Instance.CurrentAvatar;
            avatar.Timestamp = StaticBar.DateTimeHelpers.ToMillisecondsSinceUnixEpoch(System.DateTime.Now);
            avatar.Health = 100;
            UserManager.Instance.Virtcoins = 8000;
            ((SelectAvatar)ScreenManager.Instance.CurrentScreen).Battle();
            Engine.Run(3);
            // The error 220 message carries 1500, equal to the 300 * 5 repair charge checked
            // below.
            Assert.Equal(MLManager.GetString(220, false, 1500), Game.Message(Game.PopUp()));

            // Accepting the repair buys it through store_buy_item, restores full health and takes
            // 1500 coins (8000 to 6500). It then resends the conquest with the same server and
            // position.
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(avatar.MaxHealth, avatar.Health);
            Assert.Equal(8000 - 300 * 5, UserManager.Instance.Virtcoins);
            Assert.Equal(2, conquests.Count);
            Assert.Equal((7, 1.5, 2.5), (conquests[1].GetInt("server_id"), conquests[1].GetDouble("lat"), conquests[1].GetDouble("lon")));
        }
    }
}
