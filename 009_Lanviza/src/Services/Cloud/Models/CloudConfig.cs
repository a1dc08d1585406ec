/*
 * Cloud PACS settings: account and location choices, sync and retry intervals, an upload schedule
 * window, user login data, OAuth providers and Firebase sign-in parameters. Property initializers
 * give every new instance its defaults, and Default adds the endpoint, key and provider values on
 * top of them. ApiKey, CloudPacs and TokenService read and write private fields declared at the
 * end of the class.
 */
using GoogleFirebaseAuthLib;
using GoogleFirebaseAuthLib.AuthProviders;
using GoogleFirebaseAuthLib.Models;
using System;

namespace Lanviza.Services.Cloud.Models
{
    public class CloudConfig
    {
        public string WnsAppId { get; set; }
        public int LocationIndex { get; set; }
        public string ApiKey { get => _apiKey; set { _apiKey = value; } }
        public int CloudCompanyIndex { get; set; }
        public string CloudPacs { get => _cloudPacs; set => _cloudPacs = value; }
        public decimal CloudSyncInterval { get; set; } = 10;
        public DateTime CloudScheduleEnd { get; set; }
        public DateTime CloudScheduleStart { get; set; }
        public string CloudToken { get; set; }
        public bool IsCloudPacsEnabled { get; set; }
        public bool IsCloudScheduleEnabled { get; set; }
        public string LocalStorageDirectory { get; set; }
        public string TokenService { get => _tokenService; set { _tokenService = value; } }
        public PostLoginModel UserData { get; set; }
        public string UserImage { get; set; }
        public string UserName { get; set; }
        public bool SameSeries { get; set; } = true;
        public OAuthConfig[] Providers { get; set; }
        /// <summary>
        /// Each instance gets its own FirebaseSignInParam, preset to the Google provider type.
        /// </summary>
        public FirebaseSignInParam SignInParam { get; set; } = new FirebaseSignInParam()
        {
            ProviderType = FirebaseAuthProviderType.GOOGLE
        };
        public MigrationInterval MigrationInterval { get; set; } = MigrationInterval.OneYear;
        public decimal RetryInterval { get; set; } = 30;
        public bool IsRetrying { get; set; }
        public int ReportCheckDelayMinutes { get; set; } = 30;
        public string RegisterUri { get; set; } = "https://www.cloud-portal.example";
        public string ForgotPasswordUri { get; set; } = "https://www.cloud-portal.example";

        /// <summary>
        /// Default is one shared static instance, built when the class is first used. Its object
        /// initializer runs after the property initializers, so it also has SameSeries true,
        /// MigrationInterval OneYear and the interval and delay defaults.
        /// </summary>
        public static CloudConfig Default = new CloudConfig()
        {
            IsCloudPacsEnabled = false
           ,CloudCompanyIndex = 0
           ,LocationIndex = 0
           ,IsCloudScheduleEnabled = true
           ,CloudScheduleStart = new DateTime(2000, 01, 01, 0, 0, 0)
           ,CloudScheduleEnd = new DateTime(2000, 01, 01, 23, 59, 0)
           ,CloudPacs = "https://admin-be.api.cloud-portal.example"
           ,TokenService = "https://fe-nodejs.fe.cloud-portal.example"
           ,ApiKey = "YOUR_FIREBASE_API_KEY"
           ,Providers =  new OAuthConfig[] {  
              new OAuthConfig() 
                {
                    AuthorityUri = "https://accounts.google.com", 
                    ClientID = "YOUR_GOOGLE_OAUTH_CLIENT_ID",
                    ClientSecret = "YOUR_GOOGLE_OAUTH_CLIENT_SECRET",
                    Provider = "Google",
                    Scope = "openid profile email https://www.googleapis.com/auth/cloud-healthcare"
                }
              }
           ,WnsAppId = "YOUR_WNS_APP_ID"
        };

        private string _cloudPacs;
        private const string DEBUG_CLOUD_PACS = "https://admin-be.api-test.cloud-nonprod.example";

        private string _tokenService;
        private const string DEBUG_TOKEN_SERVICE = "https://fe-nodejs.fe-test.cloud-nonprod.example";

        private string _apiKey;
        private const string DEBUG_API_KEY = "YOUR_DEBUG_FIREBASE_API_KEY";
    }
}
