/*
 * Implements the account and password panel. It is prefilled from saved preferences, and non-empty
 * edits are written back to them when editing ends. Its buttons forward to an IHandler. On mobile
 * the panel first checks the account with ValueHelper.IsHandset and requires a password of 6 to 12
 * characters, while on desktop input is forwarded unchecked.
 */
using Client;
using DevCommon;
using DevCommon.Message.Email;
using DevCommon.Sc.Message;
using UnityEngine;
using UnityEngine.UI;

internal class LoginPanel : GameUIPanel
{
	#region OtherInterface

	/// <summary>
	/// Extends RegistPanel.IHandler, so one object can serve both the login and registration
	/// panels.
	/// </summary>
	public interface IHandler : RegistPanel.IHandler
	{
		void OnLogin(string accout, string password);
		void OnRegist();
		void OnTourists();
	}

	#endregion //OtherInterface

	[SerializeField]
	private InputField m_inputField;
	[SerializeField]
	private InputField m_inputPassword;

	#region Content

	private class Content
	{
		public string Accout;
		public string Password;
	}

	#endregion //Content

	private Content m_content;
	private IHandler m_handler;

    /// <summary>
    /// Loads the prefab through AssetBundleManager, clones its LoginPanel component, and wires the
    /// handler before initializing.
    /// </summary>
    public static LoginPanel Creat(IHandler handler, AssetParameter assetParameter)
	{
        var managedObj = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/LoginPanel/LoginPanel", assetParameter);
		LoginPanel panel = (LoginPanel)Instantiate(managedObj.GetComponent<LoginPanel>());
		panel.m_handler = handler;

		panel.Initialize();
		return panel;
	}

    /// <summary>
    /// Lets an existing panel be re-bound to a handler before it is shown again.
    /// </summary>
    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    private void Initialize()
	{
		InitializePanel();

		#region 账号输入框事件触发
		// Assigning a new SubmitEvent discards any listeners already on the field before this
		// panel adds its own.
		m_inputField.onEndEdit = new InputField.SubmitEvent();
		m_inputField.onEndEdit.AddListener(OnEndEditAccount);
		#endregion

		#region 密码输入匡的初始化，添加交互事件
		m_inputPassword.onEndEdit = new InputField.SubmitEvent();
		m_inputPassword.onEndEdit.AddListener(OnEndEditPassword);
		#endregion

		// Fills both fields from the saved preferences, so the last account and password reappear.
		Refresh(new Content
		{
			Accout = Client.Main.Instance.PrefsManager.LoginAccount,
			Password = Client.Main.Instance.PrefsManager.LoginPassword
		});
	}
    /// <summary>
    /// 结束编辑账户后,把写的值赋给账户
    /// </summary>
    /// <param name="arg0"></param>
    private void OnEndEditAccount(string arg0)
    {
        // Empty input is ignored, so clearing the field keeps the previously saved account.
        if (!string.IsNullOrEmpty(arg0))
        {
            if (Client.Main.Instance.PrefsManager.LoginAccount != arg0)
            {
                Client.Main.Instance.PrefsManager.LoginAccount = arg0;
            }
        }
    }
    /// <summary>
    /// 密码编辑完,把密码输入框的值赋给密码
    /// </summary>
    /// <param name="arg0"></param>
	private void OnEndEditPassword(string arg0)
	{
		if (!string.IsNullOrEmpty(arg0))
		{
			if (Client.Main.Instance.PrefsManager.LoginPassword != arg0)
			{
				Client.Main.Instance.PrefsManager.LoginPassword = arg0;
			}
		}
	}

    /// <summary>
    /// Login的按钮效果
    /// </summary>
	public void LoginEvent()
	{
        string tempAccount = m_inputField.text;
		string tempPassword = m_inputPassword.text;

        // Desktop input goes straight to the handler without format checks.
        if (!Platform.IsMobile)
        {
            m_handler.OnLogin(tempAccount, tempPassword);
        }
        else
        {
            if (!ValueHelper.IsHandset(tempAccount))
            {
                UIMessageBox.CreateModel(Client.Main.Instance.LocalizationSet.StringTable["LoginPanel.Account"], Client.Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message"]);
                return;
            }
            // The length range is inclusive: 5 characters is rejected, and 6 or 12 is accepted.
            if (string.IsNullOrEmpty(tempPassword) || tempPassword.Length < 6 || tempPassword.Length > 12)
            {
                UIMessageBox.CreateModel(Client.Main.Instance.LocalizationSet.StringTable["LoginPanel.Account"], Client.Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message1"]);
                return;
            }
            m_handler.OnLogin(tempAccount, tempPassword);
        }
	}

    public void RegistEvent()
	{
        m_handler.OnRegist();
    }

    public void TouristsEvent()
    {
        m_handler.OnTourists();
    }

    private void Refresh(Content content)
	{
		m_content = content;
		m_inputField.text = m_content.Accout;
		m_inputPassword.text = m_content.Password;
	}
}
