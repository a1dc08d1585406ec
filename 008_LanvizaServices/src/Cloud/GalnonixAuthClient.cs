/*
 * Signs a user in to a cloud service through Firebase and keeps the session in a config
 * repository: the refresh token, the server's user data, the user name and the image. Login first
 * tries the stored refresh token. If that token is empty, or a stored login fails, it falls back
 * to SignInAsync with the configured sign-in parameters. SignInAsync calls Login back with the
 * fresh tokens. Login creates the token generator that AccessToken later depends on, so
 * AccessToken needs a prior Login that reached that step.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Lanviza.Config;
using Lanviza.Services.Cloud.Models;
using GoogleFirebaseAuthLib;
using GoogleFirebaseAuthLib.AuthProviders;

namespace Lanviza.Services.Cloud
{
    public class GalnonixAuthClient
    {
        private readonly IConfigRepository<CloudConfig> _configRepository;
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        /// <summary>
        /// Created on first use of the Firebase property and reused afterwards, so later changes to
        /// ApiKey or Providers in the config are not picked up.
        /// </summary>
        private Firebase _firebase;
        /// <summary>
        /// Assigned only in Login, just before any token exchange; it stays null until then.
        /// </summary>
        private IGoogleAccessTokenGenerator _tokenGenerator;

        public GalnonixAuthClient(IConfigRepository<CloudConfig> configRepository, ILogger logger)
        {
            this._configRepository = configRepository;
            this._httpClient = new HttpClient();
            this._httpClient.Timeout = TimeSpan.FromSeconds(10000);
            this._logger = logger;
        }

        public PostLoginModel GalnonixUserData { get; private set; }

        private string CloudPacs => this._configRepository.Get().CloudPacs;

        private Firebase Firebase
            => this._firebase ?? (this._firebase = new Firebase(
                new FirebaseConfig(this._configRepository.Get().ApiKey, this._configRepository.Get().Providers),
                this._logger));

        public string TokenService => this._configRepository.Get().TokenService;

        public async Task<string> AccessToken()
        {
            this._logger.LogDebug("Requesting token from " + this.TokenService + " for user " + this.GalnonixUserData?.Name);
            // The second tuple element is saved as the stored refresh token, so the next stored
            // Login starts from the newest token.
            var (idToken, token) = await this._tokenGenerator.AccessToken(false);
            await this.SaveToConfig(token);
            return idToken;
        }

        public async Task<GALNONIXLoginResult> Login(
            string refreshToken = null,
            string idToken = null, 
            string userName = null, 
            string userImage = null)
        {
            // True when the caller passed no refresh token, meaning every value comes from config;
            // this decides the error handling in the catch block.
            bool isStoredLogin = refreshToken == null;
            if (refreshToken == null)
            {
                var c = this._configRepository.Get();
                refreshToken = c.CloudToken;
                this.GalnonixUserData = c.UserData;
                userImage = c.UserImage;
                userName = c.UserName;
            }

            // An empty stored token leads to interactive sign-in. That path calls Login again with
            // a non-null refresh token, so this branch cannot repeat from there.
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                return await this.SignInAsync(this._configRepository.Get().SignInParam);
            }

            this._tokenGenerator = new GalnonixTokenGeneratorService(this.TokenService, this.Firebase, refreshToken);

            // Only a stored login arrives without an id token. Here the generator is asked with
            // true, and the refresh token it returns replaces the old one and is persisted below.
            if (idToken == null)
            {
                (idToken, refreshToken) = await this._tokenGenerator.AccessToken(true);
            }

            try
            {
                // User data cached in config is reused; the server is only asked when none is
                // stored.
                if (this.GalnonixUserData == null)
                {
                    this.GalnonixUserData = await this.GalnonixGetUserData(idToken);
                }
                await this.SaveToConfig(refreshToken,
                    this.GalnonixUserData,
                    userName,
                    userImage);
            }
            catch (Exception e)
            {
                this._logger.LogError(e, "Can't get cloud user data");
                // With explicit tokens the exception reaches the caller, and SignInAsync turns it
                // into an error result. A failed stored login instead starts a new interactive
                // sign-in.
                if (!isStoredLogin)
                    throw;
                return await this.SignInAsync(this._configRepository.Get().SignInParam);
            }

            return new GALNONIXLoginResult
            {
                UserName = userName,
                UserProfileImage = userImage,
                GalnonixUserData = this.GalnonixUserData
            };
        }

        private async Task SaveToConfig(string refreshToken, PostLoginModel cloudData, string userName, string userImage)
        {
            var c = this._configRepository.Get();
            c.CloudToken = refreshToken;
            c.UserData = cloudData;
            c.UserName = userName;
            c.UserImage = userImage;
            await this._configRepository.Save(c);
        }

        private async Task SaveToConfig(string refreshToken)
        {
            var c = this._configRepository.Get();
            c.CloudToken = refreshToken;
            await this._configRepository.Save(c);
        }

        public async Task<GALNONIXLoginResult> SignInAsync(FirebaseSignInParam param)
        {
            this._logger.LogDebug(string.Format("SingIn to {0}", param.ProviderType));

            var fLoginResult = await this.Firebase.LoginAsync(param);
            var loginResult = new GALNONIXLoginResult
            {
                UserName = fLoginResult.UserName, 
                UserProfileImage = fLoginResult.UserProfileImage, 
                IsError = fLoginResult.IsError,
                ErrorStatement = fLoginResult.ErrorStatement
            };

            // A Firebase failure is returned as is, without touching stored config or user data.
            if (fLoginResult.IsError)
            {
                return loginResult;
            }

            try
            {
                loginResult.GalnonixUserData = this.GalnonixUserData = (await this.Login(
                    fLoginResult.RefreshToken,
                    fLoginResult.IdToken,
                    fLoginResult.UserName,
                    fLoginResult.UserProfileImage)).GalnonixUserData;
            }
            catch (Exception e)
            {
                // Exceptions from Login are reported through IsError and ErrorStatement rather
                // than thrown.
                loginResult.IsError = true;
                loginResult.ErrorStatement = e.Message;
            }

            return loginResult;
        }

        public async Task Logout()
        {
            this.GalnonixUserData = null;
            // Clears all four persisted session fields, so the next Login without arguments goes
            // to interactive sign-in.
            await this.SaveToConfig(null, null, null, null);
        }

        private async Task<PostLoginModel> GalnonixGetUserData(string idToken)
        {
            this._logger.LogDebug("Loading user data");
            var path = $"{this.CloudPacs}/login";
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Content = new StringContent(@"{""id_token"": """ + idToken + @"""}", Encoding.UTF8);
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
            request.Headers.Add("Accept", "application/json");

            this._logger.LogDebug("Sending request to " + path);
            var response = await this._httpClient.SendAsync(request);
            // The body is read before the status check so a failing response can be logged.
            // EnsureSuccessStatusCode then throws, and Login handles that.
            var stringUserData = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                this._logger.LogDebug("Can't GetUserData. Response:\n" + stringUserData);
            }
            response.EnsureSuccessStatusCode();

            PostLoginModel ret = JsonConvert.DeserializeObject<PostLoginModel>(stringUserData);
            // Keeps only roles whose organization role is exactly "client". Roles with no
            // Organization are dropped too. For example, roles with values "client", "admin" and
            // null leave one role.
            ret.Roles = ret.Roles.Where(role => role.Organization?.OrganizationRole == "client").ToList();
            return ret;
        }
    }
}
