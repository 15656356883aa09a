/*
 * Groups the create, join and leave room logics for one user. The Start methods send a tracked
 * request with its callback. The OnExecute methods feed incoming replies to the matching logic,
 * which caches data before calling back.
 */
using Entry;
using Module.Logic;
using System;

namespace PR.Module.Room
{
	public class RoomModule : ModuleLogic<User>
	{
		/// <summary>
		/// Fully qualified because inside PR.Module.Room the name Module resolves to PR.Module, not
		/// to the top-level Module namespace.
		/// </summary>
		private global::Module.Room.CreatRoomLogic m_creatRoomLogic;
		private JoinRoomLogic m_joinRoomLogic;
		private LeaveRoomLogic m_leaveRoomLogic;

		public RoomModule(User user) : base(user)
		{
			m_creatRoomLogic = new global::Module.Room.CreatRoomLogic(user);
			m_joinRoomLogic = new JoinRoomLogic(user);
			m_leaveRoomLogic = new LeaveRoomLogic(user);
		}

		internal void OnExecuteCreatRoomResultMessage(DevCommon.Message.Room.CreatRoomResultMessage creatRoomResultMessage)
		{
			m_creatRoomLogic.OnExecuteResultMessage(creatRoomResultMessage);
		}

		internal void OnExecuteJoinRoomResultMessage(DevCommon.Message.Room.JoinRoomResultMessage joinRoomResultMessage)
		{
			m_joinRoomLogic.OnExecuteResultMessage(joinRoomResultMessage);
		}

		internal void OnExecuteLeaveRoomResultMessage(DevCommon.Message.Room.LeaveRoomResultMessage leaveRoomResultMessage)
		{
			// Runs after SetCacheData, so WhoLeaveUserId is already set; it also runs for
			// broadcasts and unmatched ids. Actors is null after a failed join, in which case there
			// is nothing to remove.
			m_leaveRoomLogic.OnExecuteResultMessage(leaveRoomResultMessage, () => m_joinRoomLogic.Actors?.RemoveAll(s => m_leaveRoomLogic.WhoLeaveUserId == s.UserId));
		}

		public void StartCreatRoomRequest(DevCommon.Message.Room.CreatRoomRequestMessage request, Action<DevCommon.Message.Room.CreatRoomResultMessage> executeResultMessage)
		{
			m_creatRoomLogic.StartRequest(request, executeResultMessage);
		}

		public void StartJoinRoomRequest(DevCommon.Message.Room.JoinRoomRequestMessage request, Action<DevCommon.Message.Room.JoinRoomResultMessage> executeResultMessage)
		{
			m_joinRoomLogic.StartRequest(request, executeResultMessage);
		}

		public void StartLeaveRoomRequest(global::DevCommon.Message.Room.LeaveRoomRequestMessage request, Action<global::DevCommon.Message.Room.LeaveRoomResultMessage> executeResultMessage)
		{
			m_leaveRoomLogic.StartRequest(request, executeResultMessage);
		}
	}
}
