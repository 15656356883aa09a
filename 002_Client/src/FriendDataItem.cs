/*
 * Shows one user row in a friends grid. Reset fills in the level, name, sex sprite and downloaded
 * icon, and sets the follow, unfollow and chat buttons from the content's Follow and Friend flags.
 * The click methods pass either the user message or the row itself to the handler. When
 * OptimizedGrid reuses the row, the grid Reset replaces both the handler and the content.
 */
using DevCommon.Message.Follower;
using UnityEngine;
using UnityEngine.UI;

internal class FriendDataItem : Client.UIItem, OptimizedGrid.IGridWidget, OptimizedGrid.IGridWidgetHandler
{
    private IHandler m_handler;
    private Content m_content;
    [SerializeField]
    private Text m_level;
    [SerializeField]
    private Text m_name;
    [SerializeField]
    private RawImage m_icon;
    [SerializeField]
    private Image m_sex;
    [SerializeField]
    private GameObject m_guanzhu;
    [SerializeField]
    private GameObject m_quxiaoGuanzhu;
    [SerializeField]
    private GameObject m_siliao;

    public void Initialize(IHandler handler, Transform parent)
    {
        m_handler = handler;
        InitializeItem(parent);
    }

    public void Reset(Content content)
    {
        m_content = content;
        m_level.text = "LV." + content.UserMessage.Level;
        m_name.text = content.UserMessage.UserName;
        string sexSpriteName = ValueHelper.GetSexSpriteName(content.UserMessage.Sex);
        // The handler is cast to RoleInfoProcess to get its AssetParameter, so it must be a
        // RoleInfoProcess.
        m_sex.overrideSprite = AssetBundleManager.LoadAsset<Sprite>((sexSpriteName), ((Client.RoleInfoProcess) m_handler).AssetParameter);
        IconDownloader.Create(m_icon, content.UserMessage.UserId);

        // Follow shows only while not followed, unfollow only while followed, and chat only when
        // Friend is true.
        m_guanzhu.SetActive(!m_content.Follow);
        m_quxiaoGuanzhu.SetActive(m_content.Follow);
        m_siliao.SetActive(m_content.Friend);
    }

    public void OnClickChat()
    {
        m_handler.Chat(m_content.UserMessage);
    }

    public void OnClickSee()
    {
        m_handler.See(m_content.UserMessage);
    }

    public void OnClickFollow()
    {
        // Follow and UnFollow pass the row, so the handler can read ContentData and the user it
        // holds.
        m_handler.Follow(this);
    }

    public void OnClickUnFollow()
    {
        m_handler.UnFollow(this);
    }

    void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content,
        OptimizedGrid.IGridWidgetHandler handler)
    {
        // Grid reuse overwrites the handler set by Initialize with the grid's handler.
        m_handler = (IHandler) handler;
        Reset((Content) content);
    }

    GameObject OptimizedGrid.IGridWidget.Widget
    {
        get { return gameObject; }
    }

    public Content ContentData
    {
        get { return m_content; }
    }

    public class Content : RoleInfoPanel.Content, OptimizedGrid.IGridWidgetContent
    {
        public FollowInfoResultMessage.UserMessgae UserMessage;

        /// <summary>
        /// Follow marks a user the player follows; Friend marks a mutual follow.
        /// </summary>
        public bool Follow;

        public bool Friend;
    }

    public interface IHandler : OptimizedGrid.IGridWidgetHandler
    {
        void Chat(FollowInfoResultMessage.UserMessgae userInfo);

        void Follow(FriendDataItem friendDataItem);

        void UnFollow(FriendDataItem friendDataItem);

        void See(FollowInfoResultMessage.UserMessgae userInfo);
    }
}
