/*
 * A Text that spreads the glyphs on each line apart by a spacing proportional to font size. On
 * every mesh build, PrefabData walks the text line by line and skips characters that belong to
 * rich-text tags. For each visible character it records the quad index in the generated mesh, the
 * position among the line's visible characters and the line's visible length. ModifyMesh then
 * shifts each recorded quad sideways according to the horizontal alignment and forces its alpha to
 * the component color's alpha. preferredWidth adds the widest line's extra spacing so that layout
 * reserves room for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LetterSpacingText : Text
{
    [SerializeField]
    private float m_spacing;


    private int m_maxLineLength;

    /// <summary>
    /// Tag patterns for color, size, bold and italic. In each pattern the last capture group is the
    /// tagged content, which SetData relies on.
    /// </summary>
    private readonly Regex[] s_regex = new Regex[]
    {
        new Regex(@"<color=(.+?)>(.+?)</color>",RegexOptions.Singleline),
        new Regex(@"<size=(.+?)>(.+?)</size>",RegexOptions.Singleline),
        new Regex(@"<b>(.+?)</b>",RegexOptions.Singleline),
        new Regex(@"<i>(.+?)</i>",RegexOptions.Singleline)
    };

    private enum Alignment
    {
        Left,
        Middle,
        Right,
    }

    /// <summary>
    /// Horizontal shift for one visible character. Index is its quad in the vertex stream,
    /// m_currentIndexOffset is its position among the line's visible characters, and m_length is
    /// the line's visible count.
    /// </summary>
    private class VertexInfo
    {
        int m_index;
        float m_letterOffset;
        float m_currentIndexOffset;
        float m_length;

        public int Index { get { return m_index; } }

        public VertexInfo(int index, int length, float letterOffset, float currentIndexOffset)
        {
            m_index = index;
            m_letterOffset = letterOffset;
            m_currentIndexOffset = currentIndexOffset;
            m_length = length;
        }
        /// <summary>
        /// With 5 visible characters and a 2-unit offset, the character at position 3 moves +6 for
        /// Left, (3 - 2) * 2 = +2 for Middle, and (3 + 1 - 5) * 2 = -2 for Right. So Left keeps the
        /// first glyph in place, Right keeps the last and Middle keeps the center.
        /// </summary>
        public Vector3 GetPos(Alignment alignment)
        {
            switch (alignment)
            {

                case Alignment.Left:
                    return Vector3.right * m_currentIndexOffset * m_letterOffset;
                case Alignment.Middle:
                    float midLen = (m_length - 1) * 0.5f;
                    return Vector3.right * (m_currentIndexOffset - midLen) * m_letterOffset;
                case Alignment.Right:
                    float currentIndex = (m_currentIndexOffset + 1 - m_length);
                    return Vector3.right * currentIndex * m_letterOffset;
                default:
                    throw new ArgumentException(string.Format("Unknown {0}", alignment));
            }
        }
    }

    //第一个是文本开始位置，第二个是消耗长度，第三个是当前下标;
    private List<VertexInfo> m_vertexInfo = new List<VertexInfo>();

    /// <summary>
    /// The character ranges of one tag match that are markup rather than content: the opening tag
    /// and the closing tag, both end-exclusive.
    /// </summary>
    private class RegexData
    {
        int m_frontMinIndex;
        int m_frontMaxIndex;

        int m_afterMinIndex;
        int m_afterMaxIndex;
        public RegexData(int fMinIndex, int fMaxIndex, int aMinIndex, int aMaxIndex)
        {
            m_frontMinIndex = fMinIndex;
            m_frontMaxIndex = fMaxIndex;
            m_afterMinIndex = aMinIndex;
            m_afterMaxIndex = aMaxIndex;
        }
        public override string ToString()
        {
            return string.Format("{0},{1}.....{2}, {3}", m_frontMinIndex, m_frontMaxIndex, m_afterMinIndex, m_afterMaxIndex);
        }
        public bool CheckRange(int charIdx)
        {
            return charIdx >= m_frontMinIndex && charIdx < m_frontMaxIndex ||
                charIdx >= m_afterMinIndex && charIdx < m_afterMaxIndex;
        }
    }

    private RegexData SetData(Match match)
    {
        //最后一个捕获组，就是<b>(.+?)</b>处理过的 正则表达式
        var group = match.Groups[match.Groups.Count - 1];
        int minIndex = group.Index;
        int maxIndex = group.Index + group.Length;

        // For "<b>hi</b>" at index 0, the content group is at 3 with length 2. That gives ranges
        // 0..3 and 5..9, so only the two letters count as visible.
        return new RegexData(match.Index, minIndex, maxIndex, match.Index + match.Length);
    }

    public override void SetAllDirty()
    {
        base.SetAllDirty();
    }

    /// <summary>
    /// 预解析信息
    /// </summary>
    private void PrefabData()
    {
        string[] modifiedText = text.Split('\n');
        float letterOffset = PosOffset;
        int currentIndexOffset = 0;
        m_vertexInfo = new List<VertexInfo>();

        List<RegexData> colorStrIndex = new List<RegexData>();
        if(supportRichText)
        {
            // The matches run on the text with newlines removed, so their indices line up with
            // currentIndex, which advances by each line's length without its newline.
            string tmpStr = text.Replace("\n", string.Empty);
            for (int i = 0; i < s_regex.Length; i++)
            {
                foreach (Match match in s_regex[i].Matches(tmpStr))
                {
                    colorStrIndex.Add(SetData(match));
                }
            }
        }

        int currentIndex = 0;
        //表示字 字数
        int textLengthPos = 0;
        m_maxLineLength = 0;
        for (int i = 0; i < modifiedText.Length; i++)
        {
            string lineStr = modifiedText[i];

            int richLen = 0;
            bool isRich = false;

            List<int[]> richVertexInfo = new List<int[]>();

            // currentIndexOffset counts every character, tags included, to track the quad index.
            // Tag characters advance it and richLen but get no entry of their own.
            for (int k = 0; k < lineStr.Length; ++k)
            {
                for (int j = 0; j < colorStrIndex.Count; j++)
                {
                    if (colorStrIndex[j].CheckRange(k + currentIndex))
                    {
                        richLen++;
                        currentIndexOffset++;
                        isRich = true;
                        break;
                    }
                }
                if (isRich)
                {
                    isRich = false; continue;
                }


                textLengthPos++;
                richVertexInfo.Add(new int[] { k, richLen, currentIndexOffset });
                currentIndexOffset++;
            }
            //设置信息
            for (int k = 0; k < richVertexInfo.Count; k++)
            {
                // k - richLen is the character's position among the visible characters, because
                // the tag characters seen earlier in this line are subtracted.
                int tmpIdx = (richVertexInfo[k][0] - richVertexInfo[k][1]);
                m_vertexInfo.Add(new VertexInfo(richVertexInfo[k][2], textLengthPos, letterOffset, tmpIdx));
            }
            //得出顶点数量
            if (m_maxLineLength < textLengthPos)
                m_maxLineLength = textLengthPos;

            textLengthPos = 0;
            //表示一个顶点，本身也需要有索引位置;
            currentIndexOffset++;
            currentIndex += lineStr.Length;
        }
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        base.OnPopulateMesh(toFill);
        ModifyMesh(toFill);
    }
    
    public void ModifyMesh(VertexHelper vertexHelper)
    {
        if (!IsActive())
            return;

        PrefabData();

        Alignment alignment = Alignment.Left;
        // Only the horizontal part of the anchor matters; the upper, middle and lower rows map
        // alike.
        switch (this.alignment)
        {
            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                alignment = Alignment.Left;
                break;
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                alignment = Alignment.Middle;
                break;
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                alignment = Alignment.Right;
                break;
        }
        List<UIVertex> verts = new List<UIVertex>();
        vertexHelper.GetUIVertexStream(verts);


        // Every shifted vertex gets this alpha in place of its own and keeps its RGB; for example,
        // color.a 0.5 gives 127.
        byte tmpAlpha = (byte)(this.color.a * 255);
        for (int i = 0; i < m_vertexInfo.Count; i++)
        {
            int tmpIdx = m_vertexInfo[i].Index;

            // Quad n of the triangle stream occupies vertices 6n to 6n+5.
            int idx_0 = (tmpIdx * 6 + 0);
            int idx_1 = (tmpIdx * 6 + 1);
            int idx_2 = (tmpIdx * 6 + 2);
            int idx_3 = (tmpIdx * 6 + 3);
            int idx_4 = (tmpIdx * 6 + 4);
            int idx_5 = (tmpIdx * 6 + 5);

            // Stops at the first character whose quad lies past the end of the stream, which also
            // skips every later character.
            if (idx_3 > verts.Count - 1)
                break;

            UIVertex uiVertex_0 = verts[idx_0];
            UIVertex uiVertex_1 = verts[idx_1];
            UIVertex uiVertex_2 = verts[idx_2];
            UIVertex uiVertex_3 = verts[idx_3];
            UIVertex uiVertex_4 = verts[idx_4];
            UIVertex uiVertex_5 = verts[idx_5];

            Vector3 pos = m_vertexInfo[i].GetPos(alignment);

            uiVertex_0.position += pos;
            uiVertex_1.position += pos;
            uiVertex_2.position += pos;
            uiVertex_3.position += pos;
            uiVertex_4.position += pos;
            uiVertex_5.position += pos;

            uiVertex_0.color = new Color32(uiVertex_0.color.r, uiVertex_0.color.g, uiVertex_0.color.b, tmpAlpha);
            uiVertex_1.color = new Color32(uiVertex_1.color.r, uiVertex_1.color.g, uiVertex_1.color.b, tmpAlpha);
            uiVertex_2.color = new Color32(uiVertex_2.color.r, uiVertex_2.color.g, uiVertex_2.color.b, tmpAlpha);
            uiVertex_3.color = new Color32(uiVertex_3.color.r, uiVertex_3.color.g, uiVertex_3.color.b, tmpAlpha);
            uiVertex_4.color = new Color32(uiVertex_4.color.r, uiVertex_4.color.g, uiVertex_4.color.b, tmpAlpha);
            uiVertex_5.color = new Color32(uiVertex_5.color.r, uiVertex_5.color.g, uiVertex_5.color.b, tmpAlpha);


            verts[idx_0] = uiVertex_0;
            verts[idx_1] = uiVertex_1;
            verts[idx_2] = uiVertex_2;
            verts[idx_3] = uiVertex_3;
            verts[idx_4] = uiVertex_4;
            verts[idx_5] = uiVertex_5;

        }
        vertexHelper.AddUIVertexTriangleStream(verts);
    }

    public override float preferredWidth
    {
        get
        {
            // m_maxLineLength comes from the last PrefabData run, so the width reflects the most
            // recent mesh build. A line of n characters has n - 1 gaps.
            return base.preferredWidth + Mathf.Max(m_maxLineLength - 1, 0) * PosOffset;
        }
    }

    private float PosOffset
    {
        get
        {
            // Spacing is measured in hundredths of the font size: spacing 10 at size 30 gives 3
            // units per gap.
            return m_spacing * this.fontSize / 100;
        }
    }

}
