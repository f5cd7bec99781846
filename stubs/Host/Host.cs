// Stands in for the Android device running BrasaBex: owns the UI thread, starts the app as
// MainActivity does (Host.Activity.cs), takes the user's commands and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BrasaBex.Droid.Platform;
using BrasaBex.Droid.PushNotification;
using Xamarin.Forms;

namespace BrasaBex.Droid
{
    public partial class Host
    {
        /// <summary>
        /// The phone's screen in dp (1080 x 2340 px at density 2.75, as MainActivity's comment says).
        /// </summary>
        public static readonly Size ScreenSize = new Size(392, 850);

        // How long the UI thread must stay without work before the screen counts as settled, and
        // the longest a command waits for the app to settle.
        private static readonly TimeSpan QuietTime = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(20);

        private readonly List<string> messages = new List<string>();
        private UiThread ui;
        private Dialogs dialogs;
        private PageTracker tracker;
        private UserInput input;
        private Application application;
        private bool inBackground;

        /// <param name="dataFolder">The device's storage for the app (Application properties,
        /// caches); by default BRASABEX_HOST_DATA, else ".brasabex-host" in the current folder.</param>
        public Host(string dataFolder = null)
        {
            DataFolder = Path.GetFullPath(dataFolder
                ?? System.Environment.GetEnvironmentVariable("BRASABEX_HOST_DATA")
                ?? Path.Combine(Directory.GetCurrentDirectory(), ".brasabex-host"));
        }

        public string DataFolder { get; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Exceptions nothing in the app caught (on Android these would stop it).
        /// </summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public Application Application => application;

        /// <summary>
        /// The extras of the intent the activity was started with: none from the launcher, a
        /// tapped notification's when the host is started with "push ID DEEPLINK".
        /// </summary>
        private IDictionary<string, string> Intent { get; set; }

        /// <summary>
        /// Starts the app, from the launcher or with "push ID DEEPLINK" from a tapped
        /// notification, and returns the first screen.
        /// </summary>
        public string Start(params string[] arguments)
        {
            Directory.CreateDirectory(DataFolder);
            HttpActivity.Start();
            ui = new UiThread();
            ui.UnhandledException += OnUnhandledException;
            IsRunning = true;
            ui.Invoke(() =>
            {
                dialogs = new Dialogs();
                Dialogs.Current = dialogs;
                NotificationManager.Current = new NotificationManager();
                if (arguments.FirstOrDefault() == "push")
                {
                    Intent = TapNotification(string.Join(" ", arguments.Skip(1)));
                }
                else if (arguments.Length > 0)
                {
                    Note("unknown start \"" + string.Join(" ", arguments) + "\"");
                }

                tracker = new PageTracker();
                tracker.PageRendered += OnPageRendered;
                OnCreate();
                OnStart();
                OnResume();
                input = new UserInput(application, dialogs);
                input.LeftApp += OnLeftApp;
                input.RendererTap = OnRendererTap;
            });
            return Settle();
        }

        /// <summary>
        /// Runs one command line and returns what followed: notes, device events and the screen.
        /// </summary>
        public string Execute(string command)
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("The host is not running.");
            }

            command = command.Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();

            if (inBackground && verb != "quit" && verb != "wait" && verb != "arrive")
            {
                // The user opens the app again from the launcher.
                inBackground = false;
                DeviceOutput.Print("the app is opened again");
                OnUiThread(() => OnRestart());
            }

            switch (verb)
            {
                case "tap":
                    Note(OnUiThread(() => input.Tap(rest)));
                    break;
                case "type":
                    Note(OnUiThread(() => input.Type(rest)));
                    break;
                case "pick":
                    Note(OnUiThread(() => input.Pick(rest)));
                    break;
                case "toggle":
                    Note(OnUiThread(() => input.Toggle(rest)));
                    break;
                case "tab":
                    Note(OnUiThread(() => input.SelectTab(rest, OnTabReselected)));
                    break;
                case "swipe":
                    Note(OnUiThread(() => Swipe(rest)));
                    break;
                case "back":
                    Note(OnUiThread(() => input.Back()));
                    break;
                case "link":
                    Note(OnUiThread(() => input.Link(rest)));
                    break;
                case "answer":
                    Note(OnUiThread(() => input.Answer(rest)));
                    break;
                case "push":
                    OnUiThread(() => HandleIncomingPushNotification(TapNotification(rest)));
                    break;
                case "arrive":
                    OnUiThread(() => new LCFirebaseMessagingService().OnMessageReceived(PushData(rest)));
                    break;
                case "token":
                    OnUiThread(() => OnTokenRefresh(rest));
                    break;
                case "chatclosed":
                    OnUiThread(() => OnChatClosed());
                    break;
                case "offline":
                    SetNetwork(false);
                    break;
                case "online":
                    SetNetwork(true);
                    break;
                case "wait":
                    if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    }
                    else
                    {
                        Note("wait takes a number of seconds");
                    }

                    break;
                case "quit":
                    return Stop();
                case "":
                    break;
                default:
                    Note("unknown command \"" + verb + "\"");
                    break;
            }

            return Settle();
        }

        /// <summary>
        /// The screen as it is now, without running anything.
        /// </summary>
        public string Screen => OnUiThread(() => NotificationManager.Current + Platform.Screen.Read(application, dialogs).ToString());

        /// <summary>
        /// Ends the app as Android does when the activity is finished.
        /// </summary>
        public string Stop()
        {
            if (!IsRunning)
            {
                return string.Empty;
            }

            Settle(includeScreen: false);
            OnUiThread(() => OnStop());
            Settle(includeScreen: false);
            OnUiThread(() => OnDestroy());
            IsRunning = false;
            OnUiThread(() => dialogs.Detach());
            ui.Stop();
            return Output(string.Empty);
        }

        /// <summary>
        /// Runs code on the app's UI thread and returns its result (for tests reaching into the
        /// app); call WaitUntilIdle after it to let what it started finish.
        /// </summary>
        public T OnUiThread<T>(Func<T> func) => ui.Invoke(func);

        public void OnUiThread(Action action) => ui.Invoke(action);

        /// <summary>
        /// Waits until the app is idle and returns what followed and the screen.
        /// </summary>
        public string WaitUntilIdle() => Settle();

        private void OnLeftApp()
        {
            // Android 12+ moves the task to the background: the activity stops.
            inBackground = true;
            DeviceOutput.Print("back leaves the app: it goes to the background");
            OnStop();
        }

        /// <summary>
        /// A tap on a notification, "ID DEEPLINK" (or "DEEPLINK"): the tray's, else a new one.
        /// </summary>
        private static IDictionary<string, string> TapNotification(string arguments)
        {
            var parts = arguments.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var notificationId = parts.Length == 2 ? parts[0] : string.Empty;
            var deepLink = parts.Length == 2 ? parts[1] : parts.FirstOrDefault();
            return NotificationManager.Current.Tap(notificationId, deepLink);
        }

        /// <summary>
        /// The data of a push that arrives, "ID DEEPLINK TITLE BODY": ID "-" for none (a chat
        /// message), TITLE "quoted" when it has spaces, BODY the rest; TITLE and BODY may be left
        /// out.
        /// </summary>
        private static Dictionary<string, string> PushData(string arguments)
        {
            var parts = arguments.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var data = new Dictionary<string, string>();
            if (parts.Length > 0 && parts[0] != "-")
            {
                data["notificationId"] = parts[0];
            }

            if (parts.Length > 1)
            {
                data["deepLink"] = parts[1];
            }

            var rest = parts.Length > 2 ? parts[2].Trim() : string.Empty;
            if (rest.Length > 0)
            {
                var quoted = rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0;
                var end = quoted ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
                data["title"] = quoted ? rest.Substring(1, end - 1) : end < 0 ? rest : rest.Substring(0, end);
                if (end >= 0 && rest.Substring(end + 1).Trim().Length > 0)
                {
                    data["body"] = rest.Substring(end + 1).Trim();
                }
            }

            return data;
        }

        private void Note(string message)
        {
            if (message != null)
            {
                lock (messages)
                {
                    messages.Add("! " + message);
                }
            }
        }

        private void OnUnhandledException(Exception ex)
        {
            Errors.Add(ex);
            Note("unhandled exception (Android would stop the app): " + ex.GetType().Name + ": " + ex.Message);
            Console.Error.WriteLine(ex);
        }

        /// <summary>
        /// Waits until the app has nothing left to do for now (the UI thread quiet, no request
        /// out, no async handler still running unless a dialog waits for the user), bringing the
        /// platform up to date with the screen, then returns the output.
        /// </summary>
        private string Settle(bool includeScreen = true)
        {
            var waited = Stopwatch.StartNew();
            var longQuiet = TimeSpan.FromTicks(QuietTime.Ticks * 15);
            while (true)
            {
                var settled = ui.IsQuiet(QuietTime)
                    && HttpActivity.InFlight == 0
                    && (ui.PendingAsyncVoid <= 0 || dialogs.Top != null || ui.IsQuiet(longQuiet));
                if (settled)
                {
                    if (!OnUiThread(() => application == null ? (bool?)false : tracker.Update(application, dialogs)).GetValueOrDefault())
                    {
                        break;
                    }

                    continue;
                }

                if (waited.Elapsed > MaxWait)
                {
                    Note("the app is still busy after " + MaxWait.TotalSeconds + " s");
                    break;
                }

                Thread.Sleep(10);
            }

            return includeScreen ? Output(Screen) : string.Empty;
        }

        private string Output(string screen)
        {
            var text = new StringBuilder();
            foreach (var line in DeviceOutput.Drain())
            {
                text.AppendLine(line);
            }

            lock (messages)
            {
                foreach (var message in messages)
                {
                    text.AppendLine(message);
                }

                messages.Clear();
            }

            text.Append(screen);
            return text.ToString();
        }
    }
}
