/*
 * Provides the shared chat-opening flow for subclasses that supply the actual chat back end.
 * OpenChat records a button press, dismisses chat push notifications and recomputes the app badge.
 * It then hands off to the subclass's OpenChatTemplateMethod and finally reports the view without
 * waiting for it. Connection, history and logout behaviour come from the abstract members, and
 * subclasses read the session through SessionService. Any exception inside OpenChat is logged and
 * swallowed, so callers never see one.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Models;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public abstract class AbstractChatService : IChatService
    {
        private readonly INotificationService notificationService;
        private readonly IPushNotificationPlatformService pushNotificationService;
        private readonly IAppBadgeService appBadgeService;
        private readonly IAnalytics analytics;

        protected AbstractChatService(
            INotificationService notificationService,
            IPushNotificationPlatformService pushNotificationService,
            ISessionService sessionService,
            IAppBadgeService appBadgeService,
            IAnalytics analytics)
        {
            this.notificationService = notificationService;
            this.pushNotificationService = pushNotificationService;
            this.analytics = analytics;

            SessionService = sessionService;
            this.appBadgeService = appBadgeService;
        }

        protected ISessionService SessionService { get; }

        public abstract void ClearHistory();

        public abstract Task<bool> HasNewMessages();

        public abstract void Initialize();

        public abstract Task Reconnect();

        public abstract void Logout();

        /// <summary>
        /// The steps run in order, and the badge is reset before the subclass opens the chat. If
        /// any step throws, the later steps, including the subclass's open, are skipped and the
        /// error is only logged.
        /// </summary>
        public async Task OpenChat(string bookingInfo = null)
        {
            try
            {
                analytics.TrackButtonPress("OpenLiveChat");

                await pushNotificationService.DismissAllChatNotifications();

                await UpdateAppBadge();

                await OpenChatTemplateMethod();

                // This call is not awaited, so OpenChat can return before ChatViewed finishes, and
                // a later failure of it does not reach the catch below.
                notificationService.ChatViewed(bookingInfo)
                    .FireAndForgetSafeAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public virtual void CloseChat()
        {
        }

        protected abstract Task OpenChatTemplateMethod();

        private async Task UpdateAppBadge()
        {
            // Zeroes the cached unread count, passing null as the first argument, before reading
            // the status back. The badge then shows only the offers count.
            await notificationService.UpdateCachedUnreadNotificationsCount(null, 0);
            UnreadNotificationsStatus unreadStatus = await notificationService.GetCachedUnreadNotificationsStatus();
            await appBadgeService.SetBadgeCount(unreadStatus.OffersCount);
        }
    }
}
