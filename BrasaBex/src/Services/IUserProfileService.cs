/*
 * Declares reading, updating and erasing user details; update and erase return a bool, and
 * HasUserDetails is synchronous.
 */
using System.Threading.Tasks;
using BrasaBex.Models;

namespace BrasaBex.Services
{
    public interface IUserProfileService
    {
        Task<UserProfile> GetUserDetails();
        Task<bool> UpdateUserDetails(UserProfile userProfile);
        Task<bool> EraseUserDetails();
        bool HasUserDetails();
    }
}
