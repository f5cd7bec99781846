/*
 * Declares opening a session, plainly or with a new token, and clearing it, plus an enum of
 * session failure reasons.
 */
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface ISessionService
    {
        /// <summary>
        /// Both open calls take a SessionCallSource and an optional pnsToken, and return
        /// SessionInfo asynchronously.
        /// </summary>
        Task<SessionInfo> OpenSession(SessionCallSource source, string pnsToken = "");
        Task<SessionInfo> OpenSessionWithNewToken(SessionCallSource source, string pnsToken = "");
        Task ClearSession();
    }

    /// <summary>
    /// Failure reasons for session calls.
    /// </summary>
    public enum SessionErrorStatus
    {
        InvalidPhoneNumber,
        Unkown
    }
}
