/*
 * Validates a product license kept in a local key file or fetched from a license server, and
 * tracks which features and sensors it unlocks. The product license line is decrypted with a
 * hardware id, trying several network adapters, then an id without MAC, then other key forms. It
 * is then split on ';' and its last field checked as an RSA signature before type, dates, grace
 * duration, features and viewer count are stored on the singleton Instance. Demo licenses are also
 * compared against a trusted time or a locally extrapolated one. The key file holds the product
 * license first, then 8-character offline keys and encrypted sensor licenses; one semaphore
 * serializes file access and another guards license state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using FastHashes;
using GalaSoft.MvvmLight.Ioc;
using Lanviza.Common.Utils;

namespace Lanviza {
    [Obfuscation(Exclude = false, Feature = "rename")]
    public class License : IFeatureLicense {
        /// <summary>
        /// Null until a product or server license has been parsed, so IsFeatureLicensed returns
        /// false before any successful check.
        /// </summary>
        private HashSet<LicensedFeature> _features;
        /// <summary>
        /// Entries are compared against sensorTypeName + sensorSerialNumber in IsSensorRegistered
        /// and filled from the first two fields of decrypted sensor licenses.
        /// </summary>
        private readonly HashSet<string> _licensedSensors = new HashSet<string>();

        /// <summary>
        /// Cached lazily by HardwareIdWithMac and overwritten by GetHardwareIdWithMac when another
        /// adapter yields a non-empty id.
        /// </summary>
        private string _hardwareIdWithMac;
        private string _hardwareIdWithoutMac;

        private DateTime _lastLicenseCheck = DateTime.MinValue;

        private readonly TimeSpan _licenseCheckInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Reset to 10 when the license has no VPACS feature; if the viewer-count field fails to
        /// parse, int.TryParse leaves it at 0 and Check returns Invalid.
        /// </summary>
        private int _viewerLicensesCount = 10;
        /// <summary>
        /// Guards the parsed license fields and sensor caches; a SemaphoreSlim is not reentrant, so
        /// code holding it must not call IsFeatureLicensed or IsSensorRegistered.
        /// </summary>
        private readonly SemaphoreSlim _licenseCheckSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// LoadLicenseData acquires this itself, so writers call LoadLicenseData before waiting
        /// here; waiting first would deadlock.
        /// </summary>
        private readonly SemaphoreSlim _licenseFileSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Filled only by LoadLicensedSensors from 8-character lines of the key file and matched
        /// against GetOfflinePanelKey results.
        /// </summary>
        private readonly HashSet<string> _offlineLicenses = new HashSet<string>();
        /// <summary>
        /// Cleared when the product license decrypts only with HardwareIdWithoutMac, which switches
        /// HardwareID to the combined form.
        /// </summary>
        public bool IsHardwareIdWithMacUsed { get; private set; } = true;

        /// <summary>
        /// Set once on the first parsed license; the demo grace period is counted from it.
        /// </summary>
        public DateTime FirstCheckTime { get; private set; } = DateTime.MinValue;

        public DateTime LastCheckServerTime { get; private set; } = DateTime.MinValue;
        public DateTime LastCheckLocalTime { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Only the static Instance is created, so all license state is shared process-wide.
        /// </summary>
        protected License() { }

        /// <summary>
        /// How many VPACS viewers this license would allow to run
        /// </summary>
        public int ViewerLicensesCount {
            get => _viewerLicensesCount;
            private set => _viewerLicensesCount = value;
        }

        /// <summary>
        /// Hex text of a compressed CSP key blob, turned into an RSA key in VerifySignature.
        /// </summary>
        private static string PublicKey =>
            "0194006BFF0602000000A40000525341310004000001000100CD40E1"
            + "CFBF141E772974DAC7CC143B6B022D5ACCFCABCB63F582B38BE8BDA1"
            + "3F4ABB1F60D365118D9BA1C1EB97F3C140DFC9A40E15EEB4323D96BC"
            + "8D894C6744A5CEE16F753930C594D40E355C45A938F71CA2C73BD4C5"
            + "4A1BEEDBC895B1BBD6B3E3C2286571A0A1EC7A175BD9BC6CDCAD430B"
            + "3E6588A47419E470781B6BA0C1";

        public LicenseType LicenseType { get; private set; }

        public DateTime GeneratedTime { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        /// <summary>
        /// Grace period in seconds during which a demo license stays valid while no trusted time
        /// has been obtained.
        /// </summary>
        public int LimitedModeDuration { get; private set; }

        /// <summary>
        /// Without the MAC variant, the id is the no-MAC hash followed by the MAC hash.
        /// </summary>
        public string HardwareID => IsHardwareIdWithMacUsed ? HardwareIdWithMac : HardwareIdWithoutMac + HardwareIdWithMac;

        public string HardwareIdWithoutMac => _hardwareIdWithoutMac ?? (_hardwareIdWithoutMac = SecurityUtils.GetHardwareIdWithoutMacHash());

        public string HardwareIdWithMac => _hardwareIdWithMac ?? (_hardwareIdWithMac = SecurityUtils.GetHardwareIdHash(0));

        public static License Instance { get; } = new License();

        /// <summary>
        /// Blocks until any running Check finishes, so a caller never sees a half-replaced feature
        /// set.
        /// </summary>
        public bool IsFeatureLicensed(LicensedFeature feature) {
            _licenseCheckSemaphore.Wait();
            try {
                return _features?.Contains(feature) ?? false;
            }
            finally {
                _licenseCheckSemaphore.Release();
            }
        }

        public static string LicenseFilePath { get; } = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Lanviza",
            "Lanviza.key");

        /// <summary>
        /// Runs a WMI processor query purely as a probe: any exception yields false, success yields
        /// true.
        /// </summary>
        public bool CheckWmi() {
            try {
                using var searcher = new ManagementObjectSearcher("Select * From Win32_processor");
                searcher.Get();
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Check license using the license data
        /// Checks server license if licenseServer is not empty
        /// </summary>
        public LicenseCheckResult Check(string licenseData, string licenseServer = null) {
            // Thrown before taking the semaphore, so a virtual machine never reaches license
            // parsing.
            if(SecurityUtils.IsVirtual()) {
                throw new PlatformNotSupportedException();
            }
            _licenseCheckSemaphore.Wait();
            try {
                // A valid server license wins outright; any other server result falls back to the
                // local license data.
                if(!string.IsNullOrWhiteSpace(licenseServer)) {
                    var result = CheckLicenseFromServer(licenseServer);
                    if(result == LicenseCheckResult.Valid) {
                        IsLicenseFromServer = true;
                        return result;
                    }
                    IsLicenseFromServer = false;
                }

                if(string.IsNullOrWhiteSpace(licenseData)) {
                    return LicenseCheckResult.Missing;
                }

                //trying with different adapters id
                var plainText = string.Empty;
                // Adapter index i starts at 0; the loop stops on a successful decrypt or when an
                // index returns the same id as the previous one, e.g. if index 2 repeats index 1's
                // hash.
                var i = 0;
                string hwId = null;
                string newHwId;
                try {
                    while((newHwId = GetHardwareIdWithMac(i)) != hwId) {
                        hwId = newHwId;
                        try {
                            plainText = SecurityUtils.DecryptString(licenseData, hwId);
                            break;
                        }
                        catch(CryptographicException) {
                            i++;
                        }
                    }

                    // Still empty means no adapter id worked; if this no-MAC decrypt also throws,
                    // the outer catch takes over with hwId holding HardwareIdWithoutMac.
                    if(plainText == string.Empty) { //try to decrypt license without MAC
                        hwId = HardwareIdWithoutMac;
                        plainText = SecurityUtils.DecryptString(licenseData, hwId);
                        IsHardwareIdWithMacUsed = false;
                    }
                }
                catch(CryptographicException) {
                    // Retries the same id with DecryptString's third argument false;
                    // IsHardwareIdWithMacUsed is not changed on these fallback paths.
                    try { //license with mac\
                        plainText = SecurityUtils.DecryptString(licenseData, hwId, false);
                    }
                    catch(CryptographicException) {
                        try { //license with machine name
                            // Last fallback keys the decrypt with the machine name, an underscore
                            // and the id.
                            plainText = SecurityUtils.DecryptString(licenseData, Environment.MachineName + '_' + hwId, false);
                        }
                        catch(CryptographicException) {
                            return LicenseCheckResult.Invalid;
                        }
                    }
                }

                var parts = plainText.Split(';');
                // Fields 0 to 6 are read below and the last field is the signature, so shorter
                // texts are rejected before any indexing.
                if(parts.Length < 7) {
                    return LicenseCheckResult.Invalid;
                }

                if(!VerifySignature(parts)) {
                    return LicenseCheckResult.Invalid;
                }

                // A type named Temporary is read as ClinicDemo; any other unknown name makes
                // Enum.Parse throw out of Check, with the semaphore still released by finally.
                parts[0] = parts[0].Replace("Temporary", "ClinicDemo");
                LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), parts[0]);

                // Dates are parsed with the invariant culture and converted to UTC.
                GeneratedTime = DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                StartTime = DateTime.Parse(parts[2], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                EndTime = DateTime.Parse(parts[3], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                LimitedModeDuration = int.Parse(parts[4], CultureInfo.InvariantCulture);

                // A license only covers builds dated within a year of StartTime; a product dated
                // thirteen months after StartTime gets Outdated.
                if(VEnvironment.ProductDate > StartTime.AddYears(1)) {
                    return LicenseCheckResult.Outdated;
                }

                // MiniPACS is read as VPACS; the list is comma-separated and an unknown feature
                // name makes Enum.Parse throw.
                var featuresStr = parts[5].Replace("MiniPACS", "VPACS");

                _features = new HashSet<LicensedFeature>(featuresStr.Split(',').Select(s => (LicensedFeature)Enum.Parse(typeof(LicensedFeature), s)));
                if(_features.Contains(LicensedFeature.VPACS) && parts.Length >= 7) {
                    if(!int.TryParse(parts[6], out _viewerLicensesCount)) {
                        return LicenseCheckResult.Invalid;
                    }
                }
                else {
                    _viewerLicensesCount = 10;
                }
                // Acquisition always implies ImageProcessing.
                if(_features.Contains(LicensedFeature.Acquisition) && !_features.Contains(LicensedFeature.ImageProcessing)) {
                    _features.Add(LicensedFeature.ImageProcessing);
                }

                if(FirstCheckTime == DateTime.MinValue) {
                    FirstCheckTime = DateTime.UtcNow;
                }

                // Demo licenses need a trusted clock; if fetching it fails, the previous server
                // time is advanced by local elapsed time, e.g. server time T and 300 local seconds
                // since the last check give T plus 300 seconds.
                if(IsDemoLicense) {
                    try {
                        this.LastCheckServerTime = SecurityUtils.GetTrustedTime();
                    }catch {
                        if(this.LastCheckServerTime > DateTime.MinValue) {
                            //assuming time is correct in span, computer may have no Internet connection
                            this.LastCheckServerTime = this.LastCheckServerTime.AddSeconds((DateTime.UtcNow - this.LastCheckLocalTime).TotalSeconds);
                        }
                    }
                    this.LastCheckLocalTime = DateTime.UtcNow;

                    // No trusted time ever obtained: the license is valid only until
                    // LimitedModeDuration seconds after FirstCheckTime, e.g. a duration of 50
                    // allows the first 50 seconds.
                    if(this.LastCheckServerTime == DateTime.MinValue) {
                        return LastCheckLocalTime > FirstCheckTime.AddSeconds(LimitedModeDuration)
                               ? LicenseCheckResult.LimitedExpired
                               : LicenseCheckResult.Valid;
                    }

                    if(this.LastCheckServerTime < StartTime) {
                        return LicenseCheckResult.NotStarted;
                    }

                    if(this.LastCheckServerTime > EndTime) {
                        return LicenseCheckResult.Expired;
                    }

                    return LicenseCheckResult.Valid;
                }

                // Non-demo licenses skip date checks here; anything other than LifeTime reports
                // Temporary, which CheckLicense does not turn into an exception.
                return LicenseType == LicenseType.LifeTime ? LicenseCheckResult.Valid : LicenseCheckResult.Temporary;
            }
            finally {
                _licenseCheckSemaphore.Release();
            }
        }
        private bool IsDemoLicense {
            get {
                return LicenseType == LicenseType.ClinicDemo || LicenseType == LicenseType.DealerDemo;
            }
        }

        /// <summary>
        /// Index 0 is the cached default id; for other indexes a non-empty hash replaces the cache,
        /// so later HardwareIdWithMac reads return the last adapter tried.
        /// </summary>
        private string GetHardwareIdWithMac(int adapterIndex) {
            if(adapterIndex == 0) {
                return HardwareIdWithMac;
            }
            var hwId = SecurityUtils.GetHardwareIdHash(adapterIndex);
            if(!string.IsNullOrWhiteSpace(hwId)) {
                _hardwareIdWithMac = hwId; //to prevent CryptographicException on firts retry
            }
            return hwId;
        }

        /// <summary>
        /// The last field is a Base64 signature over the other fields rejoined with ';' as UTF-8,
        /// checked with SHA-1 and PKCS#1 v1.5 padding; a bad Base64 signature returns false, while
        /// key import errors propagate.
        /// </summary>
        static bool VerifySignature(string[] parts) {
            var signaturePart = parts.Last();
            using var rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(SecurityUtils.Decompress(SecurityUtils.HexStringToByteArray(PublicKey)));
            parts = parts.Take(parts.Length - 1).ToArray();
            try {
                var data = System.Text.Encoding.UTF8.GetBytes(string.Join(";", parts));
                if(!rsa.VerifyData(data, Convert.FromBase64String(signaturePart), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)) {
                    return false;
                }
            }
            catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when the latest Check succeeded through the license server.
        /// </summary>
        public bool IsLicenseFromServer { get; private set; }

        /// <summary>
        /// Fetches over HTTP on port 9001 with HardwareIdWithMac as id; a valid reply becomes a
        /// ClinicDemo license with Viewer plus optional features, starting today with a 50-second
        /// grace period, and Check returns it without the demo date checks.
        /// </summary>
        LicenseCheckResult CheckLicenseFromServer(string licenseServer) {
            using var client = new WebClient();
            string license;
            try {
                var url = new UriBuilder(Uri.UriSchemeHttp, licenseServer, 9001, "/license/GetLicense", "?id=" + HardwareIdWithMac).ToString();
                license = client.DownloadString(url);
            }
            catch(Exception) {
                return LicenseCheckResult.Invalid;
            }
            var (isValid, expirationTime, isChiropractor, isStitching) = CheckRemoteLicenseValid(license);
            if(isValid) {
                _features = new HashSet<LicensedFeature>(new[] { LicensedFeature.Viewer });
                if(isChiropractor) {
                    _features.Add(LicensedFeature.ChiropractorTools);
                }
                if(isStitching) {
                    _features.Add(LicensedFeature.Stitching);
                }
                GeneratedTime = StartTime = DateTime.Today;
                EndTime = expirationTime;
                LimitedModeDuration = 50;
                LicenseType = LicenseType.ClinicDemo;

                FirstCheckTime = LastCheckLocalTime = DateTime.Now;
                LastCheckServerTime = DateTime.UtcNow;
                return LicenseCheckResult.Valid;
            }
            return LicenseCheckResult.Invalid;
        }

        (bool isValid, DateTime expirationTime, bool isCh, bool isStitch) CheckRemoteLicenseValid(string license) {

            (bool isValid, DateTime expirationTime, bool isCh, bool isStitch) result = (false, DateTime.MinValue, false, false);
            try {
                // Quotes are stripped before decrypting; the plain text holds a UTC FILETIME
                // expiry, a chiropractor flag and an optional stitching flag.
                license = license.Replace("\"", string.Empty);
                var plainText = SecurityUtils.DecryptString(license, HardwareIdWithMac, false);
                var parts = plainText.Split(';');
                var isStitching = false;
                if(parts.Length < 2) {
                    return result;
                }
                // An expired time or any field that fails to parse returns the all-false default;
                // only CryptographicException is caught, so other errors propagate.
                if (long.TryParse(parts[0], out var seconds)) {
                    var expTime = DateTime.FromFileTimeUtc(seconds);
                    if (expTime > DateTime.UtcNow) {
                        if (bool.TryParse(parts[1], out bool isChiropractor)) {
                            if(parts.Length == 2 || bool.TryParse(parts[2], out isStitching)) {
                                return (true, expTime, isChiropractor, isStitching);
                            }
                        }
                    }
                }
                return result;
            }
            catch(CryptographicException) {
                return result;
            }
        }

        /// <summary>
        /// The grace-period note appears only for non-lifetime licenses that never obtained a
        /// server time.
        /// </summary>
        public override string ToString() {
            return LicenseType == LicenseType.LifeTime
                   ? "Lifetime license valid from " + StartTime.ToShortDateString()
                   : "Temporary license valid from " + StartTime.ToShortDateString() + " to " +
                     EndTime.ToShortDateString() + (LastCheckServerTime == DateTime.MinValue ?
                         string.Format("\nLicense verification failed, grace period of {0} seconds is in use", LimitedModeDuration) :
                         string.Empty);
        }

        /// <summary>
        /// Fast path: an already licensed feature is only checked against EndTime using the local
        /// clock; otherwise the key file is re-read and rechecked, and each failing result becomes
        /// a LicensingException while Valid and Temporary return normally.
        /// </summary>
        public void CheckLicense(LicensedFeature feature) {
            LicensingException GetLicenseExpiration() => new LicensingException("Licensed period has expired on this machine. You need to obtain a new license.");

            //License precheck
            if(Instance.IsFeatureLicensed(feature)) {
                if(EndTime <= DateTime.Now && LicenseType != LicenseType.LifeTime) {
                    throw GetLicenseExpiration();
                }

                return;
            }
            var licenseData = LoadLicenseData();
            // Only the first key-file line is the product license, and no server is passed, so
            // this path never contacts the license server.
            var result = Instance.Check(licenseData.FirstOrDefault());
            if(result == LicenseCheckResult.Valid && !Instance.IsFeatureLicensed(feature)) {
                result = LicenseCheckResult.FeatureMissing;
            }

            switch(result) {
                case LicenseCheckResult.Missing:
                    throw new LicensingException(
                        "License is missing on this machine. You need to obtain a license in order to run this application.");

                case LicenseCheckResult.Invalid:
                    throw new LicensingException("License is invalid on this machine. You need to obtain a new license.");

                case LicenseCheckResult.NotStarted:
                    throw new LicensingException("Licensed period has not yet started on this machine. Please check back later.");

                case LicenseCheckResult.Expired:
                    throw GetLicenseExpiration();

                case LicenseCheckResult.LimitedExpired:
                    throw new LicensingException("The system couldn't verify your license. Please make sure you are connected to the Internet and restart the application.");

                case LicenseCheckResult.FeatureMissing:
                    throw new LicensingException(string.Format("{0} feature is not included in the license you have. You need to obtain a new license", feature));

                case LicenseCheckResult.Outdated:
                    throw new LicensingException("You can't use the new version of the application with an outdated license. Please contact support for the license renewal.");
            }
        }
        public string[] LoadLicenseData() {
            _licenseFileSemaphore.Wait();
            try {
                // Splits on any whitespace and drops empty entries; a missing file gives an empty
                // array.
                var licenseData = (System.IO.File.Exists(LicenseFilePath) ? System.IO.File.ReadAllText(LicenseFilePath) : string.Empty)
                   .Split()
                   .Select(l => l.Trim())
                   .Where(l => !string.IsNullOrEmpty(l))
                   .ToArray();
                // Offline keys are recognised purely by being 8 characters long, and more than
                // three of them is rejected.
                if(licenseData.Count(l => l.Length == 8) > 3) {
                    throw new LicensingException("No more then 3 offline licenses supported");
                }
                return licenseData;
            }
            finally {
                _licenseFileSemaphore.Release();
            }
        }

        public bool IsSensorRegistered(string sensorSerialNumber, string sensorTypeName) {
            // A parsed demo license accepts every sensor, checked without taking the semaphore.
            if(IsDemoLicense && GeneratedTime != default) {
                return true;
            }
            _licenseCheckSemaphore.Wait();
            try {
                var sensorId = sensorTypeName + sensorSerialNumber;
                if(_licensedSensors.Contains(sensorId)) {
                    return true;
                }
                var licenseData = LoadLicenseData();
                // _offlineLicenses is filled by LoadLicensedSensors, so it is empty on the first
                // call in a process.
                var offlineKey = GetOfflinePanelKey(licenseData.FirstOrDefault(), sensorTypeName, sensorSerialNumber);
                if(_offlineLicenses.Contains(offlineKey)) {
                    _licensedSensors.Add(sensorId);
                    return true;
                }
                LoadLicensedSensors(licenseData);
                return _licensedSensors.Contains(sensorId);
            }
            finally {
                _licenseCheckSemaphore.Release();
            }
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of "licenseKey$manufacturer$serial" with HalfSipHash and returns
        /// uppercase hex without dashes, e.g. bytes 1A 2B become "1A2B".
        /// </summary>
        public string GetOfflinePanelKey(string licenseKey, string manufacturer, string serial) {
            var h = new HalfSipHash();

            var newKeymash = licenseKey + '$' + manufacturer + '$' + serial;
            var bytesKeymash = System.Text.Encoding.Unicode.GetBytes(newKeymash);
            return BitConverter.ToString(h.ComputeHash(bytesKeymash)).Replace("-", string.Empty);
        }



        /// <summary>
        /// Sensor ids are rebuilt from scratch while offline keys accumulate; the first line is
        /// skipped as the product license.
        /// </summary>
        void LoadLicensedSensors(string[] licenseData) {
            _licensedSensors.Clear();
            foreach(var line in licenseData.Where(l => !string.IsNullOrEmpty(l)).Skip(1)) {// skip product license
                if(line.Length == 8) {
                    _offlineLicenses.Add(line);
                    continue;
                }
                var serialType = DecryptSensorLicense(line);
                if(!string.IsNullOrWhiteSpace(serialType)) {
                    _licensedSensors.Add(serialType);
                }
            }
        }

        /// <summary>
        /// Tries the MAC id then the no-MAC id; at least three fields and a valid signature are
        /// required, and the first two fields concatenated form the sensor id.
        /// </summary>
        private string DecryptSensorLicense(string license) {
            string plainText;
            try {
                plainText = SecurityUtils.DecryptString(license, HardwareIdWithMac);
            }
            catch(CryptographicException) {
                try {
                    plainText = SecurityUtils.DecryptString(license, HardwareIdWithoutMac);
                }
                catch(CryptographicException) {
                    return null;
                }
            }
            var parts = plainText.Split(';');
            if(parts.Length < 3) {
                return null;
            }

            if(!VerifySignature(parts)) {
                return null;
            }

            return parts[0] + parts[1];
        }

        public async Task SetSensorsLicenses(IEnumerable<string> licenses) {
            // Lazy query: licenses are decrypted and filtered only while the file is being
            // written.
            var validLicenses = licenses.Where(l => !string.IsNullOrWhiteSpace(DecryptSensorLicense(l)));

            var licenseData = LoadLicenseData();
            await _licenseFileSemaphore.WaitAsync();
            try {
                // Rewrites the whole file as product license, existing offline keys and valid
                // sensor licenses; an empty key file makes licenseData[0] throw.
                using var file = System.IO.File.Create(LicenseFilePath);
                using var writer = new System.IO.StreamWriter(file);
                await writer.WriteLineAsync(licenseData[0]); // product license
                foreach(var offlineLicense in licenseData.Where(l => l.Length == 8)) {
                    await writer.WriteLineAsync(offlineLicense);
                }
                foreach(var sensorLicense in validLicenses) {
                    await writer.WriteLineAsync(sensorLicense);
                }
            }
            finally {
                _licenseFileSemaphore.Release();
            }
        }

        public async Task SetLicense(string licenseCode) {
            var licenseData = LoadLicenseData();
            await _licenseFileSemaphore.WaitAsync();
            try {
                VEnvironment.EnsurePath(LicenseFilePath);
                // Replaces only the first line and keeps the following lines, joined with "\n".
                var text = string.Join("\n", new[] { licenseCode }.Concat(licenseData.Skip(1)));
                System.IO.File.WriteAllText(LicenseFilePath, text);
            }
            finally {
                _licenseFileSemaphore.Release();
            }            
        }

        /// <summary>
        /// Reflects only keys already loaded by LoadLicensedSensors.
        /// </summary>
        public bool HasOfflineKey(string offlinePanelKey) => _offlineLicenses.Contains(offlinePanelKey);

        public async Task AddOfflineKey(string offlinePanelKey) {
            await _licenseFileSemaphore.WaitAsync();
            try {
                VEnvironment.EnsurePath(LicenseFilePath);
                // Appends on a new line without updating _offlineLicenses; the three-key limit is
                // enforced at the next LoadLicenseData.
                System.IO.File.AppendAllText(LicenseFilePath, "\n" + offlinePanelKey);
            }
            finally {
                _licenseFileSemaphore.Release();
            }
        }
    }
}
