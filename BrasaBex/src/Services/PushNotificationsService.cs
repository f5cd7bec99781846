/*
 * Reacts to push token and push notification events delivered through the Prism event aggregator,
 * subscribing in the constructor. A received token is stored in settings under "PnsToken", and
 * when it differs from the stored one, a session is reopened with it. An opened notification is
 * handled only when the user profile has details. It is tracked in analytics and routed by its
 * deeplink: chat and concierge links open a chat, and other links become a navigation event. A
 * read event is published afterwards.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Repository.Models;
using BrasaBex.Events;
using Prism.Events;

namespace BrasaBex.Services
{
    public class PushNotificationsService : IPushNotificationsService
    {
        readonly IEventAggregator eventAggregator;
        readonly ISessionService sessionService;
        readonly ISettingsService settingsService;
        readonly IPushNotificationPlatformService platformService;
        readonly IUserProfileService userProfileService;
        readonly IChatService chatService;
        readonly IDeeplinkService deeplinkService;
        readonly INotificationService notificationService;
        readonly IAnalytics analytics;

        string pushNotificationToken;

        public PushNotificationsService(IEventAggregator eventAggregator, ISessionService sessionService, ISettingsService settingsService, IPushNotificationPlatformService platformService, IUserProfileService userProfileService, IContentService contentService, IChatService chatService, IDeeplinkService deeplinkService, INotificationService notificationService, IAnalytics analytics)
        {
            this.settingsService = settingsService;
            this.sessionService = sessionService;
            this.eventAggregator = eventAggregator;
            this.platformService = platformService;
            this.userProfileService = userProfileService;
            this.chatService = chatService;
            this.deeplinkService = deeplinkService;
            this.notificationService = notificationService;
            this.analytics = analytics;

            this.eventAggregator.GetEvent<OnPushTokenReceivedEvent>().Subscribe(OnPushTokenReceived);
            // Only the second item of the event payload is used, as the deeplink. Exceptions are
            // caught inside OnPushNotificationReceived.
            this.eventAggregator.GetEvent<OnPushNotificationReceivedEvent>().Subscribe(async notification =>
            {
                await OnPushNotificationReceived(notification.Item2);
            });
        }

        public Task UnregisterDevice()
        {
            // Clearing the stored token means the next token received counts as new and opens a
            // fresh session.
            SetPushNotificationToken(null);
            return platformService.UnregisterDevice();
        }

        public string GetPushNotificationToken()
        {
            // Yields null when nothing is stored or the stored value is not a string.
            return settingsService.Get("PnsToken") as string;
        }

        private Task SetPushNotificationToken(string value)
        {
            return settingsService.Set("PnsToken", pushNotificationToken = value);
        }

        /// <summary>
        /// This is async void because it is an event callback with no caller to await it. Every
        /// exception is therefore caught and logged here.
        /// </summary>
        async void OnPushTokenReceived(string token)
        {
            try
            {
                Log.Debug($"===========================================================================");
                Log.Debug($"Push notification token received: {token}");
                Log.Debug($"===========================================================================");

                var currentToken = GetPushNotificationToken();
                // A token identical to the stored one is ignored. The new token is saved before
                // the session is reopened with it.
                if (currentToken != token)
                {
                    await SetPushNotificationToken(token);
                    await sessionService.OpenSessionWithNewToken(SessionCallSource.OnPushRegistered, token);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        async Task OnPushNotificationReceived(string deeplink)
        {
            try
            {
                // Without user details the notification is dropped entirely: no analytics, no
                // navigation and no read event.
                if (userProfileService.HasUserDetails())
                {
                    analytics.TrackPushOpened(deeplink);
                    await HandleDeeplink(deeplink);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        async Task HandleDeeplink(string deeplink)
        {
            if (deeplinkService.IsChat(deeplink) || deeplinkService.IsConcierge(deeplink))
            {
                // Waits a fixed two seconds before resolving booking info and opening the chat.
                await Task.Delay(TimeSpan.FromSeconds(2));
                var bookingInfo = await deeplinkService.GetBookingInfo(deeplink);
                await chatService.OpenChat(bookingInfo);
            }
            else
            {
                await PublishDeeplinkReceivedEvent(deeplink);
            }

            // Published after both branches, including when an empty route meant no deeplink event
            // was sent.
            eventAggregator.GetEvent<PushNotificationReadEvent>().Publish();
        }

        async Task PublishDeeplinkReceivedEvent(string deeplink)
        {
            var navigationDetails = await deeplinkService.GetNavigationDetailsFromDeeplink(deeplink);
            // A null or empty route drops the deeplink silently.
            if (!string.IsNullOrEmpty(navigationDetails.Route))
            {
                eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Publish(navigationDetails);
            }
        }
    }
}
