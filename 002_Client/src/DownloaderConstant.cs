/// <summary>
/// 网络下载的常量
/// </summary>
public static class DownloaderConstant
{
    private const string PicAvatarUrl = "DownloadPicAvatar-";
    /// <summary>
    /// Rebuilt on each read from the configured backstage API base URL plus the avatar download
    /// prefix.
    /// </summary>
    public static string HttpServerPicUrl
    {
        get
        {
            return Client.Main.Instance.GameConfig.HttpBackstageUrlSnakeAPI + PicAvatarUrl;
        }
    }
}
