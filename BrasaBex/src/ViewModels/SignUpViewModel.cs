/*
 * Runs the sign-up form: the inherited profile fields plus a card-number field and a terms
 * checkbox, validated as the user types. IsContinueEnabled follows the validation state and gates
 * SubmitCommand. Submit sends the profile with the card number, clears chat history and calls
 * Redirect. Redirect opens a session with a push token when notifications are allowed, initializes
 * chat and navigates to the first onboarding step still needed. The terms and apply-now buttons
 * open external web pages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Services;
using BrasaBex.ViewModels.Validations;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public class SignUpViewModel : UserProfileViewModel
    {
        private readonly IPermissionService permissionService;
        private readonly IUserProfileService profileService;
        private readonly IContentService contentService;
        private readonly IChatService chatService;
        private readonly IPushNotificationsService pushNotificationsService;
        private readonly IConnectivityService connectivityService;
        private readonly ISessionService sessionService;
        private readonly IPushNotificationPlatformService pushNotificationPlatformService;
        private readonly IPageDialogService dialogService;

        private bool agreeToTermsAndConditions;
        private bool isContinueEnabled;
        /// <summary>
        /// Created with the field so that AddValidations can attach its rule and change handler to
        /// it.
        /// </summary>
        private ValidatableObject<string> cardNumber = new ValidatableObject<string>();

        public SignUpViewModel(INavigationService navigationService, IPermissionService permissionService, IUserProfileService profileService, IContentService contentService, IChatService chatService, IPushNotificationsService pushNotificationsService, IConnectivityService connectivityService, ICountryService countryService, ISessionService sessionService, IPushNotificationPlatformService pushNotificationPlatformService, IPageDialogService dialogService, IAnalytics analytics)
            : base(navigationService, countryService, connectivityService, analytics)
        {
            this.profileService = profileService;
            this.contentService = contentService;
            this.permissionService = permissionService;
            this.chatService = chatService;
            this.pushNotificationsService = pushNotificationsService;
            this.connectivityService = connectivityService;
            this.sessionService = sessionService;
            this.pushNotificationPlatformService = pushNotificationPlatformService;
            this.dialogService = dialogService;

            // Can run only while IsContinueEnabled is true; its changes make the command re-check.
            SubmitCommand = new DelegateCommand(Submit, () => IsContinueEnabled).ObservesProperty(() => IsContinueEnabled);
            TermsAndConditionsCommand = new DelegateCommand(TermsAndConditions);
            ValidateCardNumberCommand = new DelegateCommand(() => { ValidateCardNumber(); });
            ApplyNowCommand = new DelegateCommand(ApplyNow);
            TrackingName = "GetStartedPage";
            CountriesLoaded += OnCountriesLoaded;
        }

        public ICommand SubmitCommand { get; private set; }

        public ICommand TermsAndConditionsCommand { get; private set; }

        public ICommand ValidateCardNumberCommand { get; private set; }

        public ICommand ApplyNowCommand { get; private set; }

        public bool IsContinueEnabled
        {
            get { return isContinueEnabled; }
            set { SetProperty(ref isContinueEnabled, value); }
        }

        public bool AgreeToTermsAndConditions
        {
            get { return agreeToTermsAndConditions; }
            set { SetAndValidateProperty(ref agreeToTermsAndConditions, value); }
        }

        public ValidatableObject<string> CardNumber
        {
            get { return cardNumber; }
            set { SetProperty(ref cardNumber, value); }
        }

        protected override void AddValidations()
        {
            base.AddValidations();
            // SetOnValueChanged makes each card-number edit run OnValueChanged, which recomputes
            // IsContinueEnabled.
            cardNumber.Validations.Add(new FirstSixDigitsOfCreditCardNumberRule<string>(Strings.SignUp_Error_InvalidCreditCardNumber));
            cardNumber.SetOnValueChanged(OnValueChanged);
        }

        protected override bool PerformValidations()
        {
            // Uses & rather than && so every check runs even after one fails and each field gets
            // its errors. The result is false unless the terms checkbox is ticked.
            return base.PerformValidations() & AgreeToTermsAndConditions & CardNumber.Validate();
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            IsContinueEnabled = IsValid;
        }

        private void OnCountriesLoaded(object sender, System.EventArgs e)
        {
            // Defaults to the first country in the loaded list.
            Country = Countries.FirstOrDefault();
        }

        private async void Submit()
        {
            try
            {
                // Turned off for the whole request to stop a double submit; it comes back when a
                // field changes or the request fails.
                IsContinueEnabled = false;
                IsBusy = true;

                // PerformValidations runs first so that errors are shown; IsValid is checked as
                // well. On success IsContinueEnabled stays false because the page navigates away.
                if (PerformValidations() && IsValid)
                {
                    var userProfile = GetUserProfile();
                    // The card-number field value is sent as the profile's Bin.
                    userProfile.Bin = CardNumber.Value;

                    await profileService.UpdateUserDetails(userProfile);
                    chatService.ClearHistory();
                    await Redirect();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Unknown exception " + ex.Message, ex);
                IsContinueEnabled = IsValid;
                // A SessionException supplies its own error status; any other exception is
                // reported with the Unkown status.
                await dialogService.DisplayAlertAsync(Strings.Error, Utils.GetErrorMessage((ex as SessionException)?.ErrorStatus ?? SessionErrorStatus.Unkown), Strings.OK);
            }
            finally
            {
                // Runs after both success and failure, so the busy indicator never stays on.
                IsBusy = false;
            }
        }

        private void ApplyNow()
        {
            Device.OpenUri(new Uri("http://www.members-club.example/?campaign=PROSP&campaignMedium=MobileApp&campaignSource=MobileApp&campaignContent=Apply_Button_001"));
        }

        private void TermsAndConditions()
        {
            Device.OpenUri(new Uri("http://www.members-club.example/app/terms-and-conditions"));
        }

        private bool ValidateCardNumber()
        {
            return ValidateAndDisplayErrors(CardNumber);
        }

        private async Task Redirect()
        {
            var permissionStatus = await permissionService.GetNotificationPermissionStatus();

            // A session is opened only for Granted or Provisional, and here the permission request
            // is not forced. Other statuses skip the session and go straight to chat setup and
            // navigation.
            if (permissionStatus == PermissionStatus.Granted || permissionStatus == PermissionStatus.Provisional)
            {
                await permissionService.RequestNotificationPermission(forceHardAsk: false);
                var token = pushNotificationsService.GetPushNotificationToken();

                // Getting push notification token on MS for Android, it's taking a bit longer to generate the token than in the other platforms. We'll sometimes get an empty token 
                // here, so we'll try to request a new token and if that one is null we'll let the session service request a new session without a token
                if (string.IsNullOrEmpty(token))
                {
                    token = pushNotificationPlatformService.RequestNewToken();
                }

                await sessionService.OpenSessionWithNewToken(SessionCallSource.Onboarding, token);
            }

            // Runs on every path, so chat is initialized whether or not a session was opened
            // above.
            chatService.Initialize();
            var nextPage = GetNextPage(permissionStatus);
            await NavigationService.NavigateAsync(nextPage);
        }

        /// <summary>
        /// Example: notifications NotDetermined leads to the notification soft ask. Notifications
        /// Denied with location NotDetermined leads to the location soft ask. Notifications Granted
        /// with location already decided leads to the tabbed main page.
        /// </summary>
        private string GetNextPage(PermissionStatus notificationPermissionStatus)
        {
            if (PermissionStatus.NotDetermined == notificationPermissionStatus)
            {
                return "NotificationPermissionSoftAskPage";
            }

            var locationPermissionStatus = permissionService.GetLocationPermissionStatus();

            return locationPermissionStatus == PermissionStatus.NotDetermined ? "LocationPermissionSoftAskPage" : "../../MainPage?createTab=NavigationBarPage|HomePage&createTab=NavigationBarPage|NotificationCenterPage&createTab=NavigationBarPage|MenuPage&selectedTab=NavigationBarPage|HomePage&selectedTab=HomePage";
        }
    }
}
