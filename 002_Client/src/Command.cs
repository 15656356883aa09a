/// <summary>
/// 当前命令
/// </summary>
public enum Command
{
    /// <summary>
    /// 错误
    /// </summary>
    Error = 0,

    #region 人物头像

    /// <summary>
    /// 上传人物头像
    /// </summary>
    UploadPicAvatar = 1,

    /// <summary>
    /// 下载人物头像
    /// </summary>
    DownloadPicAvatar = 2,

    #endregion
}
