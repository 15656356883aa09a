/*
 * A standalone protobuf contract for one int; it does not derive from MessageBase.
 */
using ProtoBuf;


namespace DevCommon.Message.User
{
    [ProtoContract]
    public class HandleIdMessgae
    {
        [ProtoMember(1)]
        public int Handle_Id { get; set; }
    }
}
