/*
 * Wraps the profile repository so failures are logged rather than thrown: reads return null and
 * writes return false on any exception. A boolean in the settings store records whether details
 * were saved. It becomes true after a successful update and false after a successful erase, so a
 * failed repository call leaves it unchanged.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Repository.Local;

namespace BrasaBex.Services
{
    public class UserProfileService : IUserProfileService
    {
        private const string HasUserDetailsKey = nameof(HasUserDetailsKey);
        private readonly IUserProfileRepository profileRepository;
        private readonly ISettingsService settingsService;

        public UserProfileService(IUserProfileRepository profileRepository, ISettingsService settingsService)
        {
            this.profileRepository = profileRepository;
            this.settingsService = settingsService;
        }

        public async Task<UserProfile> GetUserDetails()
        {
            try
            {
                return await profileRepository.GetUserDetails();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }

        public bool HasUserDetails()
        {
            // A missing key reads as false. A stored value that is not a bool would throw
            // InvalidCastException here.
            return (bool)(settingsService.Get(HasUserDetailsKey) ?? false);
        }

        public async Task<bool> UpdateUserDetails(UserProfile userProfile)
        {
            try
            {
                await profileRepository.UpdateUserDetails(userProfile);

                // The flag is written only after the repository write. If saving the flag throws,
                // the method returns false even though the profile was already stored.
                await settingsService.Set(HasUserDetailsKey, true);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        public async Task<bool> EraseUserDetails()
        {
            try
            {
                await profileRepository.EraseUserDetails();

                await settingsService.Set(HasUserDetailsKey, false);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }
    }
}
