/*
 * Timed buffs on one snake: a controller keeps at most one buff per Id and each tick turns the
 * active buffs into plain result properties (magnet range, ghost flag, reverse-direction range,
 * energy-drain range and count) that other code reads. Buff subclasses expose their effect through
 * the virtual FloatValue, UintValue and BoolValue, and the controller picks which property to fill
 * by the buff's runtime type. Update must run every tick: it clears the results, lets each buff
 * write its values, advances its duration and removes expired buffs, reporting starts and ends
 * through IHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle.BuffEnery
{
    public class BuffController
    {
        public interface IHandler
        {
            void OnBuffStart(uint id, uint leftCount);
            void OnBuffEnd(uint id);
        }
        public interface IBuffHandler
        {
            void UpdateEnergyDrainBuff();
        }

        private Buff m_tempBuff;
        public BuffController(IHandler handler)
        {
            m_handler = handler;
        }

        List<Buff> m_buffs = new List<Buff>();
        /// <summary>
        /// A buff whose Id is already active replaces the old object in place, which restarts its
        /// duration from the new template. OnBuffStart fires for both new and replaced buffs.
        /// </summary>
        public void AddBuff(Battle.BuffEnery.Buff buff,uint leftCount)
        {
            bool isExit = false;
            for (int i = 0; i < m_buffs.Count; i++)
            {
                if (m_buffs[i].Id == buff.Id)
                {
                    m_buffs[i] = buff;
                    isExit = true;
                    break;
                }
                
            }
            if (!isExit)
                m_buffs.Add(buff);

            m_handler.OnBuffStart(buff.Id,leftCount);
        }

        private void ResetBuffReult()
        {
            MagnetRange = 0;
            IsGhost = false;
            ReverseDirectorRange = 0;
            EnergyDrainRange = 0;
        }

       

        IHandler m_handler;
        public void Update(uint deltaTime)
        {
            // Results are rebuilt from scratch each tick, so a buff's effect disappears on the
            // first tick after it is removed.
            ResetBuffReult();
            for (int i = 0; i < m_buffs.Count;i++ )
            {
                // m_tempBuff is shared with SetData and is only meaningful inside this loop.
                m_tempBuff=m_buffs[i];
                // Values are applied before OnUpdate, so a buff that expires on this tick still
                // contributes its effect to this tick. When two active buffs have the same type,
                // the later one in the list wins.
                SetData();
                if (m_tempBuff.OnUpdate(deltaTime))
                {
                    m_handler.OnBuffEnd(m_tempBuff.Id);
                    // Decrementing i keeps the loop on the element that moved into the removed
                    // slot.
                    m_buffs.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            m_tempBuff = null;
        }

        /// <summary>
        /// Only the four known buff types are mapped; any other Buff subclass updates its duration
        /// but sets no result property.
        /// </summary>
        private void SetData()
        {
            if (m_tempBuff is MagnetItem)
                MagnetRange = m_tempBuff.FloatValue;

            else if (m_tempBuff is GhostItem)
                IsGhost = m_tempBuff.BoolValue;

            else if (m_tempBuff is ReverseDirectorItem)
                ReverseDirectorRange = m_tempBuff.FloatValue;

            else if (m_tempBuff is EnergyDrainItem)
            {
                EnergyDrainRange = m_tempBuff.FloatValue;
                EnergyDrainCount = m_tempBuff.UintValue;
            }
                
        }

        public float MagnetRange { get; private set; }
        public bool IsGhost { get; private set; }
        public float ReverseDirectorRange { get; private set; }

        public float EnergyDrainRange { get; private set; }
        public uint EnergyDrainCount { get; private set; }

        /// <summary>
        /// Returns the Ids of all active buffs, or null rather than an empty array when none are
        /// active.
        /// </summary>
        internal uint[] GetAllBuffSyncData()
        {
            uint[] result = (from v in m_buffs
                                                                  select v.Id).ToArray();
            if (result.Length == 0)
                return null;
            return result;
        }
    }

   

    /// <summary>
    /// Base for all buffs. A null Duration means the buff never expires by time.
    /// </summary>
    public abstract class Buff
    {
        /// <summary>
        /// Expiry happens on the tick after the duration is used up. With Duration 100 and a 100 ms
        /// tick, 100 &lt; 100 is false, so Duration becomes 0. The next tick of 16 ms gives 0 &lt;
        /// 16 and returns true.
        /// </summary>
        protected bool CheckTimeUp(uint delteTime)
        {
            if (Duration == null)
                return false;
            if (Duration < delteTime)
            {
                return true;
            }
            Duration -= delteTime;
            return false;
        }

        /// <summary>
        /// Returning true tells BuffController to end and remove this buff.
        /// </summary>
        public virtual bool OnUpdate(uint delteTime)
        {
            return CheckTimeUp(delteTime);
        }

        public uint Id { get; set; }
        public uint? Duration { get; set; }

        public virtual float FloatValue { get { return 0; } }
        public virtual uint UintValue { get { return 0; } }
        public virtual bool BoolValue { get { return false; } }

        protected BuffController BuffController { get; private set; }        
    }

    /// <summary>
    /// Typed base that reads Id and Duration from an item template.
    /// </summary>
    public abstract class Buff<TConfig> : Buff where TConfig : ItemTemplate
    {
        public Buff(ItemTemplate template)
        {
            // The cast throws InvalidCastException if the template is not of the TConfig type the
            // subclass expects.
            Template = (TConfig)template;
            Id = template.Id;
            Duration =template.Time;
        }
        public TConfig Template { get; protected set; }
    }

    public class MagnetItem : Buff<MagnetItemTemplate>
    {
        public MagnetItem(ItemTemplate template)
            :base(template)
        {
        }

        public override float FloatValue
        {
            get
            {
                return Template.Range;
            }
        }
    }

    public class GhostItem : Buff<GhostItemTemplate>
    {
        public GhostItem(ItemTemplate template)
            : base(template)
        {
        }


        /// <summary>
        /// A ghost buff always reports true, so IsGhost is set for as long as any ghost buff is
        /// active.
        /// </summary>
        public override bool BoolValue
        {
            get
            {
                return true;
            }
        }
    }

    public class ReverseDirectorItem : Buff<ReverseDirectorItemTemplate>
    {
        public ReverseDirectorItem(ItemTemplate template)
            : base(template)
        {
        }


        public override float FloatValue
        {
            get
            {
                return Template.Range;
            }
        }
    }

    public class EnergyDrainItem : Buff<EnergyDrainItemTemplate>
    {
        public interface IEnergyDrainHandler
        {
            void OnUpdateEnergyDrainBuff();
        }
        Common.App.TimeFixedIntervalRefresh m_energyDrainRefresh;
        IEnergyDrainHandler m_energyDrainHandler;
        public EnergyDrainItem(IEnergyDrainHandler handler,ItemTemplate template)
            : base(template)
        {
            m_energyDrainHandler = handler;
            m_energyDrainRefresh = new Common.App.TimeFixedIntervalRefresh();
            // Template is already set here, because the base constructor runs before this body.
            m_energyDrainRefresh.SetData(Template.Interval, Template.Time, true);
        }

        public override bool OnUpdate(uint delteTime)
        {
            // The drain callback goes through the refresh object before the duration check, so it
            // can still fire on the tick the buff expires.
            m_energyDrainRefresh.Update(delteTime,()=>m_energyDrainHandler.OnUpdateEnergyDrainBuff());
            return base.OnUpdate(delteTime);
        }

        public override float FloatValue
        {
            get
            {
                return Template.Range;
            }
        }


        public override uint UintValue
        {
            get
            {
                return Template.Count;
            }
        }
    }
}
