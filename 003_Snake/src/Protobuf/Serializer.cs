using System;
using System.IO;
using ProtoBuf.Meta;

namespace Protobuf
{
    /// <summary>
    /// The message serializer that Snake.Protocol.ProtocolModule hands to the shared facade (in a
    /// Unity build, a model precompiled from the message classes). It serializes the same
    /// [ProtoContract] classes at run time through protobuf-net's default model.
    /// </summary>
    public class Serializer
    {
        public void Serialize(Stream dest, object value)
        {
            RuntimeTypeModel.Default.Serialize(dest, value);
        }

        public object Deserialize(Stream source, object value, Type type)
        {
            return RuntimeTypeModel.Default.Deserialize(source, value, type);
        }
    }
}
