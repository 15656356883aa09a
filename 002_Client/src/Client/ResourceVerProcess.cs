/*
 * Brings the local asset bundle folder up to the server's resource version before the flow
 * continues. The constructor requests version.txt, and CheckVersion compares it with the local
 * version. It starts a full download when no local version exists, and a manifest comparison
 * otherwise. Every file is written under persistentDataPath/AssetBundle, and bundle downloads feed
 * the loading progress callback. A finished file tagged 1 calls DownloaderOk, which initializes
 * AssetBundleManager and switches the stage so the next Update returns null and the process is
 * popped.
 */
using System;
using GameCore;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// 负责下载描述文件
    /// </summary>
    class ResourceVerProcess : GameProcess
    {
        private Stage m_stage;

        /// <summary>
        /// Null means no local resource version was found, which selects the full download path.
        /// </summary>
        private int? m_localVer;
        private int m_serverVer;

        private int m_assetBundleLength;
        /// <summary>
        /// Number of bundle downloads already saved; OnUpdate adds the current file's fraction to
        /// it.
        /// </summary>
        private float m_progress;

        private Action<LoadingPanel.Content> m_onUpdate;

        private List<AssetBundleActive> m_allWhereResources;

        public ResourceVerProcess(Action<GameProcess> onPop, Action<LoadingPanel.Content> onUpdate) : base(onPop)
        {
            m_stage = Stage.Normal;
            m_onUpdate = onUpdate;
            bool _;
            // 获取本地副版本
            m_localVer = AssetBundleManager.GetLocalVersion(out _);

            // 下载服务器版本
            TextLoader textLoader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + "version.txt", typeof(TextLoader), s => { Debug.Log("ResourceVerProcess.CheckVer: " + s + "   " + Main.Instance.GameConfig.ResUrl + "version.txt"); }) as TextLoader;
            // The version comparison runs only through this callback, after the text download
            // completes.
            textLoader.Act = CheckVersion;
        }

        /// <summary>
        /// 根据版本号判断下载资源描述文件
        /// </summary>
        private void CheckVersion(TextLoader textLoader)
        {
            // 版本相同
            m_serverVer = int.Parse(textLoader.Text);
            // m_localVer is nullable. When it is null this comparison is false, so that case falls
            // to the else branch and is caught by the null check there.
            if (m_serverVer == m_localVer)
            {
                TextLoader loader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + "AssetBundleFieMainfest.txt", typeof(TextLoader), s=> { Debug.Log("ResourceVerProcess.CheckFileList: " + s); }) as TextLoader;
                loader.Act = StartCheckSameVersion;
            }
            else
            {
                // 本地没有资源
                if (null == m_localVer)
                {
                    StartDownLoaderCompleteFile();
                }
                else if (m_serverVer > m_localVer.Value)
                {
                    // Server versions above and below the local one take the same path: fetch the
                    // server manifest, then go through StartCheckDiffVersion.
                    TextLoader loader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + "AssetBundleFieMainfest.txt", typeof(TextLoader), s => { Debug.Log("ResourceVerProcess.CheckFileList: " + s); }) as TextLoader;
                    loader.Act = StartCheckDiffVersion;
                }
                else
                {
                    // 本地版本大于服务器版本
                    TextLoader loader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + "AssetBundleFieMainfest.txt", typeof(TextLoader), s => { Debug.Log("ResourceVerProcess.CheckFileList: " + s); }) as TextLoader;
                    loader.Act = StartCheckDiffVersion;
                }
            }
        }

        /// <summary>
        /// 有新资源，更新
        /// </summary>
        private void StartCheckDiffVersion(TextLoader loader)
        {
            // First handles the differing bundles, then also fetches GameAssetBunldeManifest.txt
            // with tag 0 and version.txt with tag 1, whose completion calls DownloaderOk.
            StartCheckSameVersion(loader);
            DownloaderSignFile("GameAssetBunldeManifest", "txt", 0);
            DownloaderSignFile("version", "txt", 1);
        }

        /// <summary>
        /// 对比资源列表，只下载有差异的资源
        /// </summary>
        private void StartCheckSameVersion(TextLoader loader)
        {
            AssetBundleFieMainfest serverFileList = UnityEngine.JsonUtility.FromJson<AssetBundleFieMainfest>(loader.Text);
            // FindExtraDownloader returns the bundles to fetch and fills m_allWhereResources with
            // the list later passed to AssetBundleManager.Initailize.
            AssetBundleFieMainfest selfFileList = AssetBundleManager.GetLocalFileList();

            // 对比得出需要下载的资源
            List<AssetBundleVer> whereDownloaderResources = selfFileList.FindExtraDownloader(serverFileList, out m_allWhereResources);

            // When nothing differs, initialization runs at once. Otherwise each differing bundle
            // is fetched with tag 2 for progress, and the manifest is saved with tag 1 so that its
            // completion finishes the process.
            if (whereDownloaderResources.Count > 0)
            {
                m_assetBundleLength = whereDownloaderResources.Count;

                foreach (AssetBundleVer assetBundle in whereDownloaderResources)
                {
                    DownloaderSignFile(assetBundle.Name, "bytes", 2);
                }

                DownloaderSignFile("AssetBundleFieMainfest", "txt", 1);
            }
            else
            {
                DownloaderOk();
            }
        }

        private void CheckDebug()
        {
            Debug.Log(m_allWhereResources.Count);

            foreach (AssetBundleActive aa in m_allWhereResources)
            {
                Debug.Log(aa.Name + "  " + aa.InPackLoader);
            }
        }

        /// <summary>
        /// 没资源重新下载这个资源
        /// </summary>
        private void StartDownLoaderCompleteFile()
        {
            TextLoader loader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + "AssetBundleFieMainfest.txt", typeof(TextLoader), s => { Debug.Log("ResourceVerProcess.CheckFileList: " + s); }) as TextLoader;
            loader.Act = textLoader =>
            {
                AssetBundleFieMainfest serverFileList = UnityEngine.JsonUtility.FromJson<AssetBundleFieMainfest>(textLoader.Text);
                
                // Every bundle in the server manifest is downloaded. Both manifests are saved with
                // tag 0 and version.txt with tag 1, so saving version.txt triggers DownloaderOk.
                m_assetBundleLength = serverFileList.AssetBundleVers.Length;
                foreach (AssetBundleVer assetBundle in serverFileList.AssetBundleVers)
                {
                    DownloaderSignFile(assetBundle.Name, "bytes", 2);
                }

                DownloaderSignFile("GameAssetBunldeManifest", "txt", 0);
                DownloaderSignFile("AssetBundleFieMainfest", "txt", 0);
                DownloaderSignFile("version", "txt", 1);

                // The resource list is built from the server manifest, with InPackLoader false for
                // every entry.
                m_allWhereResources = serverFileList.AssetBundleVers.Select(s => new AssetBundleActive { InPackLoader = false, Name = s.Name }).ToList();
                CheckDebug();
            };
        }

        /// <summary>
        /// 下载数据
        /// </summary>
        private void DownloaderSignFile(string name, string exetension, int tag)
        {
            Action<float> val = null;
            // Tag 0 only saves the file. Tag 1 saves it and then calls DownloaderOk. Tag 2 also
            // reports per-frame progress and adds one to m_progress when saved.
            if (tag == 2)
            {
                val = OnUpdate;
            }

            string fileName = name + "." + exetension;
            // Names whose resolved path leaves the AssetBundle folder are rejected before any
            // request or write is made.
            if (!IsInsideFolder(Application.persistentDataPath + "/AssetBundle", "/" + fileName))
            {
                throw new System.ArgumentException("invalid asset bundle name: " + fileName);
            }

            FileLoader fileLoader = Main.Instance.Downloader.TryGetFileNoInDict(Main.Instance.GameConfig.ResUrl + fileName, typeof(FileLoader), s => { Debug.Log("ResourceVerProcess.DownloaderSignFile: " + s); }, val) as FileLoader;
            fileLoader.Tag = tag;
            fileLoader.Act = file =>
            {
                // The file is written before the tag checks, so DownloaderOk runs only after the
                // file tagged 1 has been saved.
                ObjectParseUtility.WriteBuffer(file.Buffers, Application.persistentDataPath + "/AssetBundle", "/" + fileName);

                if (file.Tag == 1)
                {
                    // 保存以后，完成资源初始化
                    DownloaderOk();
                }

                if (file.Tag == 2)
                {
                    ++m_progress;
                }
            };
        }

        /// <summary>
        /// 判断文件路径是否位于指定目录之内
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            // The root gets a trailing separator so that a sibling folder such as AssetBundleX
            // fails the prefix test. Example: the name "/../x.txt" resolves to
            // persistentDataPath/x.txt, which lacks the root prefix, so the method returns false.
            string root = System.IO.Path.GetFullPath(folder).TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(folder + fileName);
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// 当文件加载每一帧
        /// </summary>
        private void OnUpdate(float progress)
        {
            // Example: with 4 bundles, 1 already saved and the current one half loaded, progress
            // is (1 + 0.5) / 4 = 0.375.
            m_onUpdate(new LoadingPanel.Content { Progress = (m_progress + progress) / m_assetBundleLength });
        }
        /// <summary>
        /// 下载完成，初始化资源管理器并结束流程
        /// </summary>
        private void DownloaderOk()
        {
            AssetBundleManager.Initailize(m_allWhereResources);
            // On its next call Update sees Null and returns null, so the manager pops this process
            // and runs its pop callback.
            m_stage = Stage.Null;
        }

        public override GameProcess Update()
        {
            // Normal keeps the process on top while the downloads progress in their callbacks.
            switch (m_stage)
            {
                case Stage.Null:
                    return null;
                case Stage.Normal:
                    return this;
                default:
                    throw new System.ArgumentNullException("unknwon type: " + m_stage);
            }
        }

        private enum Stage
        {
            Null,
            Normal
        }
    }
}
