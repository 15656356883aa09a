/*
 * Groups the client's stored preferences: login details, tourist mode, language, battle start time
 * and per-pair chat logs. PrefsManager creates one typed wrapper per key, and each property reads
 * or writes storage on every access, with no cached value. Chat logs are handled by
 * PrefsChatMessgae, which creates a string wrapper for each user pair on first use and keeps it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caches one StringPrefs per user pair, so repeated reads and writes reuse the same wrapper.
/// </summary>
class PrefsChatMessgae
{
    private Dictionary<string, StringPrefs> m_chatMsg = new Dictionary<string, StringPrefs>();
    /// <summary>
    /// The order of the ids matters: (1, 2) gives "chatmsg.json.1-2" and (2, 1) a different key.
    /// </summary>
    private string GetKey(int userIdA, int userIdB)
    {
        return string.Format("chatmsg.json.{0}-{1}", userIdA, userIdB);
    }
    /// <summary>
    /// An unseen pair gets a wrapper with an empty default, so a pair with no stored log reads as
    /// an empty string.
    /// </summary>
    public string Get(int userIdA, int userIdB)
    {
        StringPrefs stringPres;
        var key = GetKey(userIdA, userIdB);
        if (m_chatMsg.TryGetValue(key, out stringPres))
        {
            return stringPres.Value;
        }
        else
        {
            stringPres = new StringPrefs(key,string.Empty);
            m_chatMsg.Add(key, stringPres);
            return stringPres.Value;
        }
    }

    /// <summary>
    /// A new pair's wrapper takes the value as its default, and the value is then written to
    /// storage as well.
    /// </summary>
    public void Set(int userIdA, int userIdB,string value)
    {
        StringPrefs stringPres;
        var key = GetKey(userIdA, userIdB);
        if (!m_chatMsg.TryGetValue(key, out stringPres))
        {
            stringPres = new StringPrefs(key, value);
            m_chatMsg.Add(key, stringPres);
        }
        stringPres.Value = value;
    }

    

}

class PrefsManager
{
    public interface IHandler
    {
        uint UserId { get; }
    }
    StringPrefs m_language;
    StringPrefs m_loginAccount;
    StringPrefs m_loginPassword;
    StringPrefs m_loginUserId;
    StringPrefs m_loginMcKey;
    StringPrefs m_startBattleTime;
    BoolPrefs m_touristsMode;
    PrefsChatMessgae m_prefsChatMessgae;
    /// <summary>
    /// GameConfig must already be loaded, because the language default is read from
    /// Main.Instance.GameConfig.
    /// </summary>
    public PrefsManager(IHandler handler)
    {
        m_language = new StringPrefs("Language",
            Client.Main.Instance.GameConfig.DefaultLanguage.ToString());
        m_loginAccount = new StringPrefs("Loign.Account", string.Empty);
        m_loginPassword = new StringPrefs("Loign.Password", string.Empty);
        m_loginUserId = new StringPrefs("Loign.LoginUserId", string.Empty);
        m_loginMcKey = new StringPrefs("Loign.LoginMcKey", string.Empty);
        m_touristsMode = new BoolPrefs("Loign.TouristsMode", false);
        // The default is the current time at construction, so a read before any write returns the
        // time this manager was created.
        m_startBattleTime = new StringPrefs("Battle.StartBattleTime",System.DateTime.Now.ToString());
        m_prefsChatMessgae = new PrefsChatMessgae();
    }
    public string LoginAccount
    {
        get { return m_loginAccount.Value; }
        set { m_loginAccount.Value = value; }
    }
    public string LoginPassword
    {
        get { return m_loginPassword.Value; }
        set { m_loginPassword.Value = value; }
    }
    public string LoginUserId
    {
        get { return m_loginUserId.Value; }
        set { m_loginUserId.Value = value; }
    }
    public string LoginMcKey
    {
        get { return m_loginMcKey.Value; }
        set { m_loginMcKey.Value = value; }
    }
    public bool TouristsMode
    {
        get { return m_touristsMode.Value; }
        set { m_touristsMode.Value = value; }
    }
    public string StartBattleTime
    {
        get { return m_startBattleTime.Value; }
        set { m_startBattleTime.Value = value; }
    }

    /// <summary>
    /// The stored text must name a GameConfig.Language member, or Enum.Parse throws.
    /// </summary>
    public GameConfig.Language Language
    {
        get { return (GameConfig.Language)Enum.Parse(typeof(GameConfig.Language), m_language.Value); }
        set { m_language.Value = value.ToString(); }
    }
    public PrefsChatMessgae PrefsChatMessgae
    {
        get { return m_prefsChatMessgae; }
    }
}
