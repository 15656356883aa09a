/*
 * Sits between the battle network logics and the rest of the client for one user, routing traffic
 * in both directions. Result messages come in through the internal OnExecute... methods and are
 * passed unchanged to the logic object that owns that operation. Player requests go out through
 * the Start... methods to the same objects. The connect, watch and quit requests take a result
 * callback; the matching and pre-ok requests take none. The properties expose most logic objects
 * so other code can register callbacks or a handler on them directly, while the connect and
 * matching logics are reachable only through the methods here.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using System;

namespace Snake.Module.Battle
{
    public class BattleModule : ModuleLogic<global::Entry.User>
    {
        private ConnectBattleServerLogic m_connectBattleServerLogic;  //连接战斗服
        private BattleSnakeQuitLogic m_battleSnakeQuitLogic;    //战斗中途退出
        private BattlePreMatchingLogic m_battlePreMatchingLogic;    //匹配战斗
        private BattleReEnterLogic m_battleReEnterLogic;    //战斗重连
        private BattleReEnterByBattleServerLogic m_battleReEnterByBattleServerLogic;    //战斗重连(转发给客户端)
        private BattleWatchLogic m_battleWatchLogic;    //战斗观战
        private BattlePreLogic m_battlePreLogic;    //战前通知
        private BattlePreOkLogic m_battlePreOkLogic; //战前准备完毕
        /// <summary>
        /// Receives the in-battle message stream; unlike most of the other logics it has no
        /// forwarding method in this class and is reached only through the BattlingLogic property.
        /// </summary>
        private BattlingLogic m_battlingLogic;

        public BattleModule(global::Entry.User user)
            : base(user)
        {
            // Every logic object is created once, here, with the same User, and the fields are
            // never reassigned in this class. All of them therefore act for one user, live as long
            // as this module, and the properties below never return null.
            m_connectBattleServerLogic = new ConnectBattleServerLogic(User);
            m_battleSnakeQuitLogic = new BattleSnakeQuitLogic(User);
            m_battlePreMatchingLogic = new BattlePreMatchingLogic(User);
            m_battleReEnterLogic = new BattleReEnterLogic(User);
            m_battleReEnterByBattleServerLogic = new BattleReEnterByBattleServerLogic(User);
            m_battleWatchLogic = new BattleWatchLogic(User);
            m_battlePreLogic = new BattlePreLogic(User);
            m_battlePreOkLogic = new BattlePreOkLogic(User);
            m_battlingLogic = new BattlingLogic(User);
        }

        /// <summary>
        /// 连接战斗服结果
        /// </summary>
        /// <param name="connectBattleServerResult"></param>
        internal void OnExecuteConnectBattleServerResultMeesage(ConnectBattleServerResultMessage connectBattleServerResult)
        {
            // Hands the result as is to the logic that sent the matching request; this class reads
            // nothing from it.
            m_connectBattleServerLogic.OnExecuteResultMessage(connectBattleServerResult);
        }

        /// <summary>
        /// 战斗前准备结果
        /// </summary>
        /// <param name="battlePreResultMessage"></param>
        internal void OnExecuteBattlePreResultMessage(BattlePreResultMessage battlePreResultMessage)
        {
            m_battlePreLogic.OnExecuteResultMessage(battlePreResultMessage);
        }

        /// <summary>
        /// 战斗前准备成功通知
        /// </summary>
        /// <param name="battlePreOkResultMessage"></param>
        internal void OnExecuteBattlePreOkResultMessage(BattlePreOkResultMessage battlePreOkResultMessage)
        {
            m_battlePreOkLogic.OnExecuteResultMessage(battlePreOkResultMessage);
        }

        /// <summary>
        /// 请求连接战斗服
        /// </summary>
        public void StartConnectBattleServerRequest(ConnectBattleServerRequestMessage connectBattleServerRequest, Action<ConnectBattleServerResultMessage> executeResultMessage)
        {
            // The result callback travels with the request into the logic object;
            // StartBattleMatchingRequest and StartBattlePreOkRequest have no such parameter.
            m_connectBattleServerLogic.StartRequest(connectBattleServerRequest, executeResultMessage);
        }
        
        /// <summary>
        /// 请求匹配服
        /// </summary>
        public void StartBattleMatchingRequest(BattlePreMatchRequestMessage battlePreMatch)
        {
            // No callback is passed, so a caller that needs the outcome must listen on the logic
            // objects instead.
            m_battlePreMatchingLogic.StartRequest(battlePreMatch);
        }

        /// <summary>
        /// 请求观战
        /// </summary>
        public void StartBattleWatchRequest(BattleWatchRequestMessage battleWatch, Action<BattleWatchResultMessage> executeResultMessage)
        {
            m_battleWatchLogic.StartRequest(battleWatch, executeResultMessage);
        }

        /// <summary>
        /// 请求战斗中途退出
        /// </summary>
        public void StartSnakeQuitRequest(BattleSnakeQuitMessgaeRequest request, Action<BattleSnakeQuitMessgaeResult> executeResultMessage)
        {
            m_battleSnakeQuitLogic.StartRequest(request, executeResultMessage);
        }

        /// <summary>
        /// 请求战前准备完毕
        /// </summary>
        public void StartBattlePreOkRequest(BattlePreOkRequestMessage request)
        {
            m_battlePreOkLogic.StartRequest(request);
        }

        /// <summary>
        /// Exposed so callers can register callbacks or a handler on the logic object itself;
        /// ConnectBattleServerLogic and BattlePreMatchingLogic have no property.
        /// </summary>
        public BattleWatchLogic BattleWatchLogic { get { return m_battleWatchLogic; } }

        public BattleReEnterLogic BattleReEnterLogic { get { return m_battleReEnterLogic; } }

        public BattlePreLogic BattlePreLogic { get { return m_battlePreLogic; } }

        public BattlePreOkLogic BattlePreOkLogic { get { return m_battlePreOkLogic; } }

        public BattlingLogic BattlingLogic { get { return m_battlingLogic; } }

        public BattleReEnterByBattleServerLogic BattleReEnterByBattleServerLogic { get { return m_battleReEnterByBattleServerLogic; } }

        /// <summary>
        /// Internal, so only code in this assembly can reach the quit logic directly; code outside
        /// it must use StartSnakeQuitRequest.
        /// </summary>
        internal BattleSnakeQuitLogic BattleSnakeQuitLogic { get { return m_battleSnakeQuitLogic; } }
    }
}
