/*
 * Base for view models of tab pages, where Prism's IActiveAware drives IsActive as tabs switch.
 * Screen tracking is set to manual and done here on each change from inactive to active.
 * RaiseIsActiveChanged fires IsActiveChanged and then OnActivated for subclasses. CallCommand runs
 * the inherited CallBookingSupport.
 */
using System;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Services;
using Prism;
using Prism.Navigation;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public class TabbedViewModelBase : ViewModelBase, IActiveAware
    {
        private bool isActive;
        private bool construction = true;

        public TabbedViewModelBase(INavigationService navigationService, IConnectivityService connectivityService, IAnalytics analytics)
         : base(navigationService, connectivityService, analytics)
        {
            HasManualAnalyticsTracking = true;

            CallCommand = new Command(CallBookingSupport);
        }

        public bool IsActive
        {
            get => isActive;
            set
            {
                // The first set is dropped apart from clearing the flag: no tracking, no
                // notification, and isActive stays false. Example: the first set(true) is ignored,
                // and a later set(true) counts as becoming active and is tracked.
                if (!construction)
                {
                    var becameActive = value && value != isActive;

                    if (becameActive)
                    {
                        Analytics.TrackScreen(TrackingName);
                    }

                    // The callback runs only when the value actually changes, so setting the same
                    // value twice raises nothing.
                    SetProperty(ref isActive, value, RaiseIsActiveChanged);
                }

                construction = false;
            }
        }

        public ICommand CallCommand { get; private set; }

        public event EventHandler? IsActiveChanged;

        protected virtual void OnActivated()
        {
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);

            if (IsActive)
            {
                OnActivated();
            }
        }
    }
}
