// Stand-in for Prism.Forms (not served here): called on a page's view model by the navigation
// service — OnNavigatingTo before the page is shown, OnNavigatedTo after, OnNavigatedFrom on the
// page left.
namespace Prism.Navigation
{
    public interface INavigationAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);

        void OnNavigatedTo(NavigationParameters parameters);

        void OnNavigatingTo(NavigationParameters parameters);
    }
}
