/*
 * Provides Triple DES encryption and decryption plus an MD5 hex digest. The instance methods use a
 * key string given to the constructor and a fixed IV, and they run in the provider's default mode;
 * the string versions wrap the byte versions with Encoding.Default and Base64. The static pair
 * derives a 16-byte key from an MD5 hash of any key string, uses ECB with UTF-8 text, and the
 * decrypt side returns an empty string on any failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MessageObject.Helpers
{
    /// <summary>
    /// 3DES加解密方法类
    /// </summary>
    public class TripleDES4CA
    {
        /// <summary>
        /// Key text for the instance methods. Encoded with Encoding.Default, it must come to 16 or
        /// 24 bytes, or setting des.Key throws.
        /// </summary>
        private readonly string _encryptionString;
        /// <summary>
        /// Eight bytes, which matches the Triple DES block size that the IV must have.
        /// </summary>
        private static readonly byte[] _iv = ASCIIEncoding.Default.GetBytes("32146587");
        /// <summary>
        /// Leaves the key null, so the instance encrypt and decrypt methods throw when they read
        /// it.
        /// </summary>
        public TripleDES4CA()
        {

        }
        public TripleDES4CA(string EncryptionString)
        {
            _encryptionString = EncryptionString;
        }
        /// <summary>
        /// 将字节数组进行3DES加密，并将加密后的结果返回
        /// </summary>
        public byte[] EncryptionByteData(byte[] SourceData)
        {
            byte[] returnBytes = null;

            try
            {
                // The provider defaults to CBC mode with PKCS7 padding, so the output length is
                // rounded up to the next multiple of 8 bytes; for example, 5 input bytes give 8
                // and 8 input bytes give 16.
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                byte[] key = ASCIIEncoding.Default.GetBytes(_encryptionString);
                des.Key = key;
                des.IV = _iv;
                MemoryStream mStream = new MemoryStream();
                ICryptoTransform transform = des.CreateEncryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write);
                cStream.Write(SourceData, 0, SourceData.Length);
                // Pads and writes the last block; without this call the final bytes would never
                // reach the memory stream.
                cStream.FlushFinalBlock();
                returnBytes = mStream.ToArray();
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnBytes;

        }

        /// <summary>
        /// 将采用3DES加密后的字节数组进行解密，并将解密后的结果放回
        /// </summary>
        public byte[] DecryptionByteData(byte[] SourceData)
        {
            byte[] returnBytes = null;

            try
            {
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                byte[] key = ASCIIEncoding.Default.GetBytes(_encryptionString);
                des.Key = key;
                des.IV = _iv;
                MemoryStream mStream = new MemoryStream();
                ICryptoTransform transform = des.CreateDecryptor();
                CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write);
                cStream.Write(SourceData, 0, SourceData.Length);
                // Strips the padding; input that is not a whole number of blocks, or was made with
                // another key, throws a CryptographicException here.
                cStream.FlushFinalBlock();
                returnBytes = mStream.ToArray();
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnBytes;
        }
        /// <summary>
        /// 将字符串按系统默认编码进行3DES加密，并将加密后的结果进行Base64编码后返回
        /// </summary>
        public string EncryptionStringData(string SourceData)
        {
            byte[] inputBytes;
            byte[] returnBytes;
            string returnString;
            try
            {
                // Encoding.Default is the system's default code page, so the decrypt side must run
                // under the same encoding to get the same text back.
                inputBytes = ASCIIEncoding.Default.GetBytes(SourceData);
                returnBytes = EncryptionByteData(inputBytes);
                returnString = Convert.ToBase64String(returnBytes, 0, returnBytes.Length);
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnString;

        }

        /// <summary>
        /// 将采用3DES加密后的字符串进行解密，并将解密后的结果放回
        /// </summary>
        public string DecryptionStringdata(string SourceData)
        {
            byte[] inputBytes;
            byte[] returnBytes;
            string returnString;
            try
            {
                // Throws FormatException if the input is not valid Base64.
                inputBytes = Convert.FromBase64String(SourceData);
                returnBytes = DecryptionByteData(inputBytes);
                returnString = ASCIIEncoding.Default.GetString(returnBytes, 0, returnBytes.Length);
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnString;
        }

        /// <summary>
        /// 3DES加密（ECB模式）
        /// </summary>
        /// <param name="SourceData">被加密字符</param>
        /// <param name="strKey">密钥</param>
        /// <returns>返回加密后的值</returns>
        public static string Encrypt3DES(string SourceData, string strKey)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();

            // MD5 always gives 16 bytes, so any key string, even an empty one, yields a two-key
            // Triple DES key.
            byte[] Key = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey));

            des.Key = Key;
            // ECB uses no IV, so the output depends only on the text and the key.
            des.Mode = CipherMode.ECB;

            ICryptoTransform desEncrypt = des.CreateEncryptor();
            byte[] buff = Encoding.UTF8.GetBytes(SourceData);

            return Convert.ToBase64String(desEncrypt.TransformFinalBlock(buff, 0, buff.Length));
        }

        /// <summary>
        /// 3DES解密（ECB模式）
        /// </summary>
        /// <returns>解密失败则返回空</returns>
        public static string Decrypt3DES(string SourceData, string strKey)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();

            byte[] Key = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey));

            des.Key = Key;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;

            ICryptoTransform desDecrypt = des.CreateDecryptor();
            string result = "";
            // Any exception, whether from bad Base64, a wrong key or bad padding, is swallowed and
            // leaves result empty.
            try
            {
                byte[] buff = Convert.FromBase64String(SourceData);
                result = Encoding.UTF8.GetString(desDecrypt.TransformFinalBlock(buff, 0, buff.Length));
            }
            catch { }

            return result;
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes, as lower-case hex
        /// </summary>
        public static string GetMD5(string SourceData)
        {
            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            byte[] hash = hashMD5.ComputeHash(Encoding.UTF8.GetBytes(SourceData));
            // BitConverter writes bytes as dash-separated upper-case pairs; for example, bytes
            // 0x0A and 0xFF become "0A-FF" and then "0aff".
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
