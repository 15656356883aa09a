/*
 * Runs the after-battle screen as a process with a small stage machine. The constructor reuses or
 * creates the end panel. Online, it starts at the settlement view with a one-shot record sound;
 * offline, it goes straight to the ranking view with a looping end sound. Update returns the
 * process itself while the stage is Settlement or Rank, and null for End or Null. The panel items
 * call back through the handler interfaces: Next moves from settlement to ranking, Back ends the
 * screen (online only after a forced-quit reconnect succeeds), and AddFollower sends a follow
 * request.
 */
using System;
using UnityEngine;

using Client;

using DevCommon;
using DevCommon.Message;
using DevCommon.Message.Follower;

using DevCommon.Snake;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using DevCommon.Message.Login;
using UnityEngine.SocialPlatforms.Impl;
using DevCommon.Message.Battle;

internal class BattleEndProcess : GameProcess, BattleEndPanel.IHandler, BattleRankItem.IHandler, BattleSettlementItem.IHandler, BattleEndPanelRankingItem.IHandler, OptimizedGrid.IGridWidgetHandler
{
    private enum Stage
    {
        Null,
        Settlement,
        Rank,
        End,
    }
    /// <summary>
    /// Handed to both panel items. BattleEndMessgae is kept as object and its concrete type is
    /// tested in Next.
    /// </summary>
    public class BattleEndParam
    {
        public ActiveTemplate ActiveTemplate;
        public object BattleEndMessgae;
        public DevCommon.Message.Battle.GameMode GameMode;
    }

    private Stage m_stage;
    private BattleEndPanel m_battleEndPanel;
    private BattleEndParam m_battleEndParam;
    private bool m_isOffline;

    public BattleEndProcess(bool isOffline, BattleEndParam battleEndParam, Action<GameProcess> onPop)
        : base(onPop)
    {
        m_isOffline = isOffline;

        UITipsMessage.Clear();
        // An existing panel is reused before a new one is created.
        m_battleEndPanel = Find<BattleEndPanel>() ?? BattleEndPanel.Creat(AssetParameter);

        m_battleEndPanel.Show = true;
        m_battleEndParam = battleEndParam;

        if (!m_isOffline)
        {
            m_stage = Stage.Settlement;

            // Each view's visibility is derived from the stage, so only the item for the current
            // stage is shown.
            m_battleEndPanel.BattleRankItem.Show = m_stage == Stage.Rank;
            m_battleEndPanel.BattleSettlementItem.Show = m_stage == Stage.Settlement;
            m_battleEndPanel.BattleSettlementItem.Reset(this, m_battleEndParam);

            Client.Main.Instance.AudioManager.StopAllAudio();
            // The record sound plays once (loop false), while the ranking sound played offline and
            // in Next loops.
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.BattleEndRecordAudioName, AudioManager.AudioGroupType.Battle, false, false, "MainAudioMixer");
            Client.Main.Instance.UIRoot.DelayAcitveBtn(2f);
        }
        else
        {
            m_stage = Stage.Rank;

            m_battleEndPanel.BattleRankItem.Show = m_stage == Stage.Rank;
            m_battleEndPanel.BattleSettlementItem.Show = m_stage == Stage.Settlement;
            m_battleEndPanel.BattleRankItem.Reset(this, m_battleEndParam);

            Client.Main.Instance.AudioManager.StopAllAudio();
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.BattleEndOverAudioName, AudioManager.AudioGroupType.Battle, true, false, "MainAudioMixer");
            Client.Main.Instance.UIRoot.DelayAcitveBtn(2f);
        }
    }

    public override GameProcess Update()
    {
        // End is reached through Back offline or through a successful reconnect online.
        switch (m_stage)
        {
            case Stage.Null:
            case Stage.End:
                return null;
            case Stage.Settlement:
            case Stage.Rank:
                return this;
            default:
                return null;
        }
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();

        // Stops the end-screen sound and hides the panel when the process is released.
        Client.Main.Instance.AudioManager.StopAllAudio();
        if (m_battleEndPanel != null)
        {
            m_battleEndPanel.Show = false;
        }
    }

    public void Back()
    {
        if (m_isOffline)
        {
            m_stage = Stage.End;    
        }
        else
        {
            // Online, the stage stays unchanged until the reconnect reports a result, and only an
            // Ok result ends the screen.
            Main.Instance.User.ConnectGameServerByForceQuitBattle(ConnectSuccessCallback);
        }
    }

    private void ConnectSuccessCallback(LoginResultMessage obj)
    {
        if (obj.R == LoginResultMessage.Result.Ok)
        {
            m_stage = Stage.End;
        }
        else
        {
            UIMessageBox.CreateModel(obj.R.ToString(), string.Empty, UIMessageBox.Style.RetryCancel, (s) =>
             {
                 // Retry logs in again (QuickLogin) to reconnect; Cancel returns
                 // to login.
                 Main.Instance.ProcessMgr.Reset(s == UIMessageBox.Button.Retry ? RootProcess.Stage.QuickLogin : RootProcess.Stage.Login);
             });
        }
    }

    void BattleRankItem.IHandler.ReStart()
    {
    }

    void BattleRankItem.IHandler.Share()
    {
    }

    void BattleEndPanelRankingItem.IHandler.AddFollower(BattleEndPanelRankingItem.Content content, Action<BattleEndPanelRankingItem.Content> Reset)
    {
        // UserId is nullable. Rows without one do nothing, and the value is cast to uint for the
        // request.
        if (content.UserId != null)
        {
            Main.Instance.User.StartYouFollowRequest(new YouFollowerRequestMessage
            {
                FollowerId = (uint)content.UserId,
                UserId = Main.Instance.User.Entry.UserId
            }, s =>
            {
                if (s.R == YouFollowerResultMessage.Result.Ok)
                {
                    content.Followed = true;
                    // Marks the row as followed and passes it to the caller's Reset so the row
                    // redraws before the confirmation box appears.
                    Reset(content);
                    UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.CancelFollow"],
                        string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.SearchFriendSuccess"], content.PlayerName), m_battleEndPanel);
                }
                else
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_battleEndPanel);
                }
            });
        }
    }

    void BattleEndPanelRankingItem.IHandler.OnSee(BattleEndPanelRankingItem.Content content)
    {
    }

    void BattleSettlementItem.IHandler.Next()
    {
        // A survival result with exactly one snake entry skips the ranking view and leaves through
        // Back.
        if (m_battleEndParam.BattleEndMessgae is SurvivalBattleEndMessage && ((SurvivalBattleEndMessage)m_battleEndParam.BattleEndMessgae).SnakeDatas.Length == 1)
        {
            Back();
        }
        else
        {
            m_stage = Stage.Rank;
            m_battleEndPanel.BattleRankItem.Reset(this, m_battleEndParam);
            Client.Main.Instance.AudioManager.StopAllAudio();
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.BattleEndOverAudioName, AudioManager.AudioGroupType.Battle, true, false, "MainAudioMixer");
            Client.Main.Instance.UIRoot.DelayAcitveBtn(2f);
        }

        // Recomputed after either branch. In the online Back branch the stage is still Settlement
        // here, so the settlement view stays until the reconnect answers.
        m_battleEndPanel.BattleRankItem.Show = m_stage == Stage.Rank;
        m_battleEndPanel.BattleSettlementItem.Show = m_stage == Stage.Settlement;
    }

    public BattleEndPanel BattleEndPanel
    {
        get { return m_battleEndPanel; }
    }
}
