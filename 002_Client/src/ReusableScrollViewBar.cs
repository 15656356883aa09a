/*
 * Wraps a Unity Scrollbar in the scroll view's own units, inverted so Value 0 is scrollbar value 1
 * and MaxValue is 0: with max 0.58, Value 0.29 gives 0.5.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Scrollbar))]
public class ReusableScrollViewBar : MonoBehaviour, IDragHandler, IEndDragHandler
{
	private Scrollbar m_scrollbar;
	private bool m_isDrag = false;
	/// <summary>
	/// Set by the scroll view to its bottom limit; defaults to 1.
	/// </summary>
	private float m_max = 1;

	private void Awake()
	{
		m_scrollbar = GetComponent<Scrollbar>();
	}

	public void OnDrag(PointerEventData eventData)
	{
		m_isDrag = true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		m_isDrag = false;
	}

	public bool IsDrag
	{
		get { return m_isDrag; }
	}

	public void AddOnValueChangedListner(UnityAction<float> action)
	{
		m_scrollbar.onValueChanged.AddListener(action);
	}

	public float Value
	{
		get { return (1 - m_scrollbar.value) * m_max; }
		set { m_scrollbar.value = 1 - value / m_max; }
	}

	public float MaxValue
	{
		set { m_max = value; }
	}

	public float Size
	{
		get { return m_scrollbar.size; }
		// Clamped to 0..1.
		set { m_scrollbar.size = Mathf.Clamp01(value); }
	}
}
