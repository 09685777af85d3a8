/*
 * Runs a confirmation popup. On start it styles its buttons and panels with shared asset bundle
 * sprites, localizes the cancel and confirmation texts, and shows a member photo, either the
 * default icon or a downloaded image. Accept and cancel pass the choice to the MyFaction component
 * on ScreenMyFaction, which is then asked to close the popup. Tapping the dimmed backdrop destroys
 * the popup directly and does not notify MyFaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Net.NetworkInformation;
using System.Text;
using System.Net.Sockets;

public class BannTransPopUp : Bravavia.SFSEventListener
{
    [Header("Botones")]
    [SerializeField]
    private GameObject BtnCancelBanTrans;
    [SerializeField]
    private GameObject BtnAcepBanTrans;
    [Header("Imagenes")]
    [SerializeField]
    private Image BackTransfBan;
    [SerializeField]
    private Image HolderName;
    [SerializeField]
    private Image HackerFoto;
    [SerializeField]
    private Image HackerFotoBT;
    [SerializeField]
    private Image MaskHackerbann;
    [Header("Texto")]
    [SerializeField]
    public Text TextHackerName;
    [SerializeField]
    public Text TextLvl;
    [SerializeField]
    private Text TextSure;
    [SerializeField]
    public Text NameFaction;
    [SerializeField]
    private Text Cancel;
    [SerializeField]
    public Text Acep;
    [SerializeField]
    public Text TextTitle;

    //IMAGENES-----------------------------------------------------------------
    string urlhackerphoto = Bravavia.SFSManager.hackerImagesUrl;

    private void Awake()
    {
        gameObject.transform.position = Camera.main.ScreenToViewportPoint(new Vector3(Screen.width / 2, (Screen.width / 2), 0));
        // Setting localPosition replaces the position computed from the viewport point just above,
        // so the popup ends up at its parent's origin.
        gameObject.transform.localPosition = new Vector3(0, 0, 0);

        // A full-screen button is built at runtime as the first child, so it draws behind the
        // popup content. It dims the screen with black at alpha 130 of 255 and is sized to
        // Screen.width by Screen.height.
        GameObject obj_background = new GameObject("Background");
        obj_background.transform.SetParent(this.transform, false);
        obj_background.transform.SetAsFirstSibling();
        obj_background.AddComponent<RectTransform>();
        obj_background.AddComponent<Image>();
        Button btn_back = obj_background.AddComponent<Button>();
        btn_back.image.color = new Color32(0, 0, 0, 130);
        btn_back.image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        // Clicking the backdrop removes the whole popup and skips MyFaction's accept, cancel and
        // close handlers.
        btn_back.onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });
    }

    void Start()
    {
        BtnCancelBanTrans.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
        BtnCancelBanTrans.GetComponent<Image>().type = Image.Type.Sliced;
        BtnAcepBanTrans.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
        BtnAcepBanTrans.GetComponent<Image>().type = Image.Type.Sliced;
        BackTransfBan.sprite = Bravavia.Utils.AssetBundles.Panel01;
        BackTransfBan.type = Image.Type.Sliced;
        HolderName.sprite = Bravavia.Utils.AssetBundles.Panel03;
        HolderName.type = Image.Type.Sliced;
        HackerFoto.sprite = Bravavia.Utils.AssetBundles.Panel03;
        HackerFoto.type = Image.Type.Sliced;
        Cancel.text = MLManager.GetString("cancel");
        TextSure.text = MLManager.GetString("sure");

    }
    public void AcceptBT()
    {
        GameObject myFaction = GameObject.Find("ScreenMyFaction");
        myFaction.GetComponent<Bravavia.MyFaction>().AceptBannMemberClick();
        Close();
    }

    public void CancelBT()
    {
        GameObject myFaction = GameObject.Find("ScreenMyFaction");
        myFaction.GetComponent<Bravavia.MyFaction>().CancelBannMemberClick();
        Close();
    }
    /// <summary>
    /// Close does not destroy this object; removing the popup is left to ToCloseBannearTransfer.
    /// GameObject.Find only returns an active object named ScreenMyFaction, so these handlers need
    /// that screen to be open.
    /// </summary>
    public void Close()
    {
        GameObject myFaction = GameObject.Find("ScreenMyFaction");
        myFaction.GetComponent<Bravavia.MyFaction>().ToCloseBannearTransfer();
    }

    /// <summary>
    /// A null or empty photo name shows the default hacker icon at once. Any other name is appended
    /// to the hacker image base URL and downloaded.
    /// </summary>
    public void BajarImagenHacker(string photoname)
    {
        if (string.IsNullOrEmpty(photoname))
        {
            HackerFotoBT.sprite =
            Bravavia.Utils.AssetBundles.HackerIcon;
            HackerFotoBT.GetComponent<Image>().gameObject.SetActive(true);
        }
        else
        {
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
            if (string.IsNullOrEmpty(www.error))
            {
                // The sprite covers the whole downloaded texture with a centred pivot. On a
                // request error, only log lines are written and the current image stays.
                HackerFotoBT.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                HackerFotoBT.gameObject.SetActive(true);

            }
            else
            {
                Debug.Log(www.error + "ERROR");
                Debug.Log("CONTROL -------------------------------------------404");
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.StackTrace);
        }
    }
}
