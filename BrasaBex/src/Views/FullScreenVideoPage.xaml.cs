/*
 * Full-screen player page that drives the MediaElement named player and its slider and labels. On
 * appearing it sets full volume and starts a one-second timer that, while playing, updates the
 * position and time-left labels and the slider. The timer runs until the shared polling flag is
 * false, which OnDisappearing sets. Back presses and media end both close through the view model's
 * command.
 */
namespace BrasaBex.Views
{
    using System;
    using BrasaBex.ViewModels;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullScreenVideoPage : ContentPage
    {
        /// <summary>
        /// Minutes and seconds only: 75 seconds shows "01:15", and 3675 seconds (over an hour) also
        /// shows "01:15".
        /// </summary>
        private const string TimeFormat = @"mm\:ss";
        
        private FullScreenVideoViewModel VM => (FullScreenVideoViewModel) BindingContext;
        private bool polling = true;
        
        public FullScreenVideoPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            CloseVideo();
            // True marks the back press handled so the platform does not pop the page; closing is
            // left to the command.
            return true;
        }

        private void CloseVideo()
        {
            // The cast requires BindingContext to be a FullScreenVideoViewModel; a null command is
            // skipped.
            VM.CloseVideoCommand?.Execute(null);
        }

        private void OnSliderDragCompleted(object sender, EventArgs e)
        {
            // The slider's value is in seconds.
            player.Position = TimeSpan.FromSeconds(positionSlider.Value);
        }

        private void OnToggleMute(object sender, EventArgs e)
        {
            // Only an exact zero counts as muted; any other volume is set to zero.
            var isMuted = player.Volume == 0.0;
            player.Volume = isMuted ? 1 : 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            player.MediaEnded += PlayerOnMediaEnded;
            player.Volume = 1.0;
            polling = true;
            
            // The callback's return value decides whether the timer fires again, so clearing
            // polling stops it at the next tick.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
	            Device.BeginInvokeOnMainThread(() =>
	            {
		            if (player.CurrentState == MediaElementState.Playing)
		            {
			            positionLabel.Text = player.Position.ToString(TimeFormat);
			            // With a 3:00 duration at position 1:15 this shows "01:45"; an unknown
			            // duration leaves it empty.
			            timeLeftLabel.Text =
				            player.Duration.HasValue ? (player.Duration.Value.Subtract(player.Position)).ToString(TimeFormat) : string.Empty;
			            // Setting the slider here raises ValueChanged, which leaves the player
			            // alone when the value is its own position.
			            positionSlider.Value = player.Position.TotalSeconds;
		            }
	            });
	            return polling;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching keeps a later MediaEnded from running the close command after the page has
            // gone.
            player.MediaEnded -= PlayerOnMediaEnded;
            player.Stop();
            polling = false;
        }

        private void PlayerOnMediaEnded(object sender, EventArgs e)
        {
            CloseVideo();
        }

        private async void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
            if (player.CurrentState == MediaElementState.Playing)
            {
                player.Pause();
            }
            else
            {
                player.Play();
            }
        }
        
        private void OnPositionSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Values equal to the player's position come from the timer, so they are not seeked
            // again.
            if (e.NewValue == player.Position.TotalSeconds)
                return;
            polling = false;
            player.Position = TimeSpan.FromSeconds(positionSlider.Value);
            positionLabel.Text = player.Position.ToString(TimeFormat);
            timeLeftLabel.Text =
                player.Duration.HasValue ? (player.Duration.Value.Subtract(player.Position)).ToString(TimeFormat) : string.Empty;
            polling = true;
        }
    }
}
