/*
 * Shows a payment confirmation box with an item name, a formatted price and a toggle, loaded from
 * an asset bundle. Create instantiates the prefab, and InitializeUIInputBox fills the texts and
 * maps slot 0 to Ok and slot 1 to Cancel. A click passes the mapped Button, the toggle state and a
 * close callback to the handler.
 */
using Client;
using Snake;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class UIPayBox : GameUIPanel
{
    public interface IHandler
    {
        void OnClick(Button button, bool weChat, Action close);
    }

    protected class DefaultHandler : IHandler
    {
        private Action<Button, bool, Action> m_onFinish;

        public DefaultHandler(Action<Button, bool, Action> onFinish)
        {
            m_onFinish = onFinish;
        }

        public void OnClick(Button button, bool weChat, Action closeAct)
        {
            m_onFinish(button, weChat, closeAct);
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

    public class Content
    {
        public readonly string Name;
        public readonly string Money;

        public Content(string name, string money)
        {
            Name = name;
            Money = money;
        }
    }

    private IHandler m_handler;
    /// <summary>
    /// Fixed by InitializeUIInputBox to {Ok, Cancel}.
    /// </summary>
    private Button[] m_buttons;

    [SerializeField]
    private Text m_name;

    [SerializeField]
    private Text m_money;

    [SerializeField]
    private Toggle m_weChat;

    [SerializeField]
    private Transform m_buttonsParent;

    protected void InitializeUIInputBox(Content content, IHandler handler, GameUIPanel gameUIPanel)
    {
        InitializePanel(gameUIPanel);
        m_handler = handler;
        m_name.text = content.Name;
        // The money string is placed into the localized format string from the table entry
        // "GarderobePanel.DiamondPayMoney".
        m_money.text = string.Format(Main.Instance.LocalizationSet.StringTable["GarderobePanel.DiamondPayMoney"], content.Money);
        SetButtonGroup(m_buttonsParent, Button.Ok, Button.Cancel);
      
    }

    private void SetButtonGroup(Transform buttons, Button button0, Button button1)
    {
        m_buttons = new Button[] { button0, button1 };
        // Only the slot 0 object is looked up, activated and labelled here; slot 1 keeps whatever
        // state the prefab gives it.
        SetButtonText(buttons, "Group1_Button0", button0);
    }

    private void SetButtonText(Transform buttons, string buttonName, Button button)
    {
        Transform buttonTransform = buttons.Find(buttonName);
        buttonTransform.gameObject.SetActive(true);
        Text text = buttonTransform.Find("Text").GetComponent<Text>();
        text.text = Main.Instance.LocalizationSet.StringTable["UiMessageBox.Btn." + button.ToString()];
    }

    /// <summary>
    /// The handler receives a close callback instead of the box closing itself, so the box stays
    /// open until the handler invokes it. A null handler (CreateModel had no onFinish) just
    /// closes the box.
    /// </summary>
    private void ClickButton(Button button)
    {
        if (m_handler == null)
        {
            Destroy(gameObject);
            return;
        }
        // The lambda captures this box, so the handler can close it later, e.g. after a payment
        // reply, rather than at once.
        m_handler.OnClick(button, m_weChat.isOn, () => { Destroy(gameObject); });
               
    }

    public void Button_0_Click()
    {
        ClickButton(m_buttons[0]);
    }

    public void Button_1_Click()
    {
        ClickButton(m_buttons[1]);
    }

    public override void OnClickBackground()
    {
        // A background click acts as slot 1, which is Cancel.
        Button_1_Click();
    }

    public static UIPayBox Create(Content content, IHandler handler, GameUIPanel gameUIPanel)
    {
        GameObject _GO;

        using (AssetParameter assetParameter = new AssetParameter())
        {
            _GO = UnityEngine.Object.Instantiate<GameObject>(AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UIPayBox", assetParameter));
        }



        UIPayBox _Window = _GO.GetComponent<UIPayBox>();

        _Window.InitializeUIInputBox(content, handler, gameUIPanel);
        return _Window;
    }

    public static UIPayBox CreateModel(string commodityName, string payMoney, Action<Button, bool, Action> onFinish, GameUIPanel window)
    {
        // A null onFinish gives a null handler, and then any click simply closes the box.
        return Create(new Content(commodityName, payMoney), onFinish != null ? new DefaultHandler(onFinish) : null, window);
    }
}
