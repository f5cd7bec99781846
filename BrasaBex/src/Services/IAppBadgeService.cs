/*
 * Contract for checking whether the app badge shows and for setting its count.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public interface IAppBadgeService
    {
        bool BadgeIsDisplayed();
        Task SetBadgeCount(int count);
    }
}
