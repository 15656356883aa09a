/*
 * Runs the public chat tab: it fills its ChatView with the public messages the chat module already
 * holds, and sends typed text through the handler as public messages.
 */
using DevCommon.Message.Chat;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DevCommon;
using Client;

class PublicItem : UIItem
{
    public interface IHandler
    {
        void OnSend(ref ChatMessage msg);
    }

    private const uint MaxChatLengthV = 100;

    [SerializeField]
    private InputField m_inputField;

    [SerializeField]
    private ChatView m_chatView;

    private IHandler m_handler;

    public ChatView ChatView
    {
        get
        {
            return m_chatView;
        }
    }

    public void Initialize(IHandler handler, AssetParameter parameter)
    {
        m_handler = handler;

        var msgs = Main.Instance.UserSc.ChatModule.ChatMessageList.Where(c => c.ChatType == ChatType.Public).ToList();

        // Marks these messages read, since they are already shown in this view.
        msgs.ForEach(c => c.IsRead = true);

        m_chatView.Initialize(msgs, parameter);
    }

    public void OnClickSendMsg()
    {
        // Empty input is ignored; otherwise sensitive words are replaced and the message goes out
        // with no target.
        if (string.IsNullOrEmpty(m_inputField.text))
        {
            return;
        }

        string newM = Client.Main.Instance.SensitiveWords.ReplaceSensitived(m_inputField.text);
        var msg = new ChatMessage()
        {
            ChatType = ChatType.Public,
            Content = newM
        };
        m_handler.OnSend(ref msg);
        m_inputField.text = String.Empty;

    }

    /// <summary>
    /// Caps the input at 100 characters on every change.
    /// </summary>
    public void OnTextValueChange(string text)
    {
        // 超过最大数改成最大数
        m_inputField.text = ValueHelper.LimitLength(m_inputField.text, MaxChatLengthV);
    }
}
