/*
 * Defines the payment contracts: an order request naming a PayId, client kind and pay channel,
 * answered with an order id and token; a request/reply pair keyed by PayId for the Apple path; a
 * receipt request whose reply returns a list of PayIds; and PayOkResultMessage, a bare PayId
 * record outside MessageBase. Requests derive from MessageBase and replies from MessageBase<T>
 * with their request as T. Each message keeps its id in MessageId at field 1.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace DevCommon.Message.Pay
{
    // 客户端-服务器
    // 支付请求
    [ProtoContract]
    public class PayRequestMessage : MessageBase
    {
        // 支付im端类型
        [ProtoContract]
        public enum PayMcType
        {
            /// <summary>
            /// iOS_SDK is 0, so a request that never sets McType reads as iOS_SDK; the same holds
            /// for Type, where weixin is 0.
            /// </summary>
            iOS_SDK,
            AND_SDK,
        }

        [ProtoContract]
        public enum PayType
        {
            weixin,
            alipay,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint PayId { get; set; }
        
        [ProtoMember(3)]
        public PayMcType McType { get; set; }

        [ProtoMember(4)]
        public PayType Type { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    // 支付订单请求返回
    [ProtoContract]
    public class PayResultMessage : MessageBase<PayRequestMessage>
    {
        /// <summary>
        /// Ok is 0 and the failure codes follow as 1 to 4. OrderId and TokenId are plain strings
        /// and may be null when they are not filled in.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            ParamError,
            BackstageNet,
            NoThisUser,
            RemoteError,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        [ProtoMember(3)]
        public String OrderId { get; set; }

        [ProtoMember(4)]
        public String TokenId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public override string ToString()
        {
            return string.Format("PayResultMessage: MessageId: {0}, R: {1}, OrderId: {2}, TokenId: {3}", 
                MessageId, R, OrderId, TokenId);
        }
    }

    // 苹果充值接口

    // 客户端-服务器
    // 支付请求
    [ProtoContract]
    public class PayInAppleRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public uint PayId { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    // 支付订单请求返回
    [ProtoContract]
    public class PayInAppleResultMessage : MessageBase<PayInAppleRequestMessage>
    {
        /// <summary>
        /// Only Ok exists, so this reply reports no failure through R.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }
        

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }

        public override string ToString()
        {
            return string.Format("PayResultMessage: MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }

    // 客户端-服务器
    // 支付请求
    [ProtoContract]
    public class ReceiptWithAppStoreRequestMessage : MessageBase
    {
        [ProtoMember(1)]
        public uint MessageId { get; set; }

        /// <summary>
        /// Sent as a string in field 2, paired with IsSandbox at field 3; the result codes below
        /// include separate values for a sandbox/production mismatch.
        /// </summary>
        [ProtoMember(2)]
        public String ReceiptData { get; set; }

        [ProtoMember(3)]
        public Boolean IsSandbox { get; set; }

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
    }

    
    // 支付订单请求返回
    [ProtoContract]
    public class ReceiptWithAppStoreResultMessage : MessageBase<ReceiptWithAppStoreRequestMessage>
    {
        /// <summary>
        /// Ok and NoThisPayTemplate take the implicit values 0 and 1. The rest are pinned to
        /// explicit numbers, so a numeric status from outside can be cast straight to this enum.
        /// 21001 has no member, so casting it yields an unnamed value that ToString prints as the
        /// number.
        /// </summary>
        [ProtoContract]
        public enum Result
        {
            Ok,
            NoThisPayTemplate,

            ReadJsonFail = 21000,
            ReceiptFormatError = 21002,
            ReceiptCantVerify = 21003,
            DiffFromShareAndAccount = 21004,
            ReceiptCantBeUsed = 21005,
            ReceiptBeOverdue = 21006,
            ReceiptIsSandBoxButProduct = 21007,
            ReceiptIsProductButSandBox = 21008,
        }

        [ProtoMember(1)]
        public uint MessageId { get; set; }

        [ProtoMember(2)]
        public Result R { get; set; }

        /// <summary>
        /// An empty repeated field is not sent, so the list starts empty rather than null.
        /// </summary>
        [ProtoMember(3)]
        public List<uint> PayIdList { get; set; } = new List<uint>();

        public override void SetMessageId(uint messageId)
        {
            MessageId = messageId;
        }

        public override uint GetMessageId()
        {
            return MessageId;
        }
        
        /// <summary>
        /// Prints the id and result only; PayIdList is not included in the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PayResultMessage: MessageId: {0}, R: {1}",
                MessageId, R);
        }
    }

    /// <summary>
    /// A plain contract with just PayId; it has no MessageId and no SetMessageId/GetMessageId
    /// overrides, unlike the messages above.
    /// </summary>
    [ProtoContract]
    public class PayOkResultMessage
    {
        [ProtoMember(1)]
        public uint PayId { get; set; }
    }
}
