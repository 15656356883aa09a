/*
 * Shows a long list of variable-height items by binding only the contents near the scroll position
 * to a small pool of item instances. A normalized Value drives the layout: Value × count picks the
 * top content from its whole part and shifts the content rect by its fraction, and SetValue
 * re-lays the pooled items through SetIndex. Drags, inertia in LateUpdate, tweens from ValueTo and
 * the attached scrollbar all end up setting that Value. At the top edge, or when everything fits,
 * the view instead moves the content rect directly and springs it back. Initialize must run before
 * Reset or Add.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReusableScrollView : MonoBehaviour, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
{
	/// <summary>
	/// Gap in pixels between items, used both in layout and in every conversion between pixels and
	/// Value.
	/// </summary>
	[SerializeField]
	private float m_verticalSpacing = 25;
	[SerializeField]
	private float m_scrollSensitivity = 1;
	/// <summary>
	/// Share of the inertia velocity removed each frame in LateUpdate; 0.2 keeps 80% per frame.
	/// </summary>
	[SerializeField]
	private float m_inertiaSensitivity = .2f;
	/// <summary>
	/// Used as the t of Mathf.SmoothStep when springing back; 0.2 eases to about 0.104, so each
	/// frame closes roughly a tenth of the remaining gap.
	/// </summary>
	[SerializeField]
	private float m_springVelocity = .2f;

	[SerializeField]
	private RectTransform m_scrollViewContent;
	[SerializeField]
	private RectTransform m_scrollViewViewport;
	[SerializeField]
	private ReusableScrollViewBar m_scrollbarAttach;
	[SerializeField]
	private ReusableScrollViewItem m_itemPrefab;
	[SerializeField, Space(10)]
	private bool m_isAddFront;	// true : 컨텐츠 위쪽에 컨텐츠 추가 (false : 아래쪽에 추가)

	/// <summary>
	/// Value × content count is the fractional index of the topmost visible content, e.g. 0.25 with
	/// 10 contents is halfway through content 2.
	/// </summary>
	private float m_value;
	private ContentManager m_contentManager;
	/// <summary>
	/// Pool of instantiated items; its Capacity, set in Initialize, also caps how many contents are
	/// laid out at once.
	/// </summary>
	private List<ReusableScrollViewItem> m_itemList;

	private bool m_isDrag = false;
	private int m_frameCountEveryScroll = 0;
	/// <summary>
	/// Inertia in viewport pixels per frame, set when a drag ends and decayed in LateUpdate.
	/// </summary>
	private float m_scrollVelocity = 0f;
	private Vector2 m_firstTouchPos = new Vector2(0, 0);
	private Vector2 m_lastTouchPos = new Vector2(0, 0);
	private Vector2 m_prevTouchPos = new Vector2(0, 0);	//이전 phase(frame)의 전체 스크롤에 물려있는 content 에 대한 좌표
	private Vector2 m_currTouchPos = new Vector2(0, 0);
	private float m_lastItemStateValue = 0f;
	/// <summary>
	/// Cache key for GetLastItemValue; Reset zeroes it to force a recompute.
	/// </summary>
	private int m_prevDataCount = 0;
	/// <summary>
	/// Rest y of the content rect; SetIndex and the spring both return the content here.
	/// </summary>
	private float m_halfScrollViewHeight;

	private int? m_topContentIndex = null; //list(인덱스 0부터)로 있을 때의 가장 위쪽 인덱스
	private int m_contentCount;	//한번에 생성시킬 아이템 갯수
	/// <summary>
	/// When false, drags move the content rect in pixels and LateUpdate springs it back; it starts
	/// false and LateUpdate promotes it once the content rests.
	/// </summary>
	private bool m_isValueDriven = false;	//true : scroll view 컨텐츠 들어있는 상황의 mode
	/// <summary>
	/// Set for one frame before switching back to value-driven mode, so the switch lands on the
	/// following frame.
	/// </summary>
	private bool m_isJudgeUguiModeToNormalMode = false;
	private Vector2 m_preTouchPosInUguiMode = new Vector2();	//input touch 를 ugui mode에서 판단할 수 있는 touch pos
	private Camera m_camera;

	private Tweener m_tweener;

	/// <summary>
	/// With IsAddFront the indexer reads the list back to front, so logical index 0 is the most
	/// recently added content.
	/// </summary>
	public class ContentManager
	{
		private IList<ReusableScrollViewItem.Content> Data = new List<ReusableScrollViewItem.Content>();

		public ContentManager(bool isAddFront)
		{
			IsAddFront = isAddFront;
		}

		public ReusableScrollViewItem.Content this[int index]
		{
			get { return IsAddFront ? Data[Data.Count - index - 1] : Data[index]; }
		}
		public int Count
		{
			get { return Data.Count; }
		}
		public bool IsAddFront;

		public void Add(ReusableScrollViewItem.Content content)
		{
			Data.Add(content);
		}
		/// <summary>
		/// Keeps the given list itself, reversed in place when IsAddFront, so later Add calls
		/// append to the caller's list; null becomes an empty list.
		/// </summary>
		public void Reset(List<ReusableScrollViewItem.Content> dataList)
		{
			if (dataList == null)
				dataList = new List<ReusableScrollViewItem.Content>();

			if (IsAddFront)
				dataList.Reverse();
			Data = dataList;
		}
	}


	public void Initialize()
	{
		if (m_itemPrefab == null)
		{
			throw new System.InvalidOperationException("Missing ItemPrefab");
		}

		m_contentManager = new ContentManager(m_isAddFront);
		m_halfScrollViewHeight = m_scrollViewViewport.rect.height / 2;
		// Pool capacity is one more than the number of minimum-height items that fit the viewport,
		// e.g. 500 px over 100 px gives 6.
		m_itemList = new List<ReusableScrollViewItem>(Mathf.CeilToInt(m_scrollViewViewport.rect.height / m_itemPrefab.GetMinHeight()) + 1);

		m_scrollbarAttach.AddOnValueChangedListner(WhenScrollbarOnValueChange);

		//camera setup
		var canvas = GetComponentInParent<Canvas>();
		// Overlay canvases leave m_camera null, which is what the screen-to-local conversion in
		// OnDrag expects for them.
		if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
		{
			m_camera = canvas.worldCamera;
		}
	}

	public void Reset(List<ReusableScrollViewItem.Content> contents)
	{
		// Zeroing the count invalidates the GetLastItemValue cache; Value = 0 lays items out
		// before SetScrollbarSize reads the laid-out count and content height.
		m_prevDataCount = 0;
		m_contentManager.Reset(contents);

		Value = 0;
		SetScrollbarSize();
		GetLastItemValue();
	}

	public void ValueTo(float endValue, float duration = 0)
	{
		// Does nothing while all content fits; a zero duration jumps, otherwise a linear tween
		// replaces any running one.
		if (IsLess())
			return;

		endValue = Mathf.Clamp(endValue, 0, GetLastItemValue());
		if (Mathf.Approximately(duration, 0))
		{
			Value = endValue;
		}
		else
		{
			StopTweener();
			m_tweener = DOTween.To(() => Value, (v) =>
			{
				Value = v;
			}, endValue, duration).SetEase(Ease.Linear);
		}
	}

	private void StopTweener()
	{
		if (m_tweener != null && m_tweener.IsPlaying())
		{
			// Kills without completing, so Value stays wherever the tween had reached.
			m_tweener.Kill(false);
			m_tweener = null;
		}
	}

	private float Value
	{
		get { return m_value; }
		set { SetValue(value); }
	}
	private void SetValue(float val)
	{
		m_value = val;
		m_scrollbarAttach.Value = val;

		if (m_contentManager.Count == 0)
		{
			m_topContentIndex = null;
			m_contentCount = 0;
		}
		else
		{
			m_topContentIndex = Mathf.FloorToInt(Value * m_contentManager.Count);	// start : 0, area = 1 / 데이터 갯수
			m_topContentIndex = Mathf.Clamp(m_topContentIndex.Value, 0, m_contentManager.Count - 1);

			// Contents from the top index to the end, capped by pool capacity: 10 contents, top 2,
			// capacity 6 gives 6.
			m_contentCount = m_contentManager.Count - m_topContentIndex.Value;

			//컨텐츠 갯수가 들어갈 수 있는 리스트 갯수 보다 같거나 크면 item foreach로 clean 되지 않음(리스트 갯수 보다 작게 해버림)
			m_contentCount = Mathf.Min(m_contentCount, m_itemList.Capacity);
		}
		SetIndex(m_topContentIndex, m_contentCount);

		//스크롤 아래로 돌렸을 때 하단부 표기가 같은 아이템 두개가 걸쳐 보일 때 좌표가 튀는 걸 방지
		if (m_topContentIndex.HasValue)
		{
			var localPosition = m_scrollViewContent.localPosition;
			// The fractional part of Value × count times the top item's stride lifts the content,
			// e.g. 2.5 with 100 px items and 25 spacing lifts it 62.5 px; SetIndex has just reset
			// y, so the offset never accumulates.
			localPosition.y += (Value * m_contentManager.Count - m_topContentIndex.Value) * (m_contentManager[m_topContentIndex.Value].ItemHeight + m_verticalSpacing);
			m_scrollViewContent.localPosition = localPosition;
		}
	}
	private void SetIndex(int? topIndex, int needItemCount)
	{
		// Keeps items already bound to contents in range, cleans every other pooled item and hands
		// those to unbound contents, instantiating only when the pool runs out.
		int startContentIndex = topIndex ?? 0;

		var attachedItems = new List<ReusableScrollViewItem>(needItemCount);
		var nonAttachedContents = new List<ReusableScrollViewItem.Content>(needItemCount);
		for (int i = startContentIndex; i < startContentIndex + needItemCount; i++)
		{
			if (m_contentManager[i].ItemInContent)
				attachedItems.Add(m_contentManager[i].ItemInContent);
			else
				nonAttachedContents.Add(m_contentManager[i]);
		}

		// Cleaning every item not bound inside the range is what frees contents that scrolled out,
		// so they can be rebound below.
		var availableItems = m_itemList.Except(attachedItems).ToList();
		foreach (var item in availableItems)
			item.Clean();

		for (int i = 0; i < nonAttachedContents.Count; i++)
		{
			ReusableScrollViewItem item = null;
			if (availableItems.Count > 0)
			{
				item = availableItems[availableItems.Count - 1];
				availableItems.RemoveAt(availableItems.Count - 1);
			}
			else
			{
				item = Object.Instantiate(m_itemPrefab) as ReusableScrollViewItem;
				m_itemList.Add(item);

				item.transform.SetParent(m_scrollViewContent, false);
				item.transform.localScale = Vector3.one;
			}

			if (!item.gameObject.activeSelf)
				item.gameObject.SetActive(true);

			//initialize
			item.Reset(nonAttachedContents[i]);
			CalculateItemHeight(item.RectTransform, nonAttachedContents[i]);
		}

		// Stacks items downward from y 0, each one stride below the previous; by now every content
		// in range has an item.
		for (int i = startContentIndex; i < startContentIndex + needItemCount; i++)
		{
			if (startContentIndex == i)
				m_contentManager[startContentIndex].ItemInContent.transform.localPosition = Vector2.zero;
			else
			{
				var localPosition = m_contentManager[i - 1].ItemInContent.transform.localPosition;
				localPosition.y -= (m_contentManager[i - 1].ItemHeight + m_verticalSpacing);
				m_contentManager[i].ItemInContent.transform.localPosition = localPosition;
			}
		}

		// Whatever remains in the pool is hidden.
		foreach (var item in availableItems)
		{
			if (item.gameObject.activeSelf)
				item.gameObject.SetActive(false);
		}

		SetContentHeight();

		// Resets y to the rest position; SetValue adds the fractional offset afterwards, so this
		// order matters.
		var correctedContentLocalPosition = m_scrollViewContent.localPosition;
		correctedContentLocalPosition.y = m_halfScrollViewHeight;
		m_scrollViewContent.localPosition = correctedContentLocalPosition;
	}

	public void Add(ReusableScrollViewItem.Content content)
	{
		// While the content is shorter than the viewport the list is re-laid from the top;
		// otherwise Value is recomputed so the same content stays in view.
		if (m_scrollViewContent.rect.height < m_scrollViewViewport.rect.height)
		{
			AddAndUpdate(content);
		}
		else
		{
			AddAndDontUpdate(content);
		}
		SetScrollbarSize();

		if (!IsLess())
			GetLastItemValue();
	}

	void IInitializePotentialDragHandler.OnInitializePotentialDrag(PointerEventData eventData)
	{
		// Stops tween and inertia so a new touch takes over; the first touch point later measures
		// the whole drag for inertia.
		StopTweener();

		m_firstTouchPos = m_lastTouchPos = m_currTouchPos = m_prevTouchPos = Vector2.zero;
		m_frameCountEveryScroll = 0;
		m_scrollVelocity = 0;

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_scrollViewViewport, eventData.position, eventData.pressEventCamera, out m_currTouchPos))
		{
			m_firstTouchPos = m_currTouchPos;

			if (IsLess())
			{
				m_preTouchPosInUguiMode = m_currTouchPos;
			}
		}
	}
	// NOTE 억지로 하부에서 드래그 했을 때 뭔가 휙 올라가는 거 개선
	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		m_isDrag = true;

		// Free mode: content y follows the pointer in pixels, read from Input.mousePosition rather
		// than the event position.
		if (IsLess() || m_isValueDriven == false)
		{
			Vector2 mousePosition;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_scrollViewViewport, Input.mousePosition, m_camera, out mousePosition))
			{
				var contentPosY = m_scrollViewContent.localPosition;
				contentPosY.y += mousePosition.y - m_preTouchPosInUguiMode.y;
				m_scrollViewContent.localPosition = contentPosY;

				m_preTouchPosInUguiMode = mousePosition;
			}
			return;
		}

		// Pulling down at the top switches to free mode, seeding the pointer baseline so the first
		// free-mode frame does not jump.
		if (Mathf.Approximately(0, Value) && eventData.delta.y < 0)
		{
			m_isJudgeUguiModeToNormalMode = false;
			m_isValueDriven = false;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(m_scrollViewViewport, eventData.position, eventData.pressEventCamera, out m_preTouchPosInUguiMode);
			return;
		}

		m_prevTouchPos = m_currTouchPos;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_scrollViewViewport, eventData.position, eventData.pressEventCamera, out m_currTouchPos))
		{
			// Turns this frame's pointer movement into a Value step.
			Value = GetCurrentValue(Value);
			m_frameCountEveryScroll++;
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		m_isDrag = false;

		// Releases moving under 2 px leave no inertia.
		if (IsLess() || !m_isValueDriven || Mathf.Abs(eventData.delta.y) < 2)
			return;

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_scrollViewViewport, eventData.position, eventData.pressEventCamera, out m_lastTouchPos))
		{
			// Clamps the release point to the viewport's half height so releasing outside it does
			// not inflate the speed.
			if (Mathf.Abs(m_lastTouchPos.y) >= m_halfScrollViewHeight)
				m_lastTouchPos.y = Mathf.Sign(m_lastTouchPos.y) * m_halfScrollViewHeight;

			// Travel divided by a third of the drag frames, at least 1: first y -100, last 200, 9
			// frames gives 300 / 3 = 100 px per frame.
			m_scrollVelocity = (m_lastTouchPos.y - m_firstTouchPos.y) / Mathf.Max(Mathf.CeilToInt(0.3333f * m_frameCountEveryScroll), 1);
		}
	}

	private void LateUpdate()
	{
		// While idle, a scrollbar reading zero re-applies Value 0 each frame.
		if (!m_isDrag && !IsLess() && m_isValueDriven && Mathf.Approximately(m_scrollbarAttach.Value, 0))
		{
			Value = 0;
		}

		if (!m_isDrag)
		{
			if (IsLess() || !m_isValueDriven)
			{
				var localPosition = m_scrollViewContent.localPosition;
				localPosition.y = Mathf.SmoothStep(m_scrollViewContent.localPosition.y, m_halfScrollViewHeight, m_springVelocity);
				m_scrollViewContent.localPosition = localPosition;
			}
		}

		// In free mode, once the content is within half a pixel of rest or above it, waits one
		// frame and then returns to value-driven mode at Value 0.
		if (!m_isValueDriven && m_scrollVelocity == 0)
		{
			if (m_scrollViewContent.localPosition.y - m_halfScrollViewHeight > -0.5f)
			{
				if (!m_isJudgeUguiModeToNormalMode)
				{
					m_isJudgeUguiModeToNormalMode = true;
					return;	//안쓰면 실제 드래그 변환 시 튐
				}

				m_isValueDriven = true;
				Value = 0;
				return;
			}
		}

		if (IsLess() || !m_isValueDriven)
			return;

		// Past the bottom limit after release, eases back toward it; otherwise inertia decays and
		// keeps moving Value, which is how a flick continues after OnEndDrag.
		if (Value > GetLastItemValue() && !m_isDrag)
		{
			Value = Mathf.SmoothStep(Value, GetLastItemValue(), m_springVelocity);
		}
		else
		{
			m_scrollVelocity = Mathf.Lerp(m_scrollVelocity, 0, m_inertiaSensitivity);
			Value = GetCurrentValue(Value, m_scrollVelocity);
		}
	}

	private void AddAndDontUpdate(ReusableScrollViewItem.Content item)
	{
		m_contentManager.Add(item);
		// Adding to the front shifts every logical index by one, so the top index moves to keep
		// the same content on top.
		if (m_contentManager.IsAddFront)
			m_topContentIndex++;

		// The viewport's top-left in content space tells how far the top content is scrolled past
		// the viewport top.
		Vector2 newPos = new Vector2(m_scrollViewViewport.rect.xMin, m_scrollViewViewport.rect.yMax);
		newPos = m_scrollViewViewport.TransformPoint(newPos);
		newPos = m_scrollViewContent.InverseTransformPoint(newPos);

		var baseValue = (1.0f / m_contentManager.Count) * m_topContentIndex.Value;
		var offsetValue = Mathf.Abs(newPos.y) / (m_contentManager[m_topContentIndex.Value].ItemHeight + m_verticalSpacing);	//View와 content 의 위치차이
		offsetValue *= (1.0f / m_contentManager.Count);

		// Top index 3 of 20, scrolled 50 px into a 125 px stride, gives 3/20 + 0.4/20 = 0.17.
		this.Value = baseValue + offsetValue;
	}
	private void AddAndUpdate(ReusableScrollViewItem.Content item)
	{
		m_contentManager.Add(item);
		Value = 0;
	}

	//높이 0인 아이템을 그릴 때 LayoutRebuilder.ForceRebuildLayoutImmediate 이 함수가 오작동됨 그래서 CalculateItemHeight 변화가 없는 경우만 갱신하고 있음
	private void CalculateItemHeight(RectTransform rectTrans, ReusableScrollViewItem.Content content)
	{
		// -1 marks an unmeasured height; measured heights stay on the content and are not
		// recomputed.
		if (content.ItemHeight != -1)
			return;

		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTrans);
		content.ItemHeight = rectTrans.rect.height;
	}

	private float GetCurrentValue(float prevValue, float? inertiaDistance = null)
	{
		// Pixels per content = content height / laid-out count; delta over that is contents
		// scrolled, then / count is Value: 1250 px over 10 items, 50 px drag, 20 contents gives
		// 0.4 / 20 = 0.02.
		var verticalScaleRate = m_scrollViewContent.rect.height / m_contentCount;

		var delta = inertiaDistance ?? (m_currTouchPos.y - m_prevTouchPos.y);
		delta *= m_scrollSensitivity;
		return prevValue + (delta / verticalScaleRate) * (1.0f / m_contentManager.Count);
	}

	// 컨텐츠의 마지막 아이템 높이를 모르기 때문에 이 함수를 통해 높이를 알 수 있도록 구해줌
	private void SetContentHeight()
	{
		// Sum of laid-out heights with spacing between them, zero when nothing is laid out.
		float height = 0;
		if (m_topContentIndex.HasValue)
		{
			for (int index = m_topContentIndex.Value; index < (m_topContentIndex + m_contentCount); index++)
			{
				height += m_contentManager[index].ItemHeight;
				height += m_verticalSpacing;
			}
			height -= m_verticalSpacing;
		}
		m_scrollViewContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
	}

	private float GetLastItemValue()
	{
		// Value at which the last content's bottom meets the viewport bottom, cached until the
		// count changes and also set as the scrollbar maximum.
		if (m_prevDataCount == m_contentManager.Count)
		{
			return m_lastItemStateValue;
		}

		m_prevDataCount = m_contentManager.Count;

		// Measures unmeasured trailing contents using the prefab itself as a scratch instance,
		// then cleans and hides it.
		for (int i = m_contentManager.Count - 1; i > m_contentManager.Count - m_itemList.Count && i >= 0; i--)
		{
			if (m_contentManager[i].ItemHeight == -1)
			{
				if (!m_itemPrefab.gameObject.activeSelf)
					m_itemPrefab.gameObject.SetActive(true);

				m_itemPrefab.Reset(m_contentManager[i]);
				CalculateItemHeight(m_itemPrefab.RectTransform, m_contentManager[i]);
			}
		}
		m_itemPrefab.Clean();
		if (m_itemPrefab.gameObject.activeSelf)
			m_itemPrefab.gameObject.SetActive(false);

		float scrollSectionHeight = 0;
		int lastVisibleIndex = m_contentManager.Count - 1;
		// Walks up from the last content until the accumulated height passes the viewport; if
		// everything fits, the result is 0.
		for (; lastVisibleIndex >= 0; lastVisibleIndex--)
		{
			scrollSectionHeight += m_contentManager[lastVisibleIndex].ItemHeight;
			if (scrollSectionHeight > m_scrollViewViewport.rect.height)
			{
				break;
			}
			scrollSectionHeight += m_verticalSpacing;
		}

		if (lastVisibleIndex < 0)
			return 0;

		// 10 contents of 100 px, spacing 25, viewport 500: the walk stops at index 5 with 600 px,
		// 100 px over, so 5/10 + (100/125)/10 = 0.58.
		var v1 = (1.0f / m_contentManager.Count) * lastVisibleIndex;
		var v2 = (scrollSectionHeight - m_scrollViewViewport.rect.height) / (m_contentManager[lastVisibleIndex].ItemHeight + m_verticalSpacing);
		v2 *= (1.0f / m_contentManager.Count);
		m_lastItemStateValue = v1 + v2;

		m_scrollbarAttach.MaxValue = m_lastItemStateValue;
		return m_lastItemStateValue;
	}

	private void WhenScrollbarOnValueChange(float val)
	{
		// Ignores echoes of SetValue writing the scrollbar, so only outside changes move Value.
		if (Mathf.Approximately(m_scrollbarAttach.Value, Value))
		{
			return;
		}

		Value = m_scrollbarAttach.Value;
	}

	private void SetScrollbarSize()
	{
		// Smaller of the laid-out share of contents and the viewport-to-content height ratio; 1
		// when empty.
		m_scrollbarAttach.Size = (m_contentManager.Count == 0) ? 1 : Mathf.Min((float)m_contentCount / (float)m_contentManager.Count, m_scrollViewViewport.rect.height / m_scrollViewContent.rect.height);
	}

	private bool IsLess()
	{
		// True when everything fits; then only free-mode dragging applies and ValueTo does
		// nothing.
		return m_scrollbarAttach.Size == 1 && m_scrollViewContent.rect.height < m_scrollViewViewport.rect.height;
	}
}
