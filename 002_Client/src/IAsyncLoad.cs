using System;
using UnityEngine;

/// <summary>
/// 异步加载的接口
/// </summary>
public interface IAsyncLoad
{
    /// <summary>
    /// AssetBundle请求
    /// </summary>
    AsyncOperation AssetBundleRequest { get; }

    /// <summary>
    /// 进度
    /// </summary>
    float Progress { get; }

    /// <summary>
    /// 状态阶段
    /// </summary>
    AssetStage Stage { get; }

	/// <summary>
	/// 更新
	/// </summary>
	void Update();
}
