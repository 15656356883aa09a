/*
 * Static helpers for hashing, Base64 text encoding, Unix time conversion and symmetric string
 * encryption. File hashes stream the whole file through HashData and return uppercase hex with no
 * dashes, while GetMD5 hashes a UTF-8 string into lowercase hex. EncryptString and DecryptString
 * share the mCSP instance, a DES cipher in CBC mode with zero padding. They key it from the
 * caller's UTF-8 key and the fixed CIV, and exchange data as Base64. The time helpers count
 * seconds from the Unix epoch taken in local time.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System;
using System.Security.Cryptography;

public static class EncryptHelper {
    /// <summary>
    /// Created once when the class loads; both encryption methods reuse it and supply only a key
    /// and IV per call.
    /// </summary>
    private static System.Security.Cryptography.SymmetricAlgorithm mCSP = CreateSymmetricAlgorithm();

    #region 哈希算法

    public static string MD5File(string fileName) {
        return HashFile(fileName, "md5");
    }

    public static string SHA1File(string fileName) {
        return HashFile(fileName, "sha1");
    }

    /// <summary>
    /// 计算文件的哈希值
    /// </summary>
    /// <param name="fileName">要计算哈希值的文件，绝对路径。</param>
    /// <param name="algName">算法:sha1,md5</param>
    private static string HashFile(string fileName, string algName) {
        // A missing file yields an empty string rather than an exception.
        if (false == System.IO.File.Exists(fileName))
            return string.Empty;

        System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        byte[] hashBytes = HashData(fs, algName);
        fs.Close();
        return ByteArrayToHexString(hashBytes);
    }

    // 计算哈希值
    private static byte[] HashData(System.IO.Stream stream, string algName) {
        if (algName == null) {
            throw new ArgumentNullException("algName 不能为 null");
        }

        System.Security.Cryptography.HashAlgorithm algorithm;
        // The name match ignores case, so "SHA1" and "Md5" are both accepted; any other name
        // throws.
        if (string.Compare(algName, "sha1", true) == 0) {
            algorithm = System.Security.Cryptography.SHA1.Create();
        }
        else {
            if (string.Compare(algName, "md5", true) != 0) {
                throw new Exception("algName 只能使用 sha1 或 md5");
            }
            algorithm = System.Security.Cryptography.MD5.Create();
        }
        return algorithm.ComputeHash(stream);
    }

    // 字节数组转为十六进制字符串
    private static string ByteArrayToHexString(byte[] buf) {
        // BitConverter gives pairs such as "0A-FF", and removing the dashes leaves "0AFF".
        return System.BitConverter.ToString(buf).Replace("-", "");
    }

    #endregion

    /// <summary>
    /// Its UTF-8 bytes form the CBC IV for both encryption and decryption, and DES needs exactly 8
    /// of them.
    /// </summary>
    private const string CIV = "Mi9l/+7Z"; //必须是8位

    public static string GetMD5(string msg) {
        /// <summary> 获取字符串的MD5摘要信息</summary>
        /// <param name="msg">字符串</param>
        /// <returns>字符串的MD5摘要信息</returns>
        System.Security.Cryptography.MD5CryptoServiceProvider Md5Inst = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] Md5Get = Encoding.UTF8.GetBytes(msg);
        byte[] Md5Ret = Md5Inst.ComputeHash(Md5Get, 0, Md5Get.Length);
        Md5Inst.Clear();
        string ret = string.Empty;
        for (int i = 0; i < Md5Ret.Length; i++) {
            // Each byte becomes two lowercase hex digits, with 0x0A giving "0a"; 16 bytes make 32
            // characters, so the PadLeft that follows has nothing to add.
            ret += Convert.ToString(Md5Ret[i], 16).PadLeft(2, '0');
        }
        ret = ret.PadLeft(32, '0');
        return ret;
    }

    /// <summary>
    /// 转换c#DateTime时间格式为Unix时间戳格式
    /// </summary>
    /// <param name="time">c#的DateTime时间格式</param>
    /// <returns>Unix时间戳格式</returns>
    public static int ConvertDateTimeInt(DateTime time) {
        // The epoch is shifted to local time, so a local DateTime gives seconds since the epoch;
        // the int cast drops any fraction.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        int intResult = (int)(time - startTime).TotalSeconds;
        return intResult;
    }

    /// <summary>
    /// 转换yyyyMMddHHmmss格式的时间字符串为Unix时间戳格式
    /// </summary>
    public static int ConvertStringDateTimeInt(string timeStr) {
        // Null, empty, or "0" after trimming all mean no time, and each returns 0.
        if (string.IsNullOrEmpty(timeStr) || timeStr.Trim() == "0") {
            return 0;
        }
        // ParseExact throws when the text does not match the pattern.
        DateTime time = DateTime.ParseExact(timeStr, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InstalledUICulture);
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        int intResult = (int)(time - startTime).TotalSeconds;
        return intResult;
    }

    /// <summary>
    /// TimeStamp 时间戳转为C#格式时间
    /// </summary>
    /// <param name="timeStamp">Unix时间戳格式</param>
    /// <returns>C#格式时间</returns>
    public static DateTime StampToDateTime(string timeStamp) {
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros multiplies the seconds by 10^7, which turns them into
        // 100-nanosecond ticks; for example, "5" becomes 50000000 ticks, which is 5 seconds.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dateTimeStart.Add(toNow);
    }

    /// <summary> 编码字符串</summary>
    /// <param name="SourceString">源字符串</param>
    /// <param name="Ens">编码</param>
    /// <returns>编码字符串</returns>
    public static string EncodingString(string SourceString, System.Text.Encoding Ens) {
        return System.Convert.ToBase64String(Ens.GetBytes(SourceString));
    }

    /// <summary> 解码字符串</summary>
    /// <param name="Base64String">编码字符串</param>
    /// <param name="Ens">编码</param>
    /// <returns>原字符</returns>
    public static string DecodingString(string Base64String, System.Text.Encoding Ens) {
        // This reverses EncodingString only when both calls use the same Encoding.
        return Ens.GetString(System.Convert.FromBase64String(Base64String));
    }

    public static System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm() {
        System.Security.Cryptography.DESCryptoServiceProvider ret = new System.Security.Cryptography.DESCryptoServiceProvider();
        ret.Mode = System.Security.Cryptography.CipherMode.CBC;
        // Zero padding fills the last 8-byte block with zero bytes, and DecryptString trims
        // trailing '\0' characters to undo it.
        ret.Padding = System.Security.Cryptography.PaddingMode.Zeros;
        return ret;
    }

    public static string EncryptString(string content, string CKEY) {
        // The key bytes come from the UTF-8 form of CKEY, and DES takes an 8-byte key.
        System.Security.Cryptography.ICryptoTransform trans = mCSP.CreateEncryptor(System.Text.Encoding.UTF8.GetBytes(CKEY), System.Text.Encoding.UTF8.GetBytes(CIV));
        byte[] ret = System.Text.Encoding.UTF8.GetBytes(content);
        MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, trans, CryptoStreamMode.Write);
        cStream.Write(ret, 0, ret.Length);
        // FlushFinalBlock writes the padded last block; without it the output would lack its final
        // bytes.
        cStream.FlushFinalBlock();
        cStream.Close();
        return System.Convert.ToBase64String(mStream.ToArray());
    }

    public static string DecryptString(string Value, string CKEY) {
        System.Security.Cryptography.ICryptoTransform trans = mCSP.CreateDecryptor(System.Text.Encoding.UTF8.GetBytes(CKEY), System.Text.Encoding.UTF8.GetBytes(CIV));
        byte[] ret = System.Convert.FromBase64String(Value);
        MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, trans, CryptoStreamMode.Write);
        cStream.Write(ret, 0, ret.Length);
        cStream.FlushFinalBlock();
        cStream.Close();
        // Trailing zero characters left by the padding are removed after decoding, including any
        // the original text itself ended with.
        return System.Text.Encoding.UTF8.GetString(mStream.ToArray()).TrimEnd('\0');
    }
}
