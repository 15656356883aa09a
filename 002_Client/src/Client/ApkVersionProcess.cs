/*
 * Checks on Android whether the installed app version matches the version text published under the
 * resource URL, and if not drives a download of the new package. The constructor requests the
 * version file and, on mismatch, asks the user to confirm, which leads to a network check through
 * Main. Native callbacks in Main then write status codes that Update reads each frame through
 * Main.Instance.DownloaderStatus. Codes of 0 or more are shown as download progress; negative
 * codes go to ChangeState, which reacts to each distinct code once. The process stays active until
 * the versions match, and otherwise the app quits.
 */
using System;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// Returning null from Update ends this process's work, while returning this keeps it running
    /// for another frame.
    /// </summary>
    class ApkVersionProcess : GameProcess
    {
        public enum Stage
        {
            Null,
            Normal,
        }
        /// <summary>
        /// Null means no update is needed; Normal keeps Update polling the downloader status.
        /// </summary>
        Stage m_stage;
        System.Action<LoadingPanel.Content> m_onUpdate;
        string m_newApkUrl;
        /// <summary>
        /// Last code handled by ChangeState; -100 matches no case, so the first real code is always
        /// handled.
        /// </summary>
        int m_downloadApkState = -100;
        public ApkVersionProcess(System.Action<GameProcess> onPop, System.Action<LoadingPanel.Content> onUpdate) 
            : base (onPop)
        {
            m_stage = Stage.Normal;
            m_onUpdate = onUpdate;
            // PlatformStage is fixed to Android, so the PC and iOS cases, which skip the check,
            // are never reached.
            switch (Platform.PlatformStage)
            {
                case Platform.Stage.PC:
                case Platform.Stage.Ios:
                    m_stage = Stage.Null;
                    break;
                case Platform.Stage.Android:
                    // If the version file fails to load, the user can only acknowledge the message
                    // and the app quits.
                    var fileLoader = (TextLoader)Main.Instance.Downloader.TryGetFileNoInDict
                        (Main.Instance.GameConfig.ResUrl + "apk/apkVer.txt", typeof(TextLoader), (s) =>
                        {
                            Debug.Log("error: " + s);
                            UIUpdateMessageBox.CreateModel("版本更新", string.Format("请检测网络是否正常"),
                                UIUpdateMessageBox.Style.CustomCancel, (button) =>
                                {
                                    Application.Quit();
                                }, "确定");
                        });
                    // The stage stays Normal until this callback runs, so Update shows progress
                    // from the initial status code until then.
                    fileLoader.Act = (s) =>
                        {
                            Debug.Log(" CurrentAndroidBundleVersion.Version "
                                + CurrentAndroidBundleVersion.Version + "  " + s.Text);
                            // Only an exact string match with the installed version counts as up
                            // to date; any other text triggers the update prompt.
                            if (CurrentAndroidBundleVersion.Version == s.Text)
                            {
                                m_stage = Stage.Null;
                            }
                            else
                            {
                                // The fetched version text is URL-escaped and inserted into the
                                // package file name of the download URL.
                                m_newApkUrl = string.Format("https://www.apk-download.example/download/snake_{0}.apk", Uri.EscapeDataString(s.Text));
                                UIUpdateMessageBox.CreateModel("版本更新", string.Format("当前版本过低，更新后才能继续游戏"),
                                    UIUpdateMessageBox.Style.CustomCancel, (button) =>
                                    {
                                        // Custom starts the network check, whose result comes back
                                        // through Main.NetWorkSetting as a code of -10 plus the
                                        // native status.
                                        if(button == UIUpdateMessageBox.Button.Custom)
                                        {
                                            Main.CheckNetWorkSetting();
                                        }
                                        else
                                        {
                                            Application.Quit();
                                        }
                                    }, "下载更新包");
                            }
                            
                        };
                    break;
            }
        }

        /// <summary>
        /// Called every frame; a Stage value outside the enum throws.
        /// </summary>
        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Null:
                    return null;
                case Stage.Normal:
                    // Non-negative codes are treated as a download percentage; for example 45
                    // gives Progress 0.45 and the text "下载中45%".
                    if (Main.Instance.DownloaderStatus > -1)
                    {
                        m_onUpdate(new LoadingPanel.Content()
                        {
                            Progress = Main.Instance.DownloaderStatus / 100f,
                            Text = string.Format("下载中{0}%", Main.Instance.DownloaderStatus)
                        });
                    }
                    else
                    {
                        // Negative codes are the download and network events written by Main's
                        // native callbacks.
                        ChangeState(Main.Instance.DownloaderStatus);
                    }
                    return this;
                default:
                    throw new ArgumentNullException("unknown type: " + m_stage);
            }
        }

        /// <summary>
        /// Handles each code once until it changes, so dialogs are not recreated every frame while
        /// the status stays the same.
        /// </summary>
        public void ChangeState(int state)
        {
            if(m_downloadApkState == state)
            {
                return;
            }
            m_downloadApkState = state;
            switch (m_downloadApkState)
            {
                // -1 marks a finished download: progress is shown full and the app quits.
                case -1:
                    m_onUpdate(new LoadingPanel.Content()
                    {
                        Progress = 1f,
                        Text = "下载完成"
                    });
                    Application.Quit();
                    break;
                // -3 is a failed download; retrying resets the last code so a repeated -3 shows
                // this dialog again.
                case -3:
                    UIUpdateMessageBox.CreateModel("版本更新", string.Format("下载失败，请检测网络或者联系客服"),
                         UIUpdateMessageBox.Style.CustomCancel, (button) =>
                         {
                             if (button == UIUpdateMessageBox.Button.Custom)
                             {
                                 m_downloadApkState = -100;
                                 Main.StartDownloadApk(m_newApkUrl);
                             }
                             else
                             {
                                 Application.Quit();
                             }
                         }, "重新下载");
                    break;
               // -4 is a paused download; any button other than Custom quits.
               case -4:
                    UIUpdateMessageBox.CreateModel("版本更新", string.Format("请检测网络是否正常"),
                         UIUpdateMessageBox.Style.CustomCancel, (button) =>
                         {
                             if (button != UIUpdateMessageBox.Button.Custom)
                             {
                                 Application.Quit();
                             }
                         }, "确定");
                    break;
            	// -10 needs no action. Codes with no case, such as -2, are recorded and otherwise
            	// ignored.
            	case -10:
                    break;
                // -9 asks for confirmation before downloading, warning about extra data charges on
                // a non-wifi network.
                case -9:
                   UIUpdateMessageBox.CreateModel("版本更新", "当前网络处于非wifi状态下，下载可能产生额外的流量资费（由网络运营商收取），确定下载吗？",
                         UIUpdateMessageBox.Style.CustomCancel, (button) =>
                         {
                             if (button == UIUpdateMessageBox.Button.Custom)
                             {
                                 Main.StartDownloadApk(m_newApkUrl);
                             }
                             else
                             {
                                 Application.Quit();
                             }
                         }, "确定");
                    break;
                // -8 starts the download with no prompt.
                case -8:
                    Main.StartDownloadApk(m_newApkUrl);
                    break;
            }
        }

    }
}
