/*
 * Shows the full text of one notification. On navigation it takes the notification id from the
 * parameters, subscribes to the service's fetch, and marks the notification read without waiting.
 * The fetch callbacks fill NotificationBody and clear IsBusy; if no body arrived, they show a
 * retry alert and go back. Links inside the body come through OpenInternalLinkCommand and either
 * open a chat in place or close this page and publish the resolved route for another handler.
 * Every exit goes through Close, which tags the back navigation with FromNotificationDetails.
 */
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Extensions;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace BrasaBex.ViewModels
{
    public class NotificationDetailViewModel : ViewModelBase
    {
        private readonly IChatService chatService;
        private readonly INotificationService notificationService;
        private readonly IPageDialogService dialogService;
        private readonly IDeeplinkService deeplinkService;
        private readonly DeviceService deviceService;
        private readonly IEventAggregator eventAggregator;

        private NotificationItemViewModel notification;
        private string notificationBody;

        public NotificationDetailViewModel(IChatService chatService, INotificationService notificationService, INavigationService navigationService, IPageDialogService dialogService, IDeeplinkService deeplinkService, DeviceService deviceService, IEventAggregator eventAggregator, IConnectivityService connectivityService, IAnalytics analytics)
            : base(navigationService, connectivityService, analytics)
        {
            CloseCommand = new AsyncCommand(Close);
            OpenInternalLinkCommand = new AsyncCommand<string>(OpenDeeplink);

            // Turns off automatic screen tracking; no screen view is sent for this page.
            HasManualAnalyticsTracking = true;

            this.chatService = chatService;
            this.notificationService = notificationService;
            this.dialogService = dialogService;
            this.deeplinkService = deeplinkService;
            this.deviceService = deviceService;
            this.eventAggregator = eventAggregator;
        }

        public ICommand CloseCommand { get; private set; }

        public ICommand OpenInternalLinkCommand { get; private set; }

        public string NotificationBody
        {
            get { return notificationBody; }
            set { SetProperty(ref notificationBody, value); }
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Without a Guid under "NotificationItem" nothing is fetched or marked read, and the
            // page stays empty and not busy.
            if (parameters.TryGetValue("NotificationItem", out Guid id))
            {
                IsBusy = true;

                notificationService.FetchNotification(id)
                                    .Subscribe(OnFetchNotification, OnFetchError);

                // don't listen for response, straight after navigating, don't wait for
                // this call, and don't block the process with await
                SetNotificationAsRead(id);
            }
        }

        private void OnFetchNotification(NotificationDetail notificationDetail)
        {
            NotificationBody = notificationDetail.FullContent;
            IsBusy = false;
        }

        private void OnFetchError(Exception ex)
        {
            Log.Debug($"Notification refresh error {ex}");
            // IsBusy stays true only while no body has arrived. If an earlier fetch result already
            // filled the body, the error is only logged and the loaded text is kept.
            IsBusy = IsBusy && NotificationBody == null;

            if (NotificationBody == null)
            {
                // The alert is dispatched to the main thread because the error callback may arrive
                // on another thread; HandleContentNotLoaded then closes the page.
                deviceService.BeginInvokeOnMainThread(
                    () =>
                    {
                        HandleContentNotLoaded().FireAndForgetSafeAsync();
                    });
            }
        }

        private Task Close()
        {
            var parameters = new NavigationParameters();
            // The flag lets the page navigated back to tell that it is returning from a
            // notification detail.
            parameters.Add("FromNotificationDetails", true);

            return NavigationService.GoBackAsync(parameters);
        }

        private async Task OpenDeeplink(string deeplink)
        {
            // Chat and concierge links open a chat from the booking info they carry and leave this
            // page in place.
            if (deeplinkService.IsChat(deeplink) || deeplinkService.IsConcierge(deeplink))
            {
                var bookingInfo = await deeplinkService.GetBookingInfo(deeplink);
                await chatService.OpenChat(bookingInfo);
            }
            else
            {
                var deeplinkDetails = await deeplinkService.GetNavigationDetailsFromDeeplink(deeplink);

                // A link that resolves to no route does nothing. Otherwise the page is closed
                // first and the details are published afterwards, so whoever handles
                // OnDeeplinkReceivedEvent navigates from the previous page.
                if (!string.IsNullOrEmpty(deeplinkDetails.Route))
                {
                    await Close();
                    eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Publish(deeplinkDetails);
                }
            }
        }

        private void SetNotificationAsRead(Guid id)
        {
            // Only exceptions thrown by the call itself are caught here; they are logged at debug
            // level so that marking as read never stops the page from opening.
            try
            {
                notificationService.ReadNotification(id);
            }
            catch (Exception ex)
            {
                Log.Debug($"Supressed ReadNotification error {ex}");
            }
        }

        private async Task HandleContentNotLoaded()
        {
            // Waits for the user to dismiss the alert before going back.
            await dialogService.DisplayAlertAsync(Strings.PleaseTryAgain, Strings.ConnectionErrorMessage, Strings.OK);
            await Close();
        }
    }
}
