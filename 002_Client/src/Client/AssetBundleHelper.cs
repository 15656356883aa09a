using UnityEngine;

namespace Client
{
    /// <summary>
    /// Loads text assets from the asset bundles: config files as text or bytes, and the
    /// localization tables.
    /// </summary>
    public static class AssetBundleHelper
    {
        public static TextAsset LoadTextAsset(string assetPath, AssetParameter parameter)
        {
            return AssetBundleManager.LoadAsset<TextAsset>(assetPath, parameter);
        }

        public static string LoadTextConfig(string assetPath, AssetParameter parameter)
        {
            return LoadTextAsset(assetPath, parameter).text;
        }

        public static byte[] LoadBinaryConfig(string assetPath, AssetParameter parameter)
        {
            return LoadTextAsset(assetPath, parameter).bytes;
        }

        internal static StringTable LoadStringTable(string assetPath, AssetParameter parameter)
        {
            return new StringTable(LoadTextConfig(assetPath, parameter));
        }
    }
}
