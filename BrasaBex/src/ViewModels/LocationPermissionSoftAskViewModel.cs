/*
 * Backs a screen shown before the system location prompt. One command tracks acceptance, asks the
 * operating system for location permission and records the answer; the other command tracks the
 * skip. Both then navigate to the same tabbed MainPage route with HomePage selected.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Services;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
	public class LocationPermissionSoftAskViewModel : ViewModelBase
	{
		private readonly IPermissionService permissionService;

		public ICommand AskForPermissionCommand { get; private set; }
		public ICommand SkipCommand { get; private set; }

		public LocationPermissionSoftAskViewModel(IPermissionService permissionService, 
			INavigationService navigationService,
			IConnectivityService connectivityService,
			IAnalytics analytics)
			: base(navigationService, connectivityService, analytics)
		{
			this.permissionService = permissionService;

			AskForPermissionCommand = new AsyncCommand(AskForPermission);
			SkipCommand = new AsyncCommand(GoToHome);

			TrackingName = "LocationPermissionSoftAskPage";
		}

		private async Task AskForPermission()
		{
			Analytics.TrackButtonPress("LocationSoftGranted");

			// If the permission request faults, reading t.Result rethrows inside the continuation.
			// The await then rethrows, and the navigation below is not reached.
			await permissionService.RequestLocationPermissionAsync()
				.ContinueWith(t =>
				{
					var isGranted = t.Result == Models.PermissionStatus.Granted;
					Analytics.TrackLocationPermissionHardAskAnswered(isGranted);
				});

			// The route builds three tabs, each wrapped in a NavigationBarPage, and selects the
			// home tab. It matches the route in GoToHome, so both choices land on the same screen.
			await NavigationService.NavigateAsync("../../MainPage?createTab=NavigationBarPage|HomePage&createTab=NavigationBarPage|NotificationCenterPage&createTab=NavigationBarPage|MenuPage&selectedTab=NavigationBarPage|HomePage&selectedTab=HomePage");
		}

		private Task GoToHome()
		{
			Analytics.TrackButtonPress("LocationSoftDenied");
			return NavigationService.NavigateAsync("../../MainPage?createTab=NavigationBarPage|HomePage&createTab=NavigationBarPage|NotificationCenterPage&createTab=NavigationBarPage|MenuPage&selectedTab=NavigationBarPage|HomePage&selectedTab=HomePage");
		}
	}
}
