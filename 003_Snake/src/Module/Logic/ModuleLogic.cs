/*
 * Base for feature modules that hold one user object and send requests through that user's
 * PhotonClient.
 */
namespace Module.Logic
{
	using DevCommon.Message;
	using DevCommon.Net;

	/// <summary>
	/// Client to server
	/// for example like login\request and logic info
	/// </summary>
	public abstract class ModuleLogic<TUser> where TUser : UserBase
	{
		protected TUser m_user;

		/// <summary>
		/// Forwards to the user's PhotonClient, which exists only after the user's Connect has run.
		/// </summary>
		public void SendMessage<TRequest>(OperationCode operationCode, TRequest request) where TRequest : class
		{
			m_user.PhotonClient.SendMessage<TRequest>(operationCode, request);
		}

		public void SendMessage(OperationCode operationCode)
		{
			m_user.PhotonClient.SendMessage(operationCode);
		}

		public ModuleLogic(TUser user)
		{
			m_user = user;
		}

		public TUser User
		{
			get { return m_user; }
			internal set { m_user = value; }
		}
	}
}
