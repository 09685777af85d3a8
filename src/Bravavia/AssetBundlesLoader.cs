/*
 * Downloads the game's asset bundles at startup and registers them with AssetBundleManager.
 * StartDownload runs Initialize as a coroutine and sets the static flags around it. Initialize
 * picks the download URL and loads the manifest. It then reads settings from the jsons bundle to
 * choose an fhd, hd or sd variant, sizes every matching bundle with HEAD requests into Total and
 * assetBundlesLength, and loads those bundles one by one. LoadAllAssetBundles later reloads the
 * same set through any live instance. The static fields are shared with other screens, such as the
 * loading bar in ToMainMenu.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Bravavia.Serializable;
using System.Collections.Generic;
using System.Net;

namespace Bravavia
{
    public class AssetBundlesLoader : MonoBehaviour {
        public static bool IsInitialized = false;
        public static bool AssetBundlesLoaded = false;
        public static float Total = 0;
        public static float Progress = 0;
        public static Dictionary<string, float> assetBundlesLength = new Dictionary<string, float>();


        /// <summary>
        /// IsInitialized is set before Initialize starts. AssetBundlesLoaded is set once it
        /// returns, even when it stops early after a null load request.
        /// </summary>
        public IEnumerator StartDownload() {
            IsInitialized = true;
            yield return StartCoroutine(Initialize());
            AssetBundlesLoaded = true;
        }

        public IEnumerator Initialize() {
            // Keeps this object, and the coroutines it runs, alive across scene loads.
            DontDestroyOnLoad(gameObject);
            // Determine the location of the AssetBundles.
            if(AssetBundleManager.isAssetPathReachable(SFSManager.assetBundlesUrl + Application.version))
                AssetBundleManager.SetSourceAssetBundleURL(SFSManager.assetBundlesUrl + Application.version);
            else
                AssetBundleManager.SetSourceAssetBundleURL(SFSManager.assetBundlesUrl);

            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            AssetBundleManager.logMode = AssetBundleManager.LogMode.All;

            // The manifest must be loaded before the bundle hashes, the bundle list and
            // BaseDownloadingURL below are used.
            var requestManifest = AssetBundleManager.Initialize();

            if (requestManifest != null)
                yield return StartCoroutine(requestManifest);
            string url = AssetBundleManager.BaseDownloadingURL + "jsons";
            // Passing the manifest hash lets Unity reuse a cached copy of the jsons bundle while
            // its hash is unchanged, and download it again otherwise.
            WWW download = WWW.LoadFromCacheOrDownload(url, AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash("jsons"), 0);
            yield return StartCoroutine(download);
            LoadedAssetBundle assetBundle = null;
            if (string.IsNullOrEmpty(download.error) && download.assetBundle != null) {
                var jsonAssets = download.assetBundle;
                assetBundle = new LoadedAssetBundle(download.assetBundle);
                // Registering the bundle under the plain name jsons lets
                // AssetBundlesManager.GetAsset find settings.json in the next statement.
                AssetBundleManager.m_LoadedAssetBundles.Add("jsons", assetBundle);
                
                Serializable.Settings settings = JsonConvert.DeserializeObject<Serializable.Settings>(AssetBundlesManager.GetAsset<TextAsset>("jsons", "settings.json").text);
                var height = UnityEngine.Screen.currentResolution.height;
                var systemMemorySize = SystemInfo.systemMemorySize;
                var platformName = Utility.GetPlatformName();
                var platformSettings = platformName.Equals("iOS") ? settings.iosSettings : settings.androidSettings;

                
                // A tier is chosen only when both screen height and system RAM reach its
                // thresholds. For example, a device that meets the hd height but not the hd RAM
                // falls to sd. The chosen name overwrites slot 0 of ActiveVariants, which the
                // bundle filters below read.
                if(height >= platformSettings.fhd.height && systemMemorySize >= platformSettings.fhd.ram) {
                    AssetBundleManager.ActiveVariants.SetValue("fhd", 0);
                    Debug.Log("Full Hd Screen found");
                }
                else if(height >= platformSettings.hd.height && systemMemorySize >= platformSettings.hd.ram) {
                    AssetBundleManager.ActiveVariants.SetValue("hd", 0);
                    Debug.Log("HD Screen found");
                }
                else {
                    AssetBundleManager.ActiveVariants.SetValue("sd", 0);
                    Debug.Log("SD Screen found");
                }
            }
            else
                Debug.Log("assetBundle setting error-->");
            
            // Bundle names that contain a dot count as variants and are skipped unless they
            // contain the active variant. With hd, a name ending .hd is kept, one ending .fhd is
            // skipped, and a name with no dot is always kept.
            foreach(var bundle in AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles()) {
                if(bundle.Contains(".") && !bundle.Contains("." + AssetBundleManager.ActiveVariants.GetValue(0).ToString()))
                    continue;
                
                // Each HEAD request blocks until the server answers and reads only the content
                // length. That length is added to Total and stored under the full URL; Add needs
                // each URL key to be new in the dictionary.
                WebRequest webRequest = WebRequest.Create(AssetBundleManager.BaseDownloadingURL + bundle);
                webRequest.Method = "HEAD";
                float length;
                using (var webResponse = webRequest.GetResponse())
                {
                    float.TryParse(webResponse.ContentLength.ToString(), out length);
                }
                Total += length;
                
                assetBundlesLength.Add(AssetBundleManager.BaseDownloadingURL + bundle, length);
            }
            
            foreach(var bundle in AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles()) {
                if(bundle.Contains(".") && !bundle.Contains("." + AssetBundleManager.ActiveVariants.GetValue(0).ToString()))
                    continue;
                    
                // Bundles load one after another. A null request ends the whole coroutine, so
                // later bundles are left unloaded.
                var requestAssetBundle = AssetBundleManager.LoadAssetBundleAsync(bundle);

                if (requestAssetBundle == null)
                    yield break;

                yield return StartCoroutine(requestAssetBundle);
            }
        }

        public static IEnumerator LoadAllAssetBundles() {
            // A static method cannot start coroutines itself, so this borrows a live loader. If
            // none exists, nothing is loaded and Progress is left untouched.
            var instance = FindObjectOfType<AssetBundlesLoader>();
            if(instance != null) {
                Progress = 0;
                foreach(var bundle in AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles()) {
                    if(bundle.Contains(".") && !bundle.Contains("." + AssetBundleManager.ActiveVariants.GetValue(0).ToString()))
                        continue;
                    string error;
                    var loadedBundle = AssetBundleManager.GetLoadedAssetBundle(bundle.ToLower(), out error);
                    
                    var requestAssetBundle = AssetBundleManager.LoadAssetBundleAsync(bundle);
                    if (requestAssetBundle == null)
                        yield break;
                    yield return instance.StartCoroutine(requestAssetBundle);
                }
            }
        }
    }
}
