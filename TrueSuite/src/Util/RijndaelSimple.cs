using System;
using System.Security.Cryptography;
using System.Text;

namespace TrueSuite.Util
{
    /// <summary>
    /// Encrypts the query that MainMenu sends to the web store redirect page (AES-256-CBC, key
    /// derived with PBKDF2). The key material is shared with that page.
    /// </summary>
    internal static class RijndaelSimple
    {
        private const string PassPhrase = "TrueSuite.WebStore";
        private const string SaltValue = "RenviNia.TrueSuite";
        private const int Iterations = 1000;

        /// <summary>
        /// Returns the cipher text as Base64, escaped for use in a URL query.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(PassPhrase, Encoding.UTF8.GetBytes(SaltValue), Iterations, HashAlgorithmName.SHA256))
            using (Aes aes = Aes.Create())
            {
                aes.Key = derive.GetBytes(32);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), derive.GetBytes(16));
                return Uri.EscapeDataString(Convert.ToBase64String(cipher));
            }
        }
    }
}
