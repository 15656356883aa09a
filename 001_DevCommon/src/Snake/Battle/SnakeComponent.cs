/*
 * Simulates one snake in a battle: it steers and moves the head, records the path the head has
 * taken, and builds the evenly spaced joint list that is used for collisions. It also turns energy
 * into a joint count, speed, turn rate and radius, and it handles death, respawn, items and the
 * per-mode rules for survival, infect and VIP games. SetHandler must come before Start, because
 * Start passes m_handler to the attribute, buff and fly helpers and calls it straight away. Each
 * Update advances the timers, buffs, flies, item refresh and AI, drains energy while speeding up,
 * and ends in ApplyMove. ApplyMove extends and trims the head trail, rebuilds the joints and
 * reports the head position. The world reaches the snake through the explicit IColliderHandler
 * members, and these feed AddEnergy, SetDead and the AI.
 */
using DevCommon.Common.Behavior;
using DevCommon.Common.Lib;
using DevCommon.Snake.Battle.BuffEnery;
using DevCommon.Snake.Config.Snake;
using DevCommon.Snake.Battle.FlyEnery;
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Snake.Config;
using ProtoBuf;
using DevCommon.Common.App;
using DevCommon.Message.Battle;

namespace DevCommon.Snake.Battle
{
    public class SnakeComponent : Common.Behavior.Component, WorldComponent.IColliderHandler, SampleAI.IHandler, BuffEnery.EnergyDrainItem.IEnergyDrainHandler, SnakeUseItem.IUseItemHandler
    {
        /// <summary>
        /// Receives every visible change of this snake: start and creation, the trail and joint
        /// list, respawn, kills, item assignment, survival exit and head sync. The same handler is
        /// also passed to SnakeAttributes, BuffController and FlyController.
        /// </summary>
        public interface IHandler : SnakeAttributes.IHandler, BuffController.IHandler, FlyController.IHandler
        {
            void OnStart(uint id, string name, string skinId);
            void OnCreat(uint cacheEnergy, FVector2 pos, FVector2 dir);
            void OnEnd();
            void OnUpdatePoint(List<FVector2> pos);
            void OnRecv(FVector2 pos, FVector2 dir);
            void OnUpdateHeadPos(FVector2 pos);
            void OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum,uint killedId);
            void OnSetItemId(uint itemId);
            void OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage);
            void OnSyncHeadDirPos(FVector2 pos);
        }
        /// <summary>
        /// Length of one speed-up drain period, in the same time units as DeltaTime. ApplyMove
        /// scales those units by 0.001 to get the time factor for movement.
        /// </summary>
        private const uint ReduceEnergySpeedupTime = 1000;
        /// <summary>
        /// Time collected since the last speed-up energy drain. CalSpeedup keeps the remainder so
        /// that no part of a period is lost.
        /// </summary>
        private float m_moveSpeedupTime = 0;
        /// <summary>
        /// Speed-up as requested by input or the AI. GetSpeedupCondination combines it with the
        /// energy check.
        /// </summary>
        private bool m_moveSpeeduping = false;
        private string m_name;
        private string m_skinId;
        private SnakeController m_snakeCtrl = new SnakeController();
        private SnakeAttributes m_snakeAttributes;
        private BuffController m_buffCtrl;
        private FlyController m_flyController;
        /// <summary>
        /// Raw head trail from oldest to newest. These three lists are parallel and always grow and
        /// shrink together. Entry i of the distance list is the length stepped from point i-1 to
        /// point i, and the direction list holds the direction recorded for that step.
        /// </summary>
        private List<FVector2> m_headPositionList;
        private List<float> m_headPerPointDistList;
        private List<FVector2> m_headPerPointDir;
        /// <summary>
        /// Joints spaced CacheRadius apart, with the head first. It is rebuilt from the raw trail
        /// every move and serves as the collision and render list.
        /// </summary>
        private List<FVector2> m_fixedPointPositon;
        private BattleManager m_battleMgr;
        private IHandler m_handler;
        private SampleAI m_sampleAi;
        private TimeFixedIntervalRefresh m_itemGetTimeFixedIntervalRefresh;
        private SnakeUseItem m_snakeUseItem;
        /// <summary>
        /// Number of uses per item template id, filled by CalUserItemCount.
        /// </summary>
        private Dictionary<uint, uint> m_useItemCount = new Dictionary<uint, uint>();
        /// <summary>
        /// An AI is created only when a difficulty is given, so IsAi and every AI forwarding call
        /// depend on diff being non-null.
        /// </summary>
        public SnakeComponent(BattleManager battleMgr, string name, string skinId, DataConfig.Difficulty? diff)
        {
            m_battleMgr = battleMgr;
            m_name = name;
            m_skinId = skinId;
            if (diff != null)
            {
                m_sampleAi = new SampleAI(this, diff.Value);
            }
        }

        public void SetHandler(IHandler handler)
        {
            m_handler = handler;
        }

        internal override void Start()
        {
            // The three helpers share the single handler, which is why SetHandler has to run
            // first.
            m_snakeAttributes = new SnakeAttributes(m_handler);
            m_buffCtrl = new BuffController(m_handler);
            m_flyController = new FlyController(m_handler);

            m_handler.OnStart(Id, m_name, m_skinId);

            FVector2 startDir;
            FVector2 beginPos = CreatSnake(DataConfig.Instance.JointNum, out startDir);
            // The starting energy reported here is JointNum * PerJointEnergy. This is the same
            // floor that ShouldNumJoint enforces.
            m_handler.OnCreat((DataConfig.Instance.JointNum) * DataConfig.Instance.PerJointEnergy, beginPos, startDir);
        }

        private FVector2 CreatSnake(uint jointNum, out FVector2 startDir)
        {
            // Picks a random start direction. The head angle is then set straight to the resulting
            // target angle, so the snake does not turn on its first frame.
            startDir = FMathf.RangeFVector2();
            SetDir(startDir);
            float Radius = m_battleMgr.World.Radius;
            // The spawn point is a random vector scaled by the world radius and by FMathf.Range(0,
            // 0.5f).
            FVector2 beginPos = FMathf.RangeFVector2() * Radius * FMathf.Range(0, 0.5f);
            m_snakeCtrl.HeadCurrentPosition = beginPos;
            m_snakeCtrl.HeadCurrentAngle = m_snakeCtrl.TargetAngle;

            m_headPositionList = new List<FVector2>();
            m_headPerPointDistList = new List<float>();
            m_headPerPointDir = new List<FVector2>();
            m_fixedPointPositon = new List<FVector2>();
            // Puts the single starting point on a new trail, with distance 0 and a zero direction.
            // Passing a null maxLength skips trimming.
            ApplyHeadPositionList(FVector2.Zero, 0, null);

            SnakeAttributes.CurrentCount = jointNum;

            // Passing false means that after a respawn an existing item timer and item are kept,
            // and only the first creation sets them up.
            SetRunItemRefresh(false);
            return beginPos;
        }

        private void SetRunItemRefresh(bool isForce)
        {
            // Items are handed out only outside assault mode. A new timer is made on the first
            // call or when isForce is true.
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_itemGetTimeFixedIntervalRefresh == null || isForce)
                {
                    m_itemGetTimeFixedIntervalRefresh = new TimeFixedIntervalRefresh();
                    // With a zero interval the timer object still exists but is not configured,
                    // and no item is assigned here.
                    if (m_battleMgr.GameModeTemplate.ItemIntervalTime != 0)
                    {
                        m_itemGetTimeFixedIntervalRefresh.SetData(m_battleMgr.GameModeTemplate.ItemIntervalTime, m_battleMgr.GameModeTemplate.Time, true);
                        SetRandomId(m_battleMgr.GameModeTemplate.GetRandomItemId());
                    }
                }
            }
        }

        private void SetRandomId(uint itemId)
        {
            // Replaces any held item with a new SnakeUseItem for the template found by id, then
            // tells the handler which id is now held.
            m_snakeUseItem = new SnakeUseItem(this, DataConfig.Instance.ItemTemplate.Find(itemId));
            m_handler.OnSetItemId(itemId);
        }

        private void ApplyHeadPositionList(FVector2 dirData, float deltaDist, float? maxLength)
        {
            m_headPositionList.Add(m_snakeCtrl.HeadCurrentPosition);
            m_headPerPointDistList.Add(deltaDist);
            m_headPerPointDir.Add(dirData);
            if (maxLength != null)
            {
                int? lastNeedIndex = null;
                float totalLength = 0;
                // Walks back from the newest point and adds up step lengths. Step i+1 is the
                // distance from point i to point i+1.
                for (int i = m_headPositionList.Count - 2; i >= 0; --i)
                {
                    var normal = m_headPositionList[i] - m_headPositionList[i + 1];
                    float currentDeltaDist = m_headPerPointDistList[i + 1];
                    totalLength += currentDeltaDist;
                    // Once the total passes maxLength, point i is moved toward point i+1 so that
                    // the trail length comes out exactly at maxLength. For example, with steps of
                    // 2, 2 and 2 after p0 and maxLength 3: at i=2 the total is 2; at i=1 the total
                    // is 4, so the excess is 1. p1 moves to 1 unit from p2 and its step is stored
                    // as 1, giving 2+1=3.
                    if (totalLength > maxLength)
                    {
                        //最后一段  说明需要截取
                        float overMaxLength = totalLength - maxLength.Value;
                        m_headPositionList[i] = m_headPositionList[i + 1] + (currentDeltaDist - overMaxLength) * (normal / currentDeltaDist);
                        m_headPerPointDistList[i + 1] = currentDeltaDist - overMaxLength;
                        lastNeedIndex = i;
                    }
                    if (lastNeedIndex != null)
                    {
                        break;
                    }
                }
                // Drops the lastNeedIndex oldest entries from all three lists, so the trimmed
                // point becomes index 0. Index 0's own distance is never read, because the walk
                // always reads entry i+1.
                if (lastNeedIndex != null)
                {
                    //将无用的数据清除
                    for (int i = 0; i < lastNeedIndex; ++i)
                    {
                        m_headPositionList.RemoveAt(0);
                        m_headPerPointDistList.RemoveAt(0);
                        m_headPerPointDir.RemoveAt(0);
                    }
                }
            }

            // m_fixedPointPositon is rebuilt only in GetListFixedInterval. In ApplyMove that call
            // comes after this one, so the list reported here is the one from the previous move.
            // In CreatSnake it is the list that was just emptied.
            m_handler.OnUpdatePoint(m_fixedPointPositon);
        }

        internal void UseItem()
        {
            // Does nothing while the snake is dead or holds no item. What a use does is left to
            // SnakeUseItem.StartUse.
            if (SnakeAttributes.IsDead)
            {
                return;
            }
            if (m_snakeUseItem == null)
            {
                return;
            }
            m_snakeUseItem.StartUse();
        }

        private void GetListFixedInterval()
        {
            //获取定间隔的list
            m_fixedPointPositon.Clear();
            m_fixedPointPositon.Add(m_headPositionList[m_headPositionList.Count - 1]);
            float resultTotalDist = 0;
            FVector2 resultPoint;
            FVector2 resultOldPoint = m_headPositionList[m_headPositionList.Count - 1];
            // Adds step lengths from the head backward. Each time the total reaches CacheRadius,
            // one joint is placed and the leftover is carried on. For example, with CacheRadius 1
            // and steps of 0.6, the second step brings the total to 1.2, leaving 0.2, so the joint
            // goes 0.4 behind that step's head-side point, exactly 1 from the head. Each recorded
            // step adds at most one joint.
            for (int i = m_headPositionList.Count - 2; i >= 0; --i)
            {
                resultTotalDist += m_headPerPointDistList[i + 1];
                var normal = m_headPerPointDir[i + 1];
                if (resultTotalDist >= SnakeAttributes.CacheRadius)
                {
                    resultTotalDist -= SnakeAttributes.CacheRadius;
                    // Places the joint back along the direction recorded for that step. The joint count
                    // follows from path length divided by CacheRadius, which ApplyMove limits to
                    // CacheRadius*(CurrentCount-1).
                    resultPoint = m_headPositionList[i + 1] - normal * (m_headPerPointDistList[i + 1] - resultTotalDist);
                    m_fixedPointPositon.Add(resultPoint);
                    resultOldPoint = resultPoint;
                }
                else
                {
                    // When no joint lands in this step, the walk simply moves on to the next older
                    // point.
                    resultOldPoint = m_headPositionList[i];
                }
            }
        }

        /// <summary>
        /// Called from OnUseItem with the template id. The first use of an id stores 1.
        /// </summary>
        internal void CalUserItemCount(uint itemId)
        {
            if (m_useItemCount.ContainsKey(itemId))
            {
                m_useItemCount[itemId] = m_useItemCount[itemId] + 1;
            }
            else
            {
                m_useItemCount.Add(itemId, 1);
            }
        }

        /// <summary>
        /// Returns 0 for an id that has never been used.
        /// </summary>
        internal uint GetUseCountById(uint itemId)
        {
            if (m_useItemCount.ContainsKey(itemId))
            {
                return m_useItemCount[itemId];
            }
            return 0;
        }

        /// <summary>
        /// diff is the number of joints above the starting JointNum.
        /// </summary>
        private void CalSpeed(uint diff)
        {
            if (GetSpeedupCondination())
            {
                m_snakeAttributes.IsSpeedup = true;
                // While speeding up, speed is BaseSpeedup plus MakeUpSpeedup scaled by (JointNum +
                // CorrectSpeedup) / (JointCount + CorrectSpeedup). At the starting length the
                // ratio is 1, and it shrinks as the snake grows. For example, JointNum 10,
                // CorrectSpeedup 10 and 30 joints give 20/40 = 0.5.
                m_snakeAttributes.MoveSpeed = DataConfig.Instance.BaseSpeedup + 
                    ((DataConfig.Instance.JointNum + DataConfig.Instance.CorrectSpeedup)) / 
                    (((float)JointCount + DataConfig.Instance.CorrectSpeedup)) * DataConfig.Instance.MakeUpSpeedup;
            }
            else
            {
                m_snakeAttributes.IsSpeedup = false;
                // Normal speed falls by ReduceSpeed for each extra joint and is clamped. For
                // example, MaxSpeed 200, ReduceSpeed 2 and diff 30 give 140, as long as that lies
                // within [MinSpeed, MaxSpeed].
                float moveSpeed = DataConfig.Instance.MaxSpeed - diff * DataConfig.Instance.ReduceSpeed;
                m_snakeAttributes.MoveSpeed = FMathf.Clamp(moveSpeed, DataConfig.Instance.MinSpeed, DataConfig.Instance.MaxSpeed);
            }
        }

        private void CalSpeedup()
        {
            if (GetSpeedupCondination())
            {
                // Collects frame time only while the speed-up condition holds. Each full
                // ReduceEnergySpeedupTime costs ReduceEnergySpeedup energy through AddEnergy, and
                // the remainder is carried into the next period.
                m_moveSpeedupTime += (float)m_battleMgr.Time.DeltaTime;
                if (m_moveSpeedupTime >= ReduceEnergySpeedupTime)
                {
                    AddEnergy(DataConfig.Instance.ReduceEnergySpeedup, false);
                    m_moveSpeedupTime -= ReduceEnergySpeedupTime;
                    // Recalculates speed from the joint count left after the drain. The drain may
                    // have dropped the snake to its starting energy, which ends the speed-up
                    // condition.
                    if (m_moveSpeedupTime < ReduceEnergySpeedupTime)
                        CalSpeed((uint)(SnakeAttributes.CurrentCount - DataConfig.Instance.JointNum));
                }
            }
        }
        private bool GetSpeedupCondination()
        {
            // Speed-up needs the snake alive, speed-up requested, and CacheEnergy different from
            // InitalizeEnergy. A snake at its starting energy therefore cannot speed up.
            return !m_snakeAttributes.IsDead && m_moveSpeeduping && m_snakeAttributes.InitalizeEnergy != m_snakeAttributes.CacheEnergy;
        }

        private void CalScale(uint diff)
        {
            // radius = MinRadius * (1 + GrowRadio * diff), clamped to [MinRadius, MaxRadius].
            // Scale is radius / MinRadius. For example, MinRadius 0.5, GrowRadio 0.02 and diff 25
            // give radius 0.75 and scale 1.5. CacheRadius is also the joint spacing and the head
            // hit radius.
            float radius = FMathf.Clamp(DataConfig.Instance.MinRadius + DataConfig.Instance.MinRadius * DataConfig.Instance.GrowRadio * diff,
                DataConfig.Instance.MinRadius, DataConfig.Instance.MaxRadius);
            m_snakeAttributes.CacheRadius = radius;
            m_snakeAttributes.Scale = 1 + (radius - DataConfig.Instance.MinRadius) / (DataConfig.Instance.MinRadius);
        }

        private void CalAngularSpeed(uint diff)
        {
            // Uses the same shape as CalSpeed, but with the angular config values. The speed-up
            // turn rate shrinks as the joint count rises above JointNum.
            if (GetSpeedupCondination())
                m_snakeAttributes.AngularSpeed = DataConfig.Instance.BaseAngularSpeedup +
                    ((DataConfig.Instance.JointNum + DataConfig.Instance.CorrectAngularSpeedup)) 
                    / (((float)JointCount + DataConfig.Instance.CorrectAngularSpeedup)) * DataConfig.Instance.MakeUpAngularSpeedup;
            else
            {
                // When not speeding up, the turn rate drops by ReduceAngularSpeed for each extra
                // joint and is clamped to [MinAngularSpeed, MaxAngularSpeed].
                m_snakeAttributes.AngularSpeed = DataConfig.Instance.MaxAngularSpeed - diff * DataConfig.Instance.ReduceAngularSpeed;
                m_snakeAttributes.AngularSpeed = FMathf.Clamp(m_snakeAttributes.AngularSpeed, DataConfig.Instance.MinAngularSpeed,
                    DataConfig.Instance.MaxAngularSpeed);
            }
        }

        public void AddEnergy(uint num, bool isAdd)
        {
            // A zero amount returns before any recalculation.
            if (num == 0)
            {
                return;
            }
            if (isAdd)
            {
                m_snakeAttributes.CacheEnergy += num;
                // TotalEnergy only ever grows, because removals change CacheEnergy alone.
                m_snakeAttributes.TotalEnergy += num;
            }
            else
            {
                m_snakeAttributes.CacheEnergy -= num;
            }

            var jointCount = SnakeAttributes.CurrentCount;
            // ShouldNumJoint also raises CacheEnergy to the starting floor, so the count set below
            // stays at or above JointNum.
            var shouldNumJoint = ShouldNumJoint();
            uint runCount = 0;
            if(shouldNumJoint > jointCount)
            {
                runCount = shouldNumJoint - jointCount;
                this.SnakeAttributes.CurrentCount += runCount;
            }
            else if(shouldNumJoint < jointCount)
            {
                runCount = jointCount - shouldNumJoint;
                this.SnakeAttributes.CurrentCount -= runCount;
            }

            // The value passed to RefreshData is based on jointCount, which was read before the
            // joint count was adjusted above.
            uint runjoints = jointCount - DataConfig.Instance.JointNum;
            RefreshData(runjoints);
        }
        private uint ShouldNumJoint()
        {
            // Raises CacheEnergy to at least JointNum * PerJointEnergy. This side effect is what
            // keeps the uint subtraction count - JointNum elsewhere from going below zero.
            m_snakeAttributes.CacheEnergy = FMathf.Max(DataConfig.Instance.JointNum * DataConfig.Instance.PerJointEnergy, m_snakeAttributes.CacheEnergy);

            // The fraction is truncated. For example, 257 energy at 10 per joint gives 25 joints.
            return (uint)((float)m_snakeAttributes.CacheEnergy
                / DataConfig.Instance.PerJointEnergy);
        }

        protected override void Update()
        {
            // Survival time is added before the death check, so it also grows while the snake is
            // dead and waiting to respawn.
            SurvivalUpdateByLeftTime(Time.DeltaTime);

            if (m_snakeAttributes.IsDead)
            {
                return;
            }
            VipTimeUpdate(Time.DeltaTime);
            m_buffCtrl.Update(Time.DeltaTime);
            m_flyController.Update(Time.DeltaTime);
            if (m_itemGetTimeFixedIntervalRefresh != null)
            {
                // When the item interval elapses, a new random item replaces the held one.
                m_itemGetTimeFixedIntervalRefresh.Update(Time.DeltaTime, () =>
                {
                    SetRandomId(m_battleMgr.GameModeTemplate.GetRandomItemId());
                });
            }
            if (m_sampleAi != null)
            {
                m_sampleAi.Update(Time);
            }

            // The speed-up drain runs before the move, so a drain that ends the speed-up already
            // affects this frame's speed.
            CalSpeedup();
            ApplyMove();
        }

        private void ApplyMove()
        {
            // Distance covered this frame, which is recorded as the step length of the new trail
            // point.
            float speed = (float)m_battleMgr.Time.DeltaTime * 0.001f * m_snakeAttributes.MoveSpeed;
            FVector2 dirData;
            m_snakeCtrl.ApplyMove(m_snakeAttributes.MoveSpeed, m_snakeAttributes.AngularSpeed, (float)m_battleMgr.Time.DeltaTime * 0.001f, out dirData);
            // Keeps the trail just long enough for CurrentCount joints spaced CacheRadius apart,
            // counting the head. For example, 20 joints at radius 0.5 need 9.5 units.
            var maxLength = m_snakeAttributes.CacheRadius * (m_snakeAttributes.CurrentCount - 1);
            ApplyHeadPositionList(dirData, speed, maxLength);

            GetListFixedInterval();
            m_handler.OnSyncHeadDirPos(m_snakeCtrl.HeadCurrentPosition);
        }

        internal void SetDir(FVector2 dir)
        {
            if (SnakeAttributes.IsDead)
            {
                return;
            }
            // The reverse-direction state from the debuff is passed on, so SnakeController decides
            // how to apply it. Calls made while dead are ignored.
            m_snakeCtrl.SetDir(dir, m_isResverDir);
        }

        internal void SetSpeedup(bool speedUp)
        {
            // Speed and turn rate are recalculated at once, not at the next energy change.
            m_moveSpeeduping = speedUp;

            uint deltjointNum = SnakeAttributes.CurrentCount - DataConfig.Instance.JointNum;
            CalSpeed(deltjointNum);
            CalAngularSpeed(deltjointNum);
        }

        public void SetDead(SnakeComponent killer, bool isCreatDeadPoint)
        {
            // The killer is credited before anything else. Its VIP kill check therefore still sees
            // this snake's IsVip flag, which VipDeadCallback clears just after.
            if (killer != null)
            {
                killer.KillSnakeComponent(this);
            }
            if (isCreatDeadPoint)
            {
                // Dead-point energy is created while this snake still holds its energy and joints,
                // before it is marked dead.
                m_battleMgr.World.CreatDeadEnergyPoint(this);
            }

            VipDeadCallback();

            m_snakeAttributes.IsDead = true;
            m_moveSpeeduping = false;
            ++m_snakeAttributes.DeadCount;
            // Clears every reverse-direction source, so a respawned snake starts with no reversal
            // on its debuff.
            m_resverDebuff.Clear();
            m_handler.OnEnd();
            if (m_sampleAi != null)
            {
                m_sampleAi.Reset();
            }

            //不是复活模式
            if (SurvivalDeadCallback())
            {
                return;
            }

            m_snakeAttributes.ContinuousKillNum = 0;
            // In all other cases the kill streak resets and respawn waits for the SetDeadRecv
            // coroutine.
            StartCoroutine(SetDeadRecv());
        }
        public SnakeComponent FindNearest()
        {
            // Linear scan of every snake by squared distance, which avoids square roots. Dead
            // snakes are not skipped. The result is null when no other snake exists.
            var all = m_battleMgr.AllSnakes;
            SnakeComponent target = null;
            float minSqrDist = float.MaxValue;
            foreach (var s in all)
            {
                if (s == this)
                    continue;
                var sqrDist = (Position - s.Position).SqrMagnitude;
                if (minSqrDist > sqrDist)
                {
                    minSqrDist = sqrDist;
                    target = s;
                }
            }
            return target;
        }

        private System.Collections.IEnumerator SetDeadRecv()
        {
            // After RecvTime the snake revives with KeepDeadPointEnergy of its energy. For
            // example, 0.5 of 400 leaves 200. ShouldNumJoint then lifts this to at least the
            // starting floor before deciding the joint count.
            yield return new BehaviorObj.WaitForSeconds(DataConfig.Instance.RecvTime);
            m_snakeAttributes.IsDead = false; 
            m_snakeAttributes.CacheEnergy = (uint)(m_snakeAttributes.CacheEnergy * DataConfig.Instance.KeepDeadPointEnergy);
            uint jointNum = ShouldNumJoint(); 
            Reset(jointNum, false); 
        }

        internal void Reset(uint jointNum, bool restart = false)
        {
            // A restart sets energy back to its initial value and zeroes all kill, death and
            // energy stats. A plain respawn keeps them.
            if (restart)
            {
                m_snakeAttributes.CacheEnergy = m_snakeAttributes.InitalizeEnergy;
                m_snakeAttributes.CurrentCount = jointNum;
                m_snakeAttributes.MaxCount = jointNum;
                m_snakeAttributes.FinallyCount = jointNum;
                m_snakeAttributes.TotalKillNum = 0;
                m_snakeAttributes.ContinuousKillNum = 0;
                m_snakeAttributes.MaxContinuousKillNum = 0;
                m_snakeAttributes.DeadCount = 0;
                m_snakeAttributes.TotalEnergy = 0;
                SurvivalModeByReset();
            }

            // CreatSnake, called below, replaces all trail lists anyway, so the trail does not
            // carry over.
            m_headPositionList.Clear();
            uint runNum = jointNum - DataConfig.Instance.JointNum;
            // Run for its energy-floor side effect. The returned count is not used.
            ShouldNumJoint();
            RefreshData(runNum);
            FVector2 startDir;
            FVector2 beginPos = CreatSnake(jointNum, out startDir);
            m_handler.OnRecv(beginPos, startDir);

            // Every Reset, whether from a restart or a respawn, begins a spell of invincibility.
            StartCoroutine(SetInvincible());
        }

        private System.Collections.IEnumerator SetInvincible()
        {
            // The flag stays set for InvincibleTime. While it is set, IsCheckSnakeToSnakeCollision
            // reports false.
            m_snakeAttributes.IsInvincible = true;
            yield return new BehaviorObj.WaitForSeconds(DataConfig.Instance.InvincibleTime);
            m_snakeAttributes.IsInvincible = false;
        }
        #region worldcomponent
        
        bool WorldComponent.IColliderHandler.OnCollisionPoint(WorldComponent.IColliderHandler whoKillYou, string name)
        {
            // Map points and dead points give different amounts of energy. The AI is told about
            // each point eaten so it can pick a new target.
            if (name == WorldComponent.MapPointTrigger)
            {
                AddEnergy(DataConfig.Instance.PerMapPointEnergy, true);
                    if (m_sampleAi != null)
                    {
                        m_sampleAi.EatPointOk();
                    }
            }
            else if (name == WorldComponent.DeadPointTrigger)
            {
                AddEnergy(DataConfig.Instance.DeadPerPointEnergy, true);
                if (m_sampleAi != null)
                {
                    m_sampleAi.EatPointOk();
                }
            }
            else if (name == WorldComponent.EdgeTrigger || name == WorldComponent.SnakeToSnakeTrigger || name == WorldComponent.TrapTrigger)
            {
                SnakeComponent killer = null;
                if(whoKillYou != null)
                {
                    //需要自己写强制转换 否则set动态类型是错误的
                    killer = (SnakeComponent)(object)whoKillYou;
                    // In infect mode, a collision between snakes with the same infect state does
                    // not kill, and false is returned. When the states differ, infect state is
                    // exchanged and the death still happens.
                    if(InfectModeDeadCallback(killer))
                    {
                        return false;
                    }
                }
                SetDead(killer, false);
            }
            return true;
        }

        internal void KillSnakeComponent(SnakeComponent target)
        {
            // Both the total and the current streak go up, and the handler gets the new totals
            // plus the victim's id.
            ++m_snakeAttributes.TotalKillNum;
            ++m_snakeAttributes.ContinuousKillNum;
            m_handler.OnWhoSkillWho(m_snakeAttributes.TotalKillNum, m_snakeAttributes.ContinuousKillNum,target.Id);

            VipKillSnakeCallback(target);
           
        }

        #endregion

        #region component
        void SampleAI.IHandler.SetDir(FVector2 dir)
        {
            SetDir(dir);
        }
        void SampleAI.IHandler.SetSpeedUp(bool c)
        {
            SetSpeedup(c);
        }
        /// <summary>
        /// Gives the AI the head position and steering direction through its own interface. The
        /// members below also forward world proximity reports to the AI, and only when an AI
        /// exists.
        /// </summary>
        FVector2 SampleAI.IHandler.CurrentPos
        {
            get
            {
                return Position;
            }
        }
        FVector2 SampleAI.IHandler.CurrentDir
        {
            get
            {
                return m_snakeCtrl.Dir;
            }
        }
        void WorldComponent.IColliderHandler.OnNearestObstract(float sqrDist, FVector2? pos, float deadDist)
        {
            if(m_sampleAi != null)
            {
                m_sampleAi.OnNearestObstract(sqrDist, pos, deadDist, m_battleMgr.Time);
            }
        }
        void WorldComponent.IColliderHandler.OnNearestEdge(float sqrDist, float deadDist)
        {
            if (m_sampleAi != null)
            {
                m_sampleAi.OnNearestEdge(sqrDist, deadDist, m_battleMgr.Time);
            }
        }
        public SnakeAttributes SnakeAttributes
        {
            get
            {
                return m_snakeAttributes;
            }
        }
        public FVector2 Position
        {
            get { return m_snakeCtrl.HeadCurrentPosition; }
        }
        public uint JointCount
        {
            get { return m_snakeAttributes.CurrentCount; }
        }
        /// <summary>
        /// The collider handler members expose the head, radii, the joint list and the state flags
        /// that the world uses to run its collision checks.
        /// </summary>
        FVector2 WorldComponent.IColliderHandler.Pos
        {
            get { return Position; }
        }

        void RefreshData(uint diff)
        {
            CalSpeed(diff);
            CalScale(diff);
            CalAngularSpeed(diff);
        }

        float WorldComponent.IColliderHandler.HeadRadius
        {
            get { return m_snakeAttributes.CacheRadius; }
        }
        float WorldComponent.IColliderHandler.EatEnergyPointRadius
        {
            get
            {
                // The radius for eating points is the head radius widened by the magnet buff's
                // range.
                return m_snakeAttributes.CacheRadius + m_buffCtrl.MagnetRange;
            }
        }
        List<FVector2> WorldComponent.IColliderHandler.JointPositions
        {
            get
            {
                // The world tests body hits against the evenly spaced joints, not against the raw
                // trail.
                return m_fixedPointPositon;
            }
        }
        uint WorldComponent.IColliderHandler.Who
        {
            get { return Id; }
        }
        bool WorldComponent.IColliderHandler.IsCheckMapPointCollision
        {
            get
            {
                if (m_snakeAttributes.IsDead)
                {
                    return false;
                }
                return true;
            }
        }
        bool WorldComponent.IColliderHandler.IsCheckSnakeToSnakeCollision
        {
            get
            {
                // Snake-to-snake checks are off while the snake is invincible after Reset or while
                // the ghost buff is active.
                if(m_snakeAttributes.IsInvincible)
                {
                    return false;
                }
                if(m_buffCtrl.IsGhost)
                {
                    return false;
                }
                return true;
            }
        }
        uint WorldComponent.IColliderHandler.HasEnergy
        {
            get { return m_snakeAttributes.CacheEnergy; }
        }
        float WorldComponent.IColliderHandler.GetDirResvweRange
        {
            get { return m_buffCtrl.ReverseDirectorRange; }
        }
        float WorldComponent.IColliderHandler.GetEnergyDrainRange
        {
            get { return m_buffCtrl.EnergyDrainRange; }
        }

        /// <summary>
        /// Tracks which snakes are currently applying the reverse-direction effect, keyed by snake
        /// id.
        /// </summary>
        private Debuff m_resverDebuff = new Debuff();
        private bool m_isResverDir = false;
        void WorldComponent.IColliderHandler.OnApplyResverDirBuff(uint who, bool value)
        {
            if (value)
            {
                m_resverDebuff.AddUser(who);
            }
            else
            {
                m_resverDebuff.RemoveUser(who);
            }
            // After every add or remove, m_isResverDir is refreshed from the debuff, and SetDir
            // then passes it to the controller.
            m_isResverDir = m_resverDebuff.IsValue;
        }

        private void OnApplyEnergyDrain(SnakeComponent snakeComponent, bool value)
        {
            // Only snakes inside the range take part. A snake out of range (value false) loses
            // nothing.
            if (value)
            {
                if (snakeComponent.SnakeAttributes.CacheEnergy < snakeComponent.SnakeAttributes.InitalizeEnergy)
                {
                    return;
                }
                // Takes at most EnergyDrainCount, and never more than the target's energy above
                // its initial amount. For example, count 20 with target energy 410 over 400 takes
                // 10. A target below its initial energy is skipped.
                uint energy = FMathf.Min(m_buffCtrl.EnergyDrainCount, snakeComponent.SnakeAttributes.CacheEnergy - snakeComponent.SnakeAttributes.InitalizeEnergy);
                AddEnergy(energy, true);
                snakeComponent.AddEnergy(energy, false);
            }
        }
        void EnergyDrainItem.IEnergyDrainHandler.OnUpdateEnergyDrainBuff()
        {
            // Called through EnergyDrainItem, which is built with this snake as its handler. Each
            // other snake whose head is within the drain range is drained, using squared
            // distances.
            Game.Log("OnUpdateEnergyDrainBuff ");
            var all = m_battleMgr.AllSnakes;
            foreach (var s in all)
            {
                if (s == this)
                    continue;
                var sqrDist = (Position - s.Position).SqrMagnitude;
                OnApplyEnergyDrain(s, sqrDist <= m_buffCtrl.EnergyDrainRange * m_buffCtrl.EnergyDrainRange);
            }
        }

        #endregion
        void WorldComponent.IColliderHandler.OnChangeTag(string tag, WorldComponent.TagParam tagParam)
        {
            switch (tag)
            {
                // Tag cases that only change a flag or stats return at once. Only
                // TempOutEdgeTrigger falls through to the energy drain below, and any unknown tag
                // throws.
                case WorldComponent.InfectTag:
                    {
                        m_snakeAttributes.IsRootInfect = true;
                        return;
                    }
                case WorldComponent.EatAntidoteTag:
                    {
                        EatAntidoteSetValue(true);
                        return;
                    }
                case WorldComponent.EatVipTag:
                    {
                        EatVipSetValue(true);
                        return;
                    }
                case WorldComponent.VipEnergyAdditionTag:
                    {
                        // VIP bonus energy arrives as tagParam.Addition and goes through the usual
                        // joint and speed recalculation.
                        AddEnergy(tagParam.Addition, true);
                        return;
                    }
                case WorldComponent.YouPersistenceQuit:
                    {
                        // A persistence quit reports the survival result with isLastOne set to
                        // true.
                        CalSurvivalResult(true);
                        return;
                    }
                case WorldComponent.TempOutEdgeTrigger:
                    break;
                default:
                    throw new ArgumentNullException("Unknown type: " + tag);
            }
            // Energy lost outside the edge each call is ReduceRadiusRadio * 0.001 * DeltaTime,
            // with a minimum of 1 and truncated to a whole number. For example, a ratio of 50 at a
            // DeltaTime of 16 gives 0.8, which becomes 1.
            float drain = tagParam.SurvivalGameModeTemplate.ReduceRadiusRadio * 0.001f * Time.DeltaTime;
            float drainThisFrame = FMathf.Max(1, drain);
            AddEnergy((uint)drainThisFrame, false);

            // Drained down to its initial energy, the snake dies with no killer and leaves dead
            // energy points.
            if (m_snakeAttributes.CacheEnergy <= m_snakeAttributes.InitalizeEnergy)
                SetDead(null, true);
        }

        void SnakeUseItem.IUseItemHandler.OnUseItem(ItemTemplate template, uint leftCount)
        {
            Buff buff = null;
            FlyController.Fly fly = null;
            // Each template type maps to one buff or one flying missile. An unmatched type throws
            // before any use is counted.
            if(template is MagnetItemTemplate)
            {
                buff = new MagnetItem(template);
            }
            else if (template is EnergyDrainItemTemplate)
            {
                buff = new EnergyDrainItem(this, template);
            }
            else if (template is ReverseDirectorItemTemplate)
            {
                buff = new ReverseDirectorItem(template);
            }
            else if (template is GhostItemTemplate)
            {
                buff = new GhostItem(template);
            }
            else if (template is MissileItemTemplate)
            {
                // The missile targets the nearest other snake, which is null when this snake is
                // alone.
                var component = FindNearest();
                fly = new FlyController.MissileFly(this, component, template as MissileItemTemplate);
                
            }

            if (buff == null && fly == null)
            {
                throw new ArgumentNullException("unknow type: " + template.GetType());
            }

            if (buff != null)
            {
                m_buffCtrl.AddBuff(buff, leftCount);
            }
            if (fly != null)
            {
                m_flyController.AddFly(fly, leftCount);
            }
            
            // The use is counted only after the buff or fly has been added.
            CalUserItemCount(template.Id);
        }
        void WorldComponent.IColliderHandler.OnNearestPoint(FVector2? wordPoint, float? sqrDistToWorldPoint, FVector2? deadPoint, float? sqrDistToDead)
        { 
            if(m_sampleAi != null)
            {
                m_sampleAi.OnAiEatPointFixedUpdate(wordPoint, sqrDistToWorldPoint, deadPoint, sqrDistToDead, m_battleMgr.Time);
            }
        }
        void WorldComponent.IColliderHandler.OnNearestTrapEdge(float sqrDist, float trapDist, FVector2 pos)
        {
            if(m_sampleAi != null)
            {
                m_sampleAi.OnAiTrapEdge(sqrDist, trapDist, pos, m_battleMgr.Time);
            }
        }

        public uint? UserId { get; set; }

        public FVector2? NearestPoints { get; set; }

        /// <summary>
        /// Despite the property's name, it returns the joint list, not the raw head trail.
        /// </summary>
        public List<FVector2> HeadPositionList
        {
            get { return m_fixedPointPositon; }
        }

        public string SkinId
        {
            get
            {
                return m_skinId;
            }
        }

        public string PlayerName
        {
            get
            {
                return m_name;
            }
        }

        public IHandler Handler
        {
            get
            {
                return m_handler;
            }
        }

        public bool IsAi
        {
            get
            {
                return m_sampleAi != null;
            }
        }
        bool WorldComponent.IColliderHandler.IsInject
        {
            get
            {
                return m_snakeAttributes.IsInfect;
            }
        }

        bool WorldComponent.IColliderHandler.IsRootInject
        {
            get
            {
                return m_snakeAttributes.IsRootInfect;
            }
        }

        /// <summary>
        /// Null while no item has been assigned, for example in assault mode or with a zero item
        /// interval.
        /// </summary>
        public uint? ItemId
        {
            get
            {
                if (m_snakeUseItem == null)
                {
                    return null;
                }
                return m_snakeUseItem.Id;
            }
        }

        public BuffController BuffCtrl
        {
            get
            {
                return m_buffCtrl;
            }
        }
        public FlyController FlyCtrl
        {
            get
            {
                return m_flyController;
            }
        }

        public SnakeUseItem SnakeUseItem
        {
            get
            {
                return m_snakeUseItem;
            }
        }

        public SnakeController SnakeCtrl
        {
            get
            {
                return m_snakeCtrl;
            }
        }

        #region "无尽模式"
        private void SurvivalModeByReset()
        {
            // Hp is set from PerHp only in survival mode, and only on a restart Reset.
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival)
                {
                    m_snakeAttributes.SetHp(((SurvivalGameModeTemplate)m_battleMgr.GameModeTemplate).PerHp);
                }
            }
        }

        private bool SurvivalDeadCallback()
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival)
                {
                    // Each death costs one hp. At zero the rank is worked out, the manager is told
                    // to end the snake, and true is returned so that SetDead skips the respawn.
                    --m_snakeAttributes.Hp;
                    if (m_snakeAttributes.Hp == 0)
                    {
                        CalSurvivalResult(false);

                        m_battleMgr.SetSnakeEnd(this);
                        return true;
                    }
                }
            }
            
            return false;
        }
        private void CalSurvivalResult(bool isLastOne)
        {
            // The rank is read before the manager removes this snake, then stored and sent to the
            // handler. IsQuit is always false here.
            var rank = m_battleMgr.GetSurvivalRankBeforeRemove();
            m_snakeAttributes.Rank = rank;

            m_handler.OnYouQuit(new SurvivalYourSnakeQuitMessage() { Id = Id, IsLastOne = isLastOne, Rank = rank, IsQuit = false });
        }

        private void SurvivalUpdateByLeftTime(uint deltaTime)
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival)
                {
                    // Adds the frame's time to SurvivalLeftTime, outside assault mode and only in
                    // survival mode.
                    m_snakeAttributes.SurvivalLeftTime += deltaTime;
                }
            }
        }
        #endregion

        #region "病毒模式"
        //病毒时间
        private void InjectUpdate(uint deltaTime)
        {
            // Survivor time goes up only while the snake is not infected.
            if (!m_battleMgr.IsAssaultMode)
            {
                if (!m_snakeAttributes.IsInfect)
                {
                    m_snakeAttributes.PerSurviorsTime += deltaTime;
                    m_snakeAttributes.TotalSurviorsTime += deltaTime;
                }
            }
        }
        /// <summary>
        /// 控制病毒状态
        /// </summary>
        private bool InfectModeDeadCallback(SnakeComponent whoKillYou)
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Infect)
                {
                    // Returning true tells OnCollisionPoint to skip the death. It happens when
                    // killer and victim share the same infect state.
                    if (m_snakeAttributes.IsInfect == whoKillYou.m_snakeAttributes.IsInfect)
                    {
                        return true;
                    }

                    // An infected killer infects the victim. A healthy killer scores an infected
                    // kill, and if it has eaten the antidote it also cures the victim. The cure
                    // count only goes up for a victim that is not the root infection.
                    if (whoKillYou.m_snakeAttributes.IsInfect)
                    {
                        ++whoKillYou.m_snakeAttributes.KillSurvivorsCount;
                        InfectSetValue(true);
                    }
                    else
                    {
                        ++whoKillYou.m_snakeAttributes.KillInfectCount;
                        if (whoKillYou.m_snakeAttributes.IsEatAntidote)
                        {
                            if (!this.SnakeAttributes.IsRootInfect)
                            {
                                ++whoKillYou.m_snakeAttributes.CureInjectCount;
                            }
                            InfectSetValue(false);
                        }
                    }

                    // The victim loses any antidote it held, whichever way the exchange went.
                    EatAntidoteSetValue(false);
                }
            }
            return false;
        }

        private void InfectSetValue(bool value)
        {
            // The root infection stays infected no matter what value is passed.
            if (this.SnakeAttributes.IsRootInfect)
            {
                return;
            }
            m_snakeAttributes.IsInfect = value;
        }

        private void EatAntidoteSetValue(bool value)
        {
            m_snakeAttributes.IsEatAntidote = value;
        }
        #endregion
        #region "VIP"
        private void VipDeadCallback()
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Vip)
                {
                    // A VIP that dies returns the VIP item to the manager and loses its status.
                    if (m_snakeAttributes.IsVip)
                    {
                        m_battleMgr.ReclayVipItem();
                        EatVipSetValue(false);
                    }
                }
            }
        }

        private void VipTimeUpdate(uint deltaTime)
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Vip)
                {
                    if(m_snakeAttributes.IsVip)
                    {
                        // Both the running total and the current-spell VIP time grow while the
                        // snake is VIP.
                        m_snakeAttributes.TotalKeepVipTime += deltaTime;
                        m_snakeAttributes.PerKeepVipTime += deltaTime;
                    }
                }
            }
        }

        private void VipKillSnakeCallback(SnakeComponent target)
        {
            if (!m_battleMgr.IsAssaultMode)
            {
                if (m_battleMgr.GameModeTemplate.Mode == GameModeTemplate.GameMode.Vip)
                {
                    // Counts a kill of a VIP. This works because KillSnakeComponent runs before
                    // the victim's VipDeadCallback clears its flag.
                    if (target.m_snakeAttributes.IsVip)
                    {
                        ++m_snakeAttributes.KillVipSnakeCount;
                    }
                }
            }
        }

        private void EatVipSetValue(bool value)
        {
            m_snakeAttributes.IsVip = value;
        }
        #endregion
    }
}
