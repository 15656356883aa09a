/*
 * A Unity asset, creatable from the Create menu, that holds client settings edited in the
 * inspector: server addresses and ports, backstage HTTP endpoints, a resource URL, the default
 * language, the distribution channel and camera values. Code reads these only through getters.
 * Some getters combine fields or depend on Platform, so the same asset yields different channel
 * names and resource folders on different platforms.
 */
using UnityEngine;

[CreateAssetMenu]
public class GameConfig : ScriptableObject {
    public enum Channel {
        Kp,
        RRYS,
        HL,
        PC
    }

    public enum Language {
        Zh_cn,
        En
    }

    [System.Serializable]
    public class IpConfig {
        public string Ip;
        public string ScIp;
        public int BattleServerId;
    }

    /// <summary>
    /// IpConfigs returns this array itself, so a caller that changes its elements changes the
    /// asset's data.
    /// </summary>
    [UnityEngine.SerializeField]
    private IpConfig[] m_ipConfigs;
    [UnityEngine.SerializeField]
    private string m_serverPort = string.Empty;
    [UnityEngine.SerializeField]
    private string m_loginServerApp = string.Empty;
    [UnityEngine.SerializeField]
    private string m_snakeServerApp = string.Empty;
    [UnityEngine.SerializeField]
    private string m_httpBackstageUrl = string.Empty;
    [UnityEngine.SerializeField]
    private string m_httpBackstageSnakeApi = string.Empty;
    [UnityEngine.SerializeField]
    private string m_httpBackstagePointApi = string.Empty;
    [UnityEngine.SerializeField]
    private string m_resUrl = string.Empty;
    [UnityEngine.SerializeField]
    private Language m_defaultLanguage;
    [UnityEngine.SerializeField]
    private Channel m_channel;
    [UnityEngine.SerializeField]
    private float m_cameraTweenDuration = 0.2f;
    [UnityEngine.SerializeField]
    private float m_cameraSize = 2.0f;

    public string ServerPort {
        get { return m_serverPort; }
    }

    public string LoginServerApp {
        get { return m_loginServerApp; }
    }

    public string SnakeServerApp {
        get { return m_snakeServerApp; }
    }

    public string HttpBackstageUrlSnakeAPI {
        // The two parts are joined with no separator, so any slash between the base URL and the
        // API path must already be in one of the fields.
        get { return m_httpBackstageUrl + m_httpBackstageSnakeApi; }
    }
    
    public string HttpBackstageUrlPointAPI {
        get { return m_httpBackstageUrl + m_httpBackstagePointApi; }
    }

    public float CameraTweenDuration {
        get { return m_cameraTweenDuration; }
    }

    public float CameraSize {
        get { return m_cameraSize; }
    }

    public Language DefaultLanguage {
        get { return m_defaultLanguage; }
    }

    public string CurrentChannel {
        get {
            // Non-mobile builds always report "GM"; only mobile builds return the enum name, such
            // as "Kp".
            if (false == Platform.IsMobile) {
                return "GM";
            }
            return m_channel.ToString();
        }
    }

    public string ResUrl {
        get {
            switch (Platform.PlatformStage) {
                // PC shares the Android folder, and any stage other than PC, Android or Ios
                // throws.
                case Platform.Stage.PC:
                case Platform.Stage.Android: {
                    return m_resUrl + "Android/";
                }
                case Platform.Stage.Ios: {
                    return m_resUrl + "IOS/";
                }
                default: {
                    throw new System.Exception("Unknown Platform.PlatformStage: " + Platform.PlatformStage);
                }
            }
        }
    }

    public IpConfig[] IpConfigs {
        get { return m_ipConfigs; }
    }
}
