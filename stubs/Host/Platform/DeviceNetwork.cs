// Stands in for the device's network connection: while it is off, every HTTP request the
// process makes through the default proxy setting fails to connect, as on a phone with no
// network; while on, requests go out as the machine's own proxy setting says.
using System;
using System.Net;
using System.Net.Http;

namespace BrasaBex.Droid.Platform
{
    public class DeviceNetwork : IWebProxy
    {
        // Nothing listens on port 1 of the loopback address, so connecting through it fails.
        private static readonly Uri Unreachable = new Uri("http://127.0.0.1:1/");
        private static bool installed;
        private readonly IWebProxy machineProxy;

        private DeviceNetwork(IWebProxy machineProxy)
        {
            this.machineProxy = machineProxy;
        }

        public static bool IsOn { get; set; } = true;

        public ICredentials Credentials
        {
            get => machineProxy?.Credentials;
            set
            {
                if (machineProxy != null)
                {
                    machineProxy.Credentials = value;
                }
            }
        }

        /// <summary>
        /// Call before the app creates its HTTP clients.
        /// </summary>
        public static void Install()
        {
            if (!installed)
            {
                installed = true;
                HttpClient.DefaultProxy = new DeviceNetwork(HttpClient.DefaultProxy);
            }
        }

        public Uri GetProxy(Uri destination)
        {
            return IsOn ? machineProxy?.GetProxy(destination) ?? destination : Unreachable;
        }

        public bool IsBypassed(Uri host)
        {
            return IsOn && (machineProxy?.IsBypassed(host) ?? true);
        }
    }
}
