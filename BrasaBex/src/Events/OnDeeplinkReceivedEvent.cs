/*
 * Prism event carrying a NavigationDetails payload, which bundles a route with optional navigation
 * parameters, a modal flag and a menu item id. Only the route is required; the rest default to
 * null or false.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class OnDeeplinkReceivedEvent : PubSubEvent<NavigationDetails> { }

    public class NavigationDetails
    {
        public string Route { get; set; }
        public Prism.Navigation.NavigationParameters Parameters { get; set; }
        public bool IsModal { get; set; }
        public string MenuItemId { get; set; }

        public NavigationDetails(string route, Prism.Navigation.NavigationParameters parameters = null,
            bool isModal = false, string menuItemId = null)
        {
            Route = route;
            Parameters = parameters;
            IsModal = isModal;
            MenuItemId = menuItemId;
        }
    }
}
