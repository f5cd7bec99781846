/*
 * Sign-up page that removes both the navigation bar back button and hardware back navigation.
 */
using Xamarin.Forms;

namespace BrasaBex.Views
{
    public partial class SignUpPage : BasePage
    {
        public SignUpPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the press as handled, so the default pop never runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Prevents Hardware back button from navigation
            return true;
        }
    }
}
