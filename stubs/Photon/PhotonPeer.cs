// Stand-in for the Photon client library (ExitGames.Client.Photon, Photon3Unity3D.dll), which
// no registry serves: only the members that 003_Snake's Net/PhotonClient.cs calls.
// PhotonPeer opens a real TCP socket to the "ip:port" it is given, whatever ConnectionProtocol
// is asked for (TCP underneath, for Udp too), and speaks the plain framing of PhotonWire.
// Connect sends the application name first. A background thread reads responses and events
// into a queue; they and the status changes reach the listener only inside Service().
namespace ExitGames.Client.Photon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Only Udp exists here; Photon's ConnectionProtocol also defines Tcp and other protocols.
    /// </summary>
    public enum ConnectionProtocol
    {
        Udp,
    }

    public enum DebugLevel
    {
        /// <summary>
        /// Only ERROR exists here; Photon's DebugLevel also has OFF, WARNING, INFO and ALL.
        /// </summary>
        ERROR,
    }

    public enum StatusCode
    {
        Connect = 1024,
        /// <summary>
        /// These values count up one by one from 1024, unlike Photon's own status codes, which are
        /// not consecutive.
        /// </summary>
        Disconnect,
        Exception,
        ExceptionOnConnect,
        SecurityExceptionOnConnect,
        SendError,
        ExceptionOnReceive,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic,
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);

        void OnOperationResponse(OperationResponse operationResponse);

        void OnStatusChanged(StatusCode statusCode);

        void OnEvent(EventData eventData);
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }

    public class PhotonPeer
    {
        private readonly IPhotonPeerListener m_listener;
        private readonly Queue<Action> m_incoming = new Queue<Action>();
        private readonly object m_lock = new object();
        private TcpClient m_tcp;
        private NetworkStream m_stream;
        private int m_disconnectTimeout = 10000;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            m_listener = listener;
        }

        /// <summary>Milliseconds a send may block before the connection counts as timed out.</summary>
        public int DisconnectTimeout
        {
            get { return m_disconnectTimeout; }
            set
            {
                // Used only as the socket's send timeout, unlike Photon, where it is how long the
                // peer waits for the server's acknowledgements before reporting TimeoutDisconnect.
                m_disconnectTimeout = value;
                lock (m_lock)
                {
                    if (m_tcp != null) m_tcp.SendTimeout = value;
                }
            }
        }

        /// <summary>
        /// Stored and never read, unlike Photon, where a queue growing past this size raises
        /// warning statuses.
        /// </summary>
        public int WarningSize { get; set; }

        /// <summary>Starts connecting to "host:port"; the outcome arrives as a status in Service.</summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
            int port;
            if (colon <= 0 || !int.TryParse(serverAddress.Substring(colon + 1), out port)) return false;
            string host = serverAddress.Substring(0, colon);

            TcpClient tcp;
            lock (m_lock)
            {
                if (m_tcp != null) return false;
                m_tcp = tcp = new TcpClient();
            }
            var thread = new Thread(() => Run(tcp, host, port, applicationName));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        private void Run(TcpClient tcp, string host, int port, string applicationName)
        {
            NetworkStream stream;
            try
            {
                tcp.Connect(host, port);
                tcp.NoDelay = true;
                tcp.SendTimeout = m_disconnectTimeout;
                stream = tcp.GetStream();
                var connect = new Dictionary<byte, object>();
                connect.Add(PhotonWire.AppNameKey, Encoding.UTF8.GetBytes(applicationName ?? ""));
                PhotonWire.WriteFrame(stream, PhotonWire.KindConnect, 0, 0, null, connect);
            }
            catch (Exception e)
            {
                Lose(tcp, e is System.Security.SecurityException ? StatusCode.SecurityExceptionOnConnect : StatusCode.ExceptionOnConnect, e.Message);
                return;
            }

            lock (m_lock)
            {
                if (m_tcp != tcp) return;
                m_stream = stream;
            }
            Enqueue(StatusCode.Connect);

            try
            {
                byte kind, code;
                short returnCode;
                string debugMessage;
                Dictionary<byte, object> parameters;
                while (PhotonWire.ReadFrame(stream, out kind, out code, out returnCode, out debugMessage, out parameters))
                {
                    if (kind == PhotonWire.KindOperationResponse)
                    {
                        var response = new OperationResponse { OperationCode = code, ReturnCode = returnCode, DebugMessage = debugMessage, Parameters = parameters };
                        Enqueue(() => m_listener.OnOperationResponse(response));
                    }
                    else if (kind == PhotonWire.KindEvent)
                    {
                        var eventData = new EventData { Code = code, Parameters = parameters };
                        Enqueue(() => m_listener.OnEvent(eventData));
                    }
                }
                Lose(tcp, StatusCode.DisconnectByServer, "connection closed by the server");
            }
            catch (Exception e)
            {
                Lose(tcp, LostStatus(e, StatusCode.ExceptionOnReceive), e.Message);
            }
        }

        /// <summary>Hands the queued statuses, responses and events to the listener on the calling thread.</summary>
        public void Service()
        {
            // Only dispatches what came in, unlike Photon, whose Service also sends the queued
            // outgoing commands; here OpCustom sends at once.
            while (true)
            {
                Action next;
                lock (m_incoming)
                {
                    if (m_incoming.Count == 0) return;
                    next = m_incoming.Dequeue();
                }
                next();
            }
        }

        /// <summary>Sends an operation request; false while not connected or when the send fails.</summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            TcpClient tcp;
            NetworkStream stream;
            lock (m_lock)
            {
                tcp = m_tcp;
                stream = m_stream;
            }
            if (stream == null) return false;
            try
            {
                // Written at once on the caller's thread and sendReliable is ignored, unlike
                // Photon, which queues the operation for sending and honours the reliability flag.
                PhotonWire.WriteFrame(stream, PhotonWire.KindOperationRequest, customOpCode, 0, null, customOpParameters);
                return true;
            }
            catch (Exception e)
            {
                Lose(tcp, LostStatus(e, StatusCode.SendError), e.Message);
                return false;
            }
        }

        public void Disconnect()
        {
            TcpClient tcp;
            lock (m_lock)
            {
                tcp = m_tcp;
                if (tcp == null) return;
                m_tcp = null;
                m_stream = null;
            }
            tcp.Close();
            Enqueue(StatusCode.Disconnect);
        }

        /// <summary>Closes a connection lost by the other side or the network and reports it once.</summary>
        private void Lose(TcpClient tcp, StatusCode status, string message)
        {
            lock (m_lock)
            {
                // Already closed by Disconnect, or an older connection of this peer.
                if (m_tcp != tcp) return;
                m_tcp = null;
                m_stream = null;
            }
            tcp.Close();
            Enqueue(DebugLevel.ERROR, message);
            Enqueue(status);
        }

        private static StatusCode LostStatus(Exception e, StatusCode otherwise)
        {
            var socketError = (e as SocketException) ?? (e.InnerException as SocketException);
            if (socketError != null)
            {
                if (socketError.SocketErrorCode == SocketError.TimedOut) return StatusCode.TimeoutDisconnect;
                if (socketError.SocketErrorCode == SocketError.ConnectionReset) return StatusCode.DisconnectByServer;
            }
            if (e is EndOfStreamException) return StatusCode.DisconnectByServer;
            return otherwise;
        }

        private void Enqueue(StatusCode status)
        {
            Enqueue(() => m_listener.OnStatusChanged(status));
        }

        private void Enqueue(DebugLevel level, string message)
        {
            Enqueue(() => m_listener.DebugReturn(level, message));
        }

        private void Enqueue(Action action)
        {
            lock (m_incoming) m_incoming.Enqueue(action);
        }
    }
}
