/*
 * Drives the chat screen as a game process. The constructor reuses an existing ChatPanel or
 * creates one, subscribes to the chat module's message callback, then replays every unread message
 * through that same callback. The callback marks each message read and routes it by channel.
 * Successful private messages go to the private tab and into the local per-friend history, failed
 * ones open a message box, public ones go to the public view, and team or guild ones are dropped.
 * Update keeps returning this process until the panel's close handler moves it to End; release
 * hides the panel and unsubscribes.
 */
using Client;
using DevCommon;
using DevCommon.Message.Chat;
using DevCommon.Message.Follower;
using Module.Chat;
using Pathfinding.Serialization.JsonFx;
using ServerCommon.Json;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

class ChatProcess : GameProcess, ChatPanel.IHandler, PublicItem.IHandler, PrivateItem.IHandler, ChatFriendDataItem.IHandler
{
    private enum Stage
    {
        Normal,
        End,
    }

    /// <summary>
    /// Only OnClose changes this; Update reads it to decide whether the process stays alive.
    /// </summary>
    private Stage m_stage = Stage.Normal;

    private ChatPanel m_chatPanel;

    public ChatProcess(ChatType chatType, FollowInfoResultMessage.UserMessgae targetUser, AssetParameter parameter, Action<GameProcess> onPop)
        : base(onPop)
    {
        m_chatPanel = Find<ChatPanel>() ?? ChatPanel.CreatChatPanel(parameter);

        m_chatPanel.Initialize(chatType, targetUser, this, parameter);

        Main.Instance.UserSc.ChatModule.RegisterOnEnterGameServerCallback(OnPostChatMessageCallback);

        foreach (var item in Main.Instance.UserSc.ChatModule.ChatMessageList.Where(cm => !cm.IsRead))
        {
            OnPostChatMessageCallback(item);
        }
    }

    private void OnPostChatMessageCallback(ChatMessage msg)
    {
        // Set before routing, so even dropped team and guild messages are not replayed the next
        // time a ChatProcess is constructed.
        msg.IsRead = true;

        switch (msg.ChatType)
        {
            case ChatType.Team:
                break;
            case ChatType.Private:
                if (msg.R == DevCommon.Message.Chat.ChatMessage.Result.Ok)
                {
                    m_chatPanel.PrivateItem.EnqueueMessage(msg);

                    // 保存到本地
                    uint id = msg.UserId != 0 ? msg.UserId : msg.Target;
                    // Own messages carry UserId 0 (see ChatView.ToContent), so the friend is the
                    // Target; received ones are keyed by sender. Example: UserId 0, Target 42 is
                    // saved into the history with friend 42.
                    PrivateChatMessageJson chat = PrivateChatMessageJson.Create((int)id);
                    chat.Add(msg);
                }
                else
                {
                    UIMessageBox.CreateModel(msg.R.ToString(), null);
                }
                break;
            case ChatType.Guild:
                break;
            case ChatType.Public:
                m_chatPanel.PublicItem.ChatView.EnqueueMessage(msg);
                break;
            default:
                break;
        }
    }

    public override GameProcess Update()
    {
        switch (m_stage)
        {
            // Returning this keeps the process running; returning null ends it.
            case Stage.Normal: return this;
            case Stage.End: return null;
            default: throw new ArgumentNullException("unknown type: " + m_stage);
        }
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();

        m_chatPanel.Show = false;

        // Removes the callback registered in the constructor so a released process stops receiving
        // messages.
        Main.Instance.UserSc.ChatModule.UnRegisterOnEnterGameServerCallback(OnPostChatMessageCallback);
    }

    public void OnSend(ref ChatMessage msg)
    {
        // Stamps the local player's sex and name onto the outgoing message before the chat module
        // sends it.
        msg.Sex = Main.Instance.User.Entry.Sex;
        msg.PlayerName = Main.Instance.User.Entry.PlayerName;

        Main.Instance.UserSc.ChatModule.StartChatRequest(msg);
    }

    void ChatPanel.IHandler.OnClose()
    {
        m_stage = Stage.End;
    }

    void ChatFriendDataItem.IHandler.Chat(FollowInfoResultMessage.UserMessgae userInfo)
    {
        // Loads the saved history with the chosen friend and hands it to the private tab, which
        // clears its view and shows these messages.
        m_chatPanel.PrivateItem.OnChangeTargetUserMessage(userInfo, PrivateChatMessageJson.Create((int)userInfo.UserId).Data);
    }
}
