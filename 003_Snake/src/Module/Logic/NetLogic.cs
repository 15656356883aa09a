/*
 * Layers request handling on top of a user's PhotonClient. The first level only sends, and the
 * second binds each subclass to one operation code. The third numbers requests, remembers the
 * callback for each number, and routes replies back to it, treating message id 0 as a broadcast.
 * Subclasses supply SetCacheData, which runs before any callback, so callbacks see the updated
 * cached state.
 */
using DevCommon.Message;
using DevCommon.Net;
using Entry;
using System;
using System.Collections.Generic;

namespace Module.Logic
{
	/// <summary>处理网路消息的逻辑单位</summary>
	public abstract class NetLogic<TUser> where TUser : UserBase
	{
		private TUser m_user;

		public NetLogic(TUser user)
		{
			m_user = user;
		}

		internal void SendMessage<TRequest>(OperationCode operationCode, TRequest request) where TRequest : class
		{
			m_user.PhotonClient.SendMessage<TRequest>(operationCode, request);
		}

		internal void SendMessage(OperationCode operationCode)
		{
			m_user.PhotonClient.SendMessage(operationCode);
		}
	}

	/// <summary>处理网路消息的逻辑单位</summary>
	public abstract class NetLogic<TUser, TRequest> : NetLogic<TUser> where TUser : UserBase where TRequest : MessageBase
	{
		protected abstract OperationCode SetOperationCode();

		public NetLogic(TUser user) : base(user)
		{
		}

		/// <summary>
		/// 開放給外部的方法
		/// </summary>
		public void StartRequest(TRequest request)
		{
			SendMessage(SetOperationCode(), request);
		}
	}

	/// <summary>
	/// 最後結果可能會在很晚來到
	/// </summary>
	public abstract class NetLogic<TUser, TRequest, TResult> : NetLogic<TUser, TRequest> where TUser : UserBase where TRequest : MessageBase where TResult : MessageBase
	{
		private class ResultRequestMix
		{
			public Action<TResult> ExecuteResultMessage { get; set; }

			public TRequest Request { get; set; }
		}

		/// <summary>開始記錄到哪個封包了</summary>
		private uint? m_passMessageId;

		/// <summary>
		/// 當消息沒有與請求符合時會被拋棄
		/// 廣播封包無需處理 只需存取結果即可
		/// </summary>
		private Dictionary<uint, ResultRequestMix> m_messageList;

		protected abstract void OnReceiveBroadcastMsg(TResult result);

		protected abstract void SetCacheData(TResult result);

		public NetLogic(TUser user) : base(user)
		{
			// Ids are incremented before use, so the first numbered request gets 1 and 0 stays
			// free to mark broadcasts; after two tracked requests, the next one gets 3.
			m_passMessageId = 0;
			m_messageList = new Dictionary<uint, ResultRequestMix>();
		}

		/// <summary>
		/// 開放給外部的方法
		/// </summary>
		/// <param name="executeResultMessage"></param>
		public void StartRequest(TRequest request, Action<TResult> executeResultMessage)
		{
			// With no callback, the request gets no new id, is not tracked, and the wait callback
			// is not raised.
			if (executeResultMessage != null)
			{
				m_passMessageId = m_passMessageId + 1;
				request.SetMessageId(m_passMessageId.Value);
				m_messageList.Add(request.GetMessageId(), new ResultRequestMix() { ExecuteResultMessage = executeResultMessage, Request = request });
				User.s_onServerWaitCallback?.Invoke(true);
			}
			StartRequest(request);
		}

		public void OnExecuteResultMessage(TResult result)
		{
			OnExecuteResultMessage(result, null);
		}

		/// <summary>
		/// 執行回傳管線
		/// </summary>
		/// <param name="result"></param>
		public void OnExecuteResultMessage(TResult result, Action @extraAct)
		{
			var messageId = result.GetMessageId();
			if (messageId == 0)
			{
				SetCacheData(result);
				OnReceiveBroadcastMsg(result);
			}
			else
			{
				ResultRequestMix item;
				if (m_messageList.TryGetValue(messageId, out item))
				{
					// A reply with a non-zero id that matches no entry is dropped without a cache
					// update. A matched entry is removed only after its callback returns.
					User.s_onServerWaitCallback?.Invoke(false);
					result.SetRequest(item.Request);
					SetCacheData(result);
					item.ExecuteResultMessage(result);
					m_messageList.Remove(messageId);
				}
			}

			if (@extraAct != null) @extraAct();
		}
	}
}
