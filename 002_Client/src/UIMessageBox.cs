/*
 * Shows a modal message box loaded from an asset bundle, with a title, a message and one to three
 * buttons chosen by a Style. Create instantiates the prefab, and InitializeUIMessageBox fills the
 * texts and activates one button group. The group's order is stored in m_buttons, so the prefab's
 * Button_N_Click handlers turn a slot index into a Button value. A click calls the handler, if
 * there is one, and then destroys the box. The CreateModel overloads build the Content and wrap a
 * callback in DefaultHandler.
 */
using System;
using Client;
using Snake;
using UnityEngine;
using UnityEngine.UI;

internal class UIMessageBox : GameUIPanel
{
	public interface IHandler
	{
		void OnClick(Button button);
	}

	protected class DefaultHandler : IHandler
	{
		private Action<Button> m_onFinish;

		public DefaultHandler(Action<Button> onFinish)
		{
			m_onFinish = onFinish;
		}

		public void OnClick(Button button)
		{
			m_onFinish(button);
		}
	}

	/// <summary>
	/// Each Button is its own bit, so Style values can be made by OR-ing them, e.g. OkCancel is 1 |
	/// 8 = 9.
	/// </summary>
	[Flags]
	public enum Button
	{
		Ok = (1 << 0),
		Yes = (1 << 1),
		No = (1 << 2),
		Cancel = (1 << 3),		
		Retry = (1 << 4),
		Custom = (1 << 5),
	}

	/// <summary>
	/// Because each Style is a set of Button bits, Content can test for a custom button with one
	/// bitwise AND.
	/// </summary>
	public enum Style
	{
		Ok = (int)Button.Ok,
		OkCancel = (int)(Button.Ok | Button.Cancel),
		YesNo = (int)(Button.Yes | Button.No),
		YesNoCancel = (int)(Button.Yes | Button.No | Button.Cancel),
		Retry = (int)Button.Retry,
		RetryCancel = (int)(Button.Retry | Button.Cancel),
		Custom = (int)Button.Custom,
		CustomCancel = (int)(Button.Custom | Button.Cancel),
	}

	public class Content
	{
		public readonly string Title;
		public readonly string Message;
		public readonly Style Style;
		public readonly Button? ModelBindingButton;
		public readonly string CustomButtonName;

		public Content(string title, string message, Style style, Button? modelBindingButton, string customButtonName)
		{
			// Custom is bit 32, so Custom (32) and CustomCancel (32 | 8 = 40) pass this test and
			// need a name, while every other named style must pass null.
			if ((style & Style.Custom) == 0)
			{
				if (customButtonName != null)
					throw new ArgumentException("customButtonName is not necessary while style doesn't contain a Custom button");
			}
			else
			{
				if (customButtonName == null)
					throw new ArgumentException("must specify customButtonName while style contains a Custom button");
			}
			this.Title = title;
			this.Message = message;
			this.Style = style;
			this.ModelBindingButton = modelBindingButton;
			this.CustomButtonName = customButtonName;
		}
	}

	private IHandler m_handler;
	/// <summary>
	/// m_buttons[i] is the Button reported when slot i is clicked. Its length is the size of the
	/// group that was shown.
	/// </summary>
	private Button[] m_buttons;
	private string m_customButtonName;

	[SerializeField]
    private Text m_title;

	[SerializeField]
    private TaggedText m_message;

    [SerializeField]
    private Transform m_buttonsParent;

	protected void InitializeUIMessageBox(Content content, IHandler handler, GameUIPanel gameUIPanel)
	{
		InitializePanel(gameUIPanel);
		m_handler = handler;

		m_title.text = content.Title;
		m_message.text = content.Message;

		// In multi-button styles Cancel takes slot 0 and the affirmative button comes last, e.g.
		// OkCancel gives m_buttons {Cancel, Ok}.
		switch (content.Style)
		{
			case Style.Ok:
				SetButtonGroup(m_buttonsParent, Button.Ok);
				break;

			case Style.OkCancel:
				SetButtonGroup(m_buttonsParent, Button.Cancel, Button.Ok);
				break;

			case Style.YesNo:
				SetButtonGroup(m_buttonsParent, Button.No, Button.Yes);
				break;

			case Style.YesNoCancel:
				SetButtonGroup(m_buttonsParent, Button.Cancel, Button.No, Button.Yes);
				break;

			case Style.Retry:
				SetButtonGroup(m_buttonsParent, Button.Retry);
				break;

			case Style.RetryCancel:
				SetButtonGroup(m_buttonsParent, Button.Cancel, Button.Retry);
				break;

			case Style.Custom:
				// This must be set before SetButtonGroup, because SetButtonText reads
				// m_customButtonName while it labels the Custom button.
				m_customButtonName = content.CustomButtonName;
				SetButtonGroup(m_buttonsParent, Button.Custom);
				break;

			case Style.CustomCancel:
				m_customButtonName = content.CustomButtonName;
				SetButtonGroup(m_buttonsParent, Button.Cancel, Button.Custom);
				break;

			default:
				throw new ArgumentException(string.Format("Unknown message box style {0}", content.Style));
		}
	}

	/// <summary>
	/// Buttons are found by child name under the parent: the Group0 names for one button, Group1
	/// for two and Group2 for three.
	/// </summary>
	private void SetButtonGroup(Transform buttons, Button button0)
	{
		m_buttons = new Button [] {button0};
		SetButtonText(buttons, "Group0_Button0", button0);
	}

	private void SetButtonGroup(Transform buttons, Button button0, Button button1)
	{
		m_buttons = new Button [] {button0, button1};
		SetButtonText(buttons, "Group1_Button0", button0);
		SetButtonText(buttons, "Group1_Button1", button1);
	}

	private void SetButtonGroup(Transform buttons, Button button0, Button button1, Button button2)
	{
		m_buttons = new Button [] {button0, button1, button2};
		SetButtonText(buttons, "Group2_Button0", button0);
		SetButtonText(buttons, "Group2_Button1", button1);
		SetButtonText(buttons, "Group2_Button2", button2);
	}

	private void SetButtonText(Transform buttons, string buttonName, Button button)
	{
		Transform buttonTransform = buttons.Find(buttonName);
		buttonTransform.gameObject.SetActive(true);
		Text text = buttonTransform.Find("Text").GetComponent<Text>();
        if (button == Button.Custom)
        {
            text.text = m_customButtonName;
        }
        else
        {
            // The localization key comes from the enum name, e.g. Button.Cancel looks up
            // "UiMessageBox.Btn.Cancel".
            text.text = Main.Instance.LocalizationSet.StringTable["UiMessageBox.Btn." + button.ToString()];
        }
	}

	private void ClickButton(Button button)
	{
		if (m_handler != null)
		{
			m_handler.OnClick(button);
		}
				
        // The handler runs before Destroy, so the callback sees the box still in place; Unity
        // carries out the destroy at the end of the frame.
        Destroy(gameObject);
	}

	public void Button_0_Click()
	{
		ClickButton(m_buttons[0]);
	}

	public void Button_1_Click()
	{
		ClickButton(m_buttons[1]);
	}

	public void Button_2_Click()
	{
		ClickButton(m_buttons[2]);
	}

    /// <summary>
    /// A background click acts as slot 0, which is Cancel for the multi-button styles and the only
    /// button for single-button ones.
    /// </summary>
    public override void OnClickBackground()
    {
        Button_0_Click();
    }

    public static UIMessageBox Create(Content content, IHandler handler, GameUIPanel gameUIPanel)
	{

        GameObject _GO;

        // The asset parameter is disposed once the prefab has been instantiated; the component is
        // then read from the instantiated copy.
        using (AssetParameter assetParameter = new AssetParameter())
        {
            _GO = UnityEngine.Object.Instantiate<GameObject>(AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UIMessageBox", assetParameter));
        }

        UIMessageBox _Window = _GO.GetComponent<UIMessageBox>();

        _Window.InitializeUIMessageBox(content, handler, gameUIPanel);
        return _Window;
	}

	public static UIMessageBox CreateModel(string title, string message, Style style, Action<Button> onFinish, GameUIPanel window = null, Button? modelBackgroundButton = null, string customButton = null)
	{
		// A null onFinish gives a null handler, so a click only closes the box.
		return Create(new Content(title, message, style, modelBackgroundButton, customButton), onFinish != null ? new DefaultHandler(onFinish) : null, window);
	}

    public static UIMessageBox CreateModel(string title, string message, GameUIPanel window = null)
    {
        return Create(new Content(title, message, Style.Ok, null, null), null, window);
    }

    /// <summary>
    /// Both title and message come from the string table, with the message key built as "Error."
    /// plus ErrorType.
    /// </summary>
    public static UIMessageBox CreateModel(string ErrorType, GameUIPanel window = null)
    {
        return Create(new Content(
            Main.Instance.LocalizationSet.StringTable["Error.Title"],
            Main.Instance.LocalizationSet.StringTable["Error." + ErrorType],
            Style.Ok,
            null, 
            null), null, window);
    }
}
