/*
 * Shows the Android rate-this-app prompt, while the base rate service decides when it appears.
 * Choosing the review button opens the app's store page, and the other choice does nothing.
 */
using BrasaBex.Common;
using BrasaBex.Services;
using System.Threading.Tasks;
using Prism.Services;

namespace BrasaBex.Droid.Services
{
    public class RateService : AbstractRateService
    {
        private readonly IPageDialogService dialogService;

        public RateService(
            IPageDialogService dialogService,
            IUserProfileService userProfileService,
            ISettingsService settingsService)
            : base(userProfileService, settingsService)
        {
            this.dialogService = dialogService;
        }

        protected async override Task DisplayRateThisAppAsync()
        {
            var response = await dialogService.DisplayAlertAsync(Strings.RateThisAppTitle,
                                                                 Strings.RateThisAppBody,
                                                                 Strings.LeaveAReview,
                                                                 Strings.NoThanks);
            // True means the user tapped LeaveAReview, the accept button.
            if(response)
            {
                PlatformUtil.OpenStorePage();
            }
        }
    }
}
