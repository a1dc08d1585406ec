/*
 * Uploads DICOM instances to a cloud DICOMweb store with STOW-RS, finds and deletes stored
 * instances, and calls a token-service backend for teleradiology read requests, notifications and
 * reports. All requests share one HttpClient and one cached bearer token in _accessToken. The
 * store, delete and find paths obtain the token through GetAccessToken, which can fall back to a
 * sign-in. The teleradiology paths use EnsureToken and SendWithToken, which empties the token
 * after a 401. SelectOrganization has to run before these calls, because the request URLs read the
 * organization and location it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GoogleFirebaseAuthLib.AuthProviders;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanviza.Common.Utils;
using Lanviza.Services.Cloud.Models;

namespace Lanviza.Services.Cloud
{
    /// <summary>
    /// Every request goes through the single _httpClient and carries whatever token is cached in
    /// _accessToken when the request is built.
    /// </summary>
    public class GALNONIXClient
    {
        private readonly HttpClient _httpClient;

        private readonly GalnonixAuthClient _authClient;
        private readonly ILogger _log;
        /// <summary>
        /// Set only by SelectOrganization; its Id and BigQueryDatasetID go into the token-service
        /// URLs.
        /// </summary>
        private Organization _organization;
        /// <summary>
        /// Its DicomPath builds the DICOMweb URLs and its BigQueryTableID builds the read-request
        /// URL.
        /// </summary>
        private Location _location;

        /// <summary>
        /// Empty means no token yet: GetAccessToken and EnsureToken fetch one only when the length
        /// is zero, and SendWithToken resets it to empty after a 401.
        /// </summary>
        private string _accessToken = "";

        public GALNONIXClient(GalnonixAuthClient authClient, ILogger logger)
        {
            _log = logger;
            _authClient = authClient;
            _httpClient = new HttpClient();
            // 1000 seconds, well above HttpClient's 100-second default; it applies to every
            // request this client sends.
            _httpClient.Timeout = TimeSpan.FromSeconds(1000);
        }

        /// <summary>
        /// On the early error returns, the previous organization and location stay selected, except
        /// when an organization has no locations: then the new organization is kept and _location
        /// becomes null.
        /// </summary>
        public void SelectOrganization(int companyIndex, int locationIndex)
        {
            _log.Log(LogLevel.Debug, $"Selecting Cloud organization: {companyIndex},{locationIndex}");
            var userData = _authClient?.GalnonixUserData;
            if (userData == null)
            {
                _log.Log(LogLevel.Error, "Cloud UserData is null!!!");
                return;
            }

            if (!userData.Roles.Any())
            {
                _log.Log(LogLevel.Error, "User Roles are empty!");
                return;
            }

            // Only indexes at or past the count are reset, e.g. companyIndex 3 with two roles
            // selects Roles[0].
            if (companyIndex >= userData.Roles.Count) // Select first company on invalid index
                companyIndex = 0;

            _organization = userData.Roles[companyIndex].Organization;

            // _organization is already replaced at this point, so an organization without
            // locations stays selected with no location.
            if (!_organization.Locations.Any())
            {
                _log.Log(LogLevel.Error, "User Roles are empty!");
                _location = null;
                return;
            }

            if (locationIndex >= _organization.Locations.Count) // Select first location on invalid index
                locationIndex = 0;
            _location = _organization.Locations[locationIndex];
            _log.Log(LogLevel.Debug, $"Cloud dicomStore: {_location.DicomPath} ; bigQueryTableId: {_location.BigQueryTableID} ; organizationId: {_organization.Id} ; bigQueryDatasetId: {_organization.BigQueryDatasetID}");
        }

        /// <summary>
        /// Store instance
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="signInParam"></param>
        /// <param name="isMigration"></param>
        /// <returns>ValueTuple with the retrieve URL and the SOP in a FailedSOPSequence</returns>
        public async Task<(string, string)> StoreInstance(byte[] instance, FirebaseSignInParam signInParam, bool isMigration)
        {
            // Max 5 attempts
            try
            {
                string responseStr = "None";
                // Up to five sends. Only an HttpRequestException causes another pass, after the
                // token is refreshed; a success or a 409 leaves the loop after one pass.
                for (int attempt = 0; attempt < 5; attempt++)
                {
                    bool retry = false;
                    HttpResponseMessage response;
                    try
                    {
                        _log.Log(LogLevel.Debug, $"Starting send request");
                        response = await SendStoreInstanceRequest(instance, signInParam);
                        responseStr = await response.Content.ReadAsStringAsync();
                        _log.Log(LogLevel.Debug, $"Send response: {responseStr}");
                        // A 409 Conflict is not treated as an error. For a migration the body is
                        // parsed and its retrieve URL and failed SOP instance UID are returned;
                        // otherwise the loop ends and two empty strings are returned.
                        if (response.StatusCode == HttpStatusCode.Conflict)
                        {
                            if (isMigration)
                            {
                                var cloudResponse = Serializer.FromJsonString<CloudResponse>(responseStr);
                                var retrieveUrl = cloudResponse.RetrieveURL?.Value?[0]?.ToString();
                                var failedSop = cloudResponse.FailedSopSequence?.Value?[0].SopInstanceUid?.Value?[0]?.ToString();
                                return (retrieveUrl, failedSop);
                            }
                            break;
                        }
                        // Any other non-2xx status throws HttpRequestException, which the catch
                        // below turns into a retry.
                        response.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException ex)
                    {
                        _log.Log(LogLevel.Error, $"Sending error: {ex.Message}");
                        // attempt 4 is the fifth and last pass, so the error then propagates to
                        // the caller.
                        if (attempt == 4)
                            throw;
                        else
                            retry = true;
                    }

                    if (retry)
                    {
                        // The token is now non-empty, so on the next pass GetAccessToken keeps
                        // this refreshed token instead of fetching again.
                        _accessToken = await _authClient.AccessToken();
                    }
                    else
                        break;
                }

                // Reached after a success or a non-migration 409.
                return (string.Empty, string.Empty);
            }
            catch (System.Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Remove instance
        /// </summary>
        /// <param name="url"></param>
        /// <param name="signInParam"></param>
        /// <returns></returns>
        public async Task SendDeleteInstanceRequest(string url, FirebaseSignInParam signInParam)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            // Makes sure a token is cached, signing in with signInParam if fetching fails.
            await GetAccessToken(signInParam);
            var request = BuildRequest(HttpMethod.Delete, null, url);
            _log.Log(LogLevel.Debug, "Deleting " + url);
            // The status is only logged, so a failed delete does not throw here.
            var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            var result = await response.Content.ReadAsStringAsync();
            _log.Log(LogLevel.Debug, $"Deletion status: {response.StatusCode}\n result: {result}");
        }

        /// <summary>
        /// Send STOW-RS request for a single instance
        /// </summary>
        /// <param name="instance">DICOM instance buffer</param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> SendStoreInstanceRequest(byte[] instance, FirebaseSignInParam signInParam)
        {
            await GetAccessToken(signInParam);

            // The same boundary string is passed here and written into the hand-set Content-Type
            // header, so the part delimiters in the body match what the header announces.
            var content = new MultipartContent("related", "0f3cf5c0-70e0-41ef-baef-c6f9f65ec3e1");
            // The default header has no type parameter, so it is removed and replaced without
            // validation, letting the quoted type="application/dicom" parameter through as
            // written.
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/related; type=\"application/dicom\"; boundary=\"0f3cf5c0-70e0-41ef-baef-c6f9f65ec3e1\"");
            // The whole instance buffer becomes the only part of the body.
            var datasetContent = new ByteArrayContent(instance);
            datasetContent.Headers.ContentType = new MediaTypeHeaderValue("application/dicom");
            content.Add(datasetContent);

            // No url is passed, so BuildRequest targets the studies endpoint of the selected
            // location.
            var request = BuildRequest(HttpMethod.Post, content);

            return await _httpClient.SendAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// With url null, the target is built from _location.DicomPath, so a location must be
        /// selected first. The bearer header reads _accessToken at build time, so the token must be
        /// obtained before this call.
        /// </summary>
        private HttpRequestMessage BuildRequest(HttpMethod httpMethod, HttpContent content, string url = null)
        {
            var baseUrl = "https://healthcare.googleapis.com/v1";
            url = url ?? $"{baseUrl}/{_location.DicomPath}/dicomWeb/studies";
            var request = new HttpRequestMessage(httpMethod, url)
            {
                Headers =
                {
                    {HttpRequestHeader.Accept.ToString(), "application/dicom+json"},
                    {HttpRequestHeader.Authorization.ToString(), "Bearer " + _accessToken}
                },
                Content = content
            };
            return request;
        }

        /// <summary>
        /// Fetches a token only when none is cached. If AccessToken throws, it signs in with
        /// signInParam and fetches again.
        /// </summary>
        private async Task GetAccessToken(FirebaseSignInParam signInParam)
        {
            if (_accessToken.Length == 0)
            {
                try
                {
                    _accessToken = await _authClient.AccessToken();
                }
                catch (Exception e)
                {
                    _log.LogInformation($"Access token request error: {e}");
                    var authResult = await _authClient.SignInAsync(signInParam);
                    if (authResult.IsError)
                        throw;

                    _accessToken = await _authClient.AccessToken();
                }
            }
        }

        /// <summary>
        /// Reports success as a bool, so a non-2xx status returns false; network or token failures
        /// still throw.
        /// </summary>
        public async Task<bool> SendReadStudyRequest(string studyId, TeleRadiologyReadRequestModel readRequestModel, string wnsChannel)
        {
            await EnsureToken();

            string baseUrl = _authClient.TokenService;
            // The dataset ID comes from the organization and the table ID from the location, both
            // set by SelectOrganization.
            var requestUrl = $"{baseUrl}/datasets/{_organization.BigQueryDatasetID}/tables/{_location.BigQueryTableID}/studies/{studyId}";

            // insert correct values
            readRequestModel.organization = _organization.Id;
            readRequestModel.User = _authClient.GalnonixUserData.Id;
            readRequestModel.StudyMetadata.DicomPath = _location.DicomPath;
            readRequestModel.WnsNotificationChannel = wnsChannel;

            var json = JsonConvert.SerializeObject(readRequestModel);
            _log.LogDebug("READ REQUEST:\n " + json);
            var content = new StringContent(json, Encoding.UTF8);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

            var request = BuildRequest(HttpMethod.Post, content, requestUrl);

            _log.LogInformation("Starting send Read request: " + requestUrl);
            // A 401 empties the cached token so the next EnsureToken fetches a new one; this
            // request itself is not resent.
            var response = await SendWithToken(request).ConfigureAwait(false);
            var responseStr = await response.Content.ReadAsStringAsync();
            _log.LogInformation("Read response: " + responseStr);

            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException e)
            {
                _log.LogError($"Sending Ready error: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike GetAccessToken, this never signs in, so an AccessToken failure propagates to the
        /// caller.
        /// </summary>
        private async Task EnsureToken()
        {
            if (_accessToken.Length == 0) // Ensure access token
            {
                _accessToken = await _authClient.AccessToken();
            }
        }

        /// <summary>
        /// A 401 answer clears the token, so the next EnsureToken fetches a new one.
        /// </summary>
        private async Task<HttpResponseMessage> SendWithToken(HttpRequestMessage request)
        {
            var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                _accessToken = "";
            return response;
        }

        /// <summary>
        /// Downloads JSON from reportURI, takes the first array element and looks for the key
        /// "0040A160". If it is found, the first entry of that tag's Value is saved as an HTML file
        /// named after the study and its path is returned; otherwise an empty string is returned.
        /// </summary>
        public async Task<string> GetTeleRadiologyReport(string studyUUID, string reportId, string reportURI)
        {
            var response = await GetFile(reportURI);
            var resList = JsonConvert.DeserializeObject<List<object>>(response);

            // The response must be a non-empty JSON array whose first item is an object; otherwise
            // the index or the cast throws.
            var dataJObj = (JObject)resList[0];
            string jsonValue = null;
            foreach (var pair in dataJObj)
            {
                var key = pair.Key;
                if (key == "0040A160")
                {
                    _log.LogDebug($"Teleread report value:\n{pair.Value}");
                    jsonValue = pair.Value.ToString();
                    break;
                }
            }

            if (jsonValue != null)
            {
                var srTagData = JsonConvert.DeserializeObject<DicomSRTagData>(jsonValue);
                var reportContents = srTagData.Value[0];
                var reportPath = Path.Combine(VEnvironment.AppDataPath, "Reports", $"{studyUUID}_Report.html");
                _log.LogDebug($"Saving report file: {reportPath}");
                VEnvironment.EnsurePath(reportPath);
                // An existing report for the same study is deleted first, so the newest download
                // replaces it.
                if (File.Exists(reportPath))
                    File.Delete(reportPath);
                File.WriteAllText(reportPath, reportContents);

                // A failed confirmation is only logged; the saved report path is still returned.
                try
                {
                    await ConfirmReception(reportId);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Can't confirm Telerad report reception");
                }
                return reportPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Send PUT request to confirm report reception
        /// </summary>
        /// <param name="notificationId"></param>
        /// <returns></returns>
        private async Task ConfirmReception(string notificationId)
        {
            await EnsureToken();
            string baseUrl = _authClient.TokenService;
            var requestUrl = $"{baseUrl}/organizations/{_organization.Id}/notifications/{notificationId}";
            // Built directly rather than through BuildRequest, so it carries only the
            // Authorization header and no Accept header.
            var request = new HttpRequestMessage(HttpMethod.Put, requestUrl);
            request.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + _accessToken);
            _log.LogDebug($"Sending confirmation for notification: {notificationId}");

            var response = await SendWithToken(request).ConfigureAwait(false);
            _log.LogDebug($"Confirmation response: " + await response.Content.ReadAsStringAsync());
            // A non-2xx answer throws here; GetTeleRadiologyReport catches it and logs it.
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Request GCS file contents
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private async Task<string> GetFile(string url)
        {
            await EnsureToken();
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + _accessToken);
            _log.LogDebug($"Loading file: {url}");

            // A 401 clears the cached token for the next call, but this call still fails on the
            // status check below.
            var response = await SendWithToken(request).ConfigureAwait(false);
            // Any non-2xx status throws, so a failed download ends GetTeleRadiologyReport before
            // any file is written.
            response.EnsureSuccessStatusCode();
            _log.LogDebug($"File loaded: {url}");
            return await response.Content.ReadAsStringAsync();
        }


        /// <summary>
        /// Fetches the selected organization's notification list and returns it as an array; any
        /// non-2xx status throws.
        /// </summary>
        public async Task<TeleRadiologyNotificationModel[]> RequestNotifications()
        {
            await EnsureToken();

            string baseUrl = _authClient.TokenService;
            var requestUrl = $"{baseUrl}/organizations/{_organization.Id}/notifications";
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            request.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + _accessToken);

            _log.LogDebug($"Sending missing notification request: {requestUrl}");

            var response = await SendWithToken(request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var responseStr = await response.Content.ReadAsStringAsync();
            _log.LogDebug($"Sending missing notification Success. Response: " + responseStr);

            return JsonConvert.DeserializeObject<TeleRadiologyNotificationModel[]>(responseStr);
        }

        /// <summary>
        /// Search a study for a given SOP, returning the parent serie uid
        /// </summary>
        /// <param name="url">Study URI</param>
        /// <param name="instanceUID"></param>
        /// <param name="signInParam"></param>
        /// <returns></returns>
        public async Task<string> FindInstanceInStudy(string url, string instanceUID, FirebaseSignInParam signInParam)
        {
            // Both arguments are required, and a null in either one throws.
            if (url == null || instanceUID == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            await GetAccessToken(signInParam);

            // Lists every instance in the study, then scans for the one whose first SOP instance
            // UID value matches instanceUID as a string.
            var listUrl = $"{url}/instances";
            var request = BuildRequest(HttpMethod.Get, null, listUrl);
            _log.Log(LogLevel.Debug, $"Listing Series " + url);
            // Sent directly rather than through SendWithToken, so a 401 here does not clear the
            // cached token.
            var response = await _httpClient.SendAsync(request).ConfigureAwait(false);


            if (!response.IsSuccessStatusCode)
            {
                _log.Log(LogLevel.Error, $"Failed to list instances: {response.StatusCode}");
                throw new Exception($"Failed to list instances: {response.StatusCode}");
            }

            var result = await response.Content.ReadAsStringAsync();
            var instances = JsonConvert.DeserializeObject<List<DicomWebInstanceItem>>(result);

            foreach (var i in instances)
            {
                if (i.SopInstanceUid?.Value?[0].ToString() == instanceUID)
                {
                    // A matching instance without a series UID throws rather than returning an
                    // empty value.
                    if (string.IsNullOrWhiteSpace(i.SeriesInstanceUid?.Value?[0].ToString()))
                        throw new Exception("Invalid Study, No Series Found");

                    return i.SeriesInstanceUid?.Value?[0].ToString();
                }
            }

            // No match also throws, so the method either returns a non-blank series UID or throws.
            throw new Exception($"Instance {instanceUID} wasn't found");
        }

        /// <summary>
        /// Find the deleted instance and delete from origin bucket
        /// </summary>
        /// <param name="url"></param>
        /// <param name="instanceUID"></param>
        /// <param name="signInParam"></param>
        /// <returns></returns>
        public async Task DeleteInstanceInStudy(string url, string instanceUID, FirebaseSignInParam signInParam)
        {
            var serieUID = await FindInstanceInStudy(url, instanceUID, signInParam);
            var instanceUrl = $"{url}/series/{serieUID}/instances/{instanceUID}";
            // A failed lookup throws before any delete is sent, and the delete status itself is
            // only logged.
            await SendDeleteInstanceRequest(instanceUrl, signInParam);
        }
    }
}
