/*
 * Keeps a private pool of player names copied from the loaded name template and hands them out
 * without repeats. GetRandomName removes the name it returns, and RemoveName drops a name taken
 * some other way.
 */
using System.Collections.Generic;

using DevCommon.Common.Lib;
using System.Xml.Serialization;
using Common.Config;
using Xml;
using Xml.Parse;

namespace DevCommon.Snake.Config.Snake
{
    public class PlayerNameManager
    {
        List<string> m_name = new List<string>();

        public PlayerNameManager()
        {
             for(int i=0;i< DataConfig.Instance.PlayerNameTemplate.First.PlayNames .Length; i++)
            {
                m_name.Add(DataConfig.Instance.PlayerNameTemplate.First.PlayNames[i].Name);
            }
        }

        public void RemoveName(string name)
        {
            m_name.Remove(name);
        }

        public string GetRandomName()
        {
            // This throws once the pool is empty, because any index into an empty list is out of
            // range.
            string name=  m_name[FMathf.Range(0, m_name.Count)];
            m_name.Remove(name);
            return name;
        }
    }
}
