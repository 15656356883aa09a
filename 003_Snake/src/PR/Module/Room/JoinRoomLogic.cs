/*
 * Joins a room and caches the room id and the actor list from the reply.
 */
using DevCommon.Message.Room;
using DevCommon.Net;
using Entry;
using Module.Logic;
using System.Collections.Generic;

namespace PR.Module.Room
{
	public class JoinRoomLogic : NetLogic<User, JoinRoomRequestMessage, JoinRoomResultMessage>
	{
		/// <summary>加入房间的ID</summary>
		public uint? RoomId { get; set; }

		public List<JoinRoomResultMessage.Actor> Actors { get; set; }

		public JoinRoomLogic(User user) : base(user)
		{
		}

		protected override void SetCacheData(JoinRoomResultMessage result)
		{
			if (result.R == JoinRoomResultMessage.Result.Ok)
			{
				RoomId = result.RoomId;
				// Stores the reply's own list rather than a copy, so RoomModule's RemoveAll edits
				// it in place.
				Actors = result.Actors;
			}
			else
			{
				// A failure clears both, so no room from an earlier join remains cached.
				RoomId = null;
				Actors = null;
			}
		}

		protected override OperationCode SetOperationCode()
		{
			return OperationCode.JoinRoom;
		}

		protected override void OnReceiveBroadcastMsg(JoinRoomResultMessage result)
		{
		}
	}
}
