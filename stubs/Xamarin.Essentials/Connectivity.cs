// Stands in for Xamarin.Essentials' Connectivity and ConnectivityChangedEventArgs (the
// Xamarin.Essentials package) on the host, whose network state is driven by the host itself.
using System;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        private static readonly object gate = new object();
        private static NetworkAccess networkAccess = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                lock (gate)
                {
                    return networkAccess;
                }
            }
        }

        /// <summary>
        /// The host's network went up or down: records the new access and, when it differs from
        /// the old one, raises ConnectivityChanged on the calling thread.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            lock (gate)
            {
                if (networkAccess == access)
                {
                    return;
                }
                networkAccess = access;
            }
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
