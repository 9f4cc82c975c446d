using System;
using System.Security.Cryptography;
using System.Text;

namespace drasara.Implementation
{
    /// <summary>
    /// AES with the key and IV taken from the key text, so the same text always gives the same
    /// Base64 result; and the salted hash that passwords are stored as.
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

        /// <summary>
        /// A password as it is stored: a random salt and the PBKDF2 hash of the password with it,
        /// both Base64 and joined by ':', so the password cannot be read back.
        /// </summary>
        public static string HashPassword(string password)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt) + ":" + Pbkdf2(password, salt);
        }

        /// <summary>
        /// Whether the password is the one a HashPassword result was made from.
        /// </summary>
        public static bool VerifyPassword(string password, string stored)
        {
            string[] parts = stored.Split(':');
            return parts.Length == 2 && Pbkdf2(password, Convert.FromBase64String(parts[0])) == parts[1];
        }

        private static string Pbkdf2(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 100000, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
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
