// Plain stand-in for the Unity engine (UnityEngine.dll): not the engine, only what the client's
// scripts call. This file: WWW, WWWForm and UnityWebRequest doing real HTTP (and file://) with
// System.Net on a worker thread; isDone flips when the answer is in, and each can be yielded by a
// coroutine. No proxy is used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>One request on a worker thread.</summary>
    internal sealed class HttpJob
    {
        private volatile bool m_done;
        private volatile WebRequest m_request;
        private long m_received;
        private long m_length = -1;

        public byte[] Data = new byte[0];
        public string Error;
        public long StatusCode;
        public readonly Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>();

        public bool Done { get { return m_done; } }
        public float Progress
        {
            get
            {
                if (m_done) return 1f;
                long len = Interlocked.Read(ref m_length);
                return len > 0 ? Math.Min(1f, (float)Interlocked.Read(ref m_received) / len) : 0f;
            }
        }

        public HttpJob(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            ThreadPool.QueueUserWorkItem(_ => Run(url, method, body, headers));
        }

        private void Run(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            try
            {
                // Unity takes "file:////abs/path" (file:/// before an absolute path) as that path; System.Net as a share.
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) url = "file:///" + url.Substring(5).TrimStart('/');
                var req = WebRequest.Create(url);
                m_request = req;
                req.Method = method;
                req.Proxy = null;
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                        else req.Headers[h.Key] = h.Value;
                    }
                }
                if (body != null)
                {
                    req.ContentLength = body.Length;
                    using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                WebResponse resp;
                try
                {
                    resp = req.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    resp = e.Response;
                }
                using (resp)
                {
                    Read(resp);
                }
            }
            catch (Exception e)
            {
                Error = e is WebException && ((WebException)e).Status == WebExceptionStatus.RequestCanceled ? "Request aborted" : e.Message;
            }
            finally
            {
                m_done = true;
            }
        }

        private void Read(WebResponse resp)
        {
            var http = resp as HttpWebResponse;
            if (http != null)
            {
                StatusCode = (long)http.StatusCode;
                ResponseHeaders["STATUS"] = "HTTP/" + http.ProtocolVersion + " " + (int)http.StatusCode + " " + http.StatusDescription;
            }
            foreach (string key in resp.Headers.AllKeys) ResponseHeaders[key.ToUpperInvariant()] = resp.Headers[key];
            Interlocked.Exchange(ref m_length, resp.ContentLength);
            using (var s = resp.GetResponseStream())
            using (var m = new MemoryStream())
            {
                var buf = new byte[16384];
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    m.Write(buf, 0, n);
                    Interlocked.Add(ref m_received, n);
                }
                Data = m.ToArray();
            }
            if (http != null && (int)http.StatusCode >= 400) Error = (int)http.StatusCode + " " + http.StatusDescription;
        }

        public void Abort()
        {
            var r = m_request;
            if (r != null && !m_done) r.Abort();
        }

        public static string Text(byte[] data)
        {
            return new UTF8Encoding(false).GetString(data ?? new byte[0]).TrimStart('\uFEFF');
        }
    }

    /// <summary>Fields sent url-encoded.</summary>
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var s = string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)).ToArray());
                return Encoding.UTF8.GetBytes(s);
            }
        }
    }

    /// <summary>A GET, or a POST of a form; error is null on success, "404 Not Found" and the like otherwise; response header names are upper case.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpJob m_job;
        private readonly string m_url;
        private Texture2D m_texture;

        public WWW(string url) : this(url, "GET", null, null) { }
        public WWW(string url, WWWForm form) : this(url, "POST", form.data, form.headers) { }

        private WWW(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            m_url = url;
            m_job = new HttpJob(url, method, body, headers);
        }

        public bool isDone { get { return m_job.Done; } }
        public float progress { get { return m_job.Progress; } }
        public override bool keepWaiting { get { return !m_job.Done; } }
        public string error { get { return m_job.Done ? m_job.Error : null; } }
        public byte[] bytes { get { return m_job.Done ? m_job.Data : new byte[0]; } }
        public string text { get { return m_job.Done ? HttpJob.Text(m_job.Data) : string.Empty; } }
        public Dictionary<string, string> responseHeaders { get { return m_job.Done ? m_job.ResponseHeaders : new Dictionary<string, string>(); } }

        /// <summary>The downloaded image (its size read from the PNG or JPEG).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D(2, 2) { name = m_url };
                    m_texture.LoadImage(bytes);
                }
                return m_texture;
            }
        }

        public void Dispose() { m_job.Abort(); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal HttpJob m_job;
        public byte[] data { get { return m_job != null && m_job.Done ? m_job.Data : new byte[0]; } }
        public string text { get { return HttpJob.Text(data); } }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest m_request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_request = request; }
        internal override bool Done { get { return m_request.isDone; } }
    }

    /// <summary>Real HTTP on a worker thread once SendWebRequest is called.</summary>
    public class UnityWebRequest
    {
        private readonly string m_url;
        private readonly string m_method;
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private byte[] m_body;
        private HttpJob m_job;

        private UnityWebRequest(string url, string method)
        {
            m_url = url;
            m_method = method;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { m_body = formData.data };
            foreach (var h in formData.headers) r.m_headers[h.Key] = h.Value;
            return r;
        }

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return m_job != null && m_job.Done; } }
        public string error { get { return isDone ? m_job.Error : null; } }
        public long responseCode { get { return isDone ? m_job.StatusCode : -1; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Every call here starts a new request and replaces the job. Unity throws
            // InvalidOperationException when SendWebRequest is called a second time on the same
            // request.
            m_job = new HttpJob(m_url, m_method, m_body, m_headers);
            if (downloadHandler != null) downloadHandler.m_job = m_job;
            return new UnityWebRequestAsyncOperation(this);
        }
    }
}
