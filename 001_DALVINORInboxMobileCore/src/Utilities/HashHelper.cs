/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns 64 uppercase hex characters.
 * BitConverter's dashes are stripped, so equal inputs give equal text.
 */
using System.Security.Cryptography;
using System.Text;

namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class HashHelper
    {
        public static string ComputeHash(string inputString)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(inputString);
                var hash = sha256.ComputeHash(bytes);
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
