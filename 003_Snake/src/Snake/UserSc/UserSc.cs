/*
 * Models one client connection to the Sc server at the IP it is given. It supplies the application
 * name and port that a connection needs. It owns the chat and login modules. OnOnOperationResponse
 * decodes each response by operation code and routes it to the matching module, so login and chat
 * results come back to the same instances that made the requests.
 */
using DevCommon.Net;
using DevCommon.Sc.Message;
using Module.Chat;
using Module.Logic;
using static Net.PhotonClient;
using ProtocolBufferSerializer;
using Snake.UserSc.Module.LoginSc;

namespace Snake.UserSc
{
    public class UserSc : UserBase, IConnectHandler
    {
        private string m_ip;
        private IHandler m_handler;
        private ChatModule m_chatModule;
        private LoginScModule m_loginScModule;

        public UserSc(string ip, IHandler handler): base()
        {
            m_ip = ip;
            m_handler = handler;

            //添加聊天模块
            m_chatModule = new ChatModule(this);
            m_loginScModule = new LoginScModule(this);
        }

        #region IConnectHandler

        string IConnectHandler.ApplicationName
        {
            // Fixed application name used for this connection.
            get { return "ScServer"; }
        }

        string IConnectHandler.IP
        {
            get { return m_ip; }
        }

        string IConnectHandler.Port
        {
            // The port is fixed at 5055; only the IP varies between instances.
            get { return "5055"; }
        }

        #endregion

        protected override Net.PhotonClient.IHandler Handler
        {
            get { return m_handler; }
        }

        protected override IConnectHandler ConnectHandler
        {
            get { return this; }
        }

        /// <summary>
        /// Only Login and Chat buffers are decoded. YouFollow, FollowInfo and CancelFollow are
        /// matched and then ignored, and any other code falls through with no action.
        /// </summary>
        void IConnectHandler.OnOnOperationResponse(OperationCode code, byte[] buffer)
        {
            switch (code)
            {
                case OperationCode.Login:
                    {
                        // The buffer is deserialized as a LoginScServerResultMessage and passed to
                        // the login logic's result handler.
                        m_loginScModule.LoginScLogc.OnExecuteResultMessage(ProtocolMessageSeriablizer.Deserialize<LoginScServerResultMessage>(buffer));
                        break;
                    }
                case OperationCode.YouFollow:
                    break;
                case OperationCode.FollowInfo:
                    break;
                case OperationCode.CancelFollow:
                    break;
                case OperationCode.Chat:
                    {
                        // Chat buffers are decoded as ChatMessage from the shared message
                        // namespace rather than the Sc message namespace.
                        m_chatModule.OnExecuteChatResultMessage(ProtocolMessageSeriablizer.Deserialize<DevCommon.Message.Chat.ChatMessage>(buffer));
                        break;
                    }
            }
        }

        public ChatModule ChatModule { get { return m_chatModule; } }

        public LoginScModule LoginScModule { get { return m_loginScModule; } }
    }
}
