/*
 * Base view model for Prism pages, holding the navigation, connectivity and analytics services. On
 * navigation it tracks the screen under TrackingName unless a subclass handles tracking itself.
 * While the page is shown it subscribes to connectivity changes, keeps IsOffline current and asks
 * for the offline alert. It also provides back navigation, a call-support action, breadcrumb
 * tracking names and a Busy scope that sets IsBusy.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, IDestructible
    {
        private ICommand backButtonCommand;
        /// <summary>
        /// Set only between OnNavigatedTo and OnNavigatedFrom, and null otherwise.
        /// </summary>
        private IDisposable? connectivitySubscription;
        private string title;
        private bool isBusy = false;
        private bool isOffline = false;
        /// <summary>
        /// Once DisableConnectivityAlert clears this, later ObserveConnectivityStatus calls do
        /// nothing, and status updates stop requesting the alert.
        /// </summary>
        private bool isOfflineAlertEnabled = true;

        public ViewModelBase(INavigationService navigationService, IConnectivityService connectivityService, IAnalytics analytics)
        {
            NavigationService = navigationService;
            ConnectivityService = connectivityService;
            Analytics = analytics;

            BackButtonCommand = new DelegateCommand(NavigateBack);
            // Stays empty until a subclass sets it, so an unnamed screen is tracked under an empty
            // string.
            TrackingName = string.Empty;
        }

        protected INavigationService NavigationService { get; private set; }

        protected IConnectivityService ConnectivityService { get; private set; }

        protected IAnalytics Analytics { get; private set; }

        protected bool HasManualAnalyticsTracking { get; set; } = false;

        protected bool IsiOS
        {
            get
            {
                return Device.RuntimePlatform == Device.iOS;
            }
        }

        public string Title
        {
            get { return this.title; }
            set { this.SetProperty(ref this.title, value); }
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public bool IsOffline
        {
            get { return isOffline; }
            set { SetProperty(ref isOffline, value); }
        }

        public ICommand BackButtonCommand
        {
            get { return this.backButtonCommand; }
            set { this.SetProperty(ref this.backButtonCommand, value); }
        }

        public string TrackingName { get; set; }

        public void CallBookingSupport()
        {
            // The press is tracked with the current TrackingName as PageName before a tel URI is
            // handed to the platform.
            Analytics.TrackButtonPress("CallAgent", ("PageName", TrackingName));

            Device.OpenUri(new Uri("tel:+15555550100"));
        }

        public async Task NavigateBackToRootAsync() => await NavigationService.GoBackToRootAsync();

        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
            StopObservingConnectivityStatus();
        }

        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
            ObserveConnectivityStatus();
        }

        /// <summary>
        /// Tracking happens here, before the page appears. Subclasses that set
        /// HasManualAnalyticsTracking must call TrackScreen themselves.
        /// </summary>
        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
            if (HasManualAnalyticsTracking)
            {
                return;
            }

            TrackScreen();
        }

        public virtual void Destroy()
        {
        }

        protected void TrackScreen(params (string, object)[] parameters)
        {
            Analytics.TrackScreen(TrackingName, parameters);
        }

        protected void ObserveConnectivityStatus()
        {
            if (!isOfflineAlertEnabled)
            {
                return;
            }

            // The subject replays its last value on subscribe, and the current HasConnection value
            // is then applied directly. UpdateConnectivityStatus can therefore run twice here; the
            // direct call covers the time before any change event has arrived.
            connectivitySubscription = ConnectivityService.ConnectivityState().Subscribe(OnConnectivityStateRecieved);
            UpdateConnectivityStatus(ConnectivityService.HasConnection());
        }

        protected void StopObservingConnectivityStatus()
        {
            connectivitySubscription?.Dispose();
            connectivitySubscription = null;
        }

        protected virtual void UpdateConnectivityStatus(bool isConnected)
        {
            IsOffline = !isConnected;

            // isOfflineAlertEnabled is checked again because the subscription may have been made
            // before DisableConnectivityAlert was called.
            if (IsOffline && isOfflineAlertEnabled)
            {
                ConnectivityService.DisplayConnectivityAlert();
            }
        }

        protected void DisableConnectivityAlert()
        {
            isOfflineAlertEnabled = false;
        }

        private void OnConnectivityStateRecieved(bool isConnected)
        {
            UpdateConnectivityStatus(isConnected);
        }

        private void NavigateBack()
        {
            // The navigation task is not awaited, so a failure of GoBackAsync is not observed
            // here.
            NavigationService.GoBackAsync();
        }

        protected void UpdateTrackingNameWithBreadcrumbs(params string[] breadcrumbs)
        {
            // Null and empty parts are dropped before joining. Example: ("Offers", "", "Detail")
            // gives "Offers / Detail".
            TrackingName = string.Join(" / ", breadcrumbs.Where(b => !string.IsNullOrEmpty(b)));
        }

        /// <summary>
        /// Sets IsBusy to true on construction and to false on Dispose, so a using block marks the
        /// view model busy for its body. Scopes are not counted: with nested scopes, the first
        /// Dispose clears IsBusy while the outer scope is still open.
        /// </summary>
        protected class Busy : IDisposable
        {
            private readonly object sync = new object();
            private readonly ViewModelBase viewModel;

            public Busy(ViewModelBase viewModel)
            {
                this.viewModel = viewModel;
                lock (sync)
                {
                    this.viewModel.IsBusy = true;
                }
            }

            public void Dispose()
            {
                lock (sync)
                {
                    viewModel.IsBusy = false;
                }
            }
        }

        public interface IConfirmNavigateBack
        {
            Task<bool> CanGoBack();
        }
    }
}
