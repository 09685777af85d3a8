/*
 * Debug screen for pointing asset bundle downloads at a typed host. The entry becomes an HTTP URL
 * on port 8080 with the AssetBundles path and is stored on SFSManager when it parses, then the
 * Splash scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bravavia
{
    
    public class SelectUrlDebug : MonoBehaviour {


        string debugUrl = "insert url";

        void OnGUI()
        {
            // The field accepts at most 25 characters.
            debugUrl = GUI.TextField(new Rect(10, 10, 500, 80), debugUrl, 25);



            if (GUI.Button(new Rect(10, 90, 500, 80), "Enter"))
            {

                debugUrl = "http://" + debugUrl + ":8080/AssetBundles/";

                System.Uri uri;
                bool isValidUri = System.Uri.TryCreate(debugUrl, System.UriKind.Absolute, out uri) && uri.Scheme == System.Uri.UriSchemeHttp;


                if (isValidUri)
                {
                    Debug.Log("Valid url");
                    SFSManager.assetBundlesUrl = debugUrl;

                }
                else
                {
                    Debug.Log("Invalid url " + debugUrl);
                }


                // Splash loads whether or not the URL was accepted; a rejected URL leaves the
                // earlier asset bundle URL in place.
                SceneManager.LoadScene("Splash");
            }
        }
    }
}
