/*
 * Declares async read, update and erase of the stored user profile, plus a synchronous data
 * migration.
 */
using System.Threading.Tasks;
using BrasaBex.Models;

namespace BrasaBex.Repository.Local
{
    public interface IUserProfileRepository
    {
        Task<UserProfile> GetUserDetails();
        Task UpdateUserDetails(UserProfile userProfile);
        Task EraseUserDetails();
        void MigrateData();
    }
}
