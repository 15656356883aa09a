/*
 * Shows a message box loaded from Resources rather than an asset bundle, with only a custom-named
 * button and an optional Cancel. Create instantiates the prefab, and InitializeUIUpdateMessageBox
 * sets the title, message, custom name and button group. A click first destroys the box and then
 * passes the slot's Button to the handler.
 */
using System;
using Client;
using Snake;
using UnityEngine;
using UnityEngine.UI;

internal class UIUpdateMessageBox : GameUIPanel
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
	/// Both named styles contain the Custom bit (32 and 40), so Content always requires a
	/// customButtonName for them.
	/// </summary>
	public enum Style
	{
		Custom = (int)Button.Custom,
		CustomCancel = (int)(Button.Custom | Button.Cancel),
	}

	public class Content
	{
		public readonly string Title;
		public readonly string Message;
		public readonly Style Style;
		public readonly string CustomButtonName;

		public Content(string title, string message, Style style, string customButtonName)
		{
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
			this.CustomButtonName = customButtonName;
		}
	}

	private IHandler m_handler;
	private Button[] m_buttons;
	private string m_customButtonName;

	[SerializeField]
    private Text m_title;

	[SerializeField]
    private TaggedText m_message;

    [SerializeField]
    private Transform m_buttonsParent;

	protected void InitializeUIUpdateMessageBox(Content content, IHandler handler, GameUIPanel gameUIPanel)
	{
		InitializePanel(gameUIPanel);
		m_handler = handler;

		m_title.text = content.Title;
		m_message.text = content.Message;
		// Set before the button group so SetButtonText can read it for the Custom button.
		m_customButtonName = content.CustomButtonName;

		switch (content.Style)
		{
			case Style.Custom:
                SetButtonGroup(m_buttonsParent, Button.Custom);
				break;

			case Style.CustomCancel:
				// Cancel takes slot 0 and the custom button slot 1, the same order that
				// UIMessageBox uses.
				SetButtonGroup(m_buttonsParent, Button.Cancel, Button.Custom);
				break;

			default:
				throw new ArgumentException(string.Format("Unknown message box style {0}", content.Style));
		}
	}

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
	private void SetButtonText(Transform buttons, string buttonName, Button button)
	{
		Transform buttonTransform = buttons.Find(buttonName);
		buttonTransform.gameObject.SetActive(true);
		Text text = buttonTransform.Find("Text").GetComponent<Text>();
		if (button == Button.Custom)
		{
			text.text = m_customButtonName;
		}
        else if(button==Button.Cancel)
        {
            // The Cancel label is a fixed literal, not a string-table lookup; other Button values
            // get no text here.
            text.text = "取消";
        }
	}

	private void ClickButton(Button button)
	{
        // Unity destroys the object at the end of the frame, so the handler, which here runs after
        // Destroy, still runs while the box exists.
        Destroy(gameObject);
        if (m_handler != null)
        {
            m_handler.OnClick(button);
        }	
	}

	public void Button_0_Click()
	{
		ClickButton(m_buttons[0]);
	}

	public void Button_1_Click()
	{
		ClickButton(m_buttons[1]);
	}



    public static UIUpdateMessageBox Create(Content content, IHandler handler, GameUIPanel gameUIPanel)
	{
		GameObject _GO;
        // The AssetParameter is disposed at once; Resources.Load does not take it.
        using (new AssetParameter())
        {
            _GO = UnityEngine.Object.Instantiate((GameObject)Resources.Load("UI/Prefab/UIUpdateMessageBox"));
        }
            

        UIUpdateMessageBox _Window = _GO.GetComponent<UIUpdateMessageBox>();

        _Window.InitializeUIUpdateMessageBox(content, handler, gameUIPanel);
        return _Window;

	}

	/// <summary>
	/// Unlike UIMessageBox.CreateModel, customButton comes before window in this parameter list.
	/// </summary>
	public static UIUpdateMessageBox CreateModel(string title, string message, Style style, Action<Button> onFinish, string customButton = null, GameUIPanel window = null)
	{
		return Create(new Content(title, message, style, customButton), onFinish != null ? new DefaultHandler(onFinish) : null, window);
	}
}
