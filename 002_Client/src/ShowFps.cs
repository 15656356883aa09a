/*
 * Measures frames per second and draws them as a label, using a private singleton driven by static
 * methods. Update must be called every frame to count frames, and OnGUI to draw. Both do nothing
 * while EnableFps is false, and enabling it restarts the measurement window.
 */
using UnityEngine;

/// <summary>
/// 显示FPS
/// </summary>
class ShowFps
{
    private const float UpdateInterval = 0.5F;
    private const float Size = 100.0F;

    private static readonly ShowFps s_instance = new ShowFps();

    /// <summary>
    /// 最后刷新时间
    /// </summary>
    private float m_lastInterval;

    private int m_frames;

    private float m_fps;

    /// <summary>
    /// Off by default, so no label is drawn until EnableFps is set.
    /// </summary>
    private bool m_enableFps = false;

    private GUIStyle m_fpsGuiStyle;

    private GUIStyle m_outlineGuiStyle;

    private ShowFps()
    {
        m_fpsGuiStyle = new GUIStyle();
        m_fpsGuiStyle.normal.background = null;
        m_fpsGuiStyle.normal.textColor = Color.white;
        m_fpsGuiStyle.fontSize = 18;

        m_outlineGuiStyle = new GUIStyle();
        m_outlineGuiStyle.normal.background = null;
        m_outlineGuiStyle.normal.textColor = Color.gray;
        m_outlineGuiStyle.fontSize = 18;
    }

    private void Initalize()
    {
        m_lastInterval = Time.realtimeSinceStartup;
        m_frames = 0;
    }

    public static void OnGUI()
    {
        if (!s_instance.m_enableFps)
        {
            return;
        }

        string text = " " + s_instance.m_fps.ToString("f2");
        GUILayout.Label("FPS: " + text, s_instance.m_outlineGuiStyle);
    }

    public static void Update()
    {
        if (!s_instance.m_enableFps)
        {
            return;
        }

        ++s_instance.m_frames;

        // Uses unscaled real time. Example: 31 frames over 0.52 s gives about 59.6 fps, and the
        // counters then restart from the current time.
        if (Time.realtimeSinceStartup > s_instance.m_lastInterval + UpdateInterval)
        {
            s_instance.m_fps = s_instance.m_frames / (Time.realtimeSinceStartup - s_instance.m_lastInterval);
            s_instance.m_frames = 0;
            s_instance.m_lastInterval = Time.realtimeSinceStartup;
        }
    }

    public static bool EnableFps
    {
        set
        {
            s_instance.m_enableFps = value;
            if (value)
            {
                // Restarting the window keeps the first reading from spanning the time the counter
                // was off.
                s_instance.Initalize();
            }
        }
        get
        {
            return s_instance.m_enableFps;
        }
    }
}
