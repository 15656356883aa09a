/*
 * Draws a circle with a LineRenderer, using m_positionsNum segments and radius m_nowRadius.
 * RadiusScale multiplies the base radius and the line width by the same factor, then redraws.
 * PositionsNum also redraws; Radius only stores a value.
 */
using UnityEngine;

public class LineRendererDrawRound : MonoBehaviour
{
    [SerializeField]
    private LineRenderer m_lineRenderer;

    // 绘制圆形线条总共分割的块数
    [SerializeField]
    private int m_positionsNum = 128;

    // 圆形半径
    [SerializeField]
    private float m_radius = 26.0f;

    [SerializeField]
    private float m_nowRadius = 26.0f;

    [SerializeField]
    private float m_width = 0.2f;

    void Start()
    {
        Draw();
    }

    private void Draw()
    {
        // One extra point lets the last point land on the first and close the loop. For example,
        // 128 segments use 129 points, and i = 128 gives 360 degrees.
        m_lineRenderer.numPositions = m_positionsNum + 1;

        for (int i = 0; i < m_positionsNum + 1; i++)
        {
            // Sin drives x and Cos drives y, so the circle starts at (0, r) and runs clockwise.
            float x = Mathf.Sin(360f * i / m_positionsNum * Mathf.Deg2Rad) * m_nowRadius;
            float y = Mathf.Cos(360f * i / m_positionsNum * Mathf.Deg2Rad) * m_nowRadius;
            m_lineRenderer.SetPosition(i, new Vector3(x, y, 0));
        }
    }

    public int PositionsNum
    {
        get { return m_positionsNum; }
        set
        {
            m_positionsNum = value;
            Draw();
        }
    }

    public float Radius
    {
        get { return m_radius; }
        // Does not redraw; the new base radius only takes effect on the next RadiusScale set.
        set { m_radius = value; }
    }

    public float RadiusScale
    {
        get { return m_nowRadius; }
        set
        {
            // The getter returns this absolute radius, not the scale. Example: scale 0.5 with base
            // 26 gives radius 13 and a width multiplier of 0.1.
            m_nowRadius = value * m_radius;
            m_lineRenderer.widthMultiplier = m_width * value;
            Draw();
        }
    }
}
