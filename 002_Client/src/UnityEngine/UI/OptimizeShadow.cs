/*
 * A shadow effect that rebuilds a UI mesh from quads. ModifyMesh copies the triangle stream,
 * clears the helper and hands the copy to ModifyVertices, which re-adds each quad through
 * ApplyShadow. Shadow passes add offset, recolored copies, and the final pass re-adds the
 * untouched originals, so later passes draw above earlier ones. Subclasses override ModifyVertices
 * to choose the offsets. The three property setters mark the graphic's vertices dirty so that
 * changes rebuild the mesh.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// 如下的实现方式错位阴影的效果
    /// x=+-2,  y=+-2,  color=*; count=9
    /// x=0 ,y=0,       color=ori 
    /// </summary>
    [AddComponentMenu("UI/Effects/OptimizeShadow", 14)]
    public class OptimizeShadow : BaseMeshEffect
    {
        [SerializeField]
        private Color m_effectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField]
        private Vector2 m_effectDistance = new Vector2(1f, -1f);
        [SerializeField]
        private bool m_useGraphicAlpha = true;

        /// <summary>
        /// Effect color.
        /// </summary>
        public Color EffectColor
        {
            get { return m_effectColor; }
            set
            {
                m_effectColor = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }
        /// <summary>
        /// Effect distance.
        /// </summary>
        public Vector2 EffectDistance
        {
            get { return m_effectDistance; }
            set
            {
                // Each axis is clamped to ±600 first, and an unchanged value returns without
                // dirtying the mesh.
                value.x = Mathf.Clamp(value.x, -600f, 600f);
                value.y = Mathf.Clamp(value.y, -600f, 600f);
                if (m_effectDistance == value)
                    return;

                m_effectDistance = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }
        /// <summary>
        /// Should the shadow inherit the alpha from the graphic?
        /// </summary>
        public bool UseGraphicAlpha
        {
            get { return m_useGraphicAlpha; }
            set
            {
                m_useGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Reads the stream six vertices at a time and uses entries 0, 1, 2 and 4 as the quad's
        /// four distinct corners. In a shadow pass each corner moves by (x, y) and takes color.
        /// With UseGraphicAlpha, its alpha becomes the color alpha times the vertex alpha over 255;
        /// for example, 128 and 128 give 64.
        /// </summary>
        protected void ApplyShadow(List<UIVertex> verts, VertexHelper vh, bool isOrigin, Color32 color, int start, int end, float x, float y)
        {
            UIVertex[] quads = new UIVertex[4];

            if (!isOrigin)
            {
                for (var i = 0; i < end; i += 6)
                {
                    quads[0] = verts[i];
                    quads[1] = verts[i + 1];
                    quads[2] = verts[i + 2];
                    quads[3] = verts[i + 4];

                    for (int j = 0; j < 4; ++j)
                    {
                        var pos = quads[j].position;
                        pos.x += x;
                        pos.y += y;
                        quads[j].position = pos;

                        var color0 = color;
                        if (m_useGraphicAlpha)
                            color0.a = (byte)(color.a / 255f * quads[j].color.a);
                        quads[j].color = color0;
                    }
                    vh.AddUIVertexQuad(quads);
                }
            }
            else
            {
                for (var i = 0; i < end; i += 6)
                {
                    quads[0] = verts[i];
                    quads[1] = verts[i + 1];
                    quads[2] = verts[i + 2];
                    quads[3] = verts[i + 4];
                    vh.AddUIVertexQuad(quads);
                }
            }

        }

        public virtual void ModifyVertices(List<UIVertex> verts, VertexHelper vh)
        {
            Text tt = GetComponent<Text>();
            float realX = 1;
            if (tt != null && tt.resizeTextForBestFit)
            {
                // realX scales the distance by the best-fit font size relative to
                // resizeTextMaxSize - 1, so the shadow shrinks with fitted text.
                realX = (float)tt.cachedTextGenerator.fontSizeUsedForBestFit / (tt.resizeTextMaxSize - 1);
            }

            float r = EffectDistance.x * realX;
            float b = EffectDistance.y * realX;

            var start = 0;
            var end = verts.Count;



            ApplyShadow(verts, vh, false, EffectColor, start, end, r, b);
            // The original quads go in after the shadow so that they draw above it.
            ApplyShadow(verts, vh, true, EffectColor, start, end, 0, 0);
        }
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            // Returns before Clear, so a fully transparent effect leaves the original mesh in
            // place with no shadow.
            if (EffectColor.a == 0)
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            // Clear is needed because ApplyShadow only appends quads to the helper.
            vh.Clear();

            ModifyVertices(verts, vh);


        }
    }
}
