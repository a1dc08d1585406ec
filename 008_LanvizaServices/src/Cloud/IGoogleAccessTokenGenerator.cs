/*
 * Obtains an access token paired with a refresh token, optionally forcing a refresh.
 */
using System.Threading.Tasks;

namespace Lanviza.Services.Cloud
{
    public interface IGoogleAccessTokenGenerator
    {
        Task<(string, string)> AccessToken(bool forceRefresh);
    }
}
