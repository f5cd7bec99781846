using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrasaBex.Droid;
using BrasaBex.Droid.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrasaBex.Tests
{
    /// <summary>
    /// The API server stand-in, started in this process on a free loopback port.
    /// </summary>
    public sealed class BackEndServer
    {
        private static readonly Dictionary<string, BackEndServer> Started = new Dictionary<string, BackEndServer>();

        private BackEndServer(params string[] settings)
        {
            var port = FreePort();
            Url = $"http://127.0.0.1:{port}/";
            var args = new[] { "--urls", $"http://127.0.0.1:{port}" }.Concat(settings).ToArray();
            var entryPoint = typeof(BackEnd.Store).Assembly.EntryPoint;
            new Thread(() => entryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Url { get; }

        /// <summary>
        /// One server for each set of settings (e.g. "--MinimumAppVersion=2.0"), started once.
        /// </summary>
        public static BackEndServer With(params string[] settings)
        {
            lock (Started)
            {
                var key = string.Join(" ", settings);
                if (!Started.TryGetValue(key, out var server))
                {
                    Started[key] = server = new BackEndServer(settings);
                }

                return server;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The app as the program joins it: the Android stand-in host with its own data folder,
    /// pointed at an API server stand-in.
    /// </summary>
    public sealed class AppDriver : IDisposable
    {
        private AppDriver(Host host)
        {
            Host = host;
        }

        public Host Host { get; }

        public string Screen => Host.Screen;

        /// <summary>
        /// Starts the app on a new device, or on the given one's data (a second start), with the
        /// host's start arguments.
        /// </summary>
        public static AppDriver Start(BackEndServer server = null, string dataFolder = null, params string[] arguments)
        {
            Environment.SetEnvironmentVariable("BRASABEX_API_URL", (server ?? BackEndServer.With()).Url);
            var host = new Host(dataFolder ?? Path.Combine(Path.GetTempPath(), "brasabex-tests", Guid.NewGuid().ToString("N")));
            host.Start(arguments);
            return new AppDriver(host);
        }

        /// <summary>
        /// A new user signs up from the Welcome page and lands on the tabs; a phone number of its
        /// own makes it a member of its own on the server, so tests don't touch each other's state.
        /// </summary>
        public static AppDriver StartSignedUp(BackEndServer server = null, string email = "ana@example.com")
        {
            var app = Start(server);
            // A device whose user has turned the app's notifications on: no soft ask.
            DeviceState.Update(state => state.NotificationsEnabled = true);
            app.SignUp(email, "6" + Random.Shared.Next(10000000, 99999999));
            Assert.Contains("tabs: [Hello, Ana]", app.Screen);
            return app;
        }

        /// <summary>
        /// Starts the host as its own process, as a device starts the app anew, on the given
        /// data; feeds it the commands and returns what it printed.
        /// </summary>
        public static string RunHostProcess(BackEndServer server, string dataFolder, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", typeof(Host).Assembly.Location)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["BRASABEX_API_URL"] = server.Url;
            start.Environment["BRASABEX_HOST_DATA"] = dataFolder;
            using var host = Process.Start(start);
            foreach (var command in commands)
            {
                host.StandardInput.WriteLine(command);
            }

            host.StandardInput.Close();
            var screens = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return screens;
        }

        public string Do(params string[] commands)
        {
            var screen = string.Empty;
            foreach (var command in commands)
            {
                screen = Host.Execute(command);
            }

            return screen;
        }

        public string SignUp(string email = "ana@example.com", string phone = "612345678")
        {
            return Do(
                "tap Get started",
                "pick \"Select your salutation\" Ms.",
                "pick \"Select your country code\" ES (+34)",
                "type \"Enter your first name\" Ana",
                "type \"Enter your last name\" Lopez",
                "type \"Enter your email\" " + email,
                "type \"Enter your mobile phone number\" " + phone,
                "type \"Enter your zip code\" 28001",
                "type \"Enter the first six digits\" 545212",
                "toggle I agree",
                "tap Continue");
        }

        /// <summary>
        /// The registered service of the running app, resolved as the app resolves it.
        /// </summary>
        public T Resolve<T>() => Host.OnUiThread(() => App.Resolve<T>());

        public void Dispose()
        {
            if (Host.IsRunning)
            {
                Host.Stop();
            }
        }
    }
}
