/*
 * Shows a points ranking as a scrolling grid plus a separate row for the player's own rank.
 * RankPanel builds the row contents and serves them to the OptimizedGrid as its data source, and
 * the grid's rows are clones of the own-rank item. Tab clicks, arrow clicks and the close button
 * only call back into the handler. The shown tab changes only when Reset is called again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DevCommon.Message.User;
using Client;
using System;

// 排名
internal class RankPanel : GameUIPanel, OptimizedGrid.IHandler
{
    private IHandler m_handler;

    [SerializeField]
    private GameObject m_noRank;

    [SerializeField]
    private RankPanelRankingItem m_myRankingItem;

    [SerializeField]
    private OptimizedGrid m_optimizedGrid;

    /// <summary>
    /// The tab currently shown. OnTagClick and both arrows read it; only Reset writes it.
    /// </summary>
    private UserExchangePointsRankRequestMessage.Type m_rankType = UserExchangePointsRankRequestMessage.Type.ExchangePointsRank;

    private List<RankPanelRankingItem.Content> m_rankingItemContents = new List<RankPanelRankingItem.Content>();

    public RankPanel()
    {
    }

    /// <summary>
    /// Loads the prefab, instantiates a copy and initializes its panel and grid. The copy has no
    /// handler and no rows until Reset is called.
    /// </summary>
    public static RankPanel Creat(AssetParameter assetParameter)
    {
        var instance = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/RankPanel/RankPanel", assetParameter);
        var instantiate = MonoBehaviour.Instantiate(instance.GetComponent<RankPanel>());

        instantiate.Initialize();

        return instantiate;
    }

    public void Initialize()
    {
        InitializePanel(null);

        m_optimizedGrid.Initialize(this);
    }

    /// <summary>
    /// Reset the specified type, handler, pointsRankUser, myRankData.  (打开排行)
    /// </summary>
    /// <returns>The reset.</returns>
    /// <param name="type">Type.</param>
    /// <param name="handler">Handler.</param>
    /// <param name="pointsRankUser">Points rank user.</param>
    /// <param name="myRankData">My rank data.</param>
    public void Reset(UserExchangePointsRankRequestMessage.Type type, IHandler handler, List<UserExchangePointsRankResultMessage.PointsRankUser> pointsRankUser, RankPanelRankingItem.Content myRankData)
    {
        m_rankType = type;

        m_handler = handler;

        // Rows are rebuilt from scratch on each call. Rank is the 1-based list position, so the
        // first user gets rank 1.
        m_rankingItemContents.Clear();

        m_myRankingItem.Initialize(m_handler);

        // The no-rank notice shows only for a null list. An empty list hides it and leaves the
        // grid with zero rows.
        m_noRank.SetActive(pointsRankUser == null);

        /*更新排名数据*/
        if (pointsRankUser != null)
        {
            for (int i = 0; i < pointsRankUser.Count; i++)
            {
                m_rankingItemContents.Add(new RankPanelRankingItem.Content { PointsRankUser = pointsRankUser[i], Rank = i + 1 });
            }
        }

        /*更新自己的数据*/
        if (myRankData != null)
        {
            m_myRankingItem.Reset(myRankData);
        }

        // The own-rank row is hidden when there is no data for the player.
        m_myRankingItem.gameObject.SetActive(myRankData != null);

        m_optimizedGrid.Reset(m_rankingItemContents.Count, m_handler);
    }

    /// <summary>
    /// Raises the tag click event.
    /// </summary>
    /// <param name="tagObject">Tag object.</param>
    public void OnTagClick(GameObject tagObject)
    {
        // Ignores toggles being switched off and clicks on the tab already shown. The toggle
        // object's name must be an enum member name, since Enum.Parse throws on anything else.
        if (!tagObject.GetComponent<Toggle>().isOn || tagObject.name == m_rankType.ToString())
        {
            return;
        }

        UserExchangePointsRankRequestMessage.Type type = (UserExchangePointsRankRequestMessage.Type)Enum.Parse(typeof(UserExchangePointsRankRequestMessage.Type), tagObject.name);
        TagType(type);
    }

    public void OnLeftArrowClick()
    {
        // Types 1 to 7 form a cycle stepped upward, so 7 wraps to 1. Any other value toggles
        // between 8 and 9: 9 goes to 8, and anything else, such as 0 or 8, goes to 9.
        int type = (int)m_rankType;

        if (type > 0 && type < 8)
        {
            type++;
            if (type > 7)
            {
                type = 1;
            }
        }
        else
        {
            type = type == 9 ? 8 : 9;
        }

        TagType((UserExchangePointsRankRequestMessage.Type)type);
    }

    public void OnRightArrowClick()
    {
        // Mirror of the left arrow. Types 1 to 7 step downward with 1 wrapping to 7; outside that
        // range it toggles between 8 and 9 the same way.
        int type = (int)m_rankType;
        if (type > 0 && type < 8)
        {
            type--;
            if (type < 1)
            {
                type = 7;
            }
        }
        else
        {
            type = type == 9 ? 8 : 9;
        }

        TagType((UserExchangePointsRankRequestMessage.Type)type);
    }

    public void TagType(UserExchangePointsRankRequestMessage.Type type)
    {
        m_handler.OnTabTag(type);
    }

    public void OnClickCloseBtn()
    {
        m_handler.Close();
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        return m_rankingItemContents[index];
    }

    /// <summary>
    /// Grid rows are cloned from the own-rank item and attached under the transform the grid passes
    /// in.
    /// </summary>
    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        var rankingItem = GameObject.Instantiate<RankPanelRankingItem>(m_myRankingItem);
        rankingItem.Initialize(m_handler, parent);
        return rankingItem;
    }

    public interface IHandler : RankPanelRankingItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        /// <summary>
        /// Raises the tab tag event.
        /// </summary>
        /// <param name="rankType">Rank type.</param>
        void OnTabTag(UserExchangePointsRankRequestMessage.Type rankType);

        /// <summary>
        /// Close this instance.
        /// </summary>
        void Close();
    }
}
