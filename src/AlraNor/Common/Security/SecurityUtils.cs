using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AlraNor.Common.Security
{
    /// <summary>
    /// File hash checks and RSA encryption with a public key.
    /// </summary>
    internal static class SecurityUtils
    {
        /// <summary>
        /// True when the file exists and its SHA-256 hash, as hex, equals the expected hash
        /// (case ignored).
        /// </summary>
        public static bool ValidateFileHash(string path, string expectedHash)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                string hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, expectedHash, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 text with the RSA key given as XML (PKCS#1 v1.5 padding); the result
        /// is base64.
        /// </summary>
        public static string EncryptStringRSA(string text, string xmlKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlKey);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }
    }
}
