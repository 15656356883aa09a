/*
 * Runs the client's login flow as a game process. The constructor shows a waiting panel and starts
 * two server connections. Each connection callback bumps a counter, and only when both have
 * reported does StartLogin either open the login panel or, on mobile, try a quick HTTP sign-in
 * with saved credentials. Every successful path (manual, registration, visitor or quick sign-in)
 * ends in OnLogin, which chains the login-server request and then the Sc request. OnLogin's
 * callbacks move m_stage off Login, after which Update hands control to m_mainStatusProcess.
 * Panels are created lazily and their GameObjects are destroyed in ManagedObjectRelease.
 */
using System;
using System.Collections.Generic;
using Client;
using DevCommon;
using DevCommon.Message.Email;
using DevCommon.Message.Login;
using DevCommon.Sc.Message;
using UnityEngine;

namespace Client
{
	internal class LoginProcess : GameProcess, LoginPanel.IHandler, RegistPanel.IHandler
	{
		#region Stage

		/// <summary>
		/// Update keeps this process running only in Login; both other stages hand over to
		/// m_mainStatusProcess.
		/// </summary>
		private enum Stage
		{
	        /// <summary>
	        /// 请求登陆
	        /// </summary>
			Login,
	        /// <summary>
	        /// 登陆服务器
	        /// </summary>
			EnterGameServer,
	        /// <summary>
	        /// 断线重连
	        /// </summary>
			BattleReEnterServer,
	    }

		#endregion //Stage

		private LoginPanel m_loginPanel;
		private RegistPanel m_registPanel;
		private MainStatusProcess m_mainStatusProcess;
		/// <summary>
		/// Changed only inside OnLogin's server callbacks, never by the panels directly.
		/// </summary>
		private Stage m_stage;
		/// <summary>
		/// 链接计数
		/// </summary>
		private byte m_linkCount;

		/// <summary>
		/// quickLogin is captured by both connect callbacks, so whichever connection finishes
		/// second decides the login path.
		/// </summary>
		public LoginProcess(bool quickLogin, Action<GameProcess> onPop = null)
			: base(onPop)
		{
			m_stage = Stage.Login;

	        //初始化Login和Sc服务器
	        UIWaitingPanel.Creat();
			// Both connections share CheckLogin as their callback, so their completion order does
			// not matter.
			Main.Instance.User.Connect(Main.Instance.IpConfig.Ip, Main.Instance.GameConfig.ServerPort,
				Main.Instance.GameConfig.LoginServerApp, () => { CheckLogin(quickLogin);});
	        ((Module.Logic.UserBase) Main.Instance.UserSc).Connect(() => { CheckLogin(quickLogin);});

			// Created up front so OnLogin's callbacks can call Initailize on it before Update
			// returns it.
			m_mainStatusProcess = new MainStatusProcess(null);
		}

	    /// <summary>
	    /// 检查登陆
	    /// </summary>
	    /// <param name="quickLogin"></param>
		private void CheckLogin(bool quickLogin)
	    {
	        // The first completion makes the count 1 and the second makes it 2, which starts
	        // login. A later call would make it 3 and would not restart login.
	        m_linkCount++;
			if (m_linkCount == 2)
			{
				StartLogin(quickLogin);
			}
		}
		/// <summary>
		/// Returning this keeps the process active for another frame, and returning
		/// m_mainStatusProcess switches to it.
		/// </summary>
		public override GameProcess Update()
		{
			switch (m_stage)
			{
				case Stage.Login:
					break;
				case Stage.EnterGameServer:
					return m_mainStatusProcess;
				case Stage.BattleReEnterServer:
					return m_mainStatusProcess;
				default:
					throw new ArgumentNullException("unknown Stage: " + m_stage);
			}

			return this;
		}

	  

		#region LoginPanel.IHandler

		/// <summary>
		/// Login attempts are ignored until both server connections have completed.
		/// </summary>
		void LoginPanel.IHandler.OnLogin(string account, string password)
		{
			// 登录检查
			if (m_linkCount != 2)
			{
				return;
			}
			
			if (!Platform.IsMobile)
			{
				// On desktop the HTTP check is skipped and only the account is used, with no
				// handle id or key.
				OnLogin(account, null, null, false);
			}
			else
			{
				Main.Instance.HttpClient.StartSendHttpRequest("signInCheck", new Dictionary<string, string>()
				{
					{"phone", account},
					{"password", password}
				}, s => { Debug.Log(s); }, s =>
				{
	                //将回调出来的对象Json解析到HttpClient类型中
					var result = JsonUtility.FromJson<HttpClient.HttpRegistResult>(s);
					// Only status "0" counts as success. Any other status is shown through the
					// localization key "StatusCode." plus the code.
					if (result.status == "0")
					{
						OnLogin(result.data.account, result.data.handleId, result.data.mcKey);
					}
					else
					{
						UIMessageBox.CreateModel("StatusCode." + result.status, m_loginPanel);
					}
					Debug.Log("requestId:" + result);
				});
			}
		}

		/// <summary>
		/// Two-step login: the login-server request carries only the account and channel, and only
		/// its Ok result triggers the Sc request. A Battling result skips the Sc request and enters
		/// reconnect mode.
		/// </summary>
		public void OnLogin(string account, string handlerId, string mcKey, bool touristsMode = false)
		{
	        Main.Instance.User.LoginModule.StartLoginRequest(
	            new LoginRequestMessage {Account = account, Channel = Main.Instance.GameConfig.CurrentChannel},
	            result => {
	                if (result.R == LoginResultMessage.Result.Ok)
	                {
	                    // Saving the account and key only on mobile is what allows StartLogin's
	                    // quick sign-in on the next launch.
	                    if (Platform.IsMobile)
	                    {
	                        Main.Instance.PrefsManager.LoginUserId = account;
	                        Main.Instance.PrefsManager.LoginMcKey = mcKey;
	                    }
	                    Main.Instance.PrefsManager.TouristsMode = touristsMode;
	                    // The Sc request reuses the channel and account echoed back in the login
	                    // result, plus the handle id from the HTTP step.
	                    Main.Instance.UserSc.LoginScModule.LoginScLogc.StartRequest(new LoginScServerRequestMessage
	                    {
	                        Channel = result.Request.Channel, Account = result.Request.Account, HandlerId = handlerId
	                    }, s =>
	                    {
	                        if (s.R == LoginScServerResultMessage.Result.Ok)
	                        {
	                            m_stage = Stage.EnterGameServer;
	                            if (m_loginPanel != null) m_loginPanel.Show = false;
	                            if (m_registPanel != null) m_registPanel.Show = false;
								// The first argument is true only when ChangePlayerDataCount is 0.
								m_mainStatusProcess.Initailize(result.ChangePlayerDataCount == 0, false);
	                        }
	                        else
	                        {
	                            UIMessageBox.CreateModel(s.R.ToString());
	                        }
	                    });
	                }
	                else if (result.R == LoginResultMessage.Result.Battling)
	                {
	                    // For a player already in battle, the Sc login is skipped and the main
	                    // process is initialized in reconnect mode (false, true).
	                    m_stage = Stage.BattleReEnterServer;
	                    if (m_loginPanel != null) m_loginPanel.Show = false;
	                    if (m_registPanel != null) m_registPanel.Show = false;
	                    m_mainStatusProcess.Initailize(false, true);
	                }
	                else
	                {
	                    UIMessageBox.CreateModel(result.R.ToString());
	                }
	            });
	    }

		/// <summary>
		/// Destroys the panel GameObjects this process created, if they exist.
		/// </summary>
		protected override void ManagedObjectRelease()
		{
			base.ManagedObjectRelease();

			if (m_loginPanel != null) { UnityEngine.Object.Destroy(m_loginPanel.gameObject); }
			if (m_registPanel != null) { UnityEngine.Object.Destroy(m_registPanel.gameObject); }
		}

		/// <summary>
		/// A successful sign-up logs in immediately with the returned account data, using the
		/// non-tourist default. The error callback only logs.
		/// </summary>
		void RegistPanel.IHandler.OnRegist(string accout, string password, string registNum)
		{
			Main.Instance.HttpClient.StartSendHttpRequest("signUp", new Dictionary<string, string>()
			{
				{"phone", accout},
				{"password", password},
				{"code", registNum},
				{"signUpFrom", Main.Instance.GameConfig.CurrentChannel}
			}, s => { Debug.Log("error: " + s); }, s =>
			{
				var result = JsonUtility.FromJson<HttpClient.HttpRegistResult>(s);
				if (result.status == "0")
				{
					OnLogin(result.data.account, result.data.handleId, result.data.mcKey);
				}
				else
				{
	                UIMessageBox.CreateModel("StatusCode." + result.status, m_loginPanel);
	            }
			});
		}

		/// <summary>
		/// Only a failed SMS request gives user feedback. Success shows nothing here.
		/// </summary>
		void RegistPanel.IHandler.OnGetRegistNum(string accout)
		{
			Main.Instance.HttpClient.StartSendHttpRequest("sendSms", new Dictionary<string, string>()
			{
				{"phone", accout},
				{"type", "signup"},
			}, s => { Debug.Log("error: " + s); }, s =>
			{
				var result = JsonUtility.FromJson<HttpClient.HttpResult>(s);
				if (result.status != "0")
				{
				    UIMessageBox.CreateModel("StatusCode." + result.status, m_loginPanel);
				}
			});
		}

		/// <summary>
		/// Reached only from an existing RegistPanel, so m_registPanel is set by the time this
		/// runs.
		/// </summary>
		void RegistPanel.IHandler.OnBack()
		{
			m_registPanel.Show = false;
		}

		/// <summary>
		/// The panel is created once, but its handler is reassigned each time it opens.
		/// </summary>
		void LoginPanel.IHandler.OnRegist()
		{
			if (m_registPanel == null)
			{
				m_registPanel = RegistPanel.Creat(AssetParameter);
			}
			m_registPanel.Initialize(this);
	        m_registPanel.Show = true;
		}

	    #endregion //LoginPanel.IHandler

	    /// <summary>
	    /// Desktop always opens the login panel. Mobile opens it unless quickLogin is set and a
	    /// saved user id exists.
	    /// </summary>
	    public void StartLogin(bool quickLogin)
	    {
	        UIWaitingPanel.Hide();
	        if (!Platform.IsMobile)
	        {
	            OpenLoginPanel();
	        }
	        else if (!quickLogin || string.IsNullOrEmpty(Main.Instance.PrefsManager.LoginUserId))
	        {
	            //如果不是快速登录的话或者 登录ID为空的话,弹出登录框
	            OpenLoginPanel();
	        }
	        else
	        {
	            // A transport error also falls back to the login panel, so the user is not left
	            // without input.
	            Main.Instance.HttpClient.StartSendHttpRequest("signIn", new Dictionary<string, string>()
				{
					{"userId", Main.Instance.PrefsManager.LoginUserId},
	                {"mcKey", Main.Instance.PrefsManager.LoginMcKey}
				}, s => { Debug.Log(s); OpenLoginPanel(); }, s =>
				{
					var result = JsonUtility.FromJson<HttpClient.HttpLoginResult>(s);
					if (result.status == "0")
					{
						// Reuses the saved tourist flag, so a visitor account stays in tourist
						// mode.
						OnLogin(Main.Instance.PrefsManager.LoginUserId, result.data.handleId, Main.Instance.PrefsManager.LoginMcKey, Main.Instance.PrefsManager.TouristsMode);
					}
					else
					{
						UIMessageBox.CreateModel("StatusCode." + result.status, m_loginPanel);
					    // Saved credentials are cleared on rejection, so the next quick login goes
					    // straight to the panel instead of retrying them.
					    Main.Instance.PrefsManager.LoginUserId = string.Empty;
					    Main.Instance.PrefsManager.LoginMcKey = string.Empty;
						OpenLoginPanel();
					}
				});
	        }
	    }

	    /// <summary>
	    /// Reuses an existing panel and refreshes its handler before showing it.
	    /// </summary>
	    public void OpenLoginPanel()
	    {
	        if (m_loginPanel == null)
	        {
	            m_loginPanel = LoginPanel.Creat(this, AssetParameter);
	        }

	        m_loginPanel.Initialize(this);
	        m_loginPanel.Show = true;
	    }

	    /// <summary>
	    /// Creates a visitor account over HTTP. Passing true makes OnLogin store TouristsMode.
	    /// </summary>
	    void LoginPanel.IHandler.OnTourists()
		{
			Main.Instance.HttpClient.StartSendHttpRequest("signUpVisitor", new Dictionary<string, string>()
			{
				{"signUpFrom", Main.Instance.GameConfig.CurrentChannel}
			}, s => { Debug.Log("error: " + s); }, s =>
			{
	            var result = JsonUtility.FromJson<HttpClient.HttpRegistResult>(s);
				if (result.status == "0")
				{
					OnLogin(result.data.account, result.data.handleId, result.data.mcKey, true);
				}
				else
				{
	                UIMessageBox.CreateModel("StatusCode." + result.status, m_loginPanel);
	            }
			});
		}
	}
}
