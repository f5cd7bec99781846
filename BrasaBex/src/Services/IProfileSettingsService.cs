/*
 * Declares syncing, observing and updating profile settings, with UpdateSettings returning a
 * ProfileSettings.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface IProfileSettingsService
    {
        /// <summary>
        /// localOnly defaults to false.
        /// </summary>
        Task SyncSettings(bool localOnly = false);
        IObservable<ProfileSettings> GetSettings();
        Task<ProfileSettings> UpdateSettings(ProfileSettings settings);
    }
}
