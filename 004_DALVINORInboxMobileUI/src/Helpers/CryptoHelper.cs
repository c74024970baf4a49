/*
 * Encrypts and decrypts strings with AES to and from Base64, and checks whether a string is
 * well-formed Base64 or JSON. Encrypt and Decrypt both build the key from the UTF-8 bytes of the
 * key string, so they must be given the same key string. Any failure in either method is logged
 * through the static Logger and returns null rather than throwing.
 */
using System.Security.Cryptography;
using System.Text;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALVINOR.Inbox.Mobile.UI.Helpers
{
    public class CryptoHelper
    {
        /// <summary>
        /// Set from outside this class; while it is null, failures are swallowed without being
        /// logged.
        /// </summary>
        public static ILogger Logger;

        public static string Encrypt(string key, string textToEncrypt)
        {
            try
            {
                var iv = new byte[16];
                byte[] array;

                using (var aes = Aes.Create())
                {
                    // The key string must encode to 16, 24 or 32 UTF-8 bytes; a 32-character ASCII
                    // string, for example, gives AES-256. Any other length throws here, and the
                    // method then returns null.
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;

                    var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (var streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(textToEncrypt);
                            }

                            // Read only after the writer is disposed, because disposing it flushes
                            // the final padded block; ToArray still works on the closed stream. A
                            // 5-byte text gives one 16-byte block, which is 24 Base64 characters.
                            array = memoryStream.ToArray();
                        }
                    }
                }

                return Convert.ToBase64String(array);
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error when try to encrypt");
                return null;
            }
        }

        public static string Decrypt(string key, string textToDecrypt)
        {
            try
            {
                var iv = new byte[16];
                var buffer = Convert.FromBase64String(textToDecrypt);

                using (var aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (var memoryStream = new MemoryStream(buffer))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (var streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error when try to decrypt");
                // The key string also names the SecureStorage entry that is removed here; the
                // removal runs in the background and null is returned without waiting for it.
                _ = Task.Run(() => SecureStorage.Default.Remove(key));
                return null;
            }
        }

        public static bool IsBase64Valid(string textToDecrypt)
        {
            // Sizes the buffer to the exact decoded length: 4 characters give 3 bytes, minus one
            // for each trailing '=' (at most two). An empty string gives a zero-length buffer and
            // counts as valid; null must not be passed.
            Span<byte> buffer = new byte[((textToDecrypt.Length * 3) + 3) / 4 - (textToDecrypt.Length > 0 && textToDecrypt[^1] == '=' ? (textToDecrypt.Length > 1 && textToDecrypt[^2] == '=' ? 2 : 1) : 0)];
            return Convert.TryFromBase64String(textToDecrypt, buffer, out _);
        }

        public static bool IsValidJson(string jsonString)
        {
            try
            {
                // Only JsonReaderException is caught; other exception types reach the caller.
                JToken.Parse(jsonString);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
