using System.Security.Cryptography;
using System.Text;

namespace SyveNo.Libraries
{
    public static class CryptoHelper
    {
        /// <summary>
        /// Encrypts text with an RSA public key given as PEM or as base64 of its SubjectPublicKeyInfo;
        /// the result is base64 for "base64", otherwise hex.
        /// </summary>
        public static string RSAEncrypt(string publicKey, string text, string format, RSAEncryptionPadding padding)
        {
            using RSA rsa = RSA.Create();
            if (publicKey.Contains("-----BEGIN"))
                rsa.ImportFromPem(publicKey);
            else
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            byte[] data = rsa.Encrypt(Encoding.UTF8.GetBytes(text), padding);
            return format == "base64" ? Convert.ToBase64String(data) : Convert.ToHexString(data);
        }
    }
}
