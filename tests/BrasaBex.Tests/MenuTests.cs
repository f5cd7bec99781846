/*
 * Drives the Menu tab through AppDriver's text commands and checks its rows and links, the
 * licences list against ILicensesService, and tab-bar back navigation across tabs. Rows pulls the
 * "row:" lines from a screen dump, in order.
 */
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Services;
using Xunit;

namespace BrasaBex.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuShowsSettingsFirstAndOpensLinksInAppOrInTheBrowser()
        {
            using var app = AppDriver.StartSignedUp();

            var rows = Rows(app.Do("tab Menu"));
            // Rows keeps screen order, so First is the top row.
            Assert.Equal("row: Settings", rows.First());
            Assert.Contains("row: Terms and conditions", rows);

            Assert.Contains("title: Settings", app.Do("tap Settings"));
            app.Do("back");

            // A menu link that maps to a page opens it in the app.
            Assert.Contains("title: Profile settings", app.Do("tap Your profile"));
            app.Do("back");

            // A web link opens in the in-app browser tab; one with a logo goes to the system.
            Assert.Contains("[android] a browser tab opens https://www.brasabex.example/terms", app.Do("tap Terms and conditions"));
            // A link with a logo goes to the system, not the in-app tab, so the Menu page stays on
            // screen.
            Assert.Contains("[android] opens https://www.brasabex.example/", app.Do("tap brasabex.example"));
            Assert.Contains("title: Menu", app.Screen);
        }

        [Fact]
        public void LicencesListShowsTheBundledLicences()
        {
            using var app = AppDriver.StartSignedUp();
            // The async call runs on a thread-pool thread and is blocked on for its result.
            var bundled = Task.Run(() => app.Resolve<ILicensesService>().OpenSourceLicensesAsync()).GetAwaiter().GetResult();

            var rows = Rows(app.Do("tab Menu", "tap Open-source licences"));

            Assert.NotEmpty(bundled);
            // Assert.Equal on sequences checks count and order, so every bundled licence must show
            // as one row in the same order.
            Assert.Equal(bundled.Select(l => $"row: {l.Name} | {l.LicenseName} | {l.Url}"), rows);
            Assert.Contains("row: Xamarin.Forms | MIT | https://github.com/xamarin/Xamarin.Forms", rows);
        }

        [Fact]
        public void TabReselectPopsToRootAndBackReturnsThroughTheVisitedTabs()
        {
            using var app = AppDriver.StartSignedUp();

            app.Do("tab Menu", "tap Settings");
            // Reselecting the current tab pops it back to its root page.
            Assert.Contains("title: Menu", app.Do("tab Menu"));

            app.Do("tap Settings", "tab Messages");

            // Back goes to the tab shown before, then through that tab's own pages first.
            var screen = app.Do("back");
            // Brackets mark the selected tab, so back has switched to Menu with Settings still on
            // its stack.
            Assert.Contains("| [Menu]", screen);
            Assert.Contains("title: Settings", screen);
            Assert.Contains("title: Menu", app.Do("back"));
            Assert.Contains("tabs: [Hello, Ana]", app.Do("back"));
            // Past Home's root, back reaches the last step, where the host reports that it leaves
            // the app.
            Assert.Contains("back leaves the app", app.Do("back"));
        }

        private static string[] Rows(string screen)
        {
            // Lines are split on '\n' and trimmed of '\r', so the same rows are found whatever
            // line ending the dump uses.
            return screen.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("row: ")).ToArray();
        }
    }
}
