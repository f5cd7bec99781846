/*
 * Wraps one MenuItem for binding, exposing its title, style and logo and deriving flags from
 * whether the logo and URL are empty. The tap command is passed in by whoever creates the item, so
 * tap handling lives in that parent view model rather than here.
 */
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Mvvm;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
    public class MenuItemViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private readonly IAnalytics analytics;
        private readonly IBrowserService browserService;
        private readonly IDeeplinkService deeplinkService;

        public MenuItemViewModel(INavigationService navigationService, IAnalytics analytics, IBrowserService browserService, IDeeplinkService deeplinkService, ICommand onTapCommand, MenuItem menuItem)
        {
            this.navigationService = navigationService;
            this.analytics = analytics;
            this.browserService = browserService;
            this.deeplinkService = deeplinkService;
            Item = menuItem;
            OnTapCommand = onTapCommand;
        }

        public ICommand OnTapCommand { get; set; }

        public string Title => Item.Title;
        public MenuItemStyle Style => Item.Style;
        public string Icon => Item.Logo;
        public bool HasIcon => !string.IsNullOrEmpty(Item.Logo);
        public MenuItem Item { get; }
        public bool HasTapAction => !string.IsNullOrEmpty(Item.Url);
        /// <summary>
        /// True only when both a logo and a URL are present; an item with a URL but no logo is
        /// tappable yet not external. The same rule decides between the two browser calls in
        /// MenuViewModel.
        /// </summary>
        public bool IsExternalLink => HasIcon && HasTapAction;
    }
}
