/*
 * Checks RSA signatures made with SHA-256 and PKCS#1 v1.5 padding, taking the public key as a
 * CryptoAPI key blob. Every exception, whether from an unreadable key or from verification, is
 * swallowed, so false means either a wrong signature or unusable input.
 */
using System.IO;
using System.Security.Cryptography;

namespace Lanviza.Common.Security
{
    public static class Signature
    {
        private static readonly HashAlgorithmName HashAlgorithm = HashAlgorithmName.SHA256;
        private static readonly RSASignaturePadding Padding = RSASignaturePadding.Pkcs1;

        public static bool Verify(byte[] data, byte[] signature, byte[] publicKey)
        {
            try
            {
                using (var rsa = RSAWithKey(publicKey))
                {
                    return rsa.VerifyData(data, signature, HashAlgorithm, Padding);
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// The stream is hashed from its current position to its end.
        /// </summary>
        public static bool Verify(Stream data, byte[] signature, byte[] publicKey)
        {
            try
            {
                using (var rsa = RSAWithKey(publicKey))
                {
                    return rsa.VerifyData(data, signature, HashAlgorithm, Padding);
                }
            }
            catch
            {
            }

            return false;
        }

        private static RSACryptoServiceProvider RSAWithKey(byte[] key)
        {
            // ImportCspBlob expects the blob format that ExportCspBlob produces; each call builds
            // and disposes its own provider.
            var cp = new RSACryptoServiceProvider();
            cp.ImportCspBlob(key);
            return cp;
        }
    }
}
