/*
 * Faction popup with two tabs: pending join requests, and a player list for sending or cancelling
 * invitations. Each user action puts its fields into an SFSObject and sends an ExtensionRequest to
 * the "Menu" room. Replies come back through OnExtensionResponse, which switches on the command
 * name and rebuilds rows by instantiating prefabs under the two list containers. Row handlers pass
 * an index into the GetComponentsInChildren result, and PosicionClick keeps it until the reply
 * arrives. Search results arrive in pages of 25 as the list is scrolled. UserLider or UserNotLider
 * sets lider; until then every user is treated as a non-leader.
 */
using System;
using Bravavia;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopUp_AprovalsReject : SFSEventListener, IScrollHandler
{
    [Header("Imagen")]
    [SerializeField] Image BackAprovalsReject;
    [SerializeField] Image ImageBarSearch;

    [Header("Botones")]
    [SerializeField] GameObject BtnPestanaAprovals;
    [SerializeField] GameObject BtnPestanaInvite;
    [SerializeField] GameObject SearchBtn;

    [Header("Textos & InputFields")]
    [SerializeField] InputField AprovalsReject;
    [SerializeField] Text AprovalsText;
    [SerializeField] Text Invitetext;
    [SerializeField] Text Messagetxt;
    [SerializeField] Text TextHolder;

    [Header("MiniCanvas y Prefabs")]
    [SerializeField] GameObject PanelPlayersInvite;
    [SerializeField] GameObject PlayersInviteItemPrefab;
    [SerializeField] GameObject PlayersInviteLiderItemPrefab;
    [SerializeField] GameObject PanelPlayersAprovals;
    [SerializeField] GameObject PlayersAprovalsPrefab;

    [SerializeField] ScrollRect scrollInvitations;
    [SerializeField] VerticalLayoutGroup ItemsContainer;

    /// <summary>
    /// Supplies the current Nickname, which is compared with lider to choose between the leader and
    /// non-leader layouts.
    /// </summary>
    private UserManager user;
    /// <summary>
    /// Leader nickname set by UserLider or UserNotLider; while it is null, Nickname.Equals(lider)
    /// is false.
    /// </summary>
    private string lider;

    private float HeightContainer2;
    private float HeightContainer3;

    /// <summary>
    /// Index of the row whose request was last sent; Invitations reads it when a cancelInvitation
    /// reply arrives.
    /// </summary>
    int PosicionClick;
    /// <summary>
    /// Records which branch of LiderInvitationReq ran last: 1 for send, 2 for cancel.
    /// </summary>
    int BandLider;

    private bool bandUserSearch;
    /// <summary>
    /// Set when a search page or the join request list is requested, and cleared when its reply is
    /// handled; while set, UserSearchReq sends nothing.
    /// </summary>
    private bool isFetching;

    /// <summary>
    /// Page size, sent as "li" and added to currentSearchOffset after each search reply.
    /// </summary>
    private const int OFFSET_SEARCH = 25;

    /// <summary>
    /// Total result count "nou" from the last search reply; it starts at 0, so the first request at
    /// offset 0 passes the check.
    /// </summary>
    int searchLimit;
    int currentSearchOffset = 0;

    /// <summary>
    /// Text of the active search, reused when scrolling asks for later pages.
    /// </summary>
    string userSearch = string.Empty;

    public GameObject PlayersAprovalsUIList;
    public GameObject PlayersInviteUIList;

    void Awake()
    {
        this.gameObject.transform.position = Camera.main.ScreenToViewportPoint(new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.width / 2, 0));

        // Zeroing localPosition puts the popup at its parent's origin and replaces the position
        // set just above.
        this.gameObject.transform.localPosition = new Vector3(0, 0, 0);

        // GetComponentInChildren also checks the panel itself, so the first VerticalLayoutGroup
        // found becomes the container for every row built and looked up later.
        this.PlayersAprovalsUIList = this.PanelPlayersAprovals.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
        this.PlayersInviteUIList = this.PanelPlayersInvite.GetComponentInChildren<VerticalLayoutGroup>().gameObject;

        AddListeners();

        user = UserManager.Instance;

        BackAprovalsReject.sprite = Utils.AssetBundles.Panel01;
        BackAprovalsReject.type = Image.Type.Sliced;

        BtnPestanaAprovals.GetComponent<Image>().sprite = Utils.AssetBundles.Tab01;
        BtnPestanaAprovals.GetComponent<Image>().type = Image.Type.Sliced;
        BtnPestanaInvite.GetComponent<Image>().sprite = Utils.AssetBundles.Tab01;

        ImageBarSearch.sprite = Utils.AssetBundles.TextBox;
        ImageBarSearch.gameObject.GetComponent<Image>().type = Image.Type.Sliced;

        AprovalsText.text = MLManager.GetString("aprovals");
        Invitetext.text = MLManager.GetString("Invites");
        TextHolder.text = MLManager.GetString("search");

        // A full-screen button is added as the first sibling so it draws behind the popup content,
        // and clicking it destroys the popup; alpha 130 of 255 dims the screen behind it.
        GameObject background = new GameObject("Background");
        background.transform.SetParent(transform, false);
        background.transform.SetAsFirstSibling();
        background.AddComponent<RectTransform>();
        background.AddComponent<Image>();
        var bgButton = background.AddComponent<Button>();
        bgButton.image.color = new Color32(0, 0, 0, 130);
        bgButton.image.rectTransform.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        bgButton.onClick.AddListener(() => { Destroy(this.gameObject); });

        // Scroll position changes drive the search pagination in SearchScrolled.
        this.scrollInvitations.onValueChanged.AddListener(SearchScrolled);
    }

    /// <summary>
    /// Forwards wheel events to the scroll rect so the list scrolls while the pointer is anywhere
    /// over the popup.
    /// </summary>
    public void OnScroll(PointerEventData eventData)
    {
        this.scrollInvitations.OnScroll(eventData);
    }

    private void SearchScrolled(Vector2 value)
    {
        // Normalized y runs from 1 at the top to 0 at the bottom; for example, 0.35 is in the
        // lower 40%, so the next page is asked for unless a request is already pending.
        if (value.y <= 0.4f && !isFetching)
        {
            // The next page is requested with the text of the search it continues.
            UserSearchReq(userSearch);
        }
    }

    /// <summary>
    /// Clears both kinds of invite row and every child of the approvals list. Destroy takes effect
    /// at the end of the frame, so lookups later in the same frame still find these rows.
    /// </summary>
    public void DestroyInvites()
    {
        InviteToFaction[] unidadesUserInv = this.PlayersInviteUIList.GetComponentsInChildren<InviteToFaction>();
        LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

        for (int i = 0; i < unidadesUserInv.Length; i++)
        {
            Destroy(unidadesUserInv[i].gameObject);
        }

        for (int i = 0; i < unidadesUserIn.Length; i++)
        {
            Destroy(unidadesUserIn[i].gameObject);
        }

        foreach (Transform child in this.PlayersAprovalsUIList.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void SerchToInviteClick()
    {
        // Resetting the offset first makes every new search start at the first page.
        currentSearchOffset = 0;
        if (AprovalsReject.text.Length > 0)
        {
            DestroyInvites();

            Messagetxt.gameObject.SetActive(false);

            userSearch = AprovalsReject.text;

            UserSearchReq(userSearch);

        }
        else
        {
            // An empty search clears the list and shows the empty-field message instead of sending
            // a request.
            DestroyInvites();

            Messagetxt.text = MLManager.GetString("CampoVacioUser");

            Messagetxt.gameObject.SetActive(true);
        }
    }

    public void BtnPestanaAprovalsClick()
    {
        DestroyInvites();
        ActivarPestanaAprovals();

        Messagetxt.GetComponent<Text>().gameObject.SetActive(false);

        AskForFactionsRequest();
    }

    public void BtnPestanaInviteClick()
    {
        DestroyInvites();
        ActivarPestanaInvites();

        Messagetxt.GetComponent<Text>().gameObject.SetActive(false);

        // Only the leader loads the list of invitations already sent.
        if (user.Nickname.Equals(this.lider))
        {
            UserSearchLiderReq();
        }
    }

    // Traemos Container y nos servira para invitar o aceptar peticion de ingreso
    // ac: getJoinRequests
    public void AskForFactionsRequest()
    {
        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();
        data.PutUtfString("ac", "getJoinRequests");

        // While the join request reply is pending, scroll-triggered search pages are held back.
        this.isFetching = true;
        ExtensionRequest request = new ExtensionRequest("faction", data, lobbyRoom);
        Connection.Send(request);
    }

    public void UserSearchReq(string userSearch)
    {
        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        // "ma" is the search text, "of" the start offset and "li" the page size.
        data.PutUtfString("ma", userSearch);
        data.PutInt("of", currentSearchOffset);
        data.PutInt("li", OFFSET_SEARCH);

        // Example with nou 60: the request at offset 0 passes because 0 <= 0, and the replies move
        // the offset to 25, 50 and 75. Requests at 25 and 50 go out, and at 75 paging stops
        // because 75 > 60.
        if (currentSearchOffset <= searchLimit && !isFetching)
        {
            this.isFetching = true;

            ExtensionRequest request = new ExtensionRequest("user_search", data, lobbyRoom);
            Connection.Send(request);
        }
    }

    /// <summary>
    /// Always asks for offset 0 and ignores isFetching and the search paging state.
    /// </summary>
    public void UserSearchLiderReq()
    {
        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();
        data.PutInt("of", 0);

        ExtensionRequest request = new ExtensionRequest("faction_get_invitations", data, lobbyRoom);
        Connection.Send(request);
    }

    /// <summary>
    /// Non-leader layout: the tabs are hidden and only the search bar and the invite list show.
    /// </summary>
    public void UserNotLider(string lid)
    {
        this.lider = lid;
        BtnPestanaAprovals.GetComponent<Image>().gameObject.SetActive(false);
        BtnPestanaInvite.GetComponent<Image>().gameObject.SetActive(false);

        ImageBarSearch.GetComponent<Image>().gameObject.SetActive(true);
        SearchBtn.GetComponent<Image>().gameObject.SetActive(true);

        TextHolder.GetComponent<Text>().gameObject.SetActive(true);
        AprovalsReject.GetComponent<InputField>().gameObject.SetActive(true);

        this.PanelPlayersInvite.gameObject.SetActive(true);
        this.PanelPlayersAprovals.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leader layout: the approvals tab is shown as active, the search bar is hidden and the
    /// approvals list is shown.
    /// </summary>
    public void UserLider(string lid)
    {
        this.lider = lid;
        BtnPestanaAprovals.GetComponent<Image>().sprite = Utils.AssetBundles.Tab02;

        ImageBarSearch.GetComponent<Image>().gameObject.SetActive(false);
        SearchBtn.GetComponent<Image>().gameObject.SetActive(false);

        TextHolder.GetComponent<Text>().gameObject.SetActive(false);
        AprovalsReject.GetComponent<InputField>().gameObject.SetActive(false);

        PanelPlayersAprovals.gameObject.SetActive(true);
    }

    public void ActivarPestanaAprovals()
    {
        BtnPestanaAprovals.GetComponent<Image>().sprite = Utils.AssetBundles.Tab02;
        BtnPestanaInvite.GetComponent<Image>().sprite = Utils.AssetBundles.Tab01;

        ImageBarSearch.GetComponent<Image>().gameObject.SetActive(false);
        SearchBtn.GetComponent<Image>().gameObject.SetActive(false);

        TextHolder.GetComponent<Text>().gameObject.SetActive(false);
        AprovalsReject.GetComponent<InputField>().gameObject.SetActive(false);

        PanelPlayersInvite.gameObject.SetActive(false);
        PanelPlayersAprovals.gameObject.SetActive(true);

        // Leaving the invite tab clears the search text.
        TextHolder.text = string.Empty;
        AprovalsReject.text = string.Empty;
    }

    public void ActivarPestanaInvites()
    {
        BtnPestanaAprovals.GetComponent<Image>().sprite = Utils.AssetBundles.Tab01;
        BtnPestanaInvite.GetComponent<Image>().sprite = Utils.AssetBundles.Tab02;

        this.PanelPlayersAprovals.gameObject.SetActive(false);
        this.PanelPlayersInvite.gameObject.SetActive(true);

        ImageBarSearch.GetComponent<Image>().gameObject.SetActive(true);
        SearchBtn.GetComponent<Image>().gameObject.SetActive(true);

        TextHolder.GetComponent<Text>().gameObject.SetActive(true);
        AprovalsReject.GetComponent<InputField>().gameObject.SetActive(true);
    }

    // ac: sendInvitation
    public void SendInvitationReq(int pos = 0)
    {
        InviteToFaction[] unidadesUserInv = this.PlayersInviteUIList.GetComponentsInChildren<InviteToFaction>();

        PosicionClick = pos;

        string username = unidadesUserInv[pos].Nome.text;

        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        data.PutUtfString("rn", username);
        data.PutUtfString("ac", "sendInvitation");

        ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
        Connection.Send(request);
    }

    /// <summary>
    /// true sends acceptJoin and false sends rejectJoin, each with the row's idUs, which holds the
    /// jid from getJoinRequests.
    /// </summary>
    private void ResolvePendingRequest(bool resolve, int pos)
    {
        var resolveType = resolve ? "acceptJoin" : "rejectJoin";

        Debug.Log($"resolveType {resolveType}");

        MembersAprovalsReject[] unidadesMem = this.PlayersAprovalsUIList.GetComponentsInChildren<MembersAprovalsReject>();

        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        data.PutInt("jid", unidadesMem[pos].idUs);
        data.PutUtfString("ac", resolveType);

        ExtensionRequest request = new ExtensionRequest("faction_join", data, lobbyRoom);
        Connection.Send(request);
    }

    //Acepta peticiones de acceso
    public void Accept_Join_MyFaction(int pos = 0)
    {
        ResolvePendingRequest(true, pos);
    }

    //Rechaza peticiones de acceso
    public void Reject_Join_MyFaction(int pos = 0)
    {
        ResolvePendingRequest(false, pos);
    }

    /// <summary>
    /// Cancels the invitation whose id is stored on the InviteToFaction row at pos, sent as "iid".
    /// </summary>
    public void CancelInvitationReq(int pos = 0)
    {
        InviteToFaction[] unidadesUserInv = this.PlayersInviteUIList.GetComponentsInChildren<InviteToFaction>();

        PosicionClick = pos;

        int IdUsuario = unidadesUserInv[pos].id;

        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        data.PutInt("iid", IdUsuario);
        data.PutUtfString("ac", "cancelInvitation");

        ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
        Connection.Send(request);
    }

    /// <summary>
    /// This class handles a "faction" reply only when ac is getJoinRequests.
    /// </summary>
    public void AskIfMemberFaction()
    {
        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();
        data.PutUtfString("ac", "getUserFaction");

        ExtensionRequest request = new ExtensionRequest("faction", data, lobbyRoom);
        Connection.Send(request);
    }

    /// <summary>
    /// band 1 invites the name shown on the LiderInvites row at pos, and band 2 cancels that row's
    /// invitation by id; any other band sends nothing.
    /// </summary>
    public void LiderInvitationReq(int pos, int band)
    {
        if (band == 1)
        {
            BandLider = 1;
            LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

            PosicionClick = pos;

            string username = unidadesUserIn[pos].Nome2.text;
            Debug.Log(unidadesUserIn[pos].Nome2.text);

            Room lobbyRoom = Connection.GetRoomByName("Menu");

            ISFSObject data = new SFSObject();

            data.PutUtfString("rn", username);
            data.PutUtfString("ac", "sendInvitation");

            ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
            Connection.Send(request);
        }

        if (band == 2)
        {
            BandLider = 2;

            LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

            PosicionClick = pos;

            int IdUsuario = unidadesUserIn[pos].id;

            Room lobbyRoom = Connection.GetRoomByName("Menu");

            ISFSObject data = new SFSObject();

            data.PutInt("iid", IdUsuario);
            data.PutUtfString("ac", "cancelInvitation");

            ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
            Connection.Send(request);
        }
    }

    /// <summary>
    /// Sends toPendingInvitation for the LiderInvites row at pos; a successful reply clears the
    /// leader rows and reloads them.
    /// </summary>
    public void AcceptInvitationLiderReq(int pos = 0)
    {
        LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

        PosicionClick = pos;

        int IdUsuario = unidadesUserIn[pos].id;

        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        data.PutInt("iid", IdUsuario);
        data.PutUtfString("ac", "toPendingInvitation");

        ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
        Connection.Send(request);
    }

    public void Close()
    {
        // The scene object is found by name, so Close throws if ScreenMyFaction is absent.
        GameObject _scriptFactions = GameObject.Find("ScreenMyFaction");

        _scriptFactions.GetComponent<MyFaction>().ToCloseAprovalsReject();
    }

    // ac: cancelInvitation
    public void CancelInvitationLiderReq(int pos = 0)
    {
        LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

        PosicionClick = pos;

        int IdUsuario = unidadesUserIn[pos].id;

        Room lobbyRoom = Connection.GetRoomByName("Menu");

        ISFSObject data = new SFSObject();

        data.PutInt("iid", IdUsuario);
        data.PutUtfString("ac", "cancelInvitation");

        ExtensionRequest request = new ExtensionRequest("faction_invitation", data, lobbyRoom);
        Connection.Send(request);
    }

    /// <summary>
    /// Any exception while reading a reply is logged and not rethrown, so rows built before the
    /// failure stay on screen.
    /// </summary>
    public override void OnExtensionResponse(BaseEvent evt)
    {
        try
        {
            base.OnExtensionResponse(evt);

            String cmd = (string)evt.Params["cmd"];
            ISFSObject dataObj = (SFSObject)evt.Params["params"];

            // ac is read for every command; the faction, faction_invitation and faction_join
            // branches use it.
            string ac = dataObj.GetUtfString("ac");

            switch (cmd)
            {
                case "faction_get_invitations":
                    {
                        // Invitation rows are appended without clearing the list first, and each
                        // is built with its invitation flag set to true.
                        SFSArray items = (SFSArray)dataObj.GetSFSArray("data");

                        for (int i = 0; i < items.Size(); i++)
                        {
                            SFSObject obj = (SFSObject)items.GetSFSObject(i);

                            Debug.Log(obj.ToJson());

                            int nivels = obj.GetInt("ul");
                            string usernames = obj.GetUtfString("un");
                            bool invitacions = true;

                            int myid = obj.GetInt("iid");

                            string invstatus = obj.GetUtfString("ist");

                            string photon = obj.GetUtfString("ui");

                            RefreshMiniCanvasUserInvite(nivels, usernames, invitacions, i, myid, invstatus, photon);
                        }
                    }
                    break;

                case "faction":
                    {
                        // The list is cleared before rebuilding, so repeated fetches do not
                        // duplicate rows.
                        if (ac.Equals("getJoinRequests"))
                        {
                            DestroyInvites();

                            SFSArray items = (SFSArray)dataObj.GetSFSArray("data");

                            for (int i = 0; i < items.Size(); i++)
                            {
                                SFSObject obj = (SFSObject)items.GetSFSObject(i);

                                int jid = obj.GetInt("jid");
                                int useridLvl = obj.GetInt("ul");
                                string usernameNick = obj.GetUtfString("un");

                                string photoui = obj.GetUtfString("ui");

                                RefreshMiniCanvasMembersAprovals(jid, useridLvl, usernameNick, photoui, i);
                            }

                            this.isFetching = false;
                        }
                    }
                    break;

                case "user_search":
                    {
                        // The offset moves forward before the rows are built, so each position is
                        // offset - 25 + i; for example, on the second page the offset becomes 50
                        // and row 3 gets position 28.
                        currentSearchOffset += OFFSET_SEARCH;

                        searchLimit = dataObj.GetInt("nou");

                        SFSArray items = (SFSArray)dataObj.GetSFSArray("data");

                        // A total of zero or less shows the "no user" message, and the loop adds
                        // nothing.
                        if (searchLimit <= 0)
                        {
                            Messagetxt.text = MLManager.GetString("NoUser");

                            Messagetxt.gameObject.SetActive(true);
                        }

                        for (int i = 0; i < items.Size(); i++)
                        {
                            SFSObject obj = (SFSObject)items.GetSFSObject(i);

                            int nivels = obj.GetInt("ul");
                            string usernames = obj.GetUtfString("un");
                            bool invitacions = obj.GetBool("is");

                            int myid = obj.GetInt("iid");

                            // "ist" is optional in search results and defaults to empty, which
                            // matches neither leader status case.
                            string invstatus = obj.ContainsKey("ist") ? obj.GetUtfString("ist") : string.Empty;

                            string photon = obj.GetUtfString("ui");

                            RefreshMiniCanvasUserInvite(nivels, usernames, invitacions, currentSearchOffset - OFFSET_SEARCH + i, myid, invstatus, photon);
                        }

                        this.isFetching = false;
                    }
                    break;

                case "faction_invitation":
                    {
                        int er = dataObj.GetInt("er");
                        bool resp = dataObj.GetBool("resp");

                        // On success Invitations refreshes the list for that action. On failure
                        // only error 210 shows a popup, with the text localized under key "210";
                        // other errors show nothing.
                        if (resp)
                        {
                            Invitations(ac);
                        }
                        else
                        {
                            if (er == 210)
                            {
                                var _popUp = new PopUp.Builder(PopUpType.OneButton, "Error210")
                                    .SetMessage(MLManager.GetString("210"))
                                    .SetButton(MLManager.GetString("accept"), () =>
                                    {
                                    })
                                    .Build();
                            }
                        }
                    }
                    break;

                case "faction_join":
                    {
                        int er = dataObj.GetInt("er");
                        bool resp = dataObj.GetBool("resp");

                        if (resp)
                        {
                            // After an accept or reject, the approval rows are cleared, and the
                            // join requests and faction data are fetched again; the faction data
                            // reply asks for the member list.
                            if (ac.Equals("acceptJoin") || ac.Equals("rejectJoin"))
                            {
                                MembersAprovalsReject[] unidadesMem = this.PlayersAprovalsUIList.GetComponentsInChildren<MembersAprovalsReject>();

                                //Destruimos objetos
                                for (int i = 0; i < unidadesMem.Length; i++)
                                {
                                    Destroy(unidadesMem[i].gameObject);
                                }

                                GameObject _scriptFactions = GameObject.Find("ScreenMyFaction");

                                _scriptFactions.GetComponent<MyFaction>().DestroyMembers();

                                this.AskForFactionsRequest();

                                _scriptFactions.GetComponent<MyFaction>().AskFactionsData();
                            }
                        }
                        else
                        {
                            // Only error 225 shows a popup, with its message looked up by the
                            // numeric code.
                            if (er == 225)
                            {
                                var _popUp = new PopUp.Builder(PopUpType.OneButton, "PopUpErrorJoinFaction")
                                    .SetMessage(MLManager.GetString(er))
                                    .SetButton(MLManager.GetString("accept"), () =>
                                    {
                                    })
                                    .Build();
                            }
                        }
                    }
                    break;
            }
        }

        catch (Exception e)
        {
            Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
        }
    }

    /// <summary>
    /// Refreshes the lists after a successful faction_invitation reply, chosen by the action that
    /// was sent. The leader rows are collected before the switch so the cancel branch can use
    /// PosicionClick on them.
    /// </summary>
    public void Invitations(string ac)
    {
        LiderInvites[] unidadesUserIn = this.PlayersInviteUIList.GetComponentsInChildren<LiderInvites>();

        switch (ac)
        {
            case "toPendingInvitation":
                {
                    for (int i = 0; i < unidadesUserIn.Length; i++)
                    {
                        Destroy(unidadesUserIn[i].gameObject);
                    }

                    // The invitation list is reloaded from the server rather than patched in
                    // place.
                    UserSearchLiderReq();
                }
                break;

            case "sendInvitation":
                InviteToFaction[] unidadesUserInv = this.PlayersInviteUIList.GetComponentsInChildren<InviteToFaction>();

                for (int i = 0; i < unidadesUserInv.Length; i++)
                {
                    Destroy(unidadesUserInv[i].gameObject);
                }

                UserSearchLiderReq();
                break;

            case "cancelInvitation":
                // The leader reloads the invitation list. Anyone else gets the search run again
                // from offset 0, using the text still in the input field.
                if (user.Nickname.Equals(this.lider))
                {
                    unidadesUserIn[PosicionClick].aux = 1;

                    for (int i = 0; i < unidadesUserIn.Length; i++)
                    {
                        Destroy(unidadesUserIn[i].gameObject);
                    }

                    UserSearchLiderReq();
                }

                else
                {
                    InviteToFaction[] unidadesUserInve = this.PlayersInviteUIList.GetComponentsInChildren<InviteToFaction>();
                    unidadesUserInve[PosicionClick].band = 1;
                    unidadesUserInve[PosicionClick].btn_text.text = MLManager.GetString("SendInvitation");

                    for (int i = 0; i < unidadesUserInve.Length; i++)
                    {
                        Destroy(unidadesUserInve[i].gameObject);
                    }

                    SerchToInviteClick();
                }
                break;
        }
    }

    /// <summary>
    /// Appends one approval row. SetParent with worldPositionStays false lets the layout group
    /// place the row, and i becomes the row's posicion.
    /// </summary>
    public void RefreshMiniCanvasMembersAprovals(int jid, int userlevel, string usernome, string photoname, int i)
    {
        GameObject unidadMiniCanvasMember = Instantiate(this.PlayersAprovalsPrefab);
        unidadMiniCanvasMember.SetActive(true);
        unidadMiniCanvasMember.transform.SetParent(this.PlayersAprovalsUIList.transform, false);

        MembersAprovalsReject a = unidadMiniCanvasMember.GetComponent<MembersAprovalsReject>();

        a.posicion = i;
        // idUs holds the jid that ResolvePendingRequest later sends back.
        a.idUs = jid;
        a.nameMem.text = usernome;
        a.level.text = userlevel.ToString();

        a.PhotoNameHacker = photoname;

        a.BajarFoto();
    }

    //Este es el refrescar de los usuarios
    public void RefreshMiniCanvasUserInvite(int nivel, string username, bool invitacion, int i, int idd, string invistatus, string photo)
    {
        // A non-leader gets exactly one InviteToFaction row per call, switched by the invitation
        // flag. The leader gets rows chosen by the status string.
        string currUser = user.Nickname;

        //Si no es lider la persona asi ve su pantalla
        if (!currUser.Equals(lider))
        {
            GameObject unidadMiniCanvasUserInvite = Instantiate(PlayersInviteItemPrefab);
            unidadMiniCanvasUserInvite.SetActive(true);

            unidadMiniCanvasUserInvite.transform.SetParent(this.PlayersInviteUIList.transform, false);

            InviteToFaction a = unidadMiniCanvasUserInvite.GetComponent<InviteToFaction>();

            a.position = i;
            a.Nome.text = username;
            a.Lvl.text = "Lv. " + nivel.ToString();
            a.id = idd;
            a.ist = invistatus;
            a.photoname = photo;

            a.BajarFoto();

            // The invitation flag picks YesInvitation or NoInvitation, which set up the row for
            // the invite or cancel action.
            if (invitacion)
            {
                a.YesInvitation();
            }

            else
            {
                a.NoInvitation();
            }

        }

        //Si es lider la persona asi ve su pantalla
        if (currUser.Equals(lider))
        {
            //En revision
            switch (invistatus)
            {
                case "revision":

                    GameObject unidadMiniCanvasLider1 = Instantiate(PlayersInviteLiderItemPrefab);
                    unidadMiniCanvasLider1.SetActive(true);

                    unidadMiniCanvasLider1.transform.SetParent(this.PlayersInviteUIList.transform, false);

                    LiderInvites b1 = unidadMiniCanvasLider1.GetComponent<LiderInvites>();

                    b1.EstadoRevision();

                    b1.posicion = i;
                    b1.Nome2.text = username;
                    b1.Lvl2.text = "Lv. " + nivel.ToString();
                    b1.id = idd;
                    b1.ist = invistatus;
                    b1.photoname = photo;

                    b1.BajarFoto();

                    break;

                //El caso que fueron invitados
                case "pendiente":

                    GameObject unidadMiniCanvasLider11 = Instantiate(PlayersInviteLiderItemPrefab);
                    unidadMiniCanvasLider11.SetActive(true);

                    unidadMiniCanvasLider11.transform.SetParent(this.PlayersInviteUIList.transform, false);

                    LiderInvites b11 = unidadMiniCanvasLider11.GetComponent<LiderInvites>();

                    b11.EstadoPendiente();

                    b11.posicion = i;
                    b11.Nome2.text = username;
                    b11.Lvl2.text = "Lv. " + nivel.ToString();
                    b11.id = idd;
                    b11.ist = invistatus;
                    b11.photoname = photo;

                    b11.BajarFoto();

                    if (invitacion == false)
                    {
                        b11.NoInvi();
                    }
                    else
                    {
                        b11.YesInvi();
                    }

                    break;
            }



            //Para el estado de personas que seran invitadas
            if (invitacion == false && invistatus != "pendiente")
            {
                GameObject unidadMiniCanvasLider2 = Instantiate(PlayersInviteLiderItemPrefab);
                unidadMiniCanvasLider2.SetActive(true);

                unidadMiniCanvasLider2.transform.SetParent(this.PlayersInviteUIList.transform, false);

                LiderInvites b2 = unidadMiniCanvasLider2.GetComponent<LiderInvites>();

                b2.EstadoPendiente();

                b2.posicion = i;
                b2.Nome2.text = username;
                b2.Lvl2.text = "Lv. " + nivel.ToString();
                b2.id = idd;
                b2.ist = invistatus;
                b2.photoname = photo;

                b2.BajarFoto();

                if (invitacion == false)
                {
                    b2.NoInvi();
                }
                else
                {
                    b2.YesInvi();
                }
            }
        }
    }
}
