using Client;
using DevCommon.Message.Follower;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friend row in the private chat list, with an unread marker. It can also serve as an
/// OptimizedGrid widget.
/// </summary>
internal class ChatFriendDataItem : UIItem, OptimizedGrid.IGridWidget, OptimizedGrid.IGridWidgetHandler
{
    private ChatFriendDataItem.IHandler m_handler;

    private ChatFriendDataItem.Content m_content;

    [SerializeField]
    private Text m_name;

    [SerializeField]
    private RawImage m_icon;

    [SerializeField]
    private Image m_sex;

    [SerializeField]
    private GameObject m_newMessage;

    public ChatFriendDataItem.Content ContentData
    {
        get
        {
            return this.m_content;
        }
    }

    public ChatFriendDataItem()
    {
    }

    public void Initialize(ChatFriendDataItem.IHandler handler)
    {
        this.m_handler = handler;
    }

    public void Initialize(ChatFriendDataItem.IHandler handler, Transform parent)
    {
        this.m_handler = handler;
        this.InitializeItem(parent);
    }

    public void OnClickChat()
    {
        // The flag is cleared on the content too, so a row redrawn from the same content keeps the
        // marker off.
        this.m_content.NewMessage = false;
        this.m_newMessage.SetActive(false);
        this.m_handler.Chat(this.m_content.UserMessage);
    }

    public void Reset(ChatFriendDataItem.Content content)
    {
        this.m_content = content;
        this.m_name.text = content.UserMessage.UserName;
        string spriteName = ValueHelper.GetSexSpriteName(content.UserMessage.Sex);
        // The handler must be a ChatProcess, because its AssetParameter is used to load the
        // sprite.
        this.m_sex.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(spriteName, ((ChatProcess)this.m_handler).AssetParameter);
        IconDownloader.Create(this.m_icon, new uint?(content.UserMessage.UserId), "avatar");
        // Null-checked because the marker object may be left unassigned.
        if (this.m_newMessage != null)
        {
            this.m_newMessage.SetActive(content.NewMessage);
        }
    }

    void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
    {
        // The grid path replaces the handler before drawing.
        this.m_handler = (ChatFriendDataItem.IHandler)handler;
        this.Reset((ChatFriendDataItem.Content)content);
    }

    GameObject OptimizedGrid.IGridWidget.Widget
    {
        get
        {
            return base.gameObject;
        }
    }

    public class Content : RoleInfoPanel.Content, OptimizedGrid.IGridWidgetContent
    {
        public FollowInfoResultMessage.UserMessgae UserMessage;

        public bool NewMessage;

        public Content()
        {
        }
    }

    public interface IHandler : OptimizedGrid.IGridWidgetHandler
    {
        void Chat(FollowInfoResultMessage.UserMessgae userInfo);
    }
}
