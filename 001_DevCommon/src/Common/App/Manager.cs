using System.Collections.Generic;
using DevCommon.Common.Behavior;

namespace DevCommon.Common.App
{
    public abstract class Manager : BehaviorObj
    {
        private List<Component> m_components = new List<Component>();

        private uint m_nextId = 0;

        private DevCommon.Common.Behavior.Time m_time = new DevCommon.Common.Behavior.Time();

        public DevCommon.Common.Behavior.Time Time
        {
            get { return m_time; }
        }

        public virtual void AddComponent(Component component,
            System.Action<uint> awake)
        {
            // Ids start at 1 and rise with each component, so 0 never names a component.
            uint id = ++m_nextId;
            component.SetId(id, this);
            // awake runs after SetId but before Start and before the component is in the update
            // list.
            awake?.Invoke(id);

            m_components.Add(component);
            component.Start();
        }

        public virtual void RemoveComponent(Component component)
        {
            // Removing during Update shifts the list, so the next component is skipped for that
            // tick.
            m_components.Remove(component);
            component.Destroy();
        }

        public virtual void Update(uint deltaTime)
        {
            // Time is set before the components run, so all of them see the same DeltaTime in a
            // tick.
            m_time.DeltaTime = deltaTime;
            m_time.CurrentTime += deltaTime;
            for (int i = 0; i < m_components.Count; ++i)
                m_components[i].MainUpdate();

            // The manager's own coroutines run after all components have updated.
            UpdateCoroutine(deltaTime);
        }
    }
}
