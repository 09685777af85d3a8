using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    /// <summary>
    /// Start of the Splash scene: loads the asset bundles, then opens the loading scene that leads
    /// to the login or the menu.
    /// </summary>
    public class Splash : MonoBehaviour
    {
        IEnumerator Start()
        {
            yield return StartCoroutine(GetComponent<AssetBundlesLoader>().StartDownload());
            SceneManager.LoadScene("ToMenu");
        }
    }
}
