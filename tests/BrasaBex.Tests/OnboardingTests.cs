/*
 * Covers sign-up and the notification and location soft asks that follow it, driving the app
 * through AppDriver's text commands. It checks what lands in the profile service, the secure
 * session cache and the permission service. Device state such as notifications or location being
 * enabled is set through DeviceState before the step that reads it. FillIn fills every sign-up
 * field except the terms, and CachedSession reads the saved session, if any, from the secure
 * cache.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using Akavache;
using BrasaBex.Droid.Platform;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Xunit;

namespace BrasaBex.Tests
{
    /// <summary>
    /// Sign-up (job 2) and the notification and location soft asks (job 3).
    /// </summary>
    public class OnboardingTests
    {
        private const string TabsLine = "tabs: [Hello, Ana]";
        /// <summary>
        /// System location prompt text; it must not show when the soft ask is refused or location
        /// is already granted.
        /// </summary>
        private const string LocationPrompt = "Allow BrasaBex to access this device's location?";

        [Fact]
        public void SignUpSavesTheProfileOpensASessionAndGoesToTheTabs()
        {
            using var app = AppDriver.Start();
            DeviceState.Update(state => state.NotificationsEnabled = true);

            // FillIn leaves the terms unagreed, so Continue stays disabled until the toggle.
            Assert.Contains("button: Continue (disabled)", FillIn(app, "612345678"));
            Assert.DoesNotContain("Continue (disabled)", app.Do("toggle I agree"));
            Assert.Contains(TabsLine, app.Do("tap Continue"));

            // The saved profile takes its region code from the picked country code and its card
            // digits from the six entered.
            var profile = app.Host.OnUiThread(() => App.Resolve<IUserProfileService>().GetUserDetails()).Result;
            Assert.Equal(("Ana", "ES", "612345678", "545212"), (profile.FirstName, profile.RegionCode, profile.PhoneNumber, profile.Bin));
            // A non-empty token shows sign-up opened a session on the server as well as saving the
            // profile.
            Assert.False(string.IsNullOrEmpty(CachedSession(app).SessionToken));
        }

        [Fact]
        public void FieldErrorsShowOnLeavingAFieldAndEveryFieldMustBeValidForContinue()
        {
            using var app = AppDriver.Start();
            app.Do("tap Get started");

            // An address without a domain ending is refused once the field is left.
            Assert.Contains("label: Please enter a valid email", app.Do("type \"Enter your email\" ana@example"));
            // A "type" with no text clears the field, and an empty email shows the same error.
            Assert.Contains("label: Please enter a valid email", app.Do("type \"Enter your email\""));
            Assert.DoesNotContain("valid email", app.Do("type \"Enter your email\" ana@example.com"));

            // Everything but the salutation.
            var screen = app.Do(
                "type \"Enter your first name\" Ana",
                "type \"Enter your last name\" Lopez",
                "type \"Enter your mobile phone number\" 612345678",
                "type \"Enter your zip code\" 28001",
                "type \"Enter the first six digits\" 545212",
                "toggle I agree");
            // Every other field valid and the terms agreed still leaves Continue disabled without
            // a salutation.
            Assert.Contains("button: Continue (disabled)", screen);
            Assert.DoesNotContain("Continue (disabled)", app.Do("pick \"Select your salutation\" Mr."));

            // Clearing any one field disables Continue again, as does toggling the terms back off.
            Assert.Contains("button: Continue (disabled)", app.Do("type \"Enter your last name\""));
            Assert.DoesNotContain("Continue (disabled)", app.Do("type \"Enter your last name\" Lopez"));
            Assert.Contains("button: Continue (disabled)", app.Do("toggle I agree"));
        }

        [Fact]
        public void OnlyAnEligibleCardOffersTheTermsOtherwiseApplyNow()
        {
            using var app = AppDriver.Start();
            app.Do("tap Get started");

            // A refused card prefix hides the terms toggle and offers Apply now instead.
            var refused = app.Do("type \"Enter the first six digits\" 123456");
            Assert.Contains("label: Please enter the first six digits of an eligible card", refused);
            Assert.Contains("label: Not a cardmember?", refused);
            Assert.DoesNotContain("I agree", refused);
            Assert.Contains("[android] opens http://www.members-club.example/?campaign=PROSP", app.Do("tap Apply now"));
            // Five digits are refused as well, so only a full eligible prefix offers the terms.
            Assert.Contains("eligible card", app.Do("type \"Enter the first six digits\" 54521"));

            var eligible = app.Do("type \"Enter the first six digits\" 545212");
            Assert.DoesNotContain("eligible card", eligible);
            Assert.DoesNotContain("Apply now", eligible);
            // An eligible prefix brings back the terms radio, still off.
            Assert.Contains("radio: off", eligible);
            Assert.Contains("[android] opens http://www.members-club.example/app/terms-and-conditions", app.Do("tap Terms and Conditions"));
        }

        [Fact]
        public void APhoneNumberTheServerRefusesKeepsTheUserOnSignUpWithTheProfileSavedButNoSession()
        {
            using var app = AppDriver.Start();
            DeviceState.Update(state => state.NotificationsEnabled = true);

            // With notifications on, sign-up opens the session; the refusal is shown, and Continue
            // can be tapped again.
            Assert.Contains("alert: Error: Please enter your mobile phone number [OK]", app.SignUp(phone: "12345"));
            var screen = app.Do("answer OK");
            Assert.Contains("title: Get started", screen);
            Assert.Contains("button: Continue", screen);
            Assert.DoesNotContain("Continue (disabled)", screen);
            Assert.DoesNotContain("tabs:", screen);
            // The profile is saved locally before the server call, so it survives the refusal
            // while no session is cached.
            Assert.True(app.Resolve<IUserProfileService>().HasUserDetails());
            Assert.Null(CachedSession(app));

            // Only the phone number is retyped; the other fields and the agreed terms are kept, so
            // Continue works at once.
            Assert.DoesNotContain("Continue (disabled)", app.Do("type \"Enter your mobile phone number\" 612345678"));
            Assert.Contains(TabsLine, app.Do("tap Continue"));
            Assert.NotNull(CachedSession(app));
        }

        [Fact]
        public void SignUpOnANewDeviceAsksForNotificationsThenLocationAndGoesOnToTheTabs()
        {
            using var app = AppDriver.Start();
            // Without notifications enabled on the device, sign-up stops at the notification soft
            // ask.
            var ask = app.SignUp();
            Assert.Contains("label: Stay in the loop", ask);
            Assert.Contains("label: Turn on notifications", ask);

            // Allow on the soft ask leads to the system prompt; answering On moves on to the
            // location soft ask.
            Assert.Contains("Show notifications from BrasaBex?", app.Do("tap Allow notifications"));
            Assert.Contains("label: Share your location", app.Do("answer On"));
            Assert.Contains(LocationPrompt, app.Do("tap Share location"));
            Assert.Contains(TabsLine, app.Do("answer Allow"));

            var permissions = app.Resolve<IPermissionService>();
            Assert.Equal(PermissionStatus.Granted, permissions.GetLocationPermissionStatus());
            // Notification status is read asynchronously and on the UI thread, unlike the location
            // status.
            Assert.Equal(PermissionStatus.Granted, app.Host.OnUiThread(() => permissions.GetNotificationPermissionStatus()).Result);
        }

        [Fact]
        public void RefusedSoftAsksAskNothingAndLocationIsSkippedOnceGranted()
        {
            using (var app = AppDriver.Start())
            {
                app.SignUp();
                // Declining notifications still offers location, while declining location goes to
                // the tabs with no system prompt.
                Assert.Contains("label: Share your location", app.Do("tap Not now"));
                var tabs = app.Do("tap No, thanks");
                Assert.Contains(TabsLine, tabs);
                Assert.DoesNotContain(LocationPrompt, tabs);

                var permissions = app.Resolve<IPermissionService>();
                Assert.Equal(PermissionStatus.Denied, permissions.GetLocationPermissionStatus());
                // The notification soft ask was refused before any system prompt, so that
                // permission is still undetermined, while location ends up denied.
                Assert.Equal(PermissionStatus.NotDetermined, app.Host.OnUiThread(() => permissions.GetNotificationPermissionStatus()).Result);
            }

            // Location granted on the device: the notification soft ask goes straight to the tabs.
            using var granted = AppDriver.Start();
            // With location already granted, the location soft ask is skipped after the
            // notification one.
            DeviceState.Update(state => state.LocationPermissionGranted = true);
            granted.SignUp();
            Assert.Contains(TabsLine, granted.Do("tap Not now"));
        }

        [Fact]
        public void ChatClosedWithNotificationsOffShowsTheSoftAskOnceOverTheMessagesTab()
        {
            using var app = AppDriver.StartSignedUp();
            // Notifications are turned off after sign-up, so closing the chat offers the soft ask
            // over the Messages tab.
            DeviceState.Update(state => state.NotificationsEnabled = false);
            app.Do("tab Messages");

            Assert.Contains("label: Stay in the loop", app.Do("tap 1 new message", "chatclosed"));
            var settings = app.Do("tap Allow notifications");
            Assert.Contains("Show notifications from BrasaBex?", settings);
            Assert.Contains("tabs: Hello, Ana | [Messages", settings);

            // After one showing, a later chat close offers no soft ask.
            var again = app.Do("answer Off", "tap Open live chat", "chatclosed");
            Assert.DoesNotContain("Stay in the loop", again);
            Assert.Contains("title: Messages", again);
        }

        /// <summary>
        /// Fills every sign-up field (terms not yet agreed) and returns the screen.
        /// </summary>
        private static string FillIn(AppDriver app, string phone)
        {
            return app.Do(
                "tap Get started",
                "pick \"Select your salutation\" Ms.",
                "pick \"Select your country code\" ES (+34)",
                "type \"Enter your first name\" Ana",
                "type \"Enter your last name\" Lopez",
                "type \"Enter your email\" ana@example.com",
                "type \"Enter your mobile phone number\" " + phone,
                "type \"Enter your zip code\" 28001",
                "type \"Enter the first six digits\" 545212");
        }

        private static SessionInfo CachedSession(AppDriver app)
        {
            var cache = app.Resolve<ISecureBlobCache>();
            try
            {
                // A missing session makes GetObject throw KeyNotFoundException, which is turned
                // into null below.
                return cache.GetObject<SessionInfo>(nameof(SessionInfo)).Wait();
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }
    }
}
