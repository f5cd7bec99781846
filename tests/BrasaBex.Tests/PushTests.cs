using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using BrasaBex.Droid.Platform;
using BrasaBex.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrasaBex.Tests
{
    public class PushTests
    {
        // Job 14: a refreshed token is stored and sent with a new session at once, only when it
        // changed, and the session opened at the next start carries it too.
        [Fact]
        public void TokenRefreshReachesTheNextSession()
        {
            string dataFolder;
            using (var sessions = new SessionRequests())
            using (var app = AppDriver.StartSignedUp())
            {
                dataFolder = app.Host.DataFolder;
                sessions.Clear();

                app.Do("token tok-1");
                var opened = Assert.Single(sessions.Bodies);
                Assert.Equal("tok-1", (string)opened["PnsToken"]);
                Assert.Equal("OnPushRegistered", (string)opened["Source"]);
                Assert.Equal("tok-1", app.Resolve<IPushNotificationsService>().GetPushNotificationToken());

                app.Do("token tok-1");
                Assert.Single(sessions.Bodies);
            }

            using (var sessions = new SessionRequests())
            using (var again = AppDriver.Start(dataFolder: dataFolder))
            {
                var atStart = sessions.Bodies.Single(b => (string)b["Source"] == "AppStart");
                Assert.Equal("tok-1", (string)atStart["PnsToken"]);

                // A new token whose session can't be opened is logged.
                again.Do("offline");
                var errors = new StringWriter();
                var standardError = Console.Error;
                Console.SetError(errors);
                try
                {
                    again.Do("token tok-2", "wait 5");
                }
                finally
                {
                    Console.SetError(standardError);
                }

                Assert.Contains("[Crashes] BrasaBex.Services.SessionException", errors.ToString());
            }
        }

        // Job 14: a tapped notification's link opens its detail over the Messages tab and marks
        // it read on the server. The title's count is not asserted: the refresh the push triggers
        // fetches the counts while the read is still on its way, so it may show the old count.
        [Fact]
        public void TappedNotificationOpensItsDetailAndMarksItRead()
        {
            using var app = AppDriver.StartSignedUp();
            var notifications = app.Resolve<INotificationService>();
            var lounge = notifications.FetchNotifications().LastAsync().Wait()
                .Notifications.Single(n => n.Title == "Lounge access for two");

            var screen = app.Do($"push {lounge.NotificationId} galmelor://notification/{lounge.NotificationId}");
            Assert.Contains("html: Your card now covers one guest in every partner lounge.", screen);

            screen = app.Do("tap exitX.png");
            Assert.Contains("[Messages", screen);
            Assert.Equal(13, notifications.FetchUnreadNotificationsStatus().LastAsync().Wait().OffersCount);
        }

        // Job 14: other links route to the Messages tab, the chat, or a page on the Home tab.
        [Fact]
        public void TappedNotificationRoutesToTheMessagesTabTheChatOrAPage()
        {
            using var app = AppDriver.StartSignedUp();

            var screen = app.Do("push 1 galmelor://messages");
            Assert.Contains("[Messages", screen);
            Assert.Contains("title: Messages", screen);

            screen = app.Do("push 2 galmelor://chat");
            Assert.Contains("the LivePerson conversation is shown", screen);

            screen = app.Do("chatclosed", "push 3 galmelor://category/2");
            Assert.Contains("[Hello, Ana]", screen);
            Assert.Contains("title: Travel", screen);
        }

        // Job 14: a push that arrives for a new notification on the server shows in the tray, the
        // Messages tab counts it when next shown, and viewing it takes it out of the tray.
        [Fact]
        public void ArrivingPushShowsInTheTrayAndCountsOnTheMessagesTab()
        {
            var phone = "6" + Random.Shared.Next(10000000, 99999999);
            using var app = AppDriver.Start();
            DeviceState.Update(state => state.NotificationsEnabled = true);
            app.SignUp(phone: phone);
            var unread = UnreadCount(app.Do("tab Messages"));
            app.Do("tab Menu");

            using var http = new HttpClient();
            var sent = new JObject { ["PhoneNumber"] = "+34" + phone, ["Title"] = "Sunset sailing", ["Summary"] = "Two hours on the bay", ["FullContent"] = "<p>Sail at sunset.</p>" };
            var reply = http.PostAsync(BackEndServer.With().Url + "admin/notifications", new StringContent(sent.ToString())).Result;
            var push = JObject.Parse(reply.Content.ReadAsStringAsync().Result);

            var screen = app.Do($"arrive {push["notificationId"]} {push["deepLink"]} \"{push["title"]}\" {push["body"]}");
            Assert.Contains("tray: Sunset sailing — Two hours on the bay", screen);
            Assert.Equal(unread + 1, UnreadCount(app.Do("tab Messages")));

            screen = app.Do("tap Sunset sailing");
            Assert.Contains("html: Sail at sunset.", screen);
            Assert.DoesNotContain("tray:", screen);
        }

        // Job 14: a notification tapped while the app isn't running starts it on its page, over
        // the tabs.
        [Fact]
        public void StartFromATappedNotificationOpensItsPage()
        {
            string dataFolder;
            using (var app = AppDriver.StartSignedUp())
            {
                dataFolder = app.Host.DataFolder;
            }

            using var again = AppDriver.Start(dataFolder: dataFolder, arguments: new[] { "push", "7", "galmelor://content/101" });
            Assert.Contains("label: Chef's table at Brasa", again.Screen);
            Assert.Contains("tabs: [Hello, Ana]", again.Do("back"));
        }

        // Pushes are only handled once the user has signed up.
        [Fact]
        public void TappedNotificationBeforeSignUpIsIgnored()
        {
            using var app = AppDriver.Start();

            var screen = app.Do("push 1 galmelor://category/2");

            Assert.Contains("button: Get started", screen);
            Assert.DoesNotContain("Travel", screen);
        }

        private static int UnreadCount(string screen)
        {
            return int.Parse(Regex.Match(screen, "(\\d+) new notifications").Groups[1].Value);
        }

        /// <summary>
        /// The bodies of the session requests the app sends (POST api/sessions), as they leave
        /// through HttpClient.
        /// </summary>
        private sealed class SessionRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            private readonly List<JObject> bodies = new List<JObject>();
            private readonly List<IDisposable> subscriptions = new List<IDisposable>();

            public SessionRequests()
            {
                subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            }

            public IReadOnlyList<JObject> Bodies
            {
                get
                {
                    lock (bodies)
                    {
                        return bodies.ToList();
                    }
                }
            }

            public void Clear()
            {
                lock (bodies)
                {
                    bodies.Clear();
                }
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    subscriptions.Add(listener.Subscribe(this, name => name == "System.Net.Http.Request"));
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                var request = value.Value?.GetType().GetProperty("Request")?.GetValue(value.Value) as HttpRequestMessage;
                if (request?.Method == HttpMethod.Post && request.RequestUri.AbsolutePath.EndsWith("/api/sessions") && request.Content != null)
                {
                    var body = JObject.Parse(request.Content.ReadAsStringAsync().Result);
                    lock (bodies)
                    {
                        bodies.Add(body);
                    }
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            public void Dispose()
            {
                subscriptions.ForEach(s => s.Dispose());
            }
        }
    }
}
