// Stand-in for the wire protocol of the Photon client library (ExitGames.Client.Photon),
// which no registry serves. Our own plain framing, shared by the PhotonPeer stand-in and
// the server stand-in (stubs/Server):
//   frame   = int32 BE payload length, payload
//   payload = byte kind, byte code, int16 BE returnCode, string debugMessage,
//             uint16 BE parameter count, then per parameter: byte key, int32 BE length
//             (-1 = null) + bytes
//   string  = int32 BE byte length (-1 = null) + UTF-8 bytes
// Parameter values are byte[]; the connect frame holds the application name as the UTF-8
// bytes of parameter key 0.
namespace ExitGames.Client.Photon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public static class PhotonWire
    {
        public const byte KindConnect = 0;
        public const byte KindOperationRequest = 1;
        public const byte KindOperationResponse = 2;
        public const byte KindEvent = 3;

        /// <summary>Parameter key of the application name in a connect frame.</summary>
        public const byte AppNameKey = 0;

        public static void WriteFrame(Stream s, byte kind, byte code, short returnCode, string debugMessage, Dictionary<byte, object> parameters)
        {
            var payload = new MemoryStream();
            payload.WriteByte(kind);
            payload.WriteByte(code);
            WriteInt16(payload, returnCode);
            WriteBytes(payload, debugMessage == null ? null : Encoding.UTF8.GetBytes(debugMessage));
            int count = parameters == null ? 0 : parameters.Count;
            WriteInt16(payload, (short)(ushort)count);
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    payload.WriteByte(pair.Key);
                    WriteBytes(payload, (byte[])pair.Value);
                }
            }

            var frame = new byte[4 + payload.Length];
            PutInt32(frame, 0, (int)payload.Length);
            Array.Copy(payload.GetBuffer(), 0, frame, 4, (int)payload.Length);
            // One write per frame so that frames from different threads never interleave.
            lock (s)
            {
                s.Write(frame, 0, frame.Length);
                s.Flush();
            }
        }

        /// <summary>Reads one frame; false when the stream ends before a frame starts.</summary>
        public static bool ReadFrame(Stream s, out byte kind, out byte code, out short returnCode, out string debugMessage, out Dictionary<byte, object> parameters)
        {
            kind = 0;
            code = 0;
            returnCode = 0;
            debugMessage = null;
            parameters = null;

            var header = new byte[4];
            int got = ReadFull(s, header, 4);
            if (got == 0) return false;
            if (got < 4) throw new EndOfStreamException("frame header cut short");
            int length = GetInt32(header, 0);
            if (length < 0) throw new InvalidDataException("negative frame length");
            var payload = new byte[length];
            if (ReadFull(s, payload, length) < length) throw new EndOfStreamException("frame cut short");

            int pos = 0;
            kind = payload[pos++];
            code = payload[pos++];
            returnCode = (short)((payload[pos] << 8) | payload[pos + 1]);
            pos += 2;
            var message = ReadBytes(payload, ref pos);
            debugMessage = message == null ? null : Encoding.UTF8.GetString(message);
            int count = (payload[pos] << 8) | payload[pos + 1];
            pos += 2;
            parameters = new Dictionary<byte, object>(count);
            for (int i = 0; i < count; i++)
            {
                byte key = payload[pos++];
                parameters[key] = ReadBytes(payload, ref pos);
            }
            return true;
        }

        private static void WriteInt16(Stream s, short value)
        {
            s.WriteByte((byte)(value >> 8));
            s.WriteByte((byte)value);
        }

        private static void WriteBytes(Stream s, byte[] bytes)
        {
            var length = new byte[4];
            PutInt32(length, 0, bytes == null ? -1 : bytes.Length);
            s.Write(length, 0, 4);
            if (bytes != null) s.Write(bytes, 0, bytes.Length);
        }

        private static byte[] ReadBytes(byte[] buffer, ref int pos)
        {
            int length = GetInt32(buffer, pos);
            pos += 4;
            if (length < 0) return null;
            var bytes = new byte[length];
            Array.Copy(buffer, pos, bytes, 0, length);
            pos += length;
            return bytes;
        }

        private static void PutInt32(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int GetInt32(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }

        private static int ReadFull(Stream s, byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = s.Read(buffer, total, count - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }
    }
}
