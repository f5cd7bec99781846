/*
 * Drives the settings page: the app version label, links to the profile and licenses pages, a
 * reset that logs the user out, and two notification toggles. On navigation it subscribes to the
 * stored notification settings and syncs them from the server only when the system permission is
 * granted; otherwise it derives the toggles from the permission status. Toggle changes on the page
 * can trigger the system permission prompt. Toggle values are written to the service only on
 * leaving the page, and only if they differ from the fetched settings. A reset skips that write
 * and replaces the navigation stack with the welcome page.
 */
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private readonly ISessionService sessionService;
        private readonly IPageDialogService dialogService;
        private readonly IChatService chatService;
        private readonly IPushNotificationsService pushNotificationsService;
        private readonly IXamarinEssentialsWrapper xamarinEssentials;
        private readonly IProfileSettingsService profileSettingsService;
        private readonly IPermissionService permissionService;
        /// <summary>
        /// Held so the settings stream can be released in OnNavigatedFrom; each visit to the page
        /// creates a new subscription.
        /// </summary>
        private IDisposable notificationsSettingsSubscription;
        /// <summary>
        /// Set by ResetApp so the next OnNavigatedFrom skips writing settings for a session that
        /// was just cleared; it is reset right after that check.
        /// </summary>
        private bool wasReset;

        /// <summary>
        /// True from OnNavigatedFrom until the next OnNavigatingTo; while it is true, toggle
        /// changes are ignored.
        /// </summary>
        private bool isLeavingPage;

        /// <summary>
        /// The last settings received from the service. IsDirty compares against it, and while it
        /// is null nothing is saved.
        /// </summary>
        private ProfileSettings originalProfileSettings;

        private ICommand notificationsToggleCommand;
        private bool isChatNotificationsEnabled;
        private bool isOfferNotificationsEnabled;

        public SettingsViewModel(ISessionService sessionService,
                                 IProfileSettingsService profileSettingsService,
                                 IPermissionService permissionService,
                                 IPageDialogService dialogService,
                                 IChatService chatService,
                                 IPushNotificationsService pushNotificationsService,
                                 INavigationService navigationService,
                                 DeviceInfo deviceInfo,
                                 IConnectivityService connectivityService,
                                 IXamarinEssentialsWrapper xamarinEssentials,
                                 IAnalytics analytics)

            : base(navigationService, connectivityService, analytics)
        {
            this.sessionService = sessionService;
            this.dialogService = dialogService;
            this.chatService = chatService;
            this.pushNotificationsService = pushNotificationsService;
            this.xamarinEssentials = xamarinEssentials;

            this.profileSettingsService = profileSettingsService;
            this.permissionService = permissionService;

            ProfileCommand = new AsyncCommand(NavigateToProfile);
            LicensesCommand = new AsyncCommand(NavigateLicenses);
            LogOutCommand = new AsyncCommand(ResetApp);

            // Both toggles start on until fetched settings or the permission status replace them.
            IsChatNotificationsEnabled = true;
            IsOfferNotificationsEnabled = true;

            AppVersion = string.Format(Strings.AppVersionFormat, GetEnvironmentLabel(), deviceInfo.AppVersion);
            TrackingName = "Settings";
        }

        public string AppVersion { get; }

        public ICommand ProfileCommand { get; private set; }

        public ICommand LogOutCommand { get; private set; }

        public ICommand LicensesCommand { get; private set; }

        public ICommand NotificationsToggleCommand
        {
            get { return notificationsToggleCommand; }
            set { SetProperty(ref notificationsToggleCommand, value); }
        }

        public bool IsChatNotificationsEnabled
        {
            get { return isChatNotificationsEnabled; }
            set { SetProperty(ref isChatNotificationsEnabled, value); }
        }

        public bool IsOfferNotificationsEnabled
        {
            get { return isOfferNotificationsEnabled; }
            set { SetProperty(ref isOfferNotificationsEnabled, value); }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);

                var previousBreadcrumb = parameters["TrackingBreadcrumb"] as string;

                // Each emission replaces the toggle values and the baseline used by IsDirty and
                // clears IsBusy.
                notificationsSettingsSubscription = profileSettingsService.GetSettings()
                                                                        .Subscribe(OnFetchSettings, OnFetchSettingsError);

                var permissionStatus = await permissionService.GetNotificationPermissionStatus();

                // Only a granted permission triggers a server sync, shown as busy until
                // OnFetchSettings or the error handler clears it. Without that permission both
                // toggles mirror whether the status is Provisional: on for Provisional, off for
                // every other status.
                if (permissionStatus == PermissionStatus.Granted)
                {
                    IsBusy = true;
                    await profileSettingsService.SyncSettings(false);
                }
                else
                {
                    IsChatNotificationsEnabled = IsOfferNotificationsEnabled = permissionStatus == PermissionStatus.Provisional;
                }

                // The toggle command is assigned only after the initial values above are in place.
                NotificationsToggleCommand = new AsyncCommand(OnNotificationsToggleChanged);

                isLeavingPage = false;

                UpdateTrackingNameWithBreadcrumbs(previousBreadcrumb, TrackingName);
                TrackScreen();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Log.Error(ex);
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            // Set first so that toggle changes raised while the page is torn down do nothing.
            isLeavingPage = true;

            base.OnNavigatedFrom(parameters);

            notificationsSettingsSubscription.Dispose();

            if (!wasReset)
            {
                // The write is started without waiting, so it completes after the page has gone.
                UpdateProfileSettings().FireAndForgetSafeAsync();
            }

            wasReset = false;
        }

        private Task NavigateToProfile()
        {
            var parameters = new NavigationParameters();
            parameters.Add("TrackingBreadcrumb", TrackingName);

            return NavigationService.NavigateAsync("ProfileSettingsPage", parameters);
        }

        private Task NavigateLicenses()
        {
            return NavigationService.NavigateAsync("LicensesPage");
        }

        /// <summary>
        /// Does nothing unless the user confirms. The session is cleared and the device
        /// unregistered first; chat history clearing and logout are then started on a background
        /// task without waiting.
        /// </summary>
        private async Task ResetApp()
        {
            if (await dialogService.DisplayAlertAsync(Strings.Menu_ResetApp, Strings.Menu_ResetAppDialogMessage, Strings.OK, Strings.Cancel))
            {
                using (new Busy(this))
                {
                    Analytics.TrackButtonPress("Reset");

                    // After ConfigureAwait(false) the rest of this method may run off the main
                    // thread, which is why NavigateToWelcome dispatches its navigation to it.
                    await sessionService.ClearSession().ConfigureAwait(false);

                    await pushNotificationsService.UnregisterDevice();

                    Task.Run(() =>
                    {
                        chatService.ClearHistory();
                        chatService.Logout();
                    }).FireAndForgetSafeAsync();

                    // Set before navigating so the OnNavigatedFrom triggered by leaving for the
                    // welcome page skips the settings write.
                    wasReset = true;
                    NavigateToWelcome();
                }
            }
        }

        private void NavigateToWelcome()
        {
            xamarinEssentials.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await NavigationService.NavigateAsync("app:///NavigationBarPage/WelcomePage");
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Only DEV and STG get a label, followed by a space. The environment string here is "pro",
        /// upper-cased to "PRO", which is not in the list, so the method returns an empty string
        /// and AppVersion has no prefix.
        /// </summary>
        private string GetEnvironmentLabel()
        {
            string[] displayedLabels = new string[] { "DEV", "STG" };
            string environmentLabel = "pro".ToUpper();
            if (displayedLabels.Contains(environmentLabel))
            {
                return $"{environmentLabel} ";
            }

            return string.Empty;
        }

        private Task UpdateProfileSettings()
        {
            if (IsDirty())
            {
                var updatedSettings = new ProfileSettings
                {
                    ChatNotificationsEnabled = IsChatNotificationsEnabled,
                    OfferNotificationsEnabled = IsOfferNotificationsEnabled,
                };

                return profileSettingsService.UpdateSettings(updatedSettings);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Example: fetched settings with chat on and offers on, after the user turns offers off,
        /// gives true. If no settings were ever fetched, it gives false.
        /// </summary>
        private bool IsDirty()
        {
            return originalProfileSettings != null
                   && (IsChatNotificationsEnabled != originalProfileSettings.ChatNotificationsEnabled
                       || IsOfferNotificationsEnabled != originalProfileSettings.OfferNotificationsEnabled);
        }

        private void OnFetchSettings(ProfileSettings settings)
        {
            // The toggles are applied asynchronously after a permission check, while the baseline
            // is stored at once as received. The baseline therefore holds the fetched values even
            // when the toggles end up forced off.
            SetNotificationsSettingsData(settings).FireAndForgetSafeAsync();
            originalProfileSettings = settings;
            IsBusy = false;
        }

        private void OnFetchSettingsError(Exception ex)
        {
            Log.Debug($"Settings refresh error {ex}");
            IsBusy = false;
        }

        private async Task SetNotificationsSettingsData(ProfileSettings settings)
        {
            // When the system notification permission is off, it overrides the stored choices and
            // both toggles show off.
            if (await permissionService.NotificationsPermissionEnabled())
            {
                IsChatNotificationsEnabled = settings.ChatNotificationsEnabled;
                IsOfferNotificationsEnabled = settings.OfferNotificationsEnabled;
            }
            else
            {
                IsChatNotificationsEnabled = IsOfferNotificationsEnabled = false;
            }
        }

        private async Task OnNotificationsToggleChanged()
        {
            if (!isLeavingPage)
            {
                await UpdateNotificationSettings();
            }
        }

        /// <summary>
        /// Acts only when the system permission is off and a toggle is on: it shows the forced
        /// system prompt, then reapplies the toggles through SetNotificationsSettingsData. That
        /// call turns both off again if permission is still not enabled. With permission on, toggle
        /// changes stay in the properties until the page is left.
        /// </summary>
        private async Task UpdateNotificationSettings()
        {
            var notificationsEnabled = await permissionService.NotificationsPermissionEnabled();

            if (!notificationsEnabled)
            {
                if (IsChatNotificationsEnabled || IsOfferNotificationsEnabled)
                {
                    await permissionService.RequestNotificationPermission(true);

                    await SetNotificationsSettingsData(new ProfileSettings
                    {
                        ChatNotificationsEnabled = IsChatNotificationsEnabled,
                        OfferNotificationsEnabled = IsOfferNotificationsEnabled
                    });
                }
            }
        }
    }
}
