/*
 * Parses a localization XML into a key-to-text lookup; its Localization root holds elements with
 * Item and Value attributes. The dictionary is static, so building a new table clears and replaces
 * the data every instance reads.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

class StringTable
{
    private static Dictionary<string, string> m_data = new Dictionary<string, string>();

    private static Regex regex = new Regex(@"\[(?<color>.+?)\](?<text>.+?)\[-\]", RegexOptions.IgnoreCase);

    public StringTable(string xmlString)
    {
        m_data.Clear();
        XmlDocument xDoc = new XmlDocument();
        xDoc.XmlResolver = null;
        xDoc.LoadXml(xmlString);
        XmlNode root = xDoc.SelectSingleNode("Localization");
        XmlNodeList xnl = root.ChildNodes;
        foreach (XmlNode node in xnl)
        {
            if (node is XmlElement)
            {
                XmlElement item = (XmlElement)node;
                string key = item.GetAttribute("Item");
                string value = item.GetAttribute("Value");

                // Repeats until no tag remains, so nested tags convert too; for example
                // [ff0000]Hi[-] becomes <color=#ff0000>Hi</color>.
                while (regex.IsMatch(value))
                {
                    value = regex.Replace(value, "<color=#${color}>${text}</color>");
                }

                // A repeated Item key stops parsing with an exception.
                if (m_data.ContainsKey(key))
                {
                    throw new System.ArgumentNullException("m_datas has exist key: " + key);
                }
                m_data.Add(key, value);
            }
        }
    }

    public string this[string key]
    {
        get
        {
            string ret;
            if (m_data.TryGetValue(key, out ret))
            {
                return ret;
            }
            // A missing key throws rather than returning a fallback text.
            throw new KeyNotFoundException("Can't find key:" + key);
        }
    }
}
