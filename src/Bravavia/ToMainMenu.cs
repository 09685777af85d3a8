/*
 * Loading screen that shows a random localized tip and a background. It starts loading the Menu
 * scene when the main connection is up, or the Login scene otherwise, and fills a progress bar
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    public class ToMainMenu : MonoBehaviour {
        [SerializeField] Image progresBar;
        [SerializeField] Image Fondo;
        [SerializeField] Text tip;

        AsyncOperation sceneChargingOperation;
        private bool sceneCharging;
        private string scene;
        void Awake ()
        {
            // Random.Range with int arguments excludes the upper bound, so any of Tip1 to Tip52
            // can be chosen.
            int tipRandom = Random.Range(1,53);
            
            tip.text = MLManager.GetString($"Tip{tipRandom.ToString()}");
            
            Fondo.sprite=AssetBundlesManager.GetAsset<Sprite>("general/sprites", "LoadingBackground");
            scene = SFSManager.Instance.MainConnection != null && SFSManager.Instance.MainConnection.IsConnected ? "Menu" : "Login";
            sceneChargingOperation = SceneManager.LoadSceneAsync(scene);
            sceneCharging = true;
        }
        void Start() {
            Time.timeScale = 1;
            Debug.Log("No recharge Assetssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssssss");
        }
        void Update()
        {
            var sceneProgress = sceneChargingOperation != null ? sceneChargingOperation.progress : 0.0f;
            // The fill adds scene progress to the loader's shared Progress and divides by 1 +
            // Total. With Total and Progress both 0, a half-loaded scene gives 0.5 / 1 = 0.5.
            progresBar.fillAmount = (sceneProgress + AssetBundlesLoader.Progress) / (1 + AssetBundlesLoader.Total);
        }
    }
}
