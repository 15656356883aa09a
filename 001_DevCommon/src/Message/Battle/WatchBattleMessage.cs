/*
 * Defines the contracts for watching a battle. A request/result pair, derived from MessageBase and
 * MessageBase<T>, exchanges a WatchProgress value with the id kept in MessageId at tag 1.
 * StartWatchBattleMessage is a snapshot payload: a seed, a time value, an array of
 * StartWatchSnakeMessage snake states, and arrays of world-point and dead-point records. Its
 * nested MissleFlySyncData record is reused inside each snake entry. Nullable members are left off
 * the wire when null, so a receiver must handle them being absent.
 */
using ProtoBuf;
using System;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class BattleWatchRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public WatchProgress Progress { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }


        public override string ToString()
        {
            return String.Format("MessageId: {0}, GameMode: {1}",
                MessageId, Progress);
        }

        public BattleWatchRequestMessage DeepClone()
        {
            return new BattleWatchRequestMessage
            {
                MessageId = this.MessageId,
                Progress = this.Progress,
            };
        }
    }

    [ProtoContract]
    public class BattleWatchResultMessage : MessageBase<BattleWatchRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        /// <summary>
        /// The result carries its own WatchProgress at tag 3, next to the outcome code.
        /// </summary>
        [ProtoMember(3)]
        public WatchProgress Progress { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Ok is the only and the zero value of Result.
            /// </summary>
            Ok
        }


        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }


        /// <summary>
        /// Progress is copied, so a clone reports the same WatchProgress.
        /// </summary>
        public BattleWatchResultMessage DeepClone()
        {
            return new BattleWatchResultMessage
            {
                MessageId = this.MessageId,
                R = this.R,
                Progress = this.Progress,
            };
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}, Progress: {2}",
                MessageId, R, Progress);
        }
    }

    [ProtoContract]
    public class StartWatchBattleMessage
    {
        [ProtoMember(1)]
        public StartWatchSnakeMessage[] AllSnakes { get; set; }

        [ProtoMember(2)]
        public uint Seed { get; set; }

        [ProtoMember(3)]
        public WorldPointSync[] WorldPointSyncs { get; set; }

        [ProtoMember(4)]
        public DeadPointSync[] DeadPointSyncs { get; set; }

        [ProtoMember(5)]
        public uint Time { get; set; }

        [ProtoContract]
        public class WorldPointSync
        {
            [ProtoMember(1)]
            public Int32 Id { get; set; }

            /// <summary>
            /// Nullable coordinates: a null X or Y is not written, so a record can arrive with an
            /// Id and no position.
            /// </summary>
            [ProtoMember(2)]
            public float? X { get; set; }

            [ProtoMember(3)]
            public float? Y { get; set; }
        }

        [ProtoContract]
        public class DeadPointSync
        {
            [ProtoMember(1)]
            public float X { get; set; }

            [ProtoMember(2)]
            public float Y { get; set; }

            [ProtoMember(3)]
            public float Scale { get; set; }
        }

        /// <summary>
        /// Tags start at 2 and skip 5; each field is matched by its tag number, not by its position
        /// in the class.
        /// </summary>
        [ProtoContract]
        public class MissleFlySyncData
        {
            [ProtoMember(2)]
            public UInt32 Id { get; set; }
            /// <summary>
            /// Target is nullable, so "no target" and target 0 stay distinct after a round trip.
            /// </summary>
            [ProtoMember(3)]
            public UInt32? Target { get; set; }
            [ProtoMember(4)]
            public UInt32 FlyId { get; set; }
            [ProtoMember(6)]
            public float X { get; set; }
            [ProtoMember(7)]
            public float Y { get; set; }
            [ProtoMember(8)]
            public float Angle { get; set; }
            [ProtoMember(9)]
            public uint Status { get; set; }

            //叫了2个字段 调试用
            [ProtoMember(10)]
            public float OrignalX;
            /// <summary>
            /// OrignalX and OrignalY are public fields rather than properties; protobuf-net
            /// serializes tagged fields the same way.
            /// </summary>
            [ProtoMember(11)]
            public float OrignalY;
        }
    }


    [ProtoContract]
    public class StartWatchSnakeMessage
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public string PlayerName { get; set; }

        [ProtoMember(3)]
        public string SkinId { get; set; }//皮肤id 

        /// <summary>
        /// Body positions of the snake, from the tail to the head, as SnakePawn rebuilds it.
        /// </summary>
        [ProtoMember(4)]
        public FVector2Message[] FVector2Messages { get; set; }

        /// <summary>
        /// Tag 5 is unused between FVector2Messages and Dir.
        /// </summary>
        [ProtoMember(6)]
        public FVector2Message Dir { get; set; }

        /// <summary>
        /// ItemId and BuffUseCount are nullable, so null means the value was absent on the wire
        /// rather than 0.
        /// </summary>
        [ProtoMember(7)]
        public uint? ItemId { get; set; }

        [ProtoMember(8)]
        public uint? BuffUseCount { get; set; }

        /// <summary>
        /// The element type is nested in StartWatchBattleMessage, so changing that nested class
        /// also changes this message's wire form.
        /// </summary>
        [ProtoMember(9)]
        public StartWatchBattleMessage.MissleFlySyncData[] MissleFlySyncData { get; set; }

        [ProtoMember(10)]
        public uint[] BuffSyncData { get; set; }
        [ProtoMember(11)]
        public uint KillNum { get; set; }

        [ProtoMember(12)]
        public uint? UserId { get; set; }

        [ProtoMember(13)]
        public uint Hp { get; set; }
    }
}
