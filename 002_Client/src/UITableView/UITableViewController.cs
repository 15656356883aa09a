/*
 * Virtualizes a vertical list inside a ScrollRect: only rows near the visible window get a View,
 * views leaving the window are deactivated into a recycle list, and those views are reused for
 * rows entering it. Content height is the sum of item heights plus intervals, and rows are placed
 * by center y measured downward from half the content height. Scrolling, Enqueue, Dequeue and
 * Clear all run Update, which calls CoreCal. The three mutators set a force flag so every current
 * view is recycled and refilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UITableView
{
    internal class UITableViewController<Model, View> where  Model : IVerticalItem where View : Client.UIItem
    {
        /// <summary>
        /// TopY is the visible window's top edge in the content's center-based coordinates: with
        /// content height 1000 and anchoredPosition.y 200, TopY is 500 - 200 = 300.
        /// </summary>
        public float TopY { get { return m_scrollRect.content.sizeDelta.y * 0.5f - m_scrollRect.content.anchoredPosition.y;} }
        /// <summary>
        /// BottomY lies one viewport height below TopY, using the size cached in m_fixedCenterRect
        /// by ForceReCal.
        /// </summary>
        public float BottomY { get { return TopY - m_fixedCenterRect.height; } }

        public interface IHandler
        {
			View CreatItem();
            void Reset(View go, Model content);
        }

        private ScrollRect m_scrollRect;
        private float m_sizeY = 0;
        private float m_interval;
        private Rect m_fixedCenterRect;

        private List<Model> m_dataSource = new List<Model>();
        private IHandler m_handler;
        /// <summary>
        /// Maps a row index to the view currently showing it; m_reclay holds deactivated views
        /// ready for reuse.
        /// </summary>
        private Dictionary<int, View> m_rectDict = new Dictionary<int, View>();
        private List<View> m_reclay = new List<View>();
        private bool m_isReForce = false;
        private bool m_isToBottom = false;
 
        public UITableViewController(IHandler handler, List<Model> dataSource ,float interval, ScrollRect scrollRect)
        {
            TransformHelper.DeleteChildren(scrollRect.content);

            m_scrollRect = scrollRect;
            // A new event object drops any listeners previously attached to this ScrollRect, so
            // only this controller reacts to scrolling.
            m_scrollRect.onValueChanged = new ScrollRect.ScrollRectEvent();
            m_scrollRect.onValueChanged.AddListener(this.OnValueChanged);
            m_dataSource = dataSource;
            m_handler = handler;
            m_interval = interval;
            // Three items of height 100 with interval 10 give 300 + 2*10 = 320; an empty list
            // gives -interval, which is clamped to 0.
            m_sizeY = Mathf.Max(0, m_dataSource.Sum(s => s.Height) + (m_dataSource.Count - 1)*m_interval);
            ForceReCal(0, false);
        }

        private void ForceReCal(float offset, bool isForce)
        {
            m_isReForce = isForce;
            // An added item grows the size by its height plus one interval, unless it is the only
            // item. Adding a 50-high item to two others with interval 10 grows the size by 60.
            if (offset > 0)
            {
                m_sizeY += offset + ((m_dataSource.Count == 1) ? 0 : m_interval);
            }
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, m_sizeY);
            RectTransform rt =  m_scrollRect.GetComponent<RectTransform>();
            m_fixedCenterRect = new Rect(0, 0, rt.sizeDelta.x, rt.sizeDelta.y);
            Update();
        }

        /// <summary>
        /// Returns the first row whose reference point is at or below y, or Count if there is none.
        /// Row 0's point is the content top, and each later point drops by half of both
        /// neighbouring heights plus the interval. With content 320, heights 100 and interval 10, y
        /// = 100 gives 160, then 50, so the result is 1.
        /// </summary>
        private int GetHeightIndex(float y)
        {
            float tempHeight = m_scrollRect.content.sizeDelta.y*0.5f;
            for (int i = 0; i < m_dataSource.Count; i++)
            {
                if (tempHeight >  y)
                {
                    if (i > 0)
                    {
                        tempHeight -= (m_dataSource[i].Height + m_dataSource[i - 1].Height)*0.5f + m_interval;
                    }
                }
                else
                {
                    return i;
                }
            }
            return m_dataSource.Count;
        }

        private float GetHeightPosY(int index)
        {
            // Row 0's center is half its height below the content top; each later center drops by
            // half of both neighbouring heights plus the interval. With content 320, heights 100
            // and interval 10, rows sit at 110, 0 and -110.
            float tempHeight = m_scrollRect.content.sizeDelta.y * 0.5f - m_dataSource[0].Height * 0.5f;
            for (int i = 0; i < m_dataSource.Count; i++)
            {
                if (i > 0)
                {
                    tempHeight -= (m_dataSource[i].Height + m_dataSource[i - 1].Height) * 0.5f + m_interval;
                }
                if (i == index)
                {
                    return tempHeight;
                }
            }
            // Reached only when index is negative or not below Count.
            throw new ArgumentNullException("GetHeightPosY no data source"); 
        }

		internal void Enqueue(Model model, bool isToBottom)
		{
			m_dataSource.Add(model);
            ForceReCal(model.Height, true);
            // The flag is set after ForceReCal has already run Update, so the jump to the bottom
            // happens on the next Update, such as the following scroll event.
            m_isToBottom = isToBottom;
		}

        internal void Dequeue(int index)
        {
            Model model = m_dataSource[index];
            m_dataSource.RemoveAt(index);
            ForceReCal(-model.Height, true);
        }

        internal void Clear()
        {
            // Each Dequeue recomputes the layout; m_sizeY is then reset to 0 so the content
            // collapses.
            while (m_dataSource.Count > 0)
            {
                Dequeue(0);
            }
            m_sizeY = 0;
            ForceReCal(0, true);
        }

        private void Update()
        {
            if (m_isToBottom)
            {
                // This needs a vertical scrollbar assigned to the ScrollRect; value 0 is the
                // bottom for the default bottom-to-top direction.
                m_scrollRect.verticalScrollbar.value = 0;
            }
            
            CoreCal();
            // Both flags are cleared after each pass, so a forced refill or a bottom jump applies
            // only once.
            m_isReForce = false;
            m_isToBottom = false;
        }

        private void CoreCal()
        {
            // Two rows above the window are kept as a buffer; the range ends before the first row
            // at or below BottomY.
            int index = GetHeightIndex(TopY) - 2;
            index = (index < 0) ? 0 : index;

            int lastIndex = GetHeightIndex(BottomY);
            List<int> delList = new List<int>();
            foreach (KeyValuePair<int, View> item in m_rectDict)
            {
                // Views with neither edge inside the window, and every view on a forced pass, are
                // hidden and recycled. Their keys are removed after the loop, because the
                // dictionary cannot change while it is being enumerated.
                if (!IsInRect(item.Value.RectTran.anchoredPosition.y, item.Value.RectTran.sizeDelta.y) || m_isReForce)
                {
                    delList.Add(item.Key);
                    m_reclay.Add(item.Value);
                    item.Value.gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < delList.Count; i++)
            {
                m_rectDict.Remove(delList[i]);
            }
            for (int i = index; i < lastIndex; i++)
            {
                if (m_rectDict.ContainsKey(i))
                {
                    continue;
                }
                // Recycled views are reused first; the handler creates a new one only when the
                // recycle list is empty.
                bool isHaveCache = m_reclay.Count > 0;
                View rect = (isHaveCache) ? m_reclay[0] : null;
                if (isHaveCache)
                {
                    m_reclay.RemoveAt(0);
                    rect.gameObject.SetActive(true);
                }
                float tempPosY = GetHeightPosY(i);

                if (rect == null)
                {
                    rect = m_handler.CreatItem();
                }
                m_handler.Reset(rect, m_dataSource[i]);

                // Position and height are set after the handler's Reset, so they override anything
                // it wrote to the RectTransform.
                rect.RectTran.anchoredPosition = new Vector2(0, tempPosY);
                rect.RectTran.sizeDelta = new Vector2(rect.RectTran.sizeDelta.x, m_dataSource[i].Height);
                m_rectDict.Add(i, rect);
            }
        }

        private void OnValueChanged(Vector2 arg0)
        {
            this.Update();
        }

        /// <summary>
        /// True when the top or bottom edge of an item centered at y lies within BottomY to TopY,
        /// both ends included.
        /// </summary>
        public bool IsInRect(float y, float height)
        {
            if (y + height*0.5f <= TopY && y + height*0.5f >= BottomY)
            {
                return true;
            }
            if (y - height*0.5f <= TopY && y - height*0.5f >= BottomY)
            {
                return true;
            }
            return false;
        }
    }
}
