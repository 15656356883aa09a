/*
 * Persists a bool as an int preference, 1 for true and 0 for false; any other stored int reads
 * false.
 */
using UnityEngine;

public class BoolPrefs : Prefs<bool>
{
    public BoolPrefs(string key, bool defaultValue, params string[] param) 
        : base(key, defaultValue, param)
    { }

    public override bool Value
    {
        get { return PlayerPrefs.GetInt(Key, DefaultValue ? 1 : 0) == 1 ? true : false; }
        set { PlayerPrefs.SetInt(Key, value ? 1 : 0); }
    }
}
