/*
 * Lets the player donate virtual coins to their faction, using a slider and a numeric field capped
 * at their current balance. SendDonation checks both values against the displayed maximum. It
 * either warns with a popup or sends a "donateVirtcoins" request to the "faction" extension in the
 * "Menu" room while a spinner shows. OnExtensionResponse handles the reply. On success it lowers
 * the local balance, rebuilds the faction member data and closes the popup through the MyFaction
 * screen object. On failure it shows the localized error and closes the popup. Listeners are added
 * in Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bravavia;

using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;

public class  DonatePopUp : SFSEventListener
{
    //IMAGENES
    [Header("Imagenes")]
    [SerializeField] private Image CuadroGral;
    [SerializeField] private Image VCLogo;
    [SerializeField] private Image
    ContenedorBarra;

    //BOTONES
    [Header("Botones")]
    [SerializeField] private GameObject
    Donacion_Btn;

    //TEXTOS
    [Header("Texto")]
    [SerializeField] private Text MountDonate;
    [SerializeField] private Text MenMonto;
    [SerializeField] private Text MaxMonto;
    [SerializeField] private Text CantMax;
    [SerializeField] private Text TitleDonate;


    //INPUTFIELD / SLIDER
    [Header("InputField & Slider")]
    [SerializeField] private InputField CantVC;
    [SerializeField] private Slider slider;

    /// <summary>
    /// Cached in Start, read for the slider cap and lowered after a successful donation.
    /// </summary>
    private UserManager user;

    
    private void Start()
    {
        // Paired with RemoveListeners in OnDestroy.
        AddListeners();

        user = UserManager.Instance;

        CuadroGral.sprite = Bravavia.Utils.AssetBundles.Panel01;
        CuadroGral.type = Image.Type.Sliced;

        VCLogo.sprite = Bravavia.Utils.AssetBundles.Panel03;
        // Index 1 skips VCLogo's own Image, which GetComponentsInChildren returns first, so the
        // coin icon goes on the child image.
        VCLogo.GetComponentsInChildren<Image>()[1].sprite = Bravavia.Utils.AssetBundles.VCIcon;
         
        ContenedorBarra.sprite = Bravavia.Utils.AssetBundles.Panel03;
        ContenedorBarra.type = Image.Type.Sliced;

        Donacion_Btn.GetComponent<Image>().sprite = Bravavia.Utils.AssetBundles.Button01;
        Donacion_Btn.GetComponent<Image>().type = Image.Type.Sliced;

        CantVC.GetComponentInChildren<Image>().sprite = Bravavia.Utils.AssetBundles.TextBox;
        
        MountDonate.text = MLManager.GetString("donate");
        TitleDonate.text = MLManager.GetString("donatefaction");
       
        // This runs before maxValue is set, so the field starts with the slider's inspector value.
        CantVC.text = slider.value.ToString();

        // Slider moves rewrite the text field. ActualizarSlider covers the opposite direction.
        slider.onValueChanged.AddListener(delegate {
            ActualizarMonedas();
        });

        CantVC.keyboardType = TouchScreenKeyboardType.NumberPad;

        CantMax.text = user.Virtcoins.ToString();
        MaxMonto.text = user.Virtcoins.ToString();
        // With a balance of 500, both labels read "500" and the slider tops out at 500.
        slider.maxValue = user.Virtcoins;
    }

    public void ActualizarMonedas()
    {
        // Convert.ToInt64 rounds the float to the nearest whole number, with halves going to even:
        // 12.5 becomes 12.
        long Virtcoins = System.Convert.ToInt64(slider.value);
        CantVC.text = Virtcoins.ToString();
    }

    public void ActualizarSlider()
    {
        // Convert.ToInt32 throws on empty or non-numeric text. The Slider setter clamps the value
        // and fires onValueChanged, so typing 900 with a max of 500 sets the slider to 500 and
        // rewrites the text to "500".
        slider.value = System.Convert.ToInt32(CantVC.text);
    }

    public void ToClose()
    {
        // The MyFaction screen is found by its GameObject name, and closing is handed to it.
        GameObject ScreenMyFaction = GameObject.Find("ScreenMyFaction");
        ScreenMyFaction.GetComponent<Bravavia.MyFaction>().ToCloseDonationPopup();
    }

    public void OnDestroy()
    {
        RemoveListeners();
    }

    public void SendDonation()
    {
        string ac = "donateVirtcoins";
        // The maximum is parsed back from the label that Start filled with the balance.
        long Maxmonto = System.Convert.ToInt64(MaxMonto.text);
        long DonationBar = (long)slider.value;
        long DonationText = System.Convert.ToInt64(CantVC.text);
        // Both values are checked because the text can differ from the slider. With max 500,
        // slider 300 and text 600, the warning is shown.
        if (DonationBar > Maxmonto || DonationText > Maxmonto)
        {
            ac = "donation";
            GameObject supPopUp = new PopUp.Builder(PopUpType.OneButton, "PopUp")
           .SetMessage(MLManager.GetString("MontoMayor"))
           .SetButton(MLManager.GetString("accept"), () =>
           {                   
           }, 0, true).Build();
            CantVC.text = string.Empty;
        }
        else
        {
            var room = Connection.GetRoomByName("Menu");
            ISFSObject data = new SFSObject();
            data.PutUtfString("ac", ac);
            // The amount sent is the slider value, not the typed text.
            data.PutLong("vc", DonationBar);
            IRequest request = new ExtensionRequest("faction", data, room);
            // The spinner is hidden in OnExtensionResponse once a reply whose "ac" is
            // "donateVirtcoins" arrives.
            ScreenManager.ShowSpinner();
            Connection.Send(request);
        }
    }

    public override void OnExtensionResponse(BaseEvent evt)
    {
        try
        {
            base.OnExtensionResponse(evt);
            string cmd = (string)evt.Params["cmd"];
            ISFSObject dt = (SFSObject)evt.Params["params"];
            string ac = dt.GetUtfString("ac");
            Debug.Log(dt.ToJson());
            // Replies with any other "ac" value pass through this handler without action here.
            if (ac.Equals("donateVirtcoins"))
            {
                ScreenManager.HideSpinner();
                int ER = dt.GetInt("er");
                bool resp = dt.GetBool("resp");
                if (resp == true)
                {
                    Debug.Log("HELLOUUU");
                    long viejoMonto = user.Virtcoins;
                    // The deduction uses the slider value at reply time. A balance of 500 and a
                    // slider of 200 leaves 300.
                    long descuento = (long)slider.value;
                    long nuevoMonto = viejoMonto - descuento;
                    user.Virtcoins = nuevoMonto;
                    GameObject ScreenMyFaction = GameObject.Find("ScreenMyFaction");
                    // Current members are destroyed and "getUserFaction" is requested, so the
                    // faction data is fetched again after the donation.
                    ScreenMyFaction.GetComponent<Bravavia.MyFaction>().DestroyMembers();
                    var room = Connection.GetRoomByName("Menu");
                    ISFSObject data = new SFSObject();
                    data.PutUtfString("ac", "getUserFaction");
                    IRequest request = new ExtensionRequest("faction", data, room);
                    Connection.Send(request);
                    GameObject supPopUp = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("DonationOK"))
                    .SetButton(MLManager.GetString("accept"), () =>
                    {                   
                    }, 0, true).Build();
                    ScreenMyFaction.GetComponent<Bravavia.MyFaction>().ToCloseDonationPopup();
                }
                else
                {
                    string message = MLManager.GetString(ER);
                    // For error 237, the localized text is a format string whose placeholder is
                    // filled with the "data" int, formatted by Utils.Time.Format.
                    if (ER == 237)
                    {
                        message = string.Format(message, Bravavia.Utils.Time.Format(dt.GetInt("data")));
                    }
                    GameObject supPopUp = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(message)
                    .SetButton(MLManager.GetString("accept"), () =>
                    {
                    }, 0, true).Build();
                    GameObject ScreenMyFaction = GameObject.Find("ScreenMyFaction");
                    ScreenMyFaction.GetComponent<Bravavia.MyFaction>().ToCloseDonationPopup();
                }
            }
        }
        catch (Exception err)
        {
            // Missing keys or failed casts end up here and are only logged, so the popup stays
            // open.
            Debug.Log("Exception handling response: " + err.Message + " >>> " + err.StackTrace);
        }
    }
}
