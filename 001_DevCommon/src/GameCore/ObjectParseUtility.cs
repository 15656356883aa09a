/*
 * Converts objects to and from BinaryFormatter bytes, either in memory or through a file, and
 * reads and writes plain text and raw byte files. The file overloads wrap the same SerializeObject
 * and DeserializeObject pair.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace GameCore
{
    /// <summary>
    /// 对象转换器
    /// </summary>
    public static class ObjectParseUtility
    {
        #region 使用binaryformatter进行序列化

        public static T Deserialize<T>(string path)
        {
            using(FileStream fs =new FileStream(path,FileMode.Open))
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                // The cast to T throws InvalidCastException when the file holds a different type.
                return (T)DeserializeObject(bytes);
            }
        }
        public static T Deserialize<T>(byte[] bytes)
        {
            return (T)DeserializeObject(bytes);
        }

        public static void Serialize(object graph, string path)
        {
            byte[] bytes = SerializeObject(graph);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        public static byte[] Serialize(object graph)
        {
            return SerializeObject(graph);
        }
       
        static byte[] SerializeObject(object graph)
        {
            // A null graph yields null rather than empty bytes, so the file overload of Serialize
            // throws when it reads bytes.Length.
            if (graph == null)  
                return null;

            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binFormatter = new BinaryFormatter();

            binFormatter.Serialize(memStream, graph);

            // Serialize leaves the position at the end, so the stream is rewound before its whole
            // length is copied out.
            memStream.Position = 0;
            byte[] bytes = new byte[memStream.Length];
            memStream.Read(bytes, 0, bytes.Length);

            memStream.Close();
            return bytes;
        }

        public static object DeserializeObject(byte[] bytes)
        {
            object obj = null;

            // Null bytes give a null object; Deserialize<T> then returns null for a reference T
            // and throws for a value-type T.
            if (bytes == null) return obj;

            MemoryStream memStream = new MemoryStream(bytes);
            memStream.Position = 0;

            BinaryFormatter binFormatter = new BinaryFormatter();
            obj = binFormatter.Deserialize(memStream);

            memStream.Close();

            return obj;
        }
        #endregion

        #region IO FUNCTION
        public static void WriteText(string path, string content)
        {
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine(content);
            sw.Close();
            fs.Close();
        }

        public static string ReadText(string path)
        {
            // A missing file yields null instead of an exception; ReadBuffer has no such check and
            // throws when the file is missing.
            if (!File.Exists(path))
                return null;

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            StreamReader sr = new StreamReader(fs);
            string line = sr.ReadLine();
            StringBuilder sb = new StringBuilder();
            // Lines are rejoined with Environment.NewLine only between them, so "a\nb\n" returns
            // "a" + NewLine + "b": line endings are normalized and a trailing newline, such as the
            // one WriteText adds, is dropped.
            while (line != null)
            {
                sb.Append(line);
                line = sr.ReadLine();
                if (line != null)
                    sb.AppendLine();
            }
            sr.Close();
            fs.Close();

            return sb.ToString();
        }

        public static byte[] ReadBuffer(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            return bytes;
        }

        public static void WriteBuffer(byte[] buffers, string path, string fileName)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            // Directory and file name are joined by plain concatenation, so path must end with a
            // separator, e.g. "out/" + "a.bin".
            using (FileStream fs = new FileStream(path + fileName,FileMode.Create))
            {
                fs.Write(buffers, 0, buffers.Length);
            }
        }

        #endregion

    }
}
