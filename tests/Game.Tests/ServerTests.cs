/*
 * Drives the map, server info, conquest lobby and my-servers screens with scripted replies and
 * with Game.Server, a server-side handle used to create rooms, set room and user variables, send
 * messages and look up users. As in the faction tests, Serve records each request before answering
 * and Last reads the newest one per command. Lobby builds a conquest lobby room from Player
 * entries and joins the logged-in player through Join; Guest adds further logged-in users whose
 * server-side User can then be put into that room. Each action is followed by Engine.Run before
 * the screen state is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using Bravavia;
using GoShared;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Game.Start and an empty sent list precede
        /// every test.
        /// </summary>
        public ServerTests()
        {
            Game.Start();
        }

        readonly List<(string cmd, ISFSObject data)> sent = new List<(string, ISFSObject)>();

        /// <summary>Answers the command as the game server would and keeps what the game sent.</summary>
        void Serve(string cmd, System.Func<ISFSObject, ISFSObject> reply)
        {
            Game.Answer(cmd, p => { sent.Add((cmd, p)); return reply(p); });
        }

        ISFSObject Last(string cmd) { return sent.Last(s => s.cmd == cmd).data; }

        static ScreenId Current { get { return ScreenManager.Instance.CurrentScreen.Id; } }

        /// <summary>
        /// The server-side User for the logged-in player, looked up by nickname.
        /// </summary>
        static User Me { get { return Game.Server.GetUserByName(UserManager.Instance.Nickname); } }

        /// <summary>A server as the game server lists it: level 1-5, 3 vs 3, 100 VC an hour, 10 PC.</summary>
        static ISFSObject Site(int sid, string name, int status, string ownerType, string owner, bool premium = false)
        {
            // svcph 100 and scp 10 give the info panel's 100 VC and 10 cp, mp 3 gives 3vs3, and
            // sovc 40 with socp 5 are the values the edit screen starts from.
            return Game.Reply(true, ("sid", sid), ("sn", name), ("st", status), ("ot", ownerType), ("on", owner), ("si", "none"), ("sp", premium),
                ("sbl", 1), ("stl", 5), ("mp", 3), ("scp", 10L), ("svcph", 100L), ("sovc", 40L), ("socp", 5L), ("sc", 0), ("ts", 0), ("slat", 40.0), ("slon", -3.0));
        }

        /// <summary>
        /// Static, so it keeps counting across test instances: each lobby gets a new room name, and
        /// tests find the latest as lobby plus this count.
        /// </summary>
        static int lobbies;

        /// <summary>
        /// The server's conquest lobby of a server that faction 7, "Blue", owns, 2 vs 2, with
        /// the players in battle, two of five checkpoints lost, and me in it as a level 5 Striker.
        /// </summary>
        static Room Lobby(params ISFSObject[] players)
        {
            var none = new SFSArray();
            // The counter is incremented before use, so the first lobby is lobby1.
            Room lobby = Game.Server.CreateRoom(new RoomSettings("lobby" + ++lobbies) { GroupId = "conquestLobby" });
            // Sides are split by factionId: entries of faction 7, the owner, defend and all others
            // attack; checkpoints are 2 lost of 5, and both alternate lists share one empty array.
            Game.Server.SetRoomVariables(lobby, new SFSRoomVariable("serverData", Game.Reply(true, ("sn", "Alpha"), ("mp", 2), ("mpa", 0), ("slvl", 5))),
                new SFSRoomVariable("ownerType", "faction"), new SFSRoomVariable("ownerName", "Blue"), new SFSRoomVariable("serverOwner", 7),
                new SFSRoomVariable("players", Game.Array(players)), new SFSRoomVariable("checkpoints", Game.Reply(true, ("lost", 2), ("total", 5))),
                new SFSRoomVariable("slotsTakenAttackers", Game.Array(players.Where(p => p.GetInt("factionId") != 7).ToArray())),
                new SFSRoomVariable("slotsTakenDefenders", Game.Array(players.Where(p => p.GetInt("factionId") == 7).ToArray())),
                new SFSRoomVariable("alternatePlayersAttacker", none), new SFSRoomVariable("alternatePlayersDefender", none));
            // The logged-in player joins as faction 0 only after all room variables are set.
            Join(Me, lobby, 0, AvatarType.Striker);
            return lobby;
        }

        static void Join(User user, Room lobby, int faction, AvatarType avatar)
        {
            // User variables, avatar level 5 included, are set before JoinRoom so the user carries
            // them when entering.
            Game.Server.SetUserVariables(user, new SFSUserVariable("facc_id", faction), new SFSUserVariable("factionName", ""),
                new SFSUserVariable("avatarType", (int)avatar), new SFSUserVariable("avatarLevel", 5));
            Game.Server.JoinRoom(user, lobby);
        }

        static ISFSObject Player(User user, int faction, AvatarType avatar)
        {
            // factionId here, not the user variable, is what Lobby uses to choose the side.
            return Game.Reply(true, ("name", user.Name), ("userName", user.Name), ("id", user.Id), ("factionId", faction), ("avatarType", (int)avatar), ("avatarLevel", 5));
        }

        /// <summary>Another player, logged in as a guest from a second client.</summary>
        static User Guest()
        {
            // A separate SmartFox client connects to the configured host, port and zone; its
            // events are processed once so the login is handled before the lookup by MySelf.Name.
            var other = new SmartFox();
            other.Connect(Bravavia.Serializable.JsonAssets.Settings.host, Bravavia.Serializable.JsonAssets.Settings.port);
            other.Send(new LoginRequest("", "", Bravavia.Serializable.JsonAssets.Settings.zone));
            other.ProcessEvents();
            return Game.Server.GetUserByName(other.MySelf.Name);
        }

        static string[] Names(Component list)
        {
            // Reads names in child order, free-slot placeholders included.
            return list.GetComponentsInChildren<PlayerItem>().Select(p => p.playerName.text).ToArray();
        }

        [Fact]
        public void ServerInfoShowsAPinsServerAndGivesItsReward()
        {
            // map_servers goes through Game.Answer directly, so it is not recorded in sent.
            Game.Answer("map_servers", p => Game.Reply(true, ("ts", 0), ("data", Game.Array(Site(4, "Tower", 2, "hacker", "bob")))));
            // check is answered without an amount; any other action, such as consume, yields 50.
            Serve("server_reward", p => p.GetUtfString("ac") == "check" ? Game.Reply(true, ("ac", "check")) : Game.Reply(true, ("ac", "consume"), ("amount", 50)));
            NewMenu menu = Game.EnterMenu();
            Object.FindObjectsOfType<InfoPin>().First(p => p.Id == 4).InfoPinTouch();
            Engine.Run(3);

            var info = Game.Field<ServerInfo>(menu, "serverInfo");
            Assert.Equal("TOWER", Game.Field<Text>(info, "serverNameText").text);
            // Owner type and owner name are joined and upper-cased.
            Assert.Equal((MLManager.GetString("hacker") + ": bob").ToUpper(), Game.Field<Text>(info, "serverHackedByText").text);
            Assert.Equal(MLManager.GetString("statusText2"), Game.Field<Text>(info, "statusText").text);
            Assert.Equal("100 " + MLManager.GetString("vc"), Game.Field<Text>(info, "vcText").text);
            Assert.Equal("10 " + MLManager.GetString("cp"), Game.Field<Text>(info, "pcText").text);
            Assert.Equal("3vs3", Game.Field<Text>(info, "maxinVsPlayer").text);
            // Opening the panel sent a reward check for server 4, and the reward button is shown
            // after that answer.
            Assert.Equal(4, Last("server_reward").GetInt("server_id"));
            Assert.True(info.transform.Find("serverRewardButton").gameObject.activeSelf);

            info.GetServerReward();
            Engine.Run(3);
            Assert.Equal(MLManager.GetString("serverReward") + ": 50 Virtcoins", Game.Message(Game.PopUp()));
            // The 50 is added to the starting 500.
            Assert.Equal(550, UserManager.Instance.Virtcoins);
        }

        [Fact]
        public void HackingMyServerEntersItsLobbyAndAnotherAsksIfNear()
        {
            // The conquest handler builds a lobby and joins the player before it replies, so the
            // lobby screen has a room to show.
            Serve("conquest", p => { Lobby(); return Game.Reply(true); });
            Serve("server_near", p => Game.Reply(false, ("er", 21)));
            NewMenu menu = Game.EnterMenu();
            var info = Game.Field<ServerInfo>(menu, "serverInfo");

            // A server owned by the player's own nickname offers Defend.
            info.UpdateData((SFSObject)Site(8, "Home", 1, "hacker", UserManager.Instance.Nickname));
            Assert.Equal(MLManager.GetString("Defend"), Game.Field<Button>(info, "hackButton").GetComponentInChildren<Text>().text);
            info.Hack();
            Engine.Run(3);
            Assert.Equal(8, Last("conquest").GetInt("server_id"));
            Assert.Equal(ScreenId.ConquestMatchLobby, Current);

            // Going back leaves the lobby room, so its user list empties; lobbies still names the
            // room just created.
            BackButton.Instance.Back();
            Engine.Run(3);
            Assert.Empty(Game.Server.GetRoomByName("lobby" + lobbies).UserList);
            // For a server owned by someone else the game sends server_near first; error 21 keeps
            // the player on the map.
            info.UpdateData((SFSObject)Site(9, "Away", 2, "hacker", "bob"));
            info.Hack();
            Engine.Run(3);
            Assert.Equal(9, Last("server_near").GetInt("server_id"));
            Assert.Equal(ScreenId.ConquestMap, Current);
        }
    
        [Fact]
        public void ConquestLobbyShowsBothSidesEntersTheMatchAndShowsTheResult()
        {
            int tries = 0;
            // The first try fails with 220, the second with 307, the third succeeds; tries counts
            // calls, so it ends at 3.
            Serve("enterMatch", p => Game.Reply(++tries > 2, ("er", tries == 1 ? 220 : 307)));
            Serve("store_buy_item", p => Game.Reply(true));
            Game.EnterMenu();
            User defender = Guest();
            // Me is listed in faction 0 and the guest in faction 7, so they land on the attacker
            // and defender sides.
            Room room = Lobby(Player(Me, 0, AvatarType.Striker), Player(defender, 7, AvatarType.Fixer));
            Join(defender, room, 7, AvatarType.Fixer);
            Engine.Run(2);
            ScreenManager.Instance.GoToScreen(ScreenId.ConquestMatchLobby);
            Engine.Run(3);
            var lobby = (ConquestMatchLobby)ScreenManager.Instance.CurrentScreen;

            // Each two-seat team shows its one player plus a slot_available placeholder.
            string me = UserManager.Instance.Nickname.ToUpper(), slot = MLManager.GetString("slot_available");
            Assert.StartsWith("ALPHA", Game.Field<Text>(lobby, "titleText").text);
            Assert.Equal(new[] { me }, Names(lobby.transform.Find("spectatorLeft")));
            Assert.Equal(new[] { defender.Name.ToUpper() }, Names(lobby.transform.Find("spectatorRight")));
            Assert.Equal(new[] { me, slot }, Names(lobby.transform.Find("teamAttackerContainer/players")));
            Assert.Equal(new[] { defender.Name.ToUpper(), slot }, Names(lobby.transform.Find("teamDefenderContainer/players")));
            // Checkpoints lost 2 of 5 yield two cyan icons and three red ones.
            Assert.Equal(new[] { "IconServerCyan", "IconServerCyan", "IconServerRed", "IconServerRed", "IconServerRed" },
                lobby.GetComponentsInChildren<CheckItem>().Select(c => c.checkPointImage.sprite.name));
            User ally = Guest(), guard = Guest();
            // With four players both teams fill, and every fighter is drawn with a white name and
            // visible bars.
            ISFSObject[] all = { Player(Me, 0, AvatarType.Striker), Player(ally, 0, AvatarType.Gunner), Player(defender, 7, AvatarType.Fixer), Player(guard, 7, AvatarType.Gunner) };
            Game.Server.SetRoomVariables(room, new SFSRoomVariable("players", Game.Array(all)),
                new SFSRoomVariable("slotsTakenAttackers", Game.Array(all.Take(2).ToArray())), new SFSRoomVariable("slotsTakenDefenders", Game.Array(all.Skip(2).ToArray())));
            Engine.Run(3);
            PlayerItem[] fighters = lobby.transform.Find("teamAttackerContainer/players").GetComponentsInChildren<PlayerItem>()
                .Concat(lobby.transform.Find("teamDefenderContainer/players").GetComponentsInChildren<PlayerItem>()).ToArray();
            Assert.Equal(4, fighters.Length);
            Assert.All(fighters, p => Assert.True(p.playerName.color == Color.white && p.barContainer.enabled && p.lifeBar.enabled, p.playerName.text));

            // Health is dropped to 1 before trying; error 220's message is formatted with 1500,
            // and confirming it restores full health at five times consumable 1's price taken from
            // the starting 500.
            UserManager.Instance.CurrentAvatar.Health = 1;
            lobby.EnterMatch();
            Engine.Run(3);
            Assert.Equal(MLManager.GetString(220, false, 1500), Game.Message(Game.PopUp()));
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(UserManager.Instance.CurrentAvatar.MaxHealth, UserManager.Instance.CurrentAvatar.Health);
            Assert.Equal(500 - 5 * Bravavia.Serializable.JsonAssets.GetStoreConsumable(1).price, UserManager.Instance.Virtcoins);
            // Error 307 then offers the remote attack item; confirming resends enterMatch with
            // buyRemoteAttackItem set.
            Assert.StartsWith(MLManager.GetString("remote_attack_buy_popup").ToUpper(), Game.Message(Game.PopUp()));
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(3);
            Assert.True(Last("enterMatch").GetBool("buyRemoteAttackItem"));
            Assert.Equal(3, tries);

            // Setting matchResult to lost on the room shows server_hacked; after leaving the room,
            // 40 runs pass before the map is expected back.
            Game.Server.SetRoomVariables(room, new SFSRoomVariable("matchResult", "lost"));
            Engine.Run(3);
            Assert.Equal(MLManager.GetString("server_hacked"), Game.Message(Game.PopUp()));
            Game.Server.LeaveRoom(Me, room);
            Engine.Run(40);
            Assert.Equal(ScreenId.ConquestMap, Current);
        }
    
        [Fact]
        public void AnAttackNotificationOpensTheLobbyOfTheAttackedServer()
        {
            Serve("conquest", p => { Lobby(); return Game.Reply(true); });
            Game.EnterMenu();
            ISFSObject site = Site(3, "Alpha", 1, "hacker", UserManager.Instance.Nickname);
            // A type 1 notification carrying the attacker and the server record opens the
            // under-attack pop-up.
            Game.Server.Send("notification", Game.Reply(true, ("id", 12), ("type", 1), ("attacker", "eve"), ("server", site)), Me);
            Engine.Run(3);
            var popUp = Object.FindObjectOfType<UnderAttackMenuPopUp>();
            Assert.Equal("ALPHA", popUp.ServerName.text);
            Assert.Equal(MLManager.GetString("Attack"), Game.Field<Text>(popUp, "BodyTxt").text);

            // Defend sends conquest for server 3 and the pop-up is gone once the lobby opens.
            popUp.Defend();
            Engine.Run(3);
            Assert.Equal(3, Last("conquest").GetInt("server_id"));
            Assert.Equal(ScreenId.ConquestMatchLobby, Current);
            Assert.Null(Object.FindObjectOfType<UnderAttackMenuPopUp>());
        }
    
        /// <summary>Opens my servers, of which the server lists pages of "Site 1"... up to the count, earning 1000 VC and 80 PC an hour (250 and 20 mine).</summary>
        MyServers OpenMyServers(int count)
        {
            // Each page is Range(of + 1, min(li, count − of)): with count 12, of 10 and li 10 it
            // returns Site 11 and Site 12; the totals come back unchanged on every page.
            Serve("servers_hacked", p => Game.Reply(true, ("nos", count), ("ts", 0), ("tvc", 1000L), ("tvcu", 250L), ("tcp", 80L), ("tcpu", 20L),
                ("data", Game.Array(Enumerable.Range(p.GetInt("of") + 1, System.Math.Min(p.GetInt("li"), count - p.GetInt("of"))).Select(i => Site(i, "Site " + i, 2, "hacker", "me", true)).ToArray()))));
            Game.EnterMenu().ServersButton();
            Engine.Run(3);
            return (MyServers)ScreenManager.Instance.CurrentScreen;
        }

        [Fact]
        public void MyServersArePagedWithTheirTotalsDetailsAndLocation()
        {
            // Twelve servers with ten on the first page; the info panel starts on Site 1.
            MyServers servers = OpenMyServers(12);
            Assert.Equal(10, servers.GetComponentsInChildren<ServerItem>().Length);
            Assert.Equal("SITE 1", Game.Field<Text>(Game.Field<ServerInfo>(servers, "serverInfo"), "serverNameText").text);

            // Invoking the scroll listener at 0.2 loads the next page from offset 10.
            Game.Field<ScrollRect>(servers, "serverScroll").onValueChanged.Invoke(new Vector2(0, 0.2f));
            Engine.Run(3);
            Assert.Equal(10, Last("servers_hacked").GetInt("of"));
            Assert.Equal(12, servers.GetComponentsInChildren<ServerItem>().Length);

            servers.InfoGralPopUp();
            Engine.Run(2);
            var totals = servers.GetComponentInChildren<InfoGralServers>();
            Assert.Equal("12", Game.Field<Text>(totals, "valorServers").text);
            Assert.Equal("1000 " + MLManager.GetString("PerHour"), Game.Field<Text>(totals, "valorTotalEarned").text);
            // personalPC shows tcpu, the player's 20, not the total 80.
            Assert.Equal("20 Ghz", Game.Field<Text>(totals, "personalPC").text);

            // Turning on row 3's toggle selects Site 4 for the info panel and the location map.
            servers.GetComponentsInChildren<ServerItem>()[3].GetComponent<Toggle>().isOn = true;
            Assert.Equal("SITE 4", Game.Field<Text>(Game.Field<ServerInfo>(servers, "serverInfo"), "serverNameText").text);
            servers.ViewServerLocation();
            Engine.Run(3);
            Assert.Equal(ScreenId.ViewServerLocationMap, Current);
        }

        [Fact]
        public void EditingAServerSavesNameAndIncomeThenDestroysIt()
        {
            Serve("update_server", p => Game.Reply(true));
            Serve("destroy_server", p => Game.Reply(true));
            // With a single server, EditServer opens Site 1.
            OpenMyServers(1).EditServer();
            Engine.Run(3);
            var edit = (MyServerEdit)ScreenManager.Instance.CurrentScreen;
            Assert.Equal("Site 1", Game.Field<InputField>(edit, "nameInputField").text);
            Slider vc = Game.Field<Slider>(edit, "vcSlider");
            // The income slider tops out at 100, matching svcph, and starts at sovc 40.
            Assert.Equal(100, vc.maxValue);
            Assert.Equal(40, vc.value);

            Game.Field<InputField>(edit, "nameInputField").text = "Keep";
            vc.value = 60;
            edit.SaveChanges();
            Engine.Run(3);
            Assert.Equal("Keep", Last("update_server").GetUtfString("sn"));
            Assert.Equal(60, Last("update_server").GetLong("sovc"));
            // Only the name and vc were changed; socp is sent as its listed 5.
            Assert.Equal(5, Last("update_server").GetLong("socp"));
            Assert.Equal(MLManager.GetString("updateServerSuccess"), Game.Message(Game.PopUp()));

            edit.Destroy();
            // Button 1 confirms destruction; button 0 then closes the success pop-up and returns
            // to MyServers.
            Game.Buttons(Game.PopUp())[1].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(1, Last("destroy_server").GetInt("sid"));
            Assert.Equal(MLManager.GetString("destroyServerSuccess"), Game.Message(Game.PopUp()));
            Game.Buttons(Game.PopUp())[0].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(ScreenId.MyServers, Current);
        }

        [Fact]
        public void DeployingAServerHereEndsTheMapTutorial()
        {
            // Two purchased servers; the second has psid 9, pss 5 and psp players, and the deploy
            // sends psid as purchasedServerId.
            Serve("purchased_servers", p => Game.Reply(true, ("data", Game.Array(Game.Reply(true, ("stid", 1), ("psid", 0), ("pss", 3), ("psp", "players")),
                Game.Reply(true, ("stid", 2), ("psid", 9), ("pss", 5), ("psp", "players"))))));
            Serve("deploy_purchased_server", p => Game.Reply(true));
            Serve("update_hacker", p => Game.Reply(true));
            NewMenu menu = Game.EnterMenu();
            // firstMapDone is cleared so the test can see the deploy set it again.
            UserManager.Instance.firstMapDone = false;
            menu.DeployServer();
            Game.Buttons(Game.PopUp())[0].onClick.Invoke();
            Engine.Run(3);
            var map = (MyServerMap)ScreenManager.Instance.CurrentScreen;
            PurchasedServerItem[] rows = map.GetComponentsInChildren<PurchasedServerItem>();
            // Row 1's stid 2, pss 5 and psp show as tier2, (5) and players, upper-cased.
            Assert.Equal((MLManager.GetString("tier2") + " (5) " + MLManager.GetString("players")).ToUpper(), Game.Field<Text>(rows[1], "text").text);

            rows[1].GetComponent<Toggle>().isOn = true;
            Game.Field<Button>(map, "deployButton").onClick.Invoke();
            PopUp name = Game.PopUp();
            // The name pop-up's first input field carries the new server's name.
            name.GetInputField(0).text = "Base";
            Game.Buttons(name)[1].onClick.Invoke();
            Engine.Run(3);
            // The deploy request must carry the map's current location.
            Coordinates here = Object.FindObjectOfType<BravaviaGOMap>().locationManager.currentLocation;
            ISFSObject deploy = Last("deploy_purchased_server");
            Assert.Equal(("Base", 9, here.latitude, here.longitude), (deploy.GetUtfString("name"), deploy.GetInt("purchasedServerId"), deploy.GetDouble("lat"), deploy.GetDouble("lon")));
            // Tutorial progress goes in update_hacker's tu object with map set to true.
            Assert.True(Last("update_hacker").GetSFSObject("tu").GetBool("map"));
            Assert.Equal(MLManager.GetString("serverDeploymentSucceded"), Game.Message(Game.PopUp()));

            Game.Buttons(Game.PopUp())[0].onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(ScreenId.ConquestMap, Current);
            Assert.True(UserManager.Instance.firstMapDone);
            // Back on the conquest map, firstMapDone is set and the map's tutorial screen is
            // shown.
            Assert.True(map.transform.Find("tutorialScreen").gameObject.activeSelf);
        }
    }
}
