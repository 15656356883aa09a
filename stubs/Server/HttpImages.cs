// Part of the plain stand-in for the game's HTTP back-end (GameConfig's HttpBackstageUrlSnakeAPI,
// "/snake/"): the player images. "postimg" stores the base64 image of a form (userIdx, file,
// img_type) in memory and answers its address; "getImg" answers the address of the image last
// stored for a form's userIdx and img_type; "img/<userIdx>/<img_type>/<n>" hands the image back.
// The answers are the JSON that HttpClient.HttpImgResult reads: status "0" with data.url, or "1".
namespace StubServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    public partial class HttpServer
    {
        private const string SnakeApi = "/snake/";
        private const string ImagePath = "img/";

        private readonly object m_imagesLock = new object();
        /// <summary>The images by "userIdx/img_type", each with the number of its upload.</summary>
        private readonly Dictionary<string, KeyValuePair<int, byte[]>> m_images = new Dictionary<string, KeyValuePair<int, byte[]>>();
        private int m_lastImage;

        /// <summary>An answer of the image back-end, or null when the path is none of its.</summary>
        private byte[] Image(HttpListenerRequest request, string path)
        {
            if (!path.StartsWith(SnakeApi, StringComparison.Ordinal)) return null;
            var command = path.Substring(SnakeApi.Length);
            if (command.StartsWith(ImagePath, StringComparison.Ordinal))
            {
                var parts = command.Substring(ImagePath.Length).Split('/');
                KeyValuePair<int, byte[]> image;
                lock (m_imagesLock)
                    if (parts.Length == 3 && m_images.TryGetValue(parts[0] + "/" + parts[1], out image) && image.Key.ToString() == parts[2]) return image.Value;
                return null;
            }
            if (command != "postimg" && command != "getImg") return null;
            var form = Form(request);
            string user, type, file;
            form.TryGetValue("userIdx", out user);
            form.TryGetValue("img_type", out type);
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(type)) return ImageResult(null);
            var key = user + "/" + type;
            lock (m_imagesLock)
            {
                KeyValuePair<int, byte[]> image;
                if (command == "postimg")
                {
                    byte[] bytes;
                    try
                    {
                        bytes = form.TryGetValue("file", out file) ? Convert.FromBase64String(file) : null;
                    }
                    catch (FormatException)
                    {
                        bytes = null;
                    }
                    if (bytes == null || bytes.Length == 0) return ImageResult(null);
                    m_images[key] = new KeyValuePair<int, byte[]>(++m_lastImage, bytes);
                }
                if (!m_images.TryGetValue(key, out image)) return ImageResult(null);
                return ImageResult("http://" + request.Url.Authority + SnakeApi + ImagePath + key + "/" + image.Key);
            }
        }

        private static byte[] ImageResult(string url)
        {
            var json = url == null ? "{\"status\":\"1\",\"data\":{\"url\":\"\"}}" : "{\"status\":\"0\",\"data\":{\"url\":\"" + url + "\"}}";
            return Encoding.UTF8.GetBytes(json);
        }

        /// <summary>The fields of a form POST (application/x-www-form-urlencoded).</summary>
        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            Func<string, string> decode = s => Uri.UnescapeDataString(s.Replace('+', ' '));
            return text.Split('&').Where(f => f.Length > 0).Select(f => f.Split(new[] { '=' }, 2))
                .GroupBy(f => decode(f[0])).ToDictionary(g => g.Key, g => g.Last().Length > 1 ? decode(g.Last()[1]) : string.Empty);
        }
    }
}
