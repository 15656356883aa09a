/*
 * Two HTTP message bodies, for login and for disconnect, each carrying only a UserId whose
 * declared default is 0.
 */
using System.ComponentModel;

namespace DevCommon.Snake.HttpMessage
{
    public class LoginHttpMessage
    {
        [DefaultValue(0)]
        public uint UserId;
    }

    public class DisconnectHttpMessage
    {
        [DefaultValue(0)]
        public uint UserId; 
    }

}
