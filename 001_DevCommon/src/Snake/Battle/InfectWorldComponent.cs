/*
 * Infect game mode. A delayed callback infects one random snake, and later antidotes start
 * spawning at a fixed interval inside the map circle. Each tick, the first snake that is eligible
 * and not infected, and whose head comes within reach of an antidote, eats it: the snake is
 * tagged, the removal is reported and the antidote is dropped. Antidotes not eaten drift and
 * report direction changes through Antidote.IHandler, which this class relays to the world
 * handler. The battle ends in Condition once every snake is infected.
 */
using System;
using System.Collections.Generic;
using DevCommon.Common.App;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config.Snake;
using System.Linq;

namespace DevCommon.Snake.Battle
{
    public class InfectWorldComponent : WorldComponent<InfectGameModeTemplate>,InfectWorldComponent.Antidote.IHandler
    {
        private TimeFixedIntervalRefresh m_antidoteReresh;

        /// <summary>
        /// These are the antidotes currently in play.
        /// </summary>
        private List<Antidote> m_allAbtudote = new List<Antidote>();

        /// <summary>
        /// Last antidote id handed out. It is pre-incremented, so ids start at 1.
        /// </summary>
        uint antidoteId = 0;
        public InfectWorldComponent(IHandler handler, GameModeTemplate gameModeTemplate)
            : base(handler, gameModeTemplate)
        {
        }

        internal override void OnBattleStart()
        {
            m_antidoteReresh = new TimeFixedIntervalRefresh();
            // After FirstInfectedRefreshTime, one randomly chosen snake is given InfectTag.
            Invoke(() =>
                {
                    var snake = Handlers[FMathf.Range(0, Handlers.Count)];
                    snake.OnChangeTag(InfectTag, null);
                }, 
                Template.FirstInfectedRefreshTime);

            // The periodic antidote refresh is only configured once the first antidote appears,
            // inside ShowFirstAntidote.
            Invoke(ShowFirstAntidote, Template.FirstAntidoteRefreshTime);
        }

        protected override void Update()
        {
            base.Update();
            if (m_antidoteReresh != null)
                m_antidoteReresh.Update(Time.DeltaTime, ShowAntidoteReresh);

            for (int i = 0; i < m_allAbtudote.Count;i++ )
            {
                bool isEat = false;
                for (int j = 0; j < Handlers.Count; j++)
                {
                    IColliderHandler handler = Handlers[j];
                    if (!handler.IsCheckMapPointCollision)
                        continue;

                    // Snakes that are already infected, directly or at the root, cannot pick up
                    // antidotes.
                    if (handler.IsInject || handler.IsRootInject)
                        continue;

                    // The squared distance is compared with the squared sum of head radius and
                    // ColliderRange, which avoids a square root.
                    if ((handler.Pos - m_allAbtudote[i].Position).SqrMagnitude <= (handler.HeadRadius + Template.ColliderRange) * (handler.HeadRadius + Template.ColliderRange))
                    {
                        handler.OnChangeTag(EatAntidoteTag,null);
                        Handler.OnRemoveAntidote(handler.Who, m_allAbtudote[i].Id);
                        // At most one snake eats each antidote, and the decrement keeps the index
                        // on the next antidote.
                        m_allAbtudote.RemoveAt(i);
                        i--;
                        isEat = true;
                        break;
                    }

                }
                if (isEat)
                    continue;
                // An antidote eaten this tick is not moved.
                m_allAbtudote[i].Update(Time.DeltaTime);
            }
        }

        /// <summary>
        /// Sets the refresh to EachAntidoteRefreshTime, running for the mode's Time, and spawns the
        /// first antidote straight away.
        /// </summary>
        private void ShowFirstAntidote()
        {
            m_antidoteReresh.SetData(Template.EachAntidoteRefreshTime, Template.Time, true);
            ShowAntidoteReresh();
        }

        private void ShowAntidoteReresh()
        {
            m_allAbtudote.Add(new Antidote(++antidoteId,this, Template));
        }

        public override Stage OnBattleEnd()
        {            
            // This starts as true, so an empty Handlers list also counts as all infected.
            bool isAllInfect=true;
            for (int i = 0; i < Handlers.Count; i++)
            {
                isAllInfect=Handlers[i].IsInject;
                if (!isAllInfect)
                {
                    break;
                }
            }
            
            if (isAllInfect)
                return Stage.Condition;
            return Stage.CountDown;
        }


        /// <summary>
        /// Antidote position and heading changes are forwarded to the world handler.
        /// </summary>
        void Antidote.IHandler.OnChanged(uint id, FVector2 position, float angle)
        {
            Handler.OnShowAntidoteReresh(id, position.X, position.Y, angle);
        }

        internal List<Antidote> AllAbtudote { get { return m_allAbtudote; } }
        /// <summary>
        /// A drifting pickup in a circle of half the first map shape's GridLength. It moves in a
        /// straight line and picks a new random direction every AntidoteFlyRandomInterval ms. It
        /// reverses when its next step would leave the circle.
        /// </summary>
        internal class Antidote
        {
            private uint m_id;
            private FVector2 m_position;
            private FVector2 m_dir;
            private float m_angle;
            private float m_rangeRadius;
            private InfectGameModeTemplate m_infectGameModeTemplate;
            private uint m_passTime;

            public interface IHandler
            {
                void OnChanged(uint id, FVector2 position, float angle);
            }

            IHandler m_handler;
            public Antidote(uint id, IHandler ihandler, InfectGameModeTemplate infectGameModeTemplate)
            {
                m_infectGameModeTemplate = infectGameModeTemplate;
                m_rangeRadius = m_infectGameModeTemplate.MapShapes.FirstOrDefault().GridLength * 0.5f;
                m_handler = ihandler;
                m_id = id;
                m_dir = FMathf.RangeFVector2();
                // The spawn point is a random direction times a random fraction up to RandomRange
                // of the circle radius.
                m_position = m_dir * FMathf.Range(0f, m_infectGameModeTemplate.RandomRange) * m_rangeRadius;
                m_angle = m_dir.GetAngleByDir();
                // Spawning notifies the handler straight away, which is how a new antidote becomes
                // visible.
                m_handler.OnChanged(m_id, m_position, m_angle);
            }

            public void Update(uint deltaTime)
            {
                m_passTime += deltaTime;
                float movedDist = deltaTime * 0.001f * m_infectGameModeTemplate.FlySpeed;
                FVector2 tempPos = movedDist * m_dir;

                // Subtracting the interval instead of zeroing it keeps the remainder. With an
                // interval of 2000 ms and 50 ms ticks, passTime reaches 2050, the direction
                // changes, and the count restarts from 50.
                if (m_passTime > m_infectGameModeTemplate.AntidoteFlyRandomInterval)
                {
                    m_position += tempPos;
                    m_dir = FMathf.RangeFVector2();
                    m_passTime -= m_infectGameModeTemplate.AntidoteFlyRandomInterval;
                    m_angle = m_dir.GetAngleByDir();
                    m_handler.OnChanged(m_id, m_position, m_angle);
                }
                else if ((m_position+tempPos).SqrMagnitude > m_rangeRadius * m_rangeRadius)
                {
                    // This branch reverses the heading and takes the step inward instead, so the
                    // antidote stays inside the radius. The handler is only notified when the
                    // direction changes, not on plain steps.
                    m_dir = -m_dir;
                    tempPos = movedDist * m_dir;
                    m_position += tempPos;
                    m_angle = m_dir.GetAngleByDir();
                    m_handler.OnChanged(m_id, m_position, m_angle);
                }
                else
                    m_position += tempPos;
            }

            public FVector2 Position { get { return m_position; } }
            public FVector2 Dir { get { return m_dir; } }
            public float Angle { get { return m_angle; } }
            public uint Id { get { return m_id; } }
        }
    }
}
