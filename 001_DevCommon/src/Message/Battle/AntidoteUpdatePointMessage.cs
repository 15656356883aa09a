/*
 * Two protobuf-net contracts. One carries an Id with a PX, PY position and an Angle; the other
 * pairs Who with the Id being removed.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class AntidoteUpdatePointMessgae
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public float PX { get; set; }

        [ProtoMember(3)]
        public float PY { get; set; }

        [ProtoMember(4)]
        public float Angle { get; set; }
    }

    [ProtoContract]
    public class AntidoteRemoveMessage
    {
        [ProtoMember(1)]
        public uint Who { get; set; }

        [ProtoMember(2)]
        public uint Id { get; set; }
    }
}
