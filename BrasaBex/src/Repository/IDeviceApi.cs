using System.Threading.Tasks;
using BrasaBex.Repository.Models;
using Refit;

namespace BrasaBex.Repository
{
    public interface IDeviceApi
    {
        /// <summary>
        /// Opens a session for this device and user. 400 for an invalid phone number, 403 when the
        /// app version is no longer accepted; the error body is a FailedResponse.
        /// </summary>
        [Post("/api/sessions")]
        Task<SessionInfo> OpenSession([Body] DeviceSessionRequest request);
    }
}
