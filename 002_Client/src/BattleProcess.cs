/*
 * Runs a battle as a small state machine that hands out child processes. It starts with a
 * BattlePreProcess for loading, then runs an offline, online or watch battle chosen by
 * BattleParam.BattleTag, and finally returns null to end. The stage advances inside callbacks
 * given to each child, so Update returns the next child only after the previous one calls back. As
 * the loading handler, this class keeps the loading screen up for online tags until a server step
 * sets m_isBattlePreOk, and it creates the online or watch process at that same moment so the
 * process is set before loading can finish.
 */
using DevCommon.Message.Battle;

using System;



internal class BattleProcess : Client.GameProcess, BattlePreProcess.IHandler
{
    enum Stage
    {
        BattlePre,
        OfflineBattle,
        OnlineBattle,
        OnlineWatchBattle,
        BattleEnd
    }


    public class BattleParam
    {

        public string ScenePath;
        public uint ActiveId;
        public int? BattleTag;
    }

    /// <summary>
    /// The BattleParam.BattleTag values; offline battles leave it null.
    /// </summary>
    public static class BattleTag
    {
        public const int PreGame = 1;
        public const int Watch = 2;
        public const int ReEnter = 3;
    }


    private Stage m_stage;
    private BattleParam m_param;
    /// <summary>
    /// Set when the server-side step for an online tag has completed; it gates OnDoExtraStepOk.
    /// </summary>
    private bool m_isBattlePreOk;

    BattleOnlineProcess m_battleOnlineProcess;
    BattleOnlineWatchProcess m_battleOnlineWatchProcess;

    public BattleProcess(BattleParam param, Action<Client.GameProcess> onPop = null)
        : base(onPop)
    {
        m_param = param;

        m_stage = Stage.BattlePre;
        // Tag 1 (PreGame) waits for the game-server entry callback, which sets the ready flag and
        // creates the online process.
        if (param.BattleTag == 1)
        {
            Client.Main.Instance.User.BattleModule.BattlePreOkLogic.RegisterOnEnterGameServerCallback(SetBattlePreOk);
        }
    }

    public override Client.GameProcess Update()
    {
        switch (m_stage)
        {
            case Stage.BattlePre:
                {

                    // The callback maps the tag to the next stage once loading pops: null goes to
                    // offline, 1 and 3 go to online, and 2 goes to watch. Any other tag leaves the
                    // stage at BattlePre.
                    return new BattlePreProcess(DevCommon.Snake.Config.DataConfig.Instance.ActiveTemplate[m_param.ActiveId].GameMode, m_param.ScenePath, this, s =>
                    {
                        if (m_param.BattleTag == null)
                        {
                            m_stage = Stage.OfflineBattle;
                        }
                        else
                        if (m_param.BattleTag == 1)
                        {


                            m_stage = Stage.OnlineBattle;
                        }
                        //观战
                        else if (m_param.BattleTag == 2)
                        {
                            m_stage = Stage.OnlineWatchBattle;
                        }
                        else if (m_param.BattleTag == 3)
                        {
                            m_stage = Stage.OnlineBattle;
                        }
                    });
                }
            case Stage.OfflineBattle:
                // Offline battles create their process here on demand; its callback moves the
                // stage to BattleEnd.
                return new BattleOfflineProcess(m_param.ActiveId, s =>
                {
                    m_stage = Stage.BattleEnd;
                });
            case Stage.OnlineBattle:
                // Created earlier by SetBattlePreOk or OnLoadDone, at the same time the ready flag
                // was set.
                return m_battleOnlineProcess;
            case Stage.OnlineWatchBattle:
                return m_battleOnlineWatchProcess;

            case Stage.BattleEnd:
                return null;
            default:
                throw new ArgumentNullException("unknown stage: " + m_stage);
        }
    }



    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();
    }


    Boolean BattlePreProcess.IHandler.OnDoExtraStepOk()
    {
        // Offline battles have no server step, so loading may finish at once.
        if (m_param.BattleTag == null)
        {
            return true;
        }

        return m_isBattlePreOk;
    }

    void BattlePreProcess.IHandler.OnLoadDone()
    {
        if (m_param.BattleTag == 1)
        {
            // Tag 1 records the start time as a string and tells the server that loading is done;
            // the ready flag waits for SetBattlePreOk.
            Client.Main.Instance.PrefsManager.StartBattleTime = DateTime.Now.ToString();
            //标记，已经加载进来，可以开始移动了
            Client.Main.Instance.User.BattleModule.StartBattlePreOkRequest(new BattlePreOkRequestMessage());

        }

        //进行观战
        if (m_param.BattleTag == 2)
        {
            // For tag 2, the ready flag and the watch process are set only in the watch request's
            // response callback.
            Client.Main.Instance.User.BattleModule.StartBattleWatchRequest(new BattleWatchRequestMessage() { Progress = WatchProgress.EnterScOk }, c =>
              {
                  m_isBattlePreOk = true;
                  m_battleOnlineWatchProcess = new BattleOnlineWatchProcess(m_param.ActiveId, s =>
                  {
                      m_stage = Stage.BattleEnd;
                  });

              });
        }

        //重新进入战斗
        if (m_param.BattleTag == 3)
        {
            //重新进入战斗
            Client.Main.Instance.User.BattleModule.BattleReEnterByBattleServerLogic.StartRequest(new BattleReEnterRequestMessage());

            // For tag 3, the flag and process are set right after sending the request, without
            // waiting for a reply.
            m_isBattlePreOk = true;
            m_battleOnlineProcess = new BattleOnlineProcess(m_param.ActiveId, s =>
            {
                m_stage = Stage.BattleEnd;
            });
        }

    }

    void SetBattlePreOk()
    {
        m_isBattlePreOk = true;
        m_battleOnlineProcess = new BattleOnlineProcess(m_param.ActiveId, s =>
         {
             m_stage = Stage.BattleEnd;
         });
        // Unregisters itself so that a later server callback does not build a second online
        // process.
        Client.Main.Instance.User.BattleModule.BattlePreOkLogic.UnRegisterOnEnterGameServerCallback(SetBattlePreOk);
    }
}
