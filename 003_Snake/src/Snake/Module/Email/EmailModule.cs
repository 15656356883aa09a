/*
 * Keeps the client's copy of system emails and owns one request logic for each email operation:
 * fetch all, claim one reward, mark read, delete, and claim all rewards. Each logic gets this
 * module as its handler and calls back only after a successful result. The module then edits
 * m_allEmailMsg, the read list on m_user.Entry, or the item package. The fetch-all callback fills
 * the email list. Until it has run, removals find nothing, and claimed rewards are not added to
 * the package.
 */
using Module.Logic;
using Entry;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Message.Email;
using DevCommon.Net;
using ProtocolBufferSerializer;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Snake.Config.GameEntry;

namespace Snake.Module.Email
{
    /// <summary>
    /// 邮件模块
    /// </summary>
    public class EmailModule : ModuleLogic<User>, EmailSystemLogic.IHandler, TakenEmailSystemLogic.IHandler, ReadEmailLogic.IHandler, DeleteEmailLogic.IHandler, AllTakenEmailRewardLogic.IHandler
    {
        /// <summary>
        /// 所有邮件系统请求
        /// </summary>
        EmailSystemLogic m_emailSystemLogic;

        /// <summary>
        /// 领取邮件内容请求
        /// </summary>
        TakenEmailSystemLogic m_takenEmailSystemLogic;

        /// <summary>
        /// 所有或某条邮件标记为已读邮件请求
        /// </summary>
        ReadEmailLogic m_readEmailLogic;

        /// <summary>
        /// 删除某条邮件请求
        /// </summary>
        DeleteEmailLogic m_deleteMailLogic;

        /// <summary>
        /// 领取所有邮件的奖励请求
        /// </summary>
        AllTakenEmailRewardLogic m_allTakenEmailRewardLogic;

        /// <summary>
        /// Null until the first full fetch; RemoveEmail treats null as an empty list.
        /// </summary>
        private List<EmailMessage> m_allEmailMsg;

        public EmailModule(User user) : base(user)
        {
            m_emailSystemLogic = new EmailSystemLogic(user, this);
            m_takenEmailSystemLogic = new TakenEmailSystemLogic(user, this);
            m_readEmailLogic = new ReadEmailLogic(user, this);
            m_deleteMailLogic = new DeleteEmailLogic(user, this);
            m_allTakenEmailRewardLogic = new AllTakenEmailRewardLogic(user, this);
        }

        void TakenEmailSystemLogic.IHandler.OnRefreshEmail(uint emailId)
        {
            OnRefreshTakenReward(emailId);
        }

        /// <summary>
        /// Removing the email first supplies the reward data, so the reward is credited only if the
        /// email was still cached. For example, claiming id 9 before the first fetch adds no items.
        /// </summary>
        private void OnRefreshTakenReward(uint emailId)
        {
            EmailMessage emailMessage = RemoveEmail(emailId);

            // A RewardId of zero skips the package update entirely.
            if (emailMessage != null && emailMessage.RewardId != 0)
                m_user.Entry.RefreshDropItemInPackage(emailMessage.RewardId, emailMessage.RewardCount, true);
        }

        void EmailSystemLogic.IHandler.OnRefreshAllEmail(EmailSystemResultMessage result)
        {
            // Fresh lists replace the old ones, so entries from an earlier fetch never survive. A
            // null array in the result leaves the matching list empty.
            m_user.Entry.OwnedReadEmailData = new List<uint>();
            m_allEmailMsg = new List<EmailMessage>();

            if(result.EmailMessages != null)
                m_allEmailMsg.AddRange(result.EmailMessages);
            if(result.ReadList != null)
                m_user.Entry.OwnedReadEmailData.AddRange(result.ReadList);
        }

        void ReadEmailLogic.IHandler.OnRefreshReadEmail(uint id)
        {
            m_user.Entry.RefreshEmailReadData(id);
        }

        void DeleteEmailLogic.IHandler.OnRefreshDeleteEmail(uint id)
        {
            RemoveEmail(id);
        }

        /// <summary>
        /// Removes the first email whose Id matches and returns it, or returns null when there is
        /// no match or no list yet.
        /// </summary>
        private EmailMessage RemoveEmail(uint id)
        {
            if (m_allEmailMsg != null)
            {
                EmailMessage emailMsg = m_allEmailMsg.FirstOrDefault(s => s.Id == id);

                if (emailMsg != null)
                    m_allEmailMsg.Remove(emailMsg);

                return emailMsg;
            }
            return null;
        }

        /// <summary>
        /// EmailIds and Results are read as parallel arrays by index. With ids [5, 7] and results
        /// [Ok, not Ok], only email 5 is removed and its reward credited.
        /// </summary>
        void AllTakenEmailRewardLogic.IHandler.OnRefreshAllTakenEmailReward(AllTakenEmailRewardResultMessage result)
        {
            for (int i = 0; i < result.Request.EmailIds.Length; i++)
            {
                if (result.Results[i] == TakenRewardEmailSystemResultMessage.Result.Ok)
                    OnRefreshTakenReward(result.Request.EmailIds[i]);
            }
        }

        public EmailSystemLogic EmailSystemLogic { get { return m_emailSystemLogic; } }

        public TakenEmailSystemLogic TakenEmailSystemLogic { get { return m_takenEmailSystemLogic; } }

        public ReadEmailLogic ReadEmailLogic { get { return m_readEmailLogic; } }

        public DeleteEmailLogic DeleteEmailLogic { get { return m_deleteMailLogic; } }

        public AllTakenEmailRewardLogic AllTakenEmailRewardLogic { get { return m_allTakenEmailRewardLogic; } }
    }
}
