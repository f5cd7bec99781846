/*
 * Checks where the app starts: a data folder left by a signed-up run opens on the tabs with the
 * greeting, while a fresh start lands on the welcome page with no tabs.
 */
using Xunit;

namespace BrasaBex.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserLandsOnWelcomeAndSignedUpUserOnTheTabs()
        {
            string dataFolder;
            using (var app = AppDriver.StartSignedUp())
            {
                dataFolder = app.Host.DataFolder;
            }

            using (var again = AppDriver.Start(dataFolder: dataFolder))
            {
                Assert.Contains("tabs: [Hello, Ana] | Messages", again.Screen);
            }

            using (var fresh = AppDriver.Start())
            {
                Assert.Contains("button: Get started", fresh.Screen);
                Assert.DoesNotContain("tabs:", fresh.Screen);
            }
        }
    }
}
