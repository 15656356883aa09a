/*
 * Defines the protobuf-net contracts for the pre-battle exchange and for the in-battle stream of
 * map-point, snake and dead-point updates. The four request/result classes derive from MessageBase
 * or MessageBase<TRequest>. They keep their id in MessageId at tag 1 through the
 * SetMessageId/GetMessageId overrides, and offer DeepClone and ToString for copies and log text.
 * The remaining classes are plain payloads with no base class, built from value fields, nested
 * FVector2Message points and arrays. Each property's ProtoMember number is its identity on the
 * wire, so renumbering or reusing one changes what a peer reads.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace DevCommon.Message.Battle
{
    //匹配房间流程中
    [ProtoContract]
    public class BattlePreRequestMessage : MessageBase
    {
        /// <summary>
        /// Tag 1 is written by SetMessageId and read back by GetMessageId, so the id travels inside
        /// the serialized body rather than beside it.
        /// </summary>
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public GameMode GameMode { get; set; }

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
                MessageId, this.GameMode);
        }

        /// <summary>
        /// Returns a new instance holding the same MessageId and GameMode, the only two serialized
        /// members of this class.
        /// </summary>
        public BattlePreRequestMessage DeepClone()
        {
            return new BattlePreRequestMessage
            {
                MessageId = this.MessageId,
                GameMode = this.GameMode,
            };
        }
    }

    /// <summary>
    /// Reply tied to BattlePreRequestMessage through the generic argument of MessageBase; it
    /// carries only the id and an outcome code.
    /// </summary>
    [ProtoContract]
    public class BattlePreResultMessage : MessageBase<BattlePreRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Ok is both the only and the zero value, so R reads as Ok whether or not it was ever
            /// set.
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


        public BattlePreResultMessage DeepClone()
        {
            return new BattlePreResultMessage
            {
                MessageId = this.MessageId,
                R = this.R,
            };
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }

    /// <summary>
    /// Same shape as BattlePreRequestMessage: id at tag 1 and GameMode at tag 2.
    /// </summary>
    [ProtoContract]
    public class BattlePreOkRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public GameMode GameMode { get; set; }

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
                MessageId, this.GameMode);
        }

        public BattlePreOkRequestMessage DeepClone()
        {
            return new BattlePreOkRequestMessage
            {
                MessageId = this.MessageId,
                GameMode = this.GameMode,
            };
        }
    }

    /// <summary>
    /// Reply typed by BattlePreOkRequestMessage, with an id and a one-value outcome code like
    /// BattlePreResultMessage.
    /// </summary>
    [ProtoContract]
    public class BattlePreOkResultMessage : MessageBase<BattlePreOkRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoContract]
        public enum Result : int
        {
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


        public BattlePreOkResultMessage DeepClone()
        {
            return new BattlePreOkResultMessage
            {
                MessageId = this.MessageId,
            };
        }

        public override string ToString()
        {
            return String.Format("MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }

    /// <summary>
    /// Two-float point used by the Pos, Dir and Postions members of the payloads below; a null
    /// instance is simply left off the wire.
    /// </summary>
    [ProtoContract]
    public class FVector2Message
    {
        [ProtoMember(1)]
        public float X { get; set; }

        [ProtoMember(2)]
        public float Y { get; set; }
    }

    /// <summary>
    /// No fields at all, so any meaning this message has comes from its type alone.
    /// </summary>
    [ProtoContract]
    public class WaitBattleOkMessage
    {
    }

    /// <summary>
    /// Likewise field-less.
    /// </summary>
    [ProtoContract]
    public class BattlingStartMessage
    {
    }

    [ProtoContract]
    public class CreatMapPointMessage
    {
        /// <summary>
        /// Only a UInt32 seed at tag 1; the message carries no list of points.
        /// </summary>
        [ProtoMember(1)]
        public UInt32 Seed { get; set; }
    }

    [ProtoContract]
    public class RemoveMapPointMessage
    {
        /// <summary>
        /// GridId and Index are signed Int32; with protobuf-net's default varint encoding a
        /// negative value takes ten bytes on the wire.
        /// </summary>
        [ProtoMember(1)]
        public Int32 GridId { get; set; }

        [ProtoMember(2)]
        public Int32 Index { get; set; }

        [ProtoMember(3)]
        public UInt32 WhoEat { get; set; }
    }

    [ProtoContract]
    public class RefreshMapPointMessage
    {
        [ProtoMember(1)]
        public Int32 Index { get; set; }

        [ProtoMember(2)]
        public FVector2Message Pos { get; set; }
    }

    [ProtoContract]
    public class YourSnakeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }
    }

    [ProtoContract]
    public class YourSnakeUserIdMessage
    {
        /// <summary>
        /// Nullable, so a null UserId is not written and reads back as null, staying distinct from
        /// a UserId of 0.
        /// </summary>
        [ProtoMember(1)]
        public UInt32? UserId { get; set; }

        [ProtoMember(2)]
        public UInt32 SnakeId { get; set; }
    }

    /// <summary>
    /// Tags jump over 3 and 6; fields are matched by these numbers, not by declaration order, so a
    /// new member needs a number not used here.
    /// </summary>
    [ProtoContract]
    public class CreatSnakeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public UInt32 CacheEnergy { get; set; }

        [ProtoMember(4)]
        public FVector2Message Pos { get; set; }

        [ProtoMember(5)]
        public FVector2Message Dir { get; set; }

        [ProtoMember(7)]
        public String PlayerName { get; set; }

        [ProtoMember(8)]
        public String SkinId { get; set; }//皮肤id    
    }

    [ProtoContract]
    public class SnakeMoveMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        /// <summary>
        /// Indexs, Postions and Angle are repeated fields; an empty array and null encode the same
        /// way, so a receiver may get null where the sender had an empty array.
        /// </summary>
        [ProtoMember(2)]
        public Int32[] Indexs { get; set; }

        [ProtoMember(3)]
        public FVector2Message[] Postions { get; set; }

        [ProtoMember(4)]
        public float[] Angle { get; set; }//角度 自己根据左右计算

        [ProtoMember(5)]
        public float Speed { get; set; }
    }

    [ProtoContract]
    public class SnakeHeadDataMessage
    {
        /// <summary>
        /// Id is a byte here, so it only ranges 0 to 255, unlike the UInt32 ids of the other snake
        /// messages.
        /// </summary>
        [ProtoMember(1)]
        public byte Id { get; set; }

        [ProtoMember(2)]
        public float X { get; set; }

        [ProtoMember(3)]
        public float Y { get; set; }

    }

    [ProtoContract]
    public class SnakeJointNumMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsAdd { get; set; }

        [ProtoMember(3)]
        public uint Num { get; set; }  //添加0或者1个 
    }

    [ProtoContract]
    public class SnakeScaleChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public Single Scale { get; set; }
    }

    [ProtoContract]
    public class SnakeSpeedUpChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsSpeedUp { get; set; }
    }

    [ProtoContract]
    public class SnakeEnergyChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public UInt32 Energy { get; set; }
    }


    [ProtoContract]
    public class SnakeHpChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public UInt32 Hp { get; set; }
    }


    [ProtoContract]
    public class SnakeIsEatAntidoteChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsEatAntidote { get; set; }
    }


    [ProtoContract]
    public class SnakeInfectChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsInfect { get; set; }
    }

    [ProtoContract]
    public class SnakeInfectRootChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }
    }

    [ProtoContract]
    public class SnakeVipChangeMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsVip { get; set; }
    }

    [ProtoContract]
    public class CreatSnakeDeadPointMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        /// <summary>
        /// Repeated nested DeadPoint entries, each a position and a scale, under one Id; like the
        /// arrays above, an empty list may come back as null.
        /// </summary>
        [ProtoMember(2)]
        public List<DeadPoint> DeadPoints { get; set; }

        [ProtoContract]
        public class DeadPoint
        {
            [ProtoMember(1)]
            public FVector2Message Pos { get; set; }

            [ProtoMember(2)]
            public float Scale { get; set; }
        }
    }

    [ProtoContract]
    public class RemoveSnakeDeadPointMessgae
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public UInt32 WhoEat { get; set; }
    }

    /// <summary>
    /// Request-shaped but with no base class and no MessageId, unlike the request classes at the
    /// top.
    /// </summary>
    [ProtoContract]
    public class SnakeMoveRequestMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public float X { get; set; }

        [ProtoMember(3)]
        public float Y { get; set; }
    }

    /// <summary>
    /// Also a bare payload without MessageBase or MessageId.
    /// </summary>
    [ProtoContract]
    public class SnakeMoveSpeedupRequestMessage
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }

        [ProtoMember(2)]
        public bool IsSpeedup { get; set; }
    }

    [ProtoContract]
    public class SnakeUseItemRequestMessgae
    {
        [ProtoMember(1)]
        public UInt32 Id { get; set; }
    }
}
