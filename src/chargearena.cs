/*
 * Loading screen that shows a random tip and background, starts loading the "Arena" scene
 * asynchronously, and copies its progress into the bar every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Bravavia;

public class ChargeArena : MonoBehaviour
{
    // UI
    [SerializeField]
    private Image progresBar;

    [SerializeField]
    private Text Tip1;

    [SerializeField]
    private Text Tip2;

    [SerializeField]
    private Image Fondo;

    AsyncOperation asyncOperation;

    void Awake()
    {
        // The integer overload excludes the maximum, so r1 runs 1 to 52.
        var r1 = UnityEngine.Random.Range(1,53);
        Tip1.text = MLManager.GetString("Tip"+r1.ToString());
        Fondo.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "LoadingBackground");
    }

    // Use this for initialization
    void Start()
    {
        asyncOperation = SceneManager.LoadSceneAsync("Arena");
    }

    // Update is called once per frame
    void Update()
    {
        // Relies on Start having created asyncOperation, which Unity ensures before the first
        // Update.
        progresBar.fillAmount = asyncOperation.progress;
    }
}
