using System;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    public partial class WelcomePage : ContentPage
    {
        /// <summary>
        /// Delays count from each OnAppearing call and are not chained. The logo and button run
        /// from 200 to 350 ms, the title from 4000 to 4200 ms and the description from 4100 to 4300
        /// ms.
        /// </summary>
        const int ButtonAndLogoAnimationStartTimer = 200;
        const int ButtonAndLogoAnimationDuration = 150;
        const int TitleAnimationStartTimer = 4000;
        const int TextAnimationStartTimer = 4100;
        const int TextAnimationDuration = 200;
        const int TextVerticalTranslation = 50;

        public WelcomePage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Only iOS hides the elements here. Other platforms keep their XAML opacity and
            // position and never animate.
            if (Device.RuntimePlatform == Device.iOS)
            {
                SetAnimationInitialState();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This check matches the one in the constructor, so the fades and slides only run
            // where the elements were hidden and offset first.
            if (Device.RuntimePlatform == Device.iOS)
            {
                RunAnimation();
            }
        }

        void SetAnimationInitialState()
        {
            lcLogo.Opacity = 0;
            getStartedButton.Opacity = 0;

            descriptionLabel.Opacity = 0;
            descriptionLabel.TranslationY += TextVerticalTranslation;

            conciergeTitleLabel.Opacity = 0;
            conciergeTitleLabel.TranslationY += TextVerticalTranslation;
        }

        void RunAnimation()
        {
            // Each timer callback returns false so it fires once per appearance. On a later
            // appearance the elements already sit at opacity 1 and TranslationY 0, so the
            // animation shows no visible change.
            Device.StartTimer(TimeSpan.FromMilliseconds(ButtonAndLogoAnimationStartTimer), () =>
            {
                lcLogo.FadeTo(1, ButtonAndLogoAnimationDuration);
                getStartedButton.FadeTo(1, ButtonAndLogoAnimationDuration);
                return false;
            });

            Device.StartTimer(TimeSpan.FromMilliseconds(TitleAnimationStartTimer), () =>
            {
                conciergeTitleLabel.FadeTo(1, TextAnimationDuration);
                // Slides the title up from the 50 added in SetAnimationInitialState, so it comes to
                // rest at its layout position after 200 ms, on every appearance.
                conciergeTitleLabel.TranslateTo(conciergeTitleLabel.TranslationX, 0, TextAnimationDuration);
                return false;
            });

            // This starts 100 ms after the title, so its slide overlaps the second half of the
            // title's 200 ms slide.
            Device.StartTimer(TimeSpan.FromMilliseconds(TextAnimationStartTimer), () =>
            {
                descriptionLabel.FadeTo(1, TextAnimationDuration);
                descriptionLabel.TranslateTo(descriptionLabel.TranslationX, 0, TextAnimationDuration);
                return false;
            });
        }
    }
}
