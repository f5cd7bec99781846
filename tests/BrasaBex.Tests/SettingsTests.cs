/*
 * Checks the Settings and profile pages of a signed-up app: toggles saved to the server when the
 * page is left, the reset flow, profile edits and their validation, the offline banner and
 * analytics events. Tests drive screen commands through AppDriver, then read state outside the UI
 * through helpers that block on async calls: ServerSettings fetches the settings the server holds,
 * Profile reads the stored user details, and CachedSession reads the session in the secure cache,
 * giving null when none is stored. Comparing the cached session token before and after an edit
 * shows whether a new session was opened.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Akavache;
using BrasaBex.Models;
using BrasaBex.Repository;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using System.Reactive.Linq;
using Xunit;

namespace BrasaBex.Tests
{
    public class SettingsTests
    {
        private const string Banner = "label: No internet connection";

        [Fact]
        public void SettingsSyncTheTogglesWithTheServerShowTheVersionAndOpenTheProfile()
        {
            using var app = AppDriver.StartSignedUp();

            var screen = app.Do("tab Menu", "tap Settings");
            Assert.Contains("label: Version 1.11.2114", screen);

            // The toggles are saved when the page is left.
            app.Do("toggle Concierge", "back");
            // Only Concierge was flipped, so the server's chat flag is off while offers stay on;
            // the values are read from the server, not from the screen.
            var settings = ServerSettings(app);
            Assert.False(settings.ChatNotificationsEnabled);
            Assert.True(settings.OfferNotificationsEnabled);

            screen = app.Do("tap Settings");
            // Reopening the page shows the switch off, so the page shows the saved value.
            Assert.Contains("switch: off", screen);
            Assert.Contains("title: Profile settings", app.Do("tap Profile settings"));
        }

        [Fact]
        public void ResetAppAsksFirstThenErasesTheProfileAndGoesToWelcome()
        {
            using var app = AppDriver.StartSignedUp();

            // Reset asks first; Cancel returns to Settings and the profile is kept.
            Assert.Contains("alert: Reset app", app.Do("tab Menu", "tap Settings", "tap Reset app"));
            Assert.Contains("title: Settings", app.Do("answer Cancel"));
            Assert.True(app.Resolve<IUserProfileService>().HasUserDetails());

            // After OK the app is back on the welcome page, and both the stored profile and the
            // cached session are gone, so the helpers give null.
            var screen = app.Do("tap Reset app", "answer OK");
            Assert.Contains("button: Get started", screen);
            Assert.DoesNotContain("tabs:", screen);
            Assert.False(app.Resolve<IUserProfileService>().HasUserDetails());
            Assert.Null(Profile(app));
            Assert.Null(CachedSession(app));
        }

        [Fact]
        public void ProfileEditIsSavedOnLeaveWithoutANewSession()
        {
            using var app = AppDriver.StartSignedUp();
            // Token taken before the edit; the same token afterwards shows a name-only change
            // opened no new session.
            var token = CachedSession(app).SessionToken;

            app.Do("tab Menu", "tap Your profile", "type \"Enter your first name\" Anna");
            Assert.Contains("title: Menu", app.Do("back"));

            Assert.Equal("Anna", Profile(app).FirstName);
            Assert.Equal(token, CachedSession(app).SessionToken);
            Assert.Contains("entry: <Enter your first name> = \"Anna\"", app.Do("tap Your profile"));
        }

        [Fact]
        public void ChangedEmailOpensANewSession()
        {
            using var app = AppDriver.StartSignedUp();
            var token = CachedSession(app).SessionToken;

            app.Do("tab Menu", "tap Your profile", "type \"Enter your email\" ana.new@example.com", "back");

            Assert.Equal("ana.new@example.com", Profile(app).Email);
            // A different token after the e-mail change shows a new session was opened.
            Assert.NotEqual(token, CachedSession(app).SessionToken);
        }

        [Fact]
        public void InvalidFieldBlocksLeavingTheProfileWithItsFirstError()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Menu", "tap Your profile", "type \"Enter your email\" bad");

            Assert.Contains("alert: Error: Please enter a valid email [OK]", app.Do("back"));
            Assert.Contains("title: Profile settings", app.Do("answer OK"));

            // Re-selecting the tab asks too; only the first field's error is shown.
            app.Do("type \"Enter your first name\" ");
            // With a blank first name and an invalid e-mail, the alert names only the first name,
            // and switching tabs is blocked like back.
            Assert.Contains("alert: Error: Please enter your first name [OK]", app.Do("tab Menu"));
            Assert.Contains("title: Profile settings", app.Do("answer OK"));
            // Nothing is saved while validation fails, so the stored e-mail is still the sign-up
            // one.
            Assert.Equal("ana@example.com", Profile(app).Email);

            app.Do("type \"Enter your first name\" Ana", "type \"Enter your email\" ana@example.com");
            Assert.Contains("title: Menu", app.Do("back"));
        }

        [Fact]
        public void OfflineBannerShowsOncePerOutage()
        {
            using var app = AppDriver.StartSignedUp();
            app.Do("tab Menu", "tap Settings");

            // The banner is absent just after going offline and shows after 4.5 seconds; going
            // online hides it, and a second outage shows it again. The last command puts the
            // connection back.
            Assert.DoesNotContain(Banner, app.Do("offline"));
            Assert.Contains(Banner, app.Do("wait 4.5"));
            Assert.DoesNotContain(Banner, app.Do("online", "wait 4.5"));
            Assert.Contains(Banner, app.Do("offline", "wait 4.5"));
            app.Do("online");
        }

        [Fact]
        public void TabsAndButtonsAreTrackedThroughTheNamedAnalyticsProvider()
        {
            using var app = AppDriver.StartSignedUp();
            var events = new StringWriter();
            var standardError = Console.Error;
            Console.SetError(events);
            // The variable makes the host write analytics events to standard error; the finally
            // clears it and restores the stream so other tests are unaffected.
            Environment.SetEnvironmentVariable("BRASABEX_HOST_ANALYTICS", "1");
            try
            {
                app.Do("tab Messages", "tab Menu", "tap Terms and conditions");
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRASABEX_HOST_ANALYTICS", null);
                Console.SetError(standardError);
            }

            Assert.Contains("analytics: UI_SetScreen_Messages ", events.ToString());
            Assert.Contains("analytics: UI_SetScreen_Menu ", events.ToString());
            // The button event carries its category, action and label and the tapped link, which
            // starts with http.
            Assert.Contains("analytics: UI_ButtonPress_Link eventCategory=UI eventAction=ButtonPress eventLabel=Link Link=http", events.ToString());
        }

        private static ProfileSettings ServerSettings(AppDriver app)
        {
            // Gets a session from the session service, then fetches the settings with its token;
            // run through Task.Run and waited on synchronously.
            return Task.Run(async () =>
            {
                var session = await app.Resolve<ISessionService>().OpenSession(SessionCallSource.Profile);
                return (await app.Resolve<IProfileApi>().FetchSettings(session.SessionToken)).Settings;
            }).GetAwaiter().GetResult();
        }

        private static UserProfile Profile(AppDriver app)
        {
            return Task.Run(() => app.Resolve<IUserProfileService>().GetUserDetails()).GetAwaiter().GetResult();
        }

        private static SessionInfo CachedSession(AppDriver app)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // When no session is cached, as after a reset, the cache throws
                    // KeyNotFoundException, which becomes null.
                    return await app.Resolve<ISecureBlobCache>().GetObject<SessionInfo>(nameof(SessionInfo));
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    return null;
                }
            }).GetAwaiter().GetResult();
        }
    }
}
