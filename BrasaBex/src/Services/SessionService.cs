/*
 * Opens, caches and clears the device's session with the backend. OpenSession is the serialized
 * entry point. On app start it always requests a new session. Otherwise it reuses the session in
 * the secure cache and requests one only when none is cached. A new session is built from the
 * stored user profile, device info, time-zone offset, location and push token. It is then cached
 * until its server expiry, its timing values are copied into settings, and any update warning is
 * shown. API and transport failures surface as SessionException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Models;
using BrasaBex.Repository;
using BrasaBex.Repository.Models;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Services;
using Refit;

namespace BrasaBex.Services
{
    public class SessionService : BaseApiService, ISessionService
    {
        /// <summary>
        /// Secure-cache key of the current session. The entry expires at SessionExpiresAtUtc, after
        /// which GetCurrentSession reports no session.
        /// </summary>
        private const string SessionInfoCacheKey = nameof(SessionInfo);
        private const string TimeToRefreshKey = "TIME_TO_REFRESH_CONTENT";
        private const string TimeToChangeImageKey = "TIME_TO_CHANGE_IMAGE";

        /// <summary>
        /// Static, so OpenSession calls are serialized across every SessionService instance, not
        /// only within one.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

        private readonly IMapperContainer mapper;
        private readonly ILocationService locationService;
        private readonly ISettingsService settingsService;
        private readonly ISecureBlobCache secureCache;
        private readonly IBlobCache cache;
        private readonly IUserProfileService userProfileService;
        private readonly IDeviceApi deviceApi;
        private readonly DeviceInfo deviceInfo;
        private readonly IAnalytics analytics;
        private readonly IEventAggregator eventAggregator;
        private readonly IUpdateThisAppService updateThisAppService;
        /// <summary>
        /// Static, so the optional-update dialog appears at most once per process run, whichever
        /// instance opens the session.
        /// </summary>
        private static bool hasShownUpdateDialogSinceLaunch = false;

        public SessionService(
            IDeviceApi deviceApi,
            DeviceInfo deviceInfo,
            ISecureBlobCache secureCache,
            IBlobCache cache,
            IMapperContainer mapper,
            IUserProfileService userProfileService,
            ILocationService locationService,
            ISettingsService settingsService,
            IAnalytics analytics,
            IEventAggregator eventAggregator,
            IUpdateThisAppService updateThisAppService
            )
        {
            this.deviceApi = deviceApi;
            this.deviceInfo = deviceInfo;
            this.mapper = mapper;
            this.locationService = locationService;
            this.settingsService = settingsService;
            this.secureCache = secureCache;
            this.cache = cache;
            this.userProfileService = userProfileService;
            this.analytics = analytics;
            this.eventAggregator = eventAggregator;
            this.updateThisAppService = updateThisAppService;
        }

        public async Task<SessionInfo> OpenSession(SessionCallSource source, string pnsToken = "")
        {
            SessionInfo session;
            try
            {
                // Released in finally, so a SessionException thrown while opening does not leave
                // later OpenSession calls waiting.
                await Semaphore.WaitAsync();

                if (source == SessionCallSource.AppStart)
                {
                    session = await OpenSessionWithNewToken(source, pnsToken);
                    // On app start, the unread-notification status from the fresh session is
                    // written to the non-secure cache. The event then tells listeners to reread
                    // it.
                    await cache.InsertObject("UnreadNotificationsCountCacheKey", session.UnreadNotificationsStatus);
                    eventAggregator.GetEvent<UnviewedMessagesCacheUpdated>().Publish();
                }
                else
                {
                    // Other sources refresh the analytics user data even when the cached session
                    // is reused and no request is made.
                    await TrackUserInformation();

                    session = await GetCurrentSession();
                    if (session == null)
                    {
                        session = await OpenSessionWithNewToken(source, pnsToken);
                    }
                }
            }
            finally
            {
                Semaphore.Release();
            }

            return session;
        }

        /// <summary>
        /// Returns null without contacting the server when no user profile is stored. Analytics
        /// data is tracked only after the request succeeds. The semaphore does not guard this
        /// method when it is called directly.
        /// </summary>
        public async Task<SessionInfo> OpenSessionWithNewToken(SessionCallSource source, string pnsToken = "")
        {
            var user = await userProfileService.GetUserDetails().ConfigureAwait(continueOnCapturedContext: false);

            if (user == null)
            {
                return null;
            }

            var session = await OpenNewSession(user, source, pnsToken);

            await TrackUserInformation();

            return session;
        }

        public async Task ClearSession()
        {
            // The session entry is removed before the profile. Awaiting the observable waits until
            // the cache has finished the removal.
            await secureCache.Invalidate(SessionInfoCacheKey).GetAwaiter();

            await userProfileService.EraseUserDetails();
        }

        private async Task<SessionInfo> OpenNewSession(UserProfile user, SessionCallSource source, string pnsToken)
        {
            try
            {
                var userInfo = mapper.Map<UserProfile, UserInfo>(user);
                var location = await locationService.GetLocationAsync();

                // The offset is in minutes: UTC+02:00 gives 120 and UTC-05:00 gives -300.
                var body = new DeviceSessionRequest(deviceInfo, TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.UtcNow).TotalMinutes, userInfo,
                    source, location, pnsToken);

                SessionInfo session = await Execute(() => deviceApi.OpenSession(body), DefaultPolicy);

                // Not awaited, so the cache write runs in the background and only its outcome is
                // logged. A failed save does not fail the session opening. The expiry makes
                // Akavache drop the entry at SessionExpiresAtUtc.
                secureCache.InsertObject(SessionInfoCacheKey, session, session.SessionExpiresAtUtc).Subscribe(OnSessionInfoSaved, OnSessionInfoSaveFailed);

                await SaveTimeToRefreshContent(session);

                HandleUpdateAvailable(source, session);

                return session;
            }
            catch (ApiException apiEx)
            {
                // Every failure, including one while saving settings, leaves as SessionException.
                // Its status comes from the message, so a server message that starts with the
                // invalid-phone prefix yields InvalidPhoneNumber.
                throw new SessionException(await HandleApiException(apiEx));
            }
            catch (HttpRequestException e)
            {
                Log.Debug($"Open new session exception: {e}");
                throw new SessionException(e.Message);
            }
            catch (Exception ex)
            {
                throw new SessionException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the server's FailedResponse body and returns its message for the SessionException.
        /// A body that is not valid JSON gives a fixed fallback message instead.
        /// </summary>
        private async Task<string> HandleApiException(ApiException apiEx)
        {
            try
            {
                var response = apiEx.GetContentAs<FailedResponse>();

                // A 403 means this app version may no longer open sessions. The cached session is
                // dropped so later calls cannot reuse it, and the blocking update alert is queued.
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    Log.Info($@"App update needed: {response.ErrorMessage}");

                    await secureCache.Invalidate(SessionInfoCacheKey).GetAwaiter();

                    updateThisAppService.ShowUpdateRequiredAlert(response.ErrorMessage);
                }
                else
                {
                    Log.Error(response.ErrorMessage, apiEx);
                }

                return response.ErrorMessage;
            }
            catch (JsonReaderException jre)
            {
                Log.Error(jre);
                return "An unknown error occurred  while opening a new session.";
            }
        }

        private void HandleUpdateAvailable(SessionCallSource source, SessionInfo session)
        {
            // Shown only when the server sent a warning, the call came from app start or push
            // registration, and no dialog was shown yet this run. The flag is set first, so later
            // sessions skip the dialog.
            if (!string.IsNullOrEmpty(session.WarningMessage)
                && (source == SessionCallSource.AppStart
                || source == SessionCallSource.OnPushRegistered)
                && !hasShownUpdateDialogSinceLaunch)
            {
                hasShownUpdateDialogSinceLaunch = true;
                Log.Info($@"App update available: {session.WarningMessage}");
                updateThisAppService.ShowUpdateAvailableDialog(session.WarningMessage);
            }
        }

        private async Task SaveTimeToRefreshContent(SessionInfo session)
        {
            // Server settings are strings parsed with the current culture. A missing or unparsable
            // value such as "abc" leaves the stored setting as it was, while "30" stores 30.0
            // under TimeToRefreshContent.
            if (session.Settings.TryGetValue(TimeToRefreshKey, out var temp) &&
                double.TryParse(temp, out var timeToRefresh))
            {
                await settingsService.Set("TimeToRefreshContent", timeToRefresh);
            }

            if (session.Settings.TryGetValue(TimeToChangeImageKey, out temp) &&
                double.TryParse(temp, out var timeToChangeImage))
            {
                await settingsService.Set("TimeToChangeImage", timeToChangeImage);
            }
        }

        private async Task<SessionInfo> GetCurrentSession()
        {
            try
            {
                // Akavache throws KeyNotFoundException for a missing or expired entry. Turning it
                // into null lets OpenSession fall back to a new session.
                return await secureCache.GetObject<SessionInfo>(SessionInfoCacheKey);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        private void OnSessionInfoSaved(Unit _)
        {
            Log.Debug("Session info saved.");
        }

        private void OnSessionInfoSaveFailed(Exception exception)
        {
            Log.Error("Error saving session info", exception);
        }

        private async Task TrackUserInformation()
        {
            // A missing profile skips analytics without error, since GetUserDetails returns null
            // rather than throwing.
            var user = await userProfileService.GetUserDetails().ConfigureAwait(continueOnCapturedContext: false);

            if (user == null)
            {
                return;
            }

            analytics.SetUserInformation(user.FirstName, user.LastName, user.Email, user.PhoneNumber);
        }
    }
}
