using ServerCommon.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq.Expressions;

public class HttpClient : MonoBehaviour
{
    public enum Command
    {
        Error = 0,
        Register = 1, //请求注册账号
        Login = 2,
        UploadPicAvatar = 3, //上传图片头像
        DownloadPicAvatar = 4, //下载图片头像
    }
    /// <summary>
    /// Plain Serializable class with public string fields, the shape JsonUtility fills from JSON by
    /// matching keys to field names.
    /// </summary>
    [Serializable]
    public class HttpPositioningResult
    {
        public string ret; //0:成功 1:失败
        public string start; //起始IP
        public string end; //终止IP
        public string country; //国家
        public string province; //省份
        public string city; //城市
        public string district; //区县
        public string isp; //运营商
        public string type; //类型
        public string desc; //描述
        public override string ToString()
        {
            return string.Format("ret:{0} start:{1},end:{2},country:{3},province:{4},city:{5},district:{6},isp:{7},type:{8},desc:{9}", ret, start, end, country, province, city, district, isp, type, desc);
        }
    }
    /// <summary>
    /// IconDownloader parses GetPicPath replies into this and treats status "0" with a non-empty
    /// data.url as a found image.
    /// </summary>
    [Serializable]
    public class HttpImgResult
    {
        public string status; //0 正确， 1 失败
        public HttpImgDataResult data;
        public override string ToString()
        {
            return string.Format("status: {0} msg: {1}", status, data.ToString());
        }
        [Serializable]
        public class HttpImgDataResult
        {
            public string url; 
            public override string ToString()
            {
                return string.Format(" url:{0}", url);
            }
        }
    }

    [Serializable]
    public class HttpResult
    {
        public string status; //0 正确， 1 失败
        public string msg; 
        public override string ToString()
        {
            return string.Format("status: {0} msg: {1}", status, msg);
        }
    }

    /// <summary>
    /// Inherits status and msg, and adds the nested data object holding the user handle.
    /// </summary>
    [Serializable]
    public class HttpLoginResult: HttpResult
    {
        public HttpLoginDataResult data;
        public override string ToString()
        {
            return string.Format("status: {0} msg: {1} data:{2}", status, msg, data);
        }
        [Serializable]
        public class HttpLoginDataResult
        {
            public string handleId; //uid
            public override string ToString()
            {
                return string.Format(" handleId:{0}", handleId);
            }
        }
    }

    [Serializable]
    public class HttpRegistResult : HttpResult
    {
        public HttpRegistDataResult data;
        public override string ToString()
        {
            return string.Format("account: {0} handleId:{1} mcKey:{2}", status, msg, data.ToString());
        }
        [Serializable]
        public class HttpRegistDataResult
        {
            public string account;
            public string handleId; //uid
            public string mcKey;
            public override string ToString()
            {
                return string.Format("account: {0} handleId:{1} mcKey:{2}", account, handleId, mcKey);
            }
        }
    }

    public interface IHandler
    {
        uint UserId { get; }
    }
    public const string JsonContentType = "json";
    public const string BytesContentType = "bytes";

    public void Initialized(IHandler handler)
    {
    }
    private bool CheckResult(WWW www, Action<string> onError, Action<string> onPostResult)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            if (onError != null)
                onError(www.error);
            return false;
        }
        else
        {
            if (onPostResult != null)
                onPostResult(www.text);
            return true;
        }
    }


    /// <summary>
    /// Asks an external IP lookup service for location data in JSON; the reply text goes to
    /// onPostResult unparsed.
    /// </summary>
    public void GetPositioningData(string ip, Action<string> onError, Action<string> onPostResult)
    {
        StartCoroutine(GetPositioningDataRequest(ip, onError, onPostResult));

    }

    private IEnumerator GetPositioningDataRequest(string ip, Action<string> onError, Action<string> onPostResult)
    {
        string url = string.Format("http://int.dpool.sina.com.cn/iplookup/iplookup.php?format={0}&ip={1}",
                    JsonContentType, ip);

        // Without a form, WWW sends a GET.
        WWW www = new WWW(url);
        yield return www;
        CheckResult(www, onError, onPostResult);
    }

    /// <summary>
    /// Reads the image file and hands its raw bytes back through the out parameter base64. It then
    /// posts the Base64 encoding of those same bytes.
    /// </summary>
    public void UploadPicAvatarPath( out byte[] base64,string path,string type,Action<string> onError, Action<string> onPostResult)
    {
        byte[] ba = GetPictureData(path);
        base64 = ba;
        string head = Convert.ToBase64String(ba);
        StartCoroutine(PostUploadPicAvatarRequest(head, type, onError, onPostResult));
    }

    /// <summary>
    /// Same upload as UploadPicAvatarPath, for a caller that already holds the Base64 text.
    /// </summary>
    public void UploadPicAvatarBase64(string base64, string type, Action<string> onError, Action<string> onPostResult)
    {
        StartCoroutine(PostUploadPicAvatarRequest(base64, type, onError, onPostResult));
    }

 
    
    /// <summary>
    /// Posts the form fields userIdx, file and img_type to the postimg endpoint. userIdx comes from
    /// the logged-in user, so User.Entry must be set before calling.
    /// </summary>
    private IEnumerator PostUploadPicAvatarRequest(string base64, string type, Action<string> onError, Action<string> onPostResult)
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdx", Client.Main.Instance.User.Entry.UserId.ToString());
        form.AddField("file", base64);
        form.AddField("img_type", type);
        string url = Client.Main.Instance.GameConfig.HttpBackstageUrlSnakeAPI + "postimg";

        WWW www = new WWW(url, form);
        yield return www;
        CheckResult(www, onError, onPostResult);
    }

    /// <summary>
    /// 获取本地图片
    /// </summary>
    /// <param name="imagepath"></param>
    /// <returns></returns>
    private byte[] GetPictureData(string imagepath)
    {
        // Reads the whole file into one array sized from the stream length. A missing path makes
        // FileStream throw before any request starts.
        FileStream files = new FileStream(imagepath, FileMode.Open);

        byte[] imgByte = new byte[files.Length];

        files.Read(imgByte, 0, imgByte.Length);

        files.Close();

        return imgByte;
    }

   
    /// <summary>
    /// Asks the getImg endpoint for the stored image of one user and type; IconDownloader parses
    /// the reply as HttpImgResult.
    /// </summary>
    public void GetPicPath(string useId,string type, Action<string> onError, Action<string> onPostResult)
    {
        StartCoroutine(GetPicPathRequest(useId, type, onError, onPostResult));
    }

    private IEnumerator GetPicPathRequest(string useId, string type, Action<string> onError, Action<string> onPostResult)
    {
        WWWForm form = new WWWForm();
        form.AddField("userIdx", useId);
        form.AddField("img_type", type);


        string url = Client.Main.Instance.GameConfig.HttpBackstageUrlSnakeAPI + "getImg";

        WWW www = new WWW(url, form);
       
        yield return www;
        CheckResult(www, onError, onPostResult);
    }


    /// <summary>
    /// Generic backstage call in which httpType is the endpoint name appended to the base URL.
    /// </summary>
    public void StartSendHttpRequest(string httpType,Dictionary<string,string> field, Action<string> onError, Action<string> onPostResult)
    {
        StartCoroutine(SendHttpRequest(httpType, field, onError, onPostResult));
    }

    public IEnumerator SendHttpRequest(string httpType,  Dictionary<string, string> field, Action<string> onError, Action<string> onPostResult)
    {
        string url = Client.Main.Instance.GameConfig.HttpBackstageUrlSnakeAPI + httpType;
        WWW www=null;
        // An empty field dictionary sends a GET with no body; one or more entries are sent as a
        // POST form.
        if (field.Count > 0)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> item in field)
            {
                form.AddField(item.Key, item.Value);
            }
            
             www = new WWW(url, form);
        }
        else
        {
             www = new WWW(url);
        }
      
        yield return www;
        CheckResult(www, onError, onPostResult);
    }
}
