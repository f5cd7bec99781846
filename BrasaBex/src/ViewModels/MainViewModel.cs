/*
 * Backs the root page. It turns down every back request and opens modal deep links as they are
 * published. Non-modal links are left to HomeViewModel, and NotificationDetailPage links are
 * skipped here even when they are modal.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Services;
using Prism.Events;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
	public class MainViewModel : ViewModelBase, ViewModelBase.IConfirmNavigateBack
	{
		private readonly IEventAggregator eventAggregator;

		public MainViewModel(
			INavigationService navigationService,
			IEventAggregator eventAggregator,
			IConnectivityService connectivityService,
			IAnalytics analytics)
			: base(navigationService, connectivityService, analytics)
		{
			this.eventAggregator = eventAggregator;

			this.eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Subscribe(OpenDeeplinkPage);
			HasManualAnalyticsTracking = true;

			DisableConnectivityAlert();
		}

		/// <summary>
		/// Resolves to false on every call, declining back navigation from this page.
		/// </summary>
		public Task<bool> CanGoBack()
		{
			return Task.FromResult(false);
		}

		private async void OpenDeeplinkPage(NavigationDetails linkDetails)
		{
			// This is an async void subscriber, so navigation failures are caught and logged
			// instead of escaping.
			try
			{
				if (linkDetails.IsModal && linkDetails.Route != "NotificationDetailPage")
				{
					await NavigationService.NavigateAsync(linkDetails.Route, linkDetails.Parameters, linkDetails.IsModal, true);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
	}
}
