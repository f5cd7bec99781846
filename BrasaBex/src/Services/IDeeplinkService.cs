/*
 * Contract for reading deep links: turning one into navigation details or a menu route, telling
 * chat, menu and concierge links apart, and extracting booking text from one.
 */
using System.Threading.Tasks;
using BrasaBex.Events;

namespace BrasaBex.Services
{
    public interface IDeeplinkService
    {
        Task<NavigationDetails> GetNavigationDetailsFromDeeplink(string deeplink);
        string GetRouteFromMenuLink(string deeplink);
        bool IsChat(string deeplink);
        bool IsMenuItem(string deeplink);
        bool IsConcierge(string deeplink);
        Task<string> GetBookingInfo(string deeplink);
    }
}
