/*
 * View model for the welcome screen. Its only action, SignUpCommand, navigates to "SignUpPage",
 * and the screen is tracked as "WelcomePage" by the base class's automatic tracking on navigation.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Services;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        public WelcomeViewModel(
            INavigationService navigationService,
            IConnectivityService connectivityService,
            IAnalytics analytics)
               : base(navigationService, connectivityService, analytics)
        {
            SignUpCommand = new AsyncCommand(OnSignUpPressed, null);
            TrackingName = "WelcomePage";
        }

        public ICommand SignUpCommand { get; private set; }

        /// <summary>
        /// Returns the navigation task so the command can await it instead of discarding it.
        /// </summary>
        private Task OnSignUpPressed() => NavigationService.NavigateAsync("SignUpPage");
    }
}
