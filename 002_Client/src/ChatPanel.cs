/*
 * Slide-in chat window with public and private tabs. Initialize stores the handler, sets up both
 * tab items, selects the requested tab and slides the panel to x 920 over half a second. Closing
 * slides it to -920 and only then calls the handler's OnClose. Switching to the private tab
 * requests the follow list and, in the callback, rebuilds the friend list and picks the chat
 * target.
 */
using Client;
using DevCommon.Message.Chat;
using DevCommon.Message.Follower;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class ChatPanel : GameUIPanel
{
    private const float MoveTimeV = 0.5f;

    private const int MoveLength = 920;

    [SerializeField]
    private Transform m_panel;

    [SerializeField]
    private Transform m_tagBtrs;

    private ChatPanel.IHandler m_handler;

    [SerializeField]
    private PublicItem m_publicItem;

    [SerializeField]
    private PrivateItem m_privateItem;

    private List<FollowInfoResultMessage.UserMessgae> m_friendUserMessgae;

    /// <summary>
    /// Tracks the highlighted tab; because it starts as Public, opening on Public does not raise
    /// that button a second time.
    /// </summary>
    private ChatType m_chatType = ChatType.Public;

    public PrivateItem PrivateItem
    {
        get
        {
            return this.m_privateItem;
        }
    }

    public PublicItem PublicItem
    {
        get
        {
            return this.m_publicItem;
        }
    }

    public ChatPanel()
    {
    }

    public void Initialize(ChatType chatType, FollowInfoResultMessage.UserMessgae targetUser, ChatPanel.IHandler handler, AssetParameter parameter)
    {
        this.m_handler = handler;
        this.InitializePanel(null);
        this.m_publicItem.Initialize(this.m_handler, parameter);
        this.m_privateItem.Initialize(this.m_handler, parameter);
        this.OnTabTag(chatType, targetUser);
        this.Show = true;
        this.m_panel.DOLocalMoveX(920f, 0.5f, false);
    }

    public static ChatPanel CreatChatPanel(AssetParameter assetParameter)
    {
        return UnityEngine.Object.Instantiate<ChatPanel>(AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/ChatPanel/ChatPanel", assetParameter).GetComponent<ChatPanel>());
    }

    public void OnClickClose()
    {
        this.m_panel.DOLocalMoveX(-920f, 0.5f, false).OnComplete(() => this.m_handler.OnClose());
    }

    public override void OnClickBackground()
    {
        this.OnClickClose();
    }

    private void OnTabTag(ChatType chatType, FollowInfoResultMessage.UserMessgae targetUser = null)
    {
        // Button highlights change only on an actual switch, because SelectBtn moves buttons by a
        // relative offset and must be called in matched pairs.
        if (this.m_chatType != chatType)
        {
            this.SelectBtn(this.m_chatType, false);
            this.m_chatType = chatType;
            this.SelectBtn(this.m_chatType, true);
        }
        this.m_publicItem.gameObject.SetActive(chatType == ChatType.Public);
        this.m_privateItem.gameObject.SetActive(chatType == ChatType.Private);
        switch (chatType)
        {
            case ChatType.Private:
                {
                    Main.Instance.User.StartFollowInfoRequest(new FollowInfoRequestMessage(), (FollowInfoResultMessage s) =>
                    {
                        // A null friend array becomes an empty list, so the private item always
                        // receives a list.
                        this.m_friendUserMessgae = s.Friend == null ? new List<FollowInfoResultMessage.UserMessgae>() : s.Friend.ToList();
                        // With no explicit target, the friend already selected in the private item
                        // stays the target; if none is selected, the target stays null and no
                        // stored chat data is passed.
                        if (targetUser == null && this.m_privateItem.TargetFriend.ContentData != null)
                        {
                            targetUser = this.m_privateItem.TargetFriend.ContentData.UserMessage;
                        }
                        this.m_privateItem.OnChangeTargetUserMessage(targetUser, targetUser != null ? PrivateChatMessageJson.Create((int)targetUser.UserId).Data : null);
                        this.m_privateItem.Reset(this.m_friendUserMessgae);
                    });
                    break;
                }
        }
    }

    /// <summary>
    /// Tab GameObjects must be named exactly like ChatType members, since Enum.Parse throws on any
    /// other name; clicking the current tab does nothing.
    /// </summary>
    public void OnTagClick(GameObject tagObject)
    {
        if (tagObject.name == this.m_chatType.ToString())
            return;
        this.OnTabTag((ChatType)Enum.Parse(typeof(ChatType), tagObject.name), null);
    }

    public void SelectBtn(ChatType type, bool selected)
    {
        Transform tabButton = this.m_tagBtrs.Find(type.ToString());
        // Selecting raises the button by 5 units and deselecting lowers it by 5, so a matched pair
        // restores the original position.
        tabButton.localPosition = tabButton.localPosition + new Vector3(0f, 5 * (selected ? 1 : -1), 0f);
        string spritePath = (selected ? "UI/Image/Chat/chatYellowLabel" : "UI/Image/Chat/chatBlueLabel");
        // Requires the handler to be a ChatProcess for its AssetParameter, or the cast throws.
        tabButton.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>(spritePath, ((ChatProcess)this.m_handler).AssetParameter);
    }

    public interface IHandler : PublicItem.IHandler, PrivateItem.IHandler, ChatFriendDataItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnClose();
    }
}
