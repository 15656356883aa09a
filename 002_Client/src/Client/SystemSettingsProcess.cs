/*
 * Runs the system settings screen as a game process: it reuses an existing SystemSettingsPanel or
 * creates one, shows it for the current tourist mode, and acts as handler for both that panel and
 * a RoleInfo-independent RegistPanel created on first use. The registration panel binds a phone
 * number to the logged-in tourist account over HTTP, and on success the settings panel is redrawn
 * for a registered player. Quitting asks for confirmation and, on Yes, clears the stored login and
 * resets the process stack to the login stage. Update keeps this process alive until Back sets
 * End.
 */
using System;
using System.Collections.Generic;
using DevCommon.Message.Chat;
using Client;
using Common;
using UnityEngine;
using DevCommon;
using UnityEngine.SceneManagement;

namespace Client
{
    internal class SystemSettingsProcess : GameProcess, SystemSettingsPanel.IHandler, RegistPanel.IHandler
    {
        private SystemSettingsPanel m_systemSettingsPanel;
        private RegistPanel m_registPanel;
        private enum Stage
        {
            Normal = 0,
            End = 1
        }

        private Stage m_stage;

        #region Constructor

        public SystemSettingsProcess(Action<GameProcess> onPop) : base(onPop)
        {
            m_stage = Stage.Normal;
            // A panel already in the scene is reused; a new one is created only when none is
            // found.
            m_systemSettingsPanel = Find<SystemSettingsPanel>() ?? SystemSettingsPanel.Creat(AssetParameter);
            m_systemSettingsPanel.Initialize(this);
            m_systemSettingsPanel.Reset(Main.Instance.PrefsManager.TouristsMode);
        }
        #endregion
        #region Update

        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Normal:
                    return this;
                case Stage.End:
                    return null;
                default:
                    throw new ArgumentNullException("unknown Stage: " + m_stage);
            }
        }
        #endregion
        #region Release
        /// <summary>
        /// Destroys the registration panel as well, if it was ever created.
        /// </summary>
        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (m_systemSettingsPanel != null)
            {
                UnityEngine.Object.Destroy(m_systemSettingsPanel.gameObject);
            }
            if (m_registPanel != null)
            {
                UnityEngine.Object.Destroy(m_registPanel.gameObject);
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Sends a bindPhone request with the stored login user id, phone, password and SMS code.
        /// Transport errors are only logged. Status "0" leaves tourist mode, hides the registration
        /// panel and redraws the settings, which hides the register button; any other status is
        /// shown on the registration panel through a StatusCode. key.
        /// </summary>
        void RegistPanel.IHandler.OnRegist(string accout, string password, string registNum)
        {
            Main.Instance.HttpClient.StartSendHttpRequest("bindPhone", new Dictionary<string, string>
            {
                {"userId",Main.Instance.PrefsManager.LoginUserId},
                {"phone", accout},
                {"password",password },
                {"code", registNum}

            }, s =>
            {
                Debug.Log("error: " + s);
            }, result =>
            {
                var httpResultObj = JsonUtility.FromJson<HttpClient.HttpRegistResult>(result);
                if (httpResultObj.status == "0")
                {
                    Main.Instance.PrefsManager.TouristsMode = false;
                    m_registPanel.Show = false;
                    UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.TouristsBind"], Main.Instance.LocalizationSet.StringTable["RegistPanel.TouristsBindSuccess"], m_systemSettingsPanel);
                    m_systemSettingsPanel.Reset(Main.Instance.PrefsManager.TouristsMode);
                }
                else
                {
                    UIMessageBox.CreateModel("StatusCode." + httpResultObj.status, m_registPanel);
                }
            });
        }

        /// <summary>
        /// Asks for a signup SMS code; nothing is shown on success, only a StatusCode. message for
        /// a non-zero status.
        /// </summary>
        void RegistPanel.IHandler.OnGetRegistNum(string accout)
        {
            Main.Instance.HttpClient.StartSendHttpRequest("sendSms", new Dictionary<string, string>
            {
                {"phone", accout},
                {"type","signup" }
            }, s =>
            {
                Debug.Log("error: " + s);
            }, result =>
            {
                var httpResultObj = JsonUtility.FromJson<HttpClient.HttpResult>(result);
                if (httpResultObj.status != "0")
                {
                    UIMessageBox.CreateModel("StatusCode." + httpResultObj.status, m_registPanel);
                }
            });

        }

        void RegistPanel.IHandler.OnBack()
        {
            m_registPanel.Show = false;
        }

        /// <summary>
        /// Creates the registration panel on first use and reuses it afterwards; Initialize runs
        /// again on every open.
        /// </summary>
        void SystemSettingsPanel.IHandler.OnRegist()
        {
            if (m_registPanel == null)
            {
                m_registPanel = RegistPanel.Creat(AssetParameter);
            }
            m_registPanel.Initialize(this);
            m_registPanel.Show = true;
        }

        void SystemSettingsPanel.IHandler.OnQuit()
        {
            QuitAccount();
        }

        /// <summary>
        /// The warning text depends on tourist mode. On Yes the stored user id and key are cleared
        /// before disconnecting, so they are not kept after the reset to the login stage; No only
        /// closes the box.
        /// </summary>
        public void QuitAccount()
        {
            UIMessageBox messageBox = null;
            messageBox = UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                                                  Main.Instance.LocalizationSet.StringTable[Main.Instance.PrefsManager.TouristsMode ? "Error.UnRegistQuitYesOrNo" : "Error.QuitYesOrNo"], UIMessageBox.Style.YesNo, s =>
                                                  {
                                                      if (s == UIMessageBox.Button.Yes)
                                                      {
                                                          Main.Instance.PrefsManager.LoginUserId = string.Empty;
                                                          Main.Instance.PrefsManager.LoginMcKey = string.Empty;
                                                          Main.Instance.User.Disconnect();
                                                          Main.Instance.ProcessMgr.Reset(RootProcess.Stage.Login);
                                                      }
                                                      messageBox = null;
                                                  });
            messageBox.Show = true;
        }

        /// <summary>
        /// Ends this process; Update returns null from then on.
        /// </summary>
        void SystemSettingsPanel.IHandler.OnBack()
        {
            m_stage = Stage.End;
        }

        #endregion
    }
}
