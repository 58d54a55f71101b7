/*
 * Turns a string into Base64 text by encrypting its UTF-8 bytes with DES under a key and IV fixed
 * in the method, so the same input always gives the same output. Base64Encode first Base64-encodes
 * the text and then passes that result through Encrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BelveVel.Service
{
    public class EncryptHelper
    {
        public EncryptHelper()
        {

        }

        public static string Encrypt(string password)
        {
            try
            {
                String toEncrypt = password;
                String sReturn = "";
                String sKey = "12345678";
                String sIV = "87654321";
                byte[] IV = new byte[0];
                IV = Encoding.UTF8.GetBytes(sIV);
                byte[] Key = new byte[0];
                Key = Encoding.UTF8.GetBytes(sKey);
                byte[] inputByteArray = Encoding.UTF8.GetBytes(toEncrypt);
                using (var des = new DESCryptoServiceProvider())
                {
                    var ms = new System.IO.MemoryStream();
                    var cs = new CryptoStream(ms, des.CreateEncryptor(Key, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock pads the last block out to 8 bytes, so even an empty
                    // password yields 8 cipher bytes, which is 12 Base64 characters.
                    cs.FlushFinalBlock();

                    sReturn = Convert.ToBase64String(ms.ToArray());
                }
                return sReturn;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public static string Base64Encode(string plainText)
        {
            // For "ab" the inner step gives "YWI=" (4 bytes), which Encrypt pads to one 8-byte
            // block and returns as 12 Base64 characters.
            return Encrypt(Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText)));
        }
    }
}
