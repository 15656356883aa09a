/*
 * Handles that a caller polls over Unity async operations: Update refreshes Stage from isDone, and
 * Progress reports how far the operation has got. AssetBundleAsyncLoad also passes the finished
 * bundle to its AssetBundleManager.Bundle. AssetBundleActive records where each bundle is read
 * from.
 */
using System;
using UnityEngine;

/// <summary>
/// InPackLoader true means the bundle is read from Resources; false means it is read from the
/// persistent data folder.
/// </summary>
public class AssetBundleActive
{
    public string Name;
    public bool InPackLoader;
}

public class AsyncLoadBase
{
    private AssetStage m_stage;

    protected AssetStage Stage
    {
        get
        {
            return this.m_stage;
        }
        set
        {
            this.m_stage = value;
        }
    }
}

public class AssetBundleAsyncLoad : AsyncLoadBase, IAsyncLoad
{
    private AssetBundleCreateRequest m_assetBundleCreateRequest;
    private AssetBundleManager.Bundle m_bundle;

    public AssetBundleAsyncLoad(AssetBundleCreateRequest assetBundleCreateRequest, AssetBundleManager.Bundle bundle)
    {
        this.m_assetBundleCreateRequest = assetBundleCreateRequest;
        this.m_bundle = bundle;
    }

    AsyncOperation IAsyncLoad.AssetBundleRequest
    {
        get
        {
            return this.m_assetBundleCreateRequest;
        }
    }

    float IAsyncLoad.Progress
    {
        get
        {
            // Reports exactly 1 once the request is done, whatever progress holds.
            if (this.m_assetBundleCreateRequest.isDone)
            {
                return 1f;
            }
            return this.m_assetBundleCreateRequest.progress;
        }
    }

    AssetStage IAsyncLoad.Stage
    {
        get
        {
            return base.Stage;
        }
    }

    /// <summary>
    /// Update has to be called after the request finishes, or the Bundle stays marked Loaded with
    /// no AssetBundle attached and asset loads from it fail. LoadAsset marks the next step once the
    /// bundle is ready.
    /// </summary>
    void IAsyncLoad.Update()
    {
        if (this.m_assetBundleCreateRequest.isDone)
        {
            this.m_bundle.SetAssetBundle(this.m_assetBundleCreateRequest.assetBundle);
        }
        base.Stage = this.m_assetBundleCreateRequest.isDone ? AssetStage.LoadAsset : AssetStage.LoadAssetBundle;
    }
}

/// <summary>
/// Wraps asset requests from LoadAssetSync as well as scene loads from LoadSceneSync.
/// </summary>
public class AssetLoadAsyncLoad : AsyncLoadBase, IAsyncLoad
{
    private AsyncOperation m_async;

    public AssetLoadAsyncLoad(AsyncOperation async)
    {
        this.m_async = async;
    }

    AsyncOperation IAsyncLoad.AssetBundleRequest
    {
        get
        {
            return this.m_async;
        }
    }

    float IAsyncLoad.Progress
    {
        get
        {
            return this.m_async.progress;
        }
    }

    AssetStage IAsyncLoad.Stage
    {
        get
        {
            return base.Stage;
        }
    }

    void IAsyncLoad.Update()
    {
        // A finished async load reports Ok, and an unfinished one reports WaitLoadDone.
        base.Stage = this.m_async.isDone ? AssetStage.Ok : AssetStage.WaitLoadDone;
    }
}

public class EditorAsyncLoad : AsyncLoadBase, IAsyncLoad
{
    private AsyncOperation m_async;

    public EditorAsyncLoad(AsyncOperation async)
    {
        this.m_async = async;
    }

    AsyncOperation IAsyncLoad.AssetBundleRequest
    {
        get
        {
            return this.m_async;
        }
    }

    float IAsyncLoad.Progress
    {
        get
        {
            return this.m_async.progress;
        }
    }

    AssetStage IAsyncLoad.Stage
    {
        get
        {
            return base.Stage;
        }
    }

    void IAsyncLoad.Update()
    {
        // This loader reports LoadFromEditor while the operation is still running.
        base.Stage = this.m_async.isDone ? AssetStage.Ok : AssetStage.LoadFromEditor;
    }
}
