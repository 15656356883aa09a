/*
 * Draws a live graph of network delay with immediate-mode GL lines. A coroutine samples
 * PingLogic.NetDelayTime every 0.5 s, keeps the highest value seen, and appends a point whose
 * height scales the delay into 0–100 px. SetPointX keeps the newest 30 points and spaces them 10
 * px apart from m_baseX. OnPostRender draws the axes, two dashed guide lines and the coloured
 * polyline, and OnGUI prints the current and highest values as text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PingLineView : MonoBehaviour
{
    const float MaxPingValue = 300;
    const float MaxPingValueNum = 30;
    const float PingLineWidth = 10;
    const float PingViewHight = 100;
    const int HighV = 66;
    const int GoodV = 33;

    List<Vector3> m_linePoints = new List<Vector3>();
    private uint m_highPingValue = 0;
    private string m_pingStr;
    [SerializeField]
    private Material m_mat;
    /// <summary>
    /// Starts the graph 150 px left of screen centre; the width is read once, when the component
    /// starts.
    /// </summary>
    private float m_baseX;
    private float m_delaytime = 0.5f;

    // Use this for initialization
    void Start ()
    {
        m_baseX = Screen.width / 2 - 150;
        // A new material is created here in every case, replacing any material set in the
        // inspector.
        m_mat = new Material(Shader.Find("Sprites/Default"));
        StartCoroutine(GetPoint());
    }

    IEnumerator GetPoint()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_delaytime);
            var ping = Client.Main.Instance.User.PingLogic.NetDelayTime;
            // Keeps the running maximum. Multiplying by 1f makes Mathf.Max compare floats, and the
            // cast back to uint drops any fraction.
            m_highPingValue = (uint)Mathf.Max(ping, m_highPingValue * 1f);
            m_pingStr = ping.ToString();
            // The x value is a placeholder that SetPointX rewrites. For the height, a ping of 150
            // gives 150/300 = 0.5, so 50 px, and a ping of 450 clamps to 1, so 100 px.
            m_linePoints.Add(new Vector3(0, Mathf.Clamp01(ping / MaxPingValue) * PingViewHight));
            SetPointX();
        }
    }
    /// <summary>
    /// Unity calls OnPostRender only when this component is on a Camera's GameObject.
    /// </summary>
    void OnPostRender()
    {
        if (!m_mat)
        {
            Debug.LogError("Please Assign a material on the inspector");
            return;
        }
        if (m_linePoints.Count < 1)
            return;
        GL.PushMatrix();
        m_mat.SetPass(0);
        // The pixel matrix makes the vertices screen pixels with the origin at the bottom left, so
        // the graph spans y 0–100 from the bottom edge.
        GL.LoadPixelMatrix();
        GL.Color(Color.white);
        GL.Begin(GL.LINES);
        GL.Vertex(new Vector3(m_baseX, 0, 0));
        GL.Vertex(new Vector3(m_baseX, PingViewHight, 0));

        GL.Vertex(new Vector3(m_baseX, PingViewHight, 0));
        GL.Vertex(new Vector3(m_baseX + PingLineWidth * 2, PingViewHight, 0));

        GL.Color(Color.red);
        GL.Vertex(new Vector3(m_baseX, PingViewHight * 2 / 3, 0));
        GL.Vertex(new Vector3(m_baseX + PingLineWidth, PingViewHight * 2 / 3, 0));
        // Draws one dash per stored point, from x+10i+3 to x+10(i+1)−3. That makes 4 px dashes
        // with 6 px gaps along the red guide at two thirds of the height.
        for (var i = 0; i < m_linePoints.Count; i++)
        {
            GL.Vertex(new Vector3(m_baseX + i * PingLineWidth + 3, PingViewHight * 2 / 3, 0));
            GL.Vertex(new Vector3(m_baseX + (i + 1) * PingLineWidth - 3, PingViewHight * 2 / 3, 0));
        }
        GL.Color(Color.yellow);
        GL.Vertex(new Vector3(m_baseX, PingViewHight / 3, 0));
        GL.Vertex(new Vector3(m_baseX + PingLineWidth, PingViewHight / 3, 0));
        for (var i = 0; i < m_linePoints.Count; i++)
        {
            GL.Vertex(new Vector3(m_baseX + i * PingLineWidth + 3, PingViewHight / 3, 0));
            GL.Vertex(new Vector3(m_baseX + (i + 1) * PingLineWidth - 3, PingViewHight / 3, 0));
        }
        for (var i = 0; i < m_linePoints.Count - 1; i++)
        {
            // Compares point heights in pixels. A segment is red if either end is above 66 px (a
            // ping above 198), yellow if either end is above 33 px (a ping above 99), and green
            // otherwise.
            if (m_linePoints[i].y > HighV || m_linePoints[i + 1].y > HighV)
            {
                GL.Color(Color.red);
            }
            else if (m_linePoints[i].y > GoodV || m_linePoints[i + 1].y > GoodV)
            {
                GL.Color(Color.yellow);
            }
            else
                GL.Color(Color.green);
            GL.Vertex(m_linePoints[i]);
            GL.Vertex(m_linePoints[i + 1]);
        }
        GL.Color(Color.white);
        // ViewWidth is 300, so the right axis stands 300 px from m_baseX, past the last point at
        // 29·10 = 290 px.
        GL.Vertex(new Vector3(m_baseX + ViewWidth, 0, 0));
        GL.Vertex(new Vector3(m_baseX + ViewWidth, PingViewHight, 0));

        GL.Vertex(new Vector3(m_baseX + ViewWidth, PingViewHight, 0));
        GL.Vertex(new Vector3(m_baseX + ViewWidth - PingLineWidth * 2, PingViewHight, 0));

        GL.End();
        GL.PopMatrix();
    }

    void SetPointX()
    {
        // After trimming, point i is placed at m_baseX + 10·i. The line grows to the right until
        // there are 30 points and then scrolls left as each old point is dropped.
        while (m_linePoints.Count > MaxPingValueNum)
        {
            m_linePoints.RemoveAt(0);
        }
        var len = m_linePoints.Count;
        var baseX = m_baseX;
        for (var i = 0; i < len; i++)
        {
            m_linePoints[i] = new Vector3(baseX + i * PingLineWidth, m_linePoints[i].y);
        }
    }

    private void OnGUI()
    {
        // In GUI coordinates, which run top-down, y is Screen.height − 110. On a 1080-pixel screen
        // that is 540 + 440 − 10 = 970.
        GUI.Label(new Rect(m_baseX + PingLineWidth * 2, Screen.height / 2 + (Screen.height / 2 - PingViewHight) - PingLineWidth, 1000, 33), MaxPingValue + " Ping: " + m_pingStr + " Highest " + m_highPingValue);
    }

    float ViewWidth { get { return MaxPingValue; } }

}
