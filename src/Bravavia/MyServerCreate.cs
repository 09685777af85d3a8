/*
 * Sets up the server-creation screen's localized title and its sprites loaded from asset bundles,
 * and sends the free-server choice on to the server map screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class MyServerCreate : Screen
    {
        [SerializeField] Text title_text;
        [SerializeField] Image theCanvas;

        [SerializeField] Button freeServer_btn;
        [SerializeField] Button premiumServer_btn;
        SpriteState state;

        private void Start()
        {
            title_text.text = MLManager.GetString("CreateServer");

            theCanvas.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Panel3");

            freeServer_btn.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBShortInactive");
            premiumServer_btn.image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBShortInactive");

            // SpriteState is a struct, so each button gets its own copy, holding only the pressed
            // sprite; the other transition sprites stay unset.
            state.pressedSprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonBShortActive");
            freeServer_btn.GetComponent<Button>().spriteState = state;
            premiumServer_btn.GetComponent<Button>().spriteState = state;
        } 
        public void CreateFreeServer()
        {
            // Plays the button sound before switching to the map screen where deployment happens.
            SoundGUIManager.Instance.playButtonAudio();
            ScreenManager.Instance.GoToScreen(ScreenId.MyServerMap);
        }
    }
}
