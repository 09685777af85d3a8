/*
 * Drives one row of an invite-to-faction list. It skins the row, shows a photo, and sends or
 * cancels an invitation for its position through the PopUp_AprovalsReject above it. NoInvitation
 * and YesInvitation set send mode (band 1) or cancel mode (band 2), and enviarposicion acts on
 * that mode. The photo is the hacker icon when photoname is empty, and otherwise a download from
 * SFSManager.hackerImagesUrl.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InviteToFaction : MonoBehaviour
{

    GameObject _ScriptPrincipal;
    public int position;
    [SerializeField]
    private Image CuadroNom, CuadroFoto, PhotoUser, Mask, Linea;

    [SerializeField]
    private GameObject SendInvi;
    [SerializeField]
    private SpriteState state;
    public Text Nome, Lvl, btn_text;
    public int band;
    Text aux;
    public string ist;
    public int id;
    public string photoname;
    string urlhackerphoto = Bravavia.SFSManager.hackerImagesUrl;

    void Start()
    {
        Mask.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "avPhotoMask");
		CuadroNom.sprite = Bravavia.Utils.AssetBundles.Panel03;
		CuadroNom.type = Image.Type.Sliced;
		CuadroFoto.sprite = Bravavia.Utils.AssetBundles.Panel03; ;
		CuadroFoto.type = Image.Type.Sliced;
		Linea.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
		SendInvi.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
		SendInvi.GetComponent<Image>().type = Image.Type.Sliced;
		// SpriteState is a struct, so pressedSprite must change before the copy is given to the
		// button, which makes the pressed look equal to Button01.
		state.pressedSprite = Bravavia.Utils.AssetBundles.Button01;
		SendInvi.GetComponent<Button>().spriteState = state;
    }

	public void BajarFoto()
	{
		if (string.IsNullOrEmpty(photoname))
		{
			Debug.Log("NOTIENEIMAGENEEEEEE");
			PhotoUser.sprite = Bravavia.Utils.AssetBundles.HackerIcon;
            PhotoUser.GetComponent<Image>().gameObject.SetActive(true);
		}
		else
		{
			Debug.Log("IMAGEN HACKER");
			StartCoroutine(ImageDown(urlhackerphoto + photoname));
		}
	}

	IEnumerator ImageDown(string url)
	{
		Debug.Log(url + "URL");
		WWW www = new WWW(url);

		yield return www;

		try
		{
			// Reaching this point means the download finished, and on error PhotoUser keeps its
			// previous sprite.
			if (string.IsNullOrEmpty(www.error) || www.error.Equals(string.Empty))
			{
				Debug.Log("ENTREACAACACA HACKER PHOTO POP UP BANNTRANS");
				PhotoUser.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
				PhotoUser.gameObject.SetActive(true);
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

    public void NoInvitation()
    {
        btn_text.text = MLManager.GetString("SendInvitation");
        band = 1;
    }

    public void YesInvitation()
    {
        btn_text.text = MLManager.GetString("CancelInvi");
        band = 2;
    }

    public void enviarposicion()
    { 
        // band starts at 0, which matches neither check, so nothing is sent until a mode is set.
        if (band == 1)
        {
             GetComponentInParent<PopUp_AprovalsReject>().SendInvitationReq(position);
        }
        if (band == 2)
        {
             GetComponentInParent<PopUp_AprovalsReject>().CancelInvitationReq(position);
        }
    }
}
