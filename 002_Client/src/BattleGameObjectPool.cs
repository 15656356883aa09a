/*
 * Keeps one persistent pool of battle scene objects, whose prefabs are loaded through
 * AssetBundleManager and whose instances are reused. Create builds the instance once, with an
 * inactive "Cache" child. It then starts a coroutine that creates each preload entry's instances
 * one per fixed-update step, so PreloadedProgress and PreloadedOk can report how far it has got.
 * Get pops an instance cached under the key "assetName(Clone)", or instantiates a new one and
 * records its instance ID against that key. Return uses that recorded ID to push the object back
 * on its key's stack and park it under Cache. Live objects default to the Root object, which
 * exists only after ResetPool has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class BattleGameObjectPool : MonoBehaviour 
{
    /// <summary>
    /// One preload entry: the asset to load and how many instances to create ahead of use.
    /// </summary>
    public class PreloadingAsset
    {
        public string AssetName;
        public int PreloadingNum;
        public PreloadingAsset(string assetName,int preloadingNum)
        {
            AssetName = assetName;
            PreloadingNum = preloadingNum;
        }
    }
    /// <summary>
    /// Single shared instance; Create builds it only while this is null, and Destroy sets it back
    /// to null.
    /// </summary>
    static BattleGameObjectPool s_instance;
    Dictionary<string, Object> m_prefabPool = new Dictionary<string, Object>();
    /// <summary>
    /// Idle instances per key, fed by preloading and by Return, and drained by Get.
    /// </summary>
    Dictionary<string, Stack<Object>> m_gameObjectPool = new Dictionary<string, Stack<Object>>();
    
    /// <summary>
    /// Maps each instance ID this pool created to its key; Return depends on this to find the right
    /// stack.
    /// </summary>
    Dictionary<int, string> m_gameObjectPoolKey = new Dictionary<int, string>();
    GameObject m_rootGameObject;
    GameObject m_cacheGameObject;
    AssetParameter m_assetParameter;
    List<PreloadingAsset> m_preloadingAssets;

    int m_countPreloadedNum;
    float m_preloadedNum;
    bool m_preloadedOk;
    
    public static BattleGameObjectPool Create(AssetParameter assetParameter = null, List<PreloadingAsset> preloadingAssets = null)
    {
        if (s_instance == null)
        {
            s_instance = new GameObject("BattleGameObjectPool").AddComponent<BattleGameObjectPool>();
            s_instance.m_cacheGameObject = new GameObject("Cache");
            s_instance.m_cacheGameObject.transform.SetParent(s_instance.transform);
            s_instance.m_cacheGameObject.SetActive(false);
            s_instance.m_assetParameter = assetParameter;
            s_instance.m_preloadingAssets = preloadingAssets;
            // Total number of preload instances, used as the divisor for progress; for example,
            // entries of 3 and 5 give 8.
            s_instance.m_countPreloadedNum = preloadingAssets.Sum(p =>p.PreloadingNum);
            s_instance.StartPreloading();
        }
        // Any call with a null asset parameter, including later calls on an existing instance,
        // rebuilds Root and destroys whatever is parented under the old one.
        if (assetParameter == null)
        {
            s_instance.ResetPool();
        }
        return s_instance;
    }

    private void Awake()
    {
        // Keeps the pool, and the Cache child with its parked instances, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    void StartPreloading()
    {
        StartCoroutine(Preloading());
    }
    IEnumerator Preloading()
    {
        foreach (var item in m_preloadingAssets)
        {
            // Waiting one fixed step before each load and each instantiation spreads the work over
            // many frames instead of stalling one.
            yield return new WaitForFixedUpdate();
            string key = item.AssetName + "(Clone)";
            m_prefabPool.Add(key, AssetBundleManager.LoadAsset<GameObject>(item.AssetName, m_assetParameter));
            for (int i = 0; i < item.PreloadingNum; i++)
            {
                yield return new WaitForFixedUpdate();
                // Instances are created under the inactive Cache, so they stay hidden until Get
                // moves them elsewhere.
                Object go = GameObject.Instantiate(m_prefabPool[key], m_cacheGameObject.transform);
                if (!m_gameObjectPool.ContainsKey(key))
                {
                    m_gameObjectPool.Add(key, new Stack<Object>());
                }
                m_gameObjectPool[key].Push(go);
                go.name = key;
                // Registering the instance ID is what later lets Return accept this object.
                m_gameObjectPoolKey.Add(go.GetInstanceID(), key);
                // Counts finished instances; with 8 planned, 2 done gives a progress of 0.25.
                m_preloadedNum++;
            }
        }
        m_preloadedOk = true;
    }
    public Object Get(string assetName, Transform parent = null)
    {
        // Root is created only by ResetPool, so a null parent relies on ResetPool having run
        // first.
        if (parent == null)
            parent = m_rootGameObject.transform;
        string key = assetName + "(Clone)";
        Object go;
        if (m_prefabPool.ContainsKey(key) && m_gameObjectPool.ContainsKey(key) && m_gameObjectPool[key].Count > 0)
        {
            // A reused instance keeps its ID registration from when it was created, so only new
            // instances are registered below.
            go = m_gameObjectPool[key].Pop();
            (go as GameObject).transform.SetParent(parent);
        }
        else
        {
            if (!m_prefabPool.ContainsKey(key))
            {
                // Prefabs are loaded lazily on first request and kept under the same key that
                // preloading uses.
                m_prefabPool.Add(key, AssetBundleManager.LoadAsset<GameObject>(assetName, m_assetParameter));
            }
            go = GameObject.Instantiate(m_prefabPool[key],parent);
            go.name = key;
            m_gameObjectPoolKey.Add(go.GetInstanceID(), key);
        }
        return go;
    }
    public Object Return(GameObject go, Transform parent = null)
    {
        if (go == null) return null;
        if (parent == null)
        {
            parent = m_cacheGameObject.transform;
        }

        int key = go.GetInstanceID();
        if (!m_gameObjectPoolKey.ContainsKey(key))
        {
            // Objects this pool never created are refused with an exception rather than being
            // pooled.
            throw new System.Exception("GameObjectPool has Unknow " + key);
        }
        string assetName = m_gameObjectPoolKey[key];
        if (!m_gameObjectPool.ContainsKey(assetName))
        {
            m_gameObjectPool.Add(assetName, new Stack<Object>());
        }
        m_gameObjectPool[assetName].Push(go);
        // The default parent is the inactive Cache, which hides the object without changing its
        // own active flag.
        go.transform.SetParent(parent);
        return go;
    }

    internal void ResetPool()
    {
        if (m_rootGameObject != null)
            GameObject.DestroyImmediate(m_rootGameObject);
        s_instance.m_rootGameObject = new GameObject("Root");
    }

    /// <summary>
    /// Tears down every object, stack and prefab reference, disposes the asset parameter, and
    /// clears the singleton so the next Create starts fresh.
    /// </summary>
    public void Destroy()
    {
        Destroy(m_rootGameObject);
        Destroy(m_cacheGameObject);

        m_gameObjectPoolKey.Clear();
        m_gameObjectPool.Clear();
        m_prefabPool.Clear();
        m_assetParameter.Dispose();
        m_assetParameter = null;
        Destroy(gameObject);
        s_instance = null;
    }

    /// <summary>
    /// The float counter makes this a float division, giving a value from 0 up to 1 as preloading
    /// proceeds.
    /// </summary>
    public float PreloadedProgress { get { return m_preloadedNum / m_countPreloadedNum; } }
    public bool PreloadedOk { get { return m_preloadedOk; } }
    public GameObject CacheGameObject { get { return m_cacheGameObject; } }
    public GameObject RootGameObject { get { return m_rootGameObject; } }
}
