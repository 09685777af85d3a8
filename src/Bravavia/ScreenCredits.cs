/*
 * Shows a two-page credits screen that one arrow button flips between the two pages. While the
 * screen is shown it swaps in a credits background and hides the static bar, and finalizing
 * restores both. Start shows the first page, and each flip rotates the arrow by 180 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    public class ScreenCredits : Screen
    {
        [SerializeField] private GameObject firstScreen;
        [SerializeField] private GameObject secondScreen;
        [SerializeField] private Image background;
        [SerializeField] private Button goForwards;

        /// <summary>
        /// True means the next movePages call shows the first page; after Start it is false.
        /// </summary>
        private bool isInFirstPage;

        void Start() 
        {
            isInFirstPage = true;
            // Cancels the turn made by creditsPreviousPage, so on the first page the arrow ends at
            // 0 degrees and on the second at 180.
            goForwards.GetComponent<Image>().transform.Rotate(0,0,180);
            movePages();
        }

        protected override void CustomInitialize()
        {
        background.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "CreditsBackground");
        StaticBar.Instance.gameObject.SetActive(false);
        
        }
        protected override void CustomFinalize()
        {
        background.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Background01");
        StaticBar.Instance.gameObject.SetActive(true);
        }

        public void movePages() {
            Debug.Log("isInFirstPage " + isInFirstPage);
            if (isInFirstPage == true) {
                creditsPreviousPage();
            } else {
                creditsNextPage();
            }
            // Flipped after every call, so presses alternate between the two pages.
            isInFirstPage = !isInFirstPage;
        }

        public void creditsNextPage() {
            firstScreen.SetActive(false);
            secondScreen.SetActive(true);
            goForwards.GetComponent<Image>().transform.Rotate(0,0,180);

        }
        public void creditsPreviousPage() {
            firstScreen.SetActive(true);
            secondScreen.SetActive(false);
             goForwards.GetComponent<Image>().transform.Rotate(0,0,180);
        }
    }
}
