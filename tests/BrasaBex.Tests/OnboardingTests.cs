using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using Akavache;
using BrasaBex.Droid.Platform;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using BrasaBex.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;

namespace BrasaBex.Tests
{
    /// <summary>
    /// Sign-up (job 2) and the notification and location soft asks (job 3).
    /// </summary>
    public class OnboardingTests
    {
        private const string TabsLine = "tabs: [Hello, Ana]";
        private const string LocationPrompt = "Allow BrasaBex to access this device's location?";

        [Fact]
        public void SignUpSavesTheProfileOpensASessionAndGoesToTheTabs()
        {
            using var app = AppDriver.Start();

            Assert.Contains("button: Continue (disabled)", FillIn(app, "612345678"));
            Assert.DoesNotContain("Continue (disabled)", app.Do("toggle I agree"));
            Assert.Contains(TabsLine, app.Do("tap Continue"));

            var profile = app.Host.OnUiThread(() => App.Resolve<IUserProfileService>().GetUserDetails()).Result;
            Assert.Equal(("Ana", "ES", "612345678", "545212"), (profile.FirstName, profile.RegionCode, profile.PhoneNumber, profile.Bin));
            Assert.False(string.IsNullOrEmpty(CachedSession(app).SessionToken));
        }

        [Fact]
        public void FieldErrorsShowOnLeavingAFieldAndEveryFieldMustBeValidForContinue()
        {
            using var app = AppDriver.Start();
            app.Do("tap Get started");

            Assert.Contains("label: Please enter a valid email", app.Do("type \"Enter your email\" ana@example"));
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
            Assert.Contains("button: Continue (disabled)", screen);
            Assert.DoesNotContain("Continue (disabled)", app.Do("pick \"Select your salutation\" Mr."));

            Assert.Contains("button: Continue (disabled)", app.Do("type \"Enter your last name\""));
            Assert.DoesNotContain("Continue (disabled)", app.Do("type \"Enter your last name\" Lopez"));
            Assert.Contains("button: Continue (disabled)", app.Do("toggle I agree"));
        }

        [Fact]
        public void OnlyAnEligibleCardOffersTheTermsOtherwiseApplyNow()
        {
            using var app = AppDriver.Start();
            app.Do("tap Get started");

            var refused = app.Do("type \"Enter the first six digits\" 123456");
            Assert.Contains("label: Please enter the first six digits of an eligible card", refused);
            Assert.Contains("label: Not a cardmember?", refused);
            Assert.DoesNotContain("I agree", refused);
            Assert.Contains("[android] opens http://www.members-club.example/?campaign=PROSP", app.Do("tap Apply now"));
            Assert.Contains("eligible card", app.Do("type \"Enter the first six digits\" 54521"));

            var eligible = app.Do("type \"Enter the first six digits\" 545212");
            Assert.DoesNotContain("eligible card", eligible);
            Assert.DoesNotContain("Apply now", eligible);
            Assert.Contains("radio: off", eligible);
            Assert.Contains("[android] opens http://www.members-club.example/app/terms-and-conditions", app.Do("tap Terms and Conditions"));
        }

        [Fact]
        public void APhoneNumberTheServerRefusesKeepsTheUserOnSignUpWithTheProfileSavedButNoSession()
        {
            using var app = AppDriver.Start();

            // The refusal is only logged: no message, and Continue stays off until a field changes.
            var screen = app.SignUp(phone: "12345");
            Assert.Contains("title: Get started", screen);
            Assert.Contains("button: Continue (disabled)", screen);
            Assert.DoesNotContain("tabs:", screen);
            Assert.DoesNotContain("Unsupported or invalid phone number", screen);
            Assert.True(app.Resolve<IUserProfileService>().HasUserDetails());
            Assert.Null(CachedSession(app));

            Assert.DoesNotContain("Continue (disabled)", app.Do("type \"Enter your mobile phone number\" 612345678"));
            Assert.Contains(TabsLine, app.Do("tap Continue"));
            Assert.NotNull(CachedSession(app));
        }

        [Fact]
        public void SoftAsksAllowNotificationsThenLocationAndGoOnToTheTabs()
        {
            using var app = AppDriver.StartSignedUp();
            NavigateFromRoot(app, "NotificationPermissionSoftAskPage");
            var ask = app.Screen;
            Assert.Contains("label: Stay in the loop", ask);
            Assert.Contains("label: Turn on notifications", ask);

            var location = app.Do("tap Allow notifications");
            Assert.Contains("label: Share your location", location);
            Assert.Contains(LocationPrompt, TapButton(app, "Share location"));

            Assert.Contains(TabsLine, app.Do("answer Allow"));
            Assert.Equal(PermissionStatus.Granted, app.Resolve<IPermissionService>().GetLocationPermissionStatus());
        }

        [Fact]
        public void RefusedSoftAsksAskNothingAndLocationIsSkippedOnceGranted()
        {
            using var app = AppDriver.StartSignedUp();
            var permissions = app.Resolve<IPermissionService>();

            NavigateFromRoot(app, "NotificationPermissionSoftAskPage");
            Assert.Contains("label: Share your location", app.Do("tap Not now"));
            var tabs = app.Do("tap No, thanks");
            Assert.Contains(TabsLine, tabs);
            Assert.DoesNotContain(LocationPrompt, tabs);
            Assert.Equal(PermissionStatus.Denied, permissions.GetLocationPermissionStatus());

            NavigateFromRoot(app, "LocationPermissionSoftAskPage");
            TapButton(app, "Share location");
            Assert.Contains(TabsLine, app.Do("answer Deny"));
            Assert.Equal(PermissionStatus.Denied, permissions.GetLocationPermissionStatus());

            // Location granted on the device: the notification soft ask goes straight to the tabs.
            DeviceState.Update(state => state.LocationPermissionGranted = true);
            NavigateFromRoot(app, "NotificationPermissionSoftAskPage");
            Assert.Contains(TabsLine, app.Do("tap Not now"));
        }

        [Fact]
        public void SoftAskOverTheMessagesTabOpensTheNotificationSettingsAndCloses()
        {
            using var app = AppDriver.StartSignedUp();
            DeviceState.Update(state => state.NotificationsEnabled = false);
            app.Do("tab Messages");

            // Shown modally over the tabs as the Messages tab does after the chat.
            app.Host.OnUiThread(() => NavigationOf(Screen.VisiblePages(app.Host.Application).Last())
                .NavigateAsync("NotificationPermissionSoftAskPage", new NavigationParameters { { "SoftAskShouldPop", true } }, useModalNavigation: true));
            Assert.Contains("label: Stay in the loop", app.Host.WaitUntilIdle());

            var settings = app.Do("tap Allow notifications");
            Assert.Contains("Show notifications from BrasaBex?", settings);
            Assert.Contains("tabs: Hello, Ana | [Messages", settings);

            app.Do("answer On");
            var permissions = app.Resolve<IPermissionService>();
            Assert.Equal(PermissionStatus.Granted, app.Host.OnUiThread(() => permissions.GetNotificationPermissionStatus()).Result);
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
                return cache.GetObject<SessionInfo>(nameof(SessionInfo)).Wait();
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Navigates with the navigation of the tabs' own page (MainPage), as the onboarding pages
        /// are reached on a platform that asks.
        /// </summary>
        private static void NavigateFromRoot(AppDriver app, string name)
        {
            app.Host.OnUiThread(() => NavigationOf(((NavigationPage)app.Host.Application.MainPage).CurrentPage).NavigateAsync(name));
            app.Host.WaitUntilIdle();
        }

        private static INavigationService NavigationOf(Page page)
        {
            return (INavigationService)typeof(ViewModelBase)
                .GetProperty("NavigationService", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(page.BindingContext);
        }

        /// <summary>
        /// Taps the button itself where a label above it reads the same (the host's "tap" takes
        /// the first text that matches).
        /// </summary>
        private static string TapButton(AppDriver app, string text)
        {
            app.Host.OnUiThread(() =>
            {
                var page = (ContentPage)Screen.VisiblePages(app.Host.Application).Last();
                var button = page.Descendants().OfType<Button>().Single(b => b.Text == text);
                ((IButtonController)button).SendClicked();
            });
            return app.Host.WaitUntilIdle();
        }
    }
}
