/*
 * Base for items a Manager owns. SetId binds the id and owner, and MainUpdate runs the subclass
 * Update, then this object's coroutines using the owner's delta time.
 */
using System.Resources;
using DevCommon.Common.App;

namespace DevCommon.Common.Behavior
{
    public abstract class Component : BehaviorObj
    {
        private uint m_id;

        private Manager m_manager;

        protected Component()
        {
        }

        internal virtual void Destroy()
        {
        }

        internal void SetId(uint id, Manager mgr)
        {
            m_id = id;
            m_manager = mgr;
        }

        internal virtual void Start()
        {
        }

        internal void MainUpdate()
        {
            Update();
            UpdateCoroutine(Time.DeltaTime);
        }

        protected virtual void Update()
        {
        }

        public uint Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// Reads the owning Manager's clock, so it throws until SetId has run.
        /// </summary>
        public Time Time
        {
            get { return m_manager.Time; }
        }
    }
}
