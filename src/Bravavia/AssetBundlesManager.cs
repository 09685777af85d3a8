/*
 * Looks up a named asset in an already loaded asset bundle, preferring the bundle built for the
 * active variant. Nothing is loaded on demand.
 */
using AssetBundles;
using UnityEngine;

namespace Bravavia
{
    public class AssetBundlesManager {
        public static T GetAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object {
            string m_Variants = string.Empty;
            if(AssetBundleManager.ActiveVariants.Length > 0)
                m_Variants = "." + AssetBundleManager.ActiveVariants.GetValue(0);
            string error = null;
            string error2 = null;
            // For example, with variant hd, bundle menu/sprites is tried as menu/sprites.hd first
            // and then as plain menu/sprites. Only the bundle name is lowercased, not the asset
            // name.
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName.ToLower() + m_Variants, out error2);
            if(!string.IsNullOrEmpty(error2) || bundle == null)
                bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName.ToLower(), out error);
            
            // Null comes back when neither bundle is loaded, the bundle has no references left, or
            // the bundle lacks the asset.
            if (string.IsNullOrEmpty(error) && bundle != null && bundle.m_ReferencedCount > 0 && bundle.m_AssetBundle.Contains(assetName)) {
                return bundle.m_AssetBundle.LoadAsset<T>(assetName);
            }

            return null;
        }

        public static T GetAsset<T>(string assetBundleName, int assetName) where T : UnityEngine.Object {
            return GetAsset<T>(assetBundleName, assetName.ToString());
        }
    }
}
