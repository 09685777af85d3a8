/*
 * Shows a popup for a faction leader entry with name, level, photo and buttons labelled send
 * message, transfer and ban. Awake adds a dimming backdrop that closes the popup when clicked.
 * Start skins and localizes the widgets and loads the photo named in hackerphotoname. Transfer,
 * ban and close are handed to the MyFaction component on the active object named ScreenMyFaction,
 * and NotLiderUser hides the transfer and ban buttons.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Bravavia;

public class LiderOptionsPopUp : SFSEventListener
{
	#region variables
	#region references
	#endregion

	#region botones
	[Header("Botones")]
	[SerializeField]
	private GameObject BtnSendMess, BtnTranfer, BtnBan;
	#endregion

	#region Images
	[Header("Imagenes")]
	[SerializeField]
	private Image BackLiderOption, NameHolder, LiderPhoto, HackerPhoto;
	#endregion

	#region Textos
	[Header("Textos")]
	[SerializeField]
	public Text NameFaction, LiderName, Lvl;
	[SerializeField]
	private Text TxtBtnSendMess, TxtBtnTranfer, TxtBtnBan;
	#endregion
	#endregion

	[Header("SpritesStates")]
	[SerializeField]
	private SpriteState state;

	public string hackerphotoname;
	string urlhackerphoto = Bravavia.SFSManager.hackerImagesUrl;
	UserManager user;

	void Awake()
	{
		gameObject.transform.position = Camera.main.ScreenToViewportPoint(new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.width / 2, 0));
		// Setting localPosition to zero replaces the world position computed above, so the popup
		// ends up at its parent's origin.
		gameObject.transform.localPosition = new Vector3(0, 0, 0);

		GameObject background = new GameObject("Background");
		background.transform.SetParent(gameObject.transform, false);
		// As first sibling, the backdrop draws behind every other child of the popup.
		background.transform.SetAsFirstSibling();
		background.AddComponent<RectTransform>();
		background.AddComponent<Image>();
		Button backImg = background.AddComponent<Button>();
		// Alpha 130 of 255 lays roughly 51% black over whatever is behind the popup.
		backImg.image.color = new Color32(0, 0, 0, 130);
		// The backdrop is sized to the pixel screen size at Awake and does not follow later
		// resolution changes.
		backImg.image.rectTransform.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
		// A click on the backdrop destroys the whole popup, not only the backdrop.
		backImg.onClick.AddListener(() => Destroy(gameObject));

	}

	// Use this for initialization
	void Start()
	{
		user = UserManager.Instance;
		BackLiderOption.sprite = Bravavia.Utils.AssetBundles.Panel01;
		BackLiderOption.type = Image.Type.Sliced;
		NameHolder.sprite = Bravavia.Utils.AssetBundles.Panel03;
		NameHolder.type = Image.Type.Sliced;
		LiderPhoto.sprite = Bravavia.Utils.AssetBundles.Panel03;
		LiderPhoto.type = Image.Type.Sliced;
		BtnSendMess.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
		BtnSendMess.GetComponent<Image>().type = Image.Type.Sliced;
		BtnTranfer.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
		BtnTranfer.GetComponent<Image>().type = Image.Type.Sliced;
		BtnBan.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
		BtnBan.GetComponent<Image>().type = Image.Type.Sliced;
		TxtBtnSendMess.text = MLManager.GetString("SendMessage");
		TxtBtnTranfer.text = MLManager.GetString("Transfer");
		TxtBtnBan.text = MLManager.GetString("BanMember");
		// hackerphotoname must be set before Start runs, i.e. in the frame the popup is created,
		// and a later change needs BajarImagen called again.
		BajarImagen(hackerphotoname);
	}

	public void NotLiderUser()
	{
		BtnBan.gameObject.SetActive(false);
		BtnTranfer.gameObject.SetActive(false);
	}

	public void BajarImagen(string photoname)
	{
		if (string.IsNullOrEmpty(photoname))
		{
			HackerPhoto.sprite = Bravavia.Utils.AssetBundles.HackerIcon;
			HackerPhoto.GetComponent<Image>().gameObject.SetActive(true);
		}
		else
		{
			StartCoroutine(ImageDown(urlhackerphoto + photoname));
		}
	}

	public void BtnTransf()
	{
		// GameObject.Find sees only active objects, so if ScreenMyFaction is absent or inactive,
		// mFaction is null and the call throws.
		GameObject mFaction = GameObject.Find("ScreenMyFaction");
		mFaction.GetComponent<Bravavia.MyFaction>().btn_TransferFactionClick();
	}

	public void BtnBann()
	{
		GameObject mFaction = GameObject.Find("ScreenMyFaction");
		mFaction.GetComponent<Bravavia.MyFaction>().btn_bannMemberClick();
	}

	public void Close()
	{
		GameObject mFaction = GameObject.Find("ScreenMyFaction");
		mFaction.GetComponent<Bravavia.MyFaction>().ToCloseLiderOptions();
	}

	IEnumerator ImageDown(string url)
	{
		Debug.Log(url + "URL");
		WWW www = new WWW(url);

		yield return www;

		try
		{
			// On error only the log records it, and HackerPhoto keeps the sprite it had.
			if (string.IsNullOrEmpty(www.error) || www.error.Equals(string.Empty))
			{
				Debug.Log("ENTREACAACACA HACKER PHOTO POPUP LIDER OPTIONS");
				// The sprite spans the full downloaded texture with its pivot at the centre.
				HackerPhoto.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
				HackerPhoto.gameObject.SetActive(true);
			}
			else
			{
				Debug.Log(www.error + "ERROR");
				Debug.Log("CONTROL -------------------------------------------404");
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.StackTrace);
		}
	}
}
