/*
 * Connects the app to the LivePerson messaging SDK on Android. Initialize logs out first, then
 * sets up the SDK and registers for push with the current Firebase token and auth parameters. Each
 * auth parameter set is built from a session that the session service opens with Chat as its
 * source. Opening a chat registers the pusher again with fresh parameters before the conversation
 * is shown. An IsChatOpen flag makes sure a chat-closed event is published only once for each
 * open.
 */
using BrasaBex.Analytics;
using BrasaBex.Events;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Events;
using System;
using System.Threading.Tasks;
using Com.Liveperson.Infra;
using Com.Liveperson.Infra.Callbacks;
using Java.Lang;
using Plugin.CurrentActivity;
using Firebase.Iid;
using LivePerson.Droid;

namespace BrasaBex.Droid.Services
{
    public class ChatService : AbstractChatService
    {
        private const string ConsumerBrandId = "YOUR_LIVEPERSON_BRAND_ID";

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

        public bool IsChatOpen { get; private set; }

        /// <summary>
        /// This is async void, so callers can't await it, and failures are only logged. The logout
        /// at the start clears any earlier LivePerson user state before the SDK is initialized.
        /// </summary>
        public async override void Initialize()
        {
            try
            {
                LPMessageSDK.LogOut(Android.App.Application.Context, ConsumerBrandId, Environment.GetApplicationID());

                var initLivePersonProperties = new InitLivePersonProperties(
                    ConsumerBrandId,
                    Environment.GetApplicationID(),
                    new InitLivePersonCallback());

                var lpAuthenticationParams = await GetAuthenticationParams();

                // Reconnect is passed as the callback, so the SDK can ask for new auth parameters
                // and reconnect later.
                LPMessageSDK.Initialize(
                    CrossCurrentActivity.Current.AppContext,
                    initLivePersonProperties,
                    FirebaseInstanceId.Instance.Token,
                    Reconnect);
                
                LPMessageSDK.RegisterLPPusher(
                    ConsumerBrandId,
                    Environment.GetApplicationID(),
                    FirebaseInstanceId.Instance.Token,
                    lpAuthenticationParams);
                
                initLivePersonProperties = null;
            }
            catch (System.Exception ex)
            {
                Common.Log.Error(ex);
            }
        }

        /// <summary>
        /// The flag is reset before publishing, so repeated calls after one close publish the event
        /// only once.
        /// </summary>
        public void SendCloseChatEvent()
        {
            if (IsChatOpen)
            {
                IsChatOpen = false;
                eventAggregator.GetEvent<OnChatClosedEvent>().Publish() ;
            }
        }

        protected async override Task OpenChatTemplateMethod()
        {
            // Fresh auth parameters are fetched each time a chat opens, and push registration is
            // renewed with them before the conversation is shown.
            var lpAuthenticationParams = await GetAuthenticationParams();
            LPMessageSDK.RegisterLPPusher(ConsumerBrandId,
                Environment.GetApplicationID(),
                FirebaseInstanceId.Instance.Token,
                lpAuthenticationParams);

            var conversationViewParams = new ConversationViewParams(false);
            LPMessageSDK.ShowConversation(
                CrossCurrentActivity.Current.Activity,
                lpAuthenticationParams,
                conversationViewParams);
            // This is set only after ShowConversation returns, so it doesn't become true if
            // getting auth parameters or showing the chat throws.
            IsChatOpen = true;
        }

        public override void ClearHistory()
        {
            // The open conversation is resolved first, then the local history is cleared.
            LPMessageSDK.ResolveConversation();
            LPMessageSDK.ClearHistory();
        }

        /// <summary>
        /// Each call awaits SessionService.OpenSession with the Chat source and uses its OAuth2
        /// code as the LivePerson auth key.
        /// </summary>
        private async Task<LPAuthenticationParams> GetAuthenticationParams()
        {
            LPAuthenticationParams lpAuthenticationParams =
                    new LPAuthenticationParams(LPAuthenticationParams.LPAuthenticationType.Auth);

            var sessionInfo = await SessionService.OpenSession(SessionCallSource.Chat);
            lpAuthenticationParams.SetAuthKey(sessionInfo.OAuth2Code);

            return lpAuthenticationParams;
        }

        public override async Task<bool> HasNewMessages()
        {
            var unreadMessagesCount = await LPMessageSDK.GetUnreadMessagesCount(
                ConsumerBrandId,
                Environment.GetApplicationID());

            // Any positive unread count counts as new messages.
            return unreadMessagesCount > 0;
        }

        public async override Task Reconnect()
        {
            var lpAuthenticationParams = await GetAuthenticationParams();
            LPMessageSDK.Reconnect(lpAuthenticationParams);
        }

        public override void Logout()
        {
            LPMessageSDK.LogOut(
                CrossCurrentActivity.Current.AppContext,
                ConsumerBrandId,
                Environment.GetApplicationID());
        }

        /// <summary>
        /// Receives the result of SDK initialization and logs it. A failure is not reported back to
        /// the caller.
        /// </summary>
        private class InitLivePersonCallback : Java.Lang.Object, IInitLivePersonCallBack
        {
            public void OnInitFailed(Java.Lang.Exception exception)
            {
                Common.Log.Error(exception);
            }

            public void OnInitSucceed()
            {
                Common.Log.Debug("Chat service initialized.");
            }
        }
    }
}
