/*
 * Compresses and decompresses whole byte arrays with GZip, entirely in memory.
 */
using System.IO;
using System.IO.Compression;
using System;

public class GZip
{
    /// <summary>
    /// 数据压缩
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] Compress(byte[] data) {
        MemoryStream msTarget = new MemoryStream();
        GZipStream gzip = new GZipStream(msTarget, CompressionMode.Compress);
        gzip.Write(data, 0, data.Length);
        // Closing the GZipStream writes the last compressed block and footer into msTarget, and
        // ToArray still works on the closed MemoryStream.
        gzip.Close();

        return msTarget.ToArray();
    }
    /// <summary>
    /// 数据解压缩
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] Decompress(byte[] data) {
        MemoryStream ms = new MemoryStream();
        GZipStream ds = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
        Byte[] bytes = new Byte[1024 * 40];
        int length;
        // Copies in 40 KB chunks until Read returns 0 at the end of the data.
        while ((length = ds.Read(bytes, 0, bytes.Length)) != 0) {
            ms.Write(bytes, 0, length);
        }
        ds.Close();

        return ms.ToArray();
    }
}
