/*
 * Exercises the faction screens end to end against scripted server replies. Each test registers
 * handlers with Serve, which records every request the game sends before returning the canned
 * reply, so assertions can read the newest request for a command through Last. Most tests open the
 * player's faction through OpenMyFaction, then call the screens' own methods or button listeners
 * and run Engine.Run before asserting. Handlers that capture a list, such as members or requests,
 * read it on every call, so changing that list inside another handler changes what later refreshes
 * show.
 */
using System.Collections.Generic;
using System.Linq;
using Bravavia;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FactionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Game.Start and an empty sent list precede
        /// every test.
        /// </summary>
        public FactionTests()
        {
            Game.Start();
        }

        /// <summary>
        /// Every request the Serve handlers saw, in order, paired with its command name; commands
        /// registered through Game.Answer directly never land here.
        /// </summary>
        readonly List<(string cmd, ISFSObject data)> sent = new List<(string, ISFSObject)>();

        /// <summary>Answers the command as the game server would and keeps what the game sent.</summary>
        void Serve(string cmd, System.Func<ISFSObject, ISFSObject> reply)
        {
            // The request is recorded before reply runs, so it is kept even when building the
            // reply throws.
            Game.Answer(cmd, p => { sent.Add((cmd, p)); return reply(p); });
        }

        /// <summary>
        /// Returns the newest request for cmd; Enumerable.Last throws InvalidOperationException
        /// when none was sent, which fails the test.
        /// </summary>
        ISFSObject Last(string cmd) { return sent.Last(s => s.cmd == cmd).data; }

        /// <summary>
        /// A member entry as the members reply carries it: the name under un, the level under ul,
        /// plus a ui value.
        /// </summary>
        static ISFSObject Member(string name, int level) { return Game.Reply(true, ("un", name), ("ul", level), ("ui", "")); }

        /// <summary>
        /// Opens my faction, Owls (1.5M XP, 1234 VC, 7 PC, 10 places, an hour to the next upgrade),
        /// led by the leader, with the members and join requests the server lists; other faction
        /// actions succeed.
        /// </summary>
        MyFaction OpenMyFaction(string me, string leader, List<string> members, List<ISFSObject> requests = null)
        {
            // The faction command answers by its ac value: getUserFaction returns the faction
            // record, with the leader under un, while every other action echoes its ac with er 0
            // and the current join requests as data. A null requests list is served as an empty
            // array, and because requests is read on each call, removing an entry elsewhere
            // shortens later listings.
            Serve("faction", p => p.GetUtfString("ac") != "getUserFaction" ? Game.Reply(true, ("ac", p.GetUtfString("ac")), ("er", 0), ("data", Game.Array((requests ?? new List<ISFSObject>()).ToArray()))) :
                Game.Reply(true, ("ac", "getUserFaction"), ("er", 0), ("data", Game.Reply(true, ("fn", "Owls"), ("un", leader), ("fxp", 1500000L), ("fv", 1234L), ("fc", 7), ("fmm", 10), ("fuc", 3600), ("fi", "")))));
            // Every member is served at level 3; members is enumerated on each request, so
            // handlers that add or remove names change the next refresh.
            Serve("faction_members", p => Game.Reply(true, ("data", Game.Array(members.Select(m => Member(m, 3)).ToArray()))));
            // me becomes the logged-in player; whether me equals leader decides which leader-only
            // controls the tests expect to see.
            Game.EnterMenu(me, "Owls").FactionsButtons();
            Engine.Run(5);
            // The cast throws InvalidCastException if the faction button led to any other screen.
            return (MyFaction)ScreenManager.Instance.CurrentScreen;
        }

        /// <summary>
        /// Member names as the rows show them, in row order; the tests expect them upper-cased.
        /// </summary>
        static string[] Names(MyFaction mine) { return mine.GetComponentsInChildren<Btn_Member_NewFaction>().Select(r => r.NameMember.text).ToArray(); }

        static void Press(PopUp popUp, int button)
        {
            // Index 1 is the button the tests use to confirm a two-button pop-up.
            Game.Buttons(popUp)[button].onClick.Invoke();
            Engine.Run(3);
        }

        [Fact]
        public void CreateFactionAndSeeItAsMine()
        {
            // Every faction action, createFaction included, gets the same zero-valued Owls record,
            // so the screen that opens after creation is built from it.
            Serve("faction", p => Game.Reply(true, ("ac", p.GetUtfString("ac")), ("er", 0), ("data", Game.Reply(true, ("fn", "Owls"), ("fxp", 0L), ("fv", 0L), ("fc", 0)))));
            Serve("faction_members", p => Game.Reply(true, ("data", Game.Array(Member("founder", 5)))));
            Game.EnterMenu("founder").FactionsButtons();
            Engine.Run(3);
            ((FactionCreateJoin)ScreenManager.Instance.CurrentScreen).CreateFaction();
            // CreateFaction first shows the warningCreateFaction pop-up; the createFaction request
            // is only checked after its button 1 is pressed.
            Assert.Equal(MLManager.GetString("warningCreateFaction"), Game.Message(Game.PopUp()));
            Press(Game.PopUp(), 1);
            Engine.Run(2);

            var mine = (MyFaction)ScreenManager.Instance.CurrentScreen;
            Assert.Equal("createFaction", Last("faction").GetUtfString("ac"));
            // The header shows the name upper-cased while UserManager keeps it as the server sent
            // it.
            Assert.Equal("OWLS", Game.Field<Text>(mine, "PlaceHolderFactionName").text);
            Assert.Equal("Owls", UserManager.Instance.FactionName);
            Assert.Equal(new[] { "FOUNDER" }, Names(mine));
            // The founder, the only member and the leader, sees the upgrade button; a plain member
            // does not, as a later test checks.
            Assert.True(mine.transform.Find("upgradeButton").gameObject.activeSelf);
            mine.UpgradeFaction();
            // At zero experience the confirmation quotes 100000 VC; the level 2 faction in a later
            // test quotes 200000.
            Assert.Equal(MLManager.GetString("upgradeFaction") + " 100000 VC.", Game.Message(Game.PopUp()));
        }

        [Fact]
        public void SearchFactionsByNameWithPagingSeeMembersAndAskToJoin()
        {
            // Eight names contain Owl and Hawk does not, so a search for Owl matches 8 of 9.
            string[] factions = Enumerable.Range(0, 8).Select(i => "Owl" + i).Append("Hawk").ToArray();
            Serve("faction_search", p =>
            {
                // Mimics server paging: filter by the ma substring, report the full match count as
                // nof, then return li entries starting at offset of.
                var found = factions.Where(f => f.Contains(p.GetUtfString("ma"))).ToArray();
                return Game.Reply(true, ("nof", found.Length), ("data", Game.Array(found.Skip(p.GetInt("of")).Take(p.GetInt("li"))
                    .Select(f => Game.Reply(true, ("fn", f), ("un", "ana"), ("fl", 3))).ToArray())));
            });
            Serve("faction_members", p => Game.Reply(true, ("data", Game.Array(Member("ana", 9), Member("bob", 2)))));
            Serve("faction_join", p => Game.Reply(true, ("er", 0)));
            Game.EnterMenu();
            ScreenManager.Instance.GoToScreen(ScreenId.SearchFaction);
            Engine.Run(3);
            var search = (SearchFaction)ScreenManager.Instance.CurrentScreen;
            Game.Field<InputField>(search, "FactionSearch").text = "Owl";
            // Calling destruir after typing is what sends the search with the typed text.
            search.destruir();
            Engine.Run(2);
            // Scrolling near the bottom asks for the next page; the asserted offset of 6 means the
            // first page held six factions and the second brought the other two, giving eight
            // rows.
            Game.Field<ScrollRect>(search, "scrollFactions").verticalNormalizedPosition = 0.2f;
            Engine.Run(2);
            Assert.Equal(6, Last("faction_search").GetInt("of"));
            Assert.Equal("Owl", Last("faction_search").GetUtfString("ma"));
            List_Factions[] rows = search.GetComponentsInChildren<List_Factions>();
            Assert.Equal(factions.Take(8), rows.Select(r => r.Txt_SelectFaction.text));

            // Row 7 is Owl7, which came with the second page, so selecting it checks that paged
            // rows keep their own faction.
            rows[7].touchbtn();
            Engine.Run(2);
            Assert.Equal("Owl7", Last("faction_members").GetUtfString("fn"));
            Assert.Equal("Owl7", Game.Field<Text>(search, "FactionName").text);
            ListMembers[] members = search.GetComponentsInChildren<ListMembers>();
            Assert.Equal(new[] { "ana", "bob" }, members.Select(m => m.Member_Name.text));
            // The leader icon is shown for ana, who is also the faction's un in the search result.
            Assert.Equal(new[] { true, false }, members.Select(m => Game.Private<Image>(m, "Lider_Icon").gameObject.activeSelf));

            // The join request goes to the faction chosen in the member view, so the selection
            // must happen first.
            search.AskForFactionsJoin();
            Engine.Run(2);
            Assert.Equal("Owl7", Last("faction_join").GetUtfString("fn"));
            Assert.Equal("requestJoin", Last("faction_join").GetUtfString("ac"));
            Assert.Equal(MLManager.GetString("OKJoin"), Game.Message(Game.PopUp()));
        }

        [Fact]
        public void MyFactionShowsNameLevelVirtcoinsAndMembersWithTheLeaderMarked()
        {
            // owlet is a member but chief leads, so the upgrade button must stay hidden.
            MyFaction mine = OpenMyFaction("owlet", "chief", new List<string> { "chief", "owlet" });
            Assert.Equal("OWLS", Game.Field<Text>(mine, "PlaceHolderFactionName").text);
            // The reply's 1500000 XP is shown as level 2 with 400000 earned inside the level out
            // of 1700000, not as the total.
            Assert.Equal("Lv. 2", Game.Field<Text>(mine, "LevelFaction").text);
            Assert.Equal("Exp: 400000/1700000", Game.Field<Text>(mine, "expText").text);
            Assert.Equal("1234", Game.Field<Text>(mine, "TextVC").text);
            // 2/10: the count comes from the members reply and the capacity from fmm.
            Assert.Equal(MLManager.GetString("members") + " 2/10", Game.Field<Text>(mine, "factionMembersMM").text);
            Btn_Member_NewFaction[] rows = mine.GetComponentsInChildren<Btn_Member_NewFaction>();
            Assert.Equal(new[] { "CHIEF", "OWLET" }, rows.Select(r => r.NameMember.text));
            // Only the row of the faction's leader, chief, carries the mark.
            Assert.Equal(new[] { true, false }, rows.Select(r => Game.Private<Image>(r, "Lider_Mark").enabled));
            Assert.False(mine.transform.Find("upgradeButton").gameObject.activeSelf);
        }

        [Fact]
        public void MemberLeavesAndLeaderRenamesUpgradesKicksTransfersAndDeletes()
        {
            // drifter is not the leader; leaving needs the confirmation pop-up's button 1.
            MyFaction mine = OpenMyFaction("drifter", "chief", new List<string> { "chief", "drifter" });
            mine.LeaveBtn();
            Press(Game.PopUp(), 1);
            Assert.Equal("leaveFaction", Last("faction").GetUtfString("ac"));
            Assert.Equal(ScreenId.FactionCreateJoin, ScreenManager.Instance.CurrentScreen.Id);
            // Leaving clears the stored faction name and returns to the create-or-join screen.
            Assert.Equal("", UserManager.Instance.FactionName);

            var members = new List<string> { "boss", "kid", "ally" };
            // The second OpenMyFaction re-registers both handlers while sent keeps growing, so
            // Last still finds the newest request; members is captured by reference so the kick
            // handler below can shrink it.
            mine = OpenMyFaction("boss", "boss", members);
            Game.Field<InputField>(mine, "FactionsInputField").text = "Hawks";
            mine.ChangeFactionNameReq();
            Engine.Run(2);
            Assert.Equal("Owls", Last("faction").GetUtfString("cfn"));
            Assert.Equal("HAWKS", Game.Field<Text>(mine, "PlaceHolderFactionName").text);
            Assert.Equal("Hawks", UserManager.Instance.FactionName);

            // The upgrade is refused with error 233, and the follow-up message is formatted with
            // 3600, the fuc value OpenMyFaction serves, through Utils.Time.Format.
            Serve("upgrade_faction", p => Game.Reply(false, ("er", 233)));
            mine.UpgradeFaction();
            // Level 2 here quotes 200000 VC.
            Assert.Equal(MLManager.GetString("upgradeFaction") + " 200000 VC.", Game.Message(Game.PopUp()));
            Press(Game.PopUp(), 1);
            Assert.Equal(MLManager.GetString(233, false, Utils.Time.Format(3600)), Game.Message(Game.PopUp()));

            Serve("faction_kick", p => { members.Remove("kid"); return Game.Reply(true, ("er", 0)); });
            Serve("faction_transfer", p => Game.Reply(true, ("er", 0)));
            // Index 1 is kid, since rows follow the members list boss, kid, ally.
            Btn_Member_NewFaction kid = mine.GetComponentsInChildren<Btn_Member_NewFaction>()[1];
            // Selecting a row brings its background to full alpha and opens the leader options
            // pop-up; banning then needs a second confirmation before faction_kick is sent.
            kid.activarDesactivarBtn();
            Assert.True(Game.Private<Image>(kid, "Img_Back").color.a >= 1);
            Engine.Run(2);
            Object.FindObjectOfType<LiderOptionsPopUp>().BtnBann();
            Engine.Run(2);
            Object.FindObjectOfType<BannTransPopUp>().AcceptBT();
            Engine.Run(3);
            Assert.Equal("kid", Last("faction_kick").GetUtfString("utk"));
            // The kick handler removed kid from members, so the refreshed list shows the other two
            // in their original order.
            Assert.Equal(new[] { "BOSS", "ALLY" }, Names(mine));

            // After the kick, index 1 is ally.
            mine.GetComponentsInChildren<Btn_Member_NewFaction>()[1].activarDesactivarBtn();
            Engine.Run(2);
            Object.FindObjectOfType<LiderOptionsPopUp>().BtnTransf();
            Engine.Run(2);
            Object.FindObjectOfType<BannTransPopUp>().AcceptBT();
            Engine.Run(3);
            Assert.Equal("ally", Last("faction_transfer").GetUtfString("utt"));
            // Once leadership moves to ally, the delete and upgrade controls hide and the leader
            // mark moves to the second row.
            Assert.False(mine.transform.Find("BtnErase").gameObject.activeSelf);
            Assert.False(mine.transform.Find("upgradeButton").gameObject.activeSelf);
            Assert.Equal(new[] { false, true }, mine.GetComponentsInChildren<Btn_Member_NewFaction>().Select(r => Game.Private<Image>(r, "Lider_Mark").enabled));

            // Deletion is confirmed with button 1, sends removeFaction and leaves the player on
            // the create-or-join screen.
            mine.ShowDeleteFactionPopUp();
            Press(Game.PopUp(), 1);
            Assert.Equal("removeFaction", Last("faction").GetUtfString("ac"));
            Assert.Equal(ScreenId.FactionCreateJoin, ScreenManager.Instance.CurrentScreen.Id);
        }
        [Fact]
        public void DonateVirtcoinsToTheFaction()
        {
            MyFaction mine = OpenMyFaction("giver", "chief", new List<string> { "chief", "giver" });
            mine.DonateBtn();
            Engine.Run(2);
            var donate = Object.FindObjectOfType<DonatePopUp>();
            // The donation ceiling shown is 500, the player's Virtcoins before donating, as the
            // 300 left after giving 200 bears out.
            Assert.Equal("500", Game.Field<Text>(donate, "MaxMonto").text);
            Game.Field<Slider>(donate, "slider").value = 200;
            // Moving the slider mirrors its value into the amount field.
            Assert.Equal("200", Game.Field<InputField>(donate, "CantVC").text);
            donate.SendDonation();
            Engine.Run(3);
            // The donation is found by its ac value across every recorded command, since Last
            // filters by command name only.
            Assert.Equal(200, sent.Last(s => s.data.GetUtfString("ac") == "donateVirtcoins").data.GetLong("vc"));
            Assert.Equal(300, UserManager.Instance.Virtcoins);
            Assert.Equal(MLManager.GetString("DonationOK"), Game.Message(Game.PopUp()));
            // A successful donation closes the donate pop-up and leaves the member list unchanged.
            Assert.Null(Object.FindObjectOfType<DonatePopUp>());
            Assert.Equal(new[] { "CHIEF", "GIVER" }, Names(mine));
        }
        [Fact]
        public void LeaderInvitesAPlayerCancelsAnInvitationAndAcceptsOrRejectsProposedOnes()
        {
            // Builds an invitation entry: id iid, invitee name, level 2 and status ist.
            ISFSObject Invitation(int iid, string name, string status) => Game.Reply(true, ("iid", iid), ("un", name), ("ul", 2), ("ist", status), ("ui", ""));
            // The statuses revision and pendiente decide which buttons each row offers; iid 1 and
            // 2 are what cancel requests are matched against.
            var invitations = new List<ISFSObject> { Invitation(1, "newbie", "revision"), Invitation(2, "guest", "pendiente") };
            Serve("faction_get_invitations", p => Game.Reply(true, ("data", Game.Array(invitations.ToArray()))));
            Serve("user_search", p => Game.Reply(true, ("nou", 1), ("data", Game.Array(Game.Reply(true, ("un", "sam"), ("ul", 4), ("is", false), ("iid", 0), ("ui", ""))))));
            Serve("faction_invitation", p =>
            {
                // Only a cancelInvitation removes the entry whose iid matches; other actions leave
                // the list alone, so later listings still show it.
                invitations.RemoveAll(i => p.GetUtfString("ac") == "cancelInvitation" && i.GetInt("iid") == p.GetInt("iid"));
                return Game.Reply(true, ("ac", p.GetUtfString("ac")), ("er", 0));
            });
            MyFaction mine = OpenMyFaction("warden", "warden", new List<string> { "warden" });
            mine.ClickBtnInvites();
            Engine.Run(2);
            var popUp = Object.FindObjectOfType<PopUp_AprovalsReject>();
            // A leader must switch to the invitations tab first; its rows come from
            // faction_get_invitations.
            popUp.BtnPestanaInviteClick();
            Engine.Run(2);
            LiderInvites[] Rows() => popUp.GetComponentsInChildren<LiderInvites>();
            Assert.Equal(new[] { "newbie", "guest" }, Rows().Select(r => r.Nome2.text));

            Game.Field<InputField>(popUp, "AprovalsReject").text = "sam";
            // The search hit sam has iid 0 and no status, and its row offers SendInvitation.
            popUp.SerchToInviteClick();
            Engine.Run(2);
            Assert.Equal("sam", Last("user_search").GetUtfString("ma"));
            Assert.Equal(MLManager.GetString("SendInvitation"), Rows().Single().btn_text_AR.text);
            Rows().Single().btn_LiderInvitation();
            Engine.Run(3);
            Assert.Equal("sam", Last("faction_invitation").GetUtfString("rn"));
            // Sending to sam does not add him to invitations, so the list shows the two existing
            // invitations again.
            Assert.Equal(new[] { "newbie", "guest" }, Rows().Select(r => r.Nome2.text));

            // guest, with status pendiente, is offered CancelInvi; cancelling sends iid 2 and the
            // handler drops it.
            Assert.Equal(MLManager.GetString("CancelInvi"), Rows()[1].btn_text_AR.text);
            Rows()[1].btn_LiderInvitation();
            Engine.Run(3);
            Assert.Equal(2, Last("faction_invitation").GetInt("iid"));
            Assert.Equal(new[] { "newbie" }, Rows().Select(r => r.Nome2.text));

            // newbie's row first moves to toPendingInvitation, then CancelInvitation sends iid 1;
            // the empty list afterwards shows that call used ac cancelInvitation, the only action
            // the handler removes on.
            Rows()[0].AcceptInvitation();
            Engine.Run(3);
            Assert.Equal("toPendingInvitation", Last("faction_invitation").GetUtfString("ac"));
            Rows()[0].CancelInvitation();
            Engine.Run(3);
            Assert.Equal(1, Last("faction_invitation").GetInt("iid"));
            Assert.Empty(Rows());

            // A search hit that already carries status pendiente and iid 3 is still listed as a
            // row for pat.
            Serve("user_search", p => Game.Reply(true, ("nou", 1), ("data", Game.Array(Game.Reply(true, ("un", "pat"), ("ul", 3), ("is", false), ("ist", "pendiente"), ("iid", 3), ("ui", ""))))));
            popUp.SerchToInviteClick();
            Engine.Run(2);
            Assert.Equal(new[] { "pat" }, Rows().Select(r => r.Nome2.text));
        }
        [Fact]
        public void LeaderAcceptsAndRejectsJoinRequestsAndSeesEachMemberOnce()
        {
            var members = new List<string> { "boss" };
            // Join requests are keyed by jid; the faction_join handler looks them up with Single,
            // which throws if the id is unknown or duplicated.
            var requests = new List<ISFSObject> { Game.Reply(true, ("jid", 11), ("un", "neo"), ("ul", 3), ("ui", "")), Game.Reply(true, ("jid", 12), ("un", "trin"), ("ul", 4), ("ui", "")) };
            Serve("faction_join", p =>
            {
                ISFSObject request = requests.Single(r => r.GetInt("jid") == p.GetInt("jid"));
                requests.Remove(request);
                // Only acceptJoin adds the requester to members; both actions remove the request.
                if (p.GetUtfString("ac") == "acceptJoin") members.Add(request.GetUtfString("un"));
                return Game.Reply(true, ("ac", p.GetUtfString("ac")), ("er", 0));
            });
            // requests is passed as the faction reply's data, so the approvals pop-up lists neo
            // and trin.
            MyFaction mine = OpenMyFaction("boss", "boss", members, requests);
            mine.ClickBtnInvites();
            Engine.Run(2);
            MembersAprovalsReject[] Rows() => Object.FindObjectOfType<PopUp_AprovalsReject>().GetComponentsInChildren<MembersAprovalsReject>();
            Assert.Equal(new[] { "neo", "trin" }, Rows().Select(r => r.nameMem.text));

            // Row buttons are pressed through their listeners, found by child name.
            Rows()[0].transform.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
            Engine.Run(3);
            Assert.Equal(11, Last("faction_join").GetInt("jid"));
            // NEO appears once after acceptance even though the member list is reloaded.
            Assert.Equal(new[] { "BOSS", "NEO" }, Names(mine));
            Assert.Equal(new[] { "trin" }, Rows().Select(r => r.nameMem.text));

            Rows()[0].transform.Find("RejectButton").GetComponent<Button>().onClick.Invoke();
            Engine.Run(3);
            Assert.Equal("rejectJoin", Last("faction_join").GetUtfString("ac"));
            Assert.Empty(Rows());
            // Rejecting leaves members as it was.
            Assert.Equal(new[] { "BOSS", "NEO" }, Names(mine));
        }
        [Fact]
        public void MemberPagesAFilteredPlayerSearchAndProposesAnInvitation()
        {
            // Thirty names contain sam and zed does not, so the filter yields 30 matches.
            string[] players = Enumerable.Range(0, 30).Select(i => "sam" + i).Append("zed").ToArray();
            Serve("user_search", p =>
            {
                var found = players.Where(n => n.Contains(p.GetUtfString("ma"))).ToArray();
                return Game.Reply(true, ("nou", found.Length), ("data", Game.Array(found.Skip(p.GetInt("of")).Take(p.GetInt("li"))
                    .Select(n => Game.Reply(true, ("un", n), ("ul", 1), ("is", false), ("iid", 0), ("ui", ""))).ToArray())));
            });
            // Every invitation proposal is refused with error 210, whose message key is the text
            // 210.
            Serve("faction_invitation", p => Game.Reply(false, ("ac", p.GetUtfString("ac")), ("er", 210)));
            // scout is a member, not the leader, so the pop-up opens straight on the player
            // search.
            OpenMyFaction("scout", "chief", new List<string> { "chief", "scout" }).ClickBtnInvites();
            Engine.Run(2);
            var popUp = Object.FindObjectOfType<PopUp_AprovalsReject>();
            Game.Field<InputField>(popUp, "AprovalsReject").text = "sam";
            popUp.SerchToInviteClick();
            Engine.Run(2);
            Game.Field<ScrollRect>(popUp, "scrollInvitations").verticalNormalizedPosition = 0.2f;
            Engine.Run(2);
            Assert.Equal("sam", Last("user_search").GetUtfString("ma"));
            // The next-page request starts at 25, so the first page held 25 players and the second
            // the other 5.
            Assert.Equal(25, Last("user_search").GetInt("of"));
            InviteToFaction[] rows = popUp.GetComponentsInChildren<InviteToFaction>();
            Assert.Equal(30, rows.Length);
            Assert.DoesNotContain(rows, r => r.Nome.text == "zed");

            // Row 3 is sam3 because rows keep server order.
            rows[3].enviarposicion();
            Engine.Run(2);
            Assert.Equal("sam3", Last("faction_invitation").GetUtfString("rn"));
            Assert.Equal(MLManager.GetString("210"), Game.Message(Game.PopUp()));
        }
        [Fact]
        public void MemberAndLeaderInviteThePlayerChosenOnTheSecondSearchPage()
        {
            // Two-digit names sort the same as text and as numbers; this handler ignores ma and
            // pages the full 30.
            string[] players = Enumerable.Range(0, 30).Select(i => "sam" + i.ToString("00")).ToArray();
            Serve("user_search", p => Game.Reply(true, ("nou", players.Length), ("data", Game.Array(players.Skip(p.GetInt("of")).Take(p.GetInt("li"))
                .Select(n => Game.Reply(true, ("un", n), ("ul", 1), ("is", false), ("iid", 0), ("ui", ""))).ToArray()))));
            Serve("faction_get_invitations", p => Game.Reply(true, ("data", Game.Array())));
            Serve("faction_invitation", p => Game.Reply(false, ("ac", p.GetUtfString("ac")), ("er", 0)));
            foreach (string me in new[] { "scout", "chief" })
            {
                OpenMyFaction(me, "chief", new List<string> { "chief", "scout" }).ClickBtnInvites();
                Engine.Run(2);
                var popUp = Object.FindObjectOfType<PopUp_AprovalsReject>();
                // The leader's pop-up needs the invitations tab, whose rows are LiderInvites; a
                // member searches straight into InviteToFaction rows.
                if (me == "chief") popUp.BtnPestanaInviteClick();
                Game.Field<InputField>(popUp, "AprovalsReject").text = "sam";
                popUp.SerchToInviteClick();
                Engine.Run(2);
                Game.Field<ScrollRect>(popUp, "scrollInvitations").verticalNormalizedPosition = 0.2f;
                Engine.Run(2);
                // Row 27 lies on the second page, which starts at offset 25, so both row kinds
                // must map it back to sam27.
                if (me == "scout") popUp.GetComponentsInChildren<InviteToFaction>()[27].enviarposicion();
                else popUp.GetComponentsInChildren<LiderInvites>()[27].btn_LiderInvitation();
                Engine.Run(2);
                Assert.Equal("sam27", Last("faction_invitation").GetUtfString("rn"));
            }
        }
        [Fact]
        public void TopBarShowsTheCreatedAndTheRenamedFactionName()
        {
            // Every faction action gets the same Owls record, as in the creation test.
            Serve("faction", p => Game.Reply(true, ("ac", p.GetUtfString("ac")), ("er", 0), ("data", Game.Reply(true, ("fn", "Owls"), ("fxp", 0L), ("fv", 0L), ("fc", 0)))));
            Serve("faction_members", p => Game.Reply(true, ("data", Game.Array(Member("founder", 5)))));
            Game.EnterMenu("founder").FactionsButtons();
            Engine.Run(3);
            ((FactionCreateJoin)ScreenManager.Instance.CurrentScreen).CreateFaction();
            Press(Game.PopUp(), 1);
            // The top bar's hackerFaction text shows the name right after creation, not
            // upper-cased.
            Assert.Equal("Owls", StaticBar.Instance.hackerFaction.text);

            var mine = (MyFaction)ScreenManager.Instance.CurrentScreen;
            Game.Field<InputField>(mine, "FactionsInputField").text = "Hawks";
            mine.ChangeFactionNameReq();
            Engine.Run(2);
            Assert.Equal("Hawks", StaticBar.Instance.hackerFaction.text);
        }
    }
}
