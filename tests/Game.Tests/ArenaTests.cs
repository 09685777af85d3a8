/*
 * Drives the arena scene end to end while the test itself plays the game server. Each test builds
 * a battle room with EnterArena, sends server messages with Push or Game.Server.Send, steps frames
 * with Engine.Run, and then checks the HUD, the fighters and the requests the game sent.
 * Per-command handlers record every request the game makes into sent, so assertions read the first
 * or last entry of a command. Data stores doubles as floats, while At keeps transform values as
 * doubles. Extra players are separate SmartFox clients kept in others, and Dispose disconnects
 * them after leaving the scene and resetting the "sM" handler.
 */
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
using UnityEngine.AI;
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
        /// <summary>
        /// Every client that Player opens, kept so Dispose can disconnect them after the test.
        /// </summary>
        readonly List<SmartFox> others = new List<SmartFox>();
        /// <summary>
        /// Each request the game sent, in arrival order, with its command and payload. Tests read
        /// the first or last entry of a command, and a few clear the list so they count only what
        /// follows.
        /// </summary>
        readonly List<(string cmd, ISFSObject data)> sent = new List<(string, ISFSObject)>();
        /// <summary>
        /// Set by EnterArena; tests use it to check who is still in the room and to add players to
        /// it.
        /// </summary>
        Room game;
        User ally, enemy;

        public ArenaTests()
        {
            // xUnit builds a new instance for each test, so each test starts the game afresh with
            // empty lists.
            Game.Start();
        }

        public void Dispose()
        {
            Game.LeaveScene();
            // This battle's spawns end with it.
            Game.Server.AddExtensionHandler("sM", (user, data, room) => { });
            // Logs out so a login made during one test does not carry into the next.
            Facebook.Unity.FB.LogOut();
            // others is never cleared, because the instance is discarded once the test ends.
            foreach (SmartFox other in others) other.Disconnect();
        }

        /// <summary>
        /// Looked up anew on each use from the nickname the game logged in with, so it is the
        /// server-side user for the game's own client.
        /// </summary>
        static User Me { get { return Game.Server.GetUserByName(UserManager.Instance.Nickname); } }

        /// <summary>
        /// Logs in a second client under the given name, or an empty one, and returns the server's
        /// User for it. ProcessEvents runs once after the connect and login, before MySelf is read.
        /// The client stays connected until Dispose.
        /// </summary>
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
            // Built with Game.Reply rather than Data, so the values stay doubles. That is the same
            // form the movement test reads back with GetDouble from the game's own "sT" requests.
            return Game.Reply(true, ("x", x), ("y", 0.0), ("z", z), ("rx", 0.0), ("ry", ry), ("rz", 0.0), ("t", 0L));
        }

        /// <summary>A player's spawn as the server sends it: a level 5 avatar at (x, 0, z) with its skills (1 and 2 unless given).</summary>
        static ISFSObject Spawn(User user, int type, int team, double x, double z, params int[] skills)
        {
            // An empty params array means no skills were given; it does not mean a fighter without
            // skills.
            if (skills.Length == 0) skills = new[] { 1, 2 };
            // Goes through Data, so every double here, such as the 1.0 stats and each skill's 2.5
            // range, arrives as a float. "fc" is cast to long, and "ni" 5 is the level.
            ISFSObject player = Data(("ti", type), ("id", user.Id), ("fc", (long)team), ("dr", 1), ("arC", 1), ("arT", 1), ("arB", 1), ("arP", 1),
                ("we", 1), ("wc", 1), ("bc", 1), ("ni", 5), ("transform", At(x, z)), ("ra", 1.0), ("vM", 1.0), ("vA", 1.0), ("vi", 1.0), ("es", 1.0), ("ia", 1.0),
                ("habilidades", Game.Array(skills.Select(s => Data(("tiha_id", s), ("tiha_rango", 2.5))).ToArray())), ("habilidades_pasivas", Game.Array()));
            // The player is nested under "player", which is the shape the game reads from an "sP"
            // message.
            return Game.Reply(true, ("player", player));
        }

        /// <summary>
        /// The room's list of each player's ability ids: the skill number, plus 20 for a Fixer's and
        /// 40 for a Gunner's.
        /// </summary>
        static SFSRoomVariable Abilities(params (User user, int type, int[] skills)[] players)
        {
            // Stored as the room variable "usersAbilities", with one entry per player. Example:
            // the ally Fixer (type 2) with skills 1 and 2 lists 21 and 22, the enemy Gunner (type
            // 3) with 2 and 12 lists 42 and 52, and a Striker's ids equal its skill numbers.
            return new SFSRoomVariable("usersAbilities", Game.Array(players.Select(p =>
            {
                ISFSArray ids = new SFSArray();
                foreach (int skill in p.skills) ids.AddInt(skill + 20 * (p.type - 1));
                return Game.Reply(true, ("id", p.user.Id), ("abilities", ids));
            }).ToArray()));
        }

        /// <summary>
        /// Enters a battle of the given type as a fighter of the given type (a Striker unless given)
        /// with its skills (1 and 2 unless given), beside an ally Fixer with its skills 1 and 2 and
        /// against a Gunner with its skills 2 and 12. Every request the game sends is kept in sent.
        /// </summary>
        void EnterArena(string gameType = "QuickBattle", bool tutorial = false, int type = 1, params int[] skills)
        {
            if (skills.Length == 0) skills = new[] { 1, 2 };
            // The game has to be in the menu first, so that joining the battle room later takes it
            // into the Arena scene.
            Game.EnterMenu();
            // The other fighters are created before the room, so their ids can go into the
            // abilities list.
            ally = Player();
            enemy = Player();
            var abilities = Abilities((Me, type, skills), (ally, 2, new[] { 1, 2 }), (enemy, 3, new[] { 2, 12 }));
            // The room is created with gameType, isTutorial and the abilities already set, so the
            // game sees them as soon as it joins.
            game = Game.Server.CreateRoom(new RoomSettings("battle") { IsGame = true, Variables = { new SFSRoomVariable("gameType", gameType), new SFSRoomVariable("isTutorial", tutorial), abilities } }, true);
            // Team doubles as faction ("facc_id"): Me and the ally are faction 1, the enemy
            // faction 2. respawnTime 5 is the number the death test expects in the respawn
            // message.
            foreach (var (user, team) in new[] { (Me, 1), (ally, 1), (enemy, 2) })
                Game.Server.SetUserVariables(user, new SFSUserVariable("team", team), new SFSUserVariable("facc_id", team), new SFSUserVariable("respawnTime", 5));
            // Each of these handlers only records the request. The lambda captures the loop's own
            // cmd, so each entry keeps the right name.
            foreach (string cmd in new[] { "sD", "sM", "qT", "gT", "sT", "sA", "sG", "aA", "aH", "sH", "cP", "cH", "mS" })
                Game.Server.AddExtensionHandler(cmd, (user, data, room) => sent.Add((cmd, data)));
            // Registered after the loop, this "sM" handler takes the place of the recording one,
            // so it records the request itself before it answers.
            Game.Server.AddExtensionHandler("sM", (user, data, room) =>
            {
                sent.Add(("sM", data));
                // All three spawns go only to the asking user. Me is placed at (0, 0) with the
                // chosen type and skills, the enemy Gunner at (0, 4) on team 2, and the ally Fixer
                // at (2, 0).
                Game.Server.Send("sP", Spawn(user, type, 1, 0, 0, skills), user);
                Game.Server.Send("sP", Spawn(enemy, 3, 2, 0, 4, 2, 12), user);
                Game.Server.Send("sP", Spawn(ally, 2, 1, 2, 0), user);
            });
            // Ally and enemy join before Me, so they are already in the room when the game enters.
            foreach (User player in new[] { ally, enemy }) Game.Server.JoinRoom(player, game);
            Game.Server.JoinRoom(Me, game, Game.Server.GetRoomByName("Menu"));
            // Allows up to 300 frames for the Arena scene, a PlayersManager and my avatar; the
            // assertion fails the test if they never come.
            Assert.True(Engine.Run(300, () => Game.Scene == "Arena" && PlayersManager.Instance != null && PlayersManager.Instance.Avatar != null));
            // Three more frames let the spawns and the HUD settle before any test acts.
            Engine.Run(3);
        }

        static UIManager Hud { get { return UIManager.Instance; } }

        /// <summary>
        /// The scene object the game keeps for a user's id. After that user is killed, GetRecipient
        /// gives null, so Net cannot be used for them any more.
        /// </summary>
        static NetPlayers Net(User user) { return PlayersManager.Instance.GetRecipient(user.Id).GetComponent<NetPlayers>(); }

        /// <summary>A finger lifted from the screen over a point of the world.</summary>
        static void Tap(Vector3 world)
        {
            // A touch in the Ended phase at the screen point of the world position, as seen
            // through the main camera. One frame is run so the game reads it.
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = TouchPhase.Ended });
            Engine.Run(1);
        }

        /// <summary>The server's data, its floats given as doubles.</summary>
        static ISFSObject Data(params (string key, object value)[] values)
        {
            // Everything except doubles goes through Game.Reply as given; the doubles are then
            // added one by one as floats. Example: ("cd", 6.0) is stored as the float 6, while
            // ("h", 1) stays an int.
            ISFSObject data = Game.Reply(true, values.Where(v => !(v.value is double)).ToArray());
            foreach (var (key, value) in values.Where(v => v.value is double)) data.PutFloat(key, (float)(double)value);
            return data;
        }

        /// <summary>A message the server sends me.</summary>
        static void Push(string cmd, params (string key, object value)[] values)
        {
            // Sent to Me, followed by two frames for the game to handle it, so checks made right
            // after Push see its effect.
            Game.Server.Send(cmd, Data(values), Me);
            Engine.Run(2);
        }

        static ISFSObject Health(User user, double health, double shield, User from)
        {
            // "sa" and "es" are the health and shield fractions the bars show, and "hId" is the
            // user who dealt the change. "ha" is fixed at 0 here.
            return Data(("id", user.Id), ("hId", from.Id), ("ha", 0), ("sa", health), ("es", shield));
        }

        static ISFSObject Checkpoint(int id, bool mine, double health, int state)
        {
            // Wrapped under "kp". "fa" tells whether the checkpoint is ours, "vi" gives its health
            // and "st" its state, with "es" fixed at 0. The conquest test moves from health 0.2
            // and state 0 to health 1 and state 1.
            return Game.Reply(true, ("kp", Data(("id", id), ("fa", mine), ("vi", health), ("es", 0.0), ("st", state))));
        }

        /// <summary>A victory for +10000 XP from 10300 (level 5 to 6) with a heal as the reward, the avatar left with health.</summary>
        static void Victory(double health = 1000)
        {
            // Goes through Push, so xp, xpVictoria, xpTimer and health are sent as floats. "c_id"
            // 2 is the consumable the reward test expects in the inventory, and health is what a
            // conquest avatar keeps afterward.
            Push("fP", ("ev", 1), ("xp", 10000.0), ("xpi", 10300), ("xpVictoria", 2000.0), ("xpTimer", 1000.0), ("health", health), ("fBShare", true),
                ("fv", "rival"), ("RT", "CO"), ("c_id", 2), ("video_reward", true), ("vire_secods_left", 0));
        }

        [Fact]
        public void BattleStartSpawnsThePlayersWithTheHud()
        {
            EnterArena();
            Assert.Contains(sent, r => r.cmd == "sM");
            // A quick battle asks for its spawns with "sM" alone; the conquest test expects "sD"
            // before it.
            Assert.DoesNotContain(sent, r => r.cmd == "sD");
            AvatarArena me = PlayersManager.Instance.Avatar;
            Assert.IsType<Striker>(me);
            Assert.NotNull(Game.Private<GameObject>(me.GetComponent<StrikerAvatar>(), "headHolder"));
            // Tags follow the team user variable: the team 1 ally is "Allied" and the team 2 enemy
            // is "Enemy".
            Assert.Equal(new[] { "Allied", "Enemy" }, new[] { ally, enemy }.Select(u => Net(u).tag));
            Assert.True(Net(ally).isAlied);
            Assert.IsType<FixerSkills>(Net(ally));
            Assert.IsType<GunnerSkills>(Net(enemy));
            // Buttons are numbered one above their skill, so skills 1 and 2 give buttons 2 and 3.
            // These are the numbers SkillButtons.Skill takes throughout these tests.
            Assert.Equal(new[] { 2, 3 }, SkillButtons.Intance.abilitysButtons.Take(2));
            // skillsButon is indexed by skill number minus one, so index 1 is skill 2.
            Assert.True(Game.Private<Image[]>(Hud, "skillsButon")[1].gameObject.activeSelf);
            // One minimap mark for each of the three fighters.
            Assert.Equal(3, Game.Private<Transform>(Hud, "miniMap").childCount);
            Assert.Equal(2, Game.Private<GameObject>(Hud, "AllyList").GetComponentsInChildren<BattleInfoItem>().Length);
            Assert.Equal(enemy.Name, Game.Private<GameObject>(Hud, "EnemyList").GetComponentInChildren<BattleInfoItem>().getAvatarName());
        }

        [Fact]
        public void TappingTheGroundMovesAndTheTransformsGoBothWays()
        {
            EnterArena();
            // (3, 0, -3) lies away from all three spawn points, so the tap is a move rather than a
            // target.
            Tap(new Vector3(3, 0, -3));
            Engine.Run(60);
            Transform me = PlayersManager.Instance.Avatar.transform;
            Assert.True(Vector3.Distance(me.position, new Vector3(3, 0, -3)) < 0.2f);
            // The last "sT" request has to carry the x the avatar reached, to two decimals, read
            // as a double.
            ISFSObject last = sent.Last(r => r.cmd == "sT").data.GetSFSObject("transform");
            Assert.Equal(me.position.x, last.GetDouble("x"), 2);

            // The server's "tr" places the enemy at (5, 0, 5) turned 90 degrees, and ten frames
            // pass before the exact check.
            Game.Server.Send("tr", Game.Reply(true, ("id", enemy.Id), ("transform", At(5, 5, 90))), Me);
            Engine.Run(10);
            Assert.Equal(new Vector3(5, 0, 5), Net(enemy).transform.position);
            Assert.Equal(90f, Net(enemy).transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AttackingATappedEnemyHealthAKillAndADeath()
        {
            EnterArena();
            // Tapping the enemy's position targets the enemy instead of moving there.
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(60, () => sent.Any(r => r.cmd == "aA")));
            ISFSObject attack = sent.First(r => r.cmd == "aA").data;
            // The request names the target's id as "oId" and its kind as "av"; the turret attack
            // in the conquest test uses "cp".
            Assert.Equal(enemy.Id, attack.GetInt("oId"));
            Assert.Equal("av", attack.GetUtfString("tp"));

            // Both updates are sent before any frame runs, so a single two-frame step handles them
            // together.
            Game.Server.Send("hE", Health(enemy, 0.5, 0.25, Me), Me);
            // My shield is 0 in this update, and the HUD's "ShieldBreake" trigger checked below is
            // expected to follow it.
            Game.Server.Send("hE", Health(Me, 0.4, 0, enemy), Me);
            Engine.Run(2);
            NetPlayers target = Net(enemy);
            Assert.Equal(new[] { 0.5f, 0.25f }, new[] { target.netLifeEnemy.fillAmount, target.netSheld.fillAmount });
            Assert.Equal(0.4f, Game.Private<Image>(PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>(), "Life").fillAmount);
            Assert.Contains("ShieldBreake", Game.Private<Animator>(Hud, "shieldBreak").Triggers);

            // Reporting my kill removes the enemy's recipient at once and counts the kill. Its
            // object is only gone within 150 frames.
            Push("kI", ("id", enemy.Id), ("killerId", Me.Id), ("kH", 0));
            Assert.Null(PlayersManager.Instance.GetRecipient(enemy.Id));
            Assert.Equal(1, PlayersManager.Instance.totalKiller);
            // target is a Unity object, so == null becomes true once it is destroyed, even though
            // the reference is still held.
            Assert.True(Engine.Run(150, () => target == null));

            // My own death clears the avatar and shows the respawn wait from the respawnTime 5 set
            // in EnterArena, padded with four spaces on each side.
            Push("kI", ("id", Me.Id), ("killerId", enemy.Id), ("kH", 0));
            GameObject respawn = Game.Private<GameObject>(Hud, "respawnMessage");
            Assert.Null(PlayersManager.Instance.Avatar);
            Assert.Equal("    " + MLManager.GetString("respawn") + " 5 " + MLManager.GetString("respawn2") + "    ", respawn.GetComponentInChildren<Text>().text);
            // The message hides within 200 frames, but the avatar only comes back with a new "sP"
            // for me.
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
            // Button 2 is skill 1; pressing it twice shows and then hides the first selection
            // mark.
            SkillButtons.Intance.Skill(2);
            Assert.True(selections[0].activeSelf);
            SkillButtons.Intance.Skill(2);
            Assert.False(selections[0].activeSelf);

            SkillButtons.Intance.Skill(2);
            // With skill 1 selected, tapping the enemy sends "aH" with "h" 1 and the enemy as
            // "oI", instead of a plain attack.
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "aH")));
            ISFSObject skill = sent.First(r => r.cmd == "aH").data;
            Assert.Equal(new[] { 1, enemy.Id }, new[] { skill.GetInt("h"), skill.GetInt("oI") });
            // The server's cooldown of 6 is expected to show as "7" right away, and the count to
            // be empty after 210 frames.
            Push("rH", ("id", Me.Id), ("h", 1), ("ly", 1), ("cd", 6.0));
            Text number = Game.Private<Text[]>(Hud, "numberCD")[0];
            Assert.Equal("7", number.text);
            // A press during the cooldown does not select the skill.
            SkillButtons.Intance.Skill(2);
            Assert.False(selections[0].activeSelf);
            Engine.Run(210);
            Assert.Equal("", number.text);

            // CancelButton takes the same button number and sends "cH" after one frame.
            SkillButtons.Intance.CancelButton(2);
            Engine.Run(1);
            Assert.Contains(sent, r => r.cmd == "cH");
        }

        [Fact]
        public void TeamMessagesGroupUpFocusHealingAndOk()
        {
            EnterArena();
            // Message 1 selects its button and waits for a ground tap to give it a position.
            MessageInGameButton.Instance.Message(1);
            Assert.True(Game.Private<GameObject[]>(Hud, "selectButtonMessage")[0].activeSelf);
            Tap(new Vector3(3, 0, 2));
            ISFSObject groupUp = sent.Last(r => r.cmd == "mS").data;
            // The group-up request carries "ms" 1 and the tapped x and z as floats, rounded to two
            // places for the comparison.
            Assert.Equal((1, 3.0, 2.0), (groupUp.GetInt("ms"), System.Math.Round(groupUp.GetFloat("x"), 2), System.Math.Round(groupUp.GetFloat("z"), 2)));
            // The ally's group-up, sent back with "er" 0, shows the HUD marker with the groupUp
            // sprite. The "er" 231 at the end of this test blocks sending instead.
            Push("mS", ("er", 0), ("ms", 1), ("id", ally.Id), ("x", 3.0), ("z", 2.0));
            Image marker = Game.Private<Image>(Hud, "messageInGame");
            Assert.True(marker.gameObject.activeSelf);
            Assert.Same(Game.Private<Sprite>(Hud, "groupUp"), marker.sprite);

            // Tapping the enemy first gives message 2 its target, which is sent as "oid" with "ty"
            // "av".
            Tap(Net(enemy).transform.position);
            MessageInGameButton.Instance.Message(2);
            ISFSObject focus = sent.Last(r => r.cmd == "mS").data;
            Assert.Equal((2, enemy.Id, "av"), (focus.GetInt("ms"), focus.GetInt("oid"), focus.GetUtfString("ty")));
            Push("mS", ("er", 0), ("ms", 2), ("id", ally.Id), ("oid", enemy.Id), ("ty", "av"));
            Image icon = Game.Private<Image>(Net(enemy), "messageIcon");
            Assert.Same(Game.Private<Sprite>(Net(enemy), "focus"), icon.sprite);

            // Messages 3 and 4 need no target or point, so they go out at once as the third and
            // fourth "mS" requests.
            MessageInGameButton.Instance.Message(3);
            MessageInGameButton.Instance.Message(4);
            Assert.Equal(new[] { 3, 4 }, sent.Where(r => r.cmd == "mS").Skip(2).Select(r => r.data.GetInt("ms")));
            Push("mS", ("er", 0), ("ms", 3), ("id", ally.Id));
            // A message shows on the icon of the player who sent it: the ally's healing request on
            // the ally, and my ok on my own avatar.
            Assert.Same(Game.Private<Sprite>(Net(ally), "iNeedHealing"), Game.Private<Image>(Net(ally), "messageIcon").sprite);
            Push("mS", ("er", 0), ("ms", 4), ("id", Me.Id));
            StrikerSkills mine = PlayersManager.Instance.Avatar.GetComponent<StrikerSkills>();
            Assert.Same(Game.Private<Sprite>(mine, "okIcon"), Game.Private<Image>(mine, "messageIcon").sprite);

            // An "er" of 231 with "cd" 2 blocks the message buttons, and the block is gone after
            // 100 frames.
            Push("mS", ("er", 231), ("cd", 2));
            Assert.True(MessageInGameButton.Instance.block);
            Engine.Run(100);
            Assert.False(MessageInGameButton.Instance.block);
        }

        [Fact]
        public void ConquestTurretsAndCheckpointsAreSpawnedShotAndCaptured()
        {
            EnterArena("Conquest");
            // A conquest asks once for "sD" and then once for "sM", in that order.
            Assert.Equal(new[] { "sD", "sM" }, sent.Select(r => r.cmd).Where(c => c == "sD" || c == "sM"));
            // Turret 1 belongs to faction 2 and turret 2 to faction 1, which is mine, so only
            // turret 2 counts as an ally.
            foreach (var (id, faction) in new[] { (1, 2L), (2, 1L) })
                Game.Server.Send("tO", Game.Reply(true, ("torreta", Data(("id", id), ("fa", faction), ("vi", 1.0), ("es", 1.0)))), Me);
            Engine.Run(2);
            CheckpointTurret turret = PlayersManager.Instance.GetTurretsControl(1);
            Assert.Equal((true, "EnemyT", false), (turret.gameObject.activeSelf, turret.tag, turret.IsAlly));
            Assert.True(PlayersManager.Instance.GetTurretsControl(2).IsAlly);
            Image[] turretIcons = Game.Private<Image[]>(Hud, "turrets"), checkpointIcons = Game.Private<Image[]>(Hud, "checkpoints");
            Assert.Same(Game.Private<Sprite>(Hud, "othersTurrets"), turretIcons[0].sprite);
            Assert.Same(Game.Private<Sprite>(Hud, "myturrets"), turretIcons[1].sprite);
            Assert.Equal(new[] { 1, 0 }, PlayersManager.Instance.CloseToMeTurrets(2, 100));

            // A "dT" naming turret 1 and me starts its fire particles, and "tH" then sets its
            // health bar to 0.3.
            Push("dT", ("idt", 1), ("id", Me.Id));
            Assert.True(Game.Private<ParticleSystem>(turret, "fire").isPlaying);
            Push("tH", ("id", 1), ("sa", 0.3), ("es", 0.0));
            Assert.Equal(0.3f, Game.Private<Image>(turret, "live").fillAmount);
            // The avatar walks to (-4, 0, 5) first. The tap on the turret then has to send "aA"
            // with "oId" 1 and "tp" "cp".
            Tap(new Vector3(-4, 0, 5));
            Engine.Run(60);
            Tap(turret.transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "aA")));
            Assert.Equal((1, "cp"), (sent.First(r => r.cmd == "aA").data.GetInt("oId"), sent.First(r => r.cmd == "aA").data.GetUtfString("tp")));

            // After "tK" the turret model hides, and its turret icon gives way to a checkpoint
            // icon at the same index.
            Push("tK", ("id", 1), ("kId", Me.Id));
            Assert.False(Game.Private<GameObject>(turret, "turret").activeSelf);
            Assert.True(checkpointIcons[0].gameObject.activeSelf);
            Assert.False(turretIcons[0].gameObject.activeSelf);
            Assert.Null(PlayersManager.Instance.CloseToMeTurrets(2, 100));
            // A checkpoint at health 0.2 and state 0 shows as free, and tapping it then sends "cP"
            // with its id.
            Game.Server.Send("kH", Checkpoint(1, true, 0.2, 0), Me);
            Engine.Run(2);
            Assert.Same(Game.Private<Sprite>(Hud, "freeCheckpoint"), checkpointIcons[0].sprite);
            Tap(turret.transform.position);
            Assert.True(Engine.Run(90, () => sent.Any(r => r.cmd == "cP")));
            Assert.Equal(1, sent.First(r => r.cmd == "cP").data.GetInt("id"));
            // Health 1 with state 1 makes the checkpoint full, shown as mine and marked in
            // myCheckpoints.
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
            // Ten seconds left are expected to read as " 9" after Push's two frames, appended to
            // the localized warning.
            Push("afk", ("secondsLeft", 10));
            GameObject afk = Game.Private<GameObject>(Hud, "AfkCanvas");
            Assert.True(afk.activeSelf);
            Assert.Equal(MLManager.GetString("AFKWarning ") + " 9", afk.GetComponent<Text>().text);
            // Any move tap hides the warning within ten frames.
            Tap(new Vector3(-3, 0, -2));
            Engine.Run(10);
            Assert.False(afk.activeSelf);

            // The game sends "qT" on its own within 200 frames. The reply of 11000 ms gives the
            // clock "0:11" in red and switches to the action snapshot.
            Assert.True(Engine.Run(200, () => sent.Any(r => r.cmd == "qT")));
            Push("qT", ("t", 11000L));
            Engine.Run(33);
            Text clock = Game.Private<Text>(Hud, "timeMEnu");
            Assert.Equal(("0:11", Color.red), (clock.text, clock.color));
            Assert.Same(Game.Private<UnityEngine.Audio.AudioMixerSnapshot>(ArenaSoundTrack.Instance, "action"), UnityEngine.Audio.AudioMixerSnapshot.Current);

            // A touch that begins at (50, 1050) in screen pixels opens the exit pop-up. The room
            // is then left within 120 frames, with the filled bar at 1.
            Input.SetTouches(new Touch { position = new Vector2(50, 1050), phase = TouchPhase.Began });
            Engine.Run(1);
            Assert.True(Game.Private<GameObject>(Hud, "exitPopUP").activeSelf);
            Assert.True(Engine.Run(120, () => !game.UserList.Contains(Me)));
            Assert.Equal(1f, Game.Private<Image>(Hud, "filledBar").fillAmount, 3);
            // Putting Me back into Menu on the server side brings up the Menu scene.
            Game.Server.JoinRoom(Me, Game.Server.GetRoomByName("Menu"));
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu"));
        }

        [Fact]
        public void BattleEndRewardsXpOffersTheVideoAndTheShareThenGoesBack()
        {
            // Replies for the video and share requests are set before the battle, so they are
            // ready whenever the game asks.
            Game.Answer("video_reward", p => Game.Reply(true, ("vire_quantity", 50), ("vire_type", "xp")));
            Game.Answer("facebook_share", p => Game.Reply(true, ("vc", 10)));
            EnterArena();
            Avatar mine = UserManager.Instance.CurrentAvatar;
            long xp = mine.Xp;
            Victory();
            GameObject popUp = Game.Private<GameObject>(Hud, "popUpVictory");
            Assert.Equal(MLManager.GetString("victorybattle"), popUp.GetComponentInChildren<Text>(true).text);
            Assert.Contains("Victory", popUp.GetComponent<Animator>().Triggers);
            // The 10000 is added to the avatar's own xp, and "c_id" 2 lands in its consumables.
            Assert.Equal(xp + 10000, mine.Xp);
            Assert.Contains(mine.Consumables, c => c.Id == 2);
            // The final screen appears within 200 frames, showing the earned xp and the
            // consumable's localized name.
            Assert.True(Engine.Run(200, () => Game.Private<GameObject>(Hud, "finalScreen").activeSelf));
            Assert.Equal(MLManager.GetString("xpearndbattle") + " +10000", Hud.earndXPText.text);
            Assert.Equal(MLManager.GetString("consumable2", true), Game.Private<Text>(Hud, "rewardNameText").text);
            Assert.Equal(6, mine.Level);

            Button video = Hud.videoAdButton.GetComponent<Button>();
            // Marking the "end_battle" rewarded video ready makes the video button interactable.
            Tapdaq.AdManager.SetRewardedVideoReady("end_battle");
            Assert.True(video.interactable);
            // The reward reply gives 50 xp, and the earned text is expected to read +100.
            ArenaNetManager.Instance.TappedReward();
            Engine.Run(2);
            Assert.Equal(MLManager.GetString("xpearndbattle") + " +100", Hud.earndXPText.text);

            // The next Facebook login succeeds, and the share reply of 10 coins is expected to
            // leave 510 virtcoins after six frames.
            Facebook.Unity.FB.SetNextLogin("fb-share");
            ArenaNetManager.Instance.shareInFacebook(1);
            Engine.Run(6);
            Assert.Equal(510, UserManager.Instance.Virtcoins);

            ArenaNetManager.Instance.GoToMenuEndBatle(1);
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu"));
        }

        [Fact]
        public void TheBattlesEndStopsTheMusicAndPlaysTheEndTrack()
        {
            EnterArena();
            AudioSource music = Game.Private<AudioSource>(ArenaSoundTrack.Instance, "soundTrackPlayer");
            // The battle track plays until the victory message, which stops it and starts the end
            // track.
            Assert.True(music.isPlaying);
            Victory();
            Assert.False(music.isPlaying);
            Assert.True(Game.Private<AudioSource>(ArenaSoundTrack.Instance, "endBattlePlayer").isPlaying);
        }

        [Fact]
        public void TheTutorialBattleGuidesWithTheHandAndSmith()
        {
            EnterArena(tutorial: true);
            ArenaTutorialManager tutorial = ArenaTutorialManager.Instance;
            Text smith = Game.Private<Text>(tutorial, "smithText");
            // A tutorial room shows the tutorial container at once, with Smith's "tutorial02" text
            // and the hand placed on the enemy's canvas.
            Assert.True(Game.Private<Image>(Hud, "tutorialContainer").gameObject.activeSelf);
            Assert.Equal(MLManager.GetString("tutorial02"), smith.text);
            GameObject hand = Game.Private<GameObject>(tutorial, "hand");
            Assert.Same(Net(enemy).GetComponentInChildren<Canvas>().transform, hand.transform.parent);

            Tap(Net(enemy).transform.position);
            // hand is a Unity object, so this waits for it to be destroyed after the enemy is
            // tapped.
            Assert.True(Engine.Run(60, () => hand == null));
            Assert.Equal(MLManager.GetString("tutorial03"), smith.text);
            GameObject abilityHand = Game.Private<GameObject>(tutorial, "abilityHand");
            Assert.True(abilityHand.activeSelf);
            // Pressing skill 1's button hides the ability hand.
            SkillButtons.Intance.Skill(2);
            Assert.False(abilityHand.activeSelf);

            // A checkpoint from "sC" plus the enemy's death move the tutorial to "tutorial04",
            // with a new hand on checkpoint 1's canvas.
            Game.Server.Send("sC", Checkpoint(1, true, 0, 0), Me);
            Push("kI", ("id", enemy.Id), ("killerId", Me.Id), ("kH", 0));
            Assert.Equal(MLManager.GetString("tutorial04"), smith.text);
            // Read again, because the earlier hand was destroyed.
            hand = Game.Private<GameObject>(tutorial, "hand");
            Assert.Same(PlayersManager.Instance.GetTurretsObget(1).GetComponentInChildren<Canvas>().transform, hand.transform.parent);
            Engine.Run(30);
            // After 30 frames, tapping the checkpoint destroys the hand within one frame.
            Tap(PlayersManager.Instance.GetTurretsObget(1).transform.position);
            Engine.Run(1);
            Assert.True(hand == null);

            // Winning the tutorial marks the first battle as done and gives a reward named from
            // "servers" and "tier1" instead of the consumable.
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
            // LH on the enemy sets IsLastHit.
            Push("iS", ("id", enemy.Id), ("sk", "LH"));
            Assert.True(Net(enemy).IsLastHit);

            float range = Net(ally).thisAvatar.range;
            // RA with "va" 2 doubles the ally's range, and its end, sent with the same "va",
            // brings the range back to where it started.
            Push("iS", ("id", ally.Id), ("sk", "RA"), ("va", 2.0), ("idc", ally.Id));
            Assert.Equal(range * 2, Net(ally).thisAvatar.range);
            Push("eS", ("id", ally.Id), ("sk", "RA"), ("va", 2.0), ("cd", 5.0), ("idc", ally.Id));
            Assert.Equal(range, Net(ally).thisAvatar.range);

            GameObject healPlus = Game.Private<GameObject>(PlayersManager.Instance.Avatar.GetComponent<StrikerParticlesFX>(), "healPlusICON");
            // H+ on me, with the ally as "fId", shows the heal icon from its start until its end.
            Push("iS", ("id", Me.Id), ("sk", "H+"), ("fId", ally.Id));
            Assert.True(healPlus.activeSelf);
            Push("eS", ("id", Me.Id), ("sk", "H+"), ("fId", ally.Id), ("cd", 5.0));
            Assert.False(healPlus.activeSelf);
        }

        [Fact]
        public void AfterAConquestTheAvatarKeepsTheHealthItEndedWith()
        {
            EnterArena("Conquest");
            // Milliseconds since the epoch, the unit the avatar's Timestamp is compared in.
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Victory(100);
            Avatar mine = UserManager.Instance.CurrentAvatar;
            // After a conquest victory the avatar's Timestamp lies within five seconds of the
            // victory, and its Health equals the 100 the message sent.
            Assert.InRange(mine.Timestamp, now - 5000, now + 5000);
            Assert.Equal(100f, mine.Health);
        }

        [Fact]
        public void LeavingAConquestOpensTheOlderMenuWithItsTexts()
        {
            int versions = 0;
            // Counts "supported_versions" requests; the return to the menu has to ask exactly
            // once.
            Game.Server.AddExtensionHandler("supported_versions", (user, data, room) => versions++);
            EnterArena("Conquest");
            // GoToMenu(1) leaves the battle room, and the test then puts Me into Menu itself.
            ArenaNetManager.Instance.GoToMenu(1);
            Assert.True(Engine.Run(10, () => !game.UserList.Contains(Me)));
            Game.Server.JoinRoom(Me, Game.Server.GetRoomByName("Menu"));
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu" && ScreenManager.Instance != null && ScreenManager.Instance.CurrentScreen != null));
            var menu = Assert.IsType<MainMenu>(ScreenManager.Instance.CurrentScreen);
            Assert.Equal(MLManager.GetString("menuButton1"), Game.Private<Text>(menu, "textButton1").text);
            Assert.Equal(1, versions);
        }

        [Fact]
        public void APlayerOfTheServerLeavesTheBattleInfo()
        {
            EnterArena();
            // A player logged in as "Bot npc7", marked isNpc on team 2 and spawned at (-3, 3).
            User npc = Player("Bot npc7");
            Game.Server.SetUserVariables(npc, new SFSUserVariable("isNpc", true), new SFSUserVariable("team", 2));
            Game.Server.JoinRoom(npc, game);
            Game.Server.Send("sP", Spawn(npc, 1, 2, -3, 3), Me);
            Engine.Run(3);
            GameObject enemies = Game.Private<GameObject>(Hud, "EnemyList");
            // The enemy list shows this player under the name "Bot ", and leaving the room removes
            // that entry.
            Assert.Contains("Bot ", enemies.GetComponentsInChildren<BattleInfoItem>().Select(i => i.getAvatarName()));
            Game.Server.LeaveRoom(npc, game);
            Engine.Run(3);
            Assert.DoesNotContain("Bot ", enemies.GetComponentsInChildren<BattleInfoItem>().Select(i => i.getAvatarName()));
        }

        /// <summary>The request of the command the game sent last, with its skill, target and target type.</summary>
        (int, int, string) Request(string cmd, string target)
        {
            // The latest request of that command. target is "oI" for "aH" and "id" for "sH".
            ISFSObject data = sent.Last(r => r.cmd == cmd).data;
            return (data.GetInt("h"), data.GetInt(target), data.GetUtfString("tp"));
        }

        /// <summary>The fighter's sound source playing the clip whose path ends with the given one, if any.</summary>
        static AudioSource Playing(Component fighter, string clip)
        {
            // Only sources that are playing count. Matching after a "/" requires a whole last part
            // of the name, and the "Stereo/" or "Mono/" prefix in the given name separates the own
            // avatar's clips from a remote fighter's.
            return fighter.GetComponentsInChildren<AudioSource>().FirstOrDefault(a => a.isPlaying && a.clip.name.EndsWith("/" + clip));
        }

        [Fact]
        public void TheStrikersRageGoesToTheServerAndPlaysFromItsStartToItsEnd()
        {
            // Button 5 casts skill 4 on me straight away, sent as both "aH" and "sH" with "h" 4.
            EnterArena(skills: 4);
            AvatarArena me = PlayersManager.Instance.Avatar;
            SkillButtons.Intance.Skill(5);
            Engine.Run(1);
            Assert.Equal((4, Me.Id, "av"), Request("aH", "oI"));
            Assert.Equal((4, Me.Id, "av"), Request("sH", "id"));

            // The server's reply with cd 20 and du 8 starts the stereo rage clip and its looping
            // clip.
            Push("rH", ("id", Me.Id), ("h", 4), ("ly", 1), ("cd", 20.0), ("du", 8.0));
            Assert.NotNull(Playing(me, "Stereo/Rage 13-06"));
            Assert.True(Playing(me, "Rage Loop 23-06").loop);
            // The RG start adds one effect under ragePosition. Its end removes the effect, shows
            // the 20 cooldown on numberCD[3] (skill 4) and plays the final loop.
            Push("iS", ("id", Me.Id), ("sk", "RG"));
            Transform rage = Game.Private<Transform>(me.GetComponent<StrikerParticlesFX>(), "ragePosition");
            Assert.Equal(1, rage.childCount);
            Push("eS", ("id", Me.Id), ("sk", "RG"), ("cd", 20.0));
            Assert.Equal("20", Game.Private<Text[]>(Hud, "numberCD")[3].text);
            Assert.NotNull(Playing(me, "Rage final loop 23-06"));
            Assert.Equal(0, rage.childCount);

            // A hit plays either clip of its weapon's pair of impacts (weapon 1's sound is the pair 2 and 3).
            AudioClip[] impacts = Game.Private<AudioClip[]>(me.GetComponent<StrikerFXSound>(), "inpac1");
            AudioSource impact = Game.Private<AudioSource>(me.GetComponent<StrikerFXSound>(), "impactAudio");
            // Thirty calls, each one reading the clip the impact source was given.
            var heard = Enumerable.Range(0, 30).Select(i => { me.SendMessage("InpactSoundFx"); return impact.clip; }).ToList();
            // The distinct clips, sorted by their index in the array, must be exactly impacts 2
            // and 3.
            Assert.Equal(new[] { impacts[2], impacts[3] }, heard.Distinct().OrderBy(c => System.Array.IndexOf(impacts, c)));
        }

        [Fact]
        public void TheFixersReboundGoesToTheServerAndPlaysFromItsStartToItsEnd()
        {
            // A Fixer (type 2) with skill 18, cast on me with button 19.
            EnterArena(type: 2, skills: 18);
            Fixer me = (Fixer)PlayersManager.Instance.Avatar;
            SkillButtons.Intance.Skill(19);
            Engine.Run(1);
            Assert.Equal((18, Me.Id, "av"), Request("aH", "oI"));
            Assert.Equal((18, Me.Id, "av"), Request("sH", "id"));
            // The cast sets skills and fires the "Skill 18" trigger; 30 frames later skills is off
            // again.
            Assert.True(me.skills);
            Assert.Contains("Skill 18", me.GetComponent<Animator>().Triggers);

            Push("rH", ("id", Me.Id), ("h", 18), ("ly", 1), ("cd", 20.0));
            // The RE start parents the rebound particles to me and starts a looping clip. Its end
            // destroys the particles, shows 20 on numberCD[17] and stops the loop within 30
            // frames.
            Push("iS", ("id", Me.Id), ("sk", "RE"), ("idc", Me.Id));
            ParticleSystem rebound = Game.Private<ParticleSystem>(me.GetComponent<FixerParticlesFX>(), "reB");
            Assert.Same(me.transform, rebound.transform.parent);
            AudioSource loop = Playing(me, "Stereo/Rebound Loop Fixer");
            Assert.True(loop.loop);
            Engine.Run(30);
            Assert.False(me.skills);
            Push("eS", ("id", Me.Id), ("sk", "RE"), ("cd", 20.0), ("idc", Me.Id));
            Assert.Equal("20", Game.Private<Text[]>(Hud, "numberCD")[17].text);
            Assert.True(rebound == null);
            Assert.True(Engine.Run(30, () => !loop.isPlaying));
        }

        [Fact]
        public void AFixerTappingTheGroundDuringACastGoesThereOnceItEnds()
        {
            EnterArena(type: 2, skills: 18);
            SkillButtons.Intance.Skill(19);
            Engine.Run(1);
            // The tap comes one frame after the cast began, and within 90 frames the Fixer is
            // expected near the tapped point.
            Tap(new Vector3(3, 0, -3));
            Engine.Run(90);
            Assert.True(Vector3.Distance(PlayersManager.Instance.Avatar.transform.position, new Vector3(3, 0, -3)) < 0.2f);
        }

        [Fact]
        public void AGunnerTappingTheGroundDuringACastGoesThereOnceItEnds()
        {
            // Skill 12 on button 13 needs a target, so the ground tap comes only once the Gunner's
            // skills flag is on.
            EnterArena(type: 3, skills: 12);
            Gunner me = (Gunner)PlayersManager.Instance.Avatar;
            SkillButtons.Intance.Skill(13);
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(60, () => Game.Private<bool>(me, "skills")));
            Tap(new Vector3(3, 0, -3));
            Engine.Run(90);
            Assert.True(Vector3.Distance(me.transform.position, new Vector3(3, 0, -3)) < 0.2f);
        }

        [Fact]
        public void TheGunnersTriggerHappyAndFlameThrowerGoToTheServerAndPlayFromTheirStartToTheirEnd()
        {
            // Button 2 casts skill 1 on me.
            EnterArena(type: 3, skills: new[] { 1, 2 });
            Gunner me = (Gunner)PlayersManager.Instance.Avatar;
            GameObject triggerHappy = Game.Private<GameObject>(me.GetComponent<GunnerParticlesFX>(), "triggerHappy");
            SkillButtons.Intance.Skill(2);
            Engine.Run(1);
            Assert.Equal((1, Me.Id, "av"), Request("aH", "oI"));
            Assert.Equal((1, Me.Id, "av"), Request("sH", "id"));
            Push("rH", ("id", Me.Id), ("h", 1), ("ly", 1), ("cd", 20.0));
            // TH with "va" 1.5 sets attackRate to 0.5 and shows its effect and clips; its end
            // brings attackRate back to 1.
            Push("iS", ("id", Me.Id), ("sk", "TH"), ("va", 1.5));
            Assert.Equal(0.5f, me.attackRate);
            Assert.True(triggerHappy.activeSelf);
            Assert.NotNull(Playing(me, "Gunner Trigger happy in 22-02"));
            Assert.True(Playing(me, "Gunner Trigger Happy loop 26-01").loop);
            Push("eS", ("id", Me.Id), ("sk", "TH"), ("va", 1.5), ("cd", 20.0));
            Assert.Equal(1f, me.attackRate);
            Assert.False(triggerHappy.activeSelf);
            Assert.NotNull(Playing(me, "Gunner Trigger happy out 22-02"));

            // Button 3 casts skill 2. "FT" then holds the FlameTower state, with cancel button 1
            // shown, until its end returns Idle and numberCD[1] shows 20.
            SkillButtons.Intance.Skill(3);
            Engine.Run(2);
            Assert.Equal((2, Me.Id, "av"), Request("sH", "id"));
            Push("rH", ("id", Me.Id), ("h", 2), ("ly", 1), ("cd", 20.0));
            Push("iS", ("id", Me.Id), ("sk", "FT"));
            Assert.Equal(Gunner.GunnerState.FlameTower, me.currentState);
            Assert.True(Game.Private<GameObject[]>(Hud, "cancelButton")[1].activeSelf);
            Assert.NotNull(Playing(me, "Gunner Flamethrower in 17-01"));
            Push("eS", ("id", Me.Id), ("sk", "FT"), ("cd", 20.0));
            Assert.Equal(Gunner.GunnerState.Idle, me.currentState);
            Assert.Equal("20", Game.Private<Text[]>(Hud, "numberCD")[1].text);
        }

        [Fact]
        public void RemoteFightersShowTheSkillsTheServerSaysTheyUse()
        {
            EnterArena();
            User striker = Player();
            Game.Server.JoinRoom(striker, game);
            // The room's abilities are replaced with a list that adds the new player as a Striker
            // with skill 4, before that player is spawned on team 2.
            Game.Server.SetRoomVariables(game, Abilities((Me, 1, new[] { 1, 2 }), (ally, 2, new[] { 1, 2 }), (enemy, 3, new[] { 2, 12 }), (striker, 1, new[] { 4 })));
            Game.Server.Send("sP", Spawn(striker, 1, 2, -3, 3, 4), Me);
            Engine.Run(2);
            NetPlayers remote = Net(striker);
            // A remote fighter plays the mono form of the same rage clip, and RG adds one effect
            // under its ragePosition.
            Push("rH", ("id", striker.Id), ("h", 4), ("ly", 1), ("cd", 20.0), ("du", 8.0));
            Assert.NotNull(Playing(remote, "Mono/Rage 13-06"));
            Push("iS", ("id", striker.Id), ("sk", "RG"));
            Assert.Equal(1, Game.Private<Transform>(remote.GetComponent<StrikerParticlesFX>(), "ragePosition").childCount);

            // For the ally Fixer, the "rH" of skill 1 alone parents its "av" particles to the ally
            // and starts the mono loop. The "VA" end destroys them.
            Push("rH", ("id", ally.Id), ("h", 1), ("ly", 1), ("cd", 20.0));
            ParticleSystem vampiric = Game.Private<ParticleSystem>(Net(ally).GetComponent<FixerParticlesFX>(), "av");
            Assert.Same(Net(ally).transform, vampiric.transform.parent);
            Assert.NotNull(Playing(Net(ally), "Mono/Fixer Life Vampiric Attack Loop 24-01 02"));
            Push("eS", ("id", ally.Id), ("sk", "VA"), ("cd", 20.0));
            Assert.True(vampiric == null);

            // FT on the enemy sets its Animator bool "Skill 2" until the skill ends.
            Push("iS", ("id", enemy.Id), ("sk", "FT"));
            Assert.True(Net(enemy).GetComponent<Animator>().GetBool("Skill 2"));
            Assert.NotNull(Playing(Net(enemy), "Mono/Gunner Flamethrower in 17-01"));
            Push("eS", ("id", enemy.Id), ("sk", "FT"), ("cd", 20.0));
            Assert.False(Net(enemy).GetComponent<Animator>().GetBool("Skill 2"));

            // The enemy's sticky bomb, thrown at me by its animation, explodes when the server ends it, every part sized to its range.
            Push("aN", ("id", enemy.Id), ("msg", 8), ("ly", Me.Id));
            // Fires the animation event for the bomb after "aN" msg 8 named me as "ly".
            Net(enemy).SendMessage("StickyBomb");
            Push("eS", ("id", enemy.Id), ("sk", "SB"), ("cd", 20.0));
            ParticleSystem explosion = GameObject.Find("Explosion(Clone)").GetComponent<ParticleSystem>();
            Assert.NotEqual(1f, explosion.main.startSize.constant);
            Assert.Equal(explosion.main.startSize.constant, explosion.transform.Find("Sparks").GetComponent<ParticleSystem>().main.startSize.constant);
        }

        [Fact]
        public void StunKnockBackRageAndSilenceChangeTheStrikersState()
        {
            EnterArena(skills: 4);
            Striker me = (Striker)PlayersManager.Instance.Avatar;
            NavMeshAgent agent = me.GetComponent<NavMeshAgent>();
            // ST sets the Stun state, turns off the nav agent and switches to the stun mixer
            // snapshot. Its end restores Idle, the agent and the normal snapshot.
            Push("iS", ("id", Me.Id), ("sk", "ST"));
            Assert.Equal((Striker.StrikerState.Stun, false), (Game.Private<Striker.StrikerState>(me, "currentState"), agent.enabled));
            Assert.Same(Game.Private<UnityEngine.Audio.AudioMixerSnapshot>(AudioMixerManager.Instance, "stun"), UnityEngine.Audio.AudioMixerSnapshot.Current);
            Assert.NotNull(Game.Private<ParticleSystem>(me.GetComponent<StrikerParticlesFX>(), "stumP"));
            Push("eS", ("id", Me.Id), ("sk", "ST"), ("cd", 0.0));
            Assert.Equal((Striker.StrikerState.Idle, true), (Game.Private<Striker.StrikerState>(me, "currentState"), agent.enabled));
            Assert.Same(Game.Private<UnityEngine.Audio.AudioMixerSnapshot>(AudioMixerManager.Instance, "normal"), UnityEngine.Audio.AudioMixerSnapshot.Current);

            // A "ti" with "ha" 3 puts me at (1, 0, -2) in AlteredState with the agent off, and the
            // game reports it with "sA" msg 9 and "ly" 0. Within 30 frames the agent is back and
            // the state is Idle.
            Game.Server.Send("ti", Game.Reply(true, ("ha", 3), ("id", Me.Id), ("transform", At(1, -2))), Me);
            Engine.Run(2);
            Assert.Equal((Striker.StrikerState.AlteredState, false), (Game.Private<Striker.StrikerState>(me, "currentState"), agent.enabled));
            Assert.Equal((9, 0), (sent.Last(r => r.cmd == "sA").data.GetInt("msg"), sent.Last(r => r.cmd == "sA").data.GetInt("ly")));
            Assert.Equal(new Vector3(1, 0, -2), me.transform.position);
            Assert.True(Engine.Run(30, () => agent.enabled));
            Assert.Equal(Striker.StrikerState.Idle, Game.Private<Striker.StrikerState>(me, "currentState"));

            // An "aP" with "hp" 3 starts the rage loop clip without any skill press.
            Push("aP", ("id", Me.Id), ("hp", 3), ("du", 5.0));
            Assert.True(Playing(me, "Rage Loop 23-06").loop);

            // SI from the enemy sets silence, shows its icon and empties the fill of skill 4's
            // button; its end refills the button.
            Push("iS", ("id", Me.Id), ("sk", "SI"), ("idc", enemy.Id));
            Assert.True(Game.Private<bool>(me, "silence"));
            Assert.True(Game.Private<GameObject>(me.GetComponent<StrikerParticlesFX>(), "silentICON").activeSelf);
            Assert.Equal(0f, Game.Private<Image[]>(Hud, "skillsButon")[3].fillAmount);
            Push("eS", ("id", Me.Id), ("sk", "SI"), ("idc", enemy.Id), ("cd", 0.0));
            Assert.False(Game.Private<bool>(me, "silence"));
            Assert.Equal(1f, Game.Private<Image[]>(Hud, "skillsButon")[3].fillAmount);
        }

        [Fact]
        public void AGunnerThatCancelsTheBazookasAimStillAttacksATappedEnemy()
        {
            EnterArena(type: 3, skills: 5);
            // Button 6 for skill 5 enters Mortero, and the second press cancels it. A tap on the
            // enemy afterward must still send "aA".
            SkillButtons.Intance.Skill(6);
            Assert.Equal(Gunner.GunnerState.Mortero, ((Gunner)PlayersManager.Instance.Avatar).currentState);
            SkillButtons.Intance.Skill(6);
            Tap(Net(enemy).transform.position);
            Assert.True(Engine.Run(60, () => sent.Any(r => r.cmd == "aA")));
        }

        [Fact]
        public void AKnockedGunnerReportsNoSpeedUntilItStandsAgain()
        {
            EnterArena(type: 3);
            Gunner me = (Gunner)PlayersManager.Instance.Avatar;
            // Walking to (0, 0, -5) first makes the last "sA" msg 1 carry a nonzero "ly".
            Tap(new Vector3(0, 0, -5));
            Engine.Run(5);
            Assert.NotEqual(0, sent.Last(r => r.cmd == "sA" && r.data.GetInt("msg") == 1).data.GetInt("ly"));
            // Cleared so the count below holds only what the knock produces.
            sent.Clear();
            Game.Server.Send("ti", Game.Reply(true, ("ha", 3), ("id", Me.Id), ("transform", At(0, -1))), Me);
            Engine.Run(10);
            Assert.Equal(Gunner.GunnerState.AlteredState, me.currentState);
            // Ten frames of the knock produce exactly one "sA" msg 1.
            Assert.Single(sent, r => r.cmd == "sA" && r.data.GetInt("msg") == 1);

            // A stun is started and ended in between, and the next knock is then reported again
            // with "sA" msg 9.
            Push("iS", ("id", Me.Id), ("sk", "ST"));
            Engine.Run(30);
            Push("eS", ("id", Me.Id), ("sk", "ST"), ("cd", 0.0));
            sent.Clear();
            Game.Server.Send("ti", Game.Reply(true, ("ha", 3), ("id", Me.Id), ("transform", At(0, -1))), Me);
            Engine.Run(2);
            Assert.Contains(sent, r => r.cmd == "sA" && r.data.GetInt("msg") == 9);
        }
    }
}
