// Stand-in for Prism.Forms (not served here): one per page, injected into that page's view model;
// names and URIs are resolved from that page ("Name", "A/B", "../Name", "app:///A/B", "?k=v&k=w").
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<INavigationResult> GoBackToRootAsync();
    }
}
