using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Client;
using DevCommon.Snake.Config.GameEntry;

/// <summary>
/// Small value helpers shared by the panels: input checks and clipping, the sensitive-word table,
/// and the sprite paths and names that stand for a sex or a currency.
/// </summary>
public static class ValueHelper
{
    private const string SexSpritePath = "UI/Image/Sex/";
    private const string CurrencySpritePath = "UI/Image/SnakePreview/Currency/";

    /// <summary>
    /// A mainland mobile number: 11 digits starting with 1 and a second digit from 3 to 9.
    /// </summary>
    private static readonly Regex s_handset = new Regex(@"^1[3-9]\d{9}$");

    public static bool IsHandset(string text)
    {
        return text != null && s_handset.IsMatch(text);
    }

    /// <summary>
    /// Cuts text down to at most maxLength characters.
    /// </summary>
    public static string LimitLength(string text, uint maxLength)
    {
        if (text == null || text.Length <= maxLength)
        {
            return text;
        }
        return text.Substring(0, (int)maxLength);
    }

    /// <summary>
    /// Reads one word per line (blank lines skipped) and groups the words by their first char.
    /// </summary>
    public static Dictionary<char, List<string>> ReadLine(string text)
    {
        var words = new Dictionary<char, List<string>>();
        foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string word = line.Trim();
            if (word.Length == 0)
            {
                continue;
            }
            List<string> list;
            if (!words.TryGetValue(word[0], out list))
            {
                list = new List<string>();
                words.Add(word[0], list);
            }
            list.Add(word);
        }
        return words;
    }

    /// <summary>
    /// Sex 1 is a boy, anything else a girl (as the change-info box sends it).
    /// </summary>
    public static string GetSexSpriteName(uint sex)
    {
        return SexSpritePath + (sex == 1 ? "sexBoy" : "sexGirl");
    }

    public static string CurrencyTypeSpriteName(CurrencyType currencyType)
    {
        return CurrencySpritePath + CurrencyName(currencyType);
    }

    /// <summary>
    /// The localized name, from the string table key "Currency." plus Gold, Diamond or Ticket.
    /// </summary>
    public static string CurrencyTypeName(CurrencyType currencyType)
    {
        return Main.Instance.LocalizationSet.StringTable["Currency." + CurrencyName(currencyType)];
    }

    private static string CurrencyName(CurrencyType currencyType)
    {
        switch (currencyType)
        {
            case CurrencyType.GoldCurrency:
                return "Gold";
            case CurrencyType.DiamondCurrency:
                return "Diamond";
            case CurrencyType.TicketCurrency:
                return "Ticket";
            default:
                throw new ArgumentException("no currency: " + currencyType);
        }
    }
}
