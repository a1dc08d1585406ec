/*
 * Gets a backend access token by renewing the identity-provider token with the stored refresh
 * token, then posting the new ID token to the backend's login or refreshToken endpoint. Every
 * renewal replaces the stored refresh token, so each call starts from the token the previous call
 * saved. The first successful call logs in and later calls refresh, unless a refresh is forced.
 * Each call returns the access token together with the renewed refresh token.
 */
using GoogleFirebaseAuthLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Lanviza.Services.Cloud
{
    internal class GalnonixTokenGeneratorService : IGoogleAccessTokenGenerator
    {
        /// <summary>
        /// Set only after a call finishes without throwing; once set, later unforced calls refresh
        /// instead of logging in.
        /// </summary>
        private bool _isLoggedIn;
        private string _serviceEndPoint;
        private GoogleFirebaseAuthLib.Firebase _firebase;
        private string _firebaseRefreshToken;
        private readonly HttpClient _httpClient;

        public GalnonixTokenGeneratorService(string tokenService, Firebase firebase, string firebaseRefreshToken)
        {
            _serviceEndPoint = tokenService;
            _firebase = firebase;
            _firebaseRefreshToken = firebaseRefreshToken;
            _httpClient = new HttpClient();
            // 1000 seconds is about 16.7 minutes before a request is abandoned.
            _httpClient.Timeout = TimeSpan.FromSeconds(1000);
        }

        public async Task<(string, string)> AccessToken(bool forceRefresh)
        {
            if (forceRefresh)
                await RefreshTokenAPI();

            // When forceRefresh is true, the refresh above runs and its result is discarded, then
            // this line logs in, so a forced call renews the identity token twice.
            var result = await (_isLoggedIn && !forceRefresh ? RefreshTokenAPI() : LoginAPI());
            _isLoggedIn = true;

            return result;
        }

        private async Task<(string, string)> LoginAPI()
        {
            (string idToken, string refreshToken ) = await GetFirebaseFreshIdToken();

            // Retrieving accessToken from server
            var url = $"{_serviceEndPoint}/login";
            string payload = "{\"data\": {\"idToken\" : \"" + idToken + "\"}, \"type\": \"user\"}";
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            var result = await _httpClient.SendAsync(request);
            result.EnsureSuccessStatusCode();

            var jsonResponse = await result.Content.ReadAsStringAsync();
            var loginResult = JsonConvert.DeserializeObject<LoginResult>(jsonResponse);
            // The null-conditional chain yields a null access token instead of throwing when the
            // body has no tokens.
            var accessToken = loginResult?.Tokens?.AccessToken;

            return (accessToken, refreshToken);
        }

        private async Task<(string, string)> RefreshTokenAPI()
        {
            (string idToken, string refreshToken) = await GetFirebaseFreshIdToken();

            // Refreshing accessToken from server
            var url = $"{_serviceEndPoint}/refreshToken";
            string payload = "{\"data\": {\"idToken\" : \"" + idToken + "\"}}";
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            var result = await _httpClient.SendAsync(request);
            // Throws HttpRequestException on a non-success status, which skips the update of
            // _isLoggedIn in AccessToken.
            result.EnsureSuccessStatusCode();

            var jsonResponse = await result.Content.ReadAsStringAsync();
            // Throws KeyNotFoundException if the response has no newToken field.
            var accessToken = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonResponse)["newToken"];

            return (accessToken, refreshToken);
        }

        private async Task<(string, string)> GetFirebaseFreshIdToken()
        {
            // Retrieving idToken from Firebase
            FirebaseRefreshTokenData tokenResult = await _firebase.RefreshTokenAsync(_firebaseRefreshToken);
            // Saved here so that the next renewal starts from the newest refresh token.
            _firebaseRefreshToken = tokenResult.RefreshToken;
            var idToken = tokenResult.IdToken;
            var refreshToken = tokenResult.RefreshToken;
            return (idToken, refreshToken);
        }
    }
}
