/*
 * Serializes objects to bytes and back through two delegates supplied at startup, so the byte
 * format is whatever RegisterAction installs. Serialize and Deserialize, and the file helpers
 * built on them, throw ArgumentException until RegisterAction has run.
 */
using System;
using System.IO;

namespace ProtocolBufferSerializer {

    public static class ProtocolMessageSeriablizer {
        private static Action<Stream, object> SerializeAction;
        private static Func<Stream, Type, object> DeserializeAction;
        /// <summary>
        /// Set by RegisterAction; a later call replaces both delegates.
        /// </summary>
        private static bool IsRegisterAction = false;
        public static void RegisterAction(Action<Stream, object> serializeAction, Func<Stream, Type, object> deserializeAction) {
            SerializeAction = serializeAction;
            DeserializeAction = deserializeAction;
            IsRegisterAction = true;
        }

        public static byte[] Serialize(object data) {
            if (!IsRegisterAction)
                throw new ArgumentException("first of all register action");
            using (var stream = new MemoryStream()) {
                SerializeAction.Invoke(stream,data);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Declared as an extension on byte[], so buffer.Deserialize&lt;T&gt;() also works.
        /// </summary>
        public static T Deserialize<T>(this byte[] buffer)
            where T : class{
            if (!IsRegisterAction)
                throw new ArgumentException("first of all register action");
            using (var stream = new MemoryStream(buffer)) {
                // The delegate receives typeof(T); a result of another type becomes null through
                // as, not an exception.
                return DeserializeAction.Invoke(stream, typeof(T)) as T;
            }
        }


        public static void WriteFile(string path, object data) {
            try {
                byte[] bytes = Serialize(data);
                // FileMode.Create truncates an existing file before writing.
                using (FileStream fs = new FileStream(path, FileMode.Create)) {
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex) {
                throw ex;
            }
        }
        public static T ReadFile<T>(string path)
            where T : class{
            // The whole file is read into memory and handed to Deserialize<T>.
            using (FileStream fs = new FileStream(path, FileMode.Open)) {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return Deserialize<T>(bytes);
            }
        }
    }
}
