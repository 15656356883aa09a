/*
 * Polls queued asset loads once per frame from a MonoBehaviour and calls each completion callback
 * when its load reaches the Ok stage. Each LoadData advances its IAsyncLoad and reports progress.
 * At the LoadAsset stage it swaps in the loader from AssetBundleManager.LoadAssetSync. Entries
 * that finish return true and are removed from the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 同步
/// </summary>
public class SyncLoadAsset : MonoBehaviour
{
    public class LoadData
    {
        /// <summary>
        /// 当前加载状态，只有到达Ok阶段才会执行回调
        /// </summary>
        private AssetStage m_stage;

        private IAsyncLoad m_asyncLoad;
        private string m_path;
        private Action<AsyncOperation> m_onComplete;
        private Action<float> m_onUpdate;

        public LoadData(string path, IAsyncLoad asyncLoad, Action<AsyncOperation> onComplete, Action<float> onUpdate)
        {
            m_path = path;
            m_asyncLoad = asyncLoad;
            m_onComplete = onComplete;
            m_onUpdate = onUpdate;
        }

        public bool Update()
        {
            m_asyncLoad.Update();
            if (m_onUpdate != null)
            {
                m_onUpdate(m_asyncLoad.Progress);
            }

            m_stage = m_asyncLoad.Stage;
            switch (m_stage)
            {
                case AssetStage.LoadFromEditor:
                    break;
                case AssetStage.LoadAssetBundle:
                    break;
                case AssetStage.LoadAsset:
                    // The replacement loader is first advanced on the next frame's Update.
                    m_asyncLoad = AssetBundleManager.LoadAssetSync(m_path);
                    break;
                case AssetStage.WaitLoadDone:
                    break;
                case AssetStage.Ok:
                    // onComplete must not be null; only onUpdate is optional.
                    m_onComplete(m_asyncLoad.AssetBundleRequest);
                    return true;
            }

            return false;
        }
		
    }

    private List<LoadData> m_loadData = new List<LoadData>();

    void Update()
    {
        for (int i = 0; i < m_loadData.Count; i++)
        {
            if (m_loadData[i].Update())
            {
                m_loadData.RemoveAt(i);
                // Stepping back keeps the item shifted into slot i from being skipped.
                i--;
            }
        }
    }

    public void AddTask(string path, IAsyncLoad asyncLoad, Action<AsyncOperation> onComplete, Action<float> onUpdate)
    {
        m_loadData.Add(new LoadData(path, asyncLoad, onComplete, onUpdate));
    }
}
