/*
 * Two network logics for achievements: one fetches all achievement data and the other claims an
 * achievement's reward. Each is built with a user and a handler and names its operation code. Each
 * forwards a result to its handler only when the result code is Ok. Broadcast results are ignored
 * by both.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Entry
{
    class GetAllAchievementLogic : NetLogic<User, GetAllAchievementRequestMessage, GetAllAchievementResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshAchievementDatas(GetAllAchievementResultMessage result);
        }

        IHandler m_handler;
        public GetAllAchievementLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(GetAllAchievementResultMessage result)
        {

        }

        /// <summary>
        /// Hands the whole result to the handler so it can refresh achievement data; any other
        /// result code is dropped without notice.
        /// </summary>
        protected override void SetCacheData(GetAllAchievementResultMessage result)
        {
            if (result.R == GetAllAchievementResultMessage.Result.Ok)
                m_handler.OnRefreshAchievementDatas(result);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.GetAllAchievement;
        }
    }


    class TakeRewardAchievementLogic : NetLogic<User, TakeRewardAchievementRequestMessage, TakeRewardAchievementResultMessage>
    {
        public interface IHandler
        {
            void OnRefreshTakeRewardAchievement(uint id);
        }

        IHandler m_handler;
        public TakeRewardAchievementLogic(User user, IHandler handler)
            : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(TakeRewardAchievementResultMessage result)
        {

        }

        /// <summary>
        /// Reports the id from the request echoed inside the result, not from the reply body, so
        /// the handler learns which achievement's reward was taken.
        /// </summary>
        protected override void SetCacheData(TakeRewardAchievementResultMessage result)
        {
            if (result.R == TakeRewardAchievementResultMessage.Result.Ok)
                m_handler.OnRefreshTakeRewardAchievement(result.Request.AchievementId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.TakenRewardFromAchievement;
        }
    }
}
