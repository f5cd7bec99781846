/*
 * Badge support for Android that does nothing: no badge is ever reported as shown, and count
 * changes complete at once.
 */
using System.Threading.Tasks;
using BrasaBex.Services;

namespace BrasaBex.Droid.Services
{
    public class AppBadgeService : IAppBadgeService
    {
        public bool BadgeIsDisplayed()
        {
            return false;
        }

        public Task SetBadgeCount(int count)
        {
            return Task.CompletedTask;
        }
    }
}
