/*
 * Leaves a room and caches which room and which user the latest leave reply named.
 */
using DevCommon.Message.Room;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace PR.Module.Room
{
	public class LeaveRoomLogic : NetLogic<User, LeaveRoomRequestMessage, LeaveRoomResultMessage>
	{
		/// <summary>离开房间的ID</summary>
		public uint? RoomId { get; set; }

		/// <summary>离开房间的使用者ID</summary>
		public uint? WhoLeaveUserId { get; set; }

		public LeaveRoomLogic(User user) : base(user)
		{
		}

		protected override void SetCacheData(LeaveRoomResultMessage result)
		{
			// Broadcasts with id 0 also pass through here, so another player's leave overwrites
			// WhoLeaveUserId too.
			if (result.R == LeaveRoomResultMessage.Result.Ok)
			{
				RoomId = result.RoomId;
				WhoLeaveUserId = result.UserId;
			}
			else
			{
				RoomId = null;
				WhoLeaveUserId = null;
			}
		}

		protected override OperationCode SetOperationCode()
		{
			return OperationCode.LeaveRoom;
		}

		protected override void OnReceiveBroadcastMsg(LeaveRoomResultMessage result)
		{
		}
	}
}
