/*
 * Protobuf-net contract holding a snake Id, an IsLastOne flag and a Rank, tagged 1, 10 and 11.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SurvivalYourSnakeQuitMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(10)]
        public bool IsLastOne { get; set; }

        [ProtoMember(11)]
        public byte Rank { get; set; }

        /// <summary>
        /// Has no ProtoMember, so it is not serialized and arrives as false.
        /// </summary>
        public bool IsQuit { get; set; }
    }
}
