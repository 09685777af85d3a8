using System.Collections.Generic;
using System.Linq;
using Bravavia;
using Bravavia.Arena;
using Bravavia.Serializable;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The battle, the test playing the game server: a game room with me (team 1), an ally and an
    /// enemy, each spawned by "sP" when the game asks with "sM".
    /// </summary>
    public class ArenaTests : System.IDisposable
    {
        readonly List<SmartFox> others = new List<SmartFox>();
        readonly List<(string cmd, ISFSObject data)> sent = new List<(string, ISFSObject)>();
        Room game;
        User ally, enemy;

        public ArenaTests()
        {
            Game.Start();
        }

        public void Dispose()
        {
            Game.LeaveScene();
            // This battle's spawns end with it.
            Game.Server.AddExtensionHandler("sM", (user, data, room) => { });
            Facebook.Unity.FB.LogOut();
            foreach (SmartFox other in others) other.Disconnect();
        }

        static User Me { get { return Game.Server.GetUserByName(UserManager.Instance.Nickname); } }

        User Player(string name = "")
        {
            var client = new SmartFox();
            others.Add(client);
            client.Connect(JsonAssets.Settings.host, JsonAssets.Settings.port);
            client.Send(new LoginRequest(name, "", JsonAssets.Settings.zone));
            client.ProcessEvents();
            return Game.Server.GetUserByName(client.MySelf.Name);
        }

        /// <summary>A transform as the server sends it: on the ground at (x, z), turned ry degrees.</summary>
        static ISFSObject At(double x, double z, double ry = 0)
        {
            return Game.Reply(true, ("x", x), ("y", 0.0), ("z", z), ("rx", 0.0), ("ry", ry), ("rz", 0.0), ("t", 0L));
        }

        /// <summary>A player's spawn as the server sends it: a level 5 avatar at (x, 0, z) with its skills 1 and 2.</summary>
        static ISFSObject Spawn(User user, int type, int team, double x, double z)
        {
            ISFSObject player = Data(("ti", type), ("id", user.Id), ("fc", (long)team), ("dr", 1), ("arC", 1), ("arT", 1), ("arB", 1), ("arP", 1),
                ("we", 1), ("wc", 1), ("bc", 1), ("ni", 5), ("transform", At(x, z)), ("ra", 1.0), ("vM", 1.0), ("vA", 1.0), ("vi", 1.0), ("es", 1.0), ("ia", 1.0),
                ("habilidades", Game.Array(Data(("tiha_id", 1), ("tiha_rango", 2.5)), Data(("tiha_id", 2), ("tiha_rango", 2.5)))), ("habilidades_pasivas", Game.Array()));
            return Game.Reply(true, ("player", player));
        }

        /// <summary>Enters a battle of the given type; every request the game sends is kept in sent.</summary>
        void EnterArena(string gameType = "QuickBattle", bool tutorial = false)
        {
            Game.EnterMenu();
            ally = Player();
            enemy = Player();
            var abilities = Game.Array(new[] { Me, ally, enemy }.Select(u =>
            {
                ISFSArray ids = new SFSArray();
                ids.AddInt(1);
                ids.AddInt(2);
                return Game.Reply(true, ("id", u.Id), ("abilities", ids));
            }).ToArray());
            game = Game.Server.CreateRoom(new RoomSettings("battle") { IsGame = true, Variables = { new SFSRoomVariable("gameType", gameType), new SFSRoomVariable("isTutorial", tutorial), new SFSRoomVariable("usersAbilities", abilities) } }, true);
            foreach (var (user, team) in new[] { (Me, 1), (ally, 1), (enemy, 2) })
                Game.Server.SetUserVariables(user, new SFSUserVariable("team", team), new SFSUserVariable("facc_id", team), new SFSUserVariable("respawnTime", 5));
            foreach (string cmd in new[] { "sD", "sM", "qT", "gT", "sT", "sA", "sG", "aA", "aH", "sH", "cP", "cH", "mS" })
                Game.Server.AddExtensionHandler(cmd, (user, data, room) => sent.Add((cmd, data)));
            Game.Server.AddExtensionHandler("sM", (user, data, room) =>
            {
                sent.Add(("sM", data));
                Game.Server.Send("sP", Spawn(user, 1, 1, 0, 0), user);
                Game.Server.Send("sP", Spawn(enemy, 3, 2, 0, 4), user);
                Game.Server.Send("sP", Spawn(ally, 2, 1, 2, 0), user);
            });
            foreach (User player in new[] { ally, enemy }) Game.Server.JoinRoom(player, game);
            Game.Server.JoinRoom(Me, game, Game.Server.GetRoomByName("Menu"));
            Assert.True(Engine.Run(300, () => Game.Scene == "Arena" && PlayersManager.Instance != null && PlayersManager.Instance.Avatar != null));
            Engine.Run(3);
        }

        static UIManager Hud { get { return UIManager.Instance; } }

        static NetPlayers Net(User user) { return PlayersManager.Instance.GetRecipient(user.Id).GetComponent<NetPlayers>(); }

        /// <summary>A finger lifted from the screen over a point of the world.</summary>
        static void Tap(Vector3 world)
        {
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = TouchPhase.Ended });
            Engine.Run(1);
        }

        /// <summary>The server's data, its floats given as doubles.</summary>
        static ISFSObject Data(params (string key, object value)[] values)
        {
            ISFSObject data = Game.Reply(true, values.Where(v => !(v.value is double)).ToArray());
            foreach (var (key, value) in values.Where(v => v.value is double)) data.PutFloat(key, (float)(double)value);
            return data;
        }

        /// <summary>A message the server sends me.</summary>
        static void Push(string cmd, params (string key, object value)[] values)
        {
            Game.Server.Send(cmd, Data(values), Me);
            Engine.Run(2);
        }

        static ISFSObject Health(User user, double health, double shield, User from)
        {
            return Data(("id", user.Id), ("hId", from.Id), ("ha", 0), ("sa", health), ("es", shield));
        }

        static ISFSObject Checkpoint(int id, bool mine, double health, int state)
        {
            return Game.Reply(true, ("kp", Data(("id", id), ("fa", mine), ("vi", health), ("es", 0.0), ("st", state))));
        }

        /// <summary>A victory for +10000 XP from 10300 (level 5 to 6) with a heal as the reward, the avatar left with health.</summary>
        static void Victory(double health = 1000)
        {
            Push("fP", ("ev", 1), ("xp", 10000.0), ("xpi", 10300), ("xpVictoria", 2000.0), ("xpTimer", 1000.0), ("health", health), ("fBShare", true),
                ("fv", "rival"), ("RT", "CO"), ("c_id", 2), ("video_reward", true), ("vire_secods_left", 0));
        }

        [Fact]
        public void BattleStartSpawnsThePlayersWithTheHud()
        {
            EnterArena();
            Assert.Contains(sent, r => r.cmd == "sM");
            Assert.DoesNotContain(sent, r => r.cmd == "sD");
            AvatarArena me = PlayersManager.Instance.Avatar;
            Assert.IsType<Striker>(me);
            Assert.NotNull(Game.Private<GameObject>(me.GetComponent<StrikerAvatar>(), "headHolder"));
            Assert.Equal(new[] { "Allied", "Enemy" }, new[] { ally, enemy }.Select(u => Net(u).tag));
            Assert.True(Net(ally).isAlied);
            Assert.IsType<FixerSkills>(Net(ally));
            Assert.IsType<GunnerSkills>(Net(enemy));
            Assert.Equal(new[] { 2, 3 }, SkillButtons.Intance.abilitysButtons.Take(2));
            Assert.True(Game.Private<Image[]>(Hud, "skillsButon")[1].gameObject.activeSelf);
            Assert.Equal(3, Game.Private<Transform>(Hud, "miniMap").childCount);
            Assert.Equal(2, Game.Private<GameObject>(Hud, "AllyList").GetComponentsInChildren<BattleInfoItem>().Length);
            Assert.Equal(enemy.Name, Game.Private<GameObject>(Hud, "EnemyList").GetComponentInChildren<BattleInfoItem>().getAvatarName());
        }

        [Fact]
        public void TappingTheGroundMovesAndTheTransformsGoBothWays()
        {
            EnterArena();
            Tap(new Vector3(3, 0, -3));
            Engine.Run(60);
            Transform me = PlayersManager.Instance.Avatar.transform;
            Assert.True(Vector3.Distance(me.position, new Vector3(3, 0, -3)) < 0.2f);
            ISFSObject last = sent.Last(r => r.cmd == "sT").data.GetSFSObject("transform");
            Assert.Equal(me.position.x, last.GetDouble("x"), 2);

            Game.Server.Send("tr", Game.Reply(true, ("id", enemy.Id), ("transform", At(5, 5, 90))), Me);
            Engine.Run(10);
            Assert.Equal(new Vector3(5, 0, 5), Net(enemy).transform.position);
            Assert.Equal(90f, Net(enemy).transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AttackingATappedEnemyHealthAKillAndADeath()
        {
            EnterArena();
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(60, () => sent.Any(r => r.cmd == "aA")));
            ISFSObject attack = sent.First(r => r.cmd == "aA").data;
            Assert.Equal(enemy.Id, attack.GetInt("oId"));
            Assert.Equal("av", attack.GetUtfString("tp"));

            Game.Server.Send("hE", Health(enemy, 0.5, 0.25, Me), Me);
            Game.Server.Send("hE", Health(Me, 0.4, 0, enemy), Me);
            Engine.Run(2);
            NetPlayers target = Net(enemy);
            Assert.Equal(new[] { 0.5f, 0.25f }, new[] { target.netLifeEnemy.fillAmount, target.netSheld.fillAmount });
            Assert.Equal(0.4f, Game.Private<Image>(PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>(), "Life").fillAmount);
            Assert.Contains("ShieldBreake", Game.Private<Animator>(Hud, "shieldBreak").Triggers);

            Push("kI", ("id", enemy.Id), ("killerId", Me.Id), ("kH", 0));
            Assert.Null(PlayersManager.Instance.GetRecipient(enemy.Id));
            Assert.Equal(1, PlayersManager.Instance.totalKiller);
            Assert.True(Engine.Run(150, () => target == null));

            Push("kI", ("id", Me.Id), ("killerId", enemy.Id), ("kH", 0));
            GameObject respawn = Game.Private<GameObject>(Hud, "respawnMessage");
            Assert.Null(PlayersManager.Instance.Avatar);
            Assert.Equal("    " + MLManager.GetString("respawn") + " 5 " + MLManager.GetString("respawn2") + "    ", respawn.GetComponentInChildren<Text>().text);
            Assert.True(Engine.Run(200, () => !respawn.activeSelf));
            Game.Server.Send("sP", Spawn(Me, 1, 1, 0, 0), Me);
            Engine.Run(2);
            Assert.NotNull(PlayersManager.Instance.Avatar);
        }

        [Fact]
        public void SkillButtonsSelectCancelAndShowTheServersCooldown()
        {
            EnterArena();
            GameObject[] selections = Game.Private<GameObject[]>(Hud, "selectionsSkills");
            SkillButtons.Intance.Skill(2);
            Assert.True(selections[0].activeSelf);
            SkillButtons.Intance.Skill(2);
            Assert.False(selections[0].activeSelf);

            SkillButtons.Intance.Skill(2);
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "aH")));
            ISFSObject skill = sent.First(r => r.cmd == "aH").data;
            Assert.Equal(new[] { 1, enemy.Id }, new[] { skill.GetInt("h"), skill.GetInt("oI") });
            Push("rH", ("id", Me.Id), ("h", 1), ("ly", 1), ("cd", 6.0));
            Text number = Game.Private<Text[]>(Hud, "numberCD")[0];
            Assert.Equal("7", number.text);
            SkillButtons.Intance.Skill(2);
            Assert.False(selections[0].activeSelf);
            Engine.Run(210);
            Assert.Equal("", number.text);

            SkillButtons.Intance.CancelButton(2);
            Engine.Run(1);
            Assert.Contains(sent, r => r.cmd == "cH");
        }

        [Fact]
        public void TeamMessagesGroupUpFocusHealingAndOk()
        {
            EnterArena();
            MessageInGameButton.Instance.Message(1);
            Assert.True(Game.Private<GameObject[]>(Hud, "selectButtonMessage")[0].activeSelf);
            Tap(new Vector3(3, 0, 2));
            ISFSObject groupUp = sent.Last(r => r.cmd == "mS").data;
            Assert.Equal((1, 3.0, 2.0), (groupUp.GetInt("ms"), System.Math.Round(groupUp.GetFloat("x"), 2), System.Math.Round(groupUp.GetFloat("z"), 2)));
            Push("mS", ("er", 0), ("ms", 1), ("id", ally.Id), ("x", 3.0), ("z", 2.0));
            Image marker = Game.Private<Image>(Hud, "messageInGame");
            Assert.True(marker.gameObject.activeSelf);
            Assert.Same(Game.Private<Sprite>(Hud, "groupUp"), marker.sprite);

            Tap(Net(enemy).transform.position);
            MessageInGameButton.Instance.Message(2);
            ISFSObject focus = sent.Last(r => r.cmd == "mS").data;
            Assert.Equal((2, enemy.Id, "av"), (focus.GetInt("ms"), focus.GetInt("oid"), focus.GetUtfString("ty")));
            Push("mS", ("er", 0), ("ms", 2), ("id", ally.Id), ("oid", enemy.Id), ("ty", "av"));
            Image icon = Game.Private<Image>(Net(enemy), "messageIcon");
            Assert.Same(Game.Private<Sprite>(Net(enemy), "focus"), icon.sprite);

            MessageInGameButton.Instance.Message(3);
            MessageInGameButton.Instance.Message(4);
            Assert.Equal(new[] { 3, 4 }, sent.Where(r => r.cmd == "mS").Skip(2).Select(r => r.data.GetInt("ms")));
            Push("mS", ("er", 0), ("ms", 3), ("id", ally.Id));
            Assert.Same(Game.Private<Sprite>(Net(ally), "iNeedHealing"), Game.Private<Image>(Net(ally), "messageIcon").sprite);
            Push("mS", ("er", 0), ("ms", 4), ("id", Me.Id));
            StrikerSkills mine = PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>();
            Assert.Same(Game.Private<Sprite>(mine, "okIcon"), Game.Private<Image>(mine, "messageIcon").sprite);

            Push("mS", ("er", 231), ("cd", 2));
            Assert.True(MessageInGameButton.Instance.block);
            Engine.Run(100);
            Assert.False(MessageInGameButton.Instance.block);
        }

        [Fact]
        public void ConquestTurretsAndCheckpointsAreSpawnedShotAndCaptured()
        {
            EnterArena("Conquest");
            Assert.Equal(new[] { "sD", "sM" }, sent.Select(r => r.cmd).Where(c => c == "sD" || c == "sM"));
            foreach (var (id, faction) in new[] { (1, 2L), (2, 1L) })
                Game.Server.Send("tO", Game.Reply(true, ("torreta", Data(("id", id), ("fa", faction), ("vi", 1.0), ("es", 1.0)))), Me);
            Engine.Run(2);
            CheckpointTurret turret = PlayersManager.Instance.GetTurretsControl(1);
            Assert.Equal((true, "EnemyT", false), (turret.gameObject.activeSelf, turret.tag, turret.IsAlly));
            Assert.True(PlayersManager.Instance.GetTurretsControl(2).IsAlly);
            Image[] turretIcons = Game.Private<Image[]>(Hud, "turrets"), checkpointIcons = Game.Private<Image[]>(Hud, "checkpoints");
            Assert.Same(Game.Private<Sprite>(Hud, "othersTurrets"), turretIcons[0].sprite);
            Assert.Same(Game.Private<Sprite>(Hud, "myturrets"), turretIcons[1].sprite);

            Push("dT", ("idt", 1), ("id", Me.Id));
            Assert.True(Game.Private<ParticleSystem>(turret, "fire").isPlaying);
            Push("tH", ("id", 1), ("sa", 0.3), ("es", 0.0));
            Assert.Equal(0.3f, Game.Private<Image>(turret, "live").fillAmount);
            Tap(new Vector3(-4, 0, 5));
            Engine.Run(60);
            Tap(turret.transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "aA")));
            Assert.Equal((1, "cp"), (sent.First(r => r.cmd == "aA").data.GetInt("oId"), sent.First(r => r.cmd == "aA").data.GetUtfString("tp")));

            Push("tK", ("id", 1), ("kId", Me.Id));
            Assert.False(Game.Private<GameObject>(turret, "turret").activeSelf);
            Assert.True(checkpointIcons[0].gameObject.activeSelf);
            Assert.False(turretIcons[0].gameObject.activeSelf);
            Game.Server.Send("kH", Checkpoint(1, true, 0.2, 0), Me);
            Engine.Run(2);
            Assert.Same(Game.Private<Sprite>(Hud, "freeCheckpoint"), checkpointIcons[0].sprite);
            Tap(turret.transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "cP")));
            Assert.Equal(1, sent.First(r => r.cmd == "cP").data.GetInt("id"));
            Game.Server.Send("kH", Checkpoint(1, true, 1, 1), Me);
            Engine.Run(2);
            Assert.True(turret.IsFull);
            Assert.Same(Game.Private<Sprite>(Hud, "myChacpoint"), checkpointIcons[0].sprite);
            Assert.True(Game.Private<bool[]>(Hud, "myCheckpoints")[0]);
        }

        [Fact]
        public void AfkWarningTheLastMinuteAndLeavingByHoldingTheCorner()
        {
            EnterArena();
            Push("afk", ("secondsLeft", 10));
            GameObject afk = Game.Private<GameObject>(Hud, "AfkCanvas");
            Assert.True(afk.activeSelf);
            Assert.Equal(MLManager.GetString("AFKWarning ") + " 9", afk.GetComponent<Text>().text);
            Tap(new Vector3(-3, 0, -2));
            Engine.Run(10);
            Assert.False(afk.activeSelf);

            Assert.True(Engine.Run(200, () => sent.Any(r => r.cmd == "qT")));
            Push("qT", ("t", 11000L));
            Engine.Run(33);
            Text clock = Game.Private<Text>(Hud, "timeMEnu");
            Assert.Equal(("0:11", Color.red), (clock.text, clock.color));
            Assert.Same(Game.Private<UnityEngine.Audio.AudioMixerSnapshot>(ArenaSoundTrack.Instance, "action"), UnityEngine.Audio.AudioMixerSnapshot.Current);

            Input.SetTouches(new Touch { position = new Vector2(50, 1050), phase = TouchPhase.Began });
            Engine.Run(1);
            Assert.True(Game.Private<GameObject>(Hud, "exitPopUP").activeSelf);
            Assert.True(Engine.Run(120, () => !game.UserList.Contains(Me)));
            Assert.Equal(1f, Game.Private<Image>(Hud, "filledBar").fillAmount, 3);
            Game.Server.JoinRoom(Me, Game.Server.GetRoomByName("Menu"));
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu"));
        }

        [Fact]
        public void BattleEndRewardsXpOffersTheVideoAndTheShareThenGoesBack()
        {
            Game.Answer("video_reward", p => Game.Reply(true, ("vire_quantity", 50), ("vire_type", "xp")));
            Game.Answer("facebook_share", p => Game.Reply(true, ("vc", 10)));
            EnterArena();
            Avatar mine = UserManager.Instance.CurrentAvatar;
            long xp = mine.Xp;
            Victory();
            GameObject popUp = Game.Private<GameObject>(Hud, "popUpVictory");
            Assert.Equal(MLManager.GetString("victorybattle"), popUp.GetComponentInChildren<Text>(true).text);
            Assert.Contains("Victory", popUp.GetComponent<Animator>().Triggers);
            Assert.Equal(xp + 10000, mine.Xp);
            Assert.Contains(mine.Consumables, c => c.Id == 2);
            Assert.True(Engine.Run(200, () => Game.Private<GameObject>(Hud, "finalScreen").activeSelf));
            Assert.Equal(MLManager.GetString("xpearndbattle") + " +10000", Hud.earndXPText.text);
            Assert.Equal(MLManager.GetString("consumable2", true), Game.Private<Text>(Hud, "rewardNameText").text);
            Assert.Equal(6, mine.Level);

            Button video = Hud.videoAdButton.GetComponent<Button>();
            Tapdaq.AdManager.SetRewardedVideoReady("end_battle");
            Assert.True(video.interactable);
            ArenaNetManager.Instance.TappedReward();
            Engine.Run(2);
            Assert.Equal(MLManager.GetString("xpearndbattle") + " +100", Hud.earndXPText.text);

            Facebook.Unity.FB.SetNextLogin("fb-share");
            ArenaNetManager.Instance.shareInFacebook(1);
            Engine.Run(6);
            Assert.Equal(510, UserManager.Instance.Virtcoins);

            ArenaNetManager.Instance.GoToMenuEndBatle(1);
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu"));
        }

        [Fact]
        public void TheTutorialBattleGuidesWithTheHandAndSmith()
        {
            EnterArena(tutorial: true);
            ArenaTutorialManager tutorial = ArenaTutorialManager.Instance;
            Text smith = Game.Private<Text>(tutorial, "smithText");
            Assert.True(Game.Private<Image>(Hud, "tutorialContainer").gameObject.activeSelf);
            Assert.Equal(MLManager.GetString("tutorial02"), smith.text);
            GameObject hand = Game.Private<GameObject>(tutorial, "hand");
            Assert.Same(Net(enemy).GetComponentInChildren<Canvas>().transform, hand.transform.parent);

            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(60, () => hand == null));
            Assert.Equal(MLManager.GetString("tutorial03"), smith.text);
            GameObject abilityHand = Game.Private<GameObject>(tutorial, "abilityHand");
            Assert.True(abilityHand.activeSelf);
            SkillButtons.Intance.Skill(2);
            Assert.False(abilityHand.activeSelf);

            Game.Server.Send("sC", Checkpoint(1, true, 0, 0), Me);
            Push("kI", ("id", enemy.Id), ("killerId", Me.Id), ("kH", 0));
            Assert.Equal(MLManager.GetString("tutorial04"), smith.text);
            hand = Game.Private<GameObject>(tutorial, "hand");
            Assert.Same(PlayersManager.Instance.GetTurretsObget(1).GetComponentInChildren<Canvas>().transform, hand.transform.parent);
            Engine.Run(30);
            Tap(PlayersManager.Instance.GetTurretsObget(1).transform.position);
            Engine.Run(1);
            Assert.True(hand == null);

            Victory();
            Assert.Equal(MLManager.GetString("condorVictory"), smith.text);
            Assert.True(UserManager.Instance.firstBattleDone);
            Assert.True(Engine.Run(200, () => Game.Private<GameObject>(Hud, "finalScreen").activeSelf));
            Assert.Equal(MLManager.GetString("servers") + " " + MLManager.GetString("tier1"), Game.Private<Text>(Hud, "rewardNameText").text);
        }

        [Fact]
        public void SkillEffectsOnPlayersEndAsTheyStarted()
        {
            EnterArena();
            Push("iS", ("id", enemy.Id), ("sk", "LH"));
            Assert.True(Net(enemy).IsLastHit);

            float range = Net(ally).thisAvatar.range;
            Push("iS", ("id", ally.Id), ("sk", "RA"), ("va", 2.0), ("idc", ally.Id));
            Assert.Equal(range * 2, Net(ally).thisAvatar.range);
            Push("eS", ("id", ally.Id), ("sk", "RA"), ("va", 2.0), ("cd", 5.0), ("idc", ally.Id));
            Assert.Equal(range, Net(ally).thisAvatar.range);

            GameObject healPlus = Game.Private<GameObject>(PlayersManager.Instance.Avatar.GetComponent<StrikerParticlesFX>(), "healPlusICON");
            Push("iS", ("id", Me.Id), ("sk", "H+"), ("fId", ally.Id));
            Assert.True(healPlus.activeSelf);
            Push("eS", ("id", Me.Id), ("sk", "H+"), ("fId", ally.Id), ("cd", 5.0));
            Assert.False(healPlus.activeSelf);
        }

        [Fact]
        public void AfterAConquestTheAvatarKeepsTheHealthItEndedWith()
        {
            EnterArena("Conquest");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Victory(100);
            Avatar mine = UserManager.Instance.CurrentAvatar;
            Assert.InRange(mine.Timestamp, now - 5000, now + 5000);
            Assert.Equal(100f, mine.Health);
        }

        [Fact]
        public void APlayerOfTheServerLeavesTheBattleInfo()
        {
            EnterArena();
            User npc = Player("Bot npc7");
            Game.Server.SetUserVariables(npc, new SFSUserVariable("isNpc", true), new SFSUserVariable("team", 2));
            Game.Server.JoinRoom(npc, game);
            Game.Server.Send("sP", Spawn(npc, 1, 2, -3, 3), Me);
            Engine.Run(3);
            GameObject enemies = Game.Private<GameObject>(Hud, "EnemyList");
            Assert.Contains("Bot ", enemies.GetComponentsInChildren<BattleInfoItem>().Select(i => i.getAvatarName()));
            Game.Server.LeaveRoom(npc, game);
            Engine.Run(3);
            Assert.DoesNotContain("Bot ", enemies.GetComponentsInChildren<BattleInfoItem>().Select(i => i.getAvatarName()));
        }
    }
}
