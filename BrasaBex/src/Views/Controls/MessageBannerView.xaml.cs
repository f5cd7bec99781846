/*
 * Slides a banner down whenever an IConnectivityService sends DisplayConnectivityAlertEvent, then
 * slides it up and hides it three seconds later. The view starts invisible. Each size allocation
 * parks it one height above its place, and ShowBanner animates it to zero before a one-shot timer
 * calls HideBanner.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Services;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    public partial class MessageBannerView : ContentView
    {
        private const int AnimationTimeMillis = 250;
        private const int TimeToDismissMillis = 3000;
        public MessageBannerView()
        {
            InitializeComponent();
            IsVisible = false;
            MessagingCenter.Subscribe<IConnectivityService>(
                this,
                "DisplayConnectivityAlertEvent",
                OnDisplayConnectivityAlert);
        }

        ~MessageBannerView()
        {
            MessagingCenter.Unsubscribe<IConnectivityService>(this, "DisplayConnectivityAlertEvent");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            const double DELTA = 0.001;
            // Height is -1 before layout, so only a real height moves the banner. For example, a
            // height of 40 sets TranslationY to -40.
            if (Math.Abs(-1d - height) > DELTA)
            {
                TranslationY = -Height;
            }
        }

        private void OnDisplayConnectivityAlert(IConnectivityService obj)
        {
            ShowBanner();
        }

        private async Task ShowBanner()
        {
            IsVisible = true;
            await this.TranslateTo(0.0, 0.0, AnimationTimeMillis);

            Device.StartTimer(TimeSpan.FromMilliseconds(TimeToDismissMillis), () =>
            {
                HideBanner(this);
                // Returning false stops the timer after a single tick.
                return false;
            });
        }
        private static async Task HideBanner(MessageBannerView banner)
        {
            await banner.TranslateTo(0.0, -banner.Height, AnimationTimeMillis);
            banner.IsVisible = false;
        }
    }
}
