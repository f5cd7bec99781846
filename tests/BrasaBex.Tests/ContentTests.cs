/*
 * Drives the app through AppDriver, which replays text commands such as "tap X", "back" or "wait
 * 3" and returns the resulting screen as text, and checks the lines it prints: Home tiles, content
 * lists, item details, the rate prompt, the tiles' image rotation number and the full-screen
 * video. Most tests start signed up and walk the pages by tapping; a few reach below the screen.
 * They resolve services on the UI thread, read the top page's view model or fire its tap
 * recognizers, or open the app's SQLite cache file after the host process has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Akavache;
using Akavache.Sqlite3;
using BrasaBex.Droid.Platform;
using BrasaBex.Services;
using BrasaBex.ViewModels;
using BrasaBex.Views;
using Xamarin.Forms;
using Xunit;

namespace BrasaBex.Tests
{
    /// <summary>
    /// Home, content lists, details and the full-screen video (jobs 4-7), against the API
    /// stand-in, whose content differs from the bundled one.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// Line the host prints when a store review is opened; it is matched as a substring of the
        /// returned screen text.
        /// </summary>
        private const string StoreLine = "[android] the Play Store opens";
        private const string RatePrompt = "Rate this app";

        [Fact]
        public void HomeGreetsTheUserWithTheApisTilesThatOpenAListDetailsOrAWebPage()
        {
            // The using declaration disposes the app when the test returns, so the next test
            // starts fresh.
            using var app = AppDriver.Start();

            // Before the user has a session the tiles come from the bundled content.
            var bundled = new List<string>();
            var contentService = app.Resolve<IContentService>();
            // RootCategories is observable, so the subscription is made on the UI thread and the
            // titles are only collected once WaitUntilIdle has let it deliver.
            app.Host.OnUiThread(() => contentService.RootCategories()
                .Subscribe(categories => bundled.AddRange(categories.Select(c => c.Title))));
            app.Host.WaitUntilIdle();
            Assert.Contains("Events", bundled);

            // With notifications already on, sign-up goes straight to the tabs instead of the
            // notification soft ask that a new device gets.
            DeviceState.Update(state => state.NotificationsEnabled = true);
            app.SignUp();
            var home = app.Screen;
            Assert.Contains("label: Hello, Ana", home);
            Assert.Contains("label: Experiences", home);
            // Home must no longer show the bundled titles, which proves the tiles were replaced by
            // the server's after sign-up.
            Assert.DoesNotContain("Events", home);
            Assert.DoesNotContain("Summer offers", home);

            // The bundled Events tile became Experiences, whose items are the server's.
            var experiences = app.Do("tap Experiences");
            Assert.Contains("row: Private museum tour", experiences);
            Assert.Contains("row: Front-row concert seats", experiences);
            app.Do("back");

            // Perks holds one item on the server only: its tile opens that item's details.
            var details = app.Do("tap Perks");
            Assert.Contains("label: Priority restaurant bookings", details);
            // A details page shows no tab bar, which tells it apart from the list it was opened
            // over.
            Assert.DoesNotContain("tabs:", details);
            app.Do("tap exitX.png");

            // A tile that links to a web page hands it to the system, which the host reports as an
            // "[android] opens" line.
            Assert.Contains("[android] opens https://www.brasabex.example/benefits", app.Do("tap Card benefits"));
        }

        // Job 15: the tiles' image rotation number is kept in the device's cache across starts
        // (each start a new process) until the server's image-change time is up.
        [Fact]
        public void TheTilesRotationNumberHoldsAcrossStartsUntilTheServersImageChangeTimeIsUp()
        {
            // A quarter of a minute is 15 seconds, which keeps the wait in
            // WaitUntilImageChangeTimeIsUp short.
            var server = BackEndServer.With("--TimeToChangeImageMinutes=0.25");
            string dataFolder;
            using (var app = AppDriver.StartSignedUp(server))
            {
                // The data folder is kept after the first app is disposed, so later host processes
                // reuse the same cache.
                dataFolder = app.Host.DataFolder;
            }

            // The sign-up's number has run out: the next start draws a new one, which the start
            // after it keeps.
            WaitUntilImageChangeTimeIsUp(RotationNumber(dataFolder).CreatedAt);
            // Each RunHostProcess is a separate process on the same folder that runs just the
            // "quit" command, so the number can only survive through the cache.
            AppDriver.RunHostProcess(server, dataFolder, "quit");
            var first = RotationNumber(dataFolder);
            AppDriver.RunHostProcess(server, dataFolder, "quit");
            // Tuple equality compares both number and creation time, so the second start neither
            // drew a new number nor rewrote the entry.
            Assert.Equal(first, RotationNumber(dataFolder));

            WaitUntilImageChangeTimeIsUp(first.CreatedAt);
            AppDriver.RunHostProcess(server, dataFolder, "quit");
            // The creation time is compared rather than the number, because a newly drawn number
            // may happen to equal the old one.
            Assert.True(RotationNumber(dataFolder).CreatedAt > first.CreatedAt);
        }

        private static void WaitUntilImageChangeTimeIsUp(DateTimeOffset createdAt)
        {
            // Waits 16 seconds past the entry's creation, the 15-second change time plus one
            // second of margin. For example, an entry created at 12:00:00 is waited on until
            // 12:00:16.
            var wait = createdAt.AddSeconds(16) - DateTimeOffset.Now;
            // If that moment has already passed the wait is negative, and Thread.Sleep would throw
            // on it, so no sleep is done.
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
        }

        [Fact]
        public void ContentListShowsSubCategoriesAsAGridAndItemsAsAList()
        {
            using var app = AppDriver.StartSignedUp();

            // Travel holds sub-categories only, so its page shows them as grid labels and has no
            // rows.
            var travel = app.Do("tap Travel");
            Assert.Contains("title: Travel", travel);
            Assert.Contains("label: Hotels", travel);
            Assert.Contains("label: Airport lounges", travel);
            Assert.DoesNotContain("row:", travel);
            // DisplayAsGrid is read from the top page's view model, because the text dump alone
            // does not show the layout.
            Assert.True(TopViewModel<ContentListViewModel>(app).DisplayAsGrid);

            var hotels = app.Do("tap Hotels");
            Assert.Contains("title: Hotels", hotels);
            // A row joins the item's title and its subtitle with " | ".
            Assert.Contains("row: Suite upgrade | At partner hotels", hotels);
            Assert.Contains("row: Fourth night free", hotels);
            Assert.False(TopViewModel<ContentListViewModel>(app).DisplayAsGrid);

            // The phone icon opens a tel: URI through the system.
            Assert.Contains("[android] opens tel:", app.Do("tap phone.png"));
        }

        [Fact]
        public void DetailsShowTheItemAndMakeARequestOpensTheChat()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tap Dining");

            // Its details print the category, the description, bullets prefixed with "•", the
            // locations joined by " | " and the item number.
            var details = app.Do("tap Chef's table at Brasa");
            Assert.Contains("label: Dining", details);
            Assert.Contains("label: Sit at the chef's counter", details);
            Assert.Contains("label: Included", details);
            Assert.Contains("label: • Welcome cocktail", details);
            Assert.Contains("label: Madrid | Barcelona | Lisbon", details);
            Assert.Contains("label: #101", details);
            Assert.True(TopViewModel<DetailsViewModel>(app).HasPngLogo);

            // The request opens the chat, and "chatclosed" ends it so the details page is back on
            // top for the phone tap.
            Assert.Contains("[android] the LivePerson conversation is shown", app.Do("tap Make a request"));
            app.Do("chatclosed");
            Assert.Contains("[android] opens tel:", app.Do("tap phone.png"));

            // Closing details returns to the list it came from, where the tab bar shows again.
            var list = app.Do("tap exitX.png");
            Assert.Contains("row: Chef's table at Brasa", list);
            Assert.Contains("tabs:", list);
        }

        [Fact]
        public void DetailsButtonLogoVideoAndSectionsFollowTheItem()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tap Dining");

            // A promo link turns the bottom button into Get started, which opens the link.
            var wine = app.Do("tap Wine pairing evening");
            Assert.Contains("button: Get started", wine);
            Assert.DoesNotContain("Make a request", wine);
            // No " | " means no locations line, so this item carries no locations.
            Assert.DoesNotContain(" | ", wine);
            Assert.DoesNotContain("videoPlay", wine);
            Assert.Contains("[android] opens https://www.brasabex.example/offers/wine-pairing", app.Do("tap Get started"));
            app.Do("tap exitX.png");

            // No bullets: no bullets section.
            var rooftop = app.Do("tap Rooftop dinner in Madrid");
            Assert.DoesNotContain("•", rooftop);
            Assert.Contains("label: Madrid", rooftop);
            // Do runs several commands in order: close, back to Home, then down to Hotels.
            app.Do("tap exitX.png", "back", "tap Travel", "tap Hotels");

            // An SVG logo shows in a web view; a video shows the play button.
            var suite = app.Do("tap Suite upgrade");
            // An SVG logo cannot be shown as an image, so it shows as a web view of the logo file
            // and HasPngLogo is false.
            Assert.Contains("web: https://cdn.brasabex.example/images/logos/partner-hotels.svg", suite);
            Assert.Contains("videoPlay.png", suite);
            Assert.False(TopViewModel<DetailsViewModel>(app).HasPngLogo);
        }

        [Fact]
        public void RatePromptOnLeavingDetailsNeedsAWeekThreeUsesAndNoRecentPrompt()
        {
            // The prompt needs a sign-up over a week back and three starts on the same data
            // folder. The first two starts never show it, and the third shows it only once the
            // date is moved from six to eight days back.
            string dataFolder;
            using (var first = AppDriver.StartSignedUp())
            {
                dataFolder = first.Host.DataFolder;
                // Eight days back passes the week, so a missing prompt here is down to the number
                // of starts.
                SetSignUpDate(first, DateTime.UtcNow.AddDays(-8));
                Assert.DoesNotContain(RatePrompt, LeaveDetails(first));
            }

            using (var second = AppDriver.Start(dataFolder: dataFolder))
            {
                Assert.DoesNotContain(RatePrompt, LeaveDetails(second));
            }

            using var third = AppDriver.Start(dataFolder: dataFolder);
            // Six days back fails the week rule even on the third start.
            SetSignUpDate(third, DateTime.UtcNow.AddDays(-6));
            Assert.DoesNotContain(RatePrompt, LeaveDetails(third));

            SetSignUpDate(third, DateTime.UtcNow.AddDays(-8));
            // Answering "Leave a review" must open the store, which the host reports as StoreLine.
            var prompted = LeaveDetails(third, "Leave a review");
            Assert.Contains(RatePrompt, prompted);
            Assert.Contains(StoreLine, prompted);

            // Straight after a prompt none shows again, however the date stands.
            Assert.DoesNotContain(RatePrompt, LeaveDetails(third));
        }

        [Fact]
        public void FullScreenVideoPlaysEachItemsVideoAndClosesByItsButtonOrTheBackKey()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tap Travel", "tap Hotels", "tap Suite upgrade");

            // The details' video button goes through Routes.FullScreenVideo, Android's own page.
            var suite = app.Do("tap videoPlay.png");
            // The last visible page must be the Android full-screen video page, not a shared Forms
            // page.
            Assert.IsType<AndroidFullScreenVideoPage>(app.Host.OnUiThread(() => Screen.VisiblePages(app.Host.Application).Last()));
            Assert.Contains("[android] the screen turns to landscape", suite);
            Assert.Contains("video: https://cdn.brasabex.example/video/suite-upgrade.mp4 (Playing)", suite);
            // Controls start out shown, so the first tap on the video hides the close button and
            // the second brings it back.
            Assert.DoesNotContain("videoClose.png", TapVideo(app));
            Assert.Contains("videoClose.png", TapVideo(app));

            var closed = app.Do("tap videoClose.png");
            Assert.Contains("[android] the screen turns to portrait", closed);
            Assert.Contains("label: Suite upgrade", closed);

            // Another item's details, from a tapped notification: its own video; the back key closes it.
            app.Do("push 1 galmelor://content/302");
            Assert.Contains("video: https://cdn.brasabex.example/video/concerts.mp4 (Playing)", app.Do("tap videoPlay.png"));
            var back = app.Do("back");
            Assert.Contains("[android] the screen turns to portrait", back);
            Assert.Contains("label: Front-row concert seats", back);
        }

        [Fact]
        public void VideoControlsHideByThemselvesAfterFiveSeconds()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tap Travel", "tap Hotels", "tap Suite upgrade", "tap videoPlay.png");

            // After 3 seconds the controls still show; by 7 seconds they have hidden by
            // themselves, so the timeout falls between the two.
            Assert.Contains("videoClose.png", app.Do("wait 3"));
            Assert.DoesNotContain("videoClose.png", app.Do("wait 4"));
        }

        /// <summary>
        /// Opens an item's details from Home and closes them, answering a rate prompt if one
        /// shows; returns what closing showed.
        /// </summary>
        private static string LeaveDetails(AppDriver app, string answer = "No, thanks")
        {
            // Always starts from Home, because the back at the end returns there and the next call
            // taps the Dining tile again.
            app.Do("tap Dining", "tap Chef's table at Brasa");
            var screen = app.Do("tap exitX.png");
            // The answer's screen is appended, so the caller sees both the prompt and what
            // answering did, such as StoreLine.
            if (screen.Contains(RatePrompt))
            {
                screen += app.Do("answer " + answer);
            }

            app.Do("back");
            return screen;
        }

        private static void SetSignUpDate(AppDriver app, DateTime date)
        {
            var profiles = app.Resolve<IUserProfileService>();
            // The profile service is called on the UI thread, and .Result blocks until its task
            // ends.
            var profile = app.Host.OnUiThread(() => profiles.GetUserDetails()).Result;
            profile.SignUpDate = date;
            // UpdateUserDetails reports success as a bool, so a failed save fails the test here.
            Assert.True(app.Host.OnUiThread(() => profiles.UpdateUserDetails(profile)).Result);
        }

        private static (int Number, DateTimeOffset CreatedAt) RotationNumber(string dataFolder)
        {
            // Opens the app's own SQLite cache file directly, and disposes it when the method
            // returns.
            using var cache = new SQLitePersistentBlobCache(Path.Combine(dataFolder, "BrasaBex_LifeStyle.db"));
            // GetCreatedAt gives a nullable time, so .Value throws if the entry has no creation
            // time.
            return (cache.GetObject<int>("ImageRotationNumber").Wait(), cache.GetCreatedAt("ImageRotationNumber").Wait().Value);
        }

        private static T TopViewModel<T>(AppDriver app)
        {
            // The cast throws if the top page's view model is of another type, which also checks
            // which page is showing.
            return app.Host.OnUiThread(() => (T)Screen.VisiblePages(app.Host.Application).Last().BindingContext);
        }

        /// <summary>
        /// A tap on the video itself, which the page's layout takes.
        /// </summary>
        private static string TapVideo(AppDriver app)
        {
            app.Host.OnUiThread(() =>
            {
                // The page's content layout is where the tap recognizers are; each one is fired as
                // if that layout were tapped.
                var layout = (View)((ContentPage)Screen.VisiblePages(app.Host.Application).Last()).Content;
                foreach (var recognizer in layout.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    recognizer.SendTapped(layout);
                }
            });
            // WaitUntilIdle lets the tap's handlers run and returns the screen that follows.
            return app.Host.WaitUntilIdle();
        }
    }
}
