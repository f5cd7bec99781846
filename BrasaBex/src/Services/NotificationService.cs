/*
 * Manages notifications for the signed-in user by combining an Akavache blob cache with remote API
 * calls. Reads return the cached value first and then a fresh one through GetAndFetchLatest.
 * Paging, removal and read-marking load the cached list, change it in place and write it back
 * under the same key. Each remote call first opens a Profile session and passes its token to the
 * API. Unread counts sit under their own cache key and are rewritten only when a count changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Repository;
using BrasaBex.Repository.Models;
using BrasaBex.Services.Loading;
using Polly;
using Akavache;

namespace BrasaBex.Services
{
    public class NotificationService : BaseApiService, INotificationService
    {
        /// <summary>
        /// Key for the whole merged list, so that every page appended by FetchNextNotifications
        /// lives in one entry.
        /// </summary>
        private const string NotificationListCacheKey = "NotificationListCacheKey";
        /// <summary>
        /// Used only as a prefix; each notification detail gets its own entry, such as
        /// "NotificationDetailCacheKey-" followed by the id.
        /// </summary>
        private const string NotificationDetailCacheKey = "NotificationDetailCacheKey";

        private readonly ILoadingService loadingService;
        private readonly ISessionService sessionService;
        private readonly INotificationApi notificationApi;
        private readonly IBlobCache cache;

        public NotificationService(ILoadingService loadingService, ISessionService sessionService,
            INotificationApi notificationApi, IBlobCache cache)
        {
            this.loadingService = loadingService;
            this.sessionService = sessionService;
            this.notificationApi = notificationApi;
            this.cache = cache;
        }

        /// <summary>
        /// Emits the cached list if there is one, then the first page fetched from the server,
        /// which also replaces the cache entry.
        /// </summary>
        public IObservable<NotificationList> FetchNotifications()
        {
            return cache.GetAndFetchLatest(NotificationListCacheKey, () =>
                FetchNotificationsAsync())!;
        }

        /// <summary>
        /// Assumes a list is already cached under NotificationListCacheKey, since it reads that
        /// entry before asking the server for more.
        /// </summary>
        public async Task<NotificationList?> FetchNextNotifications()
        {
            var notificationList = await cache.GetObject<NotificationList>(NotificationListCacheKey);

            // A null or empty token means the last page has been reached, so the cached list comes
            // back unchanged.
            if (string.IsNullOrEmpty(notificationList.Continuation))
                return notificationList;

            var newList = await FetchNotificationsAsync(notificationList.Continuation);
            // For example, 20 cached items plus a next page of 20 give 40, and the token moves on;
            // once the server returns no token, the next call stops at the check above.
            notificationList.Notifications = notificationList.Notifications.Concat(newList.Notifications).ToList();
            notificationList.Continuation = newList.Continuation;

            // Saving the merged list lets the following call page on from the new token rather
            // than repeating this page.
            await cache.InsertObject(NotificationListCacheKey, notificationList);

            return notificationList;
        }

        public IObservable<UnreadNotificationsStatus?> FetchUnreadNotificationsStatus()
        {
            return cache.GetAndFetchLatest("UnreadNotificationsCountCacheKey", FetchUnreadNotificationsStatusAsync);
        }

        /// <summary>
        /// A null argument keeps the cached count. For example, with cached offers 3 and chat 5,
        /// passing offersCount 0 stores offers 0 and chat 5. Default stands in when nothing is
        /// cached.
        /// </summary>
        public async Task UpdateCachedUnreadNotificationsCount(int? offersCount, int? chatCount = null)
        {
            var status = await cache.GetObject("UnreadNotificationsCountCacheKey",
                UnreadNotificationsStatus.Default);

            var newStatus = new UnreadNotificationsStatus
            {
                OffersCount = offersCount ?? status.OffersCount,
                ChatCount = chatCount ?? status.ChatCount
            };

            // Skips the write when neither count changed.
            if (status.OffersCount == newStatus.OffersCount && status.ChatCount == newStatus.ChatCount)
                return;

            await cache.InsertObject("UnreadNotificationsCountCacheKey", newStatus);
        }

        /// <summary>
        /// Replaces the whole status, but decides whether to write by comparing only the two
        /// counts.
        /// </summary>
        public async Task UpdateCachedUnreadNotificationsStatus(UnreadNotificationsStatus status)
        {
            var cachedStatus =
                await cache.GetObject("UnreadNotificationsCountCacheKey", UnreadNotificationsStatus.Default);
            if (cachedStatus.OffersCount == status.OffersCount && cachedStatus.ChatCount == status.ChatCount)
                return;

            await cache.InsertObject("UnreadNotificationsCountCacheKey", status);
        }

        /// <summary>
        /// Edits only the cached list and does nothing when the id is not in it; the server copy is
        /// handled by RemoveNotification.
        /// </summary>
        public async Task RemoveNotificationFromLocalCache(Guid notificationId)
        {
            var notificationList = await cache.GetObject<NotificationList>(NotificationListCacheKey);
            var notification = notificationList.Notifications.FirstOrDefault(n => n.NotificationId == notificationId);
            if (notification is not null)
            {
                notificationList.Notifications.Remove(notification);
                await cache.InsertObject(NotificationListCacheKey, notificationList);
            }
        }

        /// <summary>
        /// Any exception, including a failure to open the session, is logged and turned into false.
        /// The cached list is left as it is.
        /// </summary>
        public async Task<bool> RemoveNotification(Guid notificationId)
        {
            try
            {
                var session = await sessionService.OpenSession(SessionCallSource.Profile);

                await Execute(() => notificationApi.DeleteNotification(session.SessionToken!, notificationId));

                return true;
            }
            catch (Exception e)
            {
                Log.Debug(e.Message);
                return false;
            }
        }

        public IObservable<NotificationDetail?> FetchNotification(Guid id)
        {
            return cache.GetAndFetchLatest($"{NotificationDetailCacheKey}-{id}", () =>
                FetchNotificationAsync(id));
        }

        /// <summary>
        /// Unlike RemoveNotification, failures here reach the caller.
        /// </summary>
        public async Task ReadNotification(Guid notificationId)
        {
            var session = await sessionService.OpenSession(SessionCallSource.Profile);

            await Execute(() => notificationApi.ReadNotification(session.SessionToken!, notificationId), DefaultPolicy);
        }

        /// <summary>
        /// Sets Viewed only in the cached list, so the server must be told separately through
        /// ReadNotification.
        /// </summary>
        public async Task MarkAsReadInLocalCache(Guid notificationId)
        {
            var notificationList = await cache.GetObject<NotificationList>(NotificationListCacheKey);
            var notification = notificationList.Notifications.FirstOrDefault(n => n.NotificationId == notificationId);
            if (notification is not null)
            {
                notification.Viewed = true;
                await cache.InsertObject(NotificationListCacheKey, notificationList);
            }
        }

        public async Task ChatViewed(string? bookingInfo = null)
        {
            var session = await sessionService.OpenSession(SessionCallSource.Profile);

            // A null bookingInfo is sent as an empty string.
            await Execute(() => notificationApi.ChatViewed(session.SessionToken!,
                new BookingInfoModel
                {
                    BookingInfo = bookingInfo ?? ""
                }), DefaultPolicy);
        }

        public async Task<UnreadNotificationsStatus?> GetCachedUnreadNotificationsStatus()
        {
            // Falls back to UnreadNotificationsStatus.Default when no status has been cached.
            return await cache.GetObject("UnreadNotificationsCountCacheKey", UnreadNotificationsStatus.Default);
        }

        /// <summary>
        /// A null continuationToken requests the first page; every request asks for 20 items.
        /// </summary>
        private async Task<NotificationList?> FetchNotificationsAsync(string? continuationToken = null)
        {
            await loadingService.StartLoading(LoadingKeys.Notification);

            NotificationListResponse? notifications;
            try
            {
                var session = await sessionService.OpenSession(SessionCallSource.Profile);

                notifications = await Execute(() =>
                        notificationApi.FetchNotifications(session.SessionToken!, 20, continuationToken),
                    DefaultPolicy);
            }
            finally
            {
                // Loading is finished whether the fetch succeeds or throws.
                await loadingService.FinishLoading(LoadingKeys.Notification);
            }

            // A missing response or result becomes an empty list with no continuation, so paging
            // stops at once.
            return notifications?.Results ?? new NotificationList {Notifications = new List<Notification>()};
        }

        private async Task<UnreadNotificationsStatus?> FetchUnreadNotificationsStatusAsync()
        {
            var session = await sessionService.OpenSession(SessionCallSource.Profile);

            var response = await Execute(() =>
                notificationApi.FetchUnreadNotificationsCount(session.SessionToken!), DefaultPolicy);

            // A null response gives a new status object with default counts rather than null.
            return response?.UnreadNotificationsStatus ?? new UnreadNotificationsStatus();
        }

        private async Task<NotificationDetail?> FetchNotificationAsync(Guid notificationId)
        {
            var session = await sessionService.OpenSession(SessionCallSource.Profile);

            var response =
                await Execute(() => notificationApi.FetchNotification(session.SessionToken!, notificationId),
                    DefaultPolicy);

            return response.Notification;
        }
    }
}
