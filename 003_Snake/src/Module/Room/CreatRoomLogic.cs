/*
 * Creates a room and caches the RoomId from the reply; broadcasts with id 0 update it the same
 * way.
 */
using DevCommon.Message.Room;
using DevCommon.Net;
using Entry;
using Module.Logic;

namespace Module.Room
{
	public class CreatRoomLogic : NetLogic<User, CreatRoomRequestMessage, CreatRoomResultMessage>
	{
		/// <summary>创建房间的ID</summary>
		public uint? RoomId { get; set; }

		public CreatRoomLogic(User user) : base(user)
		{
		}

		protected override void SetCacheData(CreatRoomResultMessage result)
		{
			// Only an Ok reply changes RoomId. A failure keeps the previous value instead of
			// clearing it.
			if (result.R == CreatRoomResultMessage.Result.Ok)
			{
				RoomId = result.RoomId;
			}
		}

		protected override OperationCode SetOperationCode()
		{
			return OperationCode.CreatRoom;
		}

		protected override void OnReceiveBroadcastMsg(CreatRoomResultMessage result)
		{
		}
	}
}
