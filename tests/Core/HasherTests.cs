/*
 * Checks Hasher's keyed encryption helpers. Text sealed under a key decrypts only under that key,
 * and a CacheEntry serialised to JSON gives its value back only to an entry with the same key. A
 * file holding the decoded ciphertext bytes reads back both as text and as a stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AiChat;
using Dialogs;
using Xunit;

namespace Tests.Core
{
    public class HasherTests
    {
        [Fact]
        public void Encrypt_round_trips_and_a_wrong_key_fails()
        {
            string sealedText = Hasher.Encrypt("{\"a\":1}", "key one");

            Assert.Equal("{\"a\":1}", Hasher.Decrypt(sealedText, "key one"));
            // Decrypt throws CryptographicException on the wrong key, whereas eof is expected to
            // give null for the same input.
            Assert.Throws<CryptographicException>(() => Hasher.Decrypt(sealedText, "key two"));
            Assert.Null(Hasher.eof(sealedText, "key two"));
        }

        [Fact]
        public void Cache_entry_comes_back_only_under_its_own_key()
        {
            string json = new CacheEntry("lesson", "value", 0).ToJson();

            CacheEntry same = new CacheEntry("lesson");
            same.FromJson(json);
            Assert.Equal("value", same.GetValue());

            CacheEntry other = new CacheEntry("other");
            other.FromJson(json);
            Assert.Null(other.GetValue());
        }

        [Fact]
        public void Protected_file_reads_with_its_key_and_gives_the_fallback_otherwise()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Encrypt returns Base64, so the file holds the decoded raw bytes, the form
                // ReadProtectedText and OpenDecryptStream are expected to read.
                File.WriteAllBytes(path, Convert.FromBase64String(Hasher.Encrypt("content", "k")));

                Assert.Equal("content", Hasher.ReadProtectedText(path, "k", null));
                // With the wrong key, ReadProtectedText gives back its fallback argument, null
                // here, while OpenDecryptStream below throws instead.
                Assert.Null(Hasher.ReadProtectedText(path, "wrong", null));
                using (StreamReader reader = new StreamReader(Hasher.OpenDecryptStream(path, "k")))
                {
                    Assert.Equal("content", reader.ReadToEnd());
                }
                Assert.Throws<CryptographicException>(() => Hasher.OpenDecryptStream(path, "wrong"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
