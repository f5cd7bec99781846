/*
 * Keeps one UserProfile in Akavache's secure cache under a fixed key. Reads return null when
 * nothing is stored or the read fails; updates replace the stored profile, and erase invalidates
 * the key. MigrateData fills an unset SignUpDate with the current UTC time and writes the profile
 * back, logging the outcome at debug level.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Models;

namespace BrasaBex.Repository.Local
{
    public class UserProfileRepository : IUserProfileRepository
    {
        private readonly ISecureBlobCache cache;
        private const string UserDetailsKey = "UserDetails";

        public UserProfileRepository(ISecureBlobCache blobCache)
        {
            cache = blobCache;
        }

        public async Task<UserProfile> GetUserDetails()
        {
            // A missing key returns null without logging, and other failures are logged before
            // returning null, so callers cannot tell the two cases apart.
            try
            {
                return await cache.GetObject<UserProfile>(UserDetailsKey);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }

        public async Task UpdateUserDetails(UserProfile userProfile)
        {
            await cache.InsertObject(UserDetailsKey, userProfile);
        }

        public async Task EraseUserDetails()
        {
            await cache.Invalidate(UserDetailsKey);
        }

        public void MigrateData()
        {
            try
            {
                // Subscribe returns without waiting, so the lookup and any write-back finish
                // later; a missing key reaches OnMigrateUserProfileError as an error notification.
                cache.GetObject<UserProfile>(UserDetailsKey)
                    .Subscribe(MigrateUserProfile, OnMigrateUserProfileError);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        void MigrateUserProfile(UserProfile userProfile)
        {
            // Profiles that already have a date are left unchanged, so running the migration again
            // does nothing.
            if (userProfile.SignUpDate == null)
            {
                userProfile.SignUpDate = DateTime.UtcNow;
                cache.InsertObject(UserDetailsKey, userProfile)
                     .Subscribe(OnUserMigrationSuccess, OnMigrateUserProfileError);
            }
        }

        void OnUserMigrationSuccess(System.Reactive.Unit unit)
        {
            Log.Debug("User Migration Success!");
        }

        void OnMigrateUserProfileError(Exception e)
        {
            Log.Debug($"OnMigrateUserProfileError {e.Message}");
        }
    }
}
