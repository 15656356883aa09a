/*
 * Sends unfollow requests under the CancelFollow operation code. On an Ok result it passes the
 * follower id from the request to its IHandler, which drops that id from the user's follower list.
 */
using DevCommon.Message.Follower;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Follower
{
    public class CancelFollowLogic : NetLogic<User, CancelFollowRequestMessage, CancelFollowResultMessage>
    {
        public interface IHandler
        {
            void OnRemoveFollowId(uint id);
        }

        /// <summary>
        /// Set once by the constructor; in this code it is FollowerModule.
        /// </summary>
        private IHandler m_handler;

        public CancelFollowLogic(User user, IHandler handler) : base(user)
        {
            m_handler = handler;
        }

        protected override void OnReceiveBroadcastMsg(CancelFollowResultMessage result)
        {
        }

        protected override void SetCacheData(CancelFollowResultMessage result)
        {
            // The id comes from result.Request, so the removed id is the one that was sent.
            if (result.R == CancelFollowResultMessage.Result.Ok)
                m_handler.OnRemoveFollowId(result.Request.FollowerId);
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.CancelFollow;
        }
    }
}
