using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SecureStorage
{
    /// <summary>
    /// AES encryption of stored texts: with a key the caller gives, with the program's own default
    /// key, or bound to this machine through DPAPI. Cipher texts are Base64, the IV before the data.
    /// </summary>
    internal static class CipherUtil
    {
        private static readonly byte[] defaultKey = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(typeof(CipherUtil).FullName));

        internal static string EncryptString(string text, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var stream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        stream.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>Throws a CryptographicException when the key is not the one the text was made with.</summary>
        internal static string DecryptString(object encrypted, byte[] key)
        {
            byte[] data = Convert.FromBase64String((string)encrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        internal static string EncryptWithDefaultKey(string text)
        {
            return EncryptString(text, defaultKey);
        }

        internal static string DecryptWithDefaultKey(string encrypted)
        {
            return DecryptString(encrypted, defaultKey);
        }

        /// <summary>Encrypts for this machine only (DPAPI, machine scope), as Base64.</summary>
        internal static string ProtectWithMachineEntropy(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.LocalMachine));
        }
    }
}
