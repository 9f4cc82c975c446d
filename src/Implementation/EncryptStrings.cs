using System;
using System.Security.Cryptography;
using System.Text;

namespace drasara.Implementation
{
    /// <summary>
    /// AES with the key and IV taken from the key text, so the same text always gives the same
    /// Base64 result: a password is found by comparing a fresh encryption with the stored one.
    /// </summary>
    public class EncryptStrings
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes Create(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                aes.Key = sha.ComputeHash(keyBytes);
                aes.IV = md5.ComputeHash(keyBytes);
            }
            return aes;
        }
    }
}
