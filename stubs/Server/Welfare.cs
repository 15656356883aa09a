// Part of the server stand-in (see GameServer.cs): what the game's operators do to accounts
// (system mails, also typed into the server's console; changes to an account's saved state) and
// the achievements a player's history reaches, granted as the real server would after the battles
// that reach them.
namespace StubServer
{
    using System;
    using System.IO;
    using System.Linq;
    using DevCommon.Message.Email;
    using DevCommon.Snake.Config;
    using DevCommon.Snake.User;

    public partial class GameServer
    {
        /// <summary>Sends a system mail to an account (a reward id of 0: a mail without reward).</summary>
        public void SendMail(string account, string title, string content, uint rewardId, uint rewardCount)
        {
            lock (m_lock)
            {
                var p = m_accounts[account];
                p.Mails.Add(new EmailMessage
                {
                    Id = ++m_lastMailId,
                    UserId = p.Entry.UserId,
                    Title = title,
                    Content = content,
                    RewardId = rewardId,
                    RewardCount = rewardCount,
                    NowMisllesecond = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds,
                    LimitDay = 30,
                });
            }
        }

        /// <summary>
        /// The operator's console: answers each line of input until it ends.
        /// "mail|to|title|text[|reward id[|count]]" sends a system mail to an account, or to every
        /// account when to is "*"; the reward is a drop item of the data config, 1 of it unless a count is given.
        /// </summary>
        public void RunConsole(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length > 0) output.WriteLine(Command(line.Trim()));
            }
        }

        private string Command(string line)
        {
            var f = line.Split('|');
            if (f[0] != "mail" || f.Length < 4 || f.Length > 6) return "usage: mail|<account or *>|<title>|<text>[|<reward id>[|<count>]]";
            uint rewardId = 0, count = 0;
            if (f.Length > 4 && (!uint.TryParse(f[4], out rewardId) || !DataConfig.Instance.DropItemTemplate.ElementDict.ContainsKey(rewardId)))
                return "no reward " + f[4] + " in the data config";
            if (f.Length > 4) count = 1;
            if (f.Length > 5 && (!uint.TryParse(f[5], out count) || count == 0)) return "no count " + f[5];
            string[] to;
            lock (m_lock) to = f[1] == "*" ? m_accounts.Keys.ToArray() : m_accounts.ContainsKey(f[1]) ? new[] { f[1] } : new string[0];
            if (to.Length == 0 && f[1] != "*") return "no account " + f[1];
            foreach (var account in to) SendMail(account, f[2], f[3], rewardId, count);
            return "mail sent to " + to.Length + " account(s)";
        }

        /// <summary>Changes an account's saved state, as an operator would.</summary>
        public void Alter(string account, Action<UserEntry> change)
        {
            lock (m_lock) change(m_accounts[account].Entry);
        }

        /// <summary>Records each achievement whose condition the player's history has reached.</summary>
        private static void GrantReached(UserEntry e)
        {
            if (!DataLoaded) return;
            foreach (var t in DataConfig.Instance.AchievementTemplate.TElements)
            {
                var field = typeof(UserEntry.HistoryData).GetField(t.Type.ToString());
                if (field == null || e.OwnedAchievementData.ContainsKey(t.Id)) continue;
                if ((uint)field.GetValue(e.OwnedHistoryData) >= t.Condition) e.RefreshGetAchievement(t.Id);
            }
        }
    }
}
