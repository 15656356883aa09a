/*
 * Runs the exchange-points ranking screen as a game process. The constructor finds an existing
 * rank panel or creates one, shows it, and requests the ranking for the starting type at once.
 * When the reply arrives, OnTabTag resets the panel with the ranked users, plus an own-rank row
 * built from the local user's entry if the reply has one. Update keeps returning the process while
 * the stage is Normal, and closing the panel moves it to End.
 */
using System;
using DevCommon.Message.User;

namespace Client
{
    internal class RankProcess : GameProcess, RankPanel.IHandler, RankPanelRankingItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        private RankPanel m_rankPanel;

        private Stage m_stage;

        /// <summary>
        /// infoType picks which ranking is requested first and defaults to Examination.
        /// </summary>
        public RankProcess(Action<GameProcess> onPop,
        UserExchangePointsRankRequestMessage.Type infoType = UserExchangePointsRankRequestMessage.Type.Examination)
            : base(onPop)
        {
            m_stage = Stage.Normal;
            // An existing panel found by Find is reused, so a second rank process does not build
            // another one.
            m_rankPanel = this.Find<RankPanel>() ?? RankPanel.Creat(AssetParameter);
            m_rankPanel.Show = true;
            // This call comes last because its reply callback writes to m_rankPanel, which must
            // already be set.
            OnTabTag(infoType);
        }

        public override GameProcess Update()
        {
            // Only Normal keeps the process alive; Null, End and any other value return null.
            switch (m_stage)
            {
                case Stage.Null:
                    return null;
                case Stage.Normal:
                    return this;
                case Stage.End:
                    return null;
            }
            return null;
        }

        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (m_rankPanel != null)
            {
                m_rankPanel.Show = false;
            }
        }

        public void OnTabTag(UserExchangePointsRankRequestMessage.Type infoType)
        {
            Main.Instance.User.StartUserExchangePointsRankRequest(
                new UserExchangePointsRankRequestMessage() {RankType = infoType},
                r =>
                {
                    // If r.Rank is null, the panel gets a null own-row; otherwise the row pairs
                    // the server's rank and points with the local user's level, name, sex and id.
                    m_rankPanel.Reset(infoType, this, r.PointsRankUsers,
                        r.Rank == null
                            ? null
                            : new RankPanelRankingItem.Content()
                            {
                                Rank = (int) r.Rank.Rank,
                                PointsRankUser = new UserExchangePointsRankResultMessage.PointsRankUser()
                                {
                                    Level = Main.Instance.User.Entry.Level,
                                    PlayerName = Main.Instance.User.Entry.PlayerName,
                                    Sex = Main.Instance.User.Entry.Sex,
                                    UserId = Main.Instance.User.Entry.UserId,
                                    Points = r.Rank.Points,
                                    ExchangePoints = r.Rank.ExchangePoints
                                }
                            });
                });
        }

        void RankPanel.IHandler.Close()
        {
            // The next Update call sees End and returns null.
            m_stage = Stage.End;
        }

        /// <summary>
        /// Seeing a ranked user does nothing on this screen.
        /// </summary>
        void RankPanelRankingItem.IHandler.OnSee(RankPanelRankingItem.Content content)
        {
        }

        private enum Stage
        {
            Null,
            Normal,
            End
        }
    }
}
