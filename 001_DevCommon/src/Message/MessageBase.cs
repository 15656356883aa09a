/*
 * Gives messages a common base so code can set and read a message id and attach a request without
 * knowing the concrete type; MessageBase<TRequest> stores that request as a typed property.
 */
using ProtoBuf;

namespace DevCommon.Message
{
    public abstract class MessageBase
    {
        public virtual void SetMessageId(uint messageId)
        {
           
        }

        public virtual uint GetMessageId()
        {
            return 0;
        }

        public virtual void SetRequest(object request)
        {
            
        }
    }

    public class MessageBase<TRequest> : MessageBase
    {
        public override void SetRequest(object request)
        {
            Request = (TRequest)request;
        }

        public TRequest Request { get; set; }
    }
}
