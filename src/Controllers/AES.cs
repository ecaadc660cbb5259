using System;
using System.Security.Cryptography;
using System.Text;

namespace ExcelToSQLApplication.Controllers
{
    /// <summary>
    /// AES with Base64 text. The key and the IV both come from the key text, so the same text
    /// always encrypts the same way: logins and passwords are compared in their encrypted form.
    /// </summary>
    static class AES
    {
        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] iv = new byte[16];
                Array.Copy(hash, 16, iv, 0, iv.Length);
                aes.Key = hash;
                aes.IV = iv;
            }
            return aes;
        }

        public static string EncryptString(string key, string text)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DecryptString(string key, string text)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
