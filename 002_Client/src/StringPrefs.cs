/*
 * Persists a string preference, returning the default when the key is not set.
 */
using System.Text;
using UnityEngine;

public class StringPrefs : Prefs<string>
{
    public StringPrefs(string key, string defaultValue, params string[] param) 
        : base(key, defaultValue, param)
    { }

    public override string Value
    {
        get { return PlayerPrefs.GetString(Key, DefaultValue); }
        set { PlayerPrefs.SetString(Key, value); }
    }
}
