/*
 * Shows a long list of items in a ScrollRect while building only enough widgets to fill the
 * viewport plus one extra row or column, and rebinds them as the content scrolls. Initialize finds
 * the viewport and ScrollRect above this object, sets a dirty flag whenever the scrollbar moves,
 * and works out how many rows and columns fit. Reset sizes the widget pool and the content rect,
 * then binds every visible slot. On a dirty frame, LateUpdate turns the content position into a
 * first-visible row or column and rebinds only the lines that came into view. Each line maps to a
 * fixed slot, its index modulo the visible count.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public partial class OptimizedGrid : UIBehaviour
{
    public interface IGridWidget
    {
        /// <summary>
        /// Binds one widget to an item's content and the shared widget handler; the grid calls it
        /// each time the widget's slot is recycled.
        /// </summary>
        void Reset(IGridWidgetContent content, IGridWidgetHandler handler);
        GameObject Widget { get; }
    }

    public interface IHandler
    {
        IGridWidgetContent GetContent(int index);
        /// <summary>
        /// Builds one pooled widget under the given parent; it is called only when the pool holds
        /// fewer widgets than the grid needs.
        /// </summary>
        IGridWidget Create(Transform parent);
    }

    private enum Axis
    {
        Vertical,
        Horizontal
    }

    [SerializeField]
    private Axis m_axis = Axis.Vertical;
    [SerializeField]
    private Vector2 m_cellSize = Vector2.zero;
    [SerializeField]
    private Vector2 m_spacing = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Number of columns for a vertical grid, or rows for a horizontal one; it overrides the count
    /// worked out from the viewport.
    /// </summary>
    [SerializeField]
    private int m_constraintCount = 1;
    /// <summary>
    /// The padding fields add to the content size and shift every cell's position.
    /// </summary>
    [SerializeField]
    private int m_bottom = 0;
    [SerializeField]
    private int m_top = 0;
    [SerializeField]
    private int m_left = 0;
    [SerializeField]
    private int m_right = 0;

    private IHandler m_handler = null;

    private RectTransform m_rectTransform;
    private RectTransform m_viewPort;
    private ScrollRect m_scrollRect;

    /// <summary>
    /// The pool only grows; widgets beyond m_usedWidCount are deactivated rather than destroyed.
    /// </summary>
    private List<IGridWidget> m_widgets = new List<IGridWidget>();

    private int m_elementCount = 0;
    private int m_showColCount = 0;
    private int m_showRowCount = 0;
    private int m_contentLength = 0;
    /// <summary>
    /// Index of the first line whose widgets are bound; it is updated only after a rebind, because
    /// the target-line math reads the old value.
    /// </summary>
    private int m_currentRow = 0;
    private int m_currentCol = 0;
    /// <summary>
    /// Equals the smaller of content length and visible slot count; slots at or above it are never
    /// bound.
    /// </summary>
    private int m_usedWidCount = 0;

    /// <summary>
    /// Set by scrollbar events so that several changes in one frame lead to a single relayout in
    /// LateUpdate.
    /// </summary>
    private bool m_dirty = false;

    private IGridWidgetHandler m_widgetHandler = null;

    public int RowCount { get { return m_showRowCount; } }
    public int ColCount { get { return m_showColCount; } }
    private int m_totalRow = 0;
    private int m_totalCol = 0;

    public void Initialize(IHandler handler)
    {
        if(handler == null)
        {
            throw new ArgumentNullException("contentGetter is null");
        }

        // Rejected because Reset divides by the constrained count when working out total rows or
        // columns.
        if(m_constraintCount == 0)
        {
            throw new ArgumentException("constraint Count = 0");
        }

        m_handler = handler;
        // Needs the hierarchy ScrollRect > viewport > this content object, and needs the scrollbar
        // for the chosen axis.
        m_rectTransform = transform.GetComponent<RectTransform>();
        m_viewPort = transform.parent.GetComponent<RectTransform>();
        m_scrollRect = m_viewPort.parent.GetComponent<ScrollRect>();

        if(m_axis == Axis.Vertical)
        {
            m_scrollRect.verticalScrollbar.onValueChanged.AddListener((v) => {
                SetDirty(true); });
        }
        else
        {
            m_scrollRect.horizontalScrollbar.onValueChanged.AddListener((v) => { 
                SetDirty(true); });
        }

        CalcElementCount(m_viewPort);
    }

    private void SetDirty(bool dirty)
    {
        this.m_dirty = dirty;
    }

    /// <summary>
    /// Fits one extra cell into the view so a partly scrolled line still has widgets. With a 300
    /// high view, 100 cells and 10 spacing, (300 + 100) / 110 = 3.6, which rounds up to 4 rows.
    /// </summary>
    private void CalcElementCount(RectTransform viewPort)
    {
        var vieWidth = viewPort.rect.width;
        var viewHeight = viewPort.rect.height;

        m_showRowCount = Mathf.CeilToInt((viewHeight + m_cellSize.y) / (m_cellSize.y + m_spacing.y));
        m_showColCount = Mathf.CeilToInt((vieWidth + m_cellSize.x) / (m_cellSize.x + m_spacing.x));

        if(m_axis == Axis.Vertical)
        {
            m_showColCount = m_constraintCount;
        }
        else
        {
            m_showRowCount = m_constraintCount;
        }

        m_elementCount = m_showColCount * m_showRowCount;
    }

    /// <summary>
    /// Call after Initialize, and again whenever the item count changes; any existing scroll
    /// position is kept but clamped.
    /// </summary>
    public void Reset(int contentLength, IGridWidgetHandler widHandler)
    {
        m_widgetHandler = widHandler;
        m_contentLength = contentLength;

        ResetWidgets();
        ResetElementSize();
        if(m_axis == Axis.Vertical)
        {
            // Rounds up so a partial last row counts: 10 items in 3 columns gives 4 rows.
            m_totalRow = Mathf.CeilToInt((float)m_contentLength / m_showColCount);
            CalucateVerticalContent();
            SetVerticalWidgets();
        }
        else
        {
            m_totalCol = Mathf.CeilToInt((float)m_contentLength / m_showRowCount);
            CalucateHorizontalContent();
            SetHorizontalWidgets();
        }
    }

    private void ResetWidgets()
    {
        // With fewer items than visible slots, only that many widgets are needed.
        m_usedWidCount = m_contentLength < m_elementCount ? m_contentLength : m_elementCount;
        for(var i = m_widgets.Count; i < m_usedWidCount; ++i)
        {
            var wid = m_handler.Create(transform);
            m_widgets.Add(wid);
        }

        for(var i = m_widgets.Count; i > m_usedWidCount; --i)
        {
            m_widgets[i - 1].Widget.SetActive(false);
        }

    }

    private void ResetElementSize()
    {
        // Resizes every child of the content object, not only pooled widgets.
        foreach(RectTransform trans in transform)
        {
            trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_cellSize.x);
            trans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_cellSize.y);
        }
    }

    /// <summary>
    /// Scrolls so that the given fractional row or column sits at the top or left edge, either at
    /// once or as a DOTween tween when duration is non-zero.
    /// </summary>
    public void ValueTo(float value, float duration)
    {
        float temp;
        if(m_axis == Axis.Vertical)
        {
            // Turns the current offset back into a row value, so a request for where the grid
            // already is does nothing.
            temp = (m_rectTransform.localPosition.y - m_top - m_currentRow * m_spacing.y) / m_cellSize.y;
        }
        else
        {
            temp = (-m_rectTransform.localPosition.x - m_left - m_currentCol * m_spacing.x) / m_cellSize.x;
        }

        if(Mathf.Approximately(temp, value))
        {
            return;
        }

        var setValue = GetValue(value);
        if(duration == 0)
        {
            m_rectTransform.localPosition = setValue;
        }    
        else
        {
            DOTween.To(()=> { return m_rectTransform.localPosition; }, 
                v => { m_rectTransform.localPosition = v; }, 
                setValue, 
                duration);
        }
    }

    /// <summary>
    /// A value of 0 gives the start. Past the last full-view line it gives the content's end.
    /// Otherwise it adds one spacing per whole line passed: value 2.5, top 0, cell 100 and spacing
    /// 10 give 250 + 20 = 270.
    /// </summary>
    private Vector3 GetValue(float value)
    {
        if(m_axis == Axis.Vertical)
        {
            float temp = 0.0f;
            if(value != 0)
            {
                var maxRow = m_totalRow - m_showRowCount + 1;
                if(value > maxRow)
                {
                    temp = m_rectTransform.rect.height - m_viewPort.rect.height;
                }
                else
                {
                    temp = m_top + m_cellSize.y * value + m_spacing.y * Mathf.FloorToInt(value);
                }
            }

            return new Vector3(m_rectTransform.localPosition.x, temp);
        }
        else
        {
            float temp = 0.0f;
            if(value != 0)
            {
                var maxCol = m_totalCol - m_showColCount + 1;
                if(value > maxCol)
                {
                    temp = m_rectTransform.rect.width - m_viewPort.rect.width;
                }
                else
                {
                    temp = m_left + m_cellSize.x * value + m_spacing.x * Mathf.FloorToInt(value);
                }
            }
            // Negated because horizontal content moves left as it scrolls forward.
            return new Vector3(-temp, m_rectTransform.localPosition.y);
        }
    }

    private void CalucateVerticalContent()
    {
        // Spacing sits between rows only, so one is subtracted. 4 rows of 100 with spacing 10 and
        // padding 5 + 5 give 440 - 10 + 10 = 440. With no rows the result can be negative, so it
        // is clamped to 0.
        var height = m_totalRow * (m_cellSize.y + m_spacing.y) - m_spacing.y + m_top + m_bottom;
        height = height < 0 ? 0 : height;
        m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        var width = m_constraintCount * (m_cellSize.x + m_spacing.x) - m_spacing.x + m_left + m_right;
        m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    private void SetVerticalWidgets()
    {
        // Keeps the first row within [0, totalRow - visible rows] so that shrinking content does
        // not leave the view past its end, then rebinds a full window.
        var currentRow = m_totalRow - m_showRowCount;
        currentRow = currentRow < m_currentRow ? currentRow : m_currentRow;
        currentRow = currentRow < 0 ? 0 : currentRow;
        m_currentRow = currentRow;
        ResetVerticalWidgets(m_currentRow, m_showRowCount);
    }

    private void SetLayoutVertical()
    {
        // Adding one spacing before the floor divides by the row pitch: y 230, top 0, spacing 10
        // and cell 100 give 240 / 110, which floors to row 2.
        var row = Mathf.FloorToInt((m_rectTransform.localPosition.y - m_top + m_spacing.y)
            / (m_cellSize.y + m_spacing.y));

        row = row < 0 ? 0 : row > m_totalRow ? m_totalRow : row;

        var move = row - m_currentRow;

        if(move == 0)
        {
            return;
        }

        // Must run before m_currentRow is updated, since GetTargetRow uses the old first row.
        ResetVerticalWidgets(row, move);
        m_currentRow = row;
    }

    private void ResetVerticalWidgets(int currentRow, int moveRow)
    {
        var dir = moveRow > 0 ? 1 : -1;

        // A jump smaller than the window rebinds only the rows that entered. A larger jump, or the
        // full refill from SetVerticalWidgets, rebinds every row from currentRow.
        var moveFlg = (Mathf.Abs(moveRow) < m_showRowCount);

        var tarRow = (Mathf.Abs(moveRow) < m_showRowCount) ? Mathf.Abs(moveRow) : m_showRowCount;
        for(var moveIdx = 0; moveIdx < tarRow; ++moveIdx)
        {
            var targetRow = GetTargetRow(currentRow, moveIdx, dir, moveFlg);
            
            for(var col = 0; col < m_showColCount; ++col)
            {
                // Row modulo the visible count picks the slot of the row that just left: with 4
                // visible rows, row 6 reuses row 2's widgets.
                var widIdx = col + targetRow % m_showRowCount * m_showColCount;
                var contentIdx = col + targetRow * m_showColCount;
                // Slots past the content end are hidden. Reaching a slot beyond the pool ends the
                // whole pass, since later slots don't exist either.
                if(contentIdx < 0 || contentIdx >= m_contentLength)
                {
                    if(widIdx < m_usedWidCount)
                    {
                        m_widgets[widIdx].Widget.SetActive(false);
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }
                m_widgets[widIdx].Reset(m_handler.GetContent(contentIdx), m_widgetHandler);
                m_widgets[widIdx].Widget.transform.localPosition = (Vector3)GetPosition(col, targetRow);
                m_widgets[widIdx].Widget.SetActive(true);
            }
        }
    }

    /// <summary>
    /// When scrolling forward it returns the rows just past the old window's end: old first row 2,
    /// 4 visible, step 0 gives row 6. Backward it gives old - step - 1, so from row 5 it gives rows
    /// 4 and then 3.
    /// </summary>
    private int GetTargetRow(int currentRow, int row, int dir, bool move)
    {
        if(move)
        {
            var tempRow = dir > 0 ? m_currentRow + row : m_currentRow + m_showRowCount - row - 1;
            return tempRow + m_showRowCount * dir;
        }
        return currentRow + row;
    }

    private void CalucateHorizontalContent()
    {
        var width = m_totalCol * (m_cellSize.x + m_spacing.x) - m_spacing.x + m_left + m_right;
        width = width < 0 ? 0 : width;
        m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        var height = m_constraintCount * (m_cellSize.y + m_spacing.y) - m_spacing.y + m_top + m_bottom;
        m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    /// <summary>
    /// Horizontal counterpart of SetVerticalWidgets: it clamps the first column, then fills every
    /// visible column.
    /// </summary>
    private void SetHorizontalWidgets()
    {
        var currentCol = m_totalCol - m_showColCount;
        currentCol = currentCol < m_currentCol ? currentCol : m_currentCol;
        currentCol = currentCol < 0 ? 0 : currentCol;
        m_currentCol = currentCol;
        ResetHorizontalWidgets(m_currentCol, m_showColCount);
    }

    private void SetLayoutHorizontal()
    {
        // Content x is negated because it moves left as the view scrolls right.
        var col = Mathf.FloorToInt((-m_rectTransform.localPosition.x - m_left + m_spacing.x)
            / (m_cellSize.x + m_spacing.x));

        col = col < 0 ? 0 : col > m_totalCol ? m_totalCol : col;

        var move = col - m_currentCol;

        if(move == 0)
        {
            return;
        }

        ResetHorizontalWidgets(col, move);
        m_currentCol = col;
    }

    private void ResetHorizontalWidgets(int currentCol, int moveCol)
    {
        var dir = moveCol > 0 ? 1 : -1;

        var moveFlg = (Mathf.Abs(moveCol) < m_showColCount);

        var tarCol = (Mathf.Abs(moveCol) < m_showColCount) ? Mathf.Abs(moveCol) : m_showColCount;
        for(var moveIdx = 0; moveIdx < tarCol; ++moveIdx)
        {
            var targetCol = GetTargetCol(currentCol, moveIdx, dir, moveFlg);
            for(var row = 0; row < m_showRowCount; ++row)
            {
                // Slots are grouped by column here, so a column's row cells share one pool block.
                var widIdx = row + targetCol % m_showColCount * m_showRowCount;
                var contentIdx = row + targetCol * m_showRowCount;
                if(contentIdx < 0 || contentIdx >= m_contentLength)
                {
                    if(widIdx < m_usedWidCount)
                    {
                        m_widgets[widIdx].Widget.SetActive(false);
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }

                m_widgets[widIdx].Reset(m_handler.GetContent(contentIdx), m_widgetHandler);
                m_widgets[widIdx].Widget.transform.localPosition = (Vector3)GetPosition(targetCol, row);
                m_widgets[widIdx].Widget.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Mirrors GetTargetRow for columns, using the old first column stored in m_currentCol.
    /// </summary>
    private int GetTargetCol(int currentCol, int col, int dir, bool move)
    {
        if(move)
        {
            var tempRow = dir > 0 ? m_currentCol + col : m_currentCol + m_showColCount - col - 1;
            return tempRow + m_showColCount * dir;
        }
        return currentCol + col;
    }

    /// <summary>
    /// Runs after the ScrollRect has moved the content this frame, so the position read matches
    /// what is shown.
    /// </summary>
    void LateUpdate()
    {
        if(!m_dirty)
        {
            return;
        }

        if(m_axis == Axis.Vertical)
        {
            SetLayoutVertical();
        }
        else
        {
            SetLayoutHorizontal();
        }

        SetDirty(false);
    }

    /// <summary>
    /// Returns a cell's centre under top-left anchoring, with y growing downward: column 1 with
    /// cell 100, spacing 10 and left 5 gives x = 110 + 50 + 5 = 165.
    /// </summary>
    private Vector2 GetPosition(int tarCol, int tarRow)
    {
        var x = tarCol * (m_cellSize.x + m_spacing.x) + m_cellSize.x * 0.5f;
        var y = tarRow * (m_cellSize.y + m_spacing.y) + m_cellSize.y * 0.5f;
        Vector2 result = new Vector2(x + m_left, -(y + m_top));
        return result;
    }
}
