/*
 * Persists an int preference, returning the default when the key is not set.
 */
using UnityEngine;

public class IntPrefs : Prefs<int>
{
    public IntPrefs(string key, int defaultValue, params string[] param) 
        : base(key, defaultValue, param)
    { }

    public override int Value
    {
        get { return PlayerPrefs.GetInt(Key, DefaultValue); }
        set { PlayerPrefs.SetInt(Key, value); }
    }
}
