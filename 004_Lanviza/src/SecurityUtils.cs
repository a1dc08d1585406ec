/*
 * Static helpers for raw Deflate compression, pass-phrase string encryption, machine
 * fingerprinting, virtual-machine detection and fetching time from NTP servers. EncryptString and
 * DecryptString share one layout: a hex string of salt, then IV, then ciphertext, with the key
 * derived from the pass phrase and salt by Rfc2898DeriveBytes. The fingerprint methods concatenate
 * WMI values and hash them, with MD5 for the variant without a network address and SHA-256 for the
 * one with it. Both hashes are rendered as uppercase hex. GetTrustedTime tries two fixed servers
 * in turn through GetNtpTime.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Lanviza
{
    [Obfuscation(Exclude = false, Feature = "rename")]
    public static class SecurityUtils
    {
        /// <summary>
        /// Serves both as the key length and as the Rijndael block size in bits. A 256-bit block
        /// needs a 32-byte IV, which matches the 32 bytes GetRandomArray returns.
        /// </summary>
        private const int KEY_SIZE = 256;
        /// <summary>
        /// Alternative size for DecryptString only: 16-byte salt, IV and key, with a 128-bit block.
        /// </summary>
        private const int CLOUD_KEY_SIZE = 128;
        private const int DERIVATION_ITERATIONS = 1000;

        public static byte[] Compress(byte[] data)
        {
            var output = new MemoryStream();
            // The DeflateStream must be disposed before ToArray so that its final block reaches
            // output. The result is raw Deflate data with no header, readable by Decompress.
            using (var dstream = new DeflateStream(output, CompressionLevel.Optimal))
            {
                dstream.Write(data, 0, data.Length);
            }
            output.Flush();
            return output.ToArray();
        }

        public static byte[] Decompress(byte[] data)
        {
            var output = new MemoryStream();
            // Reads the whole input through the decompressor; malformed data makes CopyTo throw.
            using (var dstream = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                dstream.CopyTo(output);
                dstream.Flush();
            }
            output.Flush();
            return output.ToArray();
        }

        public static string EncryptString(string plainText, string passPhrase)
        {
            // Fresh random 32-byte salt and IV on each call, so encrypting the same text twice
            // yields different output.
            byte[] salt = GetRandomArray(),
                iv = GetRandomArray(),
                plainBytes = Encoding.UTF8.GetBytes(plainText);

            using (var derivedPassword = new Rfc2898DeriveBytes(passPhrase, salt, DERIVATION_ITERATIONS))
            {
                // A 32-byte key from 1000 iterations over the pass phrase and salt.
                byte[] keyBytes = derivedPassword.GetBytes(KEY_SIZE / 8);

                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = KEY_SIZE;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, iv))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                                // FlushFinalBlock writes the padded last block into memoryStream;
                                // reading the stream before this would miss that block.
                                cryptoStream.FlushFinalBlock();

                                // For a 2-byte plaintext, PKCS7 pads to one 32-byte block, giving
                                // 32 + 32 + 32 = 96 bytes, which become 192 hex characters.
                                byte[] cipherBytes = salt.Concat(iv).Concat(memoryStream.ToArray()).ToArray();

                                memoryStream.Close();
                                cryptoStream.Close();

                                return ByteArrayToHexString(cipherBytes);
                            }
                        }
                    }
                }
            }
        }

        public static string DecryptString(string cipherText, string passPhrase, bool useCloudKeySize = false)
        {
            // Sets both the slice lengths and the cipher parameters, so the flag must match how
            // the text was produced; the default matches EncryptString.
            var keySize = useCloudKeySize
                ? CLOUD_KEY_SIZE
                : KEY_SIZE;

            try
            {
                // With the default 32-byte slices, 96 decoded bytes split into salt 0-31, IV 32-63
                // and ciphertext 64-95. With the cloud size, each slice is 16 bytes.
                byte[] encryptedBytes = HexStringToByteArray(cipherText),
                    salt = encryptedBytes.Take(keySize / 8).ToArray(),
                    iv = encryptedBytes.Skip(keySize / 8).Take(keySize / 8).ToArray(),
                    encryptedText = encryptedBytes.Skip((keySize / 8) * 2).Take(encryptedBytes.Length - ((keySize / 8) * 2)).ToArray();

                using (var derivedPassword = new Rfc2898DeriveBytes(passPhrase, salt, DERIVATION_ITERATIONS))
                {
                    byte[] keyBytes = derivedPassword.GetBytes(keySize / 8);

                    using (var symmetricKey = new RijndaelManaged())
                    {
                        symmetricKey.BlockSize = keySize;
                        symmetricKey.Mode = CipherMode.CBC;
                        symmetricKey.Padding = PaddingMode.PKCS7;

                        using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, iv))
                        {
                            using (var memoryStream = new MemoryStream(encryptedText))
                            {
                                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    // Sized to the ciphertext length, which is an upper bound
                                    // because padding only adds bytes; only decryptedByteCount
                                    // bytes are decoded.
                                    var plainTextBytes = new byte[encryptedText.Length];
                                    int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as malformed hex or a padding error, surfaces as one
                // CryptographicException with the original as its inner exception.
                throw new CryptographicException("String decryption failed", e);
            }
        }

        private static byte[] GetRandomArray()
        {
            // Sized by KEY_SIZE, so salt and IV are both 32 bytes; DecryptString's default slicing
            // depends on this.
            byte[] iv = new byte[KEY_SIZE / 8];

            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(iv);
            }

            return iv;
        }

        public static string GetHardwareIdWithoutMacHash()
        {
            // Returns 32 uppercase hex characters.
            return GetHexMd5(GetHardwareIdWithoutMac());
        }

        private static string GetHardwareIdWithoutMac()
        {
            string fingerPrint;
            // Processor IDs, then the C: volume serial, then baseboard serials are appended in
            // this order, and changing the order or any source changes every resulting hash. A
            // null ProcessorID or SerialNumber adds nothing.
            using (var mos = new ManagementObjectSearcher("Select * From Win32_processor"))
            {
                fingerPrint = mos.Get()
                    .Cast<ManagementBaseObject>()
                    .Aggregate(string.Empty, (current, mo) => current + mo["ProcessorID"]?.ToString());
            }

            using (var disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\""))
            {
                disk.Get();
                // This value has no null check, so a missing serial throws at ToString.
                fingerPrint += disk["VolumeSerialNumber"].ToString();
            }

            using (var board = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
            {
                fingerPrint = board.Get()
                    .Cast<ManagementBaseObject>()
                    .Aggregate(fingerPrint, (current, mo) => current + mo["SerialNumber"]?.ToString());
            }
            return fingerPrint;
        }

        public static string GetHardwareIdHash(int adapterIndex)
        {
            var fingerPrint = GetHardwareIdWithoutMac();
            // Adapters whose name or description contains either word rank as virtual.
            var thirdPartyAdaptersNames = new[] { "virtual", "bluetooth" };

            // Keeps adapters whose type name contains ethernet, such as GigabitEthernet, or Wi-Fi
            // adapters. They are ranked by an additive score, lowest first: wired 0, Wi-Fi +100,
            // virtual +1000, USB +10000. A USB wired adapter (10000) therefore sorts after a
            // virtual Wi-Fi one (1100). Ties are ordered by MAC string, and adapterIndex picks a
            // position in that order.
            var networkInterface1 = NetworkInterface.GetAllNetworkInterfaces()
                .Select(ni => new
                {
                    IsEthernet = ni.NetworkInterfaceType.ToString().ToLower().Contains("ethernet"),
                    IsWifi = ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211,
                    IsUsb = (ni.Name + ni.Description).ToLower().Contains("usb"),
                    IsVirtual = thirdPartyAdaptersNames.Any(a => (ni.Name + ni.Description).ToLower().Contains(a)),
                    Address = ni.GetPhysicalAddress().ToString(),
                    NetworkInterfaceType = ni.NetworkInterfaceType.ToString()
                })
                .Where(ni => ni.IsEthernet || ni.IsWifi)
                .OrderBy(ni => (ni.IsWifi ? 100 : 0) + (ni.IsVirtual ? 1000 : 0) + (ni.IsUsb ? 10000 : 0))
                .ThenBy(ni => ni.Address)
                .Skip(adapterIndex)
                .FirstOrDefault();

            // An index past the end leaves only the hardware string, which SHA-256 hashes, so the
            // result still differs from GetHardwareIdWithoutMacHash.
            if (networkInterface1 is not null)
            {
                fingerPrint += networkInterface1.Address;
            }

            return GetHexSHA256(fingerPrint);
        }

        private static string GetHexSHA256(string contents)
        {
            // BitConverter's dashes are removed, leaving 64 uppercase hex characters.
            return BitConverter.ToString(_sha256.ComputeHash(Encoding.UTF8.GetBytes(contents))).Replace("-", string.Empty);
        }

        public static bool IsVirtual()
        {
            using (var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
            using (var items = searcher.Get())
            {
                // Returns true on the first computer-system record matching a hard-coded
                // manufacturer or model pattern. The last model test is exact and case-sensitive,
                // and a null Manufacturer or Model throws at ToString.
                foreach (var mac in items)
                {
                    string manufacturer = mac["Manufacturer"].ToString().ToLower();
                    if ((manufacturer == "microsoft corporation" && mac["Model"].ToString().ToUpperInvariant().Contains("VIRTUAL"))
                        || manufacturer.Contains("vmware") || mac["Model"].ToString() == "VirtualBox")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static string GetHexMd5(string contents)
        {
            return BitConverter.ToString(_md5.ComputeHash(Encoding.UTF8.GetBytes(contents))).Replace("-", string.Empty);
        }

        public static string ByteArrayToHexString(byte[] bytes)
        {
            // BitConverter gives dash-separated uppercase pairs, so {0x0A, 0xFF} becomes 0A-FF and
            // then 0AFF.
            var text = BitConverter.ToString(bytes);
            return text.Replace("-", "");
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            // Two characters per byte: 0AFF yields {0x0A, 0xFF}, and an empty string yields an
            // empty array. For an odd length, the last Substring runs past the end and throws.
            for (int i = 0; i < numChars; i += 2)
            {
                string substr = hex.Substring(i, 2);
                try
                {
                    // Non-hex characters throw FormatException, which is written to the console
                    // and rethrown unchanged.
                    bytes[i / 2] = Convert.ToByte(substr, 16);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            return bytes;
        }

        public static DateTime GetTrustedTime()
        {
            try
            {
                // A failure on the first server is discarded and the second is tried; only the
                // second failure is reported, wrapped with its cause.
                return GetNtpTime("time.google.com");
            }
            catch (Exception)
            {
                try
                {
                    return GetNtpTime("time.windows.com");
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Failed to get trusted time", e);
                }
            }
        }

        public static DateTime GetNtpTime(string ntpServer)
        {
            // A 48-byte request with only the first byte set; the reply is received into the same
            // buffer.
            var ntpData = new byte[48];
            ntpData[0] = 0x1B;

            // Uses the first resolved address on UDP port 123.
            var ipEndPoint = new IPEndPoint(Dns.GetHostEntry(ntpServer).AddressList[0], 123);

            ulong intPart, fractPart;

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(ipEndPoint);
                // Receive throws SocketException if no reply arrives within 30 seconds.
                socket.ReceiveTimeout = 30000;

                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();
            }

            // Seconds and fraction fields at byte offsets 40 and 44 arrive in network byte order,
            // while BitConverter reads in machine order. The swaps below therefore assume a
            // little-endian machine.
            intPart = BitConverter.ToUInt32(ntpData, 40);
            fractPart = BitConverter.ToUInt32(ntpData, 44);

            intPart = InvertByteOrder(intPart);
            fractPart = InvertByteOrder(fractPart);

            // The fraction is in units of 1/2^32 second, so fractPart 0x80000000 adds 500 ms. Both
            // products fit in a ulong because each part is at most 32 bits.
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
            // The epoch is built as UTC, so the ToUniversalTime call below leaves the value
            // unchanged.
            var networkDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)milliseconds);

            return networkDateTime.ToUniversalTime();
        }

        /// <summary>
        /// Created once when the class is initialized and reused by every hash call.
        /// </summary>
        private static readonly HashAlgorithm _md5 = MD5.Create();
        private static readonly HashAlgorithm _sha256 = SHA256.Create();

        private static uint InvertByteOrder(ulong x)
        {
            // Reverses the four low bytes, so 0x11223344 becomes 0x44332211; any higher bits are
            // dropped.
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
