/*
 * Builds the end-of-battle results list. Reset reads the battle-end message, casting it to the
 * type for the mode, and turns every snake entry into a row Content. It also shows only the header
 * texts that fit that mode. Then it sizes an OptimizedGrid. The grid pulls rows back through the
 * explicit IHandler members, using GetContent for data and Create for new widgets. Initialize must
 * run before Reset so the grid already has this object as its handler. Button clicks are passed
 * straight on to the IHandler.
 */
using DevCommon.Message.Battle;
using System;
using System.Collections.Generic;
using UnityEngine;

internal class BattleRankItem : Client.UIItem, OptimizedGrid.IHandler
{
    /// <summary>
    /// Combines the row and grid-widget callbacks with the screen's restart, back and share
    /// actions.
    /// </summary>
    public interface IHandler : BattleEndPanelRankingItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void ReStart();

        void Back();

        void Share();
    }

    [SerializeField]
    private BattleEndPanelRankingItem m_battleEndPanelRankingItem;

    [SerializeField]
    private GameObject m_totalLengthText;

    [SerializeField]
    private GameObject m_totalKillNumText;

    [SerializeField]
    private GameObject m_leftTimeText;

    [SerializeField]
    private GameObject m_vipTimeText;

    [SerializeField]
    private OptimizedGrid m_optimizedGrid;

    [SerializeField]
    private Transform m_survivalEffect;

    private IHandler m_handler;
    private GameMode m_gameMode;
    /// <summary>
    /// Row data for the grid, rebuilt from scratch on every Reset.
    /// </summary>
    private List<BattleEndPanelRankingItem.Content> m_battleEndPanelRankingItemContents = new List<BattleEndPanelRankingItem.Content>();

    public void Initialize()
    {
        m_optimizedGrid.Initialize(this);
    }

    public void OnClickRestartBtn()
    {
        m_handler.ReStart();
    }

    public void OnClickBackBtn()
    {
        m_handler.Back();
    }

    public void OnClickShareBtn()
    {
        m_handler.Share();
    }

    /// <summary>
    /// The effect follows the row shown for rank 1. When a row holding it is reused for another
    /// rank, the effect is moved far off-screen instead of being hidden or re-parented.
    /// </summary>
    public void SetSurvivalEffectPoint(int rank, Transform parent)
    {
        if (rank == 1)
        {
            m_survivalEffect.SetParent(parent);
            m_survivalEffect.localPosition = new Vector3(0f, 0f, 1f);
            m_survivalEffect.gameObject.SetActive(true);
        }
        else if (m_survivalEffect.parent == parent)
        {
            m_survivalEffect.localPosition = new Vector3(9999f, 9999f);
        }
    }

    public void Reset(IHandler handler, BattleEndProcess.BattleEndParam battleEndParam)
    {
        // The effect stays hidden until a rank-1 row claims it through SetSurvivalEffectPoint.
        m_survivalEffect.gameObject.SetActive(false);
        m_handler = handler;
        m_battleEndPanelRankingItemContents.Clear();
        m_gameMode = battleEndParam.GameMode;
        // Vip shows VIP time and hides kills. Survival shows remaining time and hides total
        // length. The other modes show both length and kills.
        m_vipTimeText.SetActive(m_gameMode == GameMode.Vip);
        m_leftTimeText.SetActive(m_gameMode == GameMode.Survival);
        m_totalLengthText.SetActive(m_gameMode != GameMode.Survival);
        m_totalKillNumText.SetActive(m_gameMode != GameMode.Vip);
        // The message must match the mode, since each case casts it to its own type. A mode
        // outside these cases leaves the list empty and the grid gets zero rows.
        switch (m_gameMode)
        {
            case GameMode.Tradition:
            case GameMode.Item:
                {
                    TraditionBattleEndMessage traditionBattleEndMessage = (TraditionBattleEndMessage)battleEndParam.BattleEndMessgae;
                    foreach (TraditionBattleEndMessage.SnakeData snakeData in traditionBattleEndMessage.SnakeDatas)
                    {
                        m_battleEndPanelRankingItemContents.Add(new BattleEndPanelRankingItem.Content
                        {
                            Followed = (snakeData.UserId.HasValue && Client.Main.Instance.User.Entry.OwnedClientData.FollowerId.Contains(snakeData.UserId.Value)),
                            GameMode = m_gameMode,
                            UserId = snakeData.UserId,
                            PlayerName = snakeData.PlayerName,
                            Energy = snakeData.FinallyEnergy,
                            TotalKillNum = snakeData.TotalKillNum,
                            Rank = snakeData.Rank
                        });
                    }
                    break;
                }
            case GameMode.Survival:
                {
                    SurvivalBattleEndMessage survivalBattleEndMessage = (SurvivalBattleEndMessage)battleEndParam.BattleEndMessgae;
                    foreach (SurvivalBattleEndMessage.SnakeData snakeData in survivalBattleEndMessage.SnakeDatas)
                    {
                        m_battleEndPanelRankingItemContents.Add(new BattleEndPanelRankingItem.Content
                        {
                            Followed = (snakeData.UserId.HasValue && Client.Main.Instance.User.Entry.OwnedClientData.FollowerId.Contains(snakeData.UserId.Value)),
                            GameMode = m_gameMode,
                            UserId = snakeData.UserId,
                            PlayerName = snakeData.PlayerName,
                            leftTime = new TimeSpan(0, 0, 0, 0, (int)snakeData.LeftTime),
                            TotalKillNum = snakeData.TotalKillNum,
                            Rank = snakeData.Rank
                        });
                    }
                    break;
                }
            case GameMode.Infect:
                {
                    InfectBattleEndMessage infectBattleEndMessage = (InfectBattleEndMessage)battleEndParam.BattleEndMessgae;
                    foreach (InfectBattleEndMessage.SnakeData snakeData in infectBattleEndMessage.SnakeDatas)
                    {
                        m_battleEndPanelRankingItemContents.Add(new BattleEndPanelRankingItem.Content
                        {
                            Followed = (snakeData.UserId.HasValue && Client.Main.Instance.User.Entry.OwnedClientData.FollowerId.Contains(snakeData.UserId.Value)),
                            GameMode = m_gameMode,
                            UserId = snakeData.UserId,
                            PlayerName = snakeData.PlayerName,
                            Energy = snakeData.FinallyEnergy,
                            KillInjectNum = snakeData.KillInjectNum,
                            KillSurvivorsCount = snakeData.KillSurvivorsCount,
                            Rank = snakeData.Rank
                        });
                    }
                    break;
                }
            case GameMode.Vip:
                {
                    VipBattleEndMessage vipBattleEndMessage = (VipBattleEndMessage)battleEndParam.BattleEndMessgae;
                    foreach (VipBattleEndMessage.SnakeData snakeData in vipBattleEndMessage.SnakeDatas)
                    {
                        m_battleEndPanelRankingItemContents.Add(new BattleEndPanelRankingItem.Content
                        {
                            Followed = (snakeData.UserId.HasValue && Client.Main.Instance.User.Entry.OwnedClientData.FollowerId.Contains(snakeData.UserId.Value)),
                            GameMode = m_gameMode,
                            UserId = snakeData.UserId,
                            PlayerName = snakeData.PlayerName,
                            Energy = snakeData.FinallyEnergy,
                            VipTime = new TimeSpan(0, 0, 0, 0, (int)snakeData.VipTime),
                            Rank = snakeData.Rank
                        });
                    }
                    break;
                }
        }
        // The grid is told only the row count; it fetches the contents on demand by index and is
        // given m_handler for its widgets.
        m_optimizedGrid.Reset(m_battleEndPanelRankingItemContents.Count, m_handler);
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        return m_battleEndPanelRankingItemContents[index];
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        // Each new widget is a fresh copy of the template row, initialized under the parent the
        // grid supplies.
        BattleEndPanelRankingItem battleEndPanelRankingItem = UnityEngine.Object.Instantiate(m_battleEndPanelRankingItem);
        battleEndPanelRankingItem.Initialize(parent);
        return battleEndPanelRankingItem;
    }
}
