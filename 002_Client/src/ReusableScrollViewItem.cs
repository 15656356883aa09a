/*
 * Base for pooled list items: Reset binds an item and a content to each other, Clean unbinds them,
 * and subclasses fill visuals in OnReset.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
[RequireComponent(typeof(ContentSizeFitter))]
public abstract class ReusableScrollViewItem : MonoBehaviour
{
	private RectTransform m_rect;
	private Content m_contentInItem;

	public abstract class Content
	{
		public ReusableScrollViewItem ItemInContent;
		/// <summary>
		/// -1 until the scroll view measures it.
		/// </summary>
		public float ItemHeight = -1;
	}

	public virtual void Reset(Content content)
	{
		// Cleaning first makes the previously bound content lose its link to this item.
		Clean();
		m_contentInItem = content;
		content.ItemInContent = this;

		OnReset(content);
	}
	public void Clean()
	{
		if (null != m_contentInItem)
		{
			m_contentInItem.ItemInContent = null;
			m_contentInItem = null;
		}
	}
	protected abstract void OnReset(Content content);
	public float GetMinHeight()
	{
		// Read by the scroll view to size its pool.
		return GetComponent<LayoutElement>().minHeight;
	}

	public RectTransform RectTransform
	{
		get { return m_rect ?? GetComponent<RectTransform>(); }
	}
}
