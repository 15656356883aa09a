/// <summary>
/// Typed wrapper for a single preference key with a default value; subclasses implement Value by
/// reading and writing storage under Key and falling back to DefaultValue.
/// </summary>
public abstract class Prefs<T>
{
    private string[] m_param;
    private T m_defaultValue;
    private string m_key;
    public Prefs(string key, T defaultValue, params string[] param) 
    {
        m_defaultValue = defaultValue;
        m_key = key;
        m_param = null;
    }
    
    protected string Key
    {
        get
        {
            return m_param == null ? m_key : string.Format(m_key, m_param);
        }
    }


    protected T DefaultValue
    {
        get { return m_defaultValue; }
    }

    public abstract T Value
    {
        get;
        set;
    }
}
