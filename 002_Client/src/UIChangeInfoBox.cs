/*
 * Runs a dialog for changing name and sex. Create loads the prefab and fills in the title, old
 * name, sex toggles and length limit, then builds the buttons for the Style. A button click maps
 * through m_buttons to a Button value. Ok is refused when the text contains sensitive words.
 * Otherwise the handler gets the button, the text, the boy toggle and a close action that destroys
 * the box, or the box is destroyed at once when there is no handler. CreateModel wraps a plain
 * callback in DefaultHandler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class UIChangeInfoBox : Client.GameUIPanel
{
    /// <summary>
    /// Each value is a single bit, so Style can combine them. OkCancel is 8 | 1 = 9.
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
        Ok = Button.Ok,
        OkCancel = Button.Cancel | Button.Ok,
    }
    public class Content
    {
        public readonly string Title;
        public readonly string OldName;
        public readonly bool OldSex;
        public readonly uint InputMaxLenth;
        public readonly Style Style;
        public readonly Button? ModelBindingButton;
        public readonly string CustomButtonName;

        public Content(string title, string oldName, bool oldSex, uint inputMaxLenth, Style style, Button? modelBindingButton, string customButtonName)
        {
            // A custom name is required exactly when the style has the Custom bit (32). Neither Ok
            // (1) nor OkCancel (9) has that bit, so with these styles customButtonName must be
            // null or the constructor throws.
            if (((Button)style & UIChangeInfoBox.Button.Custom) == Button.Custom)
            {
                if (customButtonName == null)
                    throw new ArgumentException("must specify customButtonName while style contains a Custom button");
            }
            else
            {
                if (customButtonName != null)
                    throw new ArgumentException("customButtonName is not necessary while style doesn't contain a Custom button");
            }
            Title = title;
            OldName = oldName;
            OldSex = oldSex;
            InputMaxLenth = inputMaxLenth;
            Style = style;
            ModelBindingButton = modelBindingButton;
            CustomButtonName = customButtonName;

        }
    }
    public interface IHandler
    {
        void OnClick(Button button, string inputInfo, bool boy, Action close);
    }

    [SerializeField]
    private Text m_title;
    [SerializeField]
    private InputField m_input;
    private IHandler m_handler;

    /// <summary>
    /// Maps a slot index to its Button value. Button_0_Click and Button_1_Click read slots 0 and 1,
    /// which SetButtonGroup fills.
    /// </summary>
    private Button[] m_buttons;

    [SerializeField]
    private Toggle m_sexBoy;
    [SerializeField]
    private Toggle m_sexGirl;

    private Style m_stype;

    [SerializeField]
    private Transform m_buttonsParent;
    uint m_maxLength = 14;

    protected void InitializeUIChangeInfoBox(Content content, IHandler handler, Client.GameUIPanel gameUIPanel)
    {
        InitializePanel(gameUIPanel);
        m_handler = handler;
        m_title.text = content.Title;
        m_input.text = content.OldName;
        m_maxLength = content.InputMaxLenth;

        // True selects the boy toggle and false selects the girl toggle.
        m_sexGirl.isOn = !content.OldSex;
        m_sexBoy.isOn = content.OldSex;

        switch (content.Style)
        {
            case Style.OkCancel:
                // OkCancel uses the two-button Group1 layout with Cancel in slot 0 and Ok in slot
                // 1. Ok alone uses Group2_Button0. Only the buttons of the chosen group are
                // activated here.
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
        // The label comes from the string table key "UiMessageBox.Btn." plus the enum name, for
        // example "UiMessageBox.Btn.Cancel".
        text.text = Client.Main.Instance.LocalizationSet.StringTable[("UiMessageBox.Btn." + button)];
    }

    private void ClickButton(Button button)
    {
        string emptyst;
        // Only Ok is checked for sensitive words. A refused Ok opens an "InputTextError" message
        // and leaves this dialog open.
        if (button == Button.Ok && Client.Main.Instance.SensitiveWords.Sensitived(m_input.text, out emptyst))
        {
            UIMessageBox.CreateModel("InputTextError", null);
            return;
        }
        // m_handler is null when CreateModel had no onFinish; a click then just closes the dialog.
        if (m_handler == null)
        {
            Destroy(gameObject);
            return;
        }
        // The handler decides whether the dialog closes by calling the close action, which
        // destroys the whole box.
        m_handler.OnClick(button, m_input.text, m_sexBoy.isOn, () => { Destroy(gameObject); });
    }

    public void Button_0_Click()
    {
        ClickButton(m_buttons[0]);
    }

    public void Button_1_Click()
    {
        ClickButton(m_buttons[1]);
    }

    /// <summary>
    /// With OkCancel, slot 0 is Cancel, so a background click acts as Cancel. The Ok style ignores
    /// background clicks.
    /// </summary>
    public override void OnClickBackground()
    {
        if (m_stype == Style.OkCancel)
        {
            Button_0_Click();
        }
    }

    public static UIChangeInfoBox Create(Content content, IHandler handler, Client.GameUIPanel gameUIPanel)
    {
        GameObject window;
        using (var assetParameter = new AssetParameter())
        {
            // The prefab is loaded and instantiated inside the using block, before the
            // AssetParameter is disposed.
            window = Instantiate(AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UIChangeInfoBox", assetParameter));
        }
        var infoBox = window.GetComponent<UIChangeInfoBox>();
        infoBox.InitializeUIChangeInfoBox(content, handler, gameUIPanel);
        return infoBox;
    }

    protected class DefaultHandler : IHandler
    {
        private Action<Button, string, bool, Action> m_onFinish;

        public DefaultHandler(Action<Button, string, bool, Action> onFinish)
        {
            m_onFinish = onFinish;
        }

        public void OnClick(Button button, string inputInfo, bool boy, Action closeAct)
        {
            m_onFinish(button, inputInfo, boy, closeAct);
        }
    }

    public static UIChangeInfoBox CreateModel(string oldName, bool oldSex, Style style, Action<Button, string, bool, Action> onFinish, Client.GameUIPanel window, Button? modelBackgroundButton = null, string customButton = null)
    {
        // The title comes from "ChangeName.Title" and the length limit is fixed at 14. A null
        // onFinish gives a null handler, so a click only closes the box.
        return Create(new Content(Client.Main.Instance.LocalizationSet.StringTable["ChangeName.Title"], oldName, oldSex, 14, style, modelBackgroundButton, customButton), onFinish != null ? new DefaultHandler(onFinish) : null, window);
    }

    public void OnInputChangeEvent(string str)
    {
        // Runs on every edit and trims m_input.text to m_maxLength. It reads the field itself, not
        // the event argument.
        m_input.text = ValueHelper.LimitLength(m_input.text, m_maxLength);
    }
}
