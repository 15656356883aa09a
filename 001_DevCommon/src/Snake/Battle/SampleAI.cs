/*
 * Steers a computer-controlled snake through the IHandler callbacks. The On… sensing methods never
 * steer directly; each one queues a delegate, throttled by timers from the AIConfig for the chosen
 * difficulty. Update first advances the current stage and then runs the queued delegates in a
 * fixed order, so an action that runs later overrides the heading set by an earlier one. In the
 * Normal stage, speed-up switches on and off at random intervals. An edge action moves the AI to
 * EdgeRun, which holds speed-up for a countdown and then returns to Normal.
 */
using DevCommon.Common.Behavior;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config;
using System;
using System.Collections.Generic;

namespace DevCommon.Snake.Battle {
    /// <summary>
    /// Throttle intervals for each difficulty. A check runs only when the current time minus its
    /// last run is at least this value, so Expert's 0 lets every call through, while Simple checks
    /// at most once per 1000 time units.
    /// </summary>
    public class AIConfig {
        public uint CheckObstractUpdateTime;
        public uint CheckEdgeUpdateTime;

        /// <summary>
        /// The static constructor fills this once with exactly three entries: Expert, Hard and
        /// Simple.
        /// </summary>
        static Dictionary<DataConfig.Difficulty, AIConfig> m_aiConfigDict = new Dictionary<DataConfig.Difficulty, AIConfig>();
        static AIConfig() {
            AIConfig config = new AIConfig();
            config.CheckObstractUpdateTime = 0;
            config.CheckEdgeUpdateTime = 0;
            m_aiConfigDict.Add(DataConfig.Difficulty.Expert, config);

            AIConfig hard = new AIConfig();
            hard.CheckObstractUpdateTime = 500;
            hard.CheckEdgeUpdateTime = 500;
            m_aiConfigDict.Add(DataConfig.Difficulty.Hard, hard);

            AIConfig simple = new AIConfig();
            simple.CheckObstractUpdateTime = 1000;
            simple.CheckEdgeUpdateTime = 1000;
            m_aiConfigDict.Add(DataConfig.Difficulty.Simple, simple);
        }
        /// <summary>
        /// Returns the shared instance, so changing its fields affects every AI of that difficulty.
        /// Any difficulty other than the three registered ones throws ArgumentNullException, with
        /// the key in the message.
        /// </summary>
        internal static AIConfig GetConfig(DataConfig.Difficulty diff) {
            AIConfig config;
            if (!m_aiConfigDict.TryGetValue(diff, out config))
                throw new ArgumentNullException("not find key: " + diff);
            return config;
        }
    }

    class SampleAI {
        public interface IHandler {
            FVector2 CurrentDir { get; }

            FVector2 CurrentPos { get; }

            void SetDir(FVector2 dir);

            void SetSpeedUp(bool c);
        }

        IHandler m_handler;
        /// <summary>
        /// Time of the last speed-up toggle. It starts at 0, so the first toggle happens once
        /// CurrentTime reaches the first interval.
        /// </summary>
        uint m_startSpeedupTime = 0;
        bool m_currentSpeedup = false;
        /// <summary>
        /// Wait before the next toggle, drawn at random by SetStartSpeedupTime or
        /// SetCancelSpeedupTime.
        /// </summary>
        uint m_speedupTimeInterval;

        const float ProtyEatDeadPoint = 1000f * 1000f;
        const uint FixedEatPointUpdateTime = 1 * 1000;
        /// <summary>
        /// Time at which the last queued eat steering actually ran. A queued EatPointOk action sets
        /// it back to 0.
        /// </summary>
        uint m_fixedUpStartTime;
        /// <summary>
        /// The obstacle margin is compared against 3*3 = 9, while the trap margin is compared
        /// against DistToTrap itself, which is 1.
        /// </summary>
        const float DistToObstract = 3f;
        const float DistToTrap = 1f;
        /// <summary>
        /// Shared by OnNearestObstract and OnAiTrapEdge, so an accepted call to either one restarts
        /// the throttle for both.
        /// </summary>
        uint m_checkObstractStartTime;
        /// <summary>
        /// The edge margin is compared against 10*10 = 100.
        /// </summary>
        const float DistToEdge = 10;
        uint m_checkEdgeStartTime;
        /// <summary>
        /// Remaining EdgeRun time. It is signed so the countdown can pass below zero.
        /// </summary>
        int m_edgeRunSpeedUpTime;

        /// <summary>
        /// Pending actions, set by the sensing methods and consumed by Update.
        /// </summary>
        Action m_trapAct;
        Action m_obstactAct;
        Action m_edgeAct;
        Action m_startEat;
        Action m_eatOk;

        enum Stage {
            Normal,
            EdgeRun
        }
        Stage m_stage;

        AIConfig m_aiConfig;
        /// <summary>
        /// Starts in Normal with speed-up off. The first interval is 1000–2000, after which
        /// AiSpeedup switches speed-up on.
        /// </summary>
        public SampleAI(IHandler handler, DataConfig.Difficulty diff) {
            m_handler = handler;
            m_aiConfig = AIConfig.GetConfig(diff);
            m_currentSpeedup = false;
            SetStartSpeedupTime();
            ChangeStage(Stage.Normal);
        }

        /// <summary>
        /// An obstacle action cancels any eat actions pending for this frame. Trap and edge actions
        /// run after it and call SetDir again, so an edge action's heading wins over a trap's, and
        /// a trap's wins over an obstacle's. Every pending action is null when Update returns.
        /// </summary>
        public void Update(Time time) {
            switch (m_stage) {
            case Stage.Normal:
                UpdateNormalState(time);
                break;
            case Stage.EdgeRun:
                UpdateEdgeRun(time);
                break;
            }

            if (m_obstactAct != null) {
                m_obstactAct();
                m_obstactAct = null;
                m_startEat = null;
                m_eatOk = null;
            }

            if (m_startEat != null) {
                m_startEat();
            }
            m_startEat = null;
            // The eat reset runs after the eat start, so when both are pending m_fixedUpStartTime
            // ends at 0, not at the current time.
            if (m_eatOk != null) {
                m_eatOk();
            }
            m_eatOk = null;
            if (m_trapAct != null) {
                m_trapAct();
                m_trapAct = null;
                m_obstactAct = null;
                m_startEat = null;
                m_eatOk = null;
            }
            if (m_edgeAct != null) {
                m_edgeAct();
                m_edgeAct = null;
                m_trapAct = null;
                m_obstactAct = null;
                m_startEat = null;
                m_eatOk = null;
            }
        }

        /// <summary>
        /// Counts down by DeltaTime. For example, 1000 with a DeltaTime of 33 first drops to zero
        /// or below after 31 frames (1000 - 31*33 = -23); speed-up then turns off and the stage
        /// returns to Normal.
        /// </summary>
        void UpdateEdgeRun(Time time) {
            m_edgeRunSpeedUpTime -= (int)time.DeltaTime;
            if (m_edgeRunSpeedUpTime <= 0) {
                m_handler.SetSpeedUp(false);
                ChangeStage(Stage.Normal);
            }
        }

        void ChangeStage(Stage stage) {
            m_stage = stage;
        }

        /// <summary>
        /// Normal only toggles speed-up here; all steering comes from the queued sensing actions.
        /// </summary>
        void UpdateNormalState(Time time) {
            AiSpeedup(time);
        }

        void SetStartSpeedupTime() {
            m_speedupTimeInterval = FMathf.Range(1000u, 2000u);
        }
        void SetCancelSpeedupTime() {
            m_speedupTimeInterval = FMathf.Range(3000u, 4000u);
        }
        /// <summary>
        /// Uses unsigned subtraction. When the interval has passed, it records the time and picks
        /// the next interval from the state before toggling: switching on waits 3000–4000,
        /// switching off waits 1000–2000. For example, at time 1500 with an interval of 1200 and
        /// speed-up off, speed-up turns on and the next toggle comes 3000–4000 later.
        /// </summary>
        void AiSpeedup(Time time) {
            if (time.CurrentTime - m_startSpeedupTime >= m_speedupTimeInterval) {
                m_startSpeedupTime = time.CurrentTime;
                if (m_currentSpeedup)
                    SetStartSpeedupTime();
                else
                    SetCancelSpeedupTime();
                SetSpeepup();
            }
        }
        /// <summary>
        /// A forced switch-on leaves the toggle timer untouched, so AiSpeedup still turns speed-up
        /// off when the current interval expires.
        /// </summary>
        void SetSpeepup(bool isForce = false) {
            if (!isForce)
                m_currentSpeedup = !m_currentSpeedup;
            else
                m_currentSpeedup = true;
            m_handler.SetSpeedUp(m_currentSpeedup);
        }

        /// <summary>
        /// Queues a delegate only in Normal, and only when 1000 has passed since the last eat
        /// steering that ran. The delegate aims at the dead point when there is one, forcing
        /// speed-up, and otherwise at the world point. Because the timer is updated inside the
        /// delegate, an obstacle action that cancels it lets the next call queue again.
        /// </summary>
        internal void OnAiEatPointFixedUpdate(FVector2? wordPoint, float? sqrDistToWorldPoint, FVector2? deadPoint, float? sqrDistToDead, Time time) {
            if(m_stage == Stage.Normal) {
                if (time.CurrentTime - m_fixedUpStartTime >= FixedEatPointUpdateTime) {
                    m_startEat = delegate() 
                    {
                        m_fixedUpStartTime = time.CurrentTime;
                        FVector2? dirN = null;
                        if (deadPoint.HasValue) {
                            dirN = deadPoint.Value - m_handler.CurrentPos;
                            SetSpeepup(true);
                        } else if (wordPoint.HasValue)
                            dirN = (wordPoint.Value - m_handler.CurrentPos);
                        if (dirN.HasValue) {
                            var dirN2 = dirN.Value;
                            dirN2.Normalize();
                            dirN2 = FMathf.RoNewFVector2(FMathf.Range(-60f, 60), dirN2);
                            m_handler.SetDir(dirN.Value);
                        }
                    };
                    
                }
            }
          
        }

        /// <summary>
        /// Once Update runs this reset, the next OnAiEatPointFixedUpdate passes the 1000 throttle
        /// as soon as CurrentTime is at least 1000.
        /// </summary>
        internal void EatPointOk() {
            m_eatOk = delegate() {
                m_fixedUpStartTime = 0;
            };
        }

        /// <summary>
        /// Acts only when sqrDist is above deadDist and the margin sqrDist - deadDist is at most 9
        /// once the throttle allows. For example, sqrDist 20 and deadDist 14 give a margin of 6, so
        /// a turn is queued. The throttle time is recorded even when nothing is queued. The value
        /// passed to RoNewFVector2 is 160–200, or 80–120 during EdgeRun.
        /// </summary>
        internal void OnNearestObstract(float sqrDist, FVector2? pos, float deadDist, Time time) {
            if (sqrDist <= deadDist) return;
            FVector2 dir = pos.Value - m_handler.CurrentPos;
            float dist = (sqrDist - deadDist);
            if (time.CurrentTime - m_checkObstractStartTime >= m_aiConfig.CheckObstractUpdateTime) {
                m_checkObstractStartTime = time.CurrentTime;
                if (dist <= DistToObstract * DistToObstract) {
                    m_obstactAct = delegate() {
                        dir.Normalize();
                        int range = FMathf.Range(160, 200);
                        if (m_stage == Stage.EdgeRun) range = FMathf.Range(80, 120);
                        var newDir = FMathf.RoNewFVector2(range, dir);
                        m_handler.SetDir(newDir);
                    };
                  
                }
            }
        }

        /// <summary>
        /// Reverses the obstacle test: it acts only while sqrDist is below deadDist and deadDist -
        /// sqrDist is at most 100, as with deadDist 900 and sqrDist 850, which give 50. It is
        /// skipped during EdgeRun. The queued action heads along the negated, normalized current
        /// position, toward the origin, forces speed-up for 1000 and enters EdgeRun.
        /// </summary>
        internal void OnNearestEdge(float sqrDist, float deadDist, Time time) {
            if (sqrDist >= deadDist)
                return;

            var edgeDir = m_handler.CurrentPos;
            float dist = (deadDist - sqrDist);
            if (m_stage != Stage.EdgeRun) {
                if (time.CurrentTime - m_checkEdgeStartTime >= m_aiConfig.CheckEdgeUpdateTime) {
                    m_checkEdgeStartTime = time.CurrentTime;
                    if (dist <= DistToEdge * DistToEdge) {
                        m_edgeAct = delegate() {
                            edgeDir.Normalize();
                            FVector2 dir = -edgeDir;
                            m_handler.SetDir(dir);
                            m_handler.SetSpeedUp(true);
                            m_edgeRunSpeedUpTime = 1000;
                            ChangeStage(Stage.EdgeRun);
                        };
                       
                    }
                }
            }
        }

        /// <summary>
        /// Only returns the stage to Normal; speed-up state, timers and queued actions are kept.
        /// </summary>
        public void Reset() {
            ChangeStage(Stage.Normal);
        }

        /// <summary>
        /// Uses the same margin test as OnNearestObstract with a threshold of 1 and its shared
        /// throttle timestamp. A debug line is drawn on every call that passes the first check, and
        /// again when the action runs.
        /// </summary>
        internal void OnAiTrapEdge(float sqrDist, float deadDist, FVector2 pos, Time time) {
            if (sqrDist <= deadDist) return;
            FVector2 dir = pos - m_handler.CurrentPos;
            float dist = (sqrDist - deadDist);
            Game.DrawLine(m_handler.CurrentPos, pos, 1);
            if (time.CurrentTime - m_checkObstractStartTime >= m_aiConfig.CheckObstractUpdateTime) {
                m_checkObstractStartTime = time.CurrentTime;
                if (dist <= DistToTrap) {
                    m_trapAct = delegate() {
                        Game.DrawLine(m_handler.CurrentPos, pos, 0);
                        dir.Normalize();
                        int range = FMathf.Range(160, 200);
                        if (m_stage == Stage.EdgeRun) range = FMathf.Range(80, 120);
                        var newDir = FMathf.RoNewFVector2(range, dir);
                        m_handler.SetDir(newDir);
                    };
                   
                }
            }
        }
    }
}
