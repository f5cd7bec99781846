using System;
using System.Linq;
using System.Reactive.Linq;
using BrasaBex.Services;
using Xunit;

namespace BrasaBex.Tests
{
    public class MessagesTests
    {
        private static int Rows(string screen) => screen.Split('\n').Count(l => l.StartsWith("row: "));

        private static int ServerUnreadOffers(AppDriver app)
            => app.Resolve<INotificationService>().FetchUnreadNotificationsStatus().LastAsync().Wait().OffersCount;

        // Job 8: the list from the server (24 seeded, 14 unread, 1 chat message), more than a page
        // of 20: the rows past the first page are loaded as the list is shown.
        [Fact]
        public void MessagesListsTheServerNotificationsWithUnreadTitleBadgeAndNextPage()
        {
            using var app = AppDriver.StartSignedUp();

            var screen = app.Do("tab Messages");

            Assert.Contains("[Messages (•)]", screen);
            Assert.Contains("label: 14 new notifications", screen);
            Assert.Contains("button: 1 new message", screen);
            Assert.Contains("row: Weekly picks #12 |", screen);
            Assert.Contains("row: Weekly picks #1 |", screen);
            Assert.Equal(24, Rows(screen));
        }

        // Jobs 8 and 9: view opens the detail with its HTML body and links; close goes back to
        // the list with the notification marked read, here and on the server.
        [Fact]
        public void ViewingANotificationShowsItsBodyAndMarksItRead()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages");

            var detail = app.Do("tap Wine pairing evening");
            Assert.Contains("label: Message", detail);
            Assert.Contains("html: Join our sommelier for an evening of small producers.", detail);
            Assert.Contains("link: See the evening -> galmelor://content/102", detail);

            var screen = app.Do("tap exitX.png");
            Assert.Contains("title: Messages", screen);
            Assert.Contains("label: 13 new notifications", screen);
            Assert.Equal(13, ServerUnreadOffers(app));
        }

        // Job 9: internal links as DeeplinkService routes them: chat opens over the detail,
        // menu opens the menu item on the Menu tab, content opens its details, a category its list.
        [Fact]
        public void DetailLinksRouteToChatMenuContentAndCategory()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages", "tap Welcome, Ana");

            var screen = app.Do("link galmelor://chat");
            Assert.Contains("the LivePerson conversation is shown", screen);
            Assert.Contains("link: Check your profile -> galmelor://menu/1", screen);

            screen = app.Do("chatclosed", "link galmelor://menu/1");
            Assert.Contains("[Menu]", screen);
            Assert.Contains("title: Profile settings", screen);

            screen = app.Do("tab Messages", "tap A seat at the chef's table", "link galmelor://content/101");
            Assert.Contains("label: Chef's table at Brasa", screen);
            Assert.Contains("label: #101", screen);

            screen = app.Do("tap exitX.png", "tap Travel season is here", "link galmelor://category/2");
            Assert.Contains("[Hello, Ana]", screen);
            Assert.Contains("title: Travel", screen);
            Assert.Contains("label: Airport lounges", screen);
        }

        // Job 9: a detail that cannot be loaded (the server unreachable) shows the error alert
        // and closes.
        [Fact]
        public void DetailThatCannotLoadShowsTheErrorAlertAndCloses()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages", "offline");

            var screen = app.Do("tap Travel season is here");
            Assert.Contains("Please try again", screen);
            Assert.Contains("The content could not be loaded. Please check your connection.", screen);

            screen = app.Do("answer OK");
            Assert.Contains("title: Messages", screen);
            Assert.DoesNotContain("html:", screen);
        }

        // The API paging rule through the app's NotificationService: pages of 20 with a
        // continuation, the next page appended, the last page without one.
        [Fact]
        public void NotificationsArePagedByTwentyWithAContinuation()
        {
            using var app = AppDriver.StartSignedUp();
            var notifications = app.Resolve<INotificationService>();

            var first = notifications.FetchNotifications().LastAsync().Wait();
            Assert.Equal(20, first.Notifications.Count);
            Assert.False(string.IsNullOrEmpty(first.Continuation));

            var all = notifications.FetchNextNotifications().Result;
            Assert.Equal(24, all.Notifications.Count);
            Assert.Equal(24, all.Notifications.Select(n => n.NotificationId).Distinct().Count());
            Assert.Null(all.Continuation);

            var again = notifications.FetchNextNotifications().Result;
            Assert.Equal(24, again.Notifications.Count);
        }

        // Job 8: clear deletes on the server and from the list; the unread count follows.
        [Fact]
        public void ClearingASwipedNotificationDeletesItOnTheServer()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages");

            var swiped = app.Do("swipe Front-row seats");
            Assert.Contains("button: Clear", swiped);

            var screen = app.Do("tap Clear");
            Assert.DoesNotContain("Front-row seats", screen);
            Assert.Contains("label: 13 new notifications", screen);
            Assert.Equal(23, Rows(screen));

            var server = app.Resolve<INotificationService>().FetchNotifications().LastAsync().Wait();
            Assert.DoesNotContain(server.Notifications, n => n.Title == "Front-row seats");
        }

        [Fact]
        public void ClearFailingShowsTheAlertAndKeepsTheRow()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages", "offline", "swipe Front-row seats");

            var screen = app.Do("tap Clear");
            Assert.Contains("The notification could not be removed. Please try again.", screen);

            screen = app.Do("answer OK");
            Assert.Contains("Front-row seats", screen);
            Assert.Contains("label: 14 new notifications", screen);
        }

        // Job 8: a refresh that fails offline ends its loading, so one back online leaves no busy
        // indicator behind.
        [Fact]
        public void ARefreshThatFailsOfflineLeavesNoLoadingBehind()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages", "offline", "tab Menu", "tab Messages");

            var screen = app.Do("wait 6", "online", "tab Menu", "tab Messages");
            Assert.Contains("label: 14 new notifications", screen);
            Assert.DoesNotContain("\nbusy", screen);
        }

        // Job 8: the chat button opens the conversation and resets the chat count, on the server
        // too.
        [Fact]
        public void OpenChatShowsTheConversationAndClearsTheChatCount()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages");

            var screen = app.Do("tap 1 new message");

            Assert.Contains("the LivePerson conversation is shown", screen);
            Assert.Contains("button: Open live chat", screen);
            Assert.Equal(0, app.Resolve<INotificationService>().FetchUnreadNotificationsStatus().LastAsync().Wait().ChatCount);
        }

        // Job 8: back from the chat with notifications on: the rate prompt shows once the member
        // has used the app 7 days and 3 times, then not again for 120 days.
        [Fact]
        public void ChatClosedAsksForARatingOnlyWhenTheMemberQualifies()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Messages");

            var screen = app.Do("tap 1 new message", "chatclosed");
            Assert.DoesNotContain("Rate this app", screen);

            var profiles = app.Resolve<IUserProfileService>();
            var profile = profiles.GetUserDetails().Result;
            profile.SignUpDate = DateTime.UtcNow.AddDays(-8);
            Assert.True(profiles.UpdateUserDetails(profile).Result);
            app.Host.OnUiThread(() => app.Resolve<ISettingsService>().Set("AppUsage", 3)).Wait();

            screen = app.Do("tap Open live chat", "chatclosed");
            Assert.Contains("Rate this app", screen);
            Assert.DoesNotContain("Allow notifications", screen);

            screen = app.Do("answer No, thanks", "tap Open live chat", "chatclosed");
            Assert.DoesNotContain("Rate this app", screen);
            Assert.Contains("title: Messages", screen);
        }
    }
}
