// Stands in for BrasaBex.Droid.Services.ChatService (the LivePerson messaging SDK): signs in as
// the Droid service does, by opening a chat session for its OAuth2 code, and shows the
// conversation as printed text. The conversation is another Android activity, so showing it
// stops the app's activity until the user comes back ("chatclosed").
using System;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Droid.Platform;
using BrasaBex.Events;
using BrasaBex.Services;
using Prism.Events;

namespace BrasaBex.Droid.Services
{
    public class ChatService : AbstractChatService
    {
        private readonly IEventAggregator eventAggregator;

        public ChatService(
            IEventAggregator eventAggregator,
            INotificationService notificationService,
            IPushNotificationPlatformService pushNotificationService,
            IAnalytics analytics,
            IAppBadgeService appBadgeService,
            ISessionService sessionService)
            : base(notificationService, pushNotificationService, sessionService, appBadgeService, analytics)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Raised when the conversation activity comes over the app's one.
        /// </summary>
        public static event Action ConversationShown;

        public bool IsChatOpen { get; private set; }

        public async override void Initialize()
        {
            try
            {
                // The session is opened first, as the SDK's push registration needs its code.
                await GetAuthenticationCode();
                Common.Log.Debug("Chat service initialized.");
            }
            catch (Exception ex)
            {
                Common.Log.Error(ex);
            }
        }

        public void SendCloseChatEvent()
        {
            if (IsChatOpen)
            {
                IsChatOpen = false;
                eventAggregator.GetEvent<OnChatClosedEvent>().Publish();
            }
        }

        protected async override Task OpenChatTemplateMethod()
        {
            var code = await GetAuthenticationCode();
            DeviceOutput.Print("the LivePerson conversation is shown (signed in with code " + code + ")");
            IsChatOpen = true;
            ConversationShown?.Invoke();
        }

        public override void ClearHistory()
        {
            DeviceOutput.Print("the LivePerson conversation is resolved and its history cleared");
        }

        /// <summary>
        /// No agent writes to the stand-in conversation, so it has no unread messages.
        /// </summary>
        public override Task<bool> HasNewMessages()
        {
            return Task.FromResult(false);
        }

        public async override Task Reconnect()
        {
            await GetAuthenticationCode();
        }

        public override void Logout()
        {
        }

        private async Task<string> GetAuthenticationCode()
        {
            var sessionInfo = await SessionService.OpenSession(SessionCallSource.Chat);
            return sessionInfo.OAuth2Code;
        }
    }
}
