/*
 * Presents an in-app explanation before the system notification prompt and moves onboarding on
 * whatever the answer. OnNavigatingTo reads whether the page should pop back and picks the body
 * text from the current permission status. Allow shows the forced system prompt, requests a push
 * token and tracks the answer; Refuse only tracks the press. Both end in GoToNextPage, which
 * either pops the modal stack or continues to the main page or the location soft ask.
 */
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Services;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using XamarinEssentials = Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Services;
using BrasaBex.Events;

namespace BrasaBex.ViewModels
{
    public class NotificationPermissionSoftAskViewModel : ViewModelBase
    {
        private readonly IPermissionService permissionService;
        private readonly IPushNotificationsService pushNotificationsService;

        /// <summary>
        /// Set from the "SoftAskShouldPop" parameter; when true, both buttons just close this modal
        /// page instead of continuing onboarding.
        /// </summary>
        private bool shouldPop;
        private string bodyText;

        public NotificationPermissionSoftAskViewModel(IPermissionService permissionService, IPushNotificationsService pushNotificationsService, INavigationService navigationService, IConnectivityService connectivityService, IAnalytics analytics)
            : base(navigationService, connectivityService, analytics)
        {
            this.permissionService = permissionService;
            this.pushNotificationsService = pushNotificationsService;
            AllowCommand = new AsyncCommand(ShowNativePermission);
            RefuseCommand = new AsyncCommand(Refuse);
            TrackingName = "NotificationPermissionSoftAskPage";
        }

        public ICommand AllowCommand { get; private set; }
        public ICommand RefuseCommand { get; private set; }

        public string BodyText
        {
            get { return bodyText; }
            set { SetProperty(ref bodyText, value); }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // This is async void, so errors here cannot reach the caller; they are caught and
            // logged, and BodyText stays unset.
            try
            {
                if (parameters.ContainsKey("SoftAskShouldPop"))
                {
                    shouldPop = (bool)parameters["SoftAskShouldPop"];
                }

                var permissionStatus = await permissionService.GetNotificationPermissionStatus();
                // Provisional status gets its own description; every other status uses the default
                // text.
                BodyText = permissionStatus == PermissionStatus.Provisional
                    ? Strings.SoftAsk_ProvisionalDescription
                    : Strings.SoftAsk_Description;
            }
            catch (Exception ex)
            {
                Log.Debug(ex.ToString());
            }
        }

        private async Task ShowNativePermission()
        {
            Analytics.TrackButtonPress("PushSoftGranted");

            // The continuation runs once the system prompt completes: it requests the push token
            // and reports whether the result was Granted. Navigation waits until the continuation
            // has finished.
            await permissionService.RequestNotificationPermission(forceHardAsk: true)
                .ContinueWith(t =>
                {
                    pushNotificationsService.GetPushNotificationToken();

                    var permissionGranted = t.Result == PermissionStatus.Granted;
                    Analytics.TrackNotificationPermissionHardAskAnswered(permissionGranted);
                });

            await GoToNextPage();
        }

        private Task Refuse()
        {
            Analytics.TrackButtonPress("PushSoftDenied");

            return GoToNextPage();
        }

        private Task GoToNextPage()
        {
            if (shouldPop)
            {
                return NavigationService.GoBackAsync(useModalNavigation: true);
            }

            // Location Granted goes straight to the tabbed main page; any other location status,
            // including denied, goes to the location soft ask.
            var locationPermission = permissionService.GetLocationPermissionStatus();

            return locationPermission == PermissionStatus.Granted
                ? NavigationService.NavigateAsync("../../MainPage?createTab=NavigationBarPage|HomePage&createTab=NavigationBarPage|NotificationCenterPage&createTab=NavigationBarPage|MenuPage&selectedTab=NavigationBarPage|HomePage&selectedTab=HomePage")
                : NavigationService.NavigateAsync("LocationPermissionSoftAskPage");
        }
    }
}
