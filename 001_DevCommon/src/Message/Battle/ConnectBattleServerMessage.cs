/*
 * Describes a request for a battle server and its reply as protobuf-net contracts. The request
 * names an activity id and a server id. The result, typed by the request through MessageBase<T>,
 * returns an outcome code plus the game server address, port and application name, all as strings.
 * Both classes store their id in MessageId at tag 1 through the overrides, and each DeepClone
 * copies every serialized member.
 */
using ProtoBuf;
using System;

namespace DevCommon.Message.Battle
{
    /// <summary>
    /// 连接服务器请求
    /// </summary>
    [ProtoContract]
    public class ConnectBattleServerRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        /// <summary>
        /// 申请进入的活动Id
        /// </summary>
        [ProtoMember(2)]
        public uint ActiveId { get; set; }

        /// <summary>
        /// 申请进入的服务器Id
        /// </summary>
        [ProtoMember(3)]
        public uint ServerId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        /// <summary>
        /// Only MessageId goes into the text; ActiveId and ServerId do not appear in log output.
        /// </summary>
        public override string ToString()
        {
            return String.Format("MessageId: {0}",
                MessageId);
        }

        /// <summary>
        /// Copies MessageId, ActiveId and ServerId to the clone.
        /// </summary>
        public ConnectBattleServerRequestMessage DeepClone()
        {
            return new ConnectBattleServerRequestMessage
            {
                MessageId = this.MessageId,
                ActiveId = this.ActiveId,
                ServerId = this.ServerId
            };
        }
    }

    [ProtoContract]
    public class ConnectBattleServerResultMessage : MessageBase<ConnectBattleServerRequestMessage>
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        /// <summary>
        /// 请求结果
        /// </summary>
        [ProtoMember(2)]
        public Result R { get; set; }

        /// <summary>
        /// 游戏服务器IP
        /// </summary>
        [ProtoMember(3)]
        public String GameServerIP { get; set; }

        /// <summary>
        /// 游戏服务器端口
        /// </summary>
        [ProtoMember(4)]
        public String GameServerPort { get; set; }

        /// <summary>
        /// 游戏服务器应用名称
        /// </summary>
        [ProtoMember(5)]
        public String GameAppName { get; set; }

        /// <summary>
        /// 请求结果
        /// </summary>
        [ProtoContract]
        public enum Result : int
        {
            /// <summary>
            /// Ok is the zero value, so a result whose R was never set reports Ok;
            /// ConnectBattleServerFail and CurrencyNotEngh follow as 1 and 2.
            /// </summary>
            Ok,

            ConnectBattleServerFail,

            CurrencyNotEngh,

        }

        public override void SetMessageId(uint messageId)
        {
            this.MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public ConnectBattleServerResultMessage DeepClone()
        {
            // The string members are copied by reference; .NET strings are immutable, so a change
            // to the source cannot show through the clone.
            return new ConnectBattleServerResultMessage
            {
                MessageId = this.MessageId,
                R = this.R,
                GameAppName = this.GameAppName,
                GameServerIP = this.GameServerIP,
                GameServerPort = this.GameServerPort,
            };
        }

        public override string ToString()
        {
            // Includes the address, port and application name next to R, so one log line shows the
            // whole reply.
            return String.Format("MessageId: {0}, GameAppName: {1}, R: {2}, GameServerIP: {3}, GameServerPort: {4}",
                MessageId, GameAppName, R, GameServerIP, GameServerPort);
        }
    }
}
