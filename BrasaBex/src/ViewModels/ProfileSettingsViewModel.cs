/*
 * Lets the user edit the stored profile and saves it on the way back. OnNavigatingTo loads the
 * profile into userData while busy, copies it into the editable fields inherited from
 * UserProfileViewModel, and selects the matching country when the country list loads. Going back
 * is gated through CanGoBack: invalid fields block it with an alert, unchanged fields let it
 * through, and changed fields are saved first. A changed e-mail also reopens the session with the
 * current push token.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Navigation;
using Prism.Services;

namespace BrasaBex.ViewModels
{
    public class ProfileSettingsViewModel : UserProfileViewModel, ViewModelBase.IConfirmNavigateBack
    {
        private readonly IUserProfileService profileService;
        private readonly IPageDialogService dialogService;
        private readonly IConnectivityService connectivityService;
        private readonly IPushNotificationsService pushNotificationsService;
        private readonly ISessionService sessionService;

        /// <summary>
        /// The profile as loaded from the service; it is the baseline that CheckChanges and Save
        /// compare the edited fields against.
        /// </summary>
        private UserProfile userData;

        public ProfileSettingsViewModel(IUserProfileService profileService,
                                        IPageDialogService dialogService,
                                        INavigationService navigationService,
                                        IConnectivityService connectivityService,
                                        IPushNotificationsService pushNotificationsService,
                                        ISessionService sessionService,
                                        ICountryService countryService,
                                        IAnalytics analytics)
            : base(navigationService, countryService, connectivityService, analytics)
        {
            this.profileService = profileService;
            this.dialogService = dialogService;
            this.connectivityService = connectivityService;
            this.pushNotificationsService = pushNotificationsService;
            this.sessionService = sessionService;
            TrackingName = "ProfileSettings";
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // IsBusy covers only the profile fetch and the copy into the fields.
            using (new Busy(this))
            {
                userData = await profileService.GetUserDetails();
                SetUserData();
            }

            CountriesLoaded += OnCountriesLoaded;

            var previousBreadcrumb = parameters["TrackingBreadcrumb"] as string;
            UpdateTrackingNameWithBreadcrumbs(previousBreadcrumb, TrackingName);

            base.OnNavigatingTo(parameters);
        }

        private void OnCountriesLoaded(object sender, System.EventArgs e)
        {
            // This runs on country load, which can come before or after the profile fetch; before
            // it no country is selected.
            Country = Countries.FirstOrDefault(c => c.RegionCode == userData?.RegionCode);
        }

        /// <summary>
        /// Returning false keeps the user on the page. An invalid field shows the first collected
        /// error and blocks. Valid but unchanged fields return true without saving, and valid
        /// changed fields return whatever Save returns.
        /// </summary>
        public async Task<bool> CanGoBack()
        {
            if (!PerformValidations())
            {
                var firstError = Validatables.SelectMany(validatable => validatable.Errors).FirstOrDefault();
                await dialogService.DisplayAlertAsync(Strings.Error, firstError, Strings.OK);

                return false;
            }

            return !CheckChanges() || await Save();
        }

        /// <summary>
        /// Returns true when something differs or when no profile was loaded, and either case makes
        /// CanGoBack save. A field counts as unchanged when its edited value is null, through ??
        /// true. Example: FirstName "Ana" against stored "Anna" makes that test false, the whole
        /// conjunction false, and the method true.
        /// </summary>
        private bool CheckChanges()
        {
            if (userData == null)
            {
                return true;
            }

            return !(
                   (Salutation?.Equals(userData.Salutation) ?? true)
                && (FirstName.Value?.Equals(userData.FirstName) ?? true)
                && (LastName.Value?.Equals(userData.LastName) ?? true)
                && (ZipCode.Value?.Equals(userData.ZipCode) ?? true)
                && (PhoneNumber.Value?.Equals(userData.PhoneNumber) ?? true)
                && (Email.Value?.Equals(userData.Email) ?? true)
                && (Country?.RegionCode.Equals(userData.RegionCode) ?? true));
        }

        private void SetUserData()
        {
            // With no loaded profile the fields keep their current values; Country is not set here
            // but in OnCountriesLoaded.
            if (userData != null)
            {
                Salutation = userData.Salutation;
                FirstName.Value = userData.FirstName;
                LastName.Value = userData.LastName;
                ZipCode.Value = userData.ZipCode;
                PhoneNumber.Value = userData.PhoneNumber;
                Email.Value = userData.Email;
            }
        }

        private async Task<bool> Save()
        {
            try
            {
                using (new Busy(this))
                {
                    Analytics.TrackButtonPress("ProfileEdit");

                    var userProfile = GetUserProfile();
                    await profileService.UpdateUserDetails(userProfile);

                    // The session is reopened only when online; offline, the profile update alone
                    // decides success.
                    if (connectivityService.HasConnection())
                    {
                        // this is only done when the user changes the e-mail; if the e-mail is changed,
                        // the session needs to be updated so the chat works with the new e-mail
                        if (!(Email.Value?.Equals(userData?.Email) ?? true))
                        {
                            var token = pushNotificationsService.GetPushNotificationToken();
                            await sessionService.OpenSessionWithNewToken(SessionCallSource.Profile, token);
                        }
                    }

                    return true;
                }
            }
            catch (SessionException sessionException)
            {
                await dialogService.DisplayAlertAsync(Strings.Error, Utils.GetErrorMessage(sessionException.ErrorStatus), Strings.OK);

                return false;
            }
            catch (Exception ex)
            {
                Log.Error("Unknown exception " + ex.Message, ex);
                await dialogService.DisplayAlertAsync(Strings.Error, Utils.GetErrorMessage(SessionErrorStatus.Unkown), Strings.OK);

                return false;
            }
        }
    }
}
