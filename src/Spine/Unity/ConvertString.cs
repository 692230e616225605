/*
 * String extension methods that DES-encrypt text into Base64 and decrypt it back. Both use the
 * first 8 characters of the seed string as the key and a shared static IV. Either method returns
 * its input unchanged on any exception, such as a seed shorter than 8 characters or text that is
 * not valid Base64, so a failure looks like a result to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Spine.Unity
{
    public static class ConvertString
    {
        //可以任意增删，但是不能小于8个
        public const string Seed = "CHANGEME";

        /// <summary>
        /// Used as the IV by both methods, so encryption and decryption must share it.
        /// </summary>
        static byte[] seed = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// 原码转为密文 
        /// </summary>
        /// <param name="oriString">原码</param>
        /// <param name="seedString">种子（必须是8位）</param>
        /// <returns>密文</returns>
        public static string ConvertO4T(this string oriString, string seedString = Seed)
        {
            try
            {
                // DES needs an 8-byte key. Eight characters give 8 bytes only when each is one
                // byte in UTF-8; otherwise key setup throws and the input is returned.
                byte[] seedKey = System.Text.Encoding.UTF8.GetBytes(seedString.Substring(0, 8));
                byte[] iv = seed;
                byte[] byEnter = System.Text.Encoding.UTF8.GetBytes(oriString);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cst = new CryptoStream(ms, des.CreateEncryptor(seedKey, iv), CryptoStreamMode.Write);
                cst.Write(byEnter, 0, byEnter.Length);
                cst.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                //异常返回原码
                return oriString;
            }
        }

        /// <summary>
        /// 密文转为原码
        /// </summary>
        /// <param name="tarString">密文</param>
        /// <param name="seedString">种子（必须是8位）</param>
        /// <returns>原码</returns>
        public static string ConvertT4O(this string tarString, string seedString = Seed)
        {
            try
            {
                byte[] seedKey = System.Text.Encoding.UTF8.GetBytes(seedString.Substring(0, 8));
                byte[] iv = seed;
                // Malformed Base64 throws here and is caught below, so the ciphertext comes back
                // as is.
                byte[] byEnter = Convert.FromBase64String(tarString);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream();
                CryptoStream cst = new CryptoStream(ms, des.CreateDecryptor(seedKey, iv), CryptoStreamMode.Write);
                cst.Write(byEnter, 0, byEnter.Length);
                cst.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
            catch
            {
                //异常返回密文
                return tarString;
            }
        }
    }
}
