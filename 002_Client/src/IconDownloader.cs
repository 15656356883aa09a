/*
 * Shows a remote image in a RawImage through one IconDownloader attached to the image's
 * GameObject. Create takes either an image URL, or a user id whose URL it first fetches through
 * HttpClient.GetPicPath. It keeps a CacheTextureLoader obtained from
 * Client.Main.Instance.Downloader. Once the loader reports IsOk, Update copies the loaded texture
 * into the target each frame, or the default icon when loading gave none.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconDownloader : MonoBehaviour
{
    private static Texture s_defaultIcon;
    private RawImage m_target;

    private TextureLoader m_textureLoader;
    static IconDownloader()
    {
        s_defaultIcon = Resources.Load<Texture>("UI/Image/DefaultIcon/mainPlayerPhoto");
    }

    /// <summary>
    /// 异步下载图片
    /// </summary>
    /// <param name="target"></param>
    /// <param name="iconPath"></param>
    public static void Create(RawImage target, string iconPath)
    {
        var self = target.gameObject.GetComponent<IconDownloader>();
        if (self == null)
            self = target.gameObject.AddComponent<IconDownloader>();

        // A null path shows the default icon and drops any earlier loader, so a download still
        // running cannot later overwrite it.
        if (iconPath == null)
        {
            target.texture = s_defaultIcon;
            self.m_textureLoader = null;
            return;
        }

        // Replacing the loader means the latest Create wins, even if an earlier download finishes
        // afterwards.
        self.m_textureLoader = (CacheTextureLoader)Client.Main.Instance.Downloader.TryGetFileFromLocalCache(CacheTextureLoader.CachePath,iconPath, typeof(CacheTextureLoader), (s => Debug.Log("loading error: " + s)), null);
        self.m_target = target;


    }

    public static void Create(RawImage target, uint? userId, string type = "avatar")
    {
        if (userId != null)
        {
            Client.Main.Instance.HttpClient.GetPicPath(userId.Value.ToString(), type,
                (s) => {  Debug.LogError(s); },
                (s) =>
                {
                    var result = JsonUtility.FromJson<HttpClient.HttpImgResult>(s);
                    // Status "0" with a non-empty url means an image exists; anything else falls
                    // back to the default icon.
                    if (result.status == "0" && !string.IsNullOrEmpty(result.data.url))
                    {
                        Create(target, result.data.url);
                    }
                    else
                    {
                        Create(target, null);

                    }

                });

        }
        else
        {
            Create(target, null);
        }
    }


    private void Update()
    {
        if (m_textureLoader != null && m_textureLoader.IsOk)
        {
            if (m_textureLoader.Texture != null)
            {
                m_target.texture = m_textureLoader.Texture;
            }
            else
            {
                m_target.texture = s_defaultIcon;
            }

        }
    }


    public TextureLoader TextureLoader
    {
        get { return m_textureLoader; }
        set { m_textureLoader = value; }
    }
}
