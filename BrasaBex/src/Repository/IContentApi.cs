/*
 * Refit client that fetches the whole content tree, sending the session token as a header.
 */
using System.Threading.Tasks;
using BrasaBex.Repository.Models;
using Refit;

namespace BrasaBex.Repository
{
    public interface IContentApi
    {
        [Get("/api/content")]
        Task<ContentResponse> All([Header("X-Session-Token")] string sessionToken);
    }
}
