/*
 * Keeps an ordered list of components and, on each Update, advances the shared clock, runs every
 * component's MainUpdate, then its own coroutines. AddComponent numbers components from 1 and
 * fires the optional awake callback before appending and starting them. Components added mid-loop
 * run in the same pass.
 */
using System.Collections.Generic;
using DevCommon.Common.Behavior;

namespace DevCommon.Common.App
{
    public abstract class Manager : BehaviorObj
    {
        private List<Component> m_components = new List<Component>();

        private uint m_nextId = 0;

        private int m_updateIndex = -1;

        private DevCommon.Common.Behavior.Time m_time = new DevCommon.Common.Behavior.Time();

        public DevCommon.Common.Behavior.Time Time
        {
            get { return m_time; }
        }

        public virtual void AddComponent(Component component,
            System.Action<uint> awake)
        {
            uint id = ++m_nextId;
            component.SetId(id, this);
            awake?.Invoke(id);

            m_components.Add(component);
            component.Start();
        }

        public virtual void RemoveComponent(Component component)
        {
            // Removing during Update shifts the list, so the update index is moved back to match.
            int index = m_components.IndexOf(component);
            if (index >= 0)
            {
                m_components.RemoveAt(index);
                // Removing at or before the running slot shifts later items down, so stepping back
                // lets the loop's ++ reach the item that moved in: at slot 2, removing slot 1
                // makes it 1, then 2 (the former 3).
                if (index <= m_updateIndex)
                    --m_updateIndex;
            }
            component.Destroy();
        }

        public virtual void Update(uint deltaTime)
        {
            m_time.DeltaTime = deltaTime;
            m_time.CurrentTime += deltaTime;
            for (m_updateIndex = 0; m_updateIndex < m_components.Count; ++m_updateIndex)
                m_components[m_updateIndex].MainUpdate();
            // Reset so that removals made outside Update adjust nothing.
            m_updateIndex = -1;

            UpdateCoroutine(deltaTime);
        }
    }
}
