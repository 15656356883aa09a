/*
 * Client-side user object that owns one server connection and links three parties: callers that
 * start requests, a local UserEntry copy of the player's data, and per-feature logic and module
 * objects. Most Start methods first ask m_entry to check the request; a result other than Ok goes
 * back to the caller's callback at once, and otherwise the request and callback are passed to the
 * logic's StartRequest. Server traffic arrives in OnOnOperationResponse, which picks a message
 * type by OperationCode, deserializes the buffer and hands it to the owning logic, module, handler
 * or registered callback. Logics created with this as their handler call back into User so that
 * accepted results update m_entry. Connect must store the target before the base connects, and
 * ConnectGameServer reconnects to the game server fixed at construction and logs in again.
 */
using System.Collections.Generic;
using DevCommon;
using DevCommon.Net;
using DevCommon.Message.Login;
using DevCommon.Message.User;
using DevCommon.Message.Pay;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Message.Battle;
using DevCommon.Message.Follower;
using DevCommon.Message.Email;
using DevCommon.Message.Room;
using System;
using System.Linq;
using DevCommon.Message;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;
using DevCommon.Snake.User;
using Module.Login;
using static Net.PhotonClient;
using ProtocolBufferSerializer;
using Module.Logic;
using Snake.Entry;
using Snake.Module.Pay;
using Snake.Module.RegisterGameServer;
using Snake.Module.Battle;
using Snake.Module.Follower;
using Snake.Module.Email;
using Entry;
using PR.Module.Room;

namespace Entry{
    /// <summary>
    /// Acts as its own IConnectHandler, as the ConnectHandler override at the end shows. It is also
    /// the IHandler of several logic objects, so those logics report results back here and the
    /// matching regions below apply them to m_entry.
    /// </summary>
    public class User : UserBase,
        IConnectHandler,
        BuyShopItemLogic.IHandler,
        UserSnakeSkinLogic.IHandler,
        RemoveSnakeSkinLogic.IHandler,
        ChangeUserDataLogic.IHandler,
        SignLogic.IHandler,
        SignAccumulateLogic.IHandler,
        TakeRewardAchievementLogic.IHandler,
        GetAllAchievementLogic.IHandler,
        UserBaseInfoLogic.IHandler
    {
        #region Type

        /// <summary>
        /// Owner-supplied handler, kept in m_handler and returned to the base class by the Handler
        /// override; it adds OnIndulge to the members of the base client handler.
        /// </summary>
        public interface IHandler : Net.PhotonClient.IHandler {
            /// <summary>
            /// Called from the dispatch with the deserialized IndulgeMessage each time an Indulge
            /// operation arrives; no logic object sits between the server and this call.
            /// </summary>
            void OnIndulge(IndulgeMessage indulge);
        }

        /// <summary>
        /// Called with no arguments when the server sends EnterGameServer.
        /// </summary>
        public delegate void OnEnterGameServerCallback();
        /// <summary>
        /// Called for every GetAchievement notice, with the deserialized message.
        /// </summary>
        public delegate void OnGetAnchieveCallback(GetAchievementMessgae messgae);
        #endregion

        #region Fields

        /// <summary>
        /// Multicast delegate built up by RegisterOnEnterGameServerCallback. It stays null until
        /// something registers, which is why the dispatch checks it for null before invoking it.
        /// </summary>
        private OnEnterGameServerCallback m_onEnterGameServerCallback;
        /// <summary>
        /// Multicast delegate for GetAchievement notices; while it is null the dispatch does not
        /// deserialize the notice's buffer at all.
        /// </summary>
        private OnGetAnchieveCallback m_onGetAnchieveCallback;

        /// <summary>
        /// Local copy of the player's data. Most request methods consult it before sending, the
        /// IHandler callbacks update it, and ConnectGameServer reads its Account when it builds the
        /// login request.
        /// </summary>
        private UserEntry m_entry;

        /// <summary>
        /// Receives Login responses in the dispatch and sends the login request that
        /// ConnectGameServer builds after reconnecting.
        /// </summary>
        private LoginModule m_loginModule;
        /// <summary>
        /// Skin logic: StartSnakeSkinRequest feeds it requests, the UserSnakeSkin dispatch case
        /// feeds it replies, and its handler callback stores the skin id in m_entry.
        /// </summary>
        private UserSnakeSkinLogic m_userSnakeSkinLogic;
        private RemoveSnakeSkinLogic m_removeSnakeSkinLogic;
        private BuyShopItemLogic m_buyShopItemLogic;
        /// <summary>
        /// Serves StartChangeNameRequest and the ChangePlayerData dispatch case; its handler
        /// callback updates both name and sex.
        /// </summary>
        private ChangeUserDataLogic m_changeNameLogic;
        /// <summary>
        /// Daily and accumulated sign logics; each reports back through its own IHandler region
        /// below, which adds the reward to the package.
        /// </summary>
        private SignLogic m_signLogic;
        private SignAccumulateLogic m_signAccumulateLogic;
        /// <summary>
        /// Achievement logics: one takes a reward for a single achievement, the other loads every
        /// achievement state together with the history counters.
        /// </summary>
        private TakeRewardAchievementLogic m_takeRewardAchievementLogic;
        private GetAllAchievementLogic m_getAllAchievementLogic;
        private UserBaseInfoLogic m_userBaseInfoLogic;
        /// <summary>
        /// Rank logics are built with only this, because User implements no handler interface for
        /// them; requests reach them directly without an m_entry check.
        /// </summary>
        private UserPointsRankLogic m_userPointsRankLogic;
        private UserExchangePointsRankLogic m_userExchangePointsRankLogic;
        /// <summary>
        /// Modules group several logics each, reached through properties such as PayLogic,
        /// EmailSystemLogic or BattlingLogic, both when a request is sent and when the matching
        /// response is dispatched.
        /// </summary>
        private PayModule m_payModule;
        /// <summary>
        /// Ping logic; its dispatch case passes no message, and it is exposed through the PingLogic
        /// property.
        /// </summary>
        private PingLogic m_pingLogic;
        private HttpHandleIdLogic m_httpHandleIdLogic;
        private RegisterGameServerModule m_registerGameServerModule;
        private BattleModule m_battleModule;
        private FollowerModule m_followerModule;
        private EmailModule m_emailModule;
        private RoomModule m_roomModule;

        /// <summary>
        /// Set once in the constructor and handed to the base class through the Handler override.
        /// </summary>
        private IHandler m_handler;

        /// <summary>
        /// Game server address fixed at construction. ConnectGameServer always reconnects to this
        /// one, whatever server the current connection points at.
        /// </summary>
        private string m_gameServerIp;
        private string m_gameServerPort;
        private string m_gameServerAppName;
        /// <summary>
        /// Sent as Channel in each login request that ConnectGameServer builds.
        /// </summary>
        private string m_channel;

        /// <summary>
        /// Current connection target. Every Connect call overwrites it, and the explicit
        /// IConnectHandler properties read it back.
        /// </summary>
        private string m_connectIp;
        private string m_connectPort;
        private string m_appName;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor only stores settings and builds the logic and module objects; it opens
        /// no connection, which first happens in Connect or ConnectGameServer.
        /// </summary>
        public User(IHandler handler, string gameServerIp, string gameServerPort, string gameServerAppName, string channel)
        {
            m_entry = new UserEntry(true);

            m_handler = handler;
            m_gameServerIp = gameServerIp;
            m_gameServerPort = gameServerPort;
            m_gameServerAppName = gameServerAppName;
            m_channel = channel;

            // Every logic and module receives this. Logics whose IHandler interface User
            // implements receive it a second time, and the refresh callbacks they reach are the
            // regions near the end that write to m_entry.
            m_loginModule = new LoginModule(this);
            m_userSnakeSkinLogic = new UserSnakeSkinLogic(this, this);
            m_removeSnakeSkinLogic = new RemoveSnakeSkinLogic(this, this);
            m_buyShopItemLogic = new BuyShopItemLogic(this, this);
            m_changeNameLogic = new ChangeUserDataLogic(this, this);
            m_signLogic = new SignLogic(this, this);
            m_signAccumulateLogic = new SignAccumulateLogic(this, this);
            m_takeRewardAchievementLogic = new TakeRewardAchievementLogic(this, this);
            m_getAllAchievementLogic = new GetAllAchievementLogic(this, this);
            m_userBaseInfoLogic = new UserBaseInfoLogic(this, this);
            m_userPointsRankLogic = new UserPointsRankLogic(this);
            m_userExchangePointsRankLogic = new UserExchangePointsRankLogic(this);
            m_payModule = new PayModule(this);
            m_pingLogic = new PingLogic(this);
            m_httpHandleIdLogic = new HttpHandleIdLogic(this);
            m_registerGameServerModule = new RegisterGameServerModule(this);
            m_battleModule = new BattleModule(this);
            m_followerModule = new FollowerModule(this);
            m_emailModule = new EmailModule(this);
            m_roomModule = new RoomModule(this);
        }

        #endregion

        #region IConnectHandler implmention

        /// <summary>
        /// Returns whatever the latest Connect stored, so it is null until Connect has run once.
        /// </summary>
        string IConnectHandler.IP
        {
            get { return m_connectIp; }
        }

        string IConnectHandler.Port
        {
            get { return m_connectPort; }
        }

        string IConnectHandler.ApplicationName
        {
            get { return m_appName; }
        }

        /// <summary>
        /// Single entry point for server responses and pushes: the OperationCode decides both the
        /// message type the buffer is deserialized into and the object that consumes it. A new
        /// operation needs a case here, because the default branch throws.
        /// </summary>
        void IConnectHandler.OnOnOperationResponse(OperationCode code, byte[] buffer)
        {
            switch (code)
            {
                // Ping has no payload that is read here; the buffer is ignored and the ping logic
                // is simply told that a reply came.
                case OperationCode.Ping:
                    m_pingLogic.OnExecutePingMessage();
                    break;

                // Login results go to the login module, which received the backToGameServer
                // callback with the request that ConnectGameServer started.
                case OperationCode.Login:
                    m_loginModule.OnExecuteLoginResultMessage(
                            buffer.Deserialize<LoginResultMessage>()
                            );
                    break;

                // Indulge notices bypass every logic object and go straight to the owner's
                // handler.
                case OperationCode.Indulge:
                    m_handler.OnIndulge(buffer.Deserialize<IndulgeMessage>());
                    break;

                // The battle module receives the server's battle-server result;
                // ConnectBattleServer takes the same message type when it switches the connection.
                case OperationCode.ConnectBattleServer:
                    m_battleModule.OnExecuteConnectBattleServerResultMeesage(
                            buffer.Deserialize<ConnectBattleServerResultMessage>()
                        );
                    break;
			
				// Loads all achievements and history counters; the logic was created with this as
				// handler, so OnRefreshAchievementDatas below is where m_entry gets rewritten.
				case OperationCode.GetAllAchievement:
                    m_getAllAchievementLogic.OnExecuteResultMessage(
                        buffer.Deserialize<GetAllAchievementResultMessage>());
                    break;
                // Pushed notice with no request of its own; if no callback is registered the
                // message is dropped without being deserialized, and otherwise every subscriber
                // gets the same message object.
                case OperationCode.GetAchievement:
                    if (m_onGetAnchieveCallback != null)
                        m_onGetAnchieveCallback(
                            buffer.Deserialize<GetAchievementMessgae>());
                    break;
                // Reply to StartTakeRewardAchievementRequest; OnRefreshTakeRewardAchievement below
                // is the handler that adds the reward.
                case OperationCode.TakenRewardFromAchievement:
                    m_takeRewardAchievementLogic.OnExecuteResultMessage(
                        buffer.Deserialize<TakeRewardAchievementResultMessage>());
                    break;
                // Follower replies are routed to the logic of the same name inside
                // m_followerModule; none of these logics has a handler in User.
                case OperationCode.YouFollow:
                    m_followerModule.YouFollowerLogic.OnExecuteResultMessage(
                        buffer.Deserialize<YouFollowerResultMessage>());
                    break;
                case OperationCode.FollowInfo:
                    m_followerModule.FollowInfoLogic.OnExecuteResultMessage(
                        buffer.Deserialize<FollowInfoResultMessage>());
                    break;
                case OperationCode.CancelFollow:
                    m_followerModule.CancelFollowLogic.OnExecuteResultMessage(
                        buffer.Deserialize<CancelFollowResultMessage>());
                    break;
				
                // Sign, accumulated sign, shop, skin and player-data replies go to logics created
                // with this as handler, so a successful result can reach the matching IHandler
                // region below.
                case OperationCode.Sign:
                    m_signLogic.OnExecuteResultMessage(
                            buffer.Deserialize<SignResultMessgae>()
                            );
                    break;
                case OperationCode.SignAccumulate:
                    m_signAccumulateLogic.OnExecuteResultMessage(
                            buffer.Deserialize<SignAccumulateResultMessgae>()
                            );
                    break;
                // Shop replies may report an item to add and gold or diamond amounts to change,
                // through the three BuyShopItemLogic.IHandler callbacks.
                case OperationCode.BuyShopItem:
                    m_buyShopItemLogic.OnExecuteResultMessage(
                            buffer.Deserialize<BuyShopItemResultMessgae>()
                            );
                    break;

                case OperationCode.UserSnakeSkin:
                    m_userSnakeSkinLogic.OnExecuteResultMessage(
                            buffer.Deserialize<UserSnakeSkinResultMessage>()
                        );
                    break;

                // Removal reply for skins; its handler callback passes null as the skin id.
                case OperationCode.RemoveSnakeSkin:
                    m_removeSnakeSkinLogic.OnExecuteResultMessage(
                        buffer.Deserialize<RemoveSnakeSkinResultMessage>()
                        );
                    break;
					
                case OperationCode.ChangePlayerData:
                    m_changeNameLogic.OnExecuteResultMessage(
                            buffer.Deserialize<ChangeUserDataResultMessgae>()
                        );
                    break;
				
                // Email replies are routed by operation to the matching logic property of
                // m_emailModule, mirroring the five email Start methods.
                case OperationCode.GetAllEmailSystem:
                    m_emailModule.EmailSystemLogic.OnExecuteResultMessage(
                            buffer.Deserialize<EmailSystemResultMessage>()
                            );
                    break;
                case OperationCode.TakenRewardEmailSystem:
                    m_emailModule.TakenEmailSystemLogic.OnExecuteResultMessage(
                            buffer.Deserialize<TakenRewardEmailSystemResultMessage>()
                            );
                    break;
                case OperationCode.ReadEmail:
                    m_emailModule.ReadEmailLogic.OnExecuteResultMessage(
                            buffer.Deserialize<ReadEmailResultMessage>()
                            );
                    break;
                case OperationCode.DeleteEmail:
                    m_emailModule.DeleteEmailLogic.OnExecuteResultMessage(
                            buffer.Deserialize<DeleteEmailResultMessage>()
                            );
                    break;
                case OperationCode.AllTakenEmailReward:
                    m_emailModule.AllTakenEmailRewardLogic.OnExecuteResultMessage(
                            buffer.Deserialize<AllTakenEmailRewardResultMessage>()
                            );
                    break;
				
				// Base-info replies go to the logic that StartUserBaseInfoRequest sends through.
				case OperationCode.UserBaseInfo:
                    m_userBaseInfoLogic.OnExecuteResultMessage(
                        buffer.Deserialize<UserBaseInfoResultMessage>());
                    break;
                // Three payment flows, each with one logic in m_payModule that matches one of the
                // three pay Start methods.
                case OperationCode.Pay:
                    m_payModule.PayLogic.OnExecuteResultMessage(
                            buffer.Deserialize<PayResultMessage>()
                            );
                    break;
                case OperationCode.InApplePay:
                    m_payModule.PayInAppleLogic.OnExecuteResultMessage(
                            buffer.Deserialize<PayInAppleResultMessage>()
                            );
                    break;
                case OperationCode.ReceiptWithAppStore:
                    m_payModule.ReceiptWithAppStoreLogic.OnExecuteResultMessage(
                            buffer.Deserialize<ReceiptWithAppStoreResultMessage>()
                            );
                    break;
                // PayOk has no Start method in this class and is consumed by the pay module itself
                // instead of one of its logics.
                case OperationCode.PayOk:
                    m_payModule.OnExecutePayOkResultMessage(
                            buffer.Deserialize<PayOkResultMessage>()
                            );
                    break;
                    
                // Rank replies go to rank logics that were built without a User handler.
                case OperationCode.UserPointsRank:
                    m_userPointsRankLogic.OnExecuteResultMessage(
                            buffer.Deserialize<UserPointsRankResultMessage>()
                            );
                    break;
                    
                case OperationCode.UserExchangePointsRank:
                    m_userExchangePointsRankLogic.OnExecuteResultMessage(
                            buffer.Deserialize<UserExchangePointsRankResultMessage>()
                            );
                    break;
                    
                // Carries no payload that is read; each registered OnEnterGameServerCallback runs,
                // in the order it was registered.
                case OperationCode.EnterGameServer:
                    if (m_onEnterGameServerCallback != null)
                        m_onEnterGameServerCallback();
                    break;
                // Reply for the registration module exposed through the RegisterGameServerModule
                // property.
                case OperationCode.RegisterGameServer:
                    m_registerGameServerModule.OnExecuteRegisterGameServerResultMessage(
                            buffer.Deserialize<RegisterGameServerResultMessage>()
                            );
                    break;
                // Received but ignored; the buffer is not read.
                case OperationCode.Battling:
                    break;
                // Watch and re-enter replies go to dedicated logics of the battle module instead
                // of BattlingLogic.
                case OperationCode.BattleWatch:
                    m_battleModule.BattleWatchLogic.OnExecuteResultMessage(
                            buffer.Deserialize<BattleWatchResultMessage>()
                            );
                    break;
                case OperationCode.BattleReEnter:
                    m_battleModule.BattleReEnterLogic.OnExecuteReEnterBattle(
                        buffer.Deserialize<BattleReEnterMessage>()
                        );
                    break;
                // Pre-battle results and their Ok confirmation are consumed by the battle module
                // itself.
                case OperationCode.BattlePre:
                    m_battleModule.OnExecuteBattlePreResultMessage(
                            buffer.Deserialize<BattlePreResultMessage>()
                            );
                    break;
                case OperationCode.BattlePreOk:
                    m_battleModule.OnExecuteBattlePreOkResultMessage(
                            buffer.Deserialize<BattlePreOkResultMessage>()
                            );
                    break;
                // In-battle pushes from here on go to the single BattlingLogic of m_battleModule,
                // with one handler method per code.
                case OperationCode.BattlingCreatMapPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleCreatWorldPointMessage(
                            buffer.Deserialize<CreatMapPointMessage>()
                            );
                    break;
                case OperationCode.BattlingWaitOk:
                    m_battleModule.BattlingLogic.OnExecuteBattleWaitBattleOkMessage(
                            buffer.Deserialize<WaitBattleOkMessage>()
                            );
                    break;
                case OperationCode.BattlingStart:
                    m_battleModule.BattlingLogic.OnExecuteBattlingStartMessage(
                            buffer.Deserialize<BattlingStartMessage>()
                            );
                    break;
                case OperationCode.BattlingWatch:
                    m_battleModule.BattlingLogic.OnExecuteBattleStartWatchBattleMessage(
                            buffer.Deserialize<StartWatchBattleMessage>()
                            );
                    break;
                // Sync messages for three modes each have their own message type and handler
                // method.
                case OperationCode.BattlingSyncInject:
                    m_battleModule.BattlingLogic.OnExecuteBattleSyncInjectDataInfoMessage(
                            buffer.Deserialize<SyncInjectDataInfoMessage>()
                            );
                    break;
                case OperationCode.BattlingSyncSurvival:
                    m_battleModule.BattlingLogic.OnExecuteBattleSyncSurvivalDataInfoMessage(
                            buffer.Deserialize<SyncSurvivalDataInfoMessage>()
                            );
                    break;
                case OperationCode.BattlingSyncVip:
                    m_battleModule.BattlingLogic.OnExecuteBattleSyncVipDataInfoMessage(
                            buffer.Deserialize<SyncVipDataInfoMessage>()
                            );
                    break;
                // Map points are created, removed and refreshed by three separate codes, each with
                // its own message type.
                case OperationCode.BattlingRemoveMapPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleRemoveWorldPointMessage(
                            buffer.Deserialize<RemoveMapPointMessage>()
                            );
                    break;
                case OperationCode.BattlingRefreshMapPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleRefreshWorldPointMessage(
                            buffer.Deserialize<RefreshMapPointMessage>()
                            );
                    break;
                // Snake creation and identification come as separate pushes: the snakes, which one
                // is yours, and your user id.
                case OperationCode.BattlingCreatSnake:
                    m_battleModule.BattlingLogic.OnExecuteBattleCreatSnakeMessage(
                            buffer.Deserialize<CreatSnakeMessage>()
                            );
                    break;
                case OperationCode.BattlingYourSnake:
                    m_battleModule.BattlingLogic.OnExecuteBattleYourSnakeMessage(
                            buffer.Deserialize<YourSnakeMessage>()
                            );
                    break;
                case OperationCode.BattlingUserId:
                    m_battleModule.BattlingLogic.OnExecuteYourSnakeUserIdMessage(
                            buffer.Deserialize<YourSnakeUserIdMessage>()
                            );
                    break;
                // Movement and head updates: a general move message and two head-specific ones
                // with their own handlers.
                case OperationCode.BattlingSnakeMove:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeMoveMessage(
                            buffer.Deserialize<SnakeMoveMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeHeadData:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeHeadDataMessage(
                            buffer.Deserialize<SnakeHeadDataMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeHeadDirPos:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeHeadHeadDirPosMessage(
                            buffer.Deserialize<SnakeHeadHeadDirPosMessage>()
                            );
                    break;
                case OperationCode.BattlingAddNewPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeJointNumMessage(
                            buffer.Deserialize<SnakeJointNumMessage>()
                            );
                    break;
                // Scale, speed, energy, infection, antidote, hp and vip state changes each arrive
                // under their own code and reach a dedicated handler.
                case OperationCode.BattlingSnakeScaleChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeScaleChangeMessage(
                            buffer.Deserialize<SnakeScaleChangeMessage>()
                            );
                    break;
                // SpeedUp lacks the Battling prefix in its code, yet BattlingLogic consumes it
                // like the other snake state changes.
                case OperationCode.SpeedUp:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeSpeedChangeMessage(
                            buffer.Deserialize<SnakeSpeedUpChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeEnergyChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeEnergyChangeMessage(
                            buffer.Deserialize<SnakeEnergyChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeInfectChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeInfectChangeMessage(
                            buffer.Deserialize<SnakeInfectChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeRootInfectChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeRootInfectChangeMessage(
                            buffer.Deserialize<SnakeInfectRootChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeIsEatAntidoteChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeIsEatAntidoteChangeMessage(
                            buffer.Deserialize<SnakeIsEatAntidoteChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeHpChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeHpChangeMessage(
                            buffer.Deserialize<SnakeHpChangeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeIsVipChange:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeIsVipChangeMessage(
                            buffer.Deserialize<SnakeVipChangeMessage>()
                            );
                    break;
                // Reuses the joint-number handler and message type of BattlingAddNewPoint, so
                // both codes update the joint count in the same way.
                case OperationCode.BattlingReducePoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeJointNumMessage(
                            buffer.Deserialize<SnakeJointNumMessage>()
                            );
                    break;
                // Dead-point pushes: creation and removal, each with its own message type.
                case OperationCode.BattlingCreatSnakeDeadPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleCreatSnakeDeadPointMessage(
                            buffer.Deserialize<CreatSnakeDeadPointMessage>()
                            );
                    break;
                case OperationCode.BattlingRemoveSnakeDeadPoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleRemoveSnakeDeadPointMessgae(
                            buffer.Deserialize<RemoveSnakeDeadPointMessgae>()
                            );
                    break;
                // Snake receive and kill reports go to BattlingLogic under their own codes.
                case OperationCode.BattlingRecvSnake:
                    m_battleModule.BattlingLogic.OnExecuteBattleRecvSnakeMessage(
                            buffer.Deserialize<RecvSnakeMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeWhoKillWho:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeWhoKillWhoMessage(
                            buffer.Deserialize<SnakeWhoKillWhoMessage>()
                            );
                    break;
                // Item pushes: set, buff start and end, fly start and end, each mapped to its own
                // handler.
                case OperationCode.BattlingSnakeSetItem:
                    m_battleModule.BattlingLogic.OnExecuteBattlingSnakeSetItemMeesage(
                            buffer.Deserialize<SnakeSetItemMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeBuffItemStart:
                    m_battleModule.BattlingLogic.OnExecuteBattlingSnakeBuffItemStartMeesage(
                            buffer.Deserialize<SnakeBuffItemStartMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeBuffItemEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattlingSnakeBuffItemEndMeesage(
                            buffer.Deserialize<SnakeBuffItemEndMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeFlyItemStart:
                    m_battleModule.BattlingLogic.OnExecuteBattlingSnakeFlyItemStartMeesage(
                            buffer.Deserialize<SnakeFlyItemStartMessage>()
                            );
                    break;
                case OperationCode.BattlingSnakeFlyItemEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattlingSnakeFlyItemEndMeesage(
                            buffer.Deserialize<SnakeFlyItemEndMessage>()
                            );
                    break;
                // Invincibility push for a snake, handled by BattlingLogic.
                case OperationCode.BattlingInvincible:
                    m_battleModule.BattlingLogic.OnExecuteBattleSnakeInvincibleMessage(
                            buffer.Deserialize<SnakeInvincibleMessage>()
                            );
                    break;
                // The own snake's quit notice is read as SurvivalYourSnakeQuitMessage and is
                // handled as a survival quit.
                case OperationCode.BattlingYourSnakeQuit:
                    m_battleModule.BattlingLogic.OnExecuteBattleSurvivalYourSnakeQuitMessage(
                            buffer.Deserialize<SurvivalYourSnakeQuitMessage>()
                            );
                    break;
                // The whose-snake quit notice uses WhoseSnakeQuitMessage and the matching-quit
                // handler, unlike the own-snake case above.
                case OperationCode.BattlingWhoseSnakeQuit:
                    m_battleModule.BattlingLogic.OnExecuteBattleMatchingWhoseSnakeQuitMessage(
                            buffer.Deserialize<WhoseSnakeQuitMessage>()
                            );
                    break;
                case OperationCode.BattlingReduceMapRadius:
                    m_battleModule.BattlingLogic.OnExecuteBattleReduceMapRadiusMessage(
                            buffer.Deserialize<ReduceMapRadiusMessage>()
                            );
                    break;
                // The Ok variant is read with the same ReduceMapRadiusMessage type as
                // BattlingReduceMapRadius but goes to its own handler.
                case OperationCode.BattlingReduceMapRadiusOk:
                    m_battleModule.BattlingLogic.OnExecuteBattleReduceMapRadiusOkMessage(
                            buffer.Deserialize<ReduceMapRadiusMessage>()
                            );
                    break;
                // One end message per battle mode, each with its own type and handler; the mode is
                // chosen by the code, not read from the payload.
                case OperationCode.TraditionBattleEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattleTraditionEndMessage(
                            buffer.Deserialize<TraditionBattleEndMessage>()
                            );
                    break;
                case OperationCode.SurvivalBattleEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattleSurvivalEndMessage(
                            buffer.Deserialize<SurvivalBattleEndMessage>()
                            );
                    break;
                case OperationCode.InfectBattleEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattleInfectEndMessage(
                            buffer.Deserialize<InfectBattleEndMessage>()
                            );
                    break;
                case OperationCode.VipBattlEnd:
                    m_battleModule.BattlingLogic.OnExecuteBattleVipEndMessage(
                            buffer.Deserialize<VipBattleEndMessage>()
                            );
                    break;
                // Antidote point updates and removals come as two separate pushes.
                case OperationCode.BattlingAntidoteUpdatePoint:
                    m_battleModule.BattlingLogic.OnExecuteBattleAntidoteUpdatePointMessage(
                            buffer.Deserialize<AntidoteUpdatePointMessgae>()
                            );
                    break;
                case OperationCode.BattlingAntidoteRemove:
                    m_battleModule.BattlingLogic.OnExecuteBattleAntidoteRemoveMessage(
                            buffer.Deserialize<AntidoteRemoveMessage>()
                            );
                    break;
                // Vip item pushes: one to show the item and one to activate it.
                case OperationCode.BattlingShowVipItem:
                    m_battleModule.BattlingLogic.OnExecuteBattleShowVipItemMessage(
                            buffer.Deserialize<ShowVipItemMessage>()
                            );
                    break;
                case OperationCode.BattlingActiveVipItem:
                    m_battleModule.BattlingLogic.OnExecuteBattleActiveVipMessage(
                            buffer.Deserialize<ActiveVipItemMessage>()
                            );
                    break;
                // Trap push, the last of the in-battle codes handled by BattlingLogic.
                case OperationCode.BattlingTrap:
                    m_battleModule.BattlingLogic.OnExecuteBattlingTrapMessage(
                            buffer.Deserialize<BattlingTrapMessage>()
                            );
                    break;
                    
                // The reply to a snake quit request goes to BattleSnakeQuitLogic, not
                // BattlingLogic.
                case OperationCode.BattlingSnakeQuitRequest:
                    m_battleModule.BattleSnakeQuitLogic.OnExecuteResultMessage(
                            buffer.Deserialize<BattleSnakeQuitMessgaeResult>()
                            );
                    break;
                    
                // Received but deliberately ignored, in the same way as Battling.
                case OperationCode.RoomMsgOptionCode:
                    break;
                // Room results for create, join and leave are consumed by the room module itself.
                case OperationCode.CreatRoom:
                    m_roomModule.OnExecuteCreatRoomResultMessage(
                        buffer.Deserialize<CreatRoomResultMessage>());
                    break;
                case OperationCode.JoinRoom:
                    m_roomModule.OnExecuteJoinRoomResultMessage(
                        buffer.Deserialize<JoinRoomResultMessage>());
                    break;
                case OperationCode.LeaveRoom:
                    m_roomModule.OnExecuteLeaveRoomResultMessage(
                        buffer.Deserialize<LeaveRoomResultMessage>());
                    break;

                // Any code without a case throws an exception whose message includes the code, so
                // an unhandled server push does not pass unnoticed.
                default:
                    throw new ArgumentNullException("unknown OperationCode " + code);
            }
        }

        #endregion

        public static System.Action<bool> s_onServerWaitCallback;
        #region Register

        /// <summary>
        /// Adds to a multicast delegate: registering the same callback twice makes it run twice per
        /// EnterGameServer and takes two unregister calls to remove.
        /// </summary>
        public void RegisterOnEnterGameServerCallback(OnEnterGameServerCallback onEnterGameServerCallback)
        {
            m_onEnterGameServerCallback += onEnterGameServerCallback;
        }
        
        /// <summary>
        /// Removing a callback that was never registered leaves the list as it was; removing the
        /// last one sets the field back to null, so the dispatch's null check skips the call.
        /// </summary>
        public void UnRegisterOnEnterGameServerCallback(OnEnterGameServerCallback onEnterGameServerCallback)
        {
            m_onEnterGameServerCallback -= onEnterGameServerCallback;
        }
        
        #endregion

		/// <summary>
		/// Same multicast rules as the EnterGameServer callbacks; each registered callback receives
		/// the one message object deserialized in the dispatch.
		/// </summary>
		public void RegisterOnGetAnchieveCallback(OnGetAnchieveCallback onGetAnchieveCallback)
        {
            m_onGetAnchieveCallback += onGetAnchieveCallback;
        }

        public void UnRegisterOnGetAnchieveCallback(OnGetAnchieveCallback onGetAnchieveCallback)
        {
            m_onGetAnchieveCallback -= onGetAnchieveCallback;
        }

        #region Connect

        /// <summary>
        /// The explicit IConnectHandler properties return these three fields, and this object is
        /// the base's ConnectHandler, so they are assigned before base.Connect runs.
        /// ConnectBattleServer passes null as connectSuccessCallback.
        /// </summary>
        public void Connect(string ip, string port, string appName, Action connectSuccessCallback)
        {
            m_connectIp = ip;
            m_connectPort = port;
            m_appName = appName;

            base.Connect(connectSuccessCallback);
        }

        #endregion

        #region Request

        /// <summary>
        /// Drops the current connection first, then connects to the address, port and app name
        /// given in the server's result. No success callback is passed, so no login or other
        /// request follows automatically from here.
        /// </summary>
        public void ConnectBattleServer(ConnectBattleServerResultMessage result)
        {
            Disconnect();

            Connect(result.GameServerIP, result.GameServerPort, result.GameAppName, null);
        }

        /// <summary>
        /// Shorthand for ConnectGameServer with forceQuitBattle set to true, which ends up in the
        /// login request's ForceQuitBattle field.
        /// </summary>
        public void ConnectGameServerByForceQuitBattle(Action<LoginResultMessage> backToGameServer)
        {
            ConnectGameServer(backToGameServer, true);
        }

        /// <summary>
        /// Disconnects, reconnects to the game server fixed at construction, and sends a login
        /// request with the stored account and channel only once the connection succeeds.
        /// backToGameServer is handed to the login module with that request and is not called here.
        /// </summary>
        public void ConnectGameServer(Action<LoginResultMessage> backToGameServer, bool forceQuitBattle)
        {
            Disconnect();

            // The login request is built inside the success callback, so m_entry.Account is read
            // when the connection succeeds, not when ConnectGameServer was called.
            Connect(m_gameServerIp, m_gameServerPort, m_gameServerAppName, () => {
                m_loginModule.StartLoginRequest(new LoginRequestMessage() {
                    Account = m_entry.Account, Channel = m_channel, ForceQuitBattle = forceQuitBattle }, backToGameServer);
            });
        }

        /// <summary>
        /// Pattern shared by most Start methods below: m_entry checks the request first. A result
        /// other than Ok is tied to the request with SetRequest and passed to executeResultMessage
        /// at once, so the logic object never sees it. On Ok the request and callback go to the
        /// logic's StartRequest, and the server's reply later arrives through the matching dispatch
        /// case.
        /// </summary>
        public void StartSnakeSkinRequest(UserSnakeSkinRequestMessage request, Action<UserSnakeSkinResultMessage> executeResultMessage)
        {
            var result = m_entry.StartUserSnakeSkinRequest(request);
            if (result.R != UserSnakeSkinResultMessage.Result.Ok) { 

                result.SetRequest(request); executeResultMessage(result);
            }
            else { 

                m_userSnakeSkinLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Same check-then-send pattern as StartSnakeSkinRequest; a rejected check answers the
        /// caller synchronously.
        /// </summary>
        public void StartRemoveSnakeSkinRequest(RemoveSnakeSkinRequestMessage request, Action<RemoveSnakeSkinResultMessage> executeResultMessage)
        {
            var result = m_entry.StartRemoveSnakeSkinRequest(request);
            if (result.R != RemoveSnakeSkinResultMessage.Result.Ok) {

                result.SetRequest(request); executeResultMessage(result);
            }
            else
            {

                m_removeSnakeSkinLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Same pattern; m_entry's check also fills the item template and cost out parameters,
        /// while result.R alone decides between answering locally and sending.
        /// </summary>
        public void StartBuyShopItemRequest(BuyShopItemRequestMessgae request, Action<BuyShopItemResultMessgae> executeResultMessage)
        {
            GameEntry.DropItemTemplate template = null;
            GameEntry.DropItemTemplate cost = null;
            var result = m_entry.StartBuyShopItemRequest(request, out template,out cost);
            if (result.R != BuyShopItemResultMessgae.Result.Ok)
            {

                result.SetRequest(request); executeResultMessage(result);
            }
            else
            {
                m_buyShopItemLogic.StartRequest(request, executeResultMessage);
            }
        }
		
        /// <summary>
        /// Same pattern; on the server side the reply comes back as ChangePlayerData and is
        /// dispatched to m_changeNameLogic.
        /// </summary>
        public void StartChangeNameRequest(ChangeUserDataRequestMessgae request, Action<ChangeUserDataResultMessgae> executeResultMessage)
        {
            var result = m_entry.StartChangeNameRequest(request);
            if (result.R != ChangeUserDataResultMessgae.Result.Ok) {
                result.SetRequest(request); executeResultMessage(result);
            }
            else {
                m_changeNameLogic.StartRequest(request, executeResultMessage);
            }
        }
		
        /// <summary>
        /// Daily sign. SignLogic is created with this as its handler, and OnRefreshSignData below
        /// is the part of User that applies a sign reward to m_entry.
        /// </summary>
        public void StartSignRequest(SignRequestMessgae request, Action<SignResultMessgae> executeResultMessage)
        {
            var result = m_entry.StartSignRequest(request);
            if (result.R != SignResultMessgae.Result.Ok) { 

                result.SetRequest(request);
                executeResultMessage(result);

            } else { 

                m_signLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Accumulated sign follows the daily sign's pattern; the day reaches User later through
        /// OnRefreshSignAccumulateData.
        /// </summary>
        public void StartSignAccumulateRequest(SignAccumulateRequestMessgae request, Action<SignAccumulateResultMessgae> executeResultMessage)
        {
            var result = m_entry.StartSignAccumulateRequest(request);
            if (result.R != SignAccumulateResultMessgae.Result.Ok) { 

                result.SetRequest(request);
                executeResultMessage(result);
            } else { 
                m_signAccumulateLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Achievement reward claim; a rejected check answers the caller directly, an accepted one
        /// waits for the TakenRewardFromAchievement reply.
        /// </summary>
        public void StartTakeRewardAchievementRequest(TakeRewardAchievementRequestMessage request, Action<TakeRewardAchievementResultMessage> executeResultMessage)
        {
            var result = m_entry.StartTakeRewardAchievementRequest(request);
            if (result.R != TakeRewardAchievementResultMessage.Result.Ok) { 

                result.SetRequest(request);
                executeResultMessage(result);
            } else { 

                m_takeRewardAchievementLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Loading all achievements uses the same check; its reply rewrites the achievement
        /// dictionary and history counters in m_entry.
        /// </summary>
        public void StartGetAllAchievementRequest(GetAllAchievementRequestMessage request, Action<GetAllAchievementResultMessage> executeResultMessage)
        {
            var result = m_entry.StartGetAllAchievementRequestMessage(request);
            if (result.R != GetAllAchievementResultMessage.Result.Ok) { 

                result.SetRequest(request);
                executeResultMessage(result);
            } else { 

                m_getAllAchievementLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Hands the request and callback to EmailSystemLogic, which serves GetAllEmailSystem
        /// replies in the dispatch.
        /// </summary>
        public void StartGetAllEmailSystemRequest(EmailSystemRequestMessage request, Action<EmailSystemResultMessage> executeResultMessage)
        {
            var result = m_entry.StartEmailSystemRequestMessage(request);

            m_emailModule.EmailSystemLogic.StartRequest(request, executeResultMessage);
        }

        /// <summary>
        /// Email reward, read, delete and take-all requests each follow the check-then-send pattern
        /// with their own m_emailModule logic.
        /// </summary>
        public void StartTakenRewardEmailRequest(TakenRewardEmailSystemRequestMessage request, Action<TakenRewardEmailSystemResultMessage> executeResultMessage)
        {
            var result = m_entry.StartTakenRewardEmailSystemRequestMessage(request);
            if (result.R != TakenRewardEmailSystemResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_emailModule.TakenEmailSystemLogic.StartRequest(request, executeResultMessage);
            }
        }

        public void StartReadEmailRequest(ReadEmailRequestMessage request, Action<ReadEmailResultMessage> executeResultMessage)
        {
            var result = m_entry.StartReadEmailRequestMessage(request);
            if (result.R != ReadEmailResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_emailModule.ReadEmailLogic.StartRequest(request, executeResultMessage);
            }
        }

        public void StartDeleteEmailRequest(DeleteEmailRequestMessage request, Action<DeleteEmailResultMessage> executeResultMessage)
        {
            var result = m_entry.StartDeleteEmailRequestMessage(request);
            if (result.R != DeleteEmailResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_emailModule.DeleteEmailLogic.StartRequest(request, executeResultMessage);
            }
        }

        public void StartAllTakenEmailReward(AllTakenEmailRewardRequestMessage request, Action<AllTakenEmailRewardResultMessage> executeResultMessage)
        {
            var result = m_entry.StartAllTakenEmailRewardRequestMessage(request);
            if (result.R != AllTakenEmailRewardResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_emailModule.AllTakenEmailRewardLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// No m_entry check here: the request goes straight to the logic.
        /// </summary>
        public void StartUserBaseInfoRequest(UserBaseInfoRequestMessage request, Action<UserBaseInfoResultMessage> executeResultMessage)
        {
            m_userBaseInfoLogic.StartRequest(request, executeResultMessage);
        }
        
        /// <summary>
        /// Two results let the request through, Ok and NoAllowFollowerSelf. For example, a
        /// NoAllowFollowerSelf result from m_entry is not returned locally and the server's answer
        /// decides instead; every other non-Ok result is answered at once.
        /// </summary>
        public void StartYouFollowRequest(YouFollowerRequestMessage request, Action<YouFollowerResultMessage> executeResultMessage)
        {
            var result = m_entry.StartYouFollowerRequest(request);
            if (result.R != YouFollowerResultMessage.Result.Ok &&
                result.R != YouFollowerResultMessage.Result.NoAllowFollowerSelf)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_followerModule.YouFollowerLogic.StartRequest(request, executeResultMessage);
            }
        }
        
        /// <summary>
        /// 获得关注粉丝列表
        /// </summary>
        public void StartFollowInfoRequest(FollowInfoRequestMessage request, Action<FollowInfoResultMessage> executeResultMessage)
        {
            // Sent without any m_entry check; the reply arrives through the FollowInfo dispatch
            // case.
            m_followerModule.FollowInfoLogic.StartRequest(request, executeResultMessage);
        }
        
        public void StartCancelFollow(CancelFollowRequestMessage request, Action<CancelFollowResultMessage> executeResultMessage)
        {
            // Sent without an m_entry check; the reply arrives through the CancelFollow dispatch
            // case.
            m_followerModule.CancelFollowLogic.StartRequest(request, executeResultMessage);
        }
        
        public void StartUserPointsRankRequest(UserPointsRankRequestMessage request, Action<UserPointsRankResultMessage> executeResultMessage)
        {
            // Rank requests skip m_entry and go straight to their logic.
            m_userPointsRankLogic.StartRequest(request, executeResultMessage);
        }

        public void StartUserExchangePointsRankRequest(UserExchangePointsRankRequestMessage request, Action<UserExchangePointsRankResultMessage> executeResultMessage)
        {
            m_userExchangePointsRankLogic.StartRequest(request, executeResultMessage);
        }

        /// <summary>
        /// Pay requests follow the check-then-send pattern; a rejected check never reaches
        /// PayLogic.
        /// </summary>
        public void StartPayRequest(PayRequestMessage request, Action<PayResultMessage> executeResultMessage)
        {
            var result = m_entry.StartPayRequestMessage(request);
            if (result.R != PayResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_payModule.PayLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Same pattern for in-app purchases; the reply is served by PayInAppleLogic.
        /// </summary>
        public void StartPayInAppleRequest(PayInAppleRequestMessage request, Action<PayInAppleResultMessage> executeResultMessage)
        {
            var result = m_entry.StartPayInAppleRequestMessage(request);
            if (result.R != PayInAppleResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_payModule.PayInAppleLogic.StartRequest(request, executeResultMessage);
            }
        }

        /// <summary>
        /// Same pattern for App Store receipts; the reply is served by ReceiptWithAppStoreLogic.
        /// </summary>
        public void StartReceiptWithAppStoreRequest(ReceiptWithAppStoreRequestMessage request, Action<ReceiptWithAppStoreResultMessage> executeResultMessage)
        {
            var result = m_entry.StartReceiptWithAppStoreRequestMessage(request);
            if (result.R != ReceiptWithAppStoreResultMessage.Result.Ok)
            {
                result.SetRequest(request);
                executeResultMessage(result);
            }
            else
            {
                m_payModule.ReceiptWithAppStoreLogic.StartRequest(request, executeResultMessage);
            }
        }

        #endregion

        #region BuyShopItemLogic.IHandler

        void BuyShopItemLogic.IHandler.OnBuyShopRefreshOwnerItemList(uint itemId, uint num)
        {
            // Adds the bought item to the package with the same true flag that the sign and
            // achievement rewards pass.
            m_entry.RefreshDropItemInPackage(itemId, num, true);
        }

        void BuyShopItemLogic.IHandler.OnBuyShopRefreshCostGoldCurrency(uint gold, bool isAdd)
        {
            // isAdd is passed through unchanged, so the logic's call decides whether the gold
            // amount is added or taken away.
            m_entry.RefreshGoldAmount(gold,isAdd);
        }

        void BuyShopItemLogic.IHandler.OnBuyShopRefreshDiamondGoldCurrency(uint diamond, bool isAdd)
        {
            // Diamonds use the same pass-through of isAdd as gold.
            m_entry.RefreshDiamondAmount(diamond,isAdd);
        }

        #endregion

        #region UserSnakeSkinLogic.IHandler

        void UserSnakeSkinLogic.IHandler.OnRefreshSkinId(string skinId)
        {
            // Stores in m_entry the skin id that the logic reports.
            m_entry.RefreshSkinId(skinId);
        }

        #endregion

        #region RemoveSnakeSkinLogic.IHandler

        void RemoveSnakeSkinLogic.IHandler.OnRefreshSkinId()
        {
            // Passes null in place of a skin id.
            m_entry.RefreshSkinId(null);
        }

        #endregion

        #region ChangeUserDataLogic.IHandler

        void ChangeUserDataLogic.IHandler.OnRefreshPlayerData(string name, uint sex)
        {
            // Updates name and sex first, then counts one more player-data change in
            // OwnedClientData; the count grows by one per successful callback.
            m_entry.RefreshPlayerData(name, sex);
            m_entry.OwnedClientData.ChangePlayerDataCount++;
        }

        #endregion

        #region SignLogic.IHandler

        void SignLogic.IHandler.OnRefreshSignData()
        {
            // The value returned by RefreshSignData supplies the drop id and amount added to the
            // package, so the refresh has to run first.
            var re = m_entry.RefreshSignData();
            m_entry.RefreshDropItemInPackage(re.DropItemId, re.Amount,true);
        }

        #endregion

        #region SignAccumulateLogic.IHandler

        /// <summary>
        /// Same order as daily sign. The reward drop id and amount come from the Accumulate template
        /// that the refresh returns for the given day.
        /// </summary>
        void SignAccumulateLogic.IHandler.OnRefreshSignAccumulateData(byte day)
        {
            var re = m_entry.RefreshSignAccumulateData(day);
            m_entry.RefreshDropItemInPackage(re.Accumulate.DropItemId, re.Accumulate.Amount, true);
        }

        #endregion

        #region TakeRewardAchievementLogic.IHandler

        void TakeRewardAchievementLogic.IHandler.OnRefreshTakeRewardAchievement(uint id)
        {
            // The achievement template found for id supplies Reward, which is added with a fixed
            // amount of 1; for example, taking achievement 7 adds one unit of that template's
            // Reward item.
            var achievementTemplate = m_entry.RefreshTakeRewardFromAchievement(id);

            m_entry.RefreshDropItemInPackage(achievementTemplate.Reward, 1, true);
        }

        #endregion

        #region GetAllAchievementLogic.IHandler

        void GetAllAchievementLogic.IHandler.OnRefreshAchievementDatas(GetAllAchievementResultMessage result)
        {
            // Replaces instead of merging: when the result carries AchievementDatas, the whole
            // dictionary is rebuilt from it and keyed by AchieveId, and ToDictionary throws if two
            // entries share an id. If the list is null the previous dictionary stays.
            if (result.AchievementDatas != null)
                m_entry.OwnedAchievementData = result.AchievementDatas.ToDictionary(
                    (s) => s.AchieveId, (s) => new UserEntry.AchievementData() {
                        AchievementId = s.AchieveId, TakenReward = s.IsTaken,
                    });

            // Ensures a non-null dictionary afterwards, for example on the first call when the
            // result carried no list.
            if (m_entry.OwnedAchievementData == null)
                m_entry.OwnedAchievementData = new Dictionary<uint, UserEntry.AchievementData>();

            // Created on demand, so the history counters below always have an object to write to.
            if (m_entry.OwnedHistoryData == null)
                m_entry.OwnedHistoryData = new UserEntry.HistoryData();

            // Every counter is overwritten from the result, so the stored history mirrors the
            // latest response instead of accumulating across calls.
            m_entry.OwnedHistoryData.MaxLength = result.MaxLength;
            m_entry.OwnedHistoryData.TotalKillNum = result.TotalKillNum;
            m_entry.OwnedHistoryData.MaxContinuousKillNum = result.MaxContinuousKillNum;
            m_entry.OwnedHistoryData.MaxKillNum = result.MaxKillNum;
            m_entry.OwnedHistoryData.TotalBattleNum = result.TotalBattleNum;
            m_entry.OwnedHistoryData.TotalDeadNum = result.TotalDeadNum;
            m_entry.OwnedHistoryData.TotalLength = result.TotalLength;
            m_entry.OwnedHistoryData.TotalEnergy = result.TotalEnergy;
            m_entry.OwnedHistoryData.TotalVipNum = result.TotalVipNum;
            m_entry.OwnedHistoryData.MaxVipTime = result.MaxVipTime;
            m_entry.OwnedHistoryData.TotalVipTime = result.TotalVipTime;
            m_entry.OwnedHistoryData.TotalKillVipNum = result.TotalKillVipNum;
            m_entry.OwnedHistoryData.TotalUseMagnetNum = result.TotalUseMagnetNum;
            m_entry.OwnedHistoryData.TotalUseMissileNum = result.TotalUseMissileNum;
            m_entry.OwnedHistoryData.TotalUseGhostNum = result.TotalUseGhostNum;
            m_entry.OwnedHistoryData.TotalUseEnergyDrainNum = result.TotalUseEnergyDrainNum;
            m_entry.OwnedHistoryData.TotalUseReverseDirectorNum = result.TotalUseReverseDirectorNum;
            m_entry.OwnedHistoryData.TotalEatAntidoteNum = result.TotalEatAntidoteNum;
            m_entry.OwnedHistoryData.TotalKillSurvivalNum = result.TotalKillSurvivalNum;
            m_entry.OwnedHistoryData.TotalCureInjectNum = result.TotalCureInjectNum;
            m_entry.OwnedHistoryData.MaxSurvivalTime = result.MaxSurvivalTime;
            m_entry.OwnedHistoryData.TotalSurvivalTime = result.TotalSurvivalTime;
            m_entry.OwnedHistoryData.TotalLeftTime = result.TotalLeftTime;
           m_entry.OwnedHistoryData.TotalBattleFirstNum = result.TotalBattleFirstNum;
        }

        #endregion

        #region UserBaseInfoLogic.IHandler

        void UserBaseInfoLogic.IHandler.OnRefreshBaseInfo(UserBaseInfoResultMessage result)
        {
        }

        #endregion

        /// <summary>
        /// Accessors for modules and logics that other code drives directly; the other logics have
        /// no accessor and are reached only through the Start methods and the dispatch.
        /// </summary>
        public LoginModule LoginModule
        {
            get { return m_loginModule; }
        }

        public PingLogic PingLogic
        {
            get { return m_pingLogic; }
        }

        public HttpHandleIdLogic HttpHandleIdLogic {
            get { return m_httpHandleIdLogic;  }
        }

        public RegisterGameServerModule RegisterGameServerModule
        {
            get { return m_registerGameServerModule; }
        }

        public PayModule PayModule
        {
            get { return m_payModule; }
        }

        public RoomModule RoomModule
        {
            get { return m_roomModule; }
        }

        public BattleModule BattleModule
        {
            get { return m_battleModule; }
        }

		/// <summary>
		/// Exposes the same UserEntry instance that requests check and handlers update; it is
		/// created in the constructor and never reassigned in this class.
		/// </summary>
		public UserEntry Entry
        {
            get { return m_entry; }
        }

        /// <summary>
        /// Gives the base class the handler supplied to the constructor.
        /// </summary>
        protected override Net.PhotonClient.IHandler Handler
        {
            get { return m_handler; }
        }

        /// <summary>
        /// Returns this, which is why Connect fills the IP, port and app name fields before calling
        /// the base.
        /// </summary>
        protected override IConnectHandler ConnectHandler
        {
            get { return this; }
        }
    }
}
