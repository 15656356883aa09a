/*
 * Turns a raw reply buffer into a typed result and passes it, together with the request that
 * caused it, to a registered handler.
 */
namespace Net.Response
{
	using ProtocolBufferSerializer;
	using System;

	/// <summary>
	/// 实作code与buffer对应到此类型物件
	/// </summary>
	public abstract class ResponseMessage
	{
		public uint MessageId { get; set; }

		public abstract void OnProcessResult(byte[] buffers);
	}

	/// <summary>
	/// 实作code与buffer对应到此类型物件
	/// 需说明 response或event
	/// </summary>
	public class ResponseMessage<TRequest, TResult> : ResponseMessage where TRequest : class where TResult : class
	{
		public override void OnProcessResult(byte[] buffers)
		{
			// Without a handler, the buffer is not deserialized and an ArgumentNullException is
			// thrown.
			if (OnperationResponse != null)
			{
				OnperationResponse(Request, ProtocolMessageSeriablizer.Deserialize<TResult>(buffers));
			}
			else
				throw new ArgumentNullException("When you send message, Unregister evt");
		}

		/// <summary>发送的请求讯息类别</summary>
		public virtual TRequest Request { get; set; }

		/// <summary>收到的回传值</summary>
		public Action<TRequest, TResult> OnperationResponse { get; set; }
	}
}
