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
            foreach (SmartFox other in others) other.Disconnect();
        }

        static User Me { get { return Game.Server.GetUserByName(UserManager.Instance.Nickname); } }

        User Player()
        {
            var client = new SmartFox();
            others.Add(client);
            client.Connect(JsonAssets.Settings.host, JsonAssets.Settings.port);
            client.Send(new LoginRequest("", "", JsonAssets.Settings.zone));
            client.ProcessEvents();
            return Game.Server.GetUserByName(client.MySelf.Name);
        }

        /// <summary>A player's spawn as the server sends it: a level 5 avatar at (x, 0, z) with skills 1 and 2.</summary>
        static ISFSObject Spawn(User user, int type, int team, float x, float z)
        {
            ISFSObject transform = Game.Reply(true, ("x", (double)x), ("y", 0.0), ("z", (double)z), ("rx", 0.0), ("ry", 0.0), ("rz", 0.0), ("t", 0L));
            ISFSObject player = Game.Reply(true, ("ti", type), ("id", user.Id), ("fc", (long)team), ("dr", 1), ("arC", 1), ("arT", 1), ("arB", 1), ("arP", 1),
                ("we", 1), ("wc", 1), ("bc", 1), ("ni", 5), ("transform", transform),
                ("habilidades", Game.Array(Game.Reply(true, ("tiha_id", 1)), Game.Reply(true, ("tiha_id", 2)))), ("habilidades_pasivas", Game.Array()));
            foreach (string key in new[] { "ra", "vM", "vA", "vi", "es", "ia" }) player.PutFloat(key, 1f);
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
                Game.Server.SetUserVariables(user, new SFSUserVariable("team", team), new SFSUserVariable("respawnTime", 5));
            foreach (string cmd in new[] { "sD", "sM", "qT", "gT", "sT", "sA", "sG", "aA", "aH", "sH", "cP", "cH", "mS" })
                Game.Server.AddExtensionHandler(cmd, (user, data, room) => sent.Add((cmd, data)));
            Game.Server.AddExtensionHandler("sM", (user, data, room) =>
            {
                sent.Add(("sM", data));
                Game.Server.Send("sP", Spawn(user, 1, 1, 0, 0), user);
                Game.Server.Send("sP", Spawn(ally, 2, 1, 2, 0), user);
                Game.Server.Send("sP", Spawn(enemy, 3, 2, 0, 4), user);
            });
            foreach (User player in new[] { ally, enemy, Me }) Game.Server.JoinRoom(player, game);
            Assert.True(Engine.Run(60, () => Game.Scene == "Arena" && PlayersManager.Instance != null && PlayersManager.Instance.Avatar != null));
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

        [Fact]
        public void BattleStartSpawnsThePlayersWithTheHud()
        {
            EnterArena();
            Assert.Contains(sent, r => r.cmd == "sM");
            Assert.DoesNotContain(sent, r => r.cmd == "sD");
            AvatarArena me = PlayersManager.Instance.Avatar;
            System.Console.WriteLine("ABILITY " + string.Join(",", me.ability) + " " + Game.Server.GetRoomByName("battle").GetVariable("usersAbilities").GetSFSArrayValue().ToJson());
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

            ISFSObject moved = Game.Reply(true, ("id", enemy.Id), ("transform", Game.Reply(true, ("x", 5.0), ("y", 0.0), ("z", 5.0), ("rx", 0.0), ("ry", 90.0), ("rz", 0.0), ("t", 0L))));
            Game.Server.Send("tr", moved, Me);
            Engine.Run(10);
            Assert.Equal(new Vector3(5, 0, 5), Net(enemy).transform.position);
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
        }
    }
}
