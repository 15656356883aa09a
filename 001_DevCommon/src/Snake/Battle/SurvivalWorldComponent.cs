/*
 * Survival game mode: the map circle shrinks over time and random traps appear. Shrink requests
 * are queued, and each one is turned into a warning followed, after ReduceRadiusWarnningTime, by
 * the actual reduction of LengthOffset and m_smallRadio. Only one warning-and-shrink chain runs at
 * a time. Requests come from config triggers based on snake count, and from a repeating timer once
 * two snakes remain. A separate self-rescheduling loop places a trap on a random snake's position,
 * warns, then arms it. Each tick, every eligible snake inside the trap radius is killed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle
{
    public class SurvivalWorldComponent : WorldComponent<SurvivalGameModeTemplate>
    {
        /// <summary>
        /// Pending shrink amounts, as fractions of the full radius, applied in order.
        /// </summary>
        private Queue<float> m_reduceQueue = new Queue<float>();

        /// <summary>
        /// Current radius as a fraction of the full map radius, starting at 1.
        /// </summary>
        private float m_smallRadio=1;
        /// <summary>
        /// Remaining fraction that may still be removed before the radius reaches MinRadius.
        /// m_moreThanTwoMinRadio is the same idea, used while more than two snakes remain.
        /// </summary>
        private float m_minRadio;        
        private float m_moreThanTwoMinRadio;
        /// <summary>
        /// True while queued shrinks are pending. It makes WarningNextSmallRadio return a value.
        /// </summary>
        private bool m_isSmalling=false;

        private Func<int> m_snakeCountFunc;

        private bool m_isTwoCount = false;
        private FVector2? m_randomTrapPos;

        private bool m_isBattleStart;

        public SurvivalWorldComponent(Func<int> snakeCountFunc, IHandler handler, GameModeTemplate gameModeTemplate)
            : base(handler, gameModeTemplate)
        {
            m_snakeCountFunc = snakeCountFunc;
            float finalAreaRadius = GridLength * 0.5f;
            float minRadius = Template.MinRadius;
            float moreThanTwoMinRadius = Template.MoreThanTwoMinRadius;
            // For example, GridLength 200 gives a radius of 100, and a MinRadius of 20 gives (100
            // − 20) / 100 = 0.8 of the radius that can still be removed.
            m_minRadio = ((finalAreaRadius - minRadius) / finalAreaRadius);
            m_moreThanTwoMinRadio = ((finalAreaRadius - moreThanTwoMinRadius) / finalAreaRadius);

            m_isBattleStart = false;
        }

        /// <summary>
        /// The trigger timers and the trap loop only start when the battle starts, and edge checks
        /// only count from then on.
        /// </summary>
        internal override void OnBattleStart()
        {
            m_isBattleStart = true;
            base.OnBattleStart();
            SetTrigger();
            m_isTwoCount = false;
            RandomTrapPosResult();
        }

        /// <summary>
        /// Callers must ensure at least one snake passes IsCheckMapPointCollision. Otherwise
        /// indexing the empty array would fail.
        /// </summary>
        private FVector2 GetRandomTrapPos()
        {
            var validHandlers = Handlers.Where(s => s.IsCheckMapPointCollision).ToArray();
            int result = FMathf.Range(0, validHandlers.Length);
            return validHandlers[result].Pos;
        }

        private void RandomTrapPosResult()
        {
            Invoke(() =>
            {
                // With every snake out of play there is nowhere to put a trap: wait for the next one.
                if (!Handlers.Any(s => s.IsCheckMapPointCollision)) { RandomTrapPosResult(); return; }
                // The trap is placed where the chosen snake is now and does not follow it.
                var randomPos = GetRandomTrapPos();
                Handler.OnTrapShow(randomPos,0);
                // While the warning shows, no trap is armed, so UpdateCollisionTrap does nothing.
                m_randomTrapPos = null;
                Invoke(() =>
                {
                    // State 0 was the warning and state 1 arms the trap. Rescheduling keeps one
                    // trap cycle running for the rest of the battle.
                    Handler.OnTrapShow(randomPos,1);
                    m_randomTrapPos = randomPos;
                    RandomTrapPosResult();
                },
                Template.TrapWarnning);
            },
            Template.TrapInterval);
        }

        private void SetTrigger()
        {
            for (int i = 0; i < Template.Triggers.Length; i++)
            {
                // trigger is declared inside the loop, so each closure captures its own trigger.
                var trigger = Template.Triggers[i];
                Invoke(()=>
                {
                    int count =  m_snakeCountFunc.Invoke();
                    if (count > trigger.Count)
                    {
                        // One shrink is requested per snake above the trigger's count. With 10
                        // snakes and a Count of 6, four shrinks are queued.
                        for (int j = 0; j < (count - trigger.Count); j++)
                        {
                            OnRadiusOffsetChange();
                        }
                    }
                },
                trigger.Time);
            }
        }

        /// <summary>
        /// A shrink is granted while the budget is still positive, so the last one can take it
        /// below zero. Once the budget is spent, the method returns 0 and the shrink is skipped.
        /// </summary>
        private float EnqueueReduceRadio()
        {
            float tempDist = 0;
            if (m_minRadio > 0)
            {
                tempDist = Template.ReduceRadiusRadio;
            }
            m_minRadio -= Template.ReduceRadiusRadio;
            return tempDist;
        }

        private float EnqueueMoreThanTwoReduceRadio()
        {
            float tempDist = 0;
            if (m_moreThanTwoMinRadio > 0)
            {
                tempDist = Template.ReduceRadiusRadio;
            }
            m_moreThanTwoMinRadio -= Template.ReduceRadiusRadio;
            return tempDist;
        }

        internal override void OnRadiusOffsetChange()
        {
            // The budget used depends on how many snakes are left, so with more than two the floor
            // is MoreThanTwoMinRadius.
            float tempDist = Handlers.Count > 2 ? EnqueueMoreThanTwoReduceRadio() : EnqueueReduceRadio();
            if (tempDist == 0)
                return;
            m_reduceQueue.Enqueue(tempDist);
            m_isSmalling = true;

            // The chain only starts when the queue was empty. Later requests wait for
            // RadiusOffsetChange to reach them.
            if (m_reduceQueue.Count == 1)
            {
                Invoke(
                    () =>
                    {
                        // The warning reports the target ratio. With m_smallRadio 1 and a step of
                        // 0.1, the clients are warned of 0.9.
                        Handler.OnReduceMapRadius(m_smallRadio - m_reduceQueue.Peek());
                        Invoke(RadiusOffsetChange, Template.ReduceRadiusWarnningTime);
                    }, Template.ReduceRadiusInterval);
            }
        }
        
        protected override void Update()
        {
            base.Update();
            UpdateCollisionTrap();
        }

        /// <summary>
        /// A snake beyond the radius one shrink step inside the current edge gets the out-of-edge
        /// tag. For example, GridLength 200, LengthOffset −20 and a ratio of 0.1 give ((200 − 20 −
        /// 20) / 2)² = 6400, compared with tempDist.
        /// </summary>
        protected override void OnTempEnterEdge(float tempDist, IColliderHandler handler)
        {
            base.OnTempEnterEdge(tempDist, handler);

            if (!m_isBattleStart)
                return;
            var distMin = ((GridLength + LengthOffset - GridLength * Template.ReduceRadiusRadio) / 2) * (((GridLength + LengthOffset - GridLength * Template.ReduceRadiusRadio) / 2));
            if (tempDist >= distMin)
                handler.OnChangeTag(TempOutEdgeTrigger, new TagParam() { SurvivalGameModeTemplate = Template });
        }

        private void UpdateCollisionTrap()
        {
            if (m_randomTrapPos == null)
                return;

            for (int i = 0; i < Handlers.Count; i++)
            {
                var handler = Handlers[i];
                if (!handler.IsCheckMapPointCollision)
                    continue;

                // Only snakes that take part in both map and snake collision can be caught by the
                // trap.
                if (!handler.IsCheckSnakeToSnakeCollision)
                    continue;

                float tempDist = ( handler.Pos - m_randomTrapPos.Value).SqrMagnitude;
                float distMin = Template.TrapRadius * Template.TrapRadius;
                // Both values are squared distances, so this compares a squared distance with the
                // squared TrapRadius.
                if (tempDist <= distMin)
                 {
                     CreatDeadEnergyPoint(handler);
                     handler.OnCollisionPoint(null, TrapTrigger);
                 }

                // Every eligible snake is told its squared distance to the armed trap, including
                // the one just caught.
                handler.OnNearestTrapEdge(tempDist, distMin, m_randomTrapPos.Value);
            }
        }
        
        public override Stage OnBattleEnd()
        {
            if (Handlers.Count <= 1)
            {
                // This reads Handlers[0] even when the count is below 1, so callers must make sure
                // at least one snake is left.
                Handlers[0].OnChangeTag(YouPersistenceQuit, null);
                return Stage.Condition;
            }

            if (Handlers.Count == 2)
            {
                if (!m_isTwoCount)
                {
                    // With two snakes left, a shrink is requested every TriggerTime. The
                    // m_isTwoCount flag keeps later calls from registering another repeat.
                    InvokeRepeating(() =>
                        {
                            OnRadiusOffsetChange();
                        }, Template.TriggerTime, Template.TriggerTime);
                    m_isTwoCount = true;
                }
            }
            return Stage.Null;
        }

        /// <summary>
        /// Applies the oldest queued shrink, then schedules the next warning-and-shrink pair if
        /// more are queued. Otherwise it ends the shrinking state.
        /// </summary>
        private void RadiusOffsetChange()
        {
            var floatValue = m_reduceQueue.Dequeue();
            // LengthOffset becomes more negative by the shrunk fraction of GridLength. With
            // GridLength 200 and a step of 0.1, it drops by 20.
            LengthOffset -= GridLength * floatValue;
            m_smallRadio -= floatValue;
            Handler.OnReduceMapRadiusOk(m_smallRadio);

            if (m_reduceQueue.Count > 0)
            {
                Invoke(
                    () =>
                    {
                        Handler.OnReduceMapRadius(m_smallRadio - m_reduceQueue.Peek());
                        Invoke(RadiusOffsetChange, Template.ReduceRadiusWarnningTime);
                    }, Template.ReduceRadiusInterval);
                
            }
            else
            {
                m_isSmalling = false;
            }
        }

        public float CurrentSmallRadio { get { return m_smallRadio; } }
        /// <summary>
        /// While a shrink is pending, this gives the target ratio of the next shrink. Otherwise it
        /// is null.
        /// </summary>
        public float? WarningNextSmallRadio { get { return m_isSmalling ? m_smallRadio - m_reduceQueue.Peek() : (float?)null; } }

        /// <summary>
        /// 随机点
        /// </summary>
        public float? RandomTrapX { get { return m_randomTrapPos == null ? (float?)null : m_randomTrapPos.Value.X; } }
        /// <summary>
        /// Together with RandomTrapX, this is null while no trap is armed, including during the
        /// warning phase.
        /// </summary>
        public float? RandomTrapY { get { return m_randomTrapPos == null ? (float?)null : m_randomTrapPos.Value.Y; } }
    }
}
