using log4net;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace GalbeNex.Utils
{
    static class Encryption
    {
        private readonly static ILog logger = LogManager.GetLogger(typeof(Encryption));

        private readonly static byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public static string Encrypt(string textToEncrypt, string encryptionPassword)
        {
            if (string.IsNullOrEmpty(textToEncrypt) || string.IsNullOrEmpty(encryptionPassword))
            {
                return string.Empty;
            }

            // Characters 7 through 53 are kept, so the password needs at least 54 characters. A
            // shorter one throws ArgumentOutOfRangeException to the caller. Decrypt must cut the
            // same span.
            encryptionPassword = encryptionPassword.Substring(7, 47);
            byte[] encrypted;
            using (var algorithm = GetAlgorithm(encryptionPassword))
            using (var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
            {
                encrypted = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
            }
            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string encryptedText, string encryptionPassword)
        {
            // Unlike Encrypt, an empty password is not checked here. A null password throws.
            if (string.IsNullOrEmpty(encryptedText) || encryptedText.Trim() == "")
            {
                return string.Empty;
            }

            encryptionPassword = encryptionPassword.Substring(7, 47);
            byte[] decrypted;
            using (var algorithm = GetAlgorithm(encryptionPassword))
            using (var decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
            {
                // Text that is not Base64, or that came from a different key, throws to the
                // caller.
                decrypted = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
            }
            var plainText = Encoding.UTF8.GetString(decrypted);
            return plainText;
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            var memory = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so the buffer is read only
            // after the using block. ToArray still works on the closed MemoryStream.
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }
            return memory.ToArray();
        }

        private static AesCryptoServiceProvider GetAlgorithm(string encryptionPassword)
        {
            // Key and IV come from one derived byte stream, key first. Swapping these calls or
            // changing the salt makes stored data undecryptable. With the default AES sizes, that
            // is 256/8 = 32 key bytes and then 128/8 = 16 IV bytes.
            using (var rfc = new Rfc2898DeriveBytes(encryptionPassword, salt))
            {
                var algorithm = new AesCryptoServiceProvider();
                var bytesForKey = algorithm.KeySize / 8;
                var bytesForIV = algorithm.BlockSize / 8;
                algorithm.Key = rfc.GetBytes(bytesForKey);
                algorithm.IV = rfc.GetBytes(bytesForIV);
                return algorithm;
            }
        }

        /*
* Data Protection API (DPAPI)
* The Data Protection API makes it possible to protect secrets associated with a particular computer
* system resource using system-provided cryptographic routines. Because it is tied to a particular system
* resource, you will be unable to decrypt the data when using another computer unless you use a
* utility application that logs in as the user under whom the encryption was performed and makes the
* calls to the Data Protection API within the context of that user. In our example, we have no intention
* of using any such utility; we need to tie our data to this one computer and this one user.
*/
        /*Note that this makes use of the System.Security.Cryptography.ProtectedData class. It
        contains the .NET wrapper that makes calling the CryptoAPI functions
        easier. It wraps the Data Protection API.*/
        public static string Protect(string data)
        {
            // CurrentUser scope means only the same Windows user can unprotect the result.
            try
            {
                byte[] additionalEntropy = null;
                /*Remember that additional entropy can be used to protect the symmetric key that the
                Data Protection API uses to encrypt the data. In this example, we've decided not to use any*/
                byte[] cipherText = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), additionalEntropy, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(cipherText);
            }
            catch (CryptographicException cryptographicException)
            {
                // Failures are logged, and the caller gets null.
                logger.Error("Data was not encrypted. An error occurred.", cryptographicException);
                return null;
            }
        }

        public static string Unprotect(string data)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            try
            {
                // Invalid Base64 throws FormatException, which is not caught here.
                byte[] cipherText = Convert.FromBase64String(data);
                byte[] additionalEntropy = null;
                byte[] clearText = ProtectedData.Unprotect(cipherText, additionalEntropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(clearText);
            }
            catch (CryptographicException cryptographicException)
            {
                logger.Error("Data was not decrypted. An error occurred.", cryptographicException);
                return null;
            }
        }
    }
}
