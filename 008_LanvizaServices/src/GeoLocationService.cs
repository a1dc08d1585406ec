/*
 * Decides at start-up whether the machine appears to be in a country on a fixed block list, and
 * stores the answer in IsCloudBlockedCountry. CheckCloudBlockedCountry tests several signals in
 * order and stops at the first hit. First comes an online IP-based country lookup, then the local
 * time zone's standard name, then the current region and the Windows user location, and last the
 * culture and UI culture names. The Windows location is read through kernel32 calls, so it needs
 * Windows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Lanviza.Interfaces;

namespace Lanviza.Services {
    public class GeoLocationService : IGeoLocationService, IStartable
    {
        [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, ExactSpelling = true, SetLastError=true)]
        private static extern int GetUserGeoID(GeoClass geoClass);
        [DllImport("kernel32.dll")]
        static extern int GetUserDefaultLCID();

        [DllImport("kernel32.dll")]
        private static extern int GetGeoInfo(int geoid, int geoType, System.Text.StringBuilder lpGeoData,
            int cchData, int langid);
        private const int GEO_FRIENDLYNAME = 0x00000008;
        public string GetMachineCurrentLocation()
        {
            // GetUserGeoID with the Nation class gives the user's country geo id. GetGeoInfo with
            // GEO_FRIENDLYNAME writes that id's display name, in the user's default language, into
            // the 100-character buffer. The return values are ignored, so if the calls fail the
            // buffer is left empty.
            var id = GetUserGeoID(GeoClass.Nation);
            var lcid = GetUserDefaultLCID();
            var sb = new System.Text.StringBuilder(100);
            GetGeoInfo(id, GEO_FRIENDLYNAME, sb, sb.Capacity, lcid);
            return sb.ToString().Trim();
        }

        private enum GeoClass : int
        {
            Nation = 16, // The nation.
            Region = 14 // The region.
        }

        private readonly ILogger<GeoLocationService> _log;
        private readonly HttpClient _httpClient = new HttpClient();

        
        public GeoLocationService(ILogger<GeoLocationService> log)
        {
            _log = log;
            _httpClient.Timeout = TimeSpan.FromSeconds(1000);
        }

        public async Task<bool> CheckCloudBlockedCountry()
        {
            var blockedCountries = new HashSet<string> {"india", "russia"};
            var blockedLocales = new HashSet<string> {"ru"};

            // A null country means the online lookup failed, and the checks fall through to the
            // local signals.
            var country = (await CheckCountryOnline())?.ToLower();
            if (country != null && blockedCountries.Contains(country))
            {
                return true;
            }

            // The time zone is matched by substring, so any zone whose standard name contains a
            // listed country name counts.
            var timeZoneName = TimeZoneInfo.Local.StandardName.ToLower();
            if (blockedCountries.Any(c => timeZoneName.Contains(c)))
            {
                return true;
            }

            var machineCountry = RegionInfo.CurrentRegion.EnglishName.ToLower();
            var machineLocation = GetMachineCurrentLocation().ToLower();
            // These comparisons need the whole lowercase English name or friendly name to equal a
            // listed country.
            if (blockedCountries.Contains(machineCountry) || blockedCountries.Contains(machineLocation))
            {
                return true;
            }
            
            var currentCultureName = CultureInfo.CurrentCulture.Name.ToLower();
            var currentUICultureName = CultureInfo.CurrentUICulture.Name.ToLower();
            // Culture names are matched by substring, so "ru-ru" matches "ru", as would any other
            // culture name containing those two letters.
            if (blockedLocales.Any(c => currentCultureName.Contains(c) || currentUICultureName.Contains(c)))
            {
                return true;
            }

            return false;
        }

        private async Task<string> CheckCountryOnline()
        {
            const string url = "http://ip2c.org/s";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            try
            {
                var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                // The reply is split on semicolons and its last field is taken as the country; for
                // example, a reply of "x;y;Name" gives "name".
                var content = (await response.Content.ReadAsStringAsync()).Split(';');
                var result = content.Last().Trim().ToLower();
                _log.LogInformation("Online detected country: " + result.ToUpper());
                return result;
            }
            catch (Exception e)
            {
                _log.LogDebug(e, "Can't check geo location online.");
                return null;
            }
        }

        public bool IsStarted { get; }

        public async Task Start()
        {
            // IsCloudBlockedCountry stays false until this check has completed.
            IsCloudBlockedCountry = await CheckCloudBlockedCountry();
        }

        public bool IsCloudBlockedCountry { get; private set; }

        public Task Stop()
        {
            return Task.CompletedTask;
        }
    }
}
