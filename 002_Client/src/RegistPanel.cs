/*
 * Implements the phone registration form. GetRegistNum checks the phone number, disables the code
 * button, starts a countdown that updates its label, and then asks the handler to send the code.
 * RegistEvent checks the phone, a 6 to 12 character password, the confirmation match and a
 * non-empty code. It then disables the register button under a short countdown to block repeated
 * submits before forwarding. Update ticks both countdowns with deltaTime, and each completion
 * callback re-enables its button and nulls its field so ticking stops.
 */
using Client;
using UnityEngine;
using UnityEngine.UI;

internal class RegistPanel : GameUIPanel
{
	#region OtherInterface

	public interface IHandler
	{
        void OnRegist(string accout, string password, string registNum);
        void OnGetRegistNum(string accout);
        void OnBack();
    }

	#endregion //OtherInterface


	[SerializeField]
	private InputField m_inputPhoneNum;
	[SerializeField]
	private InputField m_inputPassword;
	[SerializeField]
	private InputField m_inputPassword1;
	[SerializeField]
	private InputField m_inputPhoneRstNum;

	[SerializeField]
	private Button m_registNumBtn;
	[SerializeField]
	private Button m_registBtn;
	[SerializeField]
	private Text m_registNumText;

    #region CountdownTimeText

    /// <summary>
    /// These are null whenever no countdown is running, and Update skips them then.
    /// </summary>
    private TimeHelper.CountdownTimeText<Text> countdownTimeText;
    private TimeHelper.CountdownTimeText<Button> countdownTimeButton;

    #endregion

    private IHandler m_handler;

    /// <summary>
    /// The handler is not set here. It must be supplied through Initialize(handler) before any
    /// button forwards to it.
    /// </summary>
    public static RegistPanel Creat(AssetParameter assetParameter)
    {
        var managedObj = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/LoginPanel/RegistPanel", assetParameter);
        RegistPanel panel = managedObj.GetComponent<RegistPanel>();
        panel = (RegistPanel)Instantiate(panel);
        panel.Initialize();
        return panel;
    }

    public void Initialize(IHandler handler)
	{
        m_handler = handler;
    }

    private void Initialize()
    {
        InitializePanel();
    }

    private void Update()
    {
        if (countdownTimeText != null)
        {
            countdownTimeText.OnUpdate(Time.deltaTime);
        }
        if (countdownTimeButton != null)
        {
            countdownTimeButton.OnUpdate(Time.deltaTime);
        }

    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void GetRegistNum()
	{
        //判断字符串是否合法
		string temp = m_inputPhoneNum.text;
		// An invalid number returns before the button is disabled or a countdown starts.
		if (!ValueHelper.IsHandset(temp))
		{
            UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.Title"], Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message"]);
			return;
		}
        //禁用申请验证按钮
		m_registNumBtn.interactable = false;
        //开始申请验证计时
        countdownTimeText = new TimeHelper.CountdownTimeText<Text>(
                10000,
                m_registNumText,
                (t, time) =>
                {
                    // The countdown's TimeSpan is shown as whole seconds, so 7.8 displays as 7.
                    t.text =  string.Format(Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.GetRegistNum1"], (int)time.TotalSeconds);
                }, 
                false, 
                t =>{
                    // Clearing the field stops Update ticking it and lets the next request start a
                    // fresh countdown.
                    countdownTimeText = null;
                    m_registNumBtn.interactable = true;
                    t.text = Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.GetRegistNum"];
                }
            );

        // The request is sent after the countdown starts, so the button stays disabled for the
        // full countdown whatever the response.
        m_handler.OnGetRegistNum(temp);
    }

    /// <summary>
    /// 注册账号
    /// </summary>
    public void RegistEvent()
    {
        string tempAccout = m_inputPhoneNum.text;
        if (!ValueHelper.IsHandset(tempAccout))
        {
            UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.Title"], Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message"]);
            return;
        }
        string tempPassword = m_inputPassword.text;
        // The same inclusive 6 to 12 length rule as on the mobile login panel.
        if (string.IsNullOrEmpty(tempPassword) || tempPassword.Length < 6 || tempPassword.Length > 12)
        {
            UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.Title"], Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message1"]);
            return;
        }
        string tempPassword1 = m_inputPassword1.text;
        if (tempPassword != tempPassword1)
        {
            UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.Title"], Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message2"]);
            return;
        }
        string tempRegistNum = m_inputPhoneRstNum.text;
        if (string.IsNullOrEmpty(tempRegistNum))
        {
            UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RegistPanel.Title"], Main.Instance.LocalizationSet.StringTable["RegistPanel.Btn.Message3"]);
            return;
        }

        //禁用注册按钮,防止重复提交
        m_registBtn.interactable = false;
        // No tick callback is needed. Only completion matters, to re-enable the button.
        countdownTimeButton = new TimeHelper.CountdownTimeText<Button>(
                2000,
                m_registBtn,
                null,
                false,
                t =>
                {
                    m_registBtn.interactable = true;
                    countdownTimeButton = null;
                }
            );

        m_handler.OnRegist(tempAccout, tempPassword, tempRegistNum);
    }

    /// <summary>
    /// 返回登录匡
    /// </summary>
	public void Back()
	{
        // The handler decides what happens on back. LoginProcess just hides this panel.
        m_handler.OnBack();
    }
}
