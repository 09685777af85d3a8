/*
 * Builds the faction choice screen: at start it puts shared sliced sprites on the main panel and
 * both faction buttons, localizes their labels and wires the smith button. CreateFaction asks for
 * confirmation in a two-button popup before going to the MyFaction screen. SearchFaction goes
 * straight to the faction search screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class FactionCreateJoin : Screen
    {

        [Header("Images")]
        [SerializeField] Image ImageCuadroPrincipal;

        [Header("Buttons")]
        [SerializeField] GameObject BtnCrearFaccion;
        [SerializeField] GameObject BtnUnirseFaccion;

        [SerializeField] Button smithButton;

        [Header("Textos")]
        [SerializeField] private Text BtnCreateFactionTxt;
        [SerializeField] private Text BtnJoinFactionTxt;

        [Header("SpriteState")]
        [SerializeField] private SpriteState state;

        private string ac;

        // Use this for initialization
        void Start()
        {

            // Sliced type makes Unity stretch the sprite by its nine-slice borders, so the shared
            // panel art fits this panel's size without distorting the corners.
            ImageCuadroPrincipal.sprite = Utils.AssetBundles.Panel01;
            ImageCuadroPrincipal.type = Image.Type.Sliced;

            BtnCrearFaccion.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnCrearFaccion.GetComponent<Image>().type = Image.Type.Sliced;

            BtnUnirseFaccion.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            BtnUnirseFaccion.GetComponent<Image>().type = Image.Type.Sliced;
            // The smith sprite is loaded by bundle path and asset name, and its click listener is
            // added once, here in Start.
            smithButton.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonSmith");
            smithButton.onClick.AddListener(() =>
            {
                ScreenManager.Instance.ShowSmithMesage();
            });

            BtnCreateFactionTxt.text = MLManager.GetString("button_CrearFaccion");
            BtnJoinFactionTxt.text = MLManager.GetString("button_UnirseFaccion");



        }

        public void CreateFaction()
        {
            // Labels and actions are listed in the same order: cancel goes with the empty action,
            // which only lets the popup close, and accept goes with navigation to MyFaction.
            string[] textsToButton = new string[2] { MLManager.GetString("cancel"), MLManager.GetString("accept") };
            UnityEngine.Events.UnityAction[] delegates = new UnityEngine.Events.UnityAction[2] { () =>
            {                             
            },
                () =>
                {
                    ScreenManager.Instance.GoToScreen(ScreenId.MyFaction, null, false);
                } };

            GameObject supPopUpCreateFaction = new PopUp.Builder(PopUpType.TwoButtons, "CreateFaction")
            .SetMessage(MLManager.GetString("warningCreateFaction"))
            .SetButtons(textsToButton, delegates)
            .Build();
        }

        public void SearchFaction()
        {
            ScreenManager.Instance.GoToScreen(ScreenId.SearchFaction, null, true);
        }
    }
}
