/*
 * An EventTrigger-style component that forwards pointer down, up, click and double-click events to
 * UnityEvents configured in the Inspector. Each event first checks the Button on the same
 * GameObject and does nothing while that Button is disabled or not interactable. Otherwise every
 * entry whose eventID matches is invoked, in list order.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// UGUI button event.
	/// </summary>
	[AddComponentMenu("Event/Button Events")]
    public class ButtonEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		private UI.Button m_button;

		protected ButtonEvents()
		{ }

		private void Awake()
		{
			m_button = GetComponent<UI.Button>();
		}
		[System.Serializable]
		public class TriggerButtonEvent : UnityEvent<BaseEventData> {}
		public enum ButtonEventType
		{
			PointerDown,
			PointerUp,
			PointerClick,
			PointerDoubleClick,
		}
		[System.Serializable]
		public class Entry
		{
			public ButtonEventType eventID = ButtonEventType.PointerClick;
			public TriggerButtonEvent callback = new TriggerButtonEvent();
		}
		
		/// <summary>
		/// Loads data serialized under the field name delegates.
		/// </summary>
		[FormerlySerializedAs("delegates")]
		[SerializeField]
		private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			// Creates the list on first access, so triggers is never null when read.
			get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
			set { m_Delegates = value; }
		}
		private void Execute(ButtonEventType id,BaseEventData eventData)
		{ 
			// Requires a Button on the same GameObject, which is fetched in Awake.
			if (!this.m_button.enabled || !this.m_button.IsInteractable())
			{
				return;
			}
			for (int i = 0, imax = this.triggers.Count; i < imax; ++i)
			{
				var ent = this.triggers[i];
				if (ent.eventID == id && ent.callback != null)
				{
					ent.callback.Invoke(eventData);
				}
			}
		} 
		 
		public virtual void OnPointerDown(PointerEventData eventData)                         { Execute(ButtonEventType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData)                           { Execute(ButtonEventType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData)						  
        {
            // A second click counted by the EventSystem fires only PointerDoubleClick. A single
            // click, and a third or later click, fire PointerClick.
            if (eventData.clickCount == 2)
            {
                Execute(ButtonEventType.PointerDoubleClick, eventData);
            }
            else{
                Execute(ButtonEventType.PointerClick, eventData);
            }
        }
    }
}
