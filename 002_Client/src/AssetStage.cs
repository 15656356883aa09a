using UnityEngine;

/// <summary>
/// 阶段，状态
/// </summary>
public enum AssetStage
{
    /// <summary>
    /// 从编辑器里面加载
    /// </summary>
    LoadFromEditor,

    /// <summary>
    /// 加载AssetBundle
    /// </summary>
    LoadAssetBundle,
  
    /// <summary>
    /// 加载Asset
    /// </summary>
    LoadAsset,
    
    /// <summary>
    /// 等待加载完成
    /// </summary>
    WaitLoadDone,

    /// <summary>
    /// 加载完成
    /// </summary>
    Ok,
}
