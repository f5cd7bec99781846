/*
 * Tracks internet reachability from Xamarin.Essentials and republishes it. Each connectivity
 * change is pushed into a replay subject that keeps the latest value, so new subscribers to
 * ConnectivityState get the last known state at once. DisplayConnectivityAlert sends a
 * "DisplayConnectivityAlertEvent" message three seconds after being called while offline, and only
 * once until a connected update re-arms it.
 */
using System;
using System.Reactive.Subjects;
using Prism.Events;
using Xamarin.Essentials;
using Xamarin.Forms;
using NetworkAccess = Xamarin.Essentials.NetworkAccess;

namespace BrasaBex.Services
{
    public class ConnectivityService : IConnectivityService
    {
        public ConnectivityService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        private readonly IEventAggregator eventAggregator;
        private ReplaySubject<bool> networkStateSubject;
        private bool shouldDisplayConnectivityAlert = true;

        private ReplaySubject<bool> NetworkStateSubject
        {
            // Buffer size 1 keeps only the latest state. The subject stays empty until the first
            // ConnectivityChanged event, so subscribers receive nothing before then.
            get => networkStateSubject ?? (networkStateSubject = new ReplaySubject<bool>(1));
        }

        public bool HasConnection() => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public IObservable<bool> ConnectivityState() => NetworkStateSubject;

        public void DisplayConnectivityAlert()
        {
            if (HasConnection())
            {
                return;
            }

            // The flag lets repeated offline calls schedule only one alert. Only a connected
            // update in UpdateNetworkConnectionState sets it back to true.
            if (shouldDisplayConnectivityAlert)
            {
                shouldDisplayConnectivityAlert = false;
                Device.StartTimer(TimeSpan.FromMilliseconds(3000), () =>
                {
                    MessagingCenter.Send<IConnectivityService>(this, "DisplayConnectivityAlertEvent");
                    // Returning false stops the timer after one firing. The message is sent even
                    // if the connection returned during the 3 s wait.
                    return false;
                });
            }
        }

        private void UpdateNetworkConnectionState(bool isConnected)
        {
            // OR-assignment: a connected update re-arms the alert, and a disconnected one leaves
            // the flag as it was.
            shouldDisplayConnectivityAlert |= isConnected;
            NetworkStateSubject.OnNext(isConnected);
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            UpdateNetworkConnectionState(e.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
