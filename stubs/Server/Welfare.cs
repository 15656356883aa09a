// Part of the server stand-in (see GameServer.cs): what the game's operators do to accounts
// (system mails, changes to an account's saved state) and the achievements a player's history
// reaches, granted as the real server would after the battles that reach them.
namespace StubServer
{
    using System;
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
