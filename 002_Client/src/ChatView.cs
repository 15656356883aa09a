/*
 * Shows a scrolling list of chat bubbles. Each ChatMessage becomes a ChatItem.Content with a
 * measured height and is fed to a UITableViewController, which calls back into CreatItem to clone
 * bubbles from the template and into Reset to bind content. Initialize must run before
 * EnqueueMessage or ClearMessage because it creates the controller.
 */
using Client;
using DevCommon.Message.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatView : MonoBehaviour, UITableView.UITableViewController<ChatItem.Content, ChatItem>.IHandler
{
    [SerializeField]
    private ChatItem m_chatItem;
    private UITableView.UITableViewController<ChatItem.Content, ChatItem> m_tableViewCtrl;
    [Tooltip("基本高度")]
    [SerializeField]
    private float m_baseHeight;
    [Tooltip("边框间隔")]
    [SerializeField]
    private float m_interval;
    [SerializeField]
    private ScrollRect m_scrollRect;

    private AssetParameter m_parameter;

    ChatItem UITableView.UITableViewController<ChatItem.Content, ChatItem>.IHandler.CreatItem()
    {
        var item = Instantiate(m_chatItem);

        // Parents the clone under this view without keeping its world position, so it lays out
        // inside the list.
        item.RectTran.SetParent(transform, false);

        item.gameObject.SetActive(true);

        return item;
    }

    void UITableView.UITableViewController<ChatItem.Content, ChatItem>.IHandler.Reset(ChatItem view, ChatItem.Content model)
    {
        view.Reset(model, m_parameter);
    }

    public void Initialize(List<ChatMessage> chatMsgList, AssetParameter parameter)
    {
        m_parameter = parameter;
        // Existing messages are converted up front; an empty list starts an empty view.
        var item = chatMsgList.Select(s => ToContent(s)).ToList();

        m_tableViewCtrl = new UITableView.UITableViewController<ChatItem.Content, ChatItem>(this, item, m_interval, m_scrollRect);

    }

    private ChatItem.Content ToContent(ChatMessage msg)
    {
        var ret = new ChatItem.Content()
        {
            ChatContent = msg.Content,
            Sex = msg.Sex,
            PlayerName = msg.PlayerName,
            Type = msg.ChatType,
            IsMe = (msg.UserId == 0),
            UserId = msg.UserId,
        };

        // UserId 0 marks a message sent by the local player, so name, sex and id come from the
        // local player's entry instead of the message.
        if (ret.IsMe)
        {
            ret.PlayerName = Main.Instance.User.Entry.PlayerName;
            ret.Sex = Main.Instance.User.Entry.Sex;
            ret.UserId = Main.Instance.User.Entry.UserId;
        }

        // Height is measured by laying out the text with the template's ContentTxt against
        // m_baseHeight, so longer messages get taller rows.
        ret.Height = UITableView.UITableViewUtil.GetHeight(m_chatItem.ContentTxt, ret.ChatContent, m_baseHeight);

        return ret;
    }


    public void EnqueueMessage(ChatMessage msg)
    {
        m_tableViewCtrl.Enqueue(ToContent(msg), true);
    }

    public void ClearMessage()
    {
        m_tableViewCtrl.Clear();
    }

    private void DequeueMessgae(int index)
    {
        m_tableViewCtrl.Dequeue(index);
    }
}
