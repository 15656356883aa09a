/*
 * Shows one of three user lists, friends, fans or followed users, in a recycled OptimizedGrid.
 * Content holds the Fan, Follow and Friend lists. TabFriendType rebuilds m_friendDataItemContents
 * from the chosen list, working out for each row whether the user is followed and whether the
 * follow is mutual, and then resets the grid with the row count. The grid then asks for each row
 * by index through GetContent and builds new rows through Create. Follow and unfollow updates
 * change both the Content lists and the row list in place, then reset the grid again. Initialize
 * must run before Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Message.Follower;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

internal class FriendItem : Client.UIItem, OptimizedGrid.IHandler
{
    [SerializeField]
    private OptimizedGrid m_optimizedGrid;
    [SerializeField]
    private FriendDataItem m_friendDataItem;
    [SerializeField]
    private Transform m_tabTypeItem;
    [SerializeField]
    private Text m_noText;
    [SerializeField]
    private InputField m_search;

    private FriendType m_friendType;
    private Content m_content;
    private IHandler m_handler;
    /// <summary>
    /// Rows of the current tab; GetContent indexes into this list, so its order is the grid order.
    /// </summary>
    private List<FriendDataItem.Content> m_friendDataItemContents = new List<FriendDataItem.Content>();

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
        // The grid gets this object as its IHandler before any Reset asks it for rows.
        m_optimizedGrid.Initialize(this);
        m_friendDataItemContents.Clear();
    }

    public void Reset(Content content, FriendType friendType = FriendType.Friend)
    {
        m_content = content;
        // The list is rebuilt before the toggle turns on; m_friendType then already matches, so
        // OnTagClick returns early for that toggle.
        TabFriendType(friendType);

        // The toggle is found by the enum name, so its children must be named Friend, Fenshi and
        // Guanzhu.
        m_tabTypeItem.Find(friendType.ToString()).GetComponent<Toggle>().isOn = true;
    }

    public void TabFriendType(FriendType friendType)
    {
        m_friendDataItemContents.Clear();
        m_friendType = friendType;
        switch (friendType)
        {
            case FriendType.Friend:
                if (m_content.Friend != null)
                {
                    foreach (FollowInfoResultMessage.UserMessgae userMessgae in m_content.Friend)
                    {
                        // Everyone in Friend is both followed and mutual.
                        m_friendDataItemContents.Add(new FriendDataItem.Content()
                        {
                            UserMessage = userMessgae,
                            Follow = true,
                            Friend = true
                        });
                    }
                }
                if (m_friendDataItemContents.Count < 1)
                {
                    m_noText.text = Client.Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.NoFriend"];
                }
                break;
            case FriendType.Fenshi:
                if (m_content.Fan != null)
                {
                    foreach (FollowInfoResultMessage.UserMessgae fan in m_content.Fan)
                    {
                        // A fan counts as mutual when their UserId is also in Follow: fan 7 with 7
                        // in Follow gets both flags true, otherwise both false.
                        bool tempisFriend = m_content.Follow != null &&
                            m_content.Follow.FirstOrDefault(f => f.UserId == fan.UserId) != null;
                        m_friendDataItemContents.Add(new FriendDataItem.Content()
                        {
                            UserMessage = fan,
                            Follow = tempisFriend,
                            Friend = tempisFriend
                        });
                    }
                }
                if (m_friendDataItemContents.Count < 1)
                {
                    m_noText.text = Client.Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.NoFensi"];
                }
                break;
            case FriendType.Guanzhu:
                if (m_content.Follow != null)
                {
                    foreach (FollowInfoResultMessage.UserMessgae follow in m_content.Follow)
                    {
                        // A followed user is always Follow true and is Friend only if they are
                        // also a fan.
                        bool tempisFriend = m_content.Fan != null &&
                            m_content.Fan.FirstOrDefault(f => f.UserId == follow.UserId) != null;
                        m_friendDataItemContents.Add(new FriendDataItem.Content()
                        {
                            UserMessage = follow,
                            Follow = true,
                            Friend = tempisFriend
                        });
                    }
                }

                if (m_friendDataItemContents.Count < 1)
                {
                    m_noText.text = Client.Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.NoGuanzhu"];
                }
                break;
        }
        // The empty-list text is set only on an empty tab and shown only then.
        m_noText.gameObject.SetActive(m_friendDataItemContents.Count < 1);
        // Only the count and the handler go to the grid; rows are pulled later through GetContent.
        m_optimizedGrid.Reset(m_friendDataItemContents.Count, m_handler);
    }

    public void UpdateFriendDataItemContents(FollowInfoResultMessage.UserMessgae userMessage)
    {
        // The user is added to Follow. A matching row on the current tab has its flag set; if
        // there is none, a new row is added to whatever tab is showing.
        m_content.Follow.Add(userMessage);
        FriendDataItem.Content tempContent = m_friendDataItemContents.FirstOrDefault(f => f.UserMessage.UserId == userMessage.UserId);
        if (tempContent != null)
        {
            tempContent.Follow = true;
        }
        else
        {
            tempContent = new FriendDataItem.Content()
            {
                UserMessage = userMessage,
                Follow = true
            };
            m_friendDataItemContents.Add(tempContent);
        }
        // Following a fan makes the follow mutual, so the user also goes into Friend.
        if (m_content.Fan != null && m_content.Fan.FirstOrDefault(f =>f.UserId == userMessage.UserId) != null)
        {
            m_content.Friend.Add(userMessage);
            tempContent.Friend = true;
        }
        m_noText.gameObject.SetActive(m_friendDataItemContents.Count < 1);
        m_optimizedGrid.Reset(m_friendDataItemContents.Count, m_handler);
    }

    public void UpdateFriendDataItemContentsUnFollow(FollowInfoResultMessage.UserMessgae userMessage)
    {
        // Every entry with that UserId is removed from Follow and Friend.
        m_content.Follow.RemoveAll(f => f.UserId == userMessage.UserId);
        m_content.Friend.RemoveAll(f => f.UserId == userMessage.UserId);
        // On the friend and followed tabs the user no longer belongs, so the row is removed; on
        // the fan tab it stays with both flags cleared.
        if (m_friendType == FriendType.Guanzhu || m_friendType == FriendType.Friend)
        {
            m_friendDataItemContents.RemoveAll(f => f.UserMessage.UserId == userMessage.UserId);
        }
        else
        {
            var tempContent = m_friendDataItemContents.FirstOrDefault(f => f.UserMessage.UserId == userMessage.UserId);
            tempContent.Follow = false;
            tempContent.Friend = false;
        }
        m_noText.gameObject.SetActive(m_friendDataItemContents.Count < 1);
        m_optimizedGrid.Reset(m_friendDataItemContents.Count, m_handler);
    }

    public void OnTagClick(GameObject tagObject)
    {
        // A toggle turning off, or the current tab reselected, changes nothing.
        if (!tagObject.GetComponent<Toggle>().isOn || tagObject.name == m_friendType.ToString())
        {
            return;
        }
        // The tag object's name is parsed as a FriendType, so it must match an enum member.
        TabFriendType((FriendType)Enum.Parse(typeof(FriendType), tagObject.name));
    }

    public void OnSearchClick()
    {
        // An empty search box sends nothing.
        if (!string.IsNullOrEmpty(m_search.text))
        {
            m_handler.SearchFriend(m_search.text);
        }
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        return (m_friendDataItemContents[index]);
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        // Each new row copies the template row and gets m_handler, not this object, as its
        // handler.
        var r = Instantiate(m_friendDataItem);
        r.Initialize(m_handler, parent);
        return r;
    }

    public enum FriendType
    {
        Friend,
        Fenshi,
        Guanzhu
    }

    /// <summary>
    /// Any of the three lists may be null; TabFriendType checks each before reading it.
    /// </summary>
    public class Content : RoleInfoPanel.Content
    {
        public List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae> Fan { get; set; }

        public List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae> Follow { get; set; }

        public List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae> Friend { get; set; }
    }

    public interface IHandler : FriendDataItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void SearchFriend(string name);
    }
}
