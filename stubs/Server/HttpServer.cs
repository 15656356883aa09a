// A plain stand-in for the game's HTTP servers (GameConfig's m_resUrl and m_httpBackstageUrl): an
// HttpListener on this machine only. "/res/<path>" serves the resource server's files from
// <data folder>/ResServer/<path> (apk/apkVer.txt, version.txt, AssetBundleFieMainfest.txt,
// GameAssetBunldeManifest.txt). A bundle "<name>.bytes" that has no file there is built when asked
// for, as a zip archive (the engine stand-in's bundle format) of the assets that the folder's
// GameAssetBunldeManifest.txt puts in bundle <name>: each entry is named by its Root and read from
// <data folder>/<Root>; an entry without an Extension is a folder, a key the bundle itself or all of
// its assets are loaded by, and adds nothing. The data folder is the Data/ that ServerData finds.
// "/snake/<request>" goes to Backend (HttpBackend.cs), the back-end's login requests, but for the
// player images (postimg, getImg, img/...: HttpImages.cs); "/point/<page>" to Backend.Page.
namespace StubServer
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using Newtonsoft.Json.Linq;

    public partial class HttpServer
    {
        private const string ResPath = "/res/";
        private const string BundleManifest = "GameAssetBunldeManifest.txt";

        private HttpListener m_listener;

        public HttpServer() : this(Path.Combine(ServerData.FindRoot(), "Data"))
        {
        }

        public HttpServer(string dataPath)
        {
            DataPath = Path.GetFullPath(dataPath);
        }

        public string DataPath { get; private set; }

        public int Port { get; private set; }

        public Action<string> Log { get; set; } = Console.WriteLine;

        /// <summary>Answers the back-end's requests under HttpBackend.ApiPath; none when null.</summary>
        public HttpBackend Backend { get; set; }

        /// <summary>Listens on http://127.0.0.1:port/.</summary>
        public void Start(int port)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            Port = port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Accept()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            var status = 404;
            byte[] body = null;
            try
            {
                if (path.StartsWith(ResPath, StringComparison.Ordinal)) body = Resource(path.Substring(ResPath.Length));
                else body = Image(context.Request, path);
                if (body == null && Backend != null && path.StartsWith(HttpBackend.ApiPath, StringComparison.Ordinal))
                {
                    using (var reader = new StreamReader(context.Request.InputStream)) body = Backend.Serve(path.Substring(HttpBackend.ApiPath.Length), reader.ReadToEnd());
                }
                if (body == null && Backend != null && path.StartsWith(HttpBackend.PointPath, StringComparison.Ordinal))
                    body = Backend.Page(path.Substring(HttpBackend.PointPath.Length), context.Request.Url.Query.TrimStart('?'));
                if (body != null) status = 200;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException)
            {
                status = 500;
                Log("[http] " + path + ": " + e.Message);
            }
            Log("[http] " + context.Request.HttpMethod + " " + path + " " + status);
            var response = context.Response;
            try
            {
                response.StatusCode = status;
                response.ContentType = path.EndsWith(".txt", StringComparison.Ordinal) ? "text/plain; charset=utf-8"
                    : path.StartsWith(HttpBackend.PointPath, StringComparison.Ordinal) ? "text/html; charset=utf-8" : "application/octet-stream";
                body = body ?? new byte[0];
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>A file of the resource folder, or a bundle built from the data files; null when there is none.</summary>
        private byte[] Resource(string relativePath)
        {
            var root = Path.Combine(DataPath, "ResServer");
            var file = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal)) return null;
            if (File.Exists(file)) return File.ReadAllBytes(file);
            if (Path.GetExtension(file) != ".bytes") return null;
            return Bundle(Path.Combine(Path.GetDirectoryName(file), BundleManifest), Path.GetFileNameWithoutExtension(file));
        }

        private byte[] Bundle(string manifestFile, string name)
        {
            if (!File.Exists(manifestFile)) return null;
            var enums = JObject.Parse(File.ReadAllText(manifestFile))["AssetBundleEnums"]
                .Where(e => (string)e["AssetBundleName"] == name).ToList();
            if (enums.Count == 0) return null;
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var e in enums)
                    {
                        if (string.IsNullOrEmpty((string)e["Extension"])) continue;
                        var root = (string)e["Root"];
                        var bytes = File.ReadAllBytes(Path.Combine(DataPath, root));
                        using (var entry = zip.CreateEntry(root).Open()) entry.Write(bytes, 0, bytes.Length);
                    }
                }
                return memory.ToArray();
            }
        }
    }
}
