/*
 * Outcome of a login: the user name, profile image and user data, or an error flag with its
 * statement.
 */
namespace Lanviza.Services.Cloud
{
    public class GALNONIXLoginResult
    {
        public string UserName { get; set; }

        public PostLoginModel GalnonixUserData { get; set; }

        public string UserProfileImage { get; set; }

        public bool IsError { get; set; }

        public string ErrorStatement { get; set; }
    }
}
