/*
 * Downloads files with Unity's WWW one at a time, through a queue run by a coroutine, and turns
 * each result into a texture, text or byte array. TryGetFile keeps one loader object per type and
 * URL, so repeat requests share it, and callers poll IsOk or set Act to read the result. The loop
 * starts the task at the head of the queue and reports progress every frame, then lets the task
 * check the result. CacheTextureLoader saves fetched textures to a local cache that
 * TryGetFileFromLocalCache reads back by URL hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通用下载类
/// </summary>
public class Downloader : MonoBehaviour
{
    /// <summary>
    /// Keyed by loader type, then URL. Entries remain after their download completes, so a later
    /// TryGetFile with the same pair returns the finished object without downloading again.
    /// </summary>
    private Dictionary<Type, Dictionary<string, DownloaderData>> m_allHttpDownloadTexture;
    private Queue<DownloaderData> m_downloadTask;
    /// <summary>
    /// Non-null while a download is in flight, which keeps the loop from starting a second one.
    /// </summary>
    private DownloaderData m_currentDownloadDataTask;

    /// <summary>
    /// Must run before any TryGetFile call, since that call uses the dictionary and queue created
    /// here.
    /// </summary>
    public void Initialized()
    {
        m_allHttpDownloadTexture = new Dictionary<Type, Dictionary<string, DownloaderData>>();
        m_downloadTask = new Queue<DownloaderData>();
        StartCoroutine(UpdateDownLoader());
    }

    private IEnumerator UpdateDownLoader()
    {
        while (true)
        {
            if (m_downloadTask.Count > 0 && m_currentDownloadDataTask == null)
            {
                // Peek, not Dequeue: the task leaves the queue only after a successful check, so a
                // failed download stays at the head and starts again on the next pass.
                m_currentDownloadDataTask = m_downloadTask.Peek();
                WWW www = m_currentDownloadDataTask.StartDownload();
                // Each frame until the download is done, the task copies WWW progress and reports
                // it to its onUpdate callback.
                while (!www.isDone)
                {
                    m_currentDownloadDataTask.Update();
                    yield return true;
                }
                yield return www;
                if (m_currentDownloadDataTask.CheckDownloadOk())
                {
                    m_downloadTask.Dequeue();
                }
                m_currentDownloadDataTask = null;
            }
            yield return true;
        }
    }


    /// <summary>
    /// Returns the existing object for this type and URL, or creates one and queues its download.
    /// </summary>
    public DownloaderData TryGetFile(string url, Type type, Action<string> error, Action<float> onUpdate)
    {
        Dictionary<string, DownloaderData> downloadDatas;
        if (!m_allHttpDownloadTexture.TryGetValue(type, out downloadDatas))
        {
            downloadDatas = new Dictionary<string, DownloaderData>();
            m_allHttpDownloadTexture.Add(type, downloadDatas);
        }

        //Dictory<url,data>
        DownloaderData downloaderData = null;
        if (!downloadDatas.TryGetValue(url, out downloaderData))
        {
            downloaderData = TryGetFileNoInDict(url, type, error, onUpdate);
            downloadDatas.Add(downloaderData.Url, downloaderData);
        }

        return downloaderData;
    }

  public DownloaderData TryGetFileFromLocalCache(string path,string url, Type type, Action<string> error, Action<float> onUpdate)
    {
        // The cache file name is the directory path followed by the URL's hash code, the same name
        // CacheTextureLoader writes when path is CachePath.
        string hashCode = path + url.GetHashCode();
        if(!System.IO.File.Exists(hashCode))
        {
            return TryGetFile(url, type, error, onUpdate);
        }
        var cache =  (CacheTextureLoader)TryGetFile("file:///" + hashCode, type, error, onUpdate);
        // Set right after queueing; OnDownloadOk only runs frames later, so the flag is seen in
        // time and the file is not written back.
        cache.IsLocal = true;
        return cache;
    }

    /// <summary>
    /// Creates the loader for the given type and queues it without recording it in the lookup; an
    /// unknown type throws.
    /// </summary>
    public DownloaderData TryGetFileNoInDict(string url, Type type, Action<string> error, Action<float> onUpdate=null)
    {

        DownloaderData downloaderData = null;

        if (typeof(TextureLoader) == type)
        {
            downloaderData = new TextureLoader(url, error, onUpdate);
        }
        else if (typeof(TextLoader) == type)
        {
            downloaderData = new TextLoader(url, error, onUpdate);
        }
        else if (typeof(FileLoader) == type)
        {
            downloaderData = new FileLoader(url, error, onUpdate);
        }
        else if(typeof(CacheTextureLoader) == type)
        {
            downloaderData = new CacheTextureLoader(url, error, onUpdate);
        }
        else
        {
            throw new ArgumentNullException("no such as type register: " + type.Name);
        }

        AddDownLoaderTask(downloaderData);
        return downloaderData;
    }


    /// <summary>
    /// One-off request outside the queue and lookup; content or error is called directly, so both
    /// must be non-null.
    /// </summary>
    public void GetHttpText(string url, Action<string> content, Action<string> error)
    {
        StartCoroutine(StartGetHttpText(url, content, error));
    }

    private IEnumerator StartGetHttpText(string url, Action<string> content, Action<string> error)
    {
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            content(www.text);
        }
        else
        {
            error(www.error);
        }
    }

    private void AddDownLoaderTask(DownloaderData data)
    {
        m_downloadTask.Enqueue(data);
    }
}

/// <summary>
/// 数据流
/// </summary>
public abstract class DownloaderData
{
    private string m_url;
    private float m_progress;
    private bool m_isOk;
    private Action<float> m_onUpdate;
    private WWW m_www;
    private Action<string> m_error;

    internal abstract void OnDownloadOk(WWW www);

    public DownloaderData(string url, Action<string> error, Action<float> onUpdate)
    {
        m_url = url;
        m_error = error;
        m_onUpdate = onUpdate;
    }

    internal void OnError(string error)
    {
        if (m_error != null)
            m_error(error);
    }

    /// <summary>
    /// Creates a fresh WWW on each call, which lets a failed task be retried from the queue.
    /// </summary>
    internal WWW StartDownload()
    {
        m_www = new WWW(m_url);
        return m_www;
    }

    internal void Update()
    {
        this.m_progress = m_www.progress;
        if (this.m_onUpdate != null)
        {
            this.m_onUpdate(this.m_progress);
        }
    }

    internal bool CheckDownloadOk()
    {
        // On success the result goes to OnDownloadOk, unless the CONTENT-TYPE header is exactly
        // json; then the body is only logged, and IsOk becomes true either way. Errors go to the
        // error callback. The WWW is disposed in both cases, so Update must not run again before
        // the next StartDownload.
        bool succeeded = string.IsNullOrEmpty(m_www.error);
        if (succeeded)
        {
            bool deliver = true;
            if (m_www.responseHeaders.ContainsKey("CONTENT-TYPE") && m_www.responseHeaders["CONTENT-TYPE"] == "json")
            {
                deliver = false;
                Debug.Log(m_www.text);
            }

            if (deliver)
                OnDownloadOk(m_www);
            m_isOk = true;

            ReleaseWWW();
            return true;
        }
        else
        {
            OnError(m_www.error);
            ReleaseWWW();
            return false;
        }
    }

    private void ReleaseWWW()
    {
        m_www.Dispose();
        m_www = null;
    }

    internal bool IsOk
    {
        get { return m_isOk; }
    }

    public float Progress
    {
        get { return m_progress; }
    }

    public string Url
    {
        get { return m_url; }
    }
}

public class TextureLoader : DownloaderData
{
    public TextureLoader(string url, Action<string> error, Action<float> onUpdate) :
        base(url, error, onUpdate)
    {
    }

    internal override void OnDownloadOk(WWW www)
    {
        Texture = www.texture;  
    }

    /// <summary>
    /// 获取的下载图片
    /// </summary>
    public Texture2D Texture
    {
        get;
        set;
    }
}

public class CacheTextureLoader : TextureLoader
{
    public static string CachePath = Application.persistentDataPath+"/ImageCache/";


    public CacheTextureLoader(string url, Action<string> error, Action<float> onUpdate) :
        base(url, error, onUpdate)
    {
    }

    internal override void OnDownloadOk(WWW www)
    {
        base.OnDownloadOk(www);
        if (!IsLocal)
        {
            string hash = CachePath + Url.GetHashCode();
            byte[] bytes = Texture.EncodeToPNG();
            if (!System.IO.Directory.Exists(CachePath))
            {
                System.IO.Directory.CreateDirectory(CachePath);
            }
            System.IO.File.WriteAllBytes(hash, bytes);
        }
    }

    public bool IsLocal
    {
        get;
        set;
    }
     

}

/// <summary>
/// 字符串数据
/// </summary>
public class TextLoader : DownloaderData
{
    public TextLoader(string url, Action<string> error, Action<float> onUpdate) :
        base(url, error, onUpdate)
    {
    }


    internal override void OnDownloadOk(WWW www)
    {
        Text = (www.text);
        // Act fires once and is then cleared, so a callback set after completion is never called.
        if (Act != null)
            Act(this);
        Act = null;

    }

    /// <summary>
    /// 获取的文本
    /// </summary>
    public string Text
    {
        get;
        private set;
    }

    public Action<TextLoader> Act
    {
        get;
        set;
    }
}

/// <summary>
/// 获取二进制文件
/// </summary>
public class FileLoader : DownloaderData
{
    public FileLoader(string url, Action<string> error, Action<float> onUpdate) :
        base(url, error, onUpdate)
    {
    }

     
    internal override void OnDownloadOk(WWW www)
    {
        Buffers = www.bytes;
        Debug.Log(Url); 
        if (Act != null)
            Act(this);
        Act = null;
    }

    public Action<FileLoader> Act
    {
        get;
        set;
    }

    /// <summary>
    /// 返回的包
    /// </summary>
    public int Tag
    {
        get;
        set;
    }
    /// <summary>
    /// Buffers
    /// </summary>
    public byte[] Buffers
    {
        get;
        private set;
    }
}
