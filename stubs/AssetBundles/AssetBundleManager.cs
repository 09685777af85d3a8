// Stand-in for the AssetBundleManager sample (namespace AssetBundles) with the additions the game
// calls: bundles are read through WWW from the source address, one file per bundle; the file
// "manifest" lists the bundles. AssetBundlesLoader.Progress grows by each bundle's size as it loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }

    public class Utility
    {
        public static string GetPlatformName() { return "Android"; }
    }

    public class AssetBundleManager : MonoBehaviour
    {
        public enum LogMode { All, JustErrors }

        public static LogMode logMode = LogMode.All;
        public static string BaseDownloadingURL { get; set; } = "";
        public static string[] ActiveVariants { get; set; } = { "" };
        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }
        public static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath.EndsWith("/") ? absolutePath : absolutePath + "/";
        }

        /// <summary>True when the address answers: a folder that exists, or an address that answers a HEAD request.</summary>
        public static bool isAssetPathReachable(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return Directory.Exists(uri.LocalPath);
                var request = WebRequest.Create(uri);
                request.Method = "HEAD";
                using (request.GetResponse()) return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Reads the manifest; returns null, as the manifest is read at once.</summary>
        public static IEnumerator Initialize()
        {
            var www = new WWW(BaseDownloadingURL + "manifest");
            if (www.error != null) throw new InvalidOperationException("No asset bundle manifest at " + BaseDownloadingURL + ": " + www.error);
            AssetBundleManifestObject = new AssetBundleManifest { name = "AssetBundleManifest" };
            AssetBundleManifestObject.bundles = www.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            return null;
        }

        /// <summary>
        /// The game's loader (Bravavia.AssetBundlesLoader, in the game's assembly, which this one
        /// can't reference) counts the loaded bytes in Progress against the sizes it measured.
        /// </summary>
        static void AddProgress(string url)
        {
            var loader = Type.GetType("Bravavia.AssetBundlesLoader, Game");
            if (loader == null) return;
            var lengths = (Dictionary<string, float>)loader.GetField("assetBundlesLength").GetValue(null);
            var progress = loader.GetField("Progress");
            if (lengths.TryGetValue(url, out var length)) progress.SetValue(null, (float)progress.GetValue(null) + length);
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle)) { error = null; return bundle; }
            error = "Asset bundle " + assetBundleName + " is not loaded";
            return null;
        }

        /// <summary>Loads a bundle, or adds a reference when it is loaded already.</summary>
        public static IEnumerator LoadAssetBundleAsync(string assetBundleName)
        {
            if (AssetBundleManifestObject == null) return null;
            return Load(assetBundleName.ToLower());
        }

        static IEnumerator Load(string assetBundleName)
        {
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out var loaded))
            {
                loaded.m_ReferencedCount++;
                AddProgress(BaseDownloadingURL + assetBundleName);
                yield break;
            }
            string url = BaseDownloadingURL + assetBundleName;
            var www = WWW.LoadFromCacheOrDownload(url, AssetBundleManifestObject.GetAssetBundleHash(assetBundleName), 0);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("Failed downloading bundle " + assetBundleName + ": " + www.error);
                yield break;
            }
            m_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(www.assetBundle);
            AddProgress(url);
            if (logMode == LogMode.All) Debug.Log("Loaded asset bundle " + assetBundleName);
        }
    }
}
