/*
 * Sends follow-info requests under the FollowInfo operation code. It takes no handler, and its
 * broadcast and cache hooks are empty, so results change no local state.
 */
using DevCommon.Message.Follower;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Snake.Module.Follower
{
    public class FollowInfoLogic : NetLogic<User, FollowInfoRequestMessage, FollowInfoResultMessage>
    {
        public FollowInfoLogic(User user) : base(user)
        {
        }

        protected override void OnReceiveBroadcastMsg(FollowInfoResultMessage result)
        {
        }

        /// <summary>
        /// Empty, so follow-info results are not cached here.
        /// </summary>
        protected override void SetCacheData(FollowInfoResultMessage result)
        {
        }

        protected override OperationCode SetOperationCode()
        {
            return OperationCode.FollowInfo;
        }
    }
}
