/*
 * Decides when to show a rate-this-app prompt and leaves displaying it to subclasses.
 * RegisterAppUsage counts app uses in settings. AskForRateThisAppAsync shows the prompt only when
 * the user signed up at least 7 days ago, the stored usage count is at least 3, and the prompt was
 * never shown or was last shown 120 or more days ago; it then stores the time it was shown. The
 * methods share the settings keys "AppUsage" and "LastTimeRateThisAppShown".
 */
using System;
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public abstract class AbstractRateService : IRateService
    {
        private const int DaysToAskForAppRating = 7;
        private const int AppUsagesToAskForAppRating = 3;
        private const int ShowAfterDays = 120;

        private readonly IUserProfileService userProfileService;
        private readonly ISettingsService settingsService;

        protected AbstractRateService(IUserProfileService userProfileService, ISettingsService settingsService)
        {
            this.userProfileService = userProfileService;
            this.settingsService = settingsService;
        }

        public async Task AskForRateThisAppAsync()
        {
            var profile = await userProfileService.GetUserDetails();

            // The && chain short-circuits, so the settings checks are skipped until the sign-up
            // period is reached.
            if (HasBeenUsingTheAppForACertainPeriod(profile) && HasOpenedTheAppSomeTimes() && DidNotShowTheDialogInALongTime())
            {
                await DisplayRateThisAppAsync();

                // The time is stored only after the prompt completes. If DisplayRateThisAppAsync
                // throws, nothing is recorded and the next call may offer the prompt again.
                await settingsService.Set("LastTimeRateThisAppShown", DateTime.UtcNow);
            }
        }

        public void RegisterAppUsage()
        {
            // Get<int> is read, incremented and written back, so each call adds exactly one to the
            // stored count.
            int appUsage = settingsService.Get<int>("AppUsage");
            appUsage++;

            settingsService.Set("AppUsage", appUsage);
        }

        private bool HasBeenUsingTheAppForACertainPeriod(BrasaBex.Models.UserProfile profile)
        {
            // Requires SignUpDate to be set, because .Value on a null DateTime? throws
            // InvalidOperationException. Example: a sign-up 6.5 days ago gives 6.5, which is below
            // 7, so this returns false.
            DateTime signUpDate = profile.SignUpDate.Value;

            double totalDays = (DateTime.UtcNow - signUpDate).TotalDays;

            return totalDays >= DaysToAskForAppRating;
        }

        private bool HasOpenedTheAppSomeTimes()
        {
            int appUsage = settingsService.Get<int>("AppUsage");

            return appUsage >= AppUsagesToAskForAppRating;
        }

        private bool DidNotShowTheDialogInALongTime()
        {
            if (!settingsService.HasKey("LastTimeRateThisAppShown"))
            {
                return true;
            }

            DateTime lastTimeRateThisAppShown = settingsService.Get<DateTime>("LastTimeRateThisAppShown");

            double totalDays = (DateTime.UtcNow - lastTimeRateThisAppShown).TotalDays;

            return totalDays >= ShowAfterDays;
        }

        protected abstract Task DisplayRateThisAppAsync();
    }
}
