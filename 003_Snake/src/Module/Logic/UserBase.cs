/*
 * Owns the user's PhotonClient. Connect creates it from the subclass's handlers, Process drains
 * its received messages and status changes on the calling thread, and Disconnect closes it.
 */
using DevCommon.Message;
using DevCommon.Net;
using ExitGames.Client.Photon;
using Net;
using System;

namespace Module.Logic
{
	public abstract class UserBase
	{
		private PhotonClient m_photonClient;

		protected abstract PhotonClient.IHandler Handler { get; }
		protected abstract PhotonClient.IConnectHandler ConnectHandler { get; }

		#region Connect/Disconnect

		public virtual void Connect(Action connectSuccessCallback)
		{
			m_photonClient = PhotonClient.CreatPhoton(ConnectHandler, Handler, connectSuccessCallback);
		}

		#endregion Connect/Disconnect

		/// <summary>
		/// unitycal Update function
		/// </summary>
		public void Process()
		{
			// Must be called regularly, because replies and connect callbacks are delivered only
			// from here; before Connect it does nothing.
			if (m_photonClient != null) m_photonClient.UpdateMessage();
		}

		/// <summary>
		/// implement disconnect to photon
		/// </summary>
		public void Disconnect()
		{
			if (m_photonClient != null) m_photonClient.Disconnect();
		}

		internal PhotonClient PhotonClient
		{
			get
			{
				return m_photonClient;
			}
		}
	}
}
