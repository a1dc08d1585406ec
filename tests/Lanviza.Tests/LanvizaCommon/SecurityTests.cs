/*
 * Covers Signature.Verify over byte arrays and streams against an RSA public key exported as a CSP
 * blob. It also covers SecurityUtils: string encryption with a pass phrase, its failure on
 * malformed input, and a compression round trip.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Lanviza;
using Lanviza.Common.Security;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class SecurityTests
    {
        [Fact]
        public void SignatureVerifiesOnlyUntouchedDataWithTheRightKey()
        {
            byte[] data = Encoding.UTF8.GetBytes("update package");
            // A 2048-bit key signs with SHA-256 and PKCS#1 v1.5 padding. ExportCspBlob(false)
            // exports only the public part.
            using var rsa = new RSACryptoServiceProvider(2048);
            byte[] signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            byte[] publicKey = rsa.ExportCspBlob(false);

            Assert.True(Signature.Verify(data, signature, publicKey));
            Assert.True(Signature.Verify(new MemoryStream(data), signature, publicKey));

            // Flipping one bit of the data makes both overloads fail. A malformed key yields false
            // rather than an exception.
            data[0] ^= 1;
            Assert.False(Signature.Verify(data, signature, publicKey));
            Assert.False(Signature.Verify(new MemoryStream(data), signature, publicKey));
            Assert.False(Signature.Verify(data, signature, new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void EncryptedTextDecryptsWithThePassPhrase()
        {
            string first = SecurityUtils.EncryptString("secret text", "pass");
            string second = SecurityUtils.EncryptString("secret text", "pass");

            // Encrypting the same text twice gives different outputs, yet each decrypts with only
            // the pass phrase. So whatever varies is carried inside the encrypted text.
            Assert.NotEqual(first, second);
            Assert.Equal("secret text", SecurityUtils.DecryptString(first, "pass"));
            Assert.Equal("secret text", SecurityUtils.DecryptString(second, "pass"));
        }

        [Fact]
        public void DecryptingMalformedTextThrowsCryptographicException()
        {
            // Text that is no valid encrypted form throws CryptographicException.
            Assert.Throws<CryptographicException>(() => SecurityUtils.DecryptString("zz", "pass"));
        }

        [Fact]
        public void CompressedDataDecompressesToTheOriginal()
        {
            byte[] data = Encoding.ASCII.GetBytes(new string('a', 5000) + "end");

            byte[] compressed = SecurityUtils.Compress(data);

            // 5003 bytes, mostly a repeated letter, must shrink below 500 bytes, which is 5003 /
            // 10 in integer division.
            Assert.True(compressed.Length < data.Length / 10);
            Assert.Equal(data, SecurityUtils.Decompress(compressed));
        }
    }
}
