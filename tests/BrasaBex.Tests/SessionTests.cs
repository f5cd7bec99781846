/*
 * Drives the app through AppDriver to check how session refusals and version rules reach the user:
 * a bad phone number saved on the profile page, an app version below the server's minimum, and a
 * newer version offered at start. Each test starts a signed-up app, sometimes against a back end
 * started with version options, then reads the rendered screen text and answers alerts. Refusal
 * calls the session service directly to get the SessionException, and AnswerAll dismisses the
 * alerts that remain so the screen ends clear.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrasaBex.Services;
using Xunit;

namespace BrasaBex.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Screen line expected once an update alert sends the user to the store page.
        /// </summary>
        private const string StoreLink = "[android] opens http://play.google.com/store/apps/details?id=com.brasabex.lifestyle";

        [Fact]
        public void BadPhoneNumberIsRefusedWithTheServersMessageAndLogged()
        {
            using var app = AppDriver.StartSignedUp();

            // Saving the profile opens a new session when the e-mail changes; the refusal keeps
            // the user on the page with the phone number's message.
            app.Do("tab Menu", "tap Your profile", "type \"Enter your email\" ana.b@example.com",
                "type \"Enter your mobile phone number\" 12345");
            Assert.Contains("alert: Error: Please enter your mobile phone number [OK]", app.Do("back"));
            Assert.Contains("title: Profile settings", app.Do("answer OK"));

            // Console.Error is swapped for a writer so the crash log line can be asserted; the
            // finally puts the real stream back even if Refusal throws.
            var errors = new StringWriter();
            var standardError = Console.Error;
            Console.SetError(errors);
            SessionException refused;
            try
            {
                // Opening a session again with the same invalid number repeats the refusal
                // directly, so its status and message can be checked.
                refused = Refusal(app);
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Equal(SessionErrorStatus.InvalidPhoneNumber, refused.ErrorStatus);
            Assert.Equal("Unsupported or invalid phone number 12345", refused.Message);
            Assert.Contains("[Crashes] Refit.ApiException", errors.ToString());
        }

        [Fact]
        public void OldAppVersionGetsTheUpdateRequiredAlert()
        {
            string dataFolder;
            using (var signedUp = AppDriver.StartSignedUp())
            {
                dataFolder = signedUp.Host.DataFolder;
            }

            // Reusing the signed-up data folder makes this start open a session, which the server
            // refuses because 1.11.2114 is below 9.0, so the alert shows with no action taken.
            using var app = AppDriver.Start(BackEndServer.With("--MinimumAppVersion=9.0"), dataFolder);
            const string Alert = "alert: Update available: This version of the app (1.11.2114) is no longer supported. Please update to version 9.0 or later. [OK]";
            Assert.Contains(Alert, app.Screen);
            Assert.Contains(StoreLink, app.Do("answer OK"));
            // The alert can come back after it is answered, so all of them are dismissed before
            // the direct call.
            AnswerAll(app, "OK");

            var refused = Refusal(app);
            Assert.Equal(SessionErrorStatus.Unkown, refused.ErrorStatus);
            Assert.StartsWith("This version of the app (1.11.2114) is no longer supported", refused.Message);
            // The direct refusal raises the same alert again; "wait 0" reads the screen after it
            // appears.
            Assert.Contains(Alert, app.Do("wait 0"));
            AnswerAll(app, "OK");
        }

        [Fact]
        public void NewerAppVersionOffersTheUpdateAtStart()
        {
            var server = BackEndServer.With("--LatestAppVersion=2.0");
            string dataFolder;
            using (var signedUp = AppDriver.StartSignedUp(server))
            {
                // Only a start (or a push registration) offers the update, not the sign-up.
                Assert.DoesNotContain("alert:", signedUp.Screen);
                dataFolder = signedUp.Host.DataFolder;
            }

            using var app = AppDriver.Start(server, dataFolder);
            // This alert offers the update instead of refusing, so after answering Update the tabs
            // are still shown.
            Assert.Contains("alert: Update available: Version 2.0 of the app is available. You have version 1.11.2114. [Not now] [Update]", app.Screen);
            Assert.Contains(StoreLink, app.Do("answer Update"));
            Assert.Contains("tabs: [Hello, Ana]", app.Screen);
        }

        /// <summary>
        /// Runs the async assertion through Task.Run and blocks for its result, returning the
        /// exception it caught.
        /// </summary>
        private static SessionException Refusal(AppDriver app)
        {
            return Task.Run(() => Assert.ThrowsAsync<SessionException>(
                () => app.Resolve<ISessionService>().OpenSessionWithNewToken(SessionCallSource.Profile))).GetAwaiter().GetResult();
        }

        private static void AnswerAll(AppDriver app, string button)
        {
            // At most five answers, so an alert that keeps coming back can't loop for ever; the
            // assert then fails if one is still shown.
            for (var i = 0; i < 5 && app.Screen.Contains("alert:"); i++)
            {
                app.Do("answer " + button);
            }

            Assert.DoesNotContain("alert:", app.Screen);
        }
    }
}
