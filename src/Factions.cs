/*
 * Runs the faction screens: browsing and searching factions, joining, creating, renaming, leaving
 * or deleting one, managing members, invitations, join requests and donations. Each action sends
 * an ExtensionRequest to the room named "Menu". OnExtensionResponse routes each reply by its "cmd"
 * and then its "ac" to a Req_ or RefreshMiniCanvas_ method, which updates the UI or sends a
 * follow-up request. Replies share state through fields: error and join hold the last result,
 * posicionactual and posicionclick remember the clicked row, and liderNF decides between the
 * leader and member views. Rows are instantiated under scroll containers, and Update clamps each
 * container's vertical offset every frame.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Core;
using Bravavia;
using static Bravavia.Utils;
using Facebook.Unity;
using UnityEngine.EventSystems;

/// <summary>
/// Gets server replies through the OnExtensionResponse override and wheel input through
/// IScrollHandler. Most click handlers check the popup objects below together and act only when
/// none of the others is active, so a click is ignored while another popup is open.
/// </summary>
public class Factions : SFSEventListener, IScrollHandler{


	//Screenes
	[SerializeField]
	private GameObject Screen_SearchFaction, Screen_Create_Join_Faction, PopUpFactions, MyFaction_Screen, PopUp_SureDeletePrefab, PopUp_BanningTransfer, Mask_Invitations, Mask_Aprovals, PopUp_LiderOptions, PopUp_Donate, PopUp_Invites,InviteMembersPrefab, Btn_Member_NewFactionPrefab;



     /// <summary>
     /// Scroll view of the faction search list; ItemScrolled pages it by its vertical position.
     /// </summary>
     [SerializeField]
     private ScrollRect ScrollFactionList;

   //Imagenes
   [Header ("Imagenes")]
	[SerializeField]
	private Image Image_Background, Image_Icono_triangulo, Icono_trian, Image_Back_Menu, Image_Back_ListFaction, Image_Pestana, Back_Team, Icon_Title;
		

	//Botones
	[Header ("Botones")]
	[SerializeField]
	private GameObject Button_Button_Back, Btn_BackMain, Btn_CrearFaccion, Btn_UnirseFaccion, Btn_Join, btninvites, btnservers, btnleave, btndonate, btnerase, btnSearch;



	//Textos
	[Header ("Textos")]
	[SerializeField]
	private Text btn_createfaction, btn_joinfaction, title_faction, titleSearchfaction, Txt_BtnJoin, Txt_TitlePestana, faction_name, faction_level,title_myfaction,text_btninvites,text_btnservers,text_btnleave,text_btndonate,text_btnerase,NameNewFaction,LevelNewFaction,VirtCNewFaction,PC_NewFaction,members_title, PlaceholderFactionName,UserNameInvite,Cant_Members,Entrada;
	/// <summary>
	/// Copy of the search box text taken in AskForFactions and sent as the match filter "ma";
	/// destruir restarts paging, so a new search text begins at offset 0.
	/// </summary>
	String SearchFaction;


	//Sprites
	[Header ("Sprites")]
	[SerializeField]
	private SpriteState state;
	[SerializeField]
	private SpriteState state2;
	[SerializeField]
	private SpriteState state3;



	//Miniscrollview
	[Header ("MiniCanvas - Prefabs")]
     public GameObject MiniCanvas_ListFaction;
	/// <summary>
	/// Containers the rows are parented to: the browsed faction's members, the own-faction roster,
	/// invite and search results, and join requests. Update clamps each container's vertical
	/// position using the heightContainer fields and the row counters.
	/// </summary>
	[SerializeField]
	private GameObject MiniCanvas_FactionMembers, MiniCanvas_NewFaction, MiniCanvas_UserInvite, MiniCanvas_MembersAprovals,Btn_ListFPrefab,ListMembersPrefab,MemberAprovalsRejectPrefab,LiderInvitesPrefab;

	//PopUp Varios
	[Header ("Popup Varios")]
	[SerializeField]
	private Text PopUp_text,btn_ok,btn_cancel;
	/// <summary>
	/// ok_btn and cancel_btn belong to the shared message popup PopUpFactions, whose message is
	/// PopUp_text; cancel_btn is hidden for messages that need only OK.
	/// </summary>
	[SerializeField]
	private GameObject ok_btn,cancel_btn;
	[SerializeField]
	private Image Back_PopUp;

	//PopUp Aprovals-Reject
	[Header ("Popup Aprovals-Reject")]
	[SerializeField]
	private Image Back_AprovalsReject;
	[SerializeField]
	private GameObject Btn_PestanaAprovals,Btn_PestanaInvite;
	[SerializeField]
	private Image Image_BarSearch;
	[SerializeField]
	private InputField AprovalsReject;
	[SerializeField]
	private Text Aprovals_Text,Invite_text,Message_txt,textHolder;
	[SerializeField]
	private GameObject Search_Btn;



	//PopUp Donate
	[Header ("Popup Donate")]
	[SerializeField]
	private Image CuadroGral,VC_Logo,ContenedorBarra;
	[SerializeField]
	private InputField Cant_VC;
	[SerializeField]
	private GameObject Donacion_Btn;
	/// <summary>
	/// Donation amount. Req_VirtCoins sets its maxValue to the player's balance, and it stays in
	/// step with Cant_VC in both directions through actualizarMonedas and actualizarslider.
	/// </summary>
	[SerializeField]
	private Slider slider;
	[SerializeField]
	private Text mount_donate,MenMonto,MaxMonto,Cant_Max,TitleDonate;
	[SerializeField]
	private InputField InputFieldNombreFaction;


	//PopUp Lider Options
	[Header ("Popup Lider Options")]
	[SerializeField]
	private GameObject Btn_SendMess,Btn_Tranfer,Btn_Ban;
	[SerializeField]
	private Image Back_LiderOption,NameHolder,LiderPhoto;
	[SerializeField]
	private Text NameFaction,LiderName,Lvl,Txt_btnSendMess,Txt_btnTranfer,Txt_btnBan;
	[SerializeField]
	private SpriteState state4;

	//PopUp Bannear Transferir
	[Header ("Popup Bannear Transferir")]
	[SerializeField]
	private GameObject Btn_Cancel_BanTrans, Btn_Acep_BanTrans;
	[SerializeField]
	private Image Back_Transf_Ban,HolderName,HackerFoto;
	[SerializeField]
	private Text text_hacker_name,text_lvl,text_sure,name_faction,cancel,acep,text_title;


	//MisMask
	[SerializeField]
	private Image mask_photofaction,mask_hackerbann,mask_lideropt;

	/// <summary>
	/// Absolute y of the last row placed in each container: heightContainer for browsed members, 2
	/// for the faction list, 3 for the own roster, 4 for invite rows, 5 for join requests. Update
	/// derives each container's upper scroll bound from it.
	/// </summary>
	private float heightContainer5, heightContainer4, heightContainer3, heightContainer2, heightContainer;
	/// <summary>
	/// Index of the selected row, shared by two lists. desactivarButtonsList sets it for the
	/// faction search list, where it indexes factionsnames. desactivarButtonNewFaction sets it for
	/// the own roster, where it is matched against the child order of the rows. The value is
	/// whichever list was clicked last.
	/// </summary>
	public int posicionactual;
	GameObject _UserName;

	/// <summary>
	/// Error code and success flag of the last reply that carried them. Req_Join, Ok_Button_PopUp
	/// and Cancel_Button_PopUp read them after the reply, so they keep their values until the next
	/// reply. error is reset to 0 only when leaving or removing the faction; join is reset only
	/// when leaving.
	/// </summary>
	int error;
	bool join = false;

	/// <summary>
	/// Nickname of the own faction's leader; comparing it with the player's nickname picks the
	/// leader or member behaviour throughout. It is set from getUserFaction, or to the player's own
	/// nickname on createFaction, and emptied on leave and remove.
	/// </summary>
	public string liderNF;
	/// <summary>
	/// Own faction name from the getUserFaction reply; DestroyMembers uses it to refetch the
	/// roster, and the member popups show it as their title.
	/// </summary>
	string FactionNF;
	/// <summary>
	/// Nickname sent by AceptBannMemberClick; it keeps its previous value when no roster row
	/// matches posicionactual.
	/// </summary>
	string utk;
	/// <summary>
	/// New faction name, kept between ChangeFactionNameReq and the updateFaction reply; Req_Join
	/// then applies it to the labels and to UserManager.
	/// </summary>
	string NewNameFac;

	/// <summary>
	/// Index into the invite row arrays of the last send, cancel or accept click. Req_Join uses it
	/// to update that row when the reply arrives, so the rows must stay unchanged in between.
	/// </summary>
	int posicionclick;
	/// <summary>
	/// Set to true by btn_bannMemberClick and to false by btn_TransferFactionClick;
	/// KickTransferUserRequest chooses between kick and transfer from it.
	/// </summary>
	bool kickTrans = false;
	/// <summary>
	/// Faction Virtcoin total shown on the own-faction screen. It is loaded from the createFaction
	/// or getUserFaction reply and raised locally in Ok_Button_PopUp after a donation.
	/// </summary>
	long moneda = 0;

	int bandLider = 0;

	/// <summary>
	/// Parallel lists with one entry per search result row, in arrival order: faction name, leader
	/// nickname and level. Index n in each list describes row n; destruir clears all three
	/// together.
	/// </summary>
	ArrayList factionsnames = new ArrayList();
	ArrayList factionslider = new ArrayList();
	ArrayList factionslevel = new ArrayList();

	TouchScreenKeyboard keyboard;

	/// <summary>
	/// Leaves for the Splash scene when Connection is null, because every request in this class is
	/// sent through Connection.
	/// </summary>
	private void Awake(){
		if(Connection == null){
			SceneManager.LoadScene("Splash");
		}
	}
	/// <summary>
	/// Row counters per container: child for the own roster, then the faction list, browsed
	/// members, invite rows and join requests. Each grows when a row is created and divides a
	/// scroll bound in Update. Only child is reset (in DestroyMembers and after a join request is
	/// accepted or rejected); the others keep counting across refreshes.
	/// </summary>
	int child = 0, childListFaction = 0, childMembersFaction = 0, childUserInvite = 0, childAprovals = 0;

	int bandInvites = 0;

	/// <summary>
	/// Cached in Start; its Nickname is the value every leader check compares with liderNF.
	/// </summary>
	UserManager user;

	/// <summary>
	/// Offset sent as "of"; it advances by OFFSET_SIZE_SEARCH after each search reply and is reset
	/// to 0 by destruir.
	/// </summary>
	int factionSearchOffset;
	/// <summary>
	/// Starts at the page size of 20 and is then overwritten by the "nof" value in search replies;
	/// AskForFactions sends only while 20 &lt;= this value.
	/// </summary>
	int SearchFactionLimit;
	private const int OFFSET_SIZE_SEARCH = 20;
	/// <summary>
	/// True from sending a search page until its reply is handled, so scroll events do not request
	/// the same page again meanwhile.
	/// </summary>
	bool isFetching;


	/// <summary>
	/// Sets sprites from asset bundles and localized texts, hooks the slider and scroll listeners
	/// and initializes paging. It then asks the server whether the player is in a faction; the
	/// getUserFaction reply decides between the own-faction screen and the create/join screen.
	/// </summary>
	void Start(){

		AddListeners();
		user = UserManager.Instance;

		// Mini y BigCanvas
		Image_Icono_triangulo.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","Indicator");
		Icono_trian.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","Indicator");

		Image_Pestana.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerFieldD");
		Image_Back_ListFaction.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel3");
		Image_Back_Menu.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel3");
		Back_Team.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel9");
		Icon_Title.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","Indicator");

		//PopUp Varios
		Back_PopUp.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel3");

		//MisMask
		mask_lideropt.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","avPhotoMask");
		mask_hackerbann.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","avPhotoMask");
		mask_photofaction.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","avPhotoMask");

		//PopUp Aprovals-Reject
		Back_AprovalsReject.sprite = Utils.AssetBundles.Panel01;
		Back_AprovalsReject.type = Image.Type.Sliced;
		Btn_PestanaAprovals.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftInactive");
		Btn_PestanaInvite.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftInactive");
		Image_BarSearch.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerFieldD");
		Search_Btn.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","IconSearch");

		Aprovals_Text.text = MLManager.GetString ("aprovals");
		Invite_text.text = MLManager.GetString ("Invites");

		textHolder.text = MLManager.GetString ("search");

		//PopUp Donate
		CuadroGral.sprite = Utils.AssetBundles.Panel01;
		CuadroGral.type = Image.Type.Sliced;
		VC_Logo.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconVirtcoinB");
		ContenedorBarra.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerFieldE");
		Donacion_Btn.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		mount_donate.text = MLManager.GetString ("donate");


		TitleDonate.text = MLManager.GetString ("donatefaction");

		//PopUp Lider Options
		Back_LiderOption.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel3");
		NameHolder.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerFieldB");
		LiderPhoto.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","GeneralContainer");
		Btn_SendMess.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongInactive");
		Btn_Tranfer.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongInactive");
		Btn_Ban.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongInactive");
		state4.pressedSprite = (AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongActive"));
		Btn_SendMess.GetComponent<Button>().spriteState = state4;
		Btn_Tranfer.GetComponent<Button>().spriteState = state4;
		Btn_Ban.GetComponent<Button>().spriteState = state4;
		Txt_btnSendMess.text = MLManager.GetString ("SendMessage");
		Txt_btnTranfer.text = MLManager.GetString ("Transfer");
		Txt_btnBan.text = MLManager.GetString ("BanMember");

		//PopUp Bannear Transferir
		Btn_Cancel_BanTrans.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBSmallDisabled");
		Btn_Acep_BanTrans.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBSmallDisabled");
		Back_Transf_Ban.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites","Panel3");
		HolderName.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerFieldB");
		HackerFoto.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ContainerImageA");

		acep.text = MLManager.GetString ("accept");
		cancel.text = MLManager.GetString ("cancel");
		text_sure.text = MLManager.GetString ("sure");

		//Botones
		Button_Button_Back.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBack");
		Btn_BackMain.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBack");
		Btn_CrearFaccion.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongInactive");
		Btn_UnirseFaccion.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongInactive");
		Btn_Join.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonInactive");
		state.pressedSprite = (AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBLongActive"));
		Btn_CrearFaccion.GetComponent<Button> ().spriteState = state;
		Btn_UnirseFaccion.GetComponent<Button> ().spriteState = state;
		state2.pressedSprite = (AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonActive"));
		Btn_Join.GetComponent<Button> ().spriteState = state2;
		ok_btn.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		cancel_btn.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		btninvites.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		btnservers.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		btnleave.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonASmallInactive");
		btndonate.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonBSmallDisabled");
		btnerase.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","ButtonDelete");

		state3.pressedSprite = (AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Botón A Pequeño Activo"));
		btninvites.GetComponent<Button>().spriteState = state3;
		btnservers.GetComponent<Button>().spriteState = state3;
		btnleave.GetComponent<Button>().spriteState = state3;
		Donacion_Btn.GetComponent<Button>().spriteState = state3;

		btnSearch.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","IconSearch");


		//Textos
		title_faction.text = MLManager.GetString ("Title_Faction");

		Txt_TitlePestana.text = MLManager.GetString ("join");
		btn_createfaction.text = MLManager.GetString ("button_CrearFaccion");
		btn_joinfaction.text = MLManager.GetString ("button_UnirseFaccion");

		Txt_BtnJoin.text = MLManager.GetString ("join");
		titleSearchfaction.text = MLManager.GetString ("button_UnirseFaccion");
		title_myfaction.text = MLManager.GetString ("MyFaction");

		text_btninvites.text = MLManager.GetString ("Invites");
		text_btnservers.text = MLManager.GetString ("servers");
		text_btnleave.text = MLManager.GetString ("Leave");
		text_btndonate.text = MLManager.GetString ("donate");
		text_btnerase.text = MLManager.GetString ("erase");
		btn_ok.text = MLManager.GetString ("accept");
		btn_cancel.text = MLManager.GetString ("cancel");
		members_title.text = MLManager.GetString ("members");


	   	// Shows the initial slider value in the input; from here on the slider listener keeps the
	   	// text in step.
	   	Cant_VC.text = slider.value.ToString();
         slider.onValueChanged.AddListener(delegate{actualizarMonedas(); });
		 isFetching = false;

		 // Touch keyboards show numbers and punctuation, but actualizarslider and SendDonation
		 // still parse the text with Convert.ToInt32.
		 Cant_VC.keyboardType =  TouchScreenKeyboardType.NumbersAndPunctuation;

		 // Every scroll change checks whether the next page of factions should be requested.
		 ScrollFactionList.onValueChanged.AddListener(ItemScrolled);
		 factionSearchOffset = 0;

		 SearchFactionLimit = OFFSET_SIZE_SEARCH;

		 // Sent last, after the listeners and paging fields are ready.
		 AskIfMemberFaction();
	}

	/// <summary>
	/// Passes wheel events received by this object on to the faction list ScrollRect.
	/// </summary>
	public void OnScroll(PointerEventData eventData) {
        ScrollFactionList.OnScroll(eventData);
    }

    /// <summary>
    /// value.y is the ScrollRect's normalized vertical position, 1 at the top and 0 at the bottom.
    /// At 0.4 or less the view is in the lower 40% of the content, and the next page is requested
    /// unless one is already in flight.
    /// </summary>
    private void ItemScrolled(Vector2 value)
    {
		var percentage = Math.Round((1f - value.y) * 10f);
		if (value.y <= 0.4 && !isFetching) {
			AskForFactions();
		}
    }
	 	public void serversBtn(){
			SceneManager.LoadScene(2);
		}
     /// <summary>
     /// Slider listener: copies the slider value into the input field.
     /// </summary>
     public void actualizarMonedas(){
         Cant_VC.text = slider.value.ToString();
     }

     /// <summary>
     /// Reverse sync from the input. Setting slider.value clamps it to the slider's range and fires
     /// onValueChanged, which rewrites the text. With maxValue 500, typing 800 leaves 500 in both.
     /// Convert.ToInt32 throws FormatException for text that is not an integer.
     /// </summary>
     public void actualizarslider(){
         slider.value = Convert.ToInt32(Cant_VC.text);
           UnityEngine.Debug.Log(slider.value + "ESTO ES LO QUE CONVIERTE A INT");
     }

	public void Button_Back(){
		SceneManager.LoadScene("Menu");
	}

	public void closeAprovalsPopUp(){
		PopUp_Invites.SetActive (false);
	}

    /// <summary>
    /// Clears old invite rows and the no-user message before a new user_search;
    /// RefreshMiniCanvas_UserInvite rebuilds the list from the reply.
    /// </summary>
    public void SerchToInviteClick(){

		DestroyInviteUser ();
		Message_txt.gameObject.SetActive (false);
		string userSearch = UserNameInvite.text;
		UserSearchReq(userSearch);
    }

	/// <summary>
	/// Opens the invitations popup when no other popup is open. It first destroys leftover invite
	/// rows of both kinds. The leader view then shows the approvals tab, hides the search bar and
	/// fetches join requests. The member view hides both tabs, shows the search bar and sends
	/// nothing until the user searches.
	/// </summary>
	public void click_btnInvites(){
		if(!PopUp_Invites.activeSelf && !PopUp_Donate.activeSelf && !PopUp_SureDeletePrefab.activeSelf && !PopUpFactions.activeSelf && !PopUp_BanningTransfer.activeSelf && !PopUp_LiderOptions.activeSelf){
			string UserName = user.Nickname;

			InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
			LiderInvites[] instance = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
			for (int i = 0; i < instances.Length; i++){
				UnityEngine.Debug.Log("DESTRUYO TODO");
				Destroy(instances[i].gameObject);
			}
			for (int i = 0; i < instance.Length; i++){
				Destroy(instance[i].gameObject);
			}

			// Leader check by nickname; liderNF comes from the getUserFaction or createFaction
			// reply.
			if(UserName.Equals(liderNF)){
				Btn_PestanaAprovals.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftActive");
				Image_BarSearch.GetComponent<Image>().gameObject.SetActive(false);
				Search_Btn.GetComponent<Image>().gameObject.SetActive(false);
				textHolder.GetComponent<Text>().gameObject.SetActive(false);
				AprovalsReject.GetComponent<InputField>().gameObject.SetActive(false);
				PopUp_Invites.SetActive(true);
				Mask_Aprovals.gameObject.SetActive(true);
				AskForFactionsRequest();
			}else{
				Btn_PestanaAprovals.GetComponent<Image>().gameObject.SetActive(false);
				Btn_PestanaInvite.GetComponent<Image>().gameObject.SetActive(false);
				Image_BarSearch.GetComponent<Image>().gameObject.SetActive(true);
				Search_Btn.GetComponent<Image>().gameObject.SetActive(true);
				textHolder.GetComponent<Text>().gameObject.SetActive(true);
				AprovalsReject.GetComponent<InputField>().gameObject.SetActive(true);
				Mask_Aprovals.gameObject.SetActive(true);
				PopUp_Invites.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Switches the invites popup to the join-requests tab. It clears the invite rows, hides the
	/// search controls, empties both text fields and reloads the requests with getJoinRequests.
	/// </summary>
	public void Btn_PestanaAprovals_click(){

		InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
		LiderInvites[] instance = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
		for (int i = 0; i < instances.Length; i++){
			UnityEngine.Debug.Log(instances[i]);
			Destroy(instances[i].gameObject);
		}
		for (int i = 0; i < instance.Length; i++){
			Destroy(instance[i].gameObject);
		}

		Btn_PestanaAprovals.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftActive");
		Btn_PestanaInvite.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftInactive");
		Image_BarSearch.GetComponent<Image>().gameObject.SetActive(false);
		Search_Btn.GetComponent<Image>().gameObject.SetActive(false);
		textHolder.GetComponent<Text>().gameObject.SetActive(false);
		AprovalsReject.GetComponent<InputField>().gameObject.SetActive(false);

		Mask_Invitations.gameObject.SetActive(false);
		Mask_Aprovals.gameObject.SetActive(true);

		UserNameInvite.text = string.Empty;
		AprovalsReject.text = string.Empty;

		AskForFactionsRequest();
	}

	/// <summary>
	/// Switches to the invitations tab. It clears the join-request rows and shows the search bar.
	/// Only the leader has the existing invitations fetched; other players fill the list by
	/// searching.
	/// </summary>
	public void Btn_PestanaInvite_click(){

		MembersAprovalsReject[] instances = MiniCanvas_MembersAprovals.GetComponentsInChildren<MembersAprovalsReject>();
		for (int i = 0; i < instances.Length; i++){
			Destroy(instances[i].gameObject);
		}

		Mask_Aprovals.gameObject.SetActive(false);
		Btn_PestanaAprovals.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftInactive");
		Btn_PestanaInvite.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftActive");

		Image_BarSearch.GetComponent<Image>().gameObject.SetActive(true);
		Search_Btn.GetComponent<Image>().gameObject.SetActive(true);
		textHolder.GetComponent<Text>().gameObject.SetActive(true);
		AprovalsReject.GetComponent<InputField>().gameObject.SetActive(true);

		Mask_Invitations.gameObject.SetActive(true);

		if(user.Nickname.Equals(liderNF)){
			UserSearchLiderReq();
		}

	}
	public void Btn_Back(){
		SceneManager.LoadScene("Menu");
	}

	public void Btn_JoinFaction(){
		Screen_Create_Join_Faction.SetActive(false);
		Screen_SearchFaction.SetActive(true);
	}

	/// <summary>
	/// Opens the delete confirmation when no other popup is open. Accepting sends removeFaction,
	/// and the Req_Join removeFaction case closes the popup and returns to the create/join screen.
	/// </summary>
	public void deleteFaction(){
		if(!PopUp_BanningTransfer.activeSelf && !PopUp_LiderOptions.activeSelf && !PopUp_Invites.activeSelf && !PopUpFactions.activeSelf && !PopUp_Donate.activeSelf){
			PopUp_SureDeletePrefab.SetActive(true);	
		}
	}

	public void btn_acept_deleteFaction(){
		SendDeleteFaction();
	}

	public void btn_cancel_deleteFaction(){
		PopUp_SureDeletePrefab.SetActive(false);
	}

	/// <summary>
	/// Prepares the shared ban/transfer popup for a transfer. kickTrans becomes false, so accepting
	/// sends faction_transfer. The title and faction name are set, and the level, name and photo
	/// are copied from the roster row whose child index equals posicionactual.
	/// </summary>
	public void btn_TransferFactionClick(){

		kickTrans = false;
		PopUp_LiderOptions.SetActive(false);
		text_title.text = MLManager.GetString ("Transfer");

		name_faction.text = FactionNF;

		Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
		for (int i = 0; i < instances.Length; i++){
			if(i == posicionactual){

				text_lvl.text = "Lv. " + instances[i].LevelMember.text;
				text_hacker_name.text = instances[i].NameMember.text;
				string foto = instances[i].PhotoName;
				int band = 1;
				GetComponent<CargarImagen>().BajarImagenHacker(foto,band);
				UnityEngine.Debug.Log(instances[i].NameMember.text);
			}
		}
		PopUp_BanningTransfer.SetActive(true);
	}
	/// <summary>
	/// Same popup as for a transfer, but kickTrans becomes true, so accepting sends faction_kick.
	/// </summary>
	public void btn_bannMemberClick(){

		kickTrans = true;
		PopUp_LiderOptions.SetActive(false);

		text_title.text = MLManager.GetString ("BanMember");

		name_faction.text = FactionNF;

		Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
		for (int i = 0; i < instances.Length; i++){
			if(i == posicionactual){

				text_lvl.text = "Lv. " + instances[i].LevelMember.text;
				text_hacker_name.text = instances[i].NameMember.text;
				string foto = instances[i].PhotoName;
				int band = 1;
				GetComponent<CargarImagen>().BajarImagenHacker(foto,band);
				UnityEngine.Debug.Log(instances[i].NameMember.text);
			}
		}
		PopUp_BanningTransfer.SetActive(true);
	}

	public void CancelBannMemberClick(){
		PopUp_BanningTransfer.SetActive(false);
	}

	/// <summary>
	/// Confirms the ban/transfer popup. It takes the nickname of the roster row at posicionactual
	/// and sends it as a kick or a transfer, depending on kickTrans. On a successful reply, the
	/// kickUser/TransferUser case of Req_Join closes both popups and rebuilds the roster.
	/// </summary>
	public void AceptBannMemberClick(){
		Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
		for (int i = 0; i < instances.Length; i++){
			if(i == posicionactual){
				utk = instances[i].NameMember.text;
				UnityEngine.Debug.Log(utk);
			}
		}
		KickTransferUserRequest(utk);
	}

	/// <summary>
	/// Fills the member options popup from the selected roster row and opens it. For a player who
	/// is not the leader, the ban and transfer buttons are hidden first.
	/// </summary>
	public void PopUpLiderOptionsClick(){
		if(!PopUp_Invites.activeSelf && !PopUp_Donate.activeSelf && !PopUp_SureDeletePrefab.activeSelf && !PopUpFactions.activeSelf && !PopUp_BanningTransfer.activeSelf){
			string UserName = user.Nickname;
			string foto = "";

			Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();

			NameFaction.text = FactionNF;

			for (int i = 0; i < instances.Length; i++){
				if(i == posicionactual){
					
					Lvl.text = "Lv. " + instances[i].LevelMember.text;
					LiderName.text = instances[i].NameMember.text;
					foto = instances[i].PhotoName;
					int band = 2;
					GetComponent<CargarImagen>().BajarImagenHacker(foto,band);
					// Setting i to the array length ends the loop after the match.
					i = instances.Length;
				}
			}

			if(UserName.Equals(liderNF)){
				PopUp_LiderOptions.SetActive(true);
			}else{
				Btn_Ban.GetComponent<Image>().gameObject.SetActive(false);
				Btn_Tranfer.GetComponent<Image>().gameObject.SetActive(false);
				PopUp_LiderOptions.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Closes only the donate popup, and only when it is open.
	/// </summary>
	public void BTN_CLOSEALL(){
		if(PopUp_Donate.activeSelf){
			PopUp_Donate.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the shared popup with both buttons and sends nothing yet. OK reaches Ok_Button_PopUp
	/// with leaveFaction, which sends the request even when join is false; cancel closes the popup.
	/// </summary>
	public void AbandonFactionClick(){
		if(!PopUp_Invites.activeSelf && !PopUp_Donate.activeSelf && !PopUp_SureDeletePrefab.activeSelf && !PopUpFactions.activeSelf && !PopUp_BanningTransfer.activeSelf && !PopUp_LiderOptions.activeSelf){
			PopUp_text.text = MLManager.GetString ("sureGo");
			cancel_btn.GetComponent<Image>().gameObject.SetActive(true);
			ok_btn.GetComponent<Image>().gameObject.SetActive(true);
			PopUpFactions.SetActive(true);
		}
	}

	/// <summary>
	/// Selection in the own roster: the row whose pos equals posi becomes posicionactual, and every
	/// other row is deselected. Ignored while any popup is open, so the selection cannot change
	/// under an open member popup.
	/// </summary>
	public void desactivarButtonNewFaction(int posi){
		if(!PopUp_LiderOptions.activeSelf && !PopUp_Invites.activeSelf && !PopUp_Donate.activeSelf && !PopUp_SureDeletePrefab.activeSelf && !PopUpFactions.activeSelf && !PopUp_BanningTransfer.activeSelf){
			Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
			foreach(Btn_Member_NewFaction instance in instances){
				if(instance.pos == posi){
					posicionactual = posi;
				}else{
					instance.desactivar_btn();
				}
			}
		}
	}

	/// <summary>
	/// Selection in the faction search list: pos is stored in posicionactual for indexing the
	/// parallel lists. Every other row is deselected, and each deselected row also triggers
	/// destroying the member rows of the faction shown before. With only the clicked row in the
	/// list, no member rows are destroyed.
	/// </summary>
	public void desactivarButtonsList(int pos){
		List_Factions[] listfa = MiniCanvas_ListFaction.GetComponentsInChildren<List_Factions>();
		foreach(List_Factions instance in listfa){
			if(instance.position == pos){
				posicionactual = pos;
			}else{
				instance.desactivar();
				ListMembers[] instan = MiniCanvas_FactionMembers.GetComponentsInChildren<ListMembers>();
				for (int i = 0; i < instan.Length; i++){
					Destroy(instan[i].gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Restarts the faction search. It destroys every list row, clears the three parallel lists,
	/// resets the offset and limit, and requests the first page with the current search text.
	/// Clearing the lists keeps new row positions equal to list indices from 0.
	/// </summary>
	public void destruir(){

		List_Factions[] listfa = MiniCanvas_ListFaction.GetComponentsInChildren<List_Factions>();
		for (int i = 0; i < listfa.Length; i++){
			Destroy(listfa[i].gameObject);
		}

		factionsnames.Clear();
		factionslider.Clear();
		factionslevel.Clear();
		factionSearchOffset = 0;
		SearchFactionLimit = OFFSET_SIZE_SEARCH;

		AskForFactions();
	}
	/// <summary>
	/// Rebuilds the roster: destroys its rows, resets child so Update and Cant_Members count from
	/// scratch, and asks for the members of FactionNF.
	/// </summary>
	public void DestroyMembers(){
		Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
		for (int i = 0; i < instances.Length; i++){
			Destroy(instances[i].gameObject);
		}

		child = 0;
		AskForUsersFaction(FactionNF);
	}

	/// <summary>
	/// Both kinds of row share MiniCanvas_UserInvite: InviteToFaction rows for members and
	/// LiderInvites rows for the leader.
	/// </summary>
	public void DestroyInviteUser(){
		InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
		LiderInvites[] instance = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
		for (int i = 0; i < instances.Length; i++){
			Destroy(instances[i].gameObject);
		}
		for (int i = 0; i < instance.Length; i++){
			 Destroy(instance[i].gameObject);
		}
	}

	/// <summary>
	/// The request names no faction; the reply is handled in the removeFaction case of Req_Join.
	/// </summary>
	public void SendDeleteFaction(){
		
		Room room = Connection.GetRoomByName("Menu");

		ISFSObject data = new SFSObject();
		data.PutUtfString("ac","removeFaction");
		ExtensionRequest request = new ExtensionRequest("faction", data, room);
		Connection.Send(request);

	}

	/// <summary>
	/// Asks to join the faction selected in the search list; factionsnames throws
	/// ArgumentOutOfRangeException when posicionactual is past its end. Req_Join also calls it
	/// after a cancelJoin result, which completes the retry started by OK on the Error209 popup.
	/// </summary>
	public void AskForFactionsJoin(){
		
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("fn", factionsnames[posicionactual].ToString());
		data.PutUtfString("ac","requestJoin");
		ExtensionRequest request = new ExtensionRequest("faction_join",data,room);
		Connection.Send(request);
	}
    /// <summary>
    /// Sends one page request: "ma" is the search text, "of" the offset and "li" the page size of
    /// 20. The guard compares the fixed page size with the last nof. With nof 35, 20 &lt;= 35 and
    /// the page is sent; with nof 12 nothing is sent, and isFetching stays false.
    /// </summary>
    public void AskForFactions(){

		SearchFaction = Entrada.text;
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ma", SearchFaction);
		data.PutInt("of", factionSearchOffset);
		data.PutInt("li", OFFSET_SIZE_SEARCH);

		if (OFFSET_SIZE_SEARCH <= SearchFactionLimit) {
			ExtensionRequest request = new ExtensionRequest("faction_search", data, room);
			isFetching = true;
			Connection.Send(request);
		}
    }

    /// <summary>
    /// Same request as AskForUsersFaction, but for factionsnames[posicionactual].
    /// OnExtensionResponse tells the two replies apart only by their ac, SearchFaction or GetUsers.
    /// </summary>
    public void AskForMembers(){
    	List_Factions[] listfac = MiniCanvas_ListFaction.GetComponentsInChildren<List_Factions>();
    	Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("fn", factionsnames[posicionactual].ToString());
		data.PutInt("of", 0);
		ExtensionRequest request = new ExtensionRequest("faction_members", data, room);
		Connection.Send(request);
    }

	/// <summary>
	/// Cancels the pending join request for the selected faction; Req_Join answers a successful
	/// cancelJoin by sending requestJoin again for the same index.
	/// </summary>
	public void CancelarSolicitudesPendientes(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("fn", factionsnames[posicionactual].ToString());
		data.PutUtfString("ac","cancelJoin");
		ExtensionRequest request = new ExtensionRequest("faction_join",data,room);
		Connection.Send(request);
	}

	/// <summary>
	/// Sends only the action; the reply's data object carries the new faction's name, level,
	/// Virtcoins, power and error code.
	/// </summary>
	public void CreateFaction(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ac", "createFaction");
		ExtensionRequest request = new ExtensionRequest("faction",data,room);
		Connection.Send(request);
	}

	/// <summary>
	/// Sent from Start and after a join request is accepted or rejected. A successful reply leads
	/// to Req_MyFactions; a failed reply with error 212 shows the create/join screen.
	/// </summary>
	public void AskIfMemberFaction(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ac", "getUserFaction");
		ExtensionRequest request = new ExtensionRequest("faction",data,room);
		Connection.Send(request);
	}

	public void AskForUsersFaction(string faccion){
    	Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("fn", faccion);
		data.PutInt("of", 0);
		ExtensionRequest request = new ExtensionRequest("faction_members", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// A kick sends the nickname under key utk to faction_kick; a transfer sends it under key utt
	/// to faction_transfer.
	/// </summary>
	public void KickTransferUserRequest(string utk){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		ExtensionRequest request;

		if(kickTrans == true){
			data.PutUtfString("utk", utk);
			request = new ExtensionRequest("faction_kick", data, room);
		}else{
			data.PutUtfString("utt", utk);
			request = new ExtensionRequest("faction_transfer", data, room);
		}
		Connection.Send(request);
	}

	public void AbandonarFactionRequest(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ac", "leaveFaction");
		ExtensionRequest request = new ExtensionRequest("faction", data, room);
		Connection.Send(request);
	}

	public void UserSearchLiderReq(){
		//Si Lider lista solo nombres de hackers con estado solicitado
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		// Only offset 0 is requested. The reply is turned into rows by
		// RefreshMiniCanvas_UserInvite with isr fixed to true.
		data.PutInt("of", 0);
		ExtensionRequest request = new ExtensionRequest("faction_get_invitations", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// An empty search text leaves out "ma", so only the offset is sent.
	/// </summary>
	public void UserSearchReq(string userSearch){
		string UserName = user.Nickname;

		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
			if (!string.IsNullOrEmpty(userSearch)) {
                    data.PutUtfString("ma", userSearch);
            }
		data.PutInt("of", 0);
		ExtensionRequest request = new ExtensionRequest("user_search", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// pos indexes the InviteToFaction rows in child order, and IndexOutOfRangeException is thrown
	/// past the end. It is kept in posicionclick so the sendInvitation reply can switch that row's
	/// button.
	/// </summary>
	public void SendInvitationReq(int pos = 0){
		InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
		posicionclick = pos;

		string nameresp = instances[pos].Nome.text;

		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("rn", nameresp);
		data.PutUtfString("ac", "sendInvitation");
		ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// Cancels by invitation id rather than by nickname, with the same posicionclick bookkeeping.
	/// </summary>
	public void CancelInvitationReq(int pos = 0){
		InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
		posicionclick = pos;

		int idinvit = instances[pos].id;
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutInt("iid", idinvit);
		data.PutUtfString("ac", "cancelInvitation");
		ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
		Connection.Send(request);
	}


	//Lider
	public void LiderInvitationReq(int pos, int band){

		// Leader-side actions on a LiderInvites row: band 1 sends an invitation by nickname, band
		// 2 cancels one by id; any other band sends nothing.
		if(band == 1){

			bandLider = 1;
			LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
			posicionclick = pos;

			string nameresp = instances[pos].Nome2.text;

			Room room = Connection.GetRoomByName("Menu");
			ISFSObject data = new SFSObject();
			data.PutUtfString("rn", nameresp);
			data.PutUtfString("ac", "sendInvitation");
			ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
			Connection.Send(request);

		}
		if(band == 2){
			bandLider = 2;
			LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
			posicionclick = pos;
			int idinvit = instances[pos].id;
			Room room = Connection.GetRoomByName("Menu");
			ISFSObject data = new SFSObject();
			data.PutInt("iid", idinvit);
			data.PutUtfString("ac", "cancelInvitation");
			ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
			Connection.Send(request);
		}
		
	}
	/// <summary>
	/// Moves an invitation to pending by id; the toPendingInvitation case of Req_Join then rebuilds
	/// the leader's invite list from the server.
	/// </summary>
	public void AcceptInvitationLiderReq(int pos = 0){
		LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
		posicionclick = pos;
		int idinvit = instances[pos].id;
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutInt("iid", idinvit);
		data.PutUtfString("ac", "toPendingInvitation");
		ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
		Connection.Send(request);
	}
	/// <summary>
	/// Same request as band 2 of LiderInvitationReq.
	/// </summary>
	public void CancelInvitationLiderReq(int pos = 0){
		LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
		posicionclick = pos;
		int idinvit = instances[pos].id;
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutInt("iid", idinvit);
		data.PutUtfString("ac", "cancelInvitation");
		ExtensionRequest request = new ExtensionRequest("faction_invitation", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// Balance query on the user extension. The reply's long "data" goes to Req_VirtCoins, which
	/// sets the slider maximum and opens the donate popup.
	/// </summary>
	public void AskForVirtcoins(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ac", "getVirtcoins");

		ExtensionRequest request = new ExtensionRequest("user", data, room);
		Connection.Send(request);
	}
	/// <summary>
	/// Checks both the slider and the input against the balance in MaxMonto, then sends the slider
	/// value only. Example: balance 500, slider 300, input 600 shows MontoMayor and empties the
	/// input; slider 300, input 300 sends vc 300. Convert.ToInt32 throws FormatException when
	/// either text is not an integer.
	/// </summary>
	public void SendDonation(){
		long monedas = Convert.ToInt32(MaxMonto.text);
		long valToLong = (long)slider.value;
		long inputValue = Convert.ToInt32(Cant_VC.text);

		if(valToLong > monedas || inputValue > monedas){
			PopUp_text.text = MLManager.GetString ("MontoMayor");
			Cant_VC.text = string.Empty;
			btn_cancel.gameObject.SetActive(false);
			PopUpFactions.SetActive(true);
		}else{
			Room room = Connection.GetRoomByName("Menu");
			ISFSObject data = new SFSObject();
			data.PutUtfString("ac", "donateVirtcoins");
			data.PutLong("vc", valToLong);

			ExtensionRequest request = new ExtensionRequest("faction", data, room);
			Connection.Send(request);
		}
	}
	/// <summary>
	/// Leader's list of join requests; rows are created in the getJoinRequests branch of
	/// OnExtensionResponse.
	/// </summary>
	public void AskForFactionsRequest(){
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutUtfString("ac", "getJoinRequests");

		ExtensionRequest request = new ExtensionRequest("faction",data,room);
		Connection.Send(request);
	}

	/// <summary>
	/// jid is the request id stored in the approval row at index pos. A successful reply makes
	/// Req_Join reload both the requests and the roster.
	/// </summary>
	public void Accept_Join_MyFaction(int pos = 0){
		MembersAprovalsReject[] instances = MiniCanvas_MembersAprovals.GetComponentsInChildren<MembersAprovalsReject>();
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutInt("jid", instances[pos].idUs);
		data.PutUtfString("ac", "acceptJoin");

		ExtensionRequest request = new ExtensionRequest("faction_join", data, room);
		Connection.Send(request);

	}
	/// <summary>
	/// Same as acceptance but with rejectJoin; the reply takes the same reload path in Req_Join.
	/// </summary>
	public void Reject_Join_MyFaction(int pos = 0){
		MembersAprovalsReject[] instances = MiniCanvas_MembersAprovals.GetComponentsInChildren<MembersAprovalsReject>();
		Room room = Connection.GetRoomByName("Menu");
		ISFSObject data = new SFSObject();
		data.PutInt("jid", instances[pos].idUs);
		data.PutUtfString("ac", "rejectJoin");

		ExtensionRequest request = new ExtensionRequest("faction_join", data, room);
		Connection.Send(request);
	}

	/// <summary>
	/// Rename for the leader only. It sends the current name from PlaceholderFactionName as cfn and
	/// the typed name as nfn, keeping the new name in NewNameFac for the updateFaction reply. Other
	/// players get an explanatory popup and the input is cleared.
	/// </summary>
	public void ChangeFactionNameReq(){

			string UserName = user.Nickname;

			if(UserName.Equals(liderNF)){
				Room room = Connection.GetRoomByName("Menu");
				ISFSObject data = new SFSObject();
				NewNameFac = NameNewFaction.text;
				NameNewFaction.text = "";

				data.PutUtfString("ac", "updateFaction");
				data.PutUtfString("cfn", PlaceholderFactionName.text);
				data.PutUtfString("nfn", NewNameFac);

				ExtensionRequest request = new ExtensionRequest("faction", data, room);
				Connection.Send(request);
			}else{
				PopUp_text.text = MLManager.GetString ("CambiarNombreFaccion");
				InputFieldNombreFaction.text = "";
				cancel_btn.SetActive(false);
				PopUpFactions.SetActive(true);
			}
	}

	/// <summary>
	/// Central reply dispatcher: the base handler runs first, then "cmd" picks the feature and "ac"
	/// the sub-action. Any exception while handling a reply is logged and stops that reply; rows
	/// created before it stay in place.
	/// </summary>
	public override void OnExtensionResponse(BaseEvent evt)
	{
		try{
			base.OnExtensionResponse(evt);
			string cmd = (string)evt.Params["cmd"];
			ISFSObject dataObj = (SFSObject)evt.Params["params"];
			string ac = dataObj.GetUtfString("ac");

			switch(cmd){
				case "faction_search":
				// Cleared before parsing, so later scrolling can request another page even if this
				// reply throws.
				isFetching = false;
				SFSArray dataArray = (SFSArray)dataObj.GetSFSArray("data");
				for(int i = 0; i < dataArray.Size(); i++){

					SFSObject objData = (SFSObject)dataArray.GetSFSObject(i);
					string fn = objData.GetUtfString("fn");
					string un = objData.GetUtfString("un");
					// Every row carries nof; the last row's value becomes the limit that
					// AskForFactions checks.
					SearchFactionLimit = objData.GetInt("nof");
					int fl = objData.GetInt("fl");

					
					factionsnames.Add(fn);
					factionslider.Add(un);
					factionslevel.Add(fl);

					// The row position is the index into factionsnames, so rows from every
					// response line up with the lists.
					CreateBtnListFaction(factionsnames.Count - 1,fn);
				}
				// The offset advances by a full page even when fewer rows came back.
				factionSearchOffset += OFFSET_SIZE_SEARCH;
				break;
				case "faction_members":
					SFSArray dataArray2 = (SFSArray)dataObj.GetSFSArray("data");
					// Both member requests share cmd faction_members: SearchFaction rows fill the
					// browsed-faction panel, GetUsers rows fill the own roster.
					switch(ac){
						case "SearchFaction":
							for(int i = 0; i < dataArray2.Size(); i++){

							SFSObject objData = (SFSObject)dataArray2.GetSFSObject(i);
							string un = dataArray2.GetSFSObject(i).GetUtfString("un");
							int ul = dataArray2.GetSFSObject(i).GetInt("ul");

							RefreshMiniCanvas_FactionMembers(un,ul,i);
							}
						break;
						case "GetUsers":
						for(int i = 0; i < dataArray2.Size(); i++){

							SFSObject objData = (SFSObject)dataArray2.GetSFSObject(i);
							string unNF = dataArray2.GetSFSObject(i).GetUtfString("un");
							int ulNF = dataArray2.GetSFSObject(i).GetInt("ul");
							string nf = dataArray2.GetSFSObject(i).GetUtfString("ui");

							RefreshMiniCanvas_NewFaction(unNF,ulNF,nf,i);
							}
						break;
					}
				break;
				case "faction_join":
					// Stores the result; Req_Join then acts on ac, such as rJ, acceptJoin,
					// rejectJoin or cancelJoin.
					error = dataObj.GetInt("er");
					join = dataObj.GetBool("resp");

					Req_Join(ac);
				break;

				case "user_search":
					
					SFSArray data_UserSearch = (SFSArray)dataObj.GetSFSArray("data");

					// No matching user: show the NoUser message instead of rows.
					if(data_UserSearch.Size() == 0){
						Message_txt.text = MLManager.GetString ("NoUser");
						Message_txt.GetComponent<Text>().gameObject.SetActive(true);
					}

					for(int i = 0; i < data_UserSearch.Size(); i++){

						SFSObject objData = (SFSObject)data_UserSearch.GetSFSObject(i);
						int ul = objData.GetInt("ul");
						string un = objData.GetUtfString("un");
						bool isr = objData.GetBool("is");

						int iid = objData.GetInt("iid");
						string ist = objData.GetUtfString("ist");
						string ui = objData.GetUtfString("ui");

						
						RefreshMiniCanvas_UserInvite(ul,un,isr,i,iid,ist,ui);
					}
				break;


				case "faction_get_invitations":
					SFSArray data_Inv = (SFSArray)dataObj.GetSFSArray("data");

					for(int i = 0; i < data_Inv.Size(); i++){

						SFSObject objData = (SFSObject)data_Inv.GetSFSObject(i);
						int ul = objData.GetInt("ul");
						string un = objData.GetUtfString("un");
						// isr is fixed to true; for the leader this means only entries with status
						// revision or pendiente get rows in RefreshMiniCanvas_UserInvite.
						bool isr = true;
						int iid = objData.GetInt("iid");
						string ist = objData.GetUtfString("ist");
						string ui = objData.GetUtfString("ui");

						RefreshMiniCanvas_UserInvite(ul,un,isr,i,iid,ist,ui);
					}
				break;

				case "faction_kick":
					error = dataObj.GetInt("er");
					join = dataObj.GetBool("resp");

					Req_Join(ac);
				break;

				case "faction_transfer":
					error = dataObj.GetInt("er");
					join = dataObj.GetBool("resp");

					Req_Join(ac);
				break;


				// Reply to AskForVirtcoins.
				case "user":
					long virtcoins = dataObj.GetLong("data");
					error = dataObj.GetInt("er");
					join = dataObj.GetBool("resp");
					Req_VirtCoins(virtcoins);
				break;


				case "faction_invitation":
					error = dataObj.GetInt("er");
					join = dataObj.GetBool("resp");
					Req_Join(ac);
				break;


				case "faction":

					switch(ac){
						

						// Here error comes from the data object while join comes from the top
						// level. The creator becomes liderNF, and moneda starts at the new
						// faction's Virtcoins.
						case "createFaction":
							SFSObject Faction_Create = (SFSObject)dataObj.GetSFSObject("data");

							string nombreF = Faction_Create.GetUtfString("fn");
							int nivel = Faction_Create.GetInt("fl");
							long virtcoins_create = Faction_Create.GetLong("fv");
							moneda = virtcoins_create;
							int poder = Faction_Create.GetInt("fc");
							error = Faction_Create.GetInt("er");
							join = dataObj.GetBool("resp");
							liderNF = user.Nickname;
							string foto = "";
							GetComponent<CargarImagen>().BajarImagen(foto);

							Req_CreateFaction(nombreF, nivel, virtcoins_create, poder);
						break;
						case "removeFaction":
							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");
							Req_Join(ac);
						break;
						case "getUserFaction":


							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");

							// On success the faction's name, leader, level, Virtcoins and power
							// are stored and shown. On failure only error 212 changes the screen;
							// any other code leaves it as it is.
							if(join == true){
								SFSObject user_Faction = (SFSObject)dataObj.GetSFSObject("data");

								string Faction = user_Faction.GetUtfString("fn");
								string Lider = user_Faction.GetUtfString("un");
								int nivel_user_fac = user_Faction.GetInt("fl");
								long virtcoins_user_fac = user_Faction.GetLong("fv");
								int Poder_user_fac = user_Faction.GetInt("fc");
								
								string fotoo = user_Faction.GetUtfString("fi");
								GetComponent<CargarImagen>().BajarImagen(fotoo);
								moneda = virtcoins_user_fac;
								liderNF = Lider;
								FactionNF = Faction;
								Req_MyFactions(Faction, Lider, nivel_user_fac, virtcoins_user_fac, Poder_user_fac);
							}else if(error == 212){
								Screen_Create_Join_Faction.SetActive(true);
							}
						break;
						case "leaveFaction":
							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");
							Req_Join(ac);
						break;
						case "donateVirtcoins":
							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");
							Req_Join(ac);
						break;
						case "getJoinRequests":
							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");
							SFSArray data_Aprovals = (SFSArray)dataObj.GetSFSArray("data");

							for(int i = 0; i < data_Aprovals.Size(); i++){

								SFSObject objData = (SFSObject)data_Aprovals.GetSFSObject(i);
								int jid = objData.GetInt("jid");
								int ul = objData.GetInt("ul");
								string un = objData.GetUtfString("un");

								RefreshMiniCanvas_MembersAprovals(jid,ul,un,i);
							}
						break;
						case "updateFaction":
							error = dataObj.GetInt("er");
							join = dataObj.GetBool("resp");
							Req_Join(ac);
						break;
					}
				break;
			}

		}
		catch(Exception e){
			UnityEngine.Debug.Log("Exception handling response: "+ e.Message + " >>> " + e.StackTrace);
		}
	}

    /// <summary>
    /// OK handler of the shared popup; ac names the action the popup belongs to. The switch runs
    /// after a successful reply, or for leaveFaction, where the popup is the confirmation shown
    /// before any request. The error checks run afterwards and read the error of the last reply.
    /// </summary>
    public void Ok_Button_PopUp(string ac){
		if(join == true || ac == "leaveFaction"){
			switch(ac){

				// A successful join request is acknowledged by loading the scene at build index 3.
				case "rJ":
					PopUpFactions.SetActive(false);
					SceneManager.LoadScene(3);
				break;

				// Req_Join has already subtracted the slider value from the player's Virtcoins, so
				// the slider must not move before this OK. Example: moneda 5000 and slider 250
				// give 5250.
				case "donateVirtcoins":
					// The donated slider amount is added to moneda, which holds the shown faction
					// total.
					moneda += (long)slider.value;
					VirtCNewFaction.text = moneda.ToString();
					PopUpFactions.SetActive(false);
				break;

				case "leaveFaction":
					AbandonarFactionRequest();
				break;

				case "cambiarFotoFaccion":
				case "updateFaction":
				case "donacion":
					PopUpFactions.SetActive(false);
				break;
			}
		}

		// OK on the Error209 popup cancels the pending join request; a successful cancelJoin
		// result then makes Req_Join request the join again.
		if(error == 209){
			CancelarSolicitudesPendientes();
		}
		// Req_Join and Req_CreateFaction show these codes in OK-only popups, so OK just closes
		// them.
		if(error == 210 || error == 206 || error == 213){
			PopUpFactions.SetActive(false);
		}
	}

	/// <summary>
	/// Cancel closes the leave confirmation, and it closes the Error209 popup without cancelling
	/// the pending request.
	/// </summary>
	public void Cancel_Button_PopUp(string ac){
		if(ac.Equals("leaveFaction")){
			PopUpFactions.SetActive(false);
		}
		
		if(error == 209){
			PopUpFactions.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the balance as the donation maximum in both labels and on the slider; the Slider clamps
	/// its current value to the new maximum. The donate popup opens only when no other popup is
	/// open, but the maximum is set either way.
	/// </summary>
	public void Req_VirtCoins(long monedas){
		Cant_Max.text = monedas.ToString();
		MaxMonto.text = monedas.ToString();
		slider.maxValue = monedas;
		
		if(!PopUp_BanningTransfer.activeSelf && !PopUp_LiderOptions.activeSelf && !PopUp_Invites.activeSelf && !PopUp_SureDeletePrefab.activeSelf && !PopUpFactions.activeSelf){
			PopUp_Donate.SetActive(true);
		}
	}

	/// <summary>
	/// On success it shows the new faction's stats, stores the name in UserManager and the status
	/// bar, and switches to the own-faction screen. Error 206 shows an OK-only popup.
	/// </summary>
	public void Req_CreateFaction(string nombreF, int nivel, long virtcoins, int poder){
		if(join == true){
				
				LevelNewFaction.text = "Lv. " + nivel.ToString();
				VirtCNewFaction.text = virtcoins.ToString();
				PC_NewFaction.text = poder.ToString();

				PlaceholderFactionName.text = nombreF;
				UserManager.Instance.FactionName = nombreF;
				StaticBar.Instance.hackerFaction.text = nombreF;
				Screen_Create_Join_Faction.SetActive(false);

				MyFaction_Screen.SetActive(true);
			}
			
			
			if(error == 206){
				PopUp_text.text = MLManager.GetString ("Error206");
				cancel_btn.SetActive(false);
				PopUpFactions.SetActive(true);
			}
	}

	/// <summary>
	/// Both branches fill the same stats and fetch the roster; for a member the erase button is
	/// also hidden.
	/// </summary>
	public void Req_MyFactions(string faction, string lider, int nivel, long virtcoins, int poder){
		if(join == true){
			string Names = user.Nickname;
			if(lider.Equals(Names)){
				
				UnityEngine.Debug.Log(faction);
				PlaceholderFactionName.text = faction;
				LevelNewFaction.text = "Lv. " + nivel.ToString();
				VirtCNewFaction.text = virtcoins.ToString();
				PC_NewFaction.text = poder.ToString();

				MyFaction_Screen.SetActive(true);
				AskForUsersFaction(faction);
			}else{

				PlaceholderFactionName.text = faction;
				LevelNewFaction.text = "Lv. " + nivel.ToString();
				VirtCNewFaction.text = virtcoins.ToString();
				PC_NewFaction.text = poder.ToString();

				btnerase.GetComponent<Image>().gameObject.SetActive(false);

				MyFaction_Screen.SetActive(true);
				AskForUsersFaction(faction);
			}
		}
	}


	/// <summary>
	/// Shared result handler for most replies. On success it updates the UI for the given ac. Then,
	/// whatever the success flag, it shows the popup for error 209 (with the cancel button left as
	/// it is), or 210 or 213 (OK only).
	/// </summary>
	public void Req_Join(string ac){

		string Names = user.Nickname;

		if(join == true){
			switch(ac){
				// A kick or transfer changed the roster, so both popups close and the roster is
				// rebuilt.
				case "kickUser":
				case "TransferUser":
					PopUp_BanningTransfer.SetActive(false);
					PopUp_LiderOptions.SetActive(false);
					DestroyMembers();
				break;


				// Local balance update: Virtcoins minus the slider value, e.g. 1000 - 250 = 750,
				// written to the status bar and UserManager. It relies on the slider still holding
				// the donated amount.
				case "donateVirtcoins":
					long monedas = UserManager.Instance.Virtcoins;
					long inputValue = (long)slider.value;

					long ChangeValues = monedas - inputValue;

					StaticBar.Instance.vcValue.text = ChangeValues.ToString();
					UserManager.Instance.Virtcoins = ChangeValues;


					PopUp_text.text = MLManager.GetString ("DonationOK");
					cancel_btn.SetActive(false);
					PopUp_Donate.SetActive(false);
					PopUpFactions.SetActive(true);
				break;


				// After an invitation moves to pending, the leader's list is cleared and fetched
				// again from the server.
				case "toPendingInvitation":
					LiderInvites[] pendingInvites = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
					for (int i = 0; i < pendingInvites.Length; i++){
						Destroy(pendingInvites[i].gameObject);
					}
					UserSearchLiderReq();
				break;

				case "updateFaction":
					PlaceholderFactionName.text = NewNameFac;
					UserManager.Instance.FactionName = NewNameFac;
					StaticBar.Instance.hackerFaction.text = NewNameFac;
					InputFieldNombreFaction.text = "";
				break;


				// Leader: the clicked row is updated, then every row is destroyed and the
				// invitations are fetched again, so the list comes from the server. Member: only
				// the row at posicionclick switches to its cancel state (band 2) and text.
				case "sendInvitation":

					if(Names.Equals(liderNF)){

						LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
						instances[posicionclick].aux = 2;
						instances[posicionclick].btn_text_AR.text = MLManager.GetString ("CancelInvi");
						for (int i = 0; i < instances.Length; i++){
							Destroy(instances[i].gameObject);
						}
						UserSearchLiderReq();
					}
					else{
						InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
						instances[posicionclick].band = 2;
						instances[posicionclick].btn_text.text = MLManager.GetString ("CancelInvi");
					}

				break;

					


				// Mirror of sendInvitation: the leader refetches the list, a member's row at
				// posicionclick goes back to band 1 and the send text.
				case "cancelInvitation":
					if(Names.Equals(liderNF)){
						LiderInvites[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
						instances[posicionclick].aux = 1;
						for (int i = 0; i < instances.Length; i++){
							Destroy(instances[i].gameObject);
						}
						UserSearchLiderReq();
					}
					else{
						InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
						instances[posicionclick].band = 1;
						instances[posicionclick].btn_text.text = MLManager.GetString ("SendInvitation");
					}

				break;
				case "rJ":
					PopUp_text.text = MLManager.GetString ("OKJoin");
					cancel_btn.SetActive(false);
					PopUpFactions.SetActive(true);
				break;

				// Accepting or rejecting changes the request list and possibly the roster, so both
				// are cleared. getUserFaction then leads through Req_MyFactions to
				// AskForUsersFaction, which refills the roster.
				case "acceptJoin":
				case "rejectJoin":
					MembersAprovalsReject[] instance = MiniCanvas_MembersAprovals.GetComponentsInChildren<MembersAprovalsReject>();
					for (int i = 0; i < instance.Length; i++){
						Destroy(instance[i].gameObject);
					}

					Btn_Member_NewFaction[] members = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
					for (int i = 0; i < members.Length; i++){
						Destroy(members[i].gameObject);
					}

					child = 0;
					AskForFactionsRequest();
					AskIfMemberFaction();
					
				break;

				// Second half of the Error209 retry: once the old request is cancelled, the join
				// is requested again for the same posicionactual.
				case "cancelJoin":
					AskForFactionsJoin();
				break;

				// Clears the leader and the result state, so later leader checks and
				// Ok_Button_PopUp start fresh, and returns to the create/join screen.
				case "leaveFaction":
					PopUpFactions.SetActive(false);
					MyFaction_Screen.SetActive(false);
					liderNF = "";
					error = 0;
					join = false;
					Screen_Create_Join_Faction.SetActive(true);
				break;



				// Also clears the faction name in UserManager and in the status bar; join keeps
				// its value here.
				case "removeFaction":
					PopUp_SureDeletePrefab.SetActive(false);
					liderNF = "";
					error = 0;
					NewNameFac = "";
					UserManager.Instance.FactionName = "";
					StaticBar.Instance.hackerFaction.text = "";
					MyFaction_Screen.SetActive(false);
					Screen_Create_Join_Faction.SetActive(true);
				break;
			}
		}

		// error keeps the last reply's code, so these popups appear whether join was true or not.
		if(error == 209){

			PopUp_text.text = MLManager.GetString ("Error209");
			PopUpFactions.SetActive(true);

		}
		if(error == 210){
			PopUp_text.text = MLManager.GetString ("Error210");
			cancel_btn.SetActive(false);
			PopUpFactions.SetActive(true);
		}

		if(error == 213){
			PopUp_text.text = MLManager.GetString ("Error213");
			cancel_btn.SetActive(false);
			PopUpFactions.SetActive(true);
		}

	}


	/// <summary>
	/// Adds roster row i with pos = i, nickname, level and photo, plus the leader mark when the
	/// nickname equals liderNF. Rows are spaced by 0.4 of the row height less 10%, i.e. 0.36 of it.
	/// With a height of 100, row 3 sits at y = -108, which becomes heightContainer3.
	/// </summary>
	public void RefreshMiniCanvas_NewFaction(string usernickname, int userlevel, string photoname, int i){
		child += 1;
		GameObject NewFaction_Btn = Instantiate(Btn_Member_NewFactionPrefab) as GameObject;
		NewFaction_Btn.SetActive(true);
		NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().pos = i;
		NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().NameMember.text = usernickname;
		NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().LevelMember.text = "Lv. " + userlevel.ToString();
		NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().PhotoName = photoname;
		if(liderNF.Equals(usernickname)){
			NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().activar_liderMark();
		}else{
			NewFaction_Btn.GetComponent<Btn_Member_NewFaction>().desactivar_liderMark();
		}
		
		// Assigning transform.parent keeps the world position and scale, so the local position and
		// scale are set afterwards.
		NewFaction_Btn.transform.parent = MiniCanvas_NewFaction.transform;
		NewFaction_Btn.transform.localPosition = Vector3.zero;

		var _height = NewFaction_Btn.transform.GetComponent<RectTransform>().rect.height * 0.4f;
		_height -= _height * 0.1f;
		NewFaction_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
		NewFaction_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		heightContainer3 = Mathf.Abs(NewFaction_Btn.transform.localPosition.y);
	}

	/// <summary>
	/// Join-request row i keeps its jid for Accept_Join_MyFactions and Reject_Join_MyFaction.
	/// Spacing is 0.5 × 0.9 = 0.45 of the row height, e.g. 36 for a height of 80.
	/// </summary>
	public void RefreshMiniCanvas_MembersAprovals(int jid, int userlevel, string usernome, int i){
		childAprovals += 1;
		GameObject NewFaction_Btn = Instantiate(MemberAprovalsRejectPrefab) as GameObject;
		NewFaction_Btn.SetActive(true);
		NewFaction_Btn.GetComponent<MembersAprovalsReject>().posicion = i;
		NewFaction_Btn.GetComponent<MembersAprovalsReject>().idUs = jid;
		NewFaction_Btn.GetComponent<MembersAprovalsReject>().nameMem.text = usernome;
		NewFaction_Btn.GetComponent<MembersAprovalsReject>().level.text = userlevel.ToString();
		
		NewFaction_Btn.transform.parent = MiniCanvas_MembersAprovals.transform;
		NewFaction_Btn.transform.localPosition = Vector3.zero;

		var _height = NewFaction_Btn.transform.GetComponent<RectTransform>().rect.height * 0.5f;
		_height -= _height * 0.1f;
		NewFaction_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
		NewFaction_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		heightContainer5 = Mathf.Abs(NewFaction_Btn.transform.localPosition.y);
	}
/// <summary>
/// Builds one row per search or invitation entry. A non-leader gets an InviteToFaction row, shown
/// as invited when invitacion is true. The leader gets a LiderInvites row: revision entries in
/// review state, pendiente entries in pending state shown as invited, and other entries only when
/// invitacion is false. A leader entry with another status and invitacion true gets no row. Spacing
/// is 0.72 of the row height for members and 0.63 for the leader.
/// </summary>
public void RefreshMiniCanvas_UserInvite(int nivel, string username, bool invitacion, int i, int idd, string invistatus, string photo){
		// Counts every entry, including entries that end up without a row.
		childUserInvite += 1;
		string name = user.Nickname;
		if(!name.Equals(liderNF)){
			GameObject InviteTo_Btn = Instantiate(InviteMembersPrefab) as GameObject;
		InviteTo_Btn.SetActive(true);
		InviteTo_Btn.GetComponent<InviteToFaction>().position = i;
		InviteTo_Btn.GetComponent<InviteToFaction>().Nome.text = username;
		InviteTo_Btn.GetComponent<InviteToFaction>().Lvl.text = "Lv. " + nivel.ToString();

		InviteTo_Btn.GetComponent<InviteToFaction>().id = idd;
		InviteTo_Btn.GetComponent<InviteToFaction>().ist = invistatus;

		InviteTo_Btn.GetComponent<InviteToFaction>().photoname = photo;
		InviteTo_Btn.GetComponent<InviteToFaction>().BajarFoto();

		if(invitacion == true){
			InviteTo_Btn.GetComponent<InviteToFaction>().YesInvitation();
		}else{
			InviteTo_Btn.GetComponent<InviteToFaction>().NoInvitation();
		}

		
		InviteTo_Btn.transform.parent = MiniCanvas_UserInvite.transform;
		InviteTo_Btn.transform.localPosition = Vector3.zero;

		var _height = InviteTo_Btn.transform.GetComponent<RectTransform>().rect.height * 0.8f;
		_height -= _height * 0.1f;
		InviteTo_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
		InviteTo_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		heightContainer4 = Mathf.Abs(InviteTo_Btn.transform.localPosition.y);
		}

		

		if(name.Equals(liderNF) && invistatus == "revision"){
			GameObject LiderInviteTo_Btn = Instantiate(LiderInvitesPrefab) as GameObject;
			LiderInviteTo_Btn.SetActive(true);

			LiderInviteTo_Btn.GetComponent<LiderInvites>().EstadoRevision();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().posicion = i;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Nome2.text = username;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Lvl2.text = "Lv. " + nivel.ToString();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().id = idd;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().ist = invistatus;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().photoname = photo;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().BajarFoto();
			
			LiderInviteTo_Btn.transform.parent = MiniCanvas_UserInvite.transform;
			LiderInviteTo_Btn.transform.localPosition = Vector3.zero;

			var _height = LiderInviteTo_Btn.transform.GetComponent<RectTransform>().rect.height * 0.7f;
			_height -= _height * 0.1f;
			LiderInviteTo_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
			LiderInviteTo_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			heightContainer4 = Mathf.Abs(LiderInviteTo_Btn.transform.localPosition.y);
		}else if(name.Equals(liderNF) && invistatus == "pendiente"){
			invitacion = true;
			GameObject LiderInviteTo_Btn = Instantiate(LiderInvitesPrefab) as GameObject;
			LiderInviteTo_Btn.SetActive(true);

			LiderInviteTo_Btn.GetComponent<LiderInvites>().EstadoPendiente();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().posicion = i;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Nome2.text = username;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Lvl2.text = "Lv. " + nivel.ToString();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().id = idd;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().ist = invistatus;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().photoname = photo;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().BajarFoto();
			if(invitacion == false){
				LiderInviteTo_Btn.GetComponent<LiderInvites>().NoInvi();
			}else{
				LiderInviteTo_Btn.GetComponent<LiderInvites>().YesInvi();
			}
			
			LiderInviteTo_Btn.transform.parent = MiniCanvas_UserInvite.transform;
			LiderInviteTo_Btn.transform.localPosition = Vector3.zero;

			var _height = LiderInviteTo_Btn.transform.GetComponent<RectTransform>().rect.height * 0.7f;
			_height -= _height * 0.1f;
			LiderInviteTo_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
			LiderInviteTo_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			heightContainer4 = Mathf.Abs(LiderInviteTo_Btn.transform.localPosition.y);
		}else if(name.Equals(liderNF) && invitacion == false){
			GameObject LiderInviteTo_Btn = Instantiate(LiderInvitesPrefab) as GameObject;
			LiderInviteTo_Btn.SetActive(true);

			LiderInviteTo_Btn.GetComponent<LiderInvites>().EstadoPendiente();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().posicion = i;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Nome2.text = username;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().Lvl2.text = "Lv. " + nivel.ToString();
			LiderInviteTo_Btn.GetComponent<LiderInvites>().id = idd;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().ist = invistatus;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().photoname = photo;
			LiderInviteTo_Btn.GetComponent<LiderInvites>().BajarFoto();
			if(invitacion == true){
				LiderInviteTo_Btn.GetComponent<LiderInvites>().YesInvi();
			}else{
				LiderInviteTo_Btn.GetComponent<LiderInvites>().NoInvi();
			}
			
			LiderInviteTo_Btn.transform.parent = MiniCanvas_UserInvite.transform;
			LiderInviteTo_Btn.transform.localPosition = Vector3.zero;

			var _height = LiderInviteTo_Btn.transform.GetComponent<RectTransform>().rect.height * 0.7f;
			_height -= _height * 0.1f;
			LiderInviteTo_Btn.transform.localPosition = new Vector3(0, -_height*i, 0);
			LiderInviteTo_Btn.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			heightContainer4 = Mathf.Abs(LiderInviteTo_Btn.transform.localPosition.y);
		}
}

	/// <summary>
	/// Row for a member of the faction selected in the search list. The faction name, level and
	/// leader come from the parallel lists at posicionactual, so the selection must stay the same
	/// until the reply arrives. The header labels are rewritten for every row.
	/// </summary>
	public void RefreshMiniCanvas_FactionMembers(string usernickname, int userlevel, int pos){
		childMembersFaction += 1;
		_UserName = Instantiate(ListMembersPrefab) as GameObject;
		_UserName.GetComponent<ListMembers>().Member_Name.text = usernickname;
		_UserName.GetComponent<ListMembers>().Member_Level.text = "Lv. " + userlevel.ToString();
		faction_name.text = factionsnames[posicionactual].ToString();
		faction_level.text = "Lv. " + factionslevel[posicionactual].ToString();
		if((factionslider[posicionactual].ToString()).Equals(usernickname)){
			_UserName.GetComponent<ListMembers>().activar_liderIcon();
		}else{
			_UserName.GetComponent<ListMembers>().desactivar_liderIcon();
		}
		
		_UserName.transform.parent = MiniCanvas_FactionMembers.transform;
		_UserName.transform.localPosition = Vector3.zero;

		var _height = _UserName.transform.GetComponent<RectTransform>().rect.height * 0.4f;
		_height -= _height * 0.1f;
		_UserName.transform.localPosition = new Vector3(0, -_height*pos, 0);
		_UserName.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		heightContainer = Mathf.Abs(_UserName.transform.localPosition.y);
	}
	/// <summary>
	/// pos is both the List_Factions position reported back on a click and the row slot. With a row
	/// height of 80 the spacing is 36, so row 5 sits at y = -180.
	/// </summary>
	private void CreateBtnListFaction(int pos, string name){
		childListFaction += 1;
		GameObject Btn_List = Instantiate(Btn_ListFPrefab) as GameObject;
		Btn_List.GetComponent<List_Factions>().position = pos;
		Btn_List.GetComponentInChildren<Text>().text = name;

		Btn_List.transform.parent = MiniCanvas_ListFaction.transform;
		Btn_List.transform.localPosition = Vector3.zero;

		var _height = Btn_List.transform.GetComponent<RectTransform>().rect.height * 0.5f;
		_height -= _height * 0.1f;
		Btn_List.transform.localPosition = new Vector3(0, -_height*pos, 0);
		Btn_List.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		heightContainer2 = Mathf.Abs(Btn_List.transform.localPosition.y);
	}

	/// <summary>
	/// Clamps each container between y = 0 and an upper bound derived from its last row's depth and
	/// row count. Example for the roster with 4 rows spaced 36: heightContainer3 = 108 and the
	/// bound is 108 - 108/4×3 = 27. With 10 rows it is 324 - 324/10×7 = 97.2.
	/// </summary>
	public void Update(){
		// Fewer than 7 roster rows use factor 3 and 7 or more use factor 7; Cant_Members shows
		// child only while it is positive.
		if(child > 0 && child < 7){
			Cant_Members.text = child.ToString();
			if(MiniCanvas_NewFaction.transform.localPosition.y  < 0.0f) {
				MiniCanvas_NewFaction.transform.localPosition  = new Vector3(0 , 0  , 0);
			}

			if(MiniCanvas_NewFaction.transform.localPosition.y  > heightContainer3 - heightContainer3 / child *3) {
				MiniCanvas_NewFaction.transform.localPosition  = new Vector3(0 , heightContainer3 - heightContainer3 / child *3  , 0);
			}
		}
		if(child >= 7){
			Cant_Members.text = child.ToString();
			if(MiniCanvas_NewFaction.transform.localPosition.y  < 0.0f) {
				MiniCanvas_NewFaction.transform.localPosition  = new Vector3(0 , 0  , 0);
			}

			if(MiniCanvas_NewFaction.transform.localPosition.y  > heightContainer3 - heightContainer3 / child *7) {
				MiniCanvas_NewFaction.transform.localPosition  = new Vector3(0 , heightContainer3 - heightContainer3 / child *7  , 0);
			}
		}

		if(childUserInvite > 0){
			if(MiniCanvas_UserInvite.transform.localPosition.y  < 0.0f) {
				MiniCanvas_UserInvite.transform.localPosition  = new Vector3(0 , 0  , 0);
			}

			if(MiniCanvas_UserInvite.transform.localPosition.y  > heightContainer4 - heightContainer4 / childUserInvite *2) {
				MiniCanvas_UserInvite.transform.localPosition  = new Vector3(0 , heightContainer4 - heightContainer4 / childUserInvite *2  , 0);
		}
		}


		// No row-count guard here. Before any member row exists, 0/0 is NaN, so the upper
		// comparison is false and only the lower clamp applies; the faction list below behaves the
		// same way.
		if(MiniCanvas_FactionMembers.transform.localPosition.y  < 0.0f) {
			MiniCanvas_FactionMembers.transform.localPosition  = new Vector3(0 , 0  , 0);
		}

		if(MiniCanvas_FactionMembers.transform.localPosition.y  > heightContainer - heightContainer / childMembersFaction *7) {
			MiniCanvas_FactionMembers.transform.localPosition  = new Vector3(0 , heightContainer - heightContainer / childMembersFaction *7  , 0);
		}

		if(MiniCanvas_ListFaction.transform.localPosition.y  < 0.0f) {
			MiniCanvas_ListFaction.transform.localPosition  = new Vector3(0 , 0  , 0);
		}

		if(MiniCanvas_ListFaction.transform.localPosition.y  > heightContainer2 - heightContainer2 / childListFaction *4) {
			MiniCanvas_ListFaction.transform.localPosition  = new Vector3(0 , heightContainer2 - heightContainer2 / childListFaction *4  , 0);
		}
		
		

		if(childAprovals > 0){
			if(MiniCanvas_MembersAprovals.transform.localPosition.y  < 0.0f) {
				MiniCanvas_MembersAprovals.transform.localPosition  = new Vector3(0 , 0, 0);
			}

			if(MiniCanvas_MembersAprovals.transform.localPosition.y  > heightContainer5 - heightContainer5 / childAprovals *4) {
				MiniCanvas_MembersAprovals.transform.localPosition  = new Vector3(0 , heightContainer5 - heightContainer5 / childAprovals *4  , 0);
			}
		}
	}


	/// <summary>
	/// Closes every open popup and resets what each one leaves behind: the donation amount, the
	/// invite rows and search controls, and the roster row highlights for the member popups.
	/// </summary>
	public void mousedown(){
		if(PopUp_Donate.activeSelf){
			Cant_VC.text = string.Empty;
			slider.value = 0;
			PopUp_Donate.SetActive(false);
		}

		if(PopUp_Invites.activeSelf){

			InviteToFaction[] instances = MiniCanvas_UserInvite.GetComponentsInChildren<InviteToFaction>();
			LiderInvites[] instance = MiniCanvas_UserInvite.GetComponentsInChildren<LiderInvites>();
			for (int i = 0; i < instances.Length; i++){
				Destroy(instances[i].gameObject);
			}
			for (int i = 0; i < instance.Length; i++){
				Destroy(instance[i].gameObject);
			}

			Btn_PestanaInvite.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites","TabMediumLeftInactive");
			Image_BarSearch.GetComponent<Image>().gameObject.SetActive(false);
			Search_Btn.GetComponent<Image>().gameObject.SetActive(false);
			textHolder.GetComponent<Text>().gameObject.SetActive(false);
			AprovalsReject.GetComponent<InputField>().gameObject.SetActive(false);
			Message_txt.GetComponent<Text>().gameObject.SetActive(false);
			
			AprovalsReject.text = string.Empty;
			PopUp_Invites.SetActive(false);
		}
		if(PopUp_BanningTransfer.activeSelf){
			
			Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
			foreach(Btn_Member_NewFaction instance in instances){
				instance.desactivar_btn();
			}

			PopUp_BanningTransfer.SetActive(false);
		}

		if(PopUp_LiderOptions.activeSelf){
			Btn_Member_NewFaction[] instances = MiniCanvas_NewFaction.GetComponentsInChildren<Btn_Member_NewFaction>();
			foreach(Btn_Member_NewFaction instance in instances){
				instance.desactivar_btn();
			}
			PopUp_LiderOptions.SetActive(false);
		}

		if(PopUp_SureDeletePrefab.activeSelf){
			PopUp_SureDeletePrefab.SetActive(false);
		}

		if(PopUpFactions.activeSelf){
			PopUpFactions.SetActive(false);
		}
	}


}
