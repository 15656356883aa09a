/*
 * Sends chat messages to the server under OperationCode.Chat, without numbering requests or
 * matching replies to them.
 */
using DevCommon.Message.Chat;
using DevCommon.Net;
using Module.Logic;
using Snake.UserSc;

namespace Module.Chat
{
	public class ChatLogic : NetLogic<UserSc, ChatMessage>
	{
		public ChatLogic(UserSc user) : base(user)
		{
		}

		protected override OperationCode SetOperationCode()
		{
			return OperationCode.Chat;
		}
	}
}
