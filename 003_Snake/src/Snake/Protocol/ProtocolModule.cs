/*
 * Registers a single shared protobuf Serializer with ProtocolMessageSeriablizer through
 * Initailize. After that, message writes and reads in this program go through the Serialize and
 * Deserialize wrappers below.
 */
using System;
using ProtocolBufferSerializer;
using Protobuf;

namespace Snake.Protocol
{
    public static class ProtocolModule
    {
        /// <summary>
        /// One static instance serves every call.
        /// </summary>
        private static readonly Serializer Serializer = new Serializer();

        public static void Initailize()
        {
            ProtocolMessageSeriablizer.RegisterAction(Serialize, Deserialize);
        }

        private static object Deserialize(System.IO.Stream arg, Type type)
        {
            return Serializer.Deserialize(arg, null, type);
        }

        private static void Serialize(System.IO.Stream dest, object value)
        {
            Serializer.Serialize(dest, value);
        }
    }
}
