/*
 * Wraps a Photon peer over UDP and moves traffic between a background service thread and the
 * thread that calls UpdateMessage. The constructor connects and starts a thread that calls Service
 * every 20 ms. Photon's listener callbacks run on that thread, and they only enqueue received
 * messages or record the latest status. UpdateMessage, called from UserBase.Process, drains the
 * queue into IConnectHandler.OnOnOperationResponse and then reports the recorded status, so
 * handlers run on the caller's thread.
 */
namespace Net
{
	using DevCommon.Net;
	using ExitGames.Client.Photon;
	using ProtocolBufferSerializer;
	using System;
	using System.Collections.Generic;
	using System.Net.NetworkInformation;
	using System.Threading;

	public class PhotonClient : IPhotonPeerListener
	{
		/// <summary>
		/// Supplies the connection settings and receives every response or event as an operation
		/// code with its raw buffer.
		/// </summary>
		public interface IConnectHandler
		{
			/// <summary>连线用的IP位址</summary>
			string IP { get; }

			/// <summary>连线用的Port</summary>
			string Port { get; }

			/// <summary>所登入的应用程式识别名称</summary>
			string ApplicationName { get; }

			void OnOnOperationResponse(OperationCode code, byte[] buffer);
		}

		public interface IHandler
		{
			void ConnectStatus(StatusCode statusCode);
		}

		private class Message
		{
			public OperationCode Code;
			public byte[] Buffer;
		}

		/// <summary>接收Queue间隔时间20ms(ms)</summary>
		private const int ThreadDelta = 20;

		private PhotonPeer m_photonPeer;

		private Queue<Message> m_messagQueue = new Queue<Message>();
		private IConnectHandler m_connectHandler;
		private IHandler m_handler;
		private Thread m_thread;

		private StatusCode? m_status = null;

		private Action m_connectSuccessCallback;

		public static PhotonClient CreatPhoton(IConnectHandler connHandler, IHandler handler, Action connectSuccessCallback)
		{
			return new PhotonClient(connHandler, handler, connectSuccessCallback);
		}

		private PhotonClient(IConnectHandler connHandler, IHandler handler, Action connectSuccessCallback)
		{
			m_connectSuccessCallback = connectSuccessCallback;
			m_connectHandler = connHandler;
			m_handler = handler;
			m_photonPeer = new PhotonPeer(this, ConnectionProtocol.Udp);
			// The address string is IP and Port joined by a colon.
			m_photonPeer.Connect(m_connectHandler.IP + ":" + m_connectHandler.Port, m_connectHandler.ApplicationName);

			Game.Log(m_connectHandler.IP + ":" + m_connectHandler.Port + ":" + m_connectHandler.ApplicationName);

			m_photonPeer.DisconnectTimeout = 10000;
			m_photonPeer.WarningSize = 1024;
			CloseThread();
			m_thread = new Thread(Update);
			m_thread.Start();
		}

		private void Update()
		{
			while (true)
			{
				// Service sends queued commands and dispatches incoming ones, which runs the
				// listener callbacks on this thread.
				m_photonPeer.Service();
				Thread.Sleep(ThreadDelta);
			}
		}

		/// <summary>结束连线</summary>
		public void Disconnect()
		{
			CloseThread();
			if (m_photonPeer != null)
			{
				m_photonPeer.Disconnect();
				m_photonPeer = null;
			}
		}

		private void CloseThread()
		{
			if (m_thread != null)
			{
				m_thread.Abort();
				m_thread = null;
			}
		}

		#region Send

		/// <summary>開始送出封包</summary>
		public void SendMessage<TRequest>(OperationCode operationCode, TRequest request) where TRequest : class
		{
			var opCode = (byte)operationCode;

			// The serialized body is stored under the operation code's own byte as the key;
			// EnqueueMessage reads incoming bodies back with the same key.
			Dictionary<byte, object> package = new Dictionary<byte, object>();
			package.Add(opCode, ProtocolMessageSeriablizer.Serialize(request));

			var result = m_photonPeer.OpCustom(opCode, package, true);
		}

		public void SendMessage(OperationCode operationCode)
		{
			var opCode = (byte)operationCode;
			var result = m_photonPeer.OpCustom(opCode, null, true);
		}

		#endregion Send

		internal void UpdateMessage()
		{
			// Handlers run while the lock is held, so the service thread's EnqueueMessage waits
			// until they return.
			lock (m_messagQueue)
			{
				while (m_messagQueue.Count > 0)
				{
					Message message = m_messagQueue.Dequeue();
					m_connectHandler.OnOnOperationResponse(message.Code, message.Buffer);
				}
			}
			// Only the last recorded status is seen; if several change between two UpdateMessage
			// calls, the earlier ones are not reported.
			if (m_status != null)
			{
				if (m_status == StatusCode.Connect)
				{
					if (m_connectSuccessCallback != null) m_connectSuccessCallback();
					// Cleared after first use, so a later Connect status on the same client
					// invokes nothing.
					m_connectSuccessCallback = null;
				}
				else
				{
					m_handler.ConnectStatus((StatusCode)m_status);
				}
				m_status = null;
			}
		}

		#region Photon Listener

		/// <summary>DEBUG MESSAGE</summary>
		void IPhotonPeerListener.DebugReturn(DebugLevel level, string message)
		{
		}

		void IPhotonPeerListener.OnEvent(EventData eventData)
		{
			// Events and operation responses share the queue and the handler and are told apart
			// only by their code.
			EnqueueMessage(eventData.Code, eventData.Parameters);
		}

		void IPhotonPeerListener.OnOperationResponse(OperationResponse operationResponse)
		{
			EnqueueMessage(operationResponse.OperationCode, operationResponse.Parameters);
		}

		private void EnqueueMessage(byte opCode, Dictionary<byte, object> parameters)
		{
			var operationCode = (OperationCode)opCode;
			// 解封包
			object value = null;
			byte[] buffer = null;
			// A message with no entry under its own code is still queued, with a null buffer.
			if (parameters.TryGetValue(opCode, out value))
				buffer = (byte[])value;

			Message message = new Message() { Code = operationCode, Buffer = buffer };

			lock (m_messagQueue)
			{
				m_messagQueue.Enqueue(message);
			}
		}

		void IPhotonPeerListener.OnStatusChanged(StatusCode statusCode)
		{
			// Statuses not listed here are logged but never reported.
			switch (statusCode)
			{
				case StatusCode.SecurityExceptionOnConnect:
				case StatusCode.ExceptionOnConnect:
				case StatusCode.Connect:
				case StatusCode.Disconnect:
				case StatusCode.Exception:
				case StatusCode.SendError:
				case StatusCode.ExceptionOnReceive:
				case StatusCode.TimeoutDisconnect:
				case StatusCode.DisconnectByServer:
				case StatusCode.DisconnectByServerUserLimit:
				case StatusCode.DisconnectByServerLogic:
					m_status = statusCode;
					break;
			}
			Game.Log(statusCode);
		}

		#endregion Photon Listener
	}
}
