/*
 * Unity asset that holds the names of the audio used for battle, UI clicks, the two battle-end
 * cases, the main theme, death and rebirth. The names are edited in the Inspector and exposed to
 * code through read-only properties. Each one is an empty string until it is set.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[CreateAssetMenu]
public class AudioConfig : ScriptableObject
{
    /// <summary>
    /// The fields are private but serialized, so the Inspector can edit them while code can only
    /// read them through the properties below.
    /// </summary>
    [SerializeField]
    private string m_battleAudioName = string.Empty;
    [SerializeField]
    private string m_uiClickAudioName = string.Empty;
    [SerializeField]
    private string m_battleEndRecordAudioName = string.Empty;
    [SerializeField]
    private string m_battleEndOverAudioName = string.Empty;
    [SerializeField]
    private string m_mainAudioName = string.Empty;
    [SerializeField]
    private string m_deadAudioName = string.Empty;
    [SerializeField]
    private string m_rebornAudioName = string.Empty;

    public string BattleAudioName
    {
        get
        {
            return m_battleAudioName;
        }
    }

    public string UIClickAudioName
    {
        get
        {
            return m_uiClickAudioName;
        }
    }

    public string BattleEndRecordAudioName
    {
        get
        {
            return m_battleEndRecordAudioName;
        }
    }

    public string BattleEndOverAudioName
    {
        get
        {
            return m_battleEndOverAudioName;
        }
    }

    public string MainAudioName
    {
        get
        {
            return m_mainAudioName;
        }
    }

    public string DeadAudioName
    {
        get
        {
            return m_deadAudioName;
        }
    }

    public string RebornAudioName
    {
        get
        {
            return m_rebornAudioName;
        }
    }
}
