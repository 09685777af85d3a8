using System.Collections.Generic;
using System.Linq;
using Bravavia;
using Bravavia.Arena;
using Bravavia.Serializable;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MatchTests : System.IDisposable
    {
        /// <summary>
        /// Extra guest clients opened by Player(); Dispose disconnects each one so their users do
        /// not appear in later tests' rooms.
        /// </summary>
        readonly List<SmartFox> others = new List<SmartFox>();

        public MatchTests()
        {
            Game.Start();
            // As the private lobby's room extension does when it starts: the creator owns the room.
            Game.Server.RoomCreated = (room, user) => Game.Server.SetRoomVariables(room, new SFSRoomVariable("ownerId", user.Id));
            // A team join carries the team number in the int parameter "t" and stores it as the
            // user's "team" variable; lobby lists place rows by that variable.
            Game.Server.AddExtensionHandler("joinTeam", (user, p, room) => Game.Server.SetUserVariables(user, new SFSUserVariable("team", p.GetInt("t"))));
            // Setting "team" to null is what puts a player back among the spectators, as
            // PrivateLobbyTeamsAndTheOwnerStartsTheMatch checks after a second press of the same
            // team button.
            Game.Server.AddExtensionHandler("leaveTeam", (user, p, room) => Game.Server.SetUserVariables(user, new SFSUserVariable("team", null)));
        }

        public void Dispose()
        {
            // The scene is left before the extra clients drop, so the game client is not still
            // reacting to their departures while the next test starts.
            Game.LeaveScene();
            foreach (SmartFox other in others) other.Disconnect();
            // The game's player stays in a lobby it entered until its next sign-in; the next test
            // may make a lobby of the same name before that.
            foreach (Room room in Game.Server.Rooms.Where(r => r.GroupId == PrivateMatchLobby.GroupId)) Game.Server.RemoveRoom(room);
        }

        static Bravavia.Screen Current { get { return ScreenManager.Instance.CurrentScreen; } }

        /// <summary>
        /// The server's record of the game's own player, found by the nickname the client signed in
        /// with; tests use it to set variables on, or move, the local player from the server side.
        /// </summary>
        static User Me { get { return Game.Server.GetUserByName(UserManager.Instance.Nickname); } }

        /// <summary>Another player, signed in as a guest from its own client.</summary>
        User Player()
        {
            // The client is added to others before connecting, so Dispose still disconnects it if
            // a later step here throws.
            var client = new SmartFox();
            others.Add(client);
            client.Connect(JsonAssets.Settings.host, JsonAssets.Settings.port);
            // Empty user name and password sign the client in as a guest in the configured zone.
            client.Send(new LoginRequest("", "", JsonAssets.Settings.zone));
            // The connection and login replies are only dispatched here, and MySelf must be set
            // before its name can be looked up on the server.
            client.ProcessEvents();
            return Game.Server.GetUserByName(client.MySelf.Name);
        }

        /// <summary>A private lobby room that the owner made, with the players in it.</summary>
        static Room PrivateRoom(string name, string password, User owner, params User[] players)
        {
            // The room is made directly on the server with the owner already recorded in
            // "ownerId", so it looks like a private lobby the owner created without going through
            // the client's create screen.
            Room room = Game.Server.CreateRoom(new RoomSettings(name) { GroupId = "privateLobby", Password = password, Variables = { new SFSRoomVariable("ownerId", owner.Id) } }, true);
            // Prepend puts the owner first, so the owner always enters the room before the other
            // players.
            foreach (User player in players.Prepend(owner)) Game.Server.JoinRoom(player, room);
            return room;
        }

        /// <summary>Opens the settings' create or join match screen from the map.</summary>
        static T Open<T>(System.Action<Bravavia.Settings> press) where T : Bravavia.Screen
        {
            // Every private match screen is reached the same way: menu, settings, then the button
            // that press invokes on the settings screen.
            Game.EnterMenu().SettingsButton();
            Engine.Run(3);
            press((Bravavia.Settings)Current);
            Engine.Run(3);
            // The cast throws if press opened some other screen, which fails the calling test at
            // this point.
            return (T)Current;
        }

        static T Type<T>(T screen, string name, string password) where T : Bravavia.Screen
        {
            Game.Field<InputField>(screen, "nameInputField").text = name;
            Game.Field<InputField>(screen, "passwordInputField").text = password;
            return screen;
        }

        static PrivateMatchLobby JoinLobby(string name, string password)
        {
            // Opens the join screen, types the room name and password, and submits; the cast below
            // fails the test if the join did not end on the lobby screen.
            Type(Open<JoinPrivateMatch>(s => s.JoinMatch()), name, password).JoinMatch();
            Engine.Run(3);
            return (PrivateMatchLobby)Current;
        }

        static string[] Rows(PrivateMatchLobby lobby, string list)
        {
            // Reads the displayed names of the PlayerItem rows under one of the lobby's container
            // objects, in their order in the hierarchy, so tests can check both membership and
            // order.
            return Game.Private<GameObject>(lobby, list).GetComponentsInChildren<PlayerItem>().Select(i => i.playerName.text).ToArray();
        }

        /// <summary>
        /// Expected row text for the room owner: the name upper-cased and wrapped in colour and
        /// bold rich-text tags, while other players' rows show only the upper-cased name.
        /// </summary>
        static string Owner(string name) { return "<COLOR=#19B5FEFF><B>" + name.ToUpper() + "</B></COLOR>"; }

        [Fact]
        public void QuickBattleShowsBothTeamsCountsDownAndLoadsTheArena()
        {
            User mate = Player(), rival = Player();
            Room lobby = Game.Server.CreateRoom(new RoomSettings("quick") { GroupId = "lobby" }, true);
            Game.Server.AddExtensionHandler("quick_battle", (user, p, room) =>
            {
                // The requesting user and mate are put on team 2 and rival on team 1; the asserts
                // below expect the player's own team in team1Slots whatever its number, so left
                // holds Me and mate and right holds rival.
                foreach (var (player, team) in new[] { (rival, 1), (mate, 2), (user, 2) })
                {
                    Game.Server.JoinRoom(player, lobby);
                    Game.Server.SetUserVariables(player, new SFSUserVariable("team", team));
                }
            });
            Game.EnterMenu().BattleButton();
            Engine.Run(3);

            var matchmaking = (Matchmaking)Current;
            Slot[] left = Game.Private<Slot[]>(matchmaking, "team1Slots"), right = Game.Private<Slot[]>(matchmaking, "team2Slots");
            Assert.Equal(new[] { Me.Id, mate.Id }, left.Where(s => s.Filled).Select(s => s.UserId));
            Assert.Equal(new[] { rival.Id }, right.Where(s => s.Filled).Select(s => s.UserId));
            Assert.Equal(UserManager.Instance.Nickname, left[0].NameText.text);
            // The level shown for rival comes from that guest user's server data, not from
            // anything this test sets.
            Assert.Equal("5", right[0].LevelText.text);

            // A countdown of 10 is pushed as a room variable; after two steps the client may
            // already have counted it down once, hence the range 9 to 10.
            Game.Server.SetRoomVariables(lobby, new SFSRoomVariable("countdown", 10));
            Engine.Run(2);
            Assert.InRange(MatchmakingManager.Instance.Countdown, 9, 10);
            // The searching text must be rebuilt from the client's current countdown value, not
            // from the variable's original 10.
            Assert.Equal(MLManager.GetString("startsIn", true, MatchmakingManager.Instance.Countdown), Game.Field<Text>(matchmaking, "searchingText").text);

            Room game = Game.Server.CreateRoom(new RoomSettings("quick game") { IsGame = true, Variables = { new SFSRoomVariable("gameType", "QuickBattle") } }, true);
            foreach (User player in new[] { rival, mate, Me }) Game.Server.JoinRoom(player, game, lobby);
            // The client must pass through the ChargeArena loading scene before Arena; each wait
            // returns false if its step limit runs out first.
            Assert.True(Engine.Run(10, () => Game.Scene == "ChargeArena"));
            Assert.True(Engine.Run(30, () => Game.Scene == "Arena"));
        }

        [Fact]
        public void CancellingTheSearchGoesBackAndACooldownIsShown()
        {
            Room lobby = Game.Server.CreateRoom(new RoomSettings("waiting") { GroupId = "lobby" }, true);
            Game.Server.AddExtensionHandler("quick_battle", (user, p, room) => Game.Server.JoinRoom(user, lobby));
            // The leave handler takes the user out of the lobby room, which is what the client
            // waits for before going back to the map.
            Game.Server.AddExtensionHandler("leave_matchmaking", (user, p, room) => Game.Server.LeaveRoom(user, lobby));
            NewMenu menu = Game.EnterMenu();
            menu.BattleButton();
            Engine.Run(3);
            Assert.Equal(ScreenId.Matchmaking, Current.Id);

            Button cancel = Game.Private<Button>(MatchmakingManager.Instance, "cancelButton");
            cancel.onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(ScreenId.ConquestMap, Current.Id);
            // After the search is cancelled the cancel button must be hidden, so it cannot be
            // pressed again from the map.
            Assert.False(cancel.gameObject.activeSelf);

            // The second search is refused with error 231 and a "cd" of 90500; the popup must show
            // message 231 filled with Utils.Time.Format(90), the whole-second part of that value.
            Game.Answer("quick_battle", p => Game.Reply(false, ("er", 231), ("cd", 90500)));
            menu.BattleButton();
            Engine.Run(3);
            Assert.Equal(MLManager.GetString(231, false, Utils.Time.Format(90)), Game.Message(Game.PopUp()));
        }

        [Fact]
        public void ARefusedQuickBattleClosesTheSpinner()
        {
            Game.Answer("quick_battle", p => Game.Reply(false, ("er", 231), ("cd", 90500)));
            Game.EnterMenu().BattleButton();
            Engine.Run(3);
            Assert.Equal(MLManager.GetString(231, false, Utils.Time.Format(90)), Game.Message(Game.PopUp()));
            // A refused request must close the loading spinner as well as showing the popup, so no
            // "Spinner" object may remain in the scene.
            Assert.Null(GameObject.Find("Spinner"));
        }

        [Fact]
        public void CreatePrivateMatchMakesItsRoomAndOpensTheLobby()
        {
            Type(Open<CreatePrivateMatch>(s => s.CreateMatch()), "duel", "secret").CreateMatch();
            Engine.Run(3);

            Room room = Game.Server.GetRoomByName("duel");
            Assert.Equal("privateLobby", room.GroupId);
            Assert.True(room.IsPasswordProtected);
            // Creating from the client must attach the private lobby room extension by class name,
            // since team, start and watch requests go through it.
            Assert.Equal("com.bravavia.lobby.PrivateMatchLobbyExtension", Game.Server.GetRoomExtension(room).ClassName);
            var lobby = (PrivateMatchLobby)Current;
            // The creator starts alone, listed as owner among the spectators, and as owner sees
            // the start button.
            Assert.Equal(new[] { Owner(UserManager.Instance.Nickname) }, Rows(lobby, "spectatorContainer"));
            Assert.True(Game.Private<Button>(lobby, "startButton").gameObject.activeSelf);
            // The created room name is kept in the client's settings.
            Assert.Equal("duel", Utils.Settings.namePrivateMatch);
        }

        [Fact]
        public void CreatePrivateMatchWithATakenNameShowsItsText()
        {
            PrivateRoom("taken", "secret", Player());
            Type(Open<CreatePrivateMatch>(s => s.CreateMatch()), "taken", "secret").CreateMatch();
            Engine.Run(3);
            // A name already used by another player's private room must be refused with this text
            // rather than opening the lobby.
            Assert.Equal("That room name is taken.", Game.Message(Game.PopUp()));
        }

        [Fact]
        public void JoinPrivateMatchChecksThePasswordAndOffersToCreateAMissingRoom()
        {
            User owner = Player();
            PrivateRoom("duel", "secret", owner);
            var join = Type(Open<JoinPrivateMatch>(s => s.JoinMatch()), "duel", "wrong");
            join.JoinMatch();
            Engine.Run(3);
            // A wrong password for an existing room shows localized message "21".
            Assert.Equal(MLManager.GetString("21"), Game.Message(Game.PopUp()));

            Type(join, "solo", "pw").JoinMatch();
            Engine.Run(3);
            PopUp offer = Game.PopUp();
            // A name with no room behind it offers to create the room instead of failing.
            Assert.Equal(MLManager.GetString("createRequestedRoom"), Game.Message(offer));
            // Button 1 of the offer is the one that accepts; the room is then created with the
            // typed password and the player lands in its lobby as owner.
            Game.Buttons(offer)[1].onClick.Invoke();
            Engine.Run(5);
            Assert.True(Game.Server.GetRoomByName("solo").IsPasswordProtected);
            Assert.Equal(new[] { Owner(UserManager.Instance.Nickname) }, Rows((PrivateMatchLobby)Current, "spectatorContainer"));
        }

        [Fact]
        public void PrivateLobbyTeamsAndTheOwnerStartsTheMatch()
        {
            User owner = Player(), rival = Player();
            Room room = PrivateRoom("duel", "secret", owner, rival);
            // The rival's team is set before the game's player joins, so the first lobby build
            // must already place the rival in team 2.
            Game.Server.SetUserVariables(rival, new SFSUserVariable("team", 2));
            Game.Server.AddExtensionHandler("startMatch", (user, p, lobbyRoom) =>
            {
                Room game = Game.Server.CreateRoom(new RoomSettings("duel game") { IsGame = true, Variables = { new SFSRoomVariable("gameType", "PrivateMatch") } }, true);
                // Only users holding a "team" variable move to the game room, so spectators stay
                // behind; ToList copies the user list before joins change it.
                foreach (User player in lobbyRoom.UserList.Where(u => u.ContainsVariable("team")).ToList()) Game.Server.JoinRoom(player, game);
            });
            PrivateMatchLobby lobby = JoinLobby("duel", "secret");
            Button team1 = Game.Private<Button>(lobby, "team1Button"), team2 = Game.Private<Button>(lobby, "team2Button"), start = Game.Private<Button>(lobby, "startButton");
            string me = UserManager.Instance.Nickname.ToUpper();
            // The owner is listed first in the spectators because the owner joined the room first;
            // only the owner's row carries the owner tags.
            Assert.Equal(new[] { Owner(owner.Name), me }, Rows(lobby, "spectatorContainer"));
            Assert.Equal(new[] { rival.Name.ToUpper() }, Rows(lobby, "team2Container"));
            // The start button stays hidden while the game's player is not the owner.
            Assert.False(start.gameObject.activeSelf);

            team2.onClick.Invoke();
            Engine.Run(3);
            // Joining team 2 appends the player after the rival, turns the button into a leave
            // button and locks the other team's button.
            Assert.Equal(new[] { rival.Name.ToUpper(), me }, Rows(lobby, "team2Container"));
            Assert.Equal(MLManager.GetString("leaveButton"), team2.GetComponentInChildren<Text>().text);
            Assert.False(team1.interactable);
            team2.onClick.Invoke();
            Engine.Run(3);
            Assert.Contains(me, Rows(lobby, "spectatorContainer"));
            Assert.True(team1.interactable);

            Game.Server.LeaveRoom(owner, room);
            // The owner leaving and "ownerId" moving to Me is the only signal the client gets; it
            // must announce the new leader with a popup.
            Game.Server.SetRoomVariables(room, new SFSRoomVariable("ownerId", Me.Id));
            Engine.Run(3);
            Assert.Equal(MLManager.GetString("roomNewLeader"), Game.Message(Game.PopUp()));
            // With team 1 empty, start is refused on the spot with a popup, without a request or
            // waiting for the server.
            start.onClick.Invoke();
            Assert.Equal(MLManager.GetString("teamIsEmpty"), Game.Message(Game.PopUp()));

            team1.onClick.Invoke();
            Engine.Run(3);
            // Once in team 1 the player's row carries the owner tags, since ownership follows the
            // player into a team.
            Assert.Equal(new[] { Owner(me) }, Rows(lobby, "team1Container"));
            start.onClick.Invoke();
            Assert.True(Engine.Run(10, () => Game.Scene == "ChargeArena"));
            Assert.True(Engine.Run(30, () => Game.Scene == "Arena"));
        }

        [Fact]
        public void PrivateLobbyListsWhoEntersAndLeavesAndTheOwnerStartsWithThem()
        {
            Type(Open<CreatePrivateMatch>(s => s.CreateMatch()), "crew", "secret").CreateMatch();
            Engine.Run(3);
            var lobby = (PrivateMatchLobby)Current;
            User dee = Player(), cy = Player();
            Room room = Game.Server.GetRoomByName("crew"), started = null;
            // The two guests join after the lobby screen is already open, so the list must update
            // from join and variable events, not from a fresh build.
            Game.Server.JoinRoom(dee, room);
            Game.Server.JoinRoom(cy, room);
            Game.Server.SetUserVariables(dee, new SFSUserVariable("team", 2));
            Engine.Run(3);
            Assert.Equal(new[] { Owner(UserManager.Instance.Nickname), cy.Name.ToUpper() }, Rows(lobby, "spectatorContainer"));
            Assert.Equal(new[] { dee.Name.ToUpper() }, Rows(lobby, "team2Container"));
            // A player leaving must remove only that player's row.
            Game.Server.LeaveRoom(cy, room);
            Engine.Run(3);
            Assert.Equal(new[] { Owner(UserManager.Instance.Nickname) }, Rows(lobby, "spectatorContainer"));

            Game.Server.AddExtensionHandler("startMatch", (user, p, lobbyRoom) => started = lobbyRoom);
            Game.Private<Button>(lobby, "team1Button").onClick.Invoke();
            Engine.Run(3);
            Game.Private<Button>(lobby, "startButton").onClick.Invoke();
            // No Engine.Run is needed before this check, so the startMatch request must reach the
            // handler during the click and name this lobby room.
            Assert.Same(room, started);
        }

        [Fact]
        public void BackFromThePrivateLobbyReturnsToThePreviousScreen()
        {
            Type(Open<CreatePrivateMatch>(s => s.CreateMatch()), "den", "secret").CreateMatch();
            Engine.Run(3);
            // Back from a freshly created lobby returns to the create screen it came from.
            BackButton.Instance.Back();
            Engine.Run(3);
            Assert.Equal(ScreenId.CreatePrivateMatch, Current.Id);
        }

        [Fact]
        public void BackFromTheLobbyTheMenuOpensOnAfterAPrivateMatchOpensTheMap()
        {
            Room game = null;
            Game.Server.AddExtensionHandler("startMatch", (user, p, lobbyRoom) =>
            {
                game = Game.Server.CreateRoom(new RoomSettings("rematch game") { IsGame = true, Variables = { new SFSRoomVariable("gameType", "PrivateMatch") } }, true);
                // The handler moves only the requesting user into the game room, giving the rival
                // no game role in this test.
                Game.Server.JoinRoom(user, game, Game.Server.GetRoomByName("Menu"));
            });
            Type(Open<CreatePrivateMatch>(s => s.CreateMatch()), "rematch", "secret").CreateMatch();
            Engine.Run(3);
            var lobby = (PrivateMatchLobby)Current;
            User rival = Player();
            Room room = Game.Server.GetRoomByName("rematch");
            Game.Server.JoinRoom(rival, room);
            Game.Server.SetUserVariables(rival, new SFSUserVariable("team", 2));
            Game.Private<Button>(lobby, "team1Button").onClick.Invoke();
            Engine.Run(3);
            Game.Private<Button>(lobby, "startButton").onClick.Invoke();
            // The condition also waits for ArenaNetManager, because GoToMenu is called on it next.
            Assert.True(Engine.Run(40, () => Game.Scene == "Arena" && ArenaNetManager.Instance != null));
            Engine.Run(3);

            ArenaNetManager.Instance.GoToMenu(1);
            // Leaving the arena must take the player out of the game room on the server before the
            // test puts it back in the "Menu" room.
            Assert.True(Engine.Run(10, () => !game.UserList.Contains(Me)));
            Game.Server.JoinRoom(Me, Game.Server.GetRoomByName("Menu"));
            Assert.True(Engine.Run(60, () => Game.Scene == "Menu" && ScreenManager.Instance != null && ScreenManager.Instance.CurrentScreen != null));
            Engine.Run(3);
            // After the match the menu must reopen on the private lobby the player started from.
            Assert.Equal(ScreenId.PrivateMatchLobby, Current.Id);
            BackButton.Instance.Back();
            Engine.Run(3);
            // Backing out from that reopened lobby must leave the lobby room on the server,
            // leaving only the rival, and land on the map instead of the create screen.
            Assert.Equal(new[] { rival }, room.UserList);
            Assert.Equal(ScreenId.ConquestMap, Current.Id);
        }

        [Fact]
        public void PrivateLobbyWatchesAMatchShowsAvatarChangesAndLeaves()
        {
            User owner = Player();
            Room room = PrivateRoom("show", null, owner);
            // An ongoing match in the lobby must lock team joining and avatar changes and allow
            // watching it instead.
            Game.Server.SetRoomVariables(room, new SFSRoomVariable("ongoingMatch", true));
            Room watched = null;
            Game.Server.AddExtensionHandler("watchMatch", (user, p, lobbyRoom) => watched = lobbyRoom);
            PrivateMatchLobby lobby = JoinLobby("show", null);
            Button team1 = Game.Private<Button>(lobby, "team1Button"), changeAvatar = Game.Private<Button>(lobby, "changeAvatarButton");
            Assert.False(team1.interactable);
            Assert.False(changeAvatar.interactable);
            lobby.WatchMatch();
            // No Engine.Run is needed before this check, so the watch request must reach the
            // handler during the WatchMatch call and name this lobby room.
            Assert.Same(room, watched);

            // Clearing "ongoingMatch" with null must unlock both buttons again.
            Game.Server.SetRoomVariables(room, new SFSRoomVariable("ongoingMatch", null));
            Engine.Run(3);
            Assert.True(team1.interactable);
            Assert.True(changeAvatar.interactable);
            lobby.ChangeAvatar();
            Engine.Run(3);
            // The avatar screen opened from the lobby hides its battle button.
            Assert.False(Game.Private<Button>(Current, "battleButton").gameObject.activeSelf);
            BackButton.Instance.Back();
            Engine.Run(3);

            // Avatar changes arrive only as user variables, and the player's own row, the last
            // spectator, must show the new level and the matching small avatar icon.
            Game.Server.SetUserVariables(Me, new SFSUserVariable("avatarType", (int)AvatarType.Gunner), new SFSUserVariable("avatarLevel", 7));
            Engine.Run(3);
            PlayerItem mine = Game.Private<GameObject>(lobby, "spectatorContainer").GetComponentsInChildren<PlayerItem>().Last();
            Assert.Equal("7", mine.playerLevel.text);
            Assert.Equal("IconAvatarGunnerSmall", mine.playerImage.sprite.name);

            BackButton.Instance.Back();
            Engine.Run(3);
            // Leaving through back must take the player out of the room, leaving only the owner.
            Assert.Equal(new[] { owner }, room.UserList);
        }

        [Fact]
        public void GoingToTheBackgroundMarksThePlayerAway()
        {
            Game.EnterMenu();
            // The pause message is sent to MatchmakingManager directly, as Unity would on going to
            // the background; the player must be marked with "onbg" true and lose the variable on
            // resuming.
            MatchmakingManager.Instance.SendMessage("OnApplicationPause", true);
            Engine.Run(2);
            Assert.True(Me.GetVariable("onbg").GetBoolValue());
            MatchmakingManager.Instance.SendMessage("OnApplicationPause", false);
            Engine.Run(2);
            Assert.False(Me.ContainsVariable("onbg"));
        }
    }
}
