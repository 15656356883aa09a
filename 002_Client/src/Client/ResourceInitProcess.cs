/*
 * Loads the audio, dataconfig and ui asset bundles through Main.Instance.SyncLoadAsset and reports
 * progress to the onUpdate callback. After all three loads finish it calls LoaderBaseRes; in
 * editor mode bundle loading is skipped and LoaderBaseRes is called straight away. In both cases
 * Update polls Main.Instance.IsInitDataConfig and, once it is true, reports full progress and
 * moves to Null, so the following Update returns null.
 */
using System;
using UnityEngine;

namespace Client
{
    // 初始化资源流程
    internal class ResourceInitProcess : GameProcess
    {
        private Stage m_stage;
        private Action<float> m_onUpdate;
        /// <summary>
        /// Counts finished bundle loads and is compared against 3f.
        /// </summary>
        private float m_loadingCount;

        public ResourceInitProcess(Action<GameProcess> onPop, Action<float> onUpdate)
            : base(onPop)
        {
            m_stage = Stage.Normal;
            m_onUpdate = onUpdate;
            // In editor mode the stage stays Normal, so the process still ends only when
            // IsInitDataConfig becomes true.
            if (!AssetBundleManager.EditorMode)
            {
                StartInit();
            }
            else
            {
                Main.Instance.LoaderBaseRes(true);
                m_onUpdate(1.0f);
            }
        }

        private void StartInit()
        {
            // The manager is initialized before any of the three load tasks are queued.
            AssetBundleManager.Initailize(null);
            Main.Instance.SyncLoadAsset.AddTask(
                "audio", AssetBundleManager.LoadAssetBundleSync("audio", AssetParameter),
                s =>
                {
                    InitResStep();
                }, OnUpdate);
            Main.Instance.SyncLoadAsset.AddTask(
                "dataconfig", AssetBundleManager.LoadAssetBundleSync("dataconfig", AssetParameter),
                s =>
                {
                    InitResStep();
                }, OnUpdate);
            Main.Instance.SyncLoadAsset.AddTask(
                "ui", AssetBundleManager.LoadAssetBundleSync("ui", AssetParameter),
                s =>
                {
                    InitResStep();
                }, OnUpdate);
        }

        private void OnUpdate(float bundleProgress)
        {
            if (m_onUpdate != null)
                m_onUpdate((m_loadingCount + bundleProgress)/3.2f);
        }

        private void InitResStep()
        {
            m_loadingCount++;
            // Each finished bundle counts once whatever the order, so base resources load on the
            // third completion.
            if (m_loadingCount == 3f)
            {
                if (m_onUpdate != null)
                {
                    // 0.9375 is 3 / 3.2, the progress value once all three bundles are counted.
                    m_onUpdate(0.9375f);
                }
                Main.Instance.LoaderBaseRes(true);
            }
        }

        private void InitOk()
        {
            m_onUpdate(1.0f);
            m_stage = Stage.Null;
        }

        protected override void ManagedObjectRelease()
        {
        }

        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Null:
                    return null;
                case Stage.Normal:
                    // The call that sees the flag still returns this after InitOk; the next call
                    // takes the Null case.
                    if (Main.Instance.IsInitDataConfig)
                    {
                        InitOk();
                    }
                    return this;
                default:
                    throw new ArgumentNullException("unknwon type: " + m_stage);
            }
        }

        private enum Stage
        {
            Null,
            Normal,
        }
    }
}
