/*
 * Sends follow requests under the YouFollow operation code. On an Ok result it passes the
 * requested follower id to its IHandler, which adds it to the user's follower list.
 */
using DevCommon.Net;
using DevCommon.Message.Follower;
using Entry;
using Module.Logic;

namespace Snake.Module.Follower
{
    public class YouFollowerLogic : NetLogic<User, YouFollowerRequestMessage, YouFollowerResultMessage>
    {
        public interface IHandler
        {
            void OnFollower(uint followerId);
        }

        /// <summary>
        /// Set in the constructor; FollowerModule implements it in this code.
        /// </summary>
        private IHandler m_handler;

        public YouFollowerLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(YouFollowerResultMessage result)
        {
        }

        protected override void SetCacheData(YouFollowerResultMessage result)
        {
            // A failed result makes no callback, so the follower list is left unchanged.
            if (result.R == YouFollowerResultMessage.Result.Ok)
                m_handler.OnFollower(result.Request.FollowerId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.YouFollow;
        }
    }
}
