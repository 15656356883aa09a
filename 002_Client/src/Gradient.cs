/*
 * A UI mesh effect that recolors vertices with a linear blend between a start color and an end
 * color. In Global mode it measures the extent of the whole mesh and spreads one gradient across
 * it, while in Local mode each four-vertex quad gets its own gradient across its own bounds.
 * Vertical gradients put the end color at the bottom and the start color at the top, and
 * horizontal ones put the start color at the left and the end color at the right. The blend factor
 * is the normalized position minus m_offset, and Color32.Lerp clamps it to 0..1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    public Mode m_mode = Mode.Global;
    public enum Mode
    {
        Global,
        Local,
    }

    [SerializeField]
    public Movement m_movement = Movement.Vertical;
    public enum Movement
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// Shifts the blend. With offset 0.25, a vertex halfway along gets t = 0.5 - 0.25 = 0.25, and
    /// the bottom quarter of a vertical gradient stays pure end color.
    /// </summary>
    [SerializeField]
    [Range(-1.5f, 1.5f)]
    public float m_offset = 0f;

    [SerializeField]
    private Color32 m_startColor = Color.white;

    [SerializeField]
    private Color32 m_endColor = Color.black;
    public override void ModifyMesh(VertexHelper helper)
    {
        if (!IsActive() || helper.currentVertCount == 0)
            return;

        // The triangle stream repeats corners, six vertices per quad. The Global branches use it
        // only to find the mesh bounds, then recolor the helper's own vertices, which are stored
        // four per quad.
        List<UIVertex> verts = new List<UIVertex>();
        helper.GetUIVertexStream(verts);

        int count = verts.Count;
        if (m_mode == Mode.Global)
        {

            switch (m_movement)
            {
                case Movement.Vertical:
                    //1.Traverse all orthogonal coordinates
                    float bottomY = verts[0].position.y;
                    float topY = verts[0].position.y;
                    float quadTopY = verts[0].position.y;
                    float quadBottomY = verts[0].position.y;
                    // In each six-vertex group, the first vertex gives the quad's top and the
                    // third gives its bottom. For example, quads spanning y 0..20 and 30..50 give
                    // bottomY 0 and topY 50.
                    for (int i = 0; i < count; i += 6)
                    {
                        quadTopY = verts[i].position.y;
                        quadBottomY = verts[i + 2].position.y;
                        if (quadTopY > topY)
                        {
                            topY = quadTopY;
                        }
                        if (quadBottomY < bottomY)
                        {
                            bottomY = quadBottomY;
                        }
                    }
                    //2.Get Y range
                    float range = 1 / (topY - bottomY);

                    //3.SET COLOR
                    UIVertex vertex = new UIVertex();
                    // Here t = (y - bottomY) / (topY - bottomY) - offset. With bounds 0..50 and no
                    // offset, a vertex at y 40 gets t 0.8, which is 80% of the way from the end
                    // color to the start color.
                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertex, i);
                        vertex.color = Color32.Lerp(m_endColor, m_startColor,
                                                    (vertex.position.y - bottomY) * range - m_offset);
                        helper.SetUIVertex(vertex, i);
                    }
                    break;
                case Movement.Horizontal:
                    //1.Traverse all orthogonal coordinates
                    float leftX1 = verts[0].position.x;
                    float rightX1 = verts[0].position.x;
                    float quadLeftX = verts[0].position.x;
                    float quadRightX = verts[0].position.x;
                    // Same scan on x: the first vertex of each group is taken as the left edge and
                    // the second as the right edge.
                    for (int i = 0; i < count; i += 6)
                    {
                        quadLeftX = verts[i].position.x;
                        quadRightX = verts[i + 1].position.x;
                        if (quadRightX > rightX1)
                        {
                            rightX1 = quadRightX;
                        }
                        if (quadLeftX < leftX1)
                        {
                            leftX1 = quadLeftX;
                        }
                    }
                    //2.Get X range
                    float range1 = 1 / (rightX1 - leftX1);

                    //3.SET COLOR
                    UIVertex vertex1 = new UIVertex();
                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertex1, i);
                        vertex1.color = Color32.Lerp(m_startColor, m_endColor, (vertex1.position.x - leftX1) * range1 - m_offset);
                        helper.SetUIVertex(vertex1, i);
                    }
                    break;
                default:
                    break;
            }
        }
        else if (m_mode == Mode.Local)
        {
            switch (m_movement)
            {
                case Movement.Vertical:
                    // Steps through the helper in blocks of four vertices. Vertex 0 of a block is
                    // read as its top and vertex 2 as its bottom, so every quad blends fully from
                    // one color to the other on its own.
                    int branch = 0;
                    float shang;
                    float xia;
                    UIVertex vertex2 = new UIVertex();
                    while (branch < helper.currentVertCount)
                    {
                        helper.PopulateUIVertex(ref vertex2, branch);
                        shang = vertex2.position.y;
                        helper.PopulateUIVertex(ref vertex2, branch + 2);
                        xia = vertex2.position.y;

                        //计算y的波动范围,也可以是（max  -  min）/每个单位间距
                        float deviation = 1 / (shang - xia);

                        for (int j = 0; j < 4; j++)
                        {
                            helper.PopulateUIVertex(ref vertex2, j + branch);
                            vertex2.color = Color32.Lerp(m_endColor, m_startColor, (vertex2.position.y - xia) * deviation - m_offset);
                            helper.SetUIVertex(vertex2, j + branch);
                        }
                        branch += 4;
                    }
                    break;
                case Movement.Horizontal:
                    int branch2 = 0;
                    float leftX;
                    float rightX;
                    UIVertex vertex3 = new UIVertex();
                    while (branch2 < helper.currentVertCount)
                    {
                        // For horizontal blocks, vertex 0 is the left edge and vertex 1 the right
                        // edge; e.g. a quad from x 10 to 30 gives a vertex at x 20 t = 0.5.
                        helper.PopulateUIVertex(ref vertex3, branch2);
                        leftX = vertex3.position.x;
                        helper.PopulateUIVertex(ref vertex3, branch2 + 1);
                        rightX = vertex3.position.x;

                        //计算x的波动范围,也可以是（max  -  min）/每个单位间距
                        float deviation = 1 / (rightX - leftX);

                        for (int j = 0; j < 4; j++)
                        {
                            helper.PopulateUIVertex(ref vertex3, j + branch2);
                            vertex3.color = Color32.Lerp(m_startColor, m_endColor,
                                                        (vertex3.position.x - leftX) * deviation - m_offset);
                            helper.SetUIVertex(vertex3, j + branch2);
                        }
                        branch2 += 4;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Setting either color does not itself request a mesh rebuild, so the new value shows once the
    /// graphic's vertices are next rebuilt.
    /// </summary>
    public Color32 StartColor
    {
        get
        {
            return m_startColor;
        }

        set
        {
            m_startColor = value;
        }
    }

    public Color32 EndColor
    {
        get
        {
            return m_endColor;
        }

        set
        {
            m_endColor = value;
        }
    }
}
