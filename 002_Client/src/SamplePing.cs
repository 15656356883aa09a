/*
 * A singleton that keeps measuring the round-trip time to one IP with Unity's Ping and can draw
 * the result as a GUI label. It is not a component, so OnShowUpdate and OnShowGUI must be called
 * from another object's Update and OnGUI. The constructor reads the IP from Client.Main and starts
 * the first ping.
 */
using UnityEngine;

// 宏功能：SamplePing
public class SamplePing
{
    static readonly SamplePing s_instance = new SamplePing();

    private Ping m_ping;
    private string m_ip;
    private int m_time = 0;
    private float m_startTime;
    private bool m_enableShow = false;
    private GUIStyle m_fpsGuiStyle;
    private GUIStyle m_outlineGuiStyle;
    
    private SamplePing()
    {
        m_fpsGuiStyle = new GUIStyle();
        m_fpsGuiStyle.normal.background = null;
        m_fpsGuiStyle.normal.textColor = Color.white;
        m_fpsGuiStyle.fontSize = 32;

        m_outlineGuiStyle = new GUIStyle();
        m_outlineGuiStyle.normal.background = null;
        m_outlineGuiStyle.normal.textColor = Color.red;
        m_outlineGuiStyle.fontSize = 32;

        m_ip = Client.Main.Instance.IpConfig.Ip;
        SetPing();
    }
    public static void SetIp(string ip)
    {
        s_instance.ModifyIp(ip);
    }

    public static uint NetDelay
    {
        get
        {
            // Negative readings become 0 before the cast, so they do not wrap to a huge unsigned
            // value.
            return (uint)Mathf.Max(0, s_instance.m_time);
        }
    }

    public static bool EnableShow
    {
        set
        {
            s_instance.m_enableShow = value;
            if (value)
            {
                // Resetting the timer lets the next Update pass the half-second check at once.
                s_instance.m_startTime = 0.0f;
            }
        }
        get
        {
            return s_instance.m_enableShow;
        }
    }

    public static void OnShowUpdate()
    {
        s_instance.Update();
    }

    void Update()
    {
        // At most once every half second, and only after the current ping has finished, this
        // stores its time and starts a new ping to m_ip.
        if (Time.realtimeSinceStartup - m_startTime > 0.5f)
        {
            if (m_ping != null && m_ping.isDone)
            {
				m_time = m_ping.time;
                SetPing();
                m_startTime = Time.realtimeSinceStartup;
            }
        }
    }
    //Ping.time可以直接获取到结果，ms为单位。
    //需要注意的是，域名解析需要时间，创建比较耗时,所以不可以频繁使用。
    void SetPing()
    {
        m_ping = new Ping(m_ip);
    }

    void ModifyIp(string ip)
    {
        // The new address is used only when the next ping is created, which happens after the
        // current one finishes.
        m_ip = ip;
    }
    
    public static void OnShowGUI()
    {
        s_instance.OnGUI();
    }

    void OnGUI()
    {
        if (m_ping != null)
        {
            GUILayout.Label(string.Format("Ping: {0}ms", Mathf.Max(0, m_time)), s_instance.m_outlineGuiStyle);
        }
    }

}
