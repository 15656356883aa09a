/*
 * Sends a handle id to the server under the HandleId operation; it expects no reply and keeps no
 * state.
 */
using DevCommon.Message.User;
using DevCommon.Net;
using Entry;
using Module.Logic;


namespace Snake.Entry
{
    public class HttpHandleIdLogic : NetLogic<User>
    {
        public HttpHandleIdLogic(User user) : base(user) { }

        public void SendHandleId(int handleId)
        {
            SendMessage(OperationCode.HandleId, new HandleIdMessgae
            {
                Handle_Id = handleId
            });
        }
    }
}
