/*
 * Owns the follow, follow-info and unfollow request logics for one user. It serves as the handler
 * for the follow and unfollow logics. After a successful follow it adds the follower id to
 * m_user.Entry.OwnedClientData.FollowerId, and after a successful unfollow it removes the id from
 * there. FollowInfoLogic takes no handler and so never calls back into this module.
 */
using DevCommon.Message.Email;
using DevCommon.Message.Follower;
using DevCommon.Message.Pay;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Net;
using DevCommon.Snake.Config.GameEntry;
using Entry;
using Module.Logic;
using ProtocolBufferSerializer;
using System.Collections.Generic;

namespace Snake.Module.Follower
{
    /// <summary>
    /// 跟随者模块
    /// </summary>
    public class FollowerModule : ModuleLogic<User>, YouFollowerLogic.IHandler, CancelFollowLogic.IHandler
    {
        /// <summary>
        /// 你的跟随者请求
        /// </summary>
        private YouFollowerLogic m_youFollowerLogic;

        /// <summary>
        /// 跟随信息请求
        /// </summary>
        private FollowInfoLogic m_followInfoLogic;

        /// <summary>
        /// 取消跟随者请求
        /// </summary>
        private CancelFollowLogic m_cancelFollowLogic;

        public FollowerModule(User user) : base(user)
        {
            m_youFollowerLogic = new YouFollowerLogic(user, this);
            m_followInfoLogic = new FollowInfoLogic(user);
            m_cancelFollowLogic = new CancelFollowLogic(user, this);
        }

        void YouFollowerLogic.IHandler.OnFollower(uint followerId)
        {
            // Adds the id with no check for whether it is already present.
            m_user.Entry.OwnedClientData.FollowerId.Add(followerId);
        }

        void CancelFollowLogic.IHandler.OnRemoveFollowId(uint id)
        {
            // Removes the id that was sent in the unfollow request.
            m_user.Entry.OwnedClientData.FollowerId.Remove(id);
        }

        public YouFollowerLogic YouFollowerLogic { get { return m_youFollowerLogic; } }

        public FollowInfoLogic FollowInfoLogic { get { return m_followInfoLogic; } }

        public CancelFollowLogic CancelFollowLogic { get { return m_cancelFollowLogic; } }
    }
}
