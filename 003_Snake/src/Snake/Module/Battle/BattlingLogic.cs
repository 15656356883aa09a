/*
 * Carries a running battle in both directions for one user. Server messages arrive through the
 * internal OnExecute... methods. Each one either passes the message object unchanged to the single
 * registered IHandler, or first unpacks ids and flags and turns the message's X/Y pairs into
 * FVector2 values. Player actions (steering, speed-up, position report, item use) are built into
 * request messages and sent with SendMessage under their own OperationCode, with no reply
 * callback. Every incoming method calls m_handler without a null check, so RegisterHandler must
 * run before the first battle message is dispatched.
 */
using DevCommon.Message.Battle;
using Module.Logic;
using DevCommon.Net;
using System.Linq;
using DevCommon.Common.Lib;

namespace Snake.Module.Battle
{
    public class BattlingLogic : NetLogic<global::Entry.User>
    {
        /// <summary>
        /// Receiver for everything the server reports during play; only one implementation is held
        /// at a time. Some members get the whole message object and others get fields unpacked by
        /// BattlingLogic, so renaming a field on a message only touches BattlingLogic for the
        /// unpacked members.
        /// </summary>
        public interface IHandler
        {
            /// <summary>
            /// Receives the CreatMapPointMessage object as delivered, with no conversion.
            /// </summary>
            void OnCreatWorldPointMessage(CreatMapPointMessage creatMapPointMessage);

            /// <summary>
            /// The arguments are the GridId, Index and WhoEat fields of RemoveMapPointMessage, in
            /// that order.
            /// </summary>
            void OnRemoveMapPoint(int gridId, int index, uint whoEat);

            /// <summary>
            /// Only Index and the position reach the handler; the position is a new FVector2 built
            /// from the message's Pos.X and Pos.Y.
            /// </summary>
            void OnRefreshMapPoint(int index, FVector2 pos);


            /// <summary>
            /// Must return the component handler for the given snake id.
            /// OnExecuteBattleCreatSnakeMessage calls OnStart and then OnCreat on the returned
            /// object straight away, so returning null makes snake creation throw.
            /// </summary>
            DevCommon.Snake.Battle.SnakeComponent.IHandler OnCreat(uint id);

            /// <summary>
            /// index and angle are the message's own arrays, passed by reference with no length
            /// check. postion is a newly built array with the same length and order as the
            /// message's Postions; for example, Postions (1,2),(3,4) arrive as two FVector2 values
            /// in that order.
            /// </summary>
            void OnSnakeMove(uint id, int[] index, FVector2[] postion, float[] angle, float speed);

            /// <summary>
            /// Gets the whole SnakeHeadDataMessage, whereas OnSnakeMove gets unpacked arrays.
            /// </summary>
            void OnSnakeHeadMove(SnakeHeadDataMessage snakeHeadDataMessage);

            /// <summary>
            /// Receives the Id and Scale fields of SnakeScaleChangeMessage.
            /// </summary>
            void OnSnakeScaleChange(uint id, float scale);

            void OnSnakeEnergyChange(uint id, uint energy);

            /// <summary>
            /// isSpeedup is the IsSpeedUp field of SnakeSpeedUpChangeMessage.
            /// </summary>
            void OnSnakeSpeedUpChange(uint id, bool isSpeedup);

            void OnSnakeInfectChange(uint id, bool value);

            void OnSnakeHpChange(uint id, uint value);

            /// <summary>
            /// Receives the CreatSnakeDeadPointMessage as is; removal, by contrast, arrives as
            /// unpacked Id and WhoEat.
            /// </summary>
            void OnCreatSnakeDeadPoint(CreatSnakeDeadPointMessage creatSnakeDeadPointMessage);

            void OnRemoveSnakeDeadPoint(uint id, uint whoEat);

            /// <summary>
            /// pos and dir are built from the Pos and Dir pairs of RecvSnakeMessage.
            /// </summary>
            void OnRecvSnake(uint id, FVector2 pos, FVector2 dir);

            /// <summary>
            /// Only the Id field of YourSnakeMessage is passed.
            /// </summary>
            void OnYourSnake(uint id);

            void OnWhoKillWho(SnakeWhoKillWhoMessage snakeWhoKillWhoMessage);

            void OnTraditionBattleEnd(TraditionBattleEndMessage battleEndMessage);

            void OnStartWatchBattle(StartWatchBattleMessage startWatchBattleMessage);

            void OnSnakeInvincible(uint id, bool value);

            /// <summary>
            /// OnWaitBattleStart and OnBattleStart take no arguments because the
            /// WaitBattleOkMessage and BattlingStartMessage that trigger them are not read.
            /// </summary>
            void OnWaitBattleStart();

            void OnBattleStart();

            void OnSnakeSetItem(SnakeSetItemMessage snakeSetItem);

            void OnSnakeBuffItemStart(SnakeBuffItemStartMessage snakeBuffItemStart);

            void OnSnakeBuffItemEnd(SnakeBuffItemEndMessage snakeBuffItemEnd);

            void OnSnakeFlyItemStart(SnakeFlyItemStartMessage snakeFlyItemStart);

            void OnSnakeFlyItemEnd(SnakeFlyItemEndMessage snakeFlyItemEnd);

            void OnMatchingWhoseSnakeQuit(WhoseSnakeQuitMessage whoseSnakeQuitMessage);

            void OnSurvivalYourSnakeQuit(SurvivalYourSnakeQuitMessage survivalYourSnakeQuitMessage);

            /// <summary>
            /// Shares the ReduceMapRadiusMessage type with OnReduceMapRadiusOk; which of the two
            /// runs depends only on which OnExecute method the dispatcher calls.
            /// </summary>
            void OnReduceMapRadius(ReduceMapRadiusMessage reduceMapRadiusMessage);

            void OnInfectBattleEnd(InfectBattleEndMessage infectBattleEndMessage);

            void OnAntidoteUpdatePoint(AntidoteUpdatePointMessgae antidoteUpdatePointMessgae);

            void OnAntidoteRemove(AntidoteRemoveMessage antidoteRemoveMessage);

            void OnVipBattleEnd(VipBattleEndMessage vipBattleEndMessage);

            void OnActiveVipItem(ActiveVipItemMessage activeVipItemMessage);

            void OnShowVipItem(ShowVipItemMessage showVipItemMessage);

            void OnSnakeVipChange(uint id, bool isVip);

            void OnSnakeIsEatAntidoteChange(uint id, bool isEatAntidote);

            /// <summary>
            /// Only the Id field of SnakeInfectRootChangeMessage is passed.
            /// </summary>
            void OnSnakeRootInfectChange(uint id);

            void OnSyncInjectDataInfo(SyncInjectDataInfoMessage syncInjectDataInfoMessage);

            void OnSyncSurvivalDataInfo(SyncSurvivalDataInfoMessage syncSurvivalDataInfoMessage);

            void OnReduceMapRadiusOk(ReduceMapRadiusMessage reduceMapRadiusMessage);

            void OnSyncVipDataInfo(SyncVipDataInfoMessage syncVipDataInfoMessage);

            /// <summary>
            /// Called from OnExecuteBattleSurvivalEndMessage with the message unchanged.
            /// </summary>
            void BattleSurvivalEnd(SurvivalBattleEndMessage survivalBattleEndMessage);

            /// <summary>
            /// Receives the YourSnakeUserIdMessage object, separate from OnYourSnake, which gets
            /// only a snake id.
            /// </summary>
            void OnYourSnakeUserId(YourSnakeUserIdMessage yourSnakeUserIdMessage);

            void OnTrapShow(BattlingTrapMessage battlingTrapMessage);
        }

        /// <summary>
        /// The single receiver of all incoming battle messages. It is null until RegisterHandler
        /// runs and again after UnRegisterHandler.
        /// </summary>
        private IHandler m_handler;

        public BattlingLogic(global::Entry.User user)
            : base(user) { }

        public void RegisterHandler(IHandler handler)
        {
            // Replaces any earlier handler rather than adding to it, so only the last registered
            // handler gets messages.
            m_handler = handler;
        }

        public void UnRegisterHandler()
        {
            // After this call, any of the OnExecute methods below throws NullReferenceException
            // until a new handler is registered, so call it only once no more battle messages will
            // be dispatched here.
            m_handler = null;
        }

        /// <summary>
        /// 创建地图上的点
        /// </summary>
        /// <param name="creatMapPointMessage"></param>
        internal void OnExecuteBattleCreatWorldPointMessage(CreatMapPointMessage creatMapPointMessage)
        {
            // Passes the message object through unchanged, as most methods below do.
            m_handler.OnCreatWorldPointMessage(creatMapPointMessage);
        }

        /// <summary>
        /// 移除地图上的点
        /// </summary>
        /// <param name="removeMapPointMessage"></param>
        internal void OnExecuteBattleRemoveWorldPointMessage(RemoveMapPointMessage removeMapPointMessage)
        {
            // Unpacks three fields so the handler does not depend on RemoveMapPointMessage itself.
            m_handler.OnRemoveMapPoint(removeMapPointMessage.GridId, removeMapPointMessage.Index, removeMapPointMessage.WhoEat);
        }

        /// <summary>
        /// 刷新地图上的点
        /// </summary>
        /// <param name="refreshMapPointMessage"></param>
        internal void OnExecuteBattleRefreshWorldPointMessage(RefreshMapPointMessage refreshMapPointMessage)
        {
            // The message's Pos pair is copied field by field into a new FVector2; for example,
            // Pos (3.5, -2) becomes FVector2(3.5, -2).
            m_handler.OnRefreshMapPoint(refreshMapPointMessage.Index, new FVector2(refreshMapPointMessage.Pos.X, refreshMapPointMessage.Pos.Y));
        }

        /// <summary>
        /// 创建蛇
        /// </summary>
        /// <param name="creatSnakeMessage"></param>
        internal void OnExecuteBattleCreatSnakeMessage(CreatSnakeMessage creatSnakeMessage)
        {
            // The handler supplies the component handler for this snake id; that object is then
            // driven directly here, not through IHandler.
            var snakeComponentContainer = m_handler.OnCreat(creatSnakeMessage.Id);
            // Order kept here: OnStart first receives the identity (id, player name, skin), then
            // OnCreat receives CacheEnergy, position and direction. Both calls go to the same
            // returned object.
            snakeComponentContainer.OnStart(creatSnakeMessage.Id, creatSnakeMessage.PlayerName, creatSnakeMessage.SkinId);
            snakeComponentContainer.OnCreat(creatSnakeMessage.CacheEnergy, new FVector2(creatSnakeMessage.Pos.X, creatSnakeMessage.Pos.Y), new FVector2(creatSnakeMessage.Dir.X, creatSnakeMessage.Dir.Y));
        }

        /// <summary>
        /// 蛇的移动信息
        /// </summary>
        /// <param name="snakeMoveMessage"></param>
        internal void OnExecuteBattleSnakeMoveMessage(SnakeMoveMessage snakeMoveMessage)
        {
            // Select/ToArray builds a fresh FVector2 array, so an empty Postions gives an empty
            // array, and a null Postions would throw before the handler is called.
            m_handler.OnSnakeMove(snakeMoveMessage.Id, snakeMoveMessage.Indexs, snakeMoveMessage.Postions.Select(s => new FVector2(s.X, s.Y)).ToArray(), snakeMoveMessage.Angle, snakeMoveMessage.Speed);
        }

        /// <summary>
        /// 蛇的长度信息
        /// </summary>
        /// <param name="snakeJointNumMessage"></param>
        internal void OnExecuteBattleSnakeJointNumMessage(SnakeJointNumMessage snakeJointNumMessage)
        {
        }

        /// <summary>
        /// 蛇的缩放改变
        /// </summary>
        /// <param name="snakeScaleChangeMessage"></param>
        internal void OnExecuteBattleSnakeScaleChangeMessage(SnakeScaleChangeMessage snakeScaleChangeMessage)
        {
            // Only Id and Scale are taken from the message.
            m_handler.OnSnakeScaleChange(snakeScaleChangeMessage.Id, snakeScaleChangeMessage.Scale);
        }

        /// <summary>
        /// 蛇的加速改变
        /// </summary>
        /// <param name="snakeSpeedChangeMessage"></param>
        internal void OnExecuteBattleSnakeSpeedChangeMessage(SnakeSpeedUpChangeMessage snakeSpeedChangeMessage)
        {
            // The flag is forwarded as received; no state about earlier speed-up values is kept
            // here.
            m_handler.OnSnakeSpeedUpChange(snakeSpeedChangeMessage.Id, snakeSpeedChangeMessage.IsSpeedUp);
        }

        /// <summary>
        /// 蛇的能量改变
        /// </summary>
        /// <param name="snakeEnergyChangeMessage"></param>
        internal void OnExecuteBattleSnakeEnergyChangeMessage(SnakeEnergyChangeMessage snakeEnergyChangeMessage)
        {
            // Energy is a uint taken straight from the message, so it is never negative here.
            m_handler.OnSnakeEnergyChange(snakeEnergyChangeMessage.Id, snakeEnergyChangeMessage.Energy);
        }

        /// <summary>
        /// 创建场景中的死亡点
        /// </summary>
        /// <param name="creatSnakeDeadPointMessage"></param>
        internal void OnExecuteBattleCreatSnakeDeadPointMessage(CreatSnakeDeadPointMessage creatSnakeDeadPointMessage)
        {
            // The dead-point message is forwarded whole.
            m_handler.OnCreatSnakeDeadPoint(creatSnakeDeadPointMessage);
        }

        /// <summary>
        /// 删除场景中的死亡点
        /// </summary>
        /// <param name="removeSnakeDeadPointMessgae"></param>
        internal void OnExecuteBattleRemoveSnakeDeadPointMessgae(RemoveSnakeDeadPointMessgae removeSnakeDeadPointMessgae)
        {
            // Unpacks Id and WhoEat only.
            m_handler.OnRemoveSnakeDeadPoint(removeSnakeDeadPointMessgae.Id, removeSnakeDeadPointMessgae.WhoEat);
        }

        /// <summary>
        /// 等待开始回合
        /// </summary>
        /// <param name="waitBattleOkMessage"></param>
        internal void OnExecuteBattleWaitBattleOkMessage(WaitBattleOkMessage waitBattleOkMessage)
        {
            // Only the arrival of this message matters; its content is not read.
            m_handler.OnWaitBattleStart();
        }

        /// <summary>
        /// 开始观看战斗
        /// </summary>
        /// <param name="startWatchBattleMessage"></param>
        internal void OnExecuteBattleStartWatchBattleMessage(StartWatchBattleMessage startWatchBattleMessage)
        {
            // Forwarded whole, so the handler sees every field of the watch-start message.
            m_handler.OnStartWatchBattle(startWatchBattleMessage);
        }

        /// <summary>
        /// 同步目前拥有的注射液数量
        /// </summary>
        /// <param name="syncInjectDataInfoMessage"></param>
        internal void OnExecuteBattleSyncInjectDataInfoMessage(SyncInjectDataInfoMessage syncInjectDataInfoMessage)
        {
            // The three Sync... methods below forward their messages unchanged and do no counting
            // of their own.
            m_handler.OnSyncInjectDataInfo(syncInjectDataInfoMessage);
        }

        /// <summary>
        /// 同步目前拥有的VIP数量
        /// </summary>
        /// <param name="syncVipDataInfoMessage"></param>
        internal void OnExecuteBattleSyncVipDataInfoMessage(SyncVipDataInfoMessage syncVipDataInfoMessage)
        {
            m_handler.OnSyncVipDataInfo(syncVipDataInfoMessage);
        }

        /// <summary>
        /// 同步目前拥有的生存道具数量
        /// </summary>
        /// <param name="syncSurvivalDataInfoMessage"></param>
        internal void OnExecuteBattleSyncSurvivalDataInfoMessage(SyncSurvivalDataInfoMessage syncSurvivalDataInfoMessage)
        {
            m_handler.OnSyncSurvivalDataInfo(syncSurvivalDataInfoMessage);
        }

        /// <summary>
        /// 接受新蛇
        /// </summary>
        /// <param name="recvSnakeMessage"></param>
        internal void OnExecuteBattleRecvSnakeMessage(RecvSnakeMessage recvSnakeMessage)
        {
            // Pos and Dir are each rebuilt as new FVector2 values, in the same way as in
            // OnExecuteBattleCreatSnakeMessage.
            m_handler.OnRecvSnake(recvSnakeMessage.Id, new FVector2(recvSnakeMessage.Pos.X, recvSnakeMessage.Pos.Y), new FVector2(recvSnakeMessage.Dir.X, recvSnakeMessage.Dir.Y));
        }

        /// <summary>
        /// 战斗开始
        /// </summary>
        /// <param name="battlingStartMessage"></param>
        internal void OnExecuteBattlingStartMessage(BattlingStartMessage battlingStartMessage)
        {
            // The BattlingStartMessage content is ignored; the handler gets only the signal.
            m_handler.OnBattleStart();
        }

        /// <summary>
        /// 自己蛇信息
        /// </summary>
        /// <param name="yourSnakeMessage"></param>
        internal void OnExecuteBattleYourSnakeMessage(YourSnakeMessage yourSnakeMessage)
        {
            // Only the snake id is passed; the handler must remember it itself if it needs it
            // later.
            m_handler.OnYourSnake(yourSnakeMessage.Id);
        }

        /// <summary>
        /// 谁杀了谁
        /// </summary>
        /// <param name="snakeWhoKillWhoMessage"></param>
        internal void OnExecuteBattleSnakeWhoKillWhoMessage(SnakeWhoKillWhoMessage snakeWhoKillWhoMessage)
        {
            m_handler.OnWhoKillWho(snakeWhoKillWhoMessage);
        }

        /// <summary>
        /// 经典模式结束
        /// </summary>
        /// <param name="battleEndMessage"></param>
        internal void OnExecuteBattleTraditionEndMessage(TraditionBattleEndMessage battleEndMessage)
        {
            // Each game mode's end message has its own method and handler member; this one is for
            // TraditionBattleEndMessage.
            m_handler.OnTraditionBattleEnd(battleEndMessage);
        }

        /// <summary>
        /// 病毒模式战斗结束
        /// </summary>
        /// <param name="infectBattleEndMessage"></param>
        internal void OnExecuteBattleInfectEndMessage(InfectBattleEndMessage infectBattleEndMessage)
        {
            m_handler.OnInfectBattleEnd(infectBattleEndMessage);
        }

        /// <summary>
        /// 生存模式战斗结束
        /// </summary>
        /// <param name="survivalBattleEndMessage"></param>
        internal void OnExecuteBattleSurvivalEndMessage(SurvivalBattleEndMessage survivalBattleEndMessage)
        {
            // Calls BattleSurvivalEnd, the one IHandler member without the On prefix.
            m_handler.BattleSurvivalEnd(survivalBattleEndMessage);
        }

        /// <summary>
        /// VIP模式战斗结束
        /// </summary>
        /// <param name="vipBattleEndMessage"></param>
        internal void OnExecuteBattleVipEndMessage(VipBattleEndMessage vipBattleEndMessage)
        {
            m_handler.OnVipBattleEnd(vipBattleEndMessage);
        }

        /// <summary>
        /// 解药掉落
        /// </summary>
        /// <param name="antidoteUpdatePointMessgae"></param>
        internal void OnExecuteBattleAntidoteUpdatePointMessage(AntidoteUpdatePointMessgae antidoteUpdatePointMessgae)
        {
            m_handler.OnAntidoteUpdatePoint(antidoteUpdatePointMessgae);
        }

        /// <summary>
        /// 解药被移除
        /// </summary>
        /// <param name="antidoteRemoveMessage"></param>
        internal void OnExecuteBattleAntidoteRemoveMessage(AntidoteRemoveMessage antidoteRemoveMessage)
        {
            m_handler.OnAntidoteRemove(antidoteRemoveMessage);
        }

        /// <summary>
        /// 蛇的移动信息
        /// </summary>
        /// <param name="snakeHeadDataMessage"></param>
        internal void OnExecuteBattleSnakeHeadDataMessage(SnakeHeadDataMessage snakeHeadDataMessage)
        {
            // The head data goes on whole, unlike SnakeMoveMessage, which is unpacked into arrays.
            m_handler.OnSnakeHeadMove(snakeHeadDataMessage);
        }

        /// <summary>
        /// 蛇是否无敌
        /// </summary>
        /// <param name="snakeInvincibleMessage"></param>
        internal void OnExecuteBattleSnakeInvincibleMessage(SnakeInvincibleMessage snakeInvincibleMessage)
        {
            // Passes Id and IsInvincible as separate arguments.
            m_handler.OnSnakeInvincible(snakeInvincibleMessage.Id, snakeInvincibleMessage.IsInvincible);
        }

        /// <summary>
        /// 蛇顶端方向变化
        /// </summary>
        /// <param name="snakeHeadHeadDirPosMessage"></param>
        internal void OnExecuteBattleSnakeHeadHeadDirPosMessage(SnakeHeadHeadDirPosMessage snakeHeadHeadDirPosMessage)
        {

        }

        /// <summary>
        /// 蛇的解药状态
        /// </summary>
        /// <param name="snakeIsEatAntidoteChangeMessage"></param>
        internal void OnExecuteBattleSnakeIsEatAntidoteChangeMessage(SnakeIsEatAntidoteChangeMessage snakeIsEatAntidoteChangeMessage)
        {
            // Unpacks Id and IsEatAntidote.
            m_handler.OnSnakeIsEatAntidoteChange(snakeIsEatAntidoteChangeMessage.Id, snakeIsEatAntidoteChangeMessage.IsEatAntidote);
        }

        /// <summary>
        /// 蛇获得道具
        /// </summary>
        internal void OnExecuteBattlingSnakeSetItemMeesage(SnakeSetItemMessage snakeSetItem)
        {
            // The item message goes to the handler unchanged.
            m_handler.OnSnakeSetItem(snakeSetItem);
        }

        /// <summary>
        /// 蛇被传播出去
        /// </summary>
        /// <param name="snakeInfectRootChangeMessage"></param>
        internal void OnExecuteBattleSnakeRootInfectChangeMessage(SnakeInfectRootChangeMessage snakeInfectRootChangeMessage)
        {
            // Only the Id is forwarded; the message carries no flag for the handler.
            m_handler.OnSnakeRootInfectChange(snakeInfectRootChangeMessage.Id);
        }

        /// <summary>
        /// 蛇的感染状态
        /// </summary>
        /// <param name="snakeInfectChangeMessage"></param>
        internal void OnExecuteBattleSnakeInfectChangeMessage(SnakeInfectChangeMessage snakeInfectChangeMessage)
        {
            // Unpacks Id and IsInfect.
            m_handler.OnSnakeInfectChange(snakeInfectChangeMessage.Id, snakeInfectChangeMessage.IsInfect);
        }

        /// <summary>
        /// 蛇的VIP状态
        /// </summary>
        /// <param name="snakeVipChangeMessage"></param>
        internal void OnExecuteBattleSnakeIsVipChangeMessage(SnakeVipChangeMessage snakeVipChangeMessage)
        {
            // Unpacks Id and IsVip.
            m_handler.OnSnakeVipChange(snakeVipChangeMessage.Id, snakeVipChangeMessage.IsVip);
        }

        /// <summary>
        /// 蛇的Hp状态
        /// </summary>
        /// <param name="snakeHpChangeMessage"></param>
        internal void OnExecuteBattleSnakeHpChangeMessage(SnakeHpChangeMessage snakeHpChangeMessage)
        {
            // Hp is passed as a uint taken straight from the message.
            m_handler.OnSnakeHpChange(snakeHpChangeMessage.Id, snakeHpChangeMessage.Hp);
        }

        /// <summary>
        /// 蛇的玩家id
        /// </summary>
        internal void OnExecuteYourSnakeUserIdMessage(YourSnakeUserIdMessage yourSnakeUserIdMessage)
        {
            m_handler.OnYourSnakeUserId(yourSnakeUserIdMessage);
        }

        /// <summary>
        /// 蛇获得道具buff开始
        /// </summary>
        internal void OnExecuteBattlingSnakeBuffItemStartMeesage(SnakeBuffItemStartMessage snakeBuffItemStart)
        {
            // The buff and fly start/end pairs below each forward their message whole to the
            // matching handler member.
            m_handler.OnSnakeBuffItemStart(snakeBuffItemStart);
        }

        /// <summary>
        /// 蛇获得道具buff结束
        /// </summary>
        internal void OnExecuteBattlingSnakeBuffItemEndMeesage(SnakeBuffItemEndMessage snakeBuffItemEnd)
        {
            m_handler.OnSnakeBuffItemEnd(snakeBuffItemEnd);
        }

        /// <summary>
        /// 蛇飞行开始
        /// </summary>
        internal void OnExecuteBattlingSnakeFlyItemStartMeesage(SnakeFlyItemStartMessage snakeFlyItemStart)
        {
            m_handler.OnSnakeFlyItemStart(snakeFlyItemStart);
        }

        /// <summary>
        /// 蛇飞行结束
        /// </summary>
        internal void OnExecuteBattlingSnakeFlyItemEndMeesage(SnakeFlyItemEndMessage snakeFlyItemEnd)
        {
            m_handler.OnSnakeFlyItemEnd(snakeFlyItemEnd);
        }

        /// <summary>
        /// 生存模式自己蛇退出
        /// </summary>
        /// <param name="survivalYourSnakeQuitMessage"></param>
        internal void OnExecuteBattleSurvivalYourSnakeQuitMessage(SurvivalYourSnakeQuitMessage survivalYourSnakeQuitMessage)
        {
            // Forwarded whole; this is for the user's own snake leaving survival mode.
            m_handler.OnSurvivalYourSnakeQuit(survivalYourSnakeQuitMessage);
        }

        /// <summary>
        /// 匹配战其他玩家蛇退出
        /// </summary>
        /// <param name="whoseSnakeQuitMessage"></param>
        internal void OnExecuteBattleMatchingWhoseSnakeQuitMessage(WhoseSnakeQuitMessage whoseSnakeQuitMessage)
        {
            // Forwarded whole; this reports another player's snake leaving a matched battle.
            m_handler.OnMatchingWhoseSnakeQuit(whoseSnakeQuitMessage);
        }

        /// <summary>
        /// 地图缩小半径
        /// </summary>
        /// <param name="reduceMapRadiusMessage"></param>
        internal void OnExecuteBattleReduceMapRadiusMessage(ReduceMapRadiusMessage reduceMapRadiusMessage)
        {
            // Starts the shrink notice; completion comes separately through
            // OnExecuteBattleReduceMapRadiusOkMessage with the same message type.
            m_handler.OnReduceMapRadius(reduceMapRadiusMessage);
        }

        /// <summary>
        /// 地图缩小半径完成
        /// </summary>
        /// <param name="reduceMapRadiusMessage"></param>
        internal void OnExecuteBattleReduceMapRadiusOkMessage(ReduceMapRadiusMessage reduceMapRadiusMessage)
        {
            // Same message type as the shrink notice; only this method choice tells the handler
            // that the shrink has finished.
            m_handler.OnReduceMapRadiusOk(reduceMapRadiusMessage);
        }

        /// <summary>
        /// VIP道具激活
        /// </summary>
        /// <param name="activeVipItemMessage"></param>
        internal void OnExecuteBattleActiveVipMessage(ActiveVipItemMessage activeVipItemMessage)
        {
            // Activation and display of VIP items are separate messages with separate handler
            // members.
            m_handler.OnActiveVipItem(activeVipItemMessage);
        }

        /// <summary>
        /// VIP道具X后展示
        /// </summary>
        /// <param name="showVipItemMessage"></param>
        internal void OnExecuteBattleShowVipItemMessage(ShowVipItemMessage showVipItemMessage)
        {
            m_handler.OnShowVipItem(showVipItemMessage);
        }

        /// <summary>
        /// 陷阱
        /// </summary>
        internal void OnExecuteBattlingTrapMessage(BattlingTrapMessage battlingTrapMessage)
        {
            // The trap message is forwarded whole to OnTrapShow.
            m_handler.OnTrapShow(battlingTrapMessage);
        }

        /// <summary>
        /// 蛇移动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dir"></param>
        public void StartSnakeMoveRequest(uint id, FVector2 dir)
        {
            // Only the direction's X and Y go out with the snake id. The vector is sent as given,
            // with no normalizing here.
            var snakeMoveRequestMessage = new SnakeMoveRequestMessage
            {
                Id = id,
                X = dir.X,
                Y = dir.Y,
            };

            // The OperationCode is named explicitly because this NetLogic has no single operation
            // of its own; no reply is awaited.
            SendMessage(OperationCode.BattlingSnakeMoveRequest, snakeMoveRequestMessage);
        }

        /// <summary>
        /// 蛇移动加速
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isSpeedup"></param>
        public void StartSnakeMoveSpeedupRequest(uint id, bool isSpeedup)
        {
            // A message is built on every call, so repeating the same flag sends it again; nothing
            // here filters unchanged values.
            var snakeMoveSpeedupRequestMessage = new SnakeMoveSpeedupRequestMessage
            {
                Id = id,
                IsSpeedup = isSpeedup,
            };

            // Goes out under BattlingSnakeMoveSpeedupRequest, which is separate from the steering
            // request.
            SendMessage(OperationCode.BattlingSnakeMoveSpeedupRequest, snakeMoveSpeedupRequestMessage);
        }

        /// <summary>
        /// 客户端位置信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void StartCTSPosRequest(uint id, float x, float y)
        {
            // Unlike StartSnakeMoveRequest, which sends a direction vector, this sends the x and y
            // given as the snake's position.
            var snakeCTSPosMessage = new SnakeCTSPosMessage
            {
                Id = id,
                X = x,
                Y = y,
            };

            // Sent with BattlingCTSPos and no reply callback, like the other requests in this
            // class.
            SendMessage(OperationCode.BattlingCTSPos, snakeCTSPosMessage);
        }

        /// <summary>
        /// 蛇使用道具
        /// </summary>
        public void StartSnakeUseItemRequest(uint id)
        {
            // Only the snake id goes into the request; there is no field here for choosing an
            // item.
            var snakeUseItemRequestMessgae = new SnakeUseItemRequestMessgae
            {
                Id = id,
            };

            SendMessage(OperationCode.BattlingSnakeUseItemRequest, snakeUseItemRequestMessgae);
        }
    }
}
