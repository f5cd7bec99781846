/*
 * Refit client that reads and replaces the profile settings; the PUT sends the same response model
 * back as its body.
 */
using System.Threading.Tasks;
using BrasaBex.Repository.Models;
using Refit;

namespace BrasaBex.Repository
{
    public interface IProfileApi
    {
        [Get("/api/profile/settings")]
        Task<ProfileSettingsResponse> FetchSettings([Header("X-Session-Token")] string sessionToken);

        [Put("/api/profile/settings")]
        Task UpdateSettings([Header("X-Session-Token")] string sessionToken, [Body] ProfileSettingsResponse settings);
    }
}
