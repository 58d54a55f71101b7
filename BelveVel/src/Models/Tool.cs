/*
 * Static helpers for timestamps, hashing, Base64 and URL extraction that share no state; SHA-512
 * returns Base64 while SHA-256, SHA-1 and MD5 return lowercase hex. The constructor does nothing,
 * so callers use the static members directly.
 */
using System;
using System.Text;

namespace BelveVel.Models
{
    public class Tool
    {

        /// <summary>
        /// 建構子
        /// </summary>
        public Tool()
        {

        }


        /// <summary>
        /// 取秒時間戳記
        /// </summary>
        /// <returns></returns>
        public static double GetUnixTime()
        {
            // Seconds since the Unix epoch, truncated to whole seconds by the int cast and then
            // returned as a double, so the fraction is always zero.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// SHA-512 雜湊加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA512Encrypt(string str)
        {
            System.Security.Cryptography.SHA512 Managed = new System.Security.Cryptography.SHA512Managed();
            // Uses Encoding.Default, not UTF-8 like the other hash methods, so the input bytes
            // follow the runtime's default encoding; the 64-byte hash becomes an 88-character
            // Base64 string.
            byte[] byteResult = Managed.ComputeHash(System.Text.Encoding.Default.GetBytes(str));
            Managed.Clear();
            return Convert.ToBase64String(byteResult);

        }
        /// <summary>
        ///SHA-256加密
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(string input)
        {
            var sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            byte[] result = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
            // BitConverter gives pairs like "AB-0F"; removing dashes and lowering the case yields
            // 64 lowercase hex characters.
            return BitConverter.ToString(result).Replace("-", "").ToLower();
        }

        /// <summary>
        /// SHA-1 雜湊加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA1Encrypt(string str)
        {

            System.Security.Cryptography.SHA1 Managed = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] byteResult = Managed.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
            Managed.Clear();
            // Same hex formatting as SHA256Encrypt, giving 40 characters for the 20-byte hash.
            return BitConverter.ToString(byteResult).Replace("-", "").ToLower();
        }


        /// <summary>
        /// MD5 雜湊加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string str)
        {
            // Null is treated like empty, so both return the MD5 of zero bytes instead of
            // throwing.
            if (string.IsNullOrEmpty(str))
            {
                str = "";
            }

            byte[] result = Encoding.UTF8.GetBytes(str);
            byte[] output = System.Security.Cryptography.MD5.Create().ComputeHash(result);
            string strResult = "";
            foreach (byte b in output)
            {
                // ToString("x") drops the leading zero, so byte 10 would give "a"; padding makes
                // it "0a" and keeps the result at 32 characters.
                if (b < 16)//補0
                {
                    strResult += "0" + b.ToString("x");
                }
                else
                {
                    strResult += b.ToString("x");
                }

            }
            return strResult;
        }

        /// <summary>
        /// 進行Base64編碼
        /// </summary>
        /// <param name="AStr"></param>
        /// <returns></returns>
        public static String Base64Encode(String AStr)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(AStr));
        }

        /// <summary>
        /// 進行Base64解碼
        /// </summary>
        /// <param name="ABase64"></param>
        /// <returns></returns>
        public static String Base64Decode(String ABase64)
        {
            // Throws FormatException when the input is not valid Base64; decoded bytes are read as
            // UTF-8, matching Base64Encode.
            return Encoding.UTF8.GetString(System.Convert.FromBase64String(ABase64));
        }

        /// <summary>
        /// 從一個句子中取得網址
        /// </summary>
        /// <returns></returns>
        public static string GetUrlByString(string source)
        {

            int start = 0;
            // Only the first "http" counts; a null source throws here.
            start = source.IndexOf("http");
            if (start == -1)
            {
                return string.Empty;
            }
            else
            {
                string temp;
                int position;
                // The index is relative to the substring, so it equals the URL's length: for "see
                // httpX now", start is 4, position is 5, and "httpX" is returned.
                position = source.Substring(start, source.Length - start).IndexOf(" ");
                if (position == -1)
                {
                    temp = source.Substring(start, source.Length - start);
                }
                else
                {
                    temp = source.Substring(start, position);
                }
                return temp;
            }
        }


    }
}
