/*
 * Unity component for a leader-options popup. In Start it loads the panel, name-holder and photo
 * sprites from asset bundles, gives the send-message, transfer and ban buttons one shared inactive
 * sprite and one pressed sprite, and fills the button labels with localized strings looked up by
 * key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia{
public class PopUpLiderOptions : MonoBehaviour
{
    [Header("Botones")]
    [SerializeField]
    private GameObject BtnSendMess;

    [SerializeField]
    private GameObject BtnTranfer;

    [SerializeField]
    private GameObject BtnBan;

    [Header("Imagenes")]
    [SerializeField]
    private Image BackLiderOption;

    [SerializeField]
    private Image NameHolder;

    [SerializeField]
    private Image LiderPhoto;

    [Header("Texto")]
    [SerializeField]
    private Text NameFaction;

    [SerializeField]
    private Text LiderName;

    [SerializeField]
    private Text Lvl;

    [SerializeField]
    private Text TxtBtnSendMess;

    [SerializeField]
    private Text TxtBtnTranfer;

    [SerializeField]
    private Text TxtBtnBan;

    /// <summary>
    /// Editable in the inspector; Start overwrites only pressedSprite, so the other sprite slots
    /// keep their inspector values.
    /// </summary>
    [Header("State")]
    [SerializeField]
    private UnityEngine.UI.SpriteState state;
    void Start()
    {
        BackLiderOption.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Panel3");
        NameHolder.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldB");
        LiderPhoto.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "GeneralContainer");

        BtnSendMess.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBLongInactive");
        BtnTranfer.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBLongInactive");
        BtnBan.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBLongInactive");

        // SpriteState is a struct, so the pressed sprite is set on the field first and then copied
        // into each button; later edits to state would not reach the buttons.
        state.pressedSprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBLongActive");
        BtnSendMess.GetComponent<Button>().spriteState = state;
        BtnTranfer.GetComponent<Button>().spriteState = state;
        BtnBan.GetComponent<Button>().spriteState = state;

        // The labels come from MLManager by key at runtime, replacing any text set in the
        // inspector.
        TxtBtnSendMess.text = MLManager.GetString("SendMessage");
        TxtBtnTranfer.text = MLManager.GetString("Transfer");
        TxtBtnBan.text = MLManager.GetString("BanMember");
    }
}
}
