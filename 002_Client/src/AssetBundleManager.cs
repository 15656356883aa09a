/*
 * Maps asset paths to asset bundles and loads those bundles either from the app's Resources folder
 * or from the persistent data folder. Initailize picks a manifest by comparing the downloaded
 * version with the packaged AssetBundleEntry, then builds two lookups: bundle name to Bundle, and
 * extensionless asset path to Bundle. A load call looks up the Bundle by path, records one use in
 * the caller's AssetParameter, loads the bundle if it is not loaded yet, and then loads the asset
 * or scene. UnloadAssetbundle later subtracts the counts the parameter recorded and unloads a
 * bundle whose count drops to zero or below. LoadAsset and LoadAssets throw unless Initailize has
 * completed.
 */
using GameCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleManager
{
    /// <summary>
    /// Single shared instance; every static method reads and writes its dictionaries and flags.
    /// </summary>
    private static readonly AssetBundleManager s_instance = new AssetBundleManager();
    public static readonly string InPackageRootPath = Application.dataPath + "/Resources";
    public static readonly string InPackageSavePath = "/AssetBundle";
    /// <summary>
    /// Resolves to Application.dataPath + "/Resources/AssetBundle".
    /// </summary>
    public static readonly string InPackagePath = InPackageRootPath + InPackageSavePath;
    /// <summary>
    /// Keyed by bundle name; UnloadAssetbundle resolves the names recorded in an AssetParameter
    /// through this map.
    /// </summary>
    private Dictionary<string, Bundle> m_assetbundeNameDatas = new Dictionary<string, Bundle>();
    /// <summary>
    /// Keyed by each entry's RootWithOutExtension; all assets of one bundle point to the same
    /// Bundle instance.
    /// </summary>
    private Dictionary<string, Bundle> m_assetDatas = new Dictionary<string, Bundle>();
    private static AssetBundleEntry s_assetBundleEntry;
    /// <summary>
    /// Tells each bundle whether to load from Resources or from the persistent folder; FindActive
    /// searches it by name.
    /// </summary>
    private List<AssetBundleActive> m_allWhereResources;
    private bool m_isInitailizeOk;

    /// <summary>
    /// Loads the "AssetBundleEntry" asset once and caches it; a null result is not cached, so the
    /// next call tries the load again.
    /// </summary>
    private static AssetBundleEntry GetFromRes()
    {
        if (s_assetBundleEntry == null)
        {
            s_assetBundleEntry = Resources.Load<AssetBundleEntry>("AssetBundleEntry");
        }
        return s_assetBundleEntry;
    }

    /// <summary>
    /// Returns the newer of the downloaded version.txt and the packaged Ver. Example: downloaded 12
    /// and packaged 10 gives 12 with isInPack false; with both at 10 the packaged one wins and
    /// isInPack stays true. Without a packaged entry the result is the downloaded value, or null,
    /// with isInPack false. int.Parse throws on non-numeric text.
    /// </summary>
    internal static int? GetLocalVersion(out bool isInPack)
    {
        isInPack = true;
        string versionText = ObjectParseUtility.ReadText(AssetBundlePath + "version.txt");
        int? downloadedVersion = null;
        if (!string.IsNullOrEmpty(versionText))
        {
            downloadedVersion = int.Parse(versionText);
        }
        AssetBundleEntry fromRes = GetFromRes();
        if (fromRes == null)
        {
            isInPack = false;
            return downloadedVersion;
        }
        if (downloadedVersion != null)
        {
            if (downloadedVersion > fromRes.Ver)
            {
                isInPack = false;
                return downloadedVersion;
            }
        }
        return fromRes.Ver;
    }

    /// <summary>
    /// Builds the per-bundle version list. A downloaded list is merged over the packaged one with
    /// ignoreExtra false, so bundles that exist only in the download are kept. Without a download,
    /// each packaged entry is used as is.
    /// </summary>
    internal static AssetBundleFieMainfest GetLocalFileList()
    {
        string json = ObjectParseUtility.ReadText(AssetBundlePath + "AssetBundleFieMainfest.txt");
        AssetBundleFieMainfest downloadedManifest = null;
        if (!string.IsNullOrEmpty(json))
        {
            downloadedManifest = JsonUtility.FromJson<AssetBundleFieMainfest>(json);
        }
        AssetBundleEntry fromRes = GetFromRes();
        if (fromRes == null)
        {
            return downloadedManifest;
        }
        if (downloadedManifest != null)
        {
            AssetBundleFieMainfest packagedManifest = new AssetBundleFieMainfest {
                AssetBundleVers = fromRes.AssetBundleVers
            };
            return packagedManifest.Merge(downloadedManifest, false);
        }
        // New AssetBundleVer objects are built so that IsInpack can be set to true; that field is
        // not serialized and so never comes from the asset itself.
        return new AssetBundleFieMainfest { AssetBundleVers = fromRes.AssetBundleVers.Select<AssetBundleVer, AssetBundleVer>(delegate (AssetBundleVer s) {
            return new AssetBundleVer { IsInpack = true, Name = s.Name, Ver = s.Ver };
        }).ToArray<AssetBundleVer>() };
    }

    /// <summary>
    /// Fills both lookups from the manifest. A second call returns early once the flag is set.
    /// </summary>
    public static void Initailize(List<AssetBundleActive> allWhereResources = null)
    {
        if (EditorMode)
        {
            return;
        }
        if (s_instance.m_isInitailizeOk)
        {
            return;
        }
        // With no list passed in, every packaged bundle is marked to load from Resources.
        if (allWhereResources == null)
        {
            allWhereResources = GetFromRes().AssetBundleVers.Select<AssetBundleVer, AssetBundleActive>(delegate (AssetBundleVer s) {
                return new AssetBundleActive { InPackLoader = true, Name = s.Name };
            }).ToList<AssetBundleActive>();
            s_instance.m_isInitailizeOk = true;
        }
        s_instance.m_allWhereResources = allWhereResources;
        GameAssetBunldeManifest manifest = null;
        bool isInPack = false;
        // Only the out flag is used here. It decides which manifest describes the bundles.
        GetLocalVersion(out isInPack);
        AssetBundleEntry fromRes = GetFromRes();
        // The packaged manifest applies when the package version is at least as new as the
        // downloaded one. Otherwise GameAssetBunldeManifest.txt from the persistent folder is
        // parsed.
        if (isInPack)
        {
            manifest = new GameAssetBunldeManifest {
                AssetBundleEnums = GetFromRes().AssetBundleEnums
            };
        }
        else
        {
            string manifestJson = ObjectParseUtility.ReadText(AssetBundlePath + "GameAssetBunldeManifest.txt");
            if (!string.IsNullOrEmpty(manifestJson))
            {
                manifest = JsonUtility.FromJson<GameAssetBunldeManifest>(manifestJson);
            }
        }
        if (manifest == null)
        {
            throw new ArgumentException("m_gameAssetBunldeManifest == null");
        }
        if (allWhereResources == null)
        {
            throw new ArgumentException("allWhereResources == null");
        }
        // memo records each bundle name already grouped, so each name gets exactly one Bundle
        // holding all of its entries.
        List<string> memo = new List<string>();
        foreach (AssetBundleEnum @enum in manifest.AssetBundleEnums)
        {
            if (!memo.Contains(@enum.AssetBundleName))
            {
                memo.Add(@enum.AssetBundleName);
                AssetBundleEnum[] assetBundleEnums = manifest.AssetBundleEnums.Where<AssetBundleEnum>(delegate (AssetBundleEnum s) {
                    return s.AssetBundleName == @enum.AssetBundleName;
                }).ToArray<AssetBundleEnum>();
                Bundle bundle = new Bundle(assetBundleEnums);
                // Dictionary.Add throws if a bundle name is already present.
                s_instance.m_assetbundeNameDatas.Add(@enum.AssetBundleName, bundle);
                foreach (AssetBundleEnum bundleEnum in assetBundleEnums)
                {
                    // If the same asset path is listed twice, initialisation stops with an
                    // exception.
                    if (s_instance.m_assetDatas.ContainsKey(bundleEnum.RootWithOutExtension))
                    {
                        throw new ArgumentNullException(bundleEnum.RootWithOutExtension + " has exist!");
                    }
                    s_instance.m_assetDatas.Add(bundleEnum.RootWithOutExtension, bundle);
                }
            }
        }
        s_instance.m_isInitailizeOk = true;
    }

    /// <summary>
    /// Returns null for a name that is not in the list; Bundle.LoadBundle dereferences the result,
    /// so every bundle in the manifest needs an entry here.
    /// </summary>
    public AssetBundleActive FindActive(string assetBundleName)
    {
        return this.m_allWhereResources.FirstOrDefault<AssetBundleActive>(delegate (AssetBundleActive s) {
            return s.Name == assetBundleName;
        });
    }

    /// <summary>
    /// Bundle.LoadAssets ignores the file path and returns every asset of type T in the bundle that
    /// owns assetPath. The path is lowercased before the lookup.
    /// </summary>
    public static T[] LoadAssets<T>(string assetPath, AssetParameter parameter) where T: UnityEngine.Object
    {
        T[] assets = null;
        string str = string.Empty;
        if (!EditorMode)
        {
            if (!s_instance.m_isInitailizeOk)
            {
                throw new ArgumentException("assetbundlemgr need initailize");
            }
            str = assetPath.ToLower();
            // The callback runs synchronously inside LoadAssetBundle, so assets is already set
            // when the null check below runs.
            LoadAssetBundle(str, parameter, delegate (Bundle bundle, string filePath) {
                assets = bundle.LoadAssets<T>(filePath);
            });
        }
        if (assets == null)
        {
            throw new ArgumentException("canot find asset[] at path:" + str);
        }
        return assets;
    }

    /// <summary>
    /// Lowercases the path, loads the owning bundle synchronously if needed, records the use in
    /// parameter and returns the single matching asset; throws if the lookup or the load yields
    /// nothing.
    /// </summary>
    public static T LoadAsset<T>(string assetPath, AssetParameter parameter) where T: UnityEngine.Object
    {
        T asset = default(T);
        string lowerPath = string.Empty;
        if (!EditorMode)
        {
            if (!s_instance.m_isInitailizeOk)
            {
                throw new ArgumentException("assetbundlemgr need initailize");
            }
            lowerPath = assetPath.ToLower();
            LoadAssetBundle(lowerPath, parameter, delegate (Bundle bundle, string filePath) {
                asset = bundle.LoadAsset<T>(filePath);
            });
        }
        if (asset == null)
        {
            throw new ArgumentException("canot find asset at path:" + assetPath);
        }
        return asset;
    }

    /// <summary>
    /// Unlike the asset loaders, this method does not lowercase the path, so it must match the key
    /// exactly. After the bundle loads, the same path string is passed to SceneManager.LoadScene as
    /// the scene name.
    /// </summary>
    public static void LoadScene(string assetPath, AssetParameter parameter)
    {
        if (!EditorMode)
        {
            LoadAssetBundle(assetPath, parameter, delegate (Bundle bundle, string fileName) {
                SceneManager.LoadScene(fileName);
            });
        }
    }

    /// <summary>
    /// Starts an asynchronous load of the bundle that owns assetPath and returns a handle to poll;
    /// same behaviour as LoadSceneBundleSync.
    /// </summary>
    public static IAsyncLoad LoadAssetBundleSync(string assetPath, AssetParameter parameter)
    {
        if (EditorMode)
        {
            throw new ArgumentNullException("No result LoadSceneBundleSync");
        }
        return LoadSyncAssetBundle(assetPath, parameter);
    }

    /// <summary>
    /// Takes no AssetParameter and does not check initialisation. The owning bundle must already
    /// hold a loaded AssetBundle, such as one set by a finished AssetBundleAsyncLoad after its
    /// Update has run, because Bundle.LoadAssetSync reads it directly.
    /// </summary>
    public static IAsyncLoad LoadAssetSync(string assetPath)
    {
        assetPath = assetPath.ToLower();
        Bundle bundle = null;
        if (!s_instance.m_assetDatas.TryGetValue(assetPath, out bundle))
        {
            throw new KeyNotFoundException(string.Format("{0} can't be found by key", assetPath));
        }
        return new AssetLoadAsyncLoad(bundle.LoadAssetSync(assetPath));
    }

    public static IAsyncLoad LoadSceneBundleSync(string assetPath, AssetParameter parameter)
    {
        if (EditorMode)
        {
            throw new ArgumentNullException("No result LoadSceneBundleSync");
        }
        return LoadSyncAssetBundle(assetPath, parameter);
    }

    /// <summary>
    /// Loads a scene by name with no bundle bookkeeping; a scene stored in a bundle needs that
    /// bundle loaded first.
    /// </summary>
    public static IAsyncLoad LoadSceneSync(string scName)
    {
        return new AssetLoadAsyncLoad(SceneManager.LoadSceneAsync(scName));
    }

    /// <summary>
    /// Order: find the Bundle, record the use in parameter, make sure the bundle is loaded, then
    /// run the action with the same path.
    /// </summary>
    private static void LoadAssetBundle(string assetPath, AssetParameter parameter, Action<Bundle, string> action)
    {
        Bundle bundle = null;
        if (!s_instance.m_assetDatas.TryGetValue(assetPath, out bundle))
        {
            throw new KeyNotFoundException(string.Format("{0} can't be found by key", assetPath));
        }
        parameter.Apply(bundle.AssetBundleName);
        bundle.LoadBundle(assetPath);
        action(bundle, assetPath);
    }

    /// <summary>
    /// Lowercases the path, records the use, and wraps the request from Bundle.LoadBundleAsync.
    /// That request is null if the bundle is already loaded or already loading.
    /// </summary>
    private static IAsyncLoad LoadSyncAssetBundle(string assetPath, AssetParameter parameter)
    {
        assetPath = assetPath.ToLower();
        Bundle bundle = null;
        if (!s_instance.m_assetDatas.TryGetValue(assetPath, out bundle))
        {
            throw new KeyNotFoundException(string.Format("{0} can't be found by key", assetPath));
        }
        parameter.Apply(bundle.AssetBundleName);
        return new AssetBundleAsyncLoad(bundle.LoadBundleAsync(assetPath), bundle);
    }

    /// <summary>
    /// Subtracts each recorded count from its Bundle. Example: a parameter used three times on one
    /// bundle subtracts 3, so a bundle whose count was 3 from three LoadAsset calls unloads. An
    /// unknown bundle name makes the dictionary indexer throw.
    /// </summary>
    public static void UnloadAssetbundle(AssetParameter parameter)
    {
        foreach (KeyValuePair<string, int> pair in parameter.AssetBundleRef)
        {
            Bundle bundle = s_instance.m_assetbundeNameDatas[pair.Key];
            bundle.UnloadAssetbundle(pair.Value);
        }
    }

    /// <summary>
    /// Ends with a slash so file names can be appended directly.
    /// </summary>
    private static string AssetBundlePath
    {
        get
        {
            return (Application.persistentDataPath + "/AssetBundle/");
        }
    }

    /// <summary>
    /// The getter returns false whatever the setter stored in PlayerPrefs, so every EditorMode
    /// check in this class takes the bundle path.
    /// </summary>
    public static bool EditorMode
    {
        get
        {
            return false;
        }
        set
        {
            PlayerPrefs.SetInt("AssetBundle.check.EdiorMode", value ? 1 : 0);
        }
    }

    /// <summary>
    /// One asset bundle together with its manifest entries, a use count and a load stage.
    /// m_assetBundleEnums always has at least one entry, the one that started its group, and [0]
    /// supplies the bundle name.
    /// </summary>
    public class Bundle
    {
        private AssetBundle m_assetbundle;
        private AssetBundleEnum[] m_assetBundleEnums;
        private int m_refCount;
        private AssetBundleManager.Stage m_stage;

        public Bundle(AssetBundleEnum[] assetBundleEnums)
        {
            this.m_assetBundleEnums = assetBundleEnums;
            this.m_stage = AssetBundleManager.Stage.NotLoaded;
        }

        public T LoadAsset<T>(string filePath) where T: UnityEngine.Object
        {
            this.m_refCount++;
            // Single maps the extensionless key to the full Root name and throws if zero or
            // several entries match; m_assetbundle must already be loaded.
            string assetBundleManagerAssetName = this.m_assetBundleEnums.Single<AssetBundleEnum>(a => a.RootWithOutExtension == filePath).Root;
            return this.m_assetbundle.LoadAsset<T>(assetBundleManagerAssetName);
        }

        public AssetBundleRequest LoadAssetSync(string filePath)
        {
            this.m_refCount++;
            string assetBundleManagerAssetName = this.m_assetBundleEnums.Single<AssetBundleEnum>(a => a.RootWithOutExtension == filePath).Root;
            return this.m_assetbundle.LoadAssetAsync(assetBundleManagerAssetName);
        }

        /// <summary>
        /// Adds one to the use count for each returned asset, not one per call.
        /// </summary>
        internal T[] LoadAssets<T>(string filePath) where T: UnityEngine.Object
        {
            T[] objArray = this.m_assetbundle.LoadAllAssets<T>();
            this.m_refCount += objArray.Length;
            return objArray;
        }

        /// <summary>
        /// Only the first bundle assigned is kept; later calls are ignored until UnloadBundle
        /// clears it.
        /// </summary>
        internal void SetAssetBundle(AssetBundle assetBundle)
        {
            if (this.m_assetbundle == null)
            {
                this.m_assetbundle = assetBundle;
                this.m_stage = AssetBundleManager.Stage.Loaded;
            }
        }

        /// <summary>
        /// Unload(false) leaves assets already taken from the bundle alive. The count and stage are
        /// reset so that the next load reads the bundle again.
        /// </summary>
        internal void UnloadBundle()
        {
            this.m_refCount = 0;
            if (this.m_assetbundle != null)
            {
                this.m_assetbundle.Unload(false);
            }
            this.m_stage = AssetBundleManager.Stage.NotLoaded;
            this.m_assetbundle = null;
            GC.Collect();
        }

        /// <summary>
        /// Does nothing unless the bundle is not loaded. Resources-backed bundles are read as
        /// TextAsset bytes from "AssetBundle/&lt;name&gt;"; others come from
        /// "&lt;persistent&gt;/AssetBundle/&lt;name&gt;.bytes".
        /// </summary>
        public void LoadBundle(string fileName)
        {
            if (this.m_stage == AssetBundleManager.Stage.NotLoaded)
            {
                if (AssetBundleManager.s_instance.FindActive(this.m_assetBundleEnums[0].AssetBundleName).InPackLoader)
                {
                    TextAsset asset = Resources.Load<TextAsset>("AssetBundle/" + this.m_assetBundleEnums[0].AssetBundleName);
                    if (asset == null)
                    {
                        throw new ArgumentException(string.Format("No such as assetbundle {0}", this.m_assetBundleEnums[0].AssetBundleName));
                    }
                    this.SetAssetBundle(AssetBundle.LoadFromMemory(asset.bytes));
                }
                else
                {
                    this.SetAssetBundle(AssetBundle.LoadFromFile(AssetBundleManager.AssetBundlePath + this.m_assetBundleEnums[0].AssetBundleNameWithExtension));
                }
            }
        }

        /// <summary>
        /// The stage becomes Loaded as soon as the request starts, so a second call returns null
        /// instead of starting a second load. The AssetBundle itself is attached only when
        /// AssetBundleAsyncLoad.Update sees the request done.
        /// </summary>
        public AssetBundleCreateRequest LoadBundleAsync(string fileName)
        {
            if (this.m_stage != AssetBundleManager.Stage.NotLoaded)
            {
                return null;
            }
            if (AssetBundleManager.s_instance.FindActive(this.m_assetBundleEnums[0].AssetBundleName).InPackLoader)
            {
                TextAsset asset = Resources.Load<TextAsset>("AssetBundle/" + this.m_assetBundleEnums[0].AssetBundleName);
                if (asset == null)
                {
                    throw new ArgumentException(string.Format("No such as assetbundle {0}", this.m_assetBundleEnums[0].AssetBundleName));
                }
                this.m_stage = AssetBundleManager.Stage.Loaded;
                return AssetBundle.LoadFromMemoryAsync(asset.bytes);
            }
            this.m_stage = AssetBundleManager.Stage.Loaded;
            return AssetBundle.LoadFromFileAsync(AssetBundleManager.AssetBundlePath + this.m_assetBundleEnums[0].AssetBundleNameWithExtension);
        }

        /// <summary>
        /// Uses &lt;= 0 so that subtracting more than the current count still unloads the bundle.
        /// </summary>
        public void UnloadAssetbundle(int count)
        {
            this.m_refCount -= count;
            if (this.m_refCount <= 0)
            {
                this.UnloadBundle();
            }
        }

        public string AssetBundleName
        {
            get
            {
                return this.m_assetBundleEnums[0].AssetBundleName;
            }
        }
    }

    private enum Stage
    {
        NotLoaded,
        Loaded
    }
}
