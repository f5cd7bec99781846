/*
 * Loads the open-source license list when the licenses page is navigated to and exposes it for
 * binding. A load failure is logged and leaves Licenses as it was, which is null on the first
 * visit.
 */
using System;
using System.Collections.ObjectModel;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
	public class LicensesViewModel : ViewModelBase
	{
		private readonly ILicensesService licensesService;

		public LicensesViewModel(
			ILicensesService licensesService,
			INavigationService navigationService,
			IConnectivityService connectivityService,
			IAnalytics analytics)
			: base(navigationService, connectivityService, analytics)
		{
			this.licensesService = licensesService;
			TrackingName = "LicensesPage";
		}

		public ObservableCollection<License> Licenses
		{
			get => licenses;
			set => SetProperty(ref licenses, value);
		}

		private ObservableCollection<License> licenses;

		public override async void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);

			try
			{
				var openSourceLicenses = await licensesService.OpenSourceLicensesAsync();

				// The new collection is assigned before it is filled, so the view binds to it once
				// and then gets one add notification per license.
				Licenses = new ObservableCollection<License>();
				foreach (var l in openSourceLicenses)
				{
					Licenses.Add(l);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
	}
}
