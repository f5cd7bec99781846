/*
 * Builds the menu tab's list from the content service and sends taps and incoming deep links
 * either to an app page or to a browser. Each navigation to the page subscribes to the menu
 * stream, and every emission rebuilds the list with a fixed settings entry first and the fetched
 * items after it. Taps and deep links both end in NavigateToMenuItem, which asks the deeplink
 * service for an in-app route and falls back to opening the URL. A deep link whose route is
 * "MenuPage" first unwinds the navigation and modal stacks and makes this tab active, then opens
 * the item looked up by its numeric id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Extensions;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Events;
using Prism.Navigation;
using Strings = BrasaBex.Common.Strings;
using BrasaBex.Analytics;

namespace BrasaBex.ViewModels
{
    public class MenuViewModel : TabbedViewModelBase
    {
        private readonly IContentService contentService;
        private readonly IBrowserService browserService;
        private readonly IDeeplinkService deeplinkService;
        private readonly IEventAggregator eventAggregator;
        private readonly IXamarinEssentialsWrapper xamarinEssentialsWrapper;

        private ObservableCollection<MenuItemViewModel> menuItems;
        private ICommand onItemTappedCommand;

        public MenuViewModel(IContentService contentService, 
                             INavigationService navigationService,
                             IBrowserService browserService,
                             IConnectivityService connectivityService,
                             IDeeplinkService deeplinkService,
                             IEventAggregator eventAggregator,
                             IXamarinEssentialsWrapper xamarinEssentialsWrapper,
                             IAnalytics analytics) : base(navigationService, connectivityService, analytics)
        {
            this.contentService = contentService;
            this.browserService = browserService;
            this.deeplinkService = deeplinkService;
            this.eventAggregator = eventAggregator;
            this.xamarinEssentialsWrapper = xamarinEssentialsWrapper;
            TrackingName = "Menu";
            // The predicate reads item.Url, so it expects a MenuItem parameter; items whose URL is
            // null or empty report as not executable.
            OnItemTappedCommand = new AsyncCommand<MenuItem>(NavigateToMenuItem, (item) => !string.IsNullOrEmpty(item.Url));
            // Every deep link event reaches this handler and OpenDeeplinkPage filters it by route;
            // the returned task is started without being awaited, so the event handler stays
            // synchronous.
            this.eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Subscribe(navigationDetails => OpenDeeplinkPage(navigationDetails).FireAndForgetSafeAsync());
        }


        public ObservableCollection<MenuItemViewModel> MenuItems
        {
            get => menuItems;
            set => SetProperty(ref menuItems, value);
        }

        public ICommand OnItemTappedCommand
        {
            get => onItemTappedCommand;
            set => SetProperty(ref onItemTappedCommand, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // A new subscription is made on every navigation here. Each emission replaces
            // MenuItems wholesale, so nothing accumulates from earlier lists, and an error is only
            // logged and leaves the current list unchanged.
            contentService.MenuItems().Subscribe(RefreshMenuItems, OnRefreshMenuItemsError);
        }

        private void RefreshMenuItems(IList<MenuItem> menu)
        {
            // The settings entry always comes first, and its URL goes through the same route
            // lookup in NavigateToMenuItem as the fetched items.
            MenuItems = new ObservableCollection<MenuItemViewModel>
            {
                new MenuItemViewModel(NavigationService, Analytics, browserService, deeplinkService, OnItemTappedCommand, new MenuItem()
                {
                    Title = Strings.Settings,
                    Url = "galmelor://SettingsPage",
                    ItemType = MenuItemType.Link
                })
            };

            // Fetched items keep their order after the settings entry; an empty list gives a menu
            // holding only that entry.
            foreach (var n in menu)
                MenuItems.Add(new MenuItemViewModel(NavigationService, Analytics, browserService, deeplinkService, OnItemTappedCommand, n));
        }

        private void OnRefreshMenuItemsError(Exception ex)
        {
            Log.Error($"OnRefreshMenuItemsError: {ex}", ex);
        }

        private async Task OpenDeeplinkPage(NavigationDetails navigationDetails)
        {
            if (IsMenuDeeplink(navigationDetails))
            {
                await HandleDeeplink(navigationDetails);
            }
        }

        private async Task HandleDeeplink(NavigationDetails navigationDetails)
        {
            // Both back navigations are started together and awaited as a pair, clearing the tab's
            // stack and any modal page before the tab switch and item lookup.
            await Task.WhenAll(NavigationService.GoBackToRootAsync(),
                               NavigationService.GoBackAsync(useModalNavigation: true, animated: false));
            ActivateMenuTab();
            await OpenDeeplinkMenuItem(navigationDetails);
        }

        private async Task OpenDeeplinkMenuItem(NavigationDetails navigationDetails)
        {
            // A missing or non-numeric id, or an id the content service does not return an item
            // for, leaves the user on the menu tab with nothing opened.
            if (int.TryParse(navigationDetails.MenuItemId, out var menuId))
            {
                var menuItem = await contentService.GetMenuItem(menuId);
                if (menuItem != null)
                {
                    await NavigateToMenuItem(menuItem);
                }
            }
        }

        private void ActivateMenuTab()
        {
            if (!IsActive)
            {
                IsActive = true;
            }
        }

        private bool IsMenuDeeplink(NavigationDetails navigationDetails)
        {
            return navigationDetails.Route == "MenuPage";
        }

        private async Task NavigateToMenuItem(MenuItem item)
        {
            // The route lookup comes first; a null route means the link is not treated as an
            // in-app page. A found route is opened with "Menu" passed as the tracking breadcrumb.
            var route = deeplinkService.GetRouteFromMenuLink(item.Url);
            if (route != null)
            {
                await NavigationService.NavigateAsync(route, new NavigationParameters
                {
                    { "TrackingBreadcrumb", TrackingName }
                });
            }
            else if (!string.IsNullOrEmpty(item.Url))
            {
                // Reached only when no route matched and the URL is non-empty; an item with
                // neither does nothing.
                OpenUrl(item);
            }
        }

        private void OpenUrl(MenuItem item)
        {
            // The press is tracked before the browser opens, with the URL recorded under "Link".
            Analytics.TrackButtonPress("Link", ("Link", item.Url));

            if (IsExternalLink(item))
                browserService.OpenExternalUrl(item.Url);
            else
                browserService.OpenUrl(item.Url);
        }

        private bool IsExternalLink(MenuItem item)
        {
            // Same rule as MenuItemViewModel.IsExternalLink. Because OpenUrl is only reached with
            // a non-empty URL, the logo alone decides between the external and the regular browser
            // call here.
            return !string.IsNullOrEmpty(item.Logo) && !string.IsNullOrEmpty(item.Url);
        }
    }
}
