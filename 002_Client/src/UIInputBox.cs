/*
 * Runs a one-line text input dialog. Create loads the prefab and fills in the title, the message
 * label, the prefilled text, the placeholder tip and the length limit, then lays out the buttons
 * for the Style. Clicks map through m_buttons to a Button value. Ok is refused when the text
 * contains sensitive words. Otherwise the handler gets the button, the text and a close action
 * that destroys the box, and without a handler the box is destroyed directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class UIInputBox : Client.GameUIPanel
{
    /// <summary>
    /// Single-bit values that combine into Style. OkCancel is Cancel | Ok = 9.
    /// </summary>
    [Flags]
    public enum Button
    {
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Custom = 32,
    }
    public enum Style
    {
        OkCancel = Button.Cancel | Button.Ok,
        Ok = Button.Ok,
    }
    public class Content
    {
        public readonly string Title;
        public readonly string InputMessage;
        public readonly string InputOldMessage;
        public readonly string InputMessageTip;
        public readonly uint InputMaxLenth;
        public readonly Style Style;

        public Content(string title, string message, string oldMessage, string messageTip, uint inputMaxLenth, Style style)
        {
            Title = title;
            InputMessage = message;
            InputOldMessage = oldMessage;
            InputMessageTip = messageTip;
            InputMaxLenth = inputMaxLenth;
            Style = style;
        }
    }
    public interface IHandler
    {
        void OnClick(Button button,string inputInfo, Action close);
    }

    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_name;
    [SerializeField]
    private InputField m_input;
    private IHandler m_handler;


    /// <summary>
    /// Slot index to Button value, filled by SetButtonGroup. OkCancel stores two entries and Ok
    /// stores one.
    /// </summary>
    private Button[] m_buttons;
    private Style m_stype;

    [SerializeField]
    private Transform m_buttonsParent;
    uint m_maxLength = 14;

    protected void InitializeUIInputBox(Content content, IHandler handler, Client.GameUIPanel gameUIPanel)
    {
        InitializePanel(gameUIPanel);
        m_handler = handler;
        m_title.text = content.Title;
        m_name.text = content.InputMessage;
        m_input.text = content.InputOldMessage;
        // The InputField shows this tip while the text is empty.
        m_input.placeholder.GetComponent<Text>().text = content.InputMessageTip;
        // Replaces the default of 14 before any edit is trimmed, so OnInputChangeEvent uses the
        // caller's limit.
        m_maxLength = content.InputMaxLenth;
        switch (content.Style)
        {
            case Style.OkCancel:
                // Cancel takes slot 0 and Ok takes slot 1 of the two-button Group1 layout. Ok
                // alone uses Group2_Button0.
                SetButtonGroup(m_buttonsParent, Button.Cancel, Button.Ok);
                break;
            case Style.Ok:
                SetButtonGroup(m_buttonsParent, Button.Ok);
                break;
            default:
                throw new ArgumentException(string.Format("Unknown message box style {0}", content.Style));
        }
        m_stype = content.Style;
    }

    private void SetButtonGroup(Transform buttons, Button button0, Button button1)
    {
        m_buttons = new Button[] { button0, button1 };
        SetButtonText(buttons, "Group1_Button0", button0);
        SetButtonText(buttons, "Group1_Button1", button1);
    }

    private void SetButtonGroup(Transform buttons, Button button0)
    {
        m_buttons = new Button[] { button0 };
        SetButtonText(buttons, "Group2_Button0", button0);
    }

    private void SetButtonText(Transform buttons, string buttonName, Button button)
    {
        var buttonTrans = buttons.Find(buttonName);
        buttonTrans.gameObject.SetActive(true);
        var text = buttonTrans.Find("Text").GetComponent<Text>();
        // The label is looked up under "UiMessageBox.Btn." plus the enum name, for example
        // "UiMessageBox.Btn.Ok".
        text.text = Client.Main.Instance.LocalizationSet.StringTable[("UiMessageBox.Btn." + button)];
    }

    private void ClickButton(Button button)
    {
        string emptyst;
        // The sensitive-word check applies only to Ok. A refused Ok shows "InputTextError" and
        // keeps the dialog open for editing.
        if (button == Button.Ok && Client.Main.Instance.SensitiveWords.Sensitived(m_input.text, out emptyst))
        {
            UIMessageBox.CreateModel("InputTextError", null);
            return;
        }
        if (m_handler == null)
        {
            Destroy(gameObject);
            return;
        }
        // The dialog stays open until the handler calls the close action.
        m_handler.OnClick(button, m_input.text, () => { Destroy(gameObject); });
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
    /// With OkCancel, slot 0 holds Cancel, so a background click cancels. With Ok alone, background
    /// clicks do nothing.
    /// </summary>
    public override void OnClickBackground()
    {
        if (m_stype == Style.OkCancel)
        {
            Button_0_Click();
        }
    }

    public static UIInputBox Create(Content content, IHandler handler, Client.GameUIPanel gameUIPanel)
    {
        GameObject window;
        using (var assetParameter = new AssetParameter())
        {
            // The prefab is instantiated inside the using block, before the AssetParameter is
            // disposed.
            window = Instantiate(AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UIInputBox", assetParameter));
        }
        var inputBox = window.GetComponent<UIInputBox>();
        inputBox.InitializeUIInputBox(content, handler, gameUIPanel);
        return inputBox;
    }

    protected class DefaultHandler : IHandler
    {
        private Action<Button, string, Action> m_onFinish;

        public DefaultHandler(Action<Button, string, Action> onFinish)
        {
            m_onFinish = onFinish;
        }

        public void OnClick(Button button, string inputInfo, Action closeAct)
        {
            m_onFinish(button, inputInfo, closeAct);
        }
    }

    public static UIInputBox CreateModel(string title, string message, string oldMessage, string messageTip, uint maxLength, Style style, Action<Button, string, Action> onFinish, Client.GameUIPanel window)
    {
        // Unlike UIChangeInfoBox.CreateModel, the caller supplies the title and length limit. A
        // null onFinish leaves no handler, so any click simply destroys the box.
        return Create(new Content(title, message, oldMessage, messageTip, maxLength, style), onFinish != null ? new DefaultHandler(onFinish) : null, window);
    }

    public void OnInputChangeEvent(string str)
    {
        // Trims the current field text to m_maxLength on every change. For example, with a limit
        // of 14, a 20-character paste is cut by ValueHelper.LimitLength.
        m_input.text = ValueHelper.LimitLength(m_input.text, m_maxLength);
    }
}
