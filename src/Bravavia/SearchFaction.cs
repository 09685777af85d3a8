/*
 * Drives a faction browser screen that pages faction search results and the members of a selected
 * faction from the server over SmartFox extension requests. Scrolling either list near its bottom
 * asks for the next page of six, and a single isFetching flag lets only one faction or member
 * request be in flight at a time. OnExtensionResponse appends each reply to three parallel lists
 * of names, leaders and levels and creates one UI row per entry. The selected row index,
 * PosicionActual, is the index into those lists for member paging, joining and the header. A new
 * search uses staleReplies so that a reply still in flight from the old search is dropped.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X;

namespace Bravavia
{
public class SearchFaction : Screen, IScrollHandler
{
    [Header("Imagenes")]
    [SerializeField] Image BackTeam;
    [SerializeField] Image ImageBackListFaction;
    [Header("Botones")]
    [SerializeField] GameObject BtnSearch;
    [SerializeField] GameObject BtnJoin;
    [Header("Texto")]
    [SerializeField] Text FactionName;
    [SerializeField] Text MembersTitle;
    [SerializeField] Text FactionLevel;
    [SerializeField] Text Entrada;
    [SerializeField] Text TxtBtnJoin;
    [SerializeField] Text InfoMessage;
    [SerializeField] Text PlaceHolder;
    [SerializeField] InputField FactionSearch;
    [Header("MiniCanvas")]
    [SerializeField] GameObject FactionsPanel;
    [SerializeField] GameObject PlayersPanel;
    [Header("Prefabs")]
    [SerializeField] GameObject FactionItemPrefab;
    [SerializeField] GameObject PlayerItemPrefab;
    [Header("Scroll")]
    [SerializeField] ScrollRect scrollFactions;
    [SerializeField] ScrollRect scrollMembers;
    int ChildMembersFaction;
    float HeightContainer;
    int ChildListFaction;
    float HeightContainer2;
    /// <summary>
    /// Index of the selected faction in the three parallel lists, set by desactivarButtonsList and
    /// read by member paging, joining and the header.
    /// </summary>
    int PosicionActual;

    /// <summary>
    /// Parallel lists: entry i of each list holds the name, leader and level of the faction shown
    /// by the row whose position is i.
    /// </summary>
    private ArrayList FactionsNames = new ArrayList();
    private ArrayList FactionsLider = new ArrayList();
    private ArrayList FactionsLevel = new ArrayList();

    GameObject FactionsUIList, PlayersUIList;
    /// <summary>
    /// True while a faction_search or faction_members request is in flight; it blocks any further
    /// page request until a reply clears it.
    /// </summary>
    bool isFetching;
    /// <summary>
    /// Count of in-flight search or member replies that belong to a search already replaced by
    /// destruir; each such reply is discarded instead of being shown.
    /// </summary>
    int staleReplies;
    /// <summary>
    /// Page size sent as "li" with each request and added to the offset after each page.
    /// </summary>
    const int OFFSET_SCROLL = 6;
    /// <summary>
    /// Upper bound on the offset that a page request may use; it starts at 50 and is replaced by
    /// the count or estimate taken from the replies.
    /// </summary>
    int factionLength;
    int memberLength;
    int factionOffset;
    int memberOffset;

    void Start()
    {
        // The row containers are the children that hold a VerticalLayoutGroup, so new rows are
        // parented there and laid out by it.
        FactionsUIList = FactionsPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
        PlayersUIList = PlayersPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
        BackTeam.sprite = Utils.AssetBundles.Panel01;
        ImageBackListFaction.sprite = Utils.AssetBundles.Panel01;
        FactionSearch.image.sprite = Utils.AssetBundles.Panel03;
        BtnSearch.GetComponent<Image>().sprite = Utils.AssetBundles.Panel03;
        // Index 1 is taken because GetComponentsInChildren includes the button's own Image at
        // index 0, so this assumes the icon is its first child Image.
        BtnSearch.GetComponentsInChildren<Image>()[1].sprite = Utils.AssetBundles.SearchIcon;
        BtnJoin.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
        Utils.AdjustImageType(this);
        TxtBtnJoin.text = MLManager.GetString("join");
        MembersTitle.text = MLManager.GetString("members");
        PlaceHolder.text = MLManager.GetString("search");
        scrollFactions.onValueChanged.AddListener(FactionScrolled);
        scrollMembers.onValueChanged.AddListener(MemberScrolled);
        factionLength = 50;
        memberLength = 50;
        factionOffset = 0;
        memberOffset = 0;
        isFetching = false;
    }

    /// <summary>
    /// Forwards the wheel event to both scroll views, so a wheel scroll over this screen moves both
    /// lists.
    /// </summary>
    public void OnScroll(PointerEventData eventData)
    {
        scrollFactions.OnScroll(eventData);
        scrollMembers.OnScroll(eventData);
    }

    void FactionScrolled(Vector2 value)
    {
        // A normalized vertical position of 0 is the bottom of a ScrollRect, so this fires once
        // the view is within the lower 40 percent.
        if (value.y <= 0.4f && !isFetching)
        {
            AskForFactions();
        }
    }

    void MemberScrolled(Vector2 value)
    {
        // Member paging starts only after the first page has been loaded by AskForMembers(true),
        // so an empty member list never triggers it.
        if (value.y <= 0.4f && !isFetching && PlayersUIList.GetComponentsInChildren<ListMembers>().Length > 0)
        {
            AskForMembers(false);
        }

    }

    /// <summary>
    /// Selects the row whose position equals pos and deactivates every other row; the member rows
    /// are destroyed once for each row that is not selected, so the member list is cleared unless
    /// the selected row is the only one.
    /// </summary>
    public void desactivarButtonsList(int pos)
    {
        var allChildren = FactionsUIList.GetComponentsInChildren<List_Factions>();
        foreach (List_Factions child in allChildren)
        {
            if (child.position == pos)
            {
                PosicionActual = pos;
            }
            else
            {
                child.desactivar();
                Debug.Log(child);
                var playerList = PlayersUIList.GetComponentsInChildren<ListMembers>();
                for (int i = 0; i < playerList.Length; i++)
                {
                    Destroy(playerList[i].gameObject);
                }
            }

        }
    }

    /// <summary>
    /// Starts a new search: it clears both lists, resets paging and sends page zero with the
    /// current search text.
    /// </summary>
    public void destruir()
    {
        InfoMessage.gameObject.SetActive(false);
        LimpiarPantalla();
        // A request still in flight belongs to the old search; counting it here makes
        // OnExtensionResponse drop its reply instead of appending old rows to the new list.
        if (isFetching)
            staleReplies++;
        isFetching = false;
        memberLength = 50;
        factionLength = 50;
        factionOffset = 0;
        memberOffset = 0;
        AskForFactions();
    }


    public void AskForFactions()
    {
        Room room = Connection.GetRoomByName("Menu");

        ISFSObject dataObj = new SFSObject();
        dataObj.PutUtfString("ma", FactionSearch.text);
        dataObj.PutInt("of", factionOffset);
        dataObj.PutInt("li", OFFSET_SCROLL);

        // Sends only if the offset has not passed the total the server last reported. For example,
        // if nof is 14, offsets 0, 6 and 12 are sent; after the third reply the offset is 18 and
        // paging stops.
        if (factionOffset <= factionLength && !isFetching)
        {
            isFetching = true;
            ExtensionRequest request = new ExtensionRequest("faction_search", dataObj, room);
            Connection.Send(request);
        }
    }

    /// <summary>
    /// Both branches build the same request; the only difference is that a new request restarts at
    /// offset 0. FactionsNames must already hold an entry at PosicionActual, or the lookup throws.
    /// </summary>
    public void AskForMembers(bool isNewRequest)
    {
        if (isNewRequest)
        {
            memberOffset = 0;
            var factionList = FactionsUIList.GetComponentsInChildren<List_Factions>();
            Room room = Connection.GetRoomByName("Menu");

            ISFSObject dataObj = new SFSObject();
            dataObj.PutUtfString("fn", FactionsNames[PosicionActual].ToString());
            dataObj.PutInt("of", memberOffset);
            dataObj.PutInt("li", OFFSET_SCROLL);
            Debug.Log("AskForMembers of " + memberOffset + ", li " + OFFSET_SCROLL);
            if (memberOffset <= memberLength && !isFetching)
            {
                isFetching = true;
                ExtensionRequest request = new ExtensionRequest("faction_members", dataObj, room);
                Connection.Send(request);
            }
        }
        else
        {
            var factionList = FactionsUIList.GetComponentsInChildren<List_Factions>();
            Room room = Connection.GetRoomByName("Menu");

            ISFSObject dataObj = new SFSObject();
            dataObj.PutUtfString("fn", FactionsNames[PosicionActual].ToString());
            dataObj.PutInt("of", memberOffset);
            dataObj.PutInt("li", OFFSET_SCROLL);
            Debug.Log("AskForMembers of " + memberOffset + ", li " + OFFSET_SCROLL);
            if (memberOffset <= memberLength && !isFetching)
            {
                isFetching = true;
                ExtensionRequest request = new ExtensionRequest("faction_members", dataObj, room);
                Connection.Send(request);
            }
        }
    }

    public void AskForFactionsJoin()
    {
        // With no faction loaded there is nothing to join, so an error popup is shown instead of a
        // request.
        if (FactionsNames.Count == 0)
        {
            GameObject menu = new PopUp.Builder(PopUpType.OneButton, "PopUpErrorJoin")
                .SetMessage(MLManager.GetString("ErrorJoin"))
                .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                .Build();
        }
        else
        {
            Room room = Connection.GetRoomByName("Menu");

            ISFSObject dataObj = new SFSObject();
            // Joins the faction at PosicionActual, which is only meaningful after a row has been
            // selected.
            dataObj.PutUtfString("fn", FactionsNames[PosicionActual].ToString());
            dataObj.PutUtfString("ac", "requestJoin");
            ExtensionRequest request = new ExtensionRequest("faction_join", dataObj, room);
            Connection.Send(request);
        }
    }


    /// <summary>
    /// Every reply not superseded by a new search clears isFetching before the command is
    /// checked, so a faction_join reply also unblocks scroll paging. Any exception in parsing is
    /// logged and swallowed, which leaves the lists as they were.
    /// </summary>
    public override void OnExtensionResponse(BaseEvent evt)
    {
        try
        {
            base.OnExtensionResponse(evt);
            string cmd = (string)evt.Params["cmd"];
            SFSObject dataObj = ((SFSObject)evt.Params["params"]);

            Debug.Log("CMD " + cmd);
            Debug.Log("data " + dataObj.ToJson());

            // Only search and member replies can be stale; join replies always get past this
            // check.
            if ((cmd == "faction_search" || cmd == "faction_members") && staleReplies > 0)
            {
                staleReplies--;
                return;
            }

            // Cleared before the switch so a current reply of any kind lets the next page request
            // through.
            isFetching = false;

            switch (cmd)
            {
                case "faction_search":
                    {
                        SFSArray dataArray = (SFSArray)dataObj.GetSFSArray("data");

                        factionLength = dataObj.GetInt("nof");

                        // The not-found message is shown only when the first page is empty; an
                        // empty later page changes nothing.
                        if (dataArray.Size() <= 0 && FactionsNames.Count <= 0)
                        {
                            InfoMessage.text = MLManager.GetString("Title_Faction") + " "+FactionSearch.text+" "+MLManager.GetString("NoFaction");
                            InfoMessage.GetComponent<Text>().gameObject.SetActive(true);                          
                        }
                        else
                        {
                            factionLength = dataObj.GetInt("nof");
                            // The offset advances by a full page whatever the reply size, and the
                            // next request is then held back by the nof check.
                            factionOffset += OFFSET_SCROLL;
                            for (int i = 0; i < dataArray.Size(); i++)
                            {
                                SFSObject info = ((SFSObject)dataArray.GetSFSObject(i));
                                string match = info.GetUtfString("fn");
                                string lider = info.GetUtfString("un");
                                int level = info.GetInt("fl");
                                FactionsNames.Add(match);
                                FactionsLider.Add(lider);
                                FactionsLevel.Add(level);
                                // The new row's position is the count of rows already in the list,
                                // which matches its index in FactionsNames as long as the rows and
                                // lists are cleared together.
                                CreateBtnListFaction(FactionsUIList.GetComponentsInChildren<List_Factions>().Length, match);
                            }
                        }

                        break;
                    }
                case "faction_members":
                    {
                        memberOffset += OFFSET_SCROLL;

                        SFSArray dataArray = (SFSArray)dataObj.GetSFSArray("data");

                        // A full page means more members may follow, so the bound is raised to at
                        // least the new offset to keep paging open. A short page gives the exact
                        // total: with offset 12 after the increment and 4 items, memberLength
                        // becomes 12 - 6 + 4 = 10, so the next check, 12 <= 10, fails.
                        if (dataArray.Size() >= OFFSET_SCROLL)
                            memberLength = Math.Max(memberLength, memberOffset);
                        else
                            memberLength = memberOffset - OFFSET_SCROLL + dataArray.Size();

                        for (int i = 0; i < dataArray.Size(); i++)
                        {
                            SFSObject info = ((SFSObject)dataArray.GetSFSObject(i));
                            string match = dataArray.GetSFSObject(i).GetUtfString("un");
                            int level = dataArray.GetSFSObject(i).GetInt("ul");

                            RefreshMiniCanvasFactionMembers(match, level, i);
                        }
                        break;
                    }

                case "faction_join":
                    {
                        int er = dataObj.GetInt("er");
                        bool resp = dataObj.GetBool("resp");
                        // On success the lists are cleared at once; for the two listed error codes
                        // the popup shows the localized text for the code and clears the lists
                        // only when accepted. Any other failure shows nothing.
                        if (resp)
                        {
                            GameObject menu = new PopUp.Builder(PopUpType.OneButton, "PopUpJoinFaction")
                                .SetMessage(MLManager.GetString("OKJoin"))
                                .SetButton(MLManager.GetString("accept"), () => { }, 0, true)
                                .Build();
                            LimpiarPantalla();
                        }
                        else if (er == 209 || er == 225)
                        {
                            GameObject menu1 = new PopUp.Builder(PopUpType.OneButton, "PopUpErrorJoinFaction")
                                .SetMessage(MLManager.GetString(er))
                                .SetButton(MLManager.GetString("accept"), () =>
                                {
                                    LimpiarPantalla();
                                }, 0, true)
                                .Build();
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
    /// Clears both row lists and the three parallel lists together so that row positions and list
    /// indices stay in line for the next search.
    /// </summary>
    void LimpiarPantalla()
    {
        //Limpiar lista de integrantes
        var playerList = PlayersUIList.GetComponentsInChildren<ListMembers>();
        for (int i = 0; i < playerList.Length; i++)
            Destroy(playerList[i].gameObject);

        //Limpiar lista de facciones
        var factionsList = FactionsUIList.GetComponentsInChildren<List_Factions>();
        for (int i = 0; i < factionsList.Length; i++)
            Destroy(factionsList[i].gameObject);

        FactionsLider.Clear();
        FactionsLevel.Clear();
        FactionsNames.Clear();

    }


    void CreateBtnListFaction(int pos, string name)
    {
        GameObject FactionItem = Instantiate(FactionItemPrefab);
        FactionItem.SetActive(true);
        // Passing false keeps the prefab's local layout values, so the row is positioned by the
        // layout group instead of keeping its world position.
        FactionItem.transform.SetParent(FactionsUIList.transform, false);
        List_Factions playerItem = FactionItem.GetComponent<List_Factions>();
        playerItem.position = pos;
        playerItem.Txt_SelectFaction.text = name;
    }


    /// <summary>
    /// Adds one member row and also rewrites the header with the selected faction's name and level
    /// on every call, so the header follows the faction that was last paged.
    /// </summary>
    public void RefreshMiniCanvasFactionMembers(string usernickname, int userlevel, int pos)
    {
        GameObject PlayerItem = Instantiate(PlayerItemPrefab);
        PlayerItem.SetActive(true);
        PlayerItem.transform.SetParent(PlayersUIList.transform, false);
        ListMembers playerItem = PlayerItem.GetComponent<ListMembers>();
        playerItem.Member_Name.text = usernickname;
        playerItem.Member_Level.text = "Lv. " + userlevel.ToString();

        FactionName.text = FactionsNames[PosicionActual].ToString();
        Debug.Log(FactionsLider[PosicionActual]);
        FactionLevel.text = "Lv. " + FactionsLevel[PosicionActual].ToString();

        // The leader icon is shown only on the row whose nickname exactly matches the leader name
        // stored for the selected faction.
        if (FactionsLider[PosicionActual].ToString() == usernickname)
        {
            playerItem.activar_liderIcon();
        }
        else
        {
            playerItem.desactivar_liderIcon();
        }

    }

    /// <summary>
    /// Runs when the screen is shown: it blanks the header, search field and message, resets paging
    /// and loads the first page for an empty search string.
    /// </summary>
    protected override void CustomInitialize()
    {
        FactionName.text = string.Empty;
        FactionLevel.text = string.Empty;
        FactionSearch.text = string.Empty;
        InfoMessage.gameObject.SetActive(false);
        InfoMessage.text = string.Empty;
        memberOffset = 0;
        factionOffset = 0;
        factionLength = 50;
        memberLength = 50;
        AskForFactions();
    }

    /// <summary>
    /// Runs when the screen is closed: it destroys every row and empties the three parallel lists
    /// so the next visit starts empty.
    /// </summary>
    protected override void CustomFinalize()
    {
        LimpiarPantalla();
    }
}
}
