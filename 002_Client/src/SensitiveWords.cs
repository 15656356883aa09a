/*
 * Loads the sensitive word list for the current language and uses it to detect or mask words in
 * text. Words are grouped under char keys. Both checks walk each character of the input and test
 * only the word lists filed under characters that occur in it.
 */
using System.Collections.Generic;
using Client;
using UnityEngine;

class SensitiveWords
{
	private const string SensitiveWordsPath = "Localization/{0}/SensitiveWords";

    /// <summary>
    /// 敏感词
    /// </summary>
    private Dictionary<char, List<string>> m_sensitiveWords;

    public SensitiveWords()
    {
		TextAsset sensitiveWords = AssetBundleHelper.LoadTextAsset(string.Format(SensitiveWordsPath, Main.Instance.PrefsManager.Language.ToString()), Main.Instance.AssetParameter);
        m_sensitiveWords = ValueHelper.ReadLine(sensitiveWords.text);
    }

    /// <summary>
    /// 判断敏感字符
    /// </summary>
    public bool Sensitived(string str, out string sensitivedStr)
    {
        foreach (char c in str)
        {
            if (m_sensitiveWords.ContainsKey(c))
            {
                foreach (string s in m_sensitiveWords[c])
                {
                    // Contains searches the whole string, not the position of c, and the first
                    // listed word found is the one returned.
                    if (str.Contains(s))
                    {
                        sensitivedStr = s;
                        return true;
                    }
                }
            }
        }

        sensitivedStr = null;
        return false;
    }

    /// <summary>
    /// 替换敏感字符
    /// </summary>
    public string ReplaceSensitived(string str)
    {
        // The loop enumerates the string as it was on entry, while the replacements and later
        // Contains checks see the updated str.
        foreach (char c in str)
        {
            if (m_sensitiveWords.ContainsKey(c))
            {
                foreach (string s in m_sensitiveWords[c])
                {
                    if (str.Contains(s))
                    {
                        str = str.Replace(s, GetX(s));
                    }
                }
            }   
        }

        return str;
    }

    /// <summary>
    /// Returns one asterisk per character, so masking keeps the text's length; an empty word gives
    /// an empty string.
    /// </summary>
    public string GetX(string s1)
    {
        string mask = string.Empty;
        for (int i = 0; i < s1.Length; ++i)
        {
            mask += "*";
        }

        return mask;
    }
    
    public Dictionary<char, List<string>> SensitiveWordsTable
    {
        get
        {
            return m_sensitiveWords;
        }
    }
}
