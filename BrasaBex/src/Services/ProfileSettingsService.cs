/*
 * Keeps the user's notification settings in a blob cache and in a one-item replay subject, so
 * subscribers to GetSettings always receive the latest value. SyncSettings loads settings from the
 * API or from the cache and compares the platform's notification permission with the permission it
 * cached last time. If the permission changed, both notification flags are overwritten and sent
 * through UpdateSettings. Otherwise the loaded settings are cached and emitted. UpdateSettings
 * writes the cache and emits before calling the API.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Akavache;
using BrasaBex.Repository;
using BrasaBex.Repository.Models;
using BrasaBex.Models;

namespace BrasaBex.Services
{
	public class ProfileSettingsService : BaseApiService, IProfileSettingsService
	{
		// *** Constants ***//
		const string ProfileSettingsCacheKey = nameof(ProfileSettingsCacheKey);
        const string PlatformNotificationPermissionCacheKey = nameof(PlatformNotificationPermissionCacheKey);

		// *** Vars ***//
		readonly IProfileApi profileApi;
		readonly IBlobCache cache;
		readonly ISessionService sessionService;
        readonly IPermissionService permissionService;

		/// <summary>
		/// The buffer size of one replays only the most recent settings to late subscribers.
		/// Nothing is emitted until SyncSettings or UpdateSettings runs.
		/// </summary>
		readonly ReplaySubject<ProfileSettings> profileSettingsSubject;

		public ProfileSettingsService(IProfileApi profileApi, IBlobCache cache, ISessionService sessionService, IPermissionService permissionService)
		{
			this.profileApi = profileApi;
			this.cache = cache;
            this.sessionService = sessionService;
            this.permissionService = permissionService;

			profileSettingsSubject = new ReplaySubject<ProfileSettings>(1);
		}

		public async Task SyncSettings(bool localOnly = false)
		{
			var result = await FetchSettingsAsync(localOnly);

            var notificationsPermission = await permissionService.GetNotificationPermissionStatus();
            // On the first sync there is no cached permission, so the current status is stored and
            // returned. The comparison below is then equal and no override happens.
            var cachedPlatformNotificationPermission = await cache.GetOrCreateObject(PlatformNotificationPermissionCacheKey, () => notificationsPermission);

            if (notificationsPermission != cachedPlatformNotificationPermission)
            {
                //override result 
                result = new ProfileSettings { ChatNotificationsEnabled = notificationsPermission != PermissionStatus.Denied, OfferNotificationsEnabled = notificationsPermission != PermissionStatus.Denied };
                await UpdateSettings(result);
            }
            else
            {
                //save in cache
                await cache.InsertObject(ProfileSettingsCacheKey, result);
                profileSettingsSubject.OnNext(result);
            }

            // The permission is stored after either branch, so the next sync compares against this
            // one.
            await cache.InsertObject(PlatformNotificationPermissionCacheKey, notificationsPermission);
		}

		public IObservable<ProfileSettings> GetSettings()
		{
			return profileSettingsSubject;
		}

		public async Task<ProfileSettings> UpdateSettings(ProfileSettings settings)
		{
			// The cache and subject are updated before the API call, so if the call throws, local
			// state already holds the new settings.
			await cache.InsertObject(ProfileSettingsCacheKey, settings);
			profileSettingsSubject.OnNext(settings);

			var session = await sessionService.OpenSession(SessionCallSource.Profile, "");
			await Execute(() => profileApi.UpdateSettings(session.SessionToken, new ProfileSettingsResponse { Settings = settings }), DefaultPolicy);

			return settings;
		}

		async Task<ProfileSettings> FetchSettingsAsync(bool localOnly)
		{
			// A session is opened even when localOnly is set, though its token is only used on the
			// remote path.
			var session = await sessionService.OpenSession(SessionCallSource.Profile, "");

			if (localOnly)
			{
				return await cache.GetObject<ProfileSettings>(ProfileSettingsCacheKey);
			}

			return (await Execute(() => profileApi.FetchSettings(session.SessionToken), DefaultPolicy)).Settings;
		}
	}
}
