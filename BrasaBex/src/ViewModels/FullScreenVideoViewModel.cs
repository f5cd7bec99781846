/*
 * Shows a video full screen in landscape, with an overlay of controls that hides itself. On
 * arrival it takes the URL from the navigation parameters, publishes that landscape is allowed and
 * forces landscape. Leaving the page, whether by the close command or any other navigation away,
 * forces portrait and publishes that landscape is prevented again. The controls flag is driven by
 * a five-second one-shot timer, and a pending run is voided by swapping its
 * CancellationTokenSource.
 */
using System;
using System.Threading;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Events;
using BrasaBex.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
	public class FullScreenVideoViewModel : ViewModelBase
	{
		private readonly IOrientationService orientationService;
		private readonly IEventAggregator eventAggregator;

		private string videoUrl;
		private bool displayVideoControls;
		/// <summary>
		/// Playback starts at a volume of 1.
		/// </summary>
		private double volume = 1;
		private CancellationTokenSource displayVideoControlsTimerCancellation;
		private ICommand toggleDisplayControlsCommand;
		private ICommand closeVideoCommand;

		public FullScreenVideoViewModel(INavigationService navigationService,
			IConnectivityService connectivityService,
			IAnalytics analytics,
			IOrientationService orientationService,
			IEventAggregator eventAggregator)
			: base(navigationService, connectivityService, analytics)
		{
			this.orientationService = orientationService;
			this.eventAggregator = eventAggregator;

			displayVideoControlsTimerCancellation = new CancellationTokenSource();
			ToggleDisplayControlsCommand = new Command(ToggleDisplayControls);
			CloseVideoCommand = new Command(CloseVideo);

			TrackingName = "FullScreenVideoPage";
		}

		public string VideoUrl
		{
			get => videoUrl;
			set => SetProperty(ref videoUrl, value);
		}

		public double Volume
		{
			get => volume;
			set => SetProperty(ref volume, value);
		}

		public bool DisplayVideoControls
		{
			get => displayVideoControls;
			set
			{
				// Every assignment voids any pending hide timer, and a new timer starts only on a
				// hidden-to-shown change. For example, showing the controls starts a timer, and
				// hiding them within five seconds cancels it so the later tick does nothing. If no
				// tap comes, the tick sets false, which cancels again but starts no new timer.
				CancelDisplayVideoControlsTimer();
				if (!displayVideoControls && value)
				{
					StartDisplayVideoControlsTimer();
				}

				SetProperty(ref displayVideoControls, value);
			}
		}

		public ICommand ToggleDisplayControlsCommand
		{
			get => toggleDisplayControlsCommand;
			set => SetProperty(ref toggleDisplayControlsCommand, value);
		}

		public ICommand CloseVideoCommand
		{
			get => closeVideoCommand;
			set => SetProperty(ref closeVideoCommand, value);
		}

		public override void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);

			VideoUrl = parameters[Keys.VideoUrl] as string;

			eventAggregator.GetEvent<ToggleLandscapeOrientationEvent>().Publish(LandscapeOrientationSetting.Allow);
			orientationService.ForceLandscape();
		}

		public override void OnNavigatedTo(NavigationParameters parameters)
		{
			// Showing the controls here starts the first auto-hide timer.
			DisplayVideoControls = true;
		}

		public override void OnNavigatedFrom(NavigationParameters parameters)
		{
			ResetOrientation();

			base.OnNavigatedFrom(parameters);
		}

		private void CancelDisplayVideoControlsTimer()
		{
			if (displayVideoControlsTimerCancellation != null)
			{
				// The old source is swapped for a fresh one before it is cancelled, so a timer
				// started afterwards captures a token that is not yet cancelled.
				var cancellation = Interlocked.Exchange(ref displayVideoControlsTimerCancellation, new CancellationTokenSource());
				cancellation.Cancel();
			}
		}

		private void StartDisplayVideoControlsTimer()
		{
			// The current source is captured so that only the next cancel voids this particular
			// timer. Returning false from the callback stops Device.StartTimer after a single
			// tick.
			var cancellation = displayVideoControlsTimerCancellation;
			Device.StartTimer(TimeSpan.FromSeconds(5), () =>
			{
				if (cancellation.IsCancellationRequested)
				{
					return false;
				}
				DisplayVideoControls = false;
				return false;
			});
		}

		private void RenewDisplayVideoControlsTimer()
		{
			CancelDisplayVideoControlsTimer();
			StartDisplayVideoControlsTimer();
		}

		private void ToggleDisplayControls()
		{
			DisplayVideoControls = !DisplayVideoControls;
		}

		private void CloseVideo()
		{
			ResetOrientation();
			NavigationService.GoBackAsync();
		}

		private void ResetOrientation()
		{
			// This runs in the reverse order of OnNavigatingTo: portrait is forced before
			// landscape is prevented.
			orientationService.ForcePortrait();
			eventAggregator.GetEvent<ToggleLandscapeOrientationEvent>().Publish(LandscapeOrientationSetting.Prevent);
		}
		
	}
}
