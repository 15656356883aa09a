/*
 * Runs the client as a single persistent Unity object that builds the core services in Start and
 * pumps the process manager and both network peers each frame. It bridges to the Android activity
 * for the album, payments, web views, network checks and package downloads. The native side
 * reports results back through public single-string methods, which either run a stored one-shot
 * callback or write a code into m_status for ApkVersionProcess to read. Base resources and data
 * config are loaded on demand, and data parsing can run on a worker thread and set a flag when
 * finished. It also serves as the log sink and as the handler for server login, HTTP and Photon
 * connection events.
 */
using System;
using System.Linq;
using UnityEngine;
using Module.Logic;
using Module.Log;
using System.IO;
using DevCommon.Common.Lib;
using DevCommon.Message.Login;
using Snake.Protocol;
using System.Security.Cryptography;
using Snake.UserSc;
using DevCommon.Message.Battle;
using DevCommon.Message.Pay;
using DevCommon.Snake.Config;

namespace Client
{
    /// <summary>
    /// Only the first instance survives Awake; it is exposed through Instance and kept across scene
    /// loads.
    /// </summary>
    class Main : MonoBehaviour, ILog, Entry.User.IHandler, PrefsManager.IHandler, HttpClient.IHandler, Net.PhotonClient.IHandler
    {
        /// <summary>
        /// Multicast delegate: each OpenAlbum call adds a callback, and all of them run together on
        /// the next image result.
        /// </summary>
        private static PickImageCallBack s_pickImageCallBack = null;
        public delegate void PickImageCallBack(string base64);
        public enum IpType
        {
            InNet,
            OutNet,
        }
        public IpType Ip { get; set; }
        /// <summary>
        /// InNet selects the first entry of GameConfig.IpConfigs and OutNet the second, so that
        /// array needs at least two entries.
        /// </summary>
        public GameConfig.IpConfig IpConfig
        {
            get
            {
                switch (Instance.Ip)
                {
                    case IpType.InNet:
                        return this.GameConfig.IpConfigs[0];
                    case IpType.OutNet:
                        return this.GameConfig.IpConfigs[1];
                    default:
                        throw new ArgumentNullException("unknow type: " + Instance.Ip);
                }
            }
        }

        public const string WeiXin = "WX";
        public const string ZhiFuBao = "ZFB";
        /// <summary>
        /// Asks the current Android activity to open the album; the image result comes back through
        /// PickImageCallBack_Base64.
        /// </summary>
        public static void OpenAlbum(PickImageCallBack pickImageCallBack = null)
        {
            var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jd = jo.GetStatic<AndroidJavaObject>("currentActivity");
            jd.Call("openAlbum");
            s_pickImageCallBack += pickImageCallBack;
        }

        /// <summary>
        /// Empty image data throws before the callbacks are cleared, so registered callbacks stay
        /// pending.
        /// </summary>
        public void PickImageCallBack_Base64(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                throw new ArgumentNullException("no img data in unity from ios");
            }
            if(s_pickImageCallBack != null)
            {
                s_pickImageCallBack(base64);
            }
            // Cleared after one delivery, so every callback runs at most once.
            s_pickImageCallBack = null;
        }

        /// <summary>
        /// Passes the activity one string made of the pay type and token separated by a space, for
        /// example "WX" and "t1" give "WX t1".
        /// </summary>
        public static void OpenPay(string payType, DevCommon.Snake.Config.GameEntry.PayTemplate template, string orderId, string tokenId)
        {
            var content = string.Format("{0} {1}", payType, tokenId);
            Debug.Log(payType);
            var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jd = jo.GetStatic<AndroidJavaObject>("currentActivity");
            jd.Call("openPay", content);
        }

        /// <summary>
        /// An empty result is only logged; a non-empty one is sent as a receipt with IsSandbox set
        /// to true, and the server's result code is shown in a message box.
        /// </summary>
        public void OnPayCallback(string payResult)
        {
            if (string.IsNullOrEmpty(payResult))
            {
                UnityEngine.Debug.Log("payResult : Fail");
            }
            else
            {
                User.StartReceiptWithAppStoreRequest(new ReceiptWithAppStoreRequestMessage() 
                { 
                    ReceiptData = payResult ,
                    IsSandbox = true
                }, (s) =>
                {
                    UIMessageBox.CreateModel(s.R.ToString(), null);
                });
            }
        }

        /// <summary>
        /// Exactly "1" enables UI clicks; any other value disables them.
        /// </summary>
        public void OnUIClickStatus(string status)
        {
            Debug.Log("OnUIClickStatus: " + status);
            UIRoot.UICanClick = status == "1";
        }

        /// <summary>
        /// Holds a single callback; each OpenUrl call replaces the previous one instead of adding
        /// to it.
        /// </summary>
        private static UrlCallBack s_urlCallBack;
        //delegate
        public delegate void UrlCallBack();
        public static void OpenUrl(string url, UrlCallBack onCallBack = null)
        {
            var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jd = jo.GetStatic<AndroidJavaObject>("currentActivity");
            jd.Call("openUrl", url);
            s_urlCallBack = onCallBack;
        }

        /// <summary>
        /// Runs the stored callback once when the web view closes, then clears it.
        /// </summary>
        public void OnWebViewBackCallback(string info)
        {
            Debug.Log("OnWebViewBackCallback");
            if(s_urlCallBack != null)
            {
                s_urlCallBack();
            }
            s_urlCallBack = null;
        }

        /// <summary>
        /// Progress and completion of this download come back through the DownloadApk callbacks
        /// below.
        /// </summary>
        public static void StartDownloadApk(string url)
        {
            var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jd = jo.GetStatic<AndroidJavaObject>("currentActivity");
            jd.Call("startDownload", url);
        }

        /// <summary>
        /// The result comes back through NetWorkSetting.
        /// </summary>
        public static void CheckNetWorkSetting()
        {
            var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var jd = jo.GetStatic<AndroidJavaObject>("currentActivity");
            jd.Call("CheckNetWorkSetting");
        }

        /// <summary>
        /// These callbacks map download events to fixed codes: paused -4, -2, finished -1 and
        /// failed -3, which ApkVersionProcess.ChangeState handles.
        /// </summary>
        public void DownloadApkPaused(string status)
        {
            m_status = -4;
        }
        public void DownloadApkPrefab(string status)
        {
            m_status = -2;
        }
        public void DownloadApkOk(string status)
        {
            m_status = -1;
        }
        /// <summary>
        /// Last progress string received, used to skip parsing when the same value repeats.
        /// </summary>
        private string m_lastsTatus;
        public void DownloadApkRunning(string progress)
        {
            if(m_lastsTatus == progress)
            {
                return;
            }
            m_lastsTatus = progress;
            // Progress must be an integer string, or int.Parse throws; the value becomes the
            // percentage shown by ApkVersionProcess.
            m_status = int.Parse(progress);
        }
        public void DownloadApkFailed(string status)
        {
            m_status = -3;
        }
        /// <summary>
        /// Offsets the native status by -10, so "0", "1" and "2" give -10, -9 and -8, which
        /// ApkVersionProcess treats as no action, a non-wifi prompt and an immediate download.
        /// </summary>
        public void NetWorkSetting(string status)
        {
            m_status = -10 + int.Parse(status);
        }

        /// <summary>
        /// Starts at 0, which ApkVersionProcess shows as 0% progress until a callback writes
        /// another value.
        /// </summary>
        private int m_status;
        public int DownloaderStatus { get { return m_status; } }

        public static Main Instance { get { return s_instance; } }
        static Main s_instance;
        /// <summary>
        /// A duplicate Main, for example one in a scene loaded later, is destroyed at once so only
        /// one set of services exists.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                DestroyImmediate(gameObject);
            }
        }
        private ProcessManager m_processMgr;
        private PrefsManager m_prefsManager;
        private AudioManager m_audioManager;
        private AssetParameter m_parameter;
        UIRoot m_uiRoot;
        LocalizationSet m_localizationSet;
        DesignatedMatSet m_designatedMatSet;
        GameConfig m_gameConfig;
        AudioConfig m_audioConfig;
        Entry.User m_user;
        Snake.UserSc.UserSc m_userSc;
        HttpClient m_httpClient;
        Downloader m_downloader;
        SyncLoadAsset m_syncLoadAsset;
        SensitiveWords m_sensitiveWords;
        UIMessageBox m_disconnectMessageBox;
        bool m_isBaseLoadRes = false;
        bool m_isInitDataConfig = false;
        /// <summary>
        /// Builds the core services; Instance is already set in Awake, which PrefsManager relies
        /// on.
        /// </summary>
        void Start()
        {
            UnityEngine.Application.logMessageReceived += LogCallback;
            m_isBaseLoadRes = false;
            Application.runInBackground = true;//设置后台运行
            Application.targetFrameRate = 30;//设定帧数

            // GameConfig must be loaded before the PrefsManager is built, because its constructor
            // reads Main.Instance.GameConfig.DefaultLanguage.
            Game.Initialize(this);

            // Load configs.
            m_gameConfig = Resources.Load<GameConfig>("GameConfig");

            // Instantiate components.
            m_prefsManager = new PrefsManager(this);
            // The HTTP client, downloader and sync loader are added as components on this
            // persistent object, so they also survive scene loads.
            m_audioManager = AudioManager.Create(gameObject);
            ProtocolModule.Initailize();

            m_processMgr = new ProcessManager();
            m_httpClient = gameObject.AddComponent<HttpClient>();
            m_httpClient.Initialized(this);
            m_downloader = gameObject.AddComponent<Downloader>();
            m_downloader.Initialized();
            m_syncLoadAsset = gameObject.AddComponent<SyncLoadAsset>();
            m_parameter = new AssetParameter();



            // Server-wait notifications from Entry.User show the waiting panel on true and hide it
            // on false.
            Entry.User.s_onServerWaitCallback = (s) => 
            {
                if(s)
                {
                    UIWaitingPanel.Creat();
                }
                else
                {
                    UIWaitingPanel.Hide();
                }
            };

            // Instantiate root.
            m_uiRoot = Instantiate(Resources.Load<UIRoot>("UI/Prefab/UIRoot"));
            ShowFps.EnableFps = true;
            // The root process starts after the UI root exists, and Update drives it from the next
            // frame on.
            m_processMgr.CreatRootProcess();
        }
        /// <summary>
        /// Must run after Ip is chosen, because IpConfig picks the server addresses from it. Until
        /// this runs User is null, Update skips both peers, and the UserId getters would throw.
        /// </summary>
        public void InitUserPeer()
        {
            m_user = new Entry.User(this,IpConfig.Ip, m_gameConfig.ServerPort,
                m_gameConfig.LoginServerApp, m_gameConfig.CurrentChannel);
            m_userSc = new Snake.UserSc.UserSc(IpConfig.ScIp, this);
        }

        /// <summary>
        /// Runs its body once; later calls return at once whatever isNeedThread is.
        /// </summary>
        public void LoaderBaseRes(bool isNeedThread = true)
        {
            if(!m_isBaseLoadRes)
            {
                // The asset bundle manager is set up first, since the localization, data config
                // and audio loads below read from it.
                AssetBundleManager.Initailize(null);
                m_localizationSet = new LocalizationSet();
                InitalizeDataConfig(isNeedThread);
                m_designatedMatSet = new DesignatedMatSet();
                m_audioConfig = AssetBundleManager.LoadAsset<AudioConfig>("Audio/AudioConfig", m_parameter);
                m_isBaseLoadRes = true;
                m_sensitiveWords= new SensitiveWords();
            }
            
        }

        /// <summary>
        /// Mirrors every Unity log message, with its stack trace, into the debug console.
        /// </summary>
        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            DebugConsole.Log("--------------------------------------\n" 
                + condition + " from: " + stackTrace);
        }

        /// <summary>
        /// A false result from the process manager quits the app before the peers are processed for
        /// that frame.
        /// </summary>
        void Update()
        {
            if(!m_processMgr.Update())
            {
                Application.Quit();
                return;
            }

            if(m_user != null)
            {
                m_user.Process();
            }

            if(m_userSc != null)
            {
                m_userSc.Process();
            }

            ShowFps.Update();
            if (SamplePing.EnableShow)
            {
                SamplePing.OnShowUpdate();
            }
        }

        void OnGUI()
        {
            ShowFps.OnGUI();
            if (SamplePing.EnableShow)
            {
                SamplePing.OnShowGUI();
            }
        }

        #region ILog
        void ILog.Log(object obj)
        {
            Debug.Log(obj);
        }

        void ILog.LogWarning(object obj)
        {
            Debug.LogWarning(obj);
        }

        void ILog.LogError(object obj)
        {
            Debug.LogError(obj);
        }

        /// <summary>
        /// Tag 1 draws in red; every other tag draws in white.
        /// </summary>
        void ILog.DrawLine(FVector2 start, FVector2 end, int tag)
        {
            var color = Color.white;
            if (tag == 0)
            {
            }
            else if (tag == 1)
            {
                color = Color.red;
            }

            UnityEngine.Debug.DrawLine(start.ToVector2(), end.ToVector2(), color);
        }
        #endregion

        #region PhotonClient.IHandler
        /// <summary>
        /// Any status other than Connect counts as a disconnect.
        /// </summary>
        void Net.PhotonClient.IHandler.ConnectStatus(ExitGames.Client.Photon.StatusCode statusCode)
        {
            Debug.Log(statusCode);
                if (statusCode != ExitGames.Client.Photon.StatusCode.Connect)
                {
                    // Shows at most one disconnect dialog while one is open; the field is cleared
                    // when a button is pressed.
                    if(m_disconnectMessageBox == null)
                    {
                        m_disconnectMessageBox = UIMessageBox.CreateModel(
                        LocalizationSet.StringTable["Error.StatusCode.Title"],
                        LocalizationSet.StringTable["Error.StatusCode." + statusCode.ToString()],
                        UIMessageBox.Style.RetryCancel, (s) =>
                        {
                            // Cancel resets the process manager to the login stage, and any other
                            // button resets it to quick login.
                            if (s == UIMessageBox.Button.Cancel)
                            {
                                m_processMgr.Reset(RootProcess.Stage.Login);
                            }
                            else
                            {
                                m_processMgr.Reset(RootProcess.Stage.QuickLogin);
                            }
                            m_disconnectMessageBox = null;
                        });
                    };
                    
                    // Hides the waiting panel on every disconnect, even when a dialog is already
                    // showing.
                    UIWaitingPanel.Hide();
                }

        }

        #endregion

        #region Entry.User.IHandler
        /// <summary>
        /// Hides the waiting panel and disables UI buttons before showing the play-limit message.
        /// </summary>
        void Entry.User.IHandler.OnIndulge(IndulgeMessage indulge)
        {
            Entry.User.s_onServerWaitCallback(false);
            UIRoot.DoAcitveBtn(false);
            switch (indulge.Tag)
            {
                case IndulgeMessage.Type.Indulge:
                    // Storing the box in m_disconnectMessageBox stops ConnectStatus from opening
                    // another dialog while this field is set.
                    m_disconnectMessageBox = UIMessageBox.CreateModel("Indulge", null);
                    break;
                case IndulgeMessage.Type.NoPlay:
                    {
                        m_disconnectMessageBox = UIMessageBox.CreateModel(
                        m_localizationSet.StringTable["Error.Title"], 
                        m_localizationSet.StringTable["Error.NoPlay"], 
                        UIMessageBox.Style.Ok, (b) =>
                        {
                            m_processMgr.Reset(RootProcess.Stage.Login);
                        });
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Once the server replies, the pay template is looked up and OpenPay is called with no pay
        /// type, order or token.
        /// </summary>
        public void StartInAppPay(uint payId)
        {
            User.StartPayInAppleRequest(new PayInAppleRequestMessage() 
            {
                PayId = payId
            }, (s) => 
            {
                var template = DataConfig.Instance.PayTemplate.Find(payId);
                OpenPay(null, template, null, null);
            });
        }

        /// <summary>
        /// Any pay type other than WeiXin, including ZhiFuBao and unknown strings, is sent as
        /// alipay.
        /// </summary>
        public void StartPay(uint payId,string payType)
        {
            var mcType = PayRequestMessage.PayMcType.AND_SDK;
            var type = PayRequestMessage.PayType.alipay;
            if(payType == WeiXin)
            {
                type = PayRequestMessage.PayType.weixin;
            }
            User.StartPayRequest(new PayRequestMessage() 
            {
                PayId = payId,
                McType = mcType,
                Type = type
            }, (s) => 
            {
                UnityEngine.Debug.Log(s.ToString());
                if(s.R == PayResultMessage.Result.Ok)
                {
                    // Errors from the template lookup or the native call are logged and do not
                    // escape the server callback.
                    try
                    {
                        var template = DataConfig.Instance.PayTemplate.Find(payId);
                        OpenPay(payType, template, s.OrderId, s.TokenId);
                    }
                    catch(Exception e)
                    {
                        UnityEngine.Debug.Log("error:" + e);
                    }

                }
                else
                {
                    UIMessageBox.CreateModel(s.R.ToString(), null);
                }
            });
        }

        /// <summary>
        /// Disconnects only the peers that InitUserPeer has created.
        /// </summary>
        void OnApplicationQuit()
        {
            Debug.Log("OnApplicationQuit");
            if (m_user != null)
            {
                m_user.Disconnect();
            }
            if(m_userSc != null)
            {
                m_userSc.Disconnect();
            }
        }
        public HttpClient HttpClient
        {
            get { return m_httpClient; }
        }

        public ProcessManager ProcessMgr
        {
            get
            {
                return m_processMgr;
            }
        }

        public PrefsManager PrefsManager
        {
            get
            {
                return m_prefsManager;
            }
        }

        public DesignatedMatSet DesignatedMatSet
        {
            get
            {
                return m_designatedMatSet;
            }
        }

        public GameConfig GameConfig
        {
            get
            {
                return m_gameConfig;
            }
        }

        public UIRoot UIRoot
        {
            get
            {
                return m_uiRoot;
            }
        }
        public Entry.User User
        {
            get
            {
                return m_user;
            }
        }

        public Snake.UserSc.UserSc UserSc
        {
            get
            {
                return m_userSc;
            }
        }

        /// <summary>
        /// Reads through m_user, so it throws if InitUserPeer has not run yet.
        /// </summary>
        uint PrefsManager.IHandler.UserId
        {
            get { return m_user.Entry.UserId; }
        }

        public LocalizationSet LocalizationSet
        {
            get 
            { 
                return m_localizationSet; 
            }
        }

        uint HttpClient.IHandler.UserId
        {
            get { return User.Entry.UserId; }
        }

        public Downloader Downloader
        {
            get { return m_downloader; }
        }

        public AssetParameter AssetParameter
        {
            get { return m_parameter; }
        }

        public AudioManager AudioManager
        {
            get
            {
                return m_audioManager;
            }
        }

        public AudioConfig AudioConfig
        {
            get
            {
                return m_audioConfig;
            }
        }

        public SensitiveWords SensitiveWords
        {
            get
            {
                return m_sensitiveWords;
            }
        }

        /// <summary>
        /// Becomes true once DataConfig.Initailize returns; with threaded loading, callers poll it
        /// to know when the data is ready.
        /// </summary>
        public bool IsInitDataConfig
        {
            get
            {
                return m_isInitDataConfig;
            }
        }

        public SyncLoadAsset SyncLoadAsset
        {
            get
            {
                return m_syncLoadAsset;
            }
        }

        /// <summary>
        /// All sixteen config assets are loaded first on the calling thread, and only the parsing
        /// in DataConfig.Initailize may move to a worker thread.
        /// </summary>
        private void InitalizeDataConfig(bool isNeedThread)
        {
            var assetParmeter = m_parameter;
            
            var dataConfigXml = AssetBundleHelper.LoadTextConfig
                ("Snake/DataConfig", assetParmeter);
            var snakeSkinTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/SnakeSkinTemplate", assetParmeter);
            var gameModeTemplatesXml = AssetBundleHelper.LoadTextConfig
                ("Snake/GameModeTemplate", assetParmeter);
            var infectWorldTemplateBytes = AssetBundleHelper.LoadBinaryConfig
                ("Snake/InfectWorldTemplate", assetParmeter);
            var itemWorldTemplateBytes = AssetBundleHelper.LoadBinaryConfig
                ("Snake/ItemWorldTemplate", assetParmeter);
            var survivalWorldTemplateBytes = AssetBundleHelper.LoadBinaryConfig
                ("Snake/SurvivalWorldTemplate", assetParmeter);
            var traditionWorldTemplateBytes = AssetBundleHelper.LoadBinaryConfig
                ("Snake/TraditionWorldTemplate", assetParmeter);
            var vipWorldTemplateBytes = AssetBundleHelper.LoadBinaryConfig
                ("Snake/VipWorldTemplate", assetParmeter);
            var playerNameTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/PlayerNameTemplate", assetParmeter);
            var itemTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/ItemTemplate", assetParmeter);
            var dropItemTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/DropItemTemplate", assetParmeter);
            var shopItemTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/ShopItemTemplate", assetParmeter);
            var signTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/SignTemplate", assetParmeter);
            var achievementTemaplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/AchievementTemplate", assetParmeter);
            var payTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/PayTemplate", assetParmeter);
            var activeTemplateXml = AssetBundleHelper.LoadTextConfig
                ("Snake/ActiveTemplate", assetParmeter);

            // The threaded path skips parsing when the data is already initialized; the direct
            // path below always parses again.
            if(isNeedThread)
            {
                if (!m_isInitDataConfig)
                {
                    System.Threading.Thread thread = new System.Threading.Thread(
                        new System.Threading.ThreadStart(() =>
                        {
                            DataConfig.Initailize(dataConfigXml, snakeSkinTemplateXml,
                            gameModeTemplatesXml, infectWorldTemplateBytes,
                            itemWorldTemplateBytes, survivalWorldTemplateBytes,
                            traditionWorldTemplateBytes, vipWorldTemplateBytes,
                            playerNameTemplateXml, itemTemplateXml,
                            dropItemTemplateXml, shopItemTemplateXml,
                            signTemplateXml, achievementTemaplateXml,
                            payTemplateXml, activeTemplateXml);
                            // Set from the worker thread, so readers on the main thread see true
                            // only after parsing has finished.
                            m_isInitDataConfig = true;
                        }));
                    thread.Start();
                }
            }
            else
            {
                // Without a thread, parsing blocks the caller until the data is ready.
                DataConfig.Initailize(dataConfigXml, snakeSkinTemplateXml,
                gameModeTemplatesXml, infectWorldTemplateBytes,
                itemWorldTemplateBytes, survivalWorldTemplateBytes,
                traditionWorldTemplateBytes, vipWorldTemplateBytes,
                playerNameTemplateXml, itemTemplateXml,
                dropItemTemplateXml, shopItemTemplateXml,
                signTemplateXml, achievementTemaplateXml,
                payTemplateXml, activeTemplateXml);
                m_isInitDataConfig = true;
            }
            

        }
        /// <summary>
        /// Releases the asset parameter shared by resource and config loads.
        /// </summary>
        public void Release()
        {
            m_parameter.Dispose();
        }
    }
}
