// Stand-in for Prism.Forms (not served here): registrations made by the platform head and the app.
// A later registration of the same service (and name) replaces the earlier one.
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry Register<TFrom, TTo>(string name) where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>
        /// Makes the page reachable by its type's name; its view model is found by convention,
        /// Views.XPage -> ViewModels.XViewModel in the view's assembly.
        /// </summary>
        IContainerRegistry RegisterForNavigation<TView>() where TView : Page;

        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name) where TView : Page;
    }
}
