/*
 * Persists a float preference, returning the default when the key is not set.
 */
using UnityEngine;

public class FloatPrefs : Prefs<float>
{
    public FloatPrefs(string key, float defaultValue, params string[] param) 
        : base(key, defaultValue, param)
    { }

    public override float Value
    {
        get { return PlayerPrefs.GetFloat(Key, DefaultValue); }
        set { PlayerPrefs.SetFloat(Key, value); }
    }
}
