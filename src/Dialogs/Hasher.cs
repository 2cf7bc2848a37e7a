using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dialogs
{
    /// <summary>
    /// Hashing and encryption for the program's content packages, start configuration, lecture
    /// stores and backend messages. Encrypted data is laid out as
    /// [HMAC-SHA256 of the rest, 32 bytes][IV, 16 bytes][AES-256-CBC ciphertext, PKCS7]; the AES and
    /// HMAC keys are the two halves of the SHA-512 of the key text (UTF-8). Files hold these bytes
    /// as they are; text forms (Encrypt, eod) hold them in Base64. A wrong key or altered data fails
    /// the HMAC check with a CryptographicException before anything is decrypted.
    /// </summary>
    internal static class Hasher
    {
        private const int MacLength = 32;
        private const int IvLength = 16;

        /// <summary>
        /// Lower-case hex SHA-256 of the UTF-8 text: 64 characters.
        /// </summary>
        public static string ComputeHash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        public static string Hash(string text) => ComputeHash(text);

        public static string HashText(string text) => ComputeHash(text);

        public static string HashKey(string text) => ComputeHash(text);

        public static string eoe(string text) => ComputeHash(text);

        /// <summary>
        /// Encrypts the text with the key and returns the result in Base64.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            return Convert.ToBase64String(Seal(Encoding.UTF8.GetBytes(text), key));
        }

        /// <summary>
        /// Decrypts Base64 text made by Encrypt with the same key; throws on a wrong key.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            return Encoding.UTF8.GetString(Open(Convert.FromBase64String(text), key));
        }

        /// <summary>
        /// Encrypt for a backend message; null when the text cannot be encrypted.
        /// </summary>
        public static string eod(string text, string key)
        {
            try
            {
                return Encrypt(text, key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypt of a backend reply; null when the reply does not decrypt with the key.
        /// </summary>
        public static string eof(string text, string key)
        {
            try
            {
                return Decrypt(text, key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypts the whole file at the path to text; throws when it is missing or the key is
        /// wrong.
        /// </summary>
        public static string DecryptText(string path, string key)
        {
            return Encoding.UTF8.GetString(Open(File.ReadAllBytes(path), key));
        }

        public static string DecryptFile(string path, string key) => DecryptText(path, key);

        /// <summary>
        /// Writes the decrypted content of the file at source to destination.
        /// </summary>
        public static void DecryptFile(string source, string destination, string key)
        {
            File.WriteAllBytes(destination, Open(File.ReadAllBytes(source), key));
        }

        /// <summary>
        /// Decrypted text of the file at the path, or the fallback when it is missing or does not
        /// decrypt with the key.
        /// </summary>
        public static string ReadProtectedText(string path, string key, string fallback)
        {
            try
            {
                return DecryptText(path, key);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        public static string ReadEncryptedFile(string path, string key, string fallback) => ReadProtectedText(path, key, fallback);

        public static string LoadText(string path, string key, string fallback) => ReadProtectedText(path, key, fallback);

        public static string eoi(string path, string key, string fallback) => ReadProtectedText(path, key, fallback);

        /// <summary>
        /// A seekable read-only stream of the decrypted content of the file at the path; throws
        /// when it is missing or the key is wrong.
        /// </summary>
        public static Stream OpenDecryptStream(string path, string key)
        {
            return new MemoryStream(Open(File.ReadAllBytes(path), key), false);
        }

        private static byte[] DeriveKeys(string key)
        {
            using (SHA512 sha = SHA512.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        private static byte[] Seal(byte[] plain, string key)
        {
            byte[] keys = DeriveKeys(key);
            using (Aes aes = Aes.Create())
            {
                aes.GenerateIV();
                byte[] body;
                using (ICryptoTransform encryptor = aes.CreateEncryptor(keys.Take(32).ToArray(), aes.IV))
                {
                    body = aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                }
                using (HMACSHA256 hmac = new HMACSHA256(keys.Skip(32).ToArray()))
                {
                    return hmac.ComputeHash(body).Concat(body).ToArray();
                }
            }
        }

        private static byte[] Open(byte[] data, string key)
        {
            byte[] keys = DeriveKeys(key);
            using (HMACSHA256 hmac = new HMACSHA256(keys.Skip(32).ToArray()))
            {
                if (!hmac.ComputeHash(data, MacLength, data.Length - MacLength).SequenceEqual(data.Take(MacLength)))
                {
                    throw new CryptographicException();
                }
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(keys.Take(32).ToArray(), data.Skip(MacLength).Take(IvLength).ToArray()))
            {
                return decryptor.TransformFinalBlock(data, MacLength + IvLength, data.Length - MacLength - IvLength);
            }
        }
    }
}
