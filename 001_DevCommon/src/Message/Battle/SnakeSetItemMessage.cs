/*
 * Five protobuf-net contracts for snake items: assigning an item, buff-item start and end, and
 * flying-item start and end. Each leads with the snake Id.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SnakeSetItemMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint ItemId { get; set; }
    }
    [ProtoContract]
    public class SnakeBuffItemStartMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint ItemId { get; set; }

        /// <summary>
        /// Buff start carries LeftCount, but buff end identifies the item only by Id and ItemId.
        /// </summary>
        [ProtoMember(3)]
        public uint LeftCount { get; set; }
    }

    [ProtoContract]
    public class SnakeBuffItemEndMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint ItemId { get; set; }
    }

    [ProtoContract]
    public class SnakeFlyItemStartMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint ItemId { get; set; }

        /// <summary>
        /// FlyId appears in both the flying-item start and end messages, so an end can be matched
        /// to the start it closes. TargetId is sent only at the start.
        /// </summary>
        [ProtoMember(3)]
        public uint FlyId { get; set; }

        [ProtoMember(4)]
        public uint LeftCount { get; set; }

        [ProtoMember(5)]
        public uint TargetId { get; set; }
    }

    [ProtoContract]
    public class SnakeFlyItemEndMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint FlyId { get; set; }

        [ProtoMember(3)]
        public bool IsAck { get; set; }
    }
}
