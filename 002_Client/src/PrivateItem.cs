/*
 * Runs the private chat tab, made up of a searchable friend list in an OptimizedGrid, a card for
 * the selected friend, a message input and a ChatView for that conversation. Reset rebuilds the
 * friend list, flagging friends whose stored history has unread messages. SearchFriend filters the
 * list by name and resizes the grid, which then pulls rows through GetContent and Create.
 * Selecting a friend goes through OnChangeTargetUserMessage. Incoming messages reach the view only
 * when they involve the selected friend, and sent messages go to the handler as private messages
 * addressed to that friend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Message.Chat;
using UnityEngine;
using UnityEngine.UI;
using DevCommon;
using Client;
using DevCommon.Message.Follower;
using ServerCommon.Json;
using Pathfinding.Serialization.JsonFx;

class PrivateItem : UIItem, OptimizedGrid.IHandler
{
    public interface IHandler : ChatFriendDataItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnSend(ref ChatMessage msg);
    }

    /// <summary>
    /// Maximum input length for a private message, applied on every text change.
    /// </summary>
    private const uint MaxChatLengthV = 200;

    [SerializeField]
    private OptimizedGrid m_optimizedGrid;

    [SerializeField]
    private InputField m_inputField;
    // 搜索对话输入框
    [SerializeField]
    private InputField m_searchInputField;

    [SerializeField]
    private ChatView m_chatView;

    [SerializeField]
    private ChatFriendDataItem m_chatFriendDataItem;

    [SerializeField]
    private ChatFriendDataItem m_targetFriend;

    // 好友列表中搜索出来的好友数据集
    private List<ChatFriendDataItem.Content> m_chatFriendDataItemContents = new List<ChatFriendDataItem.Content>();

    // 好友列表中所有的好友
    private List<ChatFriendDataItem.Content> m_allChatFriendDataItemContents = new List<ChatFriendDataItem.Content>();

    private IHandler m_handler;

    public ChatView ChatView
    {
        get
        {
            return m_chatView;
        }
    }

    public ChatFriendDataItem TargetFriend
    {
        get
        {
            return m_targetFriend;
        }
    }

    public void Initialize(IHandler handler, AssetParameter parameter)
    {
        m_handler = handler;

        // The grid asks this object for row contents and new widgets through the
        // OptimizedGrid.IHandler members below.
        m_optimizedGrid.Initialize(this);

        m_targetFriend.Initialize(m_handler);

        var msgs = new List<ChatMessage>();
        // Starts the view empty; messages appear only after a friend is selected.
        m_chatView.Initialize(msgs, parameter);
    }

    // 收到消息 如果该消息是 TargetFriend对象的消息则直接显示在 chatView 中
    internal void EnqueueMessage(ChatMessage msg)
    {
        if (m_targetFriend.ContentData != null)
        {
            // Matches both directions: UserId is the sender of a received message, and Target is
            // the recipient of the player's own messages, whose UserId is 0.
            if (m_targetFriend.ContentData.UserMessage.UserId == msg.UserId || m_targetFriend.ContentData.UserMessage.UserId == msg.Target)
            {
                m_chatView.EnqueueMessage(msg);
            }
        }
    }

    public void OnClickSendMsg()
    {
        // Nothing is sent without a selected friend or with empty text.
        if (m_targetFriend.ContentData == null || string.IsNullOrEmpty(m_inputField.text))
        {
            return;
        }

        // Sensitive words are replaced before the message is built.
        string newM = Client.Main.Instance.SensitiveWords.ReplaceSensitived(m_inputField.text);
        var msg = new ChatMessage()
        {
            ChatType = ChatType.Private,
            Target = m_targetFriend.ContentData.UserMessage.UserId,
            Content = newM,
        };
        m_handler.OnSend(ref msg);
        m_inputField.text = String.Empty;
    }

    public void OnTextValueChange(string text)
    {
        // 超过最大数改成最大数
        m_inputField.text = ValueHelper.LimitLength(m_inputField.text, MaxChatLengthV);
    }

    public void OnSearchTextValueChange(string text)
    {
        // Search text is capped at 14 characters, and the list is filtered again on every change.
        m_searchInputField.text = ValueHelper.LimitLength(m_searchInputField.text, 14);
        SearchFriend(m_searchInputField.text);
    }

    public void OnChangeTargetUserMessage(FollowInfoResultMessage.UserMessgae userMessage, List<ChatMessage> chatMessages)
    {
        if (userMessage != null)
        {
            // Clears the previous conversation and marks every stored message with this friend as
            // read before the card is shown.
            m_chatView.ClearMessage();
            var chat = PrivateChatMessageJson.Create((int)userMessage.UserId);
            chat.UpdateReadState();
            m_targetFriend.Reset(new ChatFriendDataItem.Content() { UserMessage = userMessage });
            m_targetFriend.gameObject.SetActive(true);
        }

        // The given messages are appended to the view; with a null userMessage, the current friend
        // stays selected and the messages are only appended.
        if (chatMessages != null)
        {
            foreach (var msg in chatMessages)
            {
                m_chatView.EnqueueMessage(msg);
            }
        }


    }

    public void OnCliekSearchFriend()
    {
        if (!string.IsNullOrEmpty(m_searchInputField.text))
        {
            SearchFriend(m_searchInputField.text);
        }
    }

    internal void Reset(List<FollowInfoResultMessage.UserMessgae> m_friendUserMessgae)
    {
        // The full list is rebuilt from scratch; a null argument leaves it empty.
        m_allChatFriendDataItemContents.Clear();
        // 刷新列表的同时读取本地聊天记录 获得最新的一条消息 刷新显示
        if (m_friendUserMessgae != null)
        {
            foreach (var fans in m_friendUserMessgae)
            {
                var chat = PrivateChatMessageJson.Create((int)fans.UserId);
                m_allChatFriendDataItemContents.Add(new ChatFriendDataItem.Content()
                {
                    UserMessage = fans,
                    NewMessage = chat != null && chat.Data.FirstOrDefault(d => !d.IsRead) != null,
                });

                // Sorts by the unread flag; bool ordering puts friends with no unread messages
                // before those with unread ones.
                m_allChatFriendDataItemContents.Sort(delegate (ChatFriendDataItem.Content a, ChatFriendDataItem.Content b)
                {
                    return a.NewMessage.CompareTo(b.NewMessage);
                });

            }

        }

        // 无查询时
        SearchFriend(null);

    }

    private void SearchFriend(string name)
    {
        // 当查询文本栏 不为空时显示包含的对话
        if (!String.IsNullOrEmpty(name))
        {
            // Case-sensitive substring match on the user name.
            m_chatFriendDataItemContents = m_allChatFriendDataItemContents.Where(c => c.UserMessage.UserName.Contains(name)).ToList();
        }
        else//当查询文本栏为空时显示全部对话
        {
            // Shares the full list rather than copying it.
            m_chatFriendDataItemContents = m_allChatFriendDataItemContents;
        }

        // Resizes the grid to the filtered count; the grid then fetches rows by index through
        // GetContent.
        m_optimizedGrid.Reset(m_chatFriendDataItemContents.Count, m_handler);
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        return m_chatFriendDataItemContents[index];
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        var item = Instantiate(m_chatFriendDataItem);

        item.Initialize(m_handler, parent);

        return item;
    }
}
