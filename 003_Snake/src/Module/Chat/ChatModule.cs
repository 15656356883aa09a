/*
 * Keeps the client's chat history and sends outgoing messages through a ChatLogic. Outgoing
 * messages and replies whose R is Ok both go through PostLocalChatMessage, which appends them to
 * the history and notifies the registered callbacks.
 */
using DevCommon.Message.Chat;
using Module.Logic;
using Snake.UserSc;
using System.Collections.Generic;

namespace Module.Chat
{
	public class ChatModule : ModuleLogic<UserSc>
	{
		private ChatLogic m_chatLogic;
		private OnPostChatMessageCallback m_onPostChatMessageCallback;

		/// <summary>
		/// 聊天訊息記錄
		/// </summary>
		private List<ChatMessage> m_chatMessageList = new List<ChatMessage>();

		public ChatModule(UserSc user) : base(user)
		{
			m_chatLogic = new ChatLogic(user);
		}

		public void RegisterOnEnterGameServerCallback(OnPostChatMessageCallback onPostChatMessageCallback)
		{
			m_onPostChatMessageCallback += onPostChatMessageCallback;
		}

		public void UnRegisterOnEnterGameServerCallback(OnPostChatMessageCallback onPostChatMessageCallback)
		{
			m_onPostChatMessageCallback -= onPostChatMessageCallback;
		}

		internal void OnExecuteChatResultMessage(ChatMessage chatMessage)
		{
			if (chatMessage.R == ChatMessage.Result.Ok)
				PostLocalChatMessage(chatMessage);
		}

		/// <summary>
		/// Appends every message. It is marked read only when at least one callback is registered
		/// to show it; otherwise it stays unread until SetAllRead.
		/// </summary>
		private void PostLocalChatMessage(ChatMessage chatMessage)
		{
			m_chatMessageList.Add(chatMessage);
			if (m_onPostChatMessageCallback != null)
			{
				chatMessage.IsRead = true;
				m_onPostChatMessageCallback(chatMessage);
			}
		}

		public void SetAllRead()
		{
			for (int i = 0; i < m_chatMessageList.Count; i++)
			{
				m_chatMessageList[i].IsRead = true;
			}
		}

		public void StartChatRequest(ChatMessage message)
		{
			// Posting before sending makes the message appear locally at once, whatever the server
			// later answers.
			PostLocalChatMessage(message);
			m_chatLogic.StartRequest(message);
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers see later additions.
		/// </summary>
		public List<ChatMessage> ChatMessageList
		{
			get
			{
				return m_chatMessageList;
			}
		}
	}
}
