/*
 * Encrypts and decrypts strings with AES. The key and IV are both derived by PBKDF2
 * (Rfc2898DeriveBytes) from a slice of the password and a fixed salt. Encrypt turns UTF-8 text
 * into Base64 ciphertext; Decrypt reverses it, so both sides must use the same password.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AddinInstallerOverrideClass.Utils
{

    internal static class Encryption
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
        public static string Encrypt(string textToEncrypt, string encryptionPassword)
        {
            if (string.IsNullOrEmpty(textToEncrypt) || string.IsNullOrEmpty(encryptionPassword))
                return string.Empty;

            // Keeps 47 characters starting at index 7. A password shorter than 54 characters makes
            // Substring throw ArgumentOutOfRangeException.
            encryptionPassword = encryptionPassword.Substring(7, 47);
            byte[] encrypted;
            using (var aes = GetAlgorithm(encryptionPassword))
            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
            {
                encrypted = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
            }

            return Convert.ToBase64String(encrypted);
        }
        public static string Decrypt(string encryptedText, string encryptionPassword)
        {
            if (string.IsNullOrEmpty(encryptedText) || encryptedText.Trim() == "")
                return string.Empty;

            // This must be the same slice Encrypt takes; otherwise the derived key differs and the
            // padding check fails on decrypt.
            encryptionPassword = encryptionPassword.Substring(7, 47);
            byte[] decrypted;
            using (var aes = GetAlgorithm(encryptionPassword))
            using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                decrypted = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
            }

            return Encoding.UTF8.GetString(decrypted);
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            var memory = new MemoryStream();
            // Disposing the CryptoStream flushes the final padded block into memory, which must
            // happen before ToArray reads the bytes.
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }

            return memory.ToArray();
        }

        private static AesCryptoServiceProvider GetAlgorithm(string encryptionPassword)
        {
            using (var key = new Rfc2898DeriveBytes(encryptionPassword, salt))
            {
                var algorithm = new AesCryptoServiceProvider();
                // AES defaults to a 256-bit key and a 128-bit block, giving 32 key bytes and then
                // 16 IV bytes, drawn in order from one derivation stream.
                var keyBytes = algorithm.KeySize / 8;
                var ivBytes = algorithm.BlockSize / 8;
                algorithm.Key = key.GetBytes(keyBytes);
                algorithm.IV = key.GetBytes(ivBytes);
                return algorithm;
            }
        }
    }
}
