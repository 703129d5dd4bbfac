using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SecureStorage
{
    /// <summary>
    /// Reads licence keys: eight groups of four letters or digits. The first seven carry the key
    /// text, the last is a check that only the product's public key gives for that text.
    /// </summary>
    internal class LicenseManager
    {
        /// <summary>The licence the key stands for, or null when its check does not match.</summary>
        internal License GetLicense(string publicKey, Stream keyText)
        {
            string key = new StreamReader(keyText, Encoding.ASCII).ReadToEnd().Trim();
            if (key.Length != 39)
            {
                return null;
            }
            string text = key.Substring(0, 34);
            return key.Substring(35) == License.Digits(publicKey + text, 4) ? new License(text) : null;
        }
    }

    internal class License : IDisposable
    {
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private string keyText;

        internal License(string keyText)
        {
            this.keyText = keyText;
        }

        internal string GetKeyText()
        {
            return keyText;
        }

        /// <summary>The key text a user's name must have: 33 characters from a hash of the name, in groups of four.</summary>
        internal static string ComputeKey(string user)
        {
            string digits = Digits(user.ToUpperInvariant(), 27);
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                if (i > 0 && i % 4 == 0)
                {
                    key.Append('-');
                }
                key.Append(digits[i]);
            }
            return key.ToString();
        }

        /// <summary>Letters and digits from the SHA-256 hash of the text.</summary>
        internal static string Digits(string text, int count)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
            StringBuilder digits = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                digits.Append(Alphabet[hash[i] % Alphabet.Length]);
            }
            return digits.ToString();
        }

        public void Dispose()
        {
            keyText = null;
        }
    }
}
