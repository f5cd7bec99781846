// Stand-in for Prism.DryIoc (not served here): the application base. It builds the container,
// registers Prism's own services, lets the platform head and then the app register theirs (a
// later registration wins), and then runs OnInitialized.
using System.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer)
        {
            var containerExtension = new DryIocContainerExtension();
            Container = containerExtension;

            containerExtension.RegisterInstance<IContainerProvider>(containerExtension);
            containerExtension.RegisterInstance<IContainerRegistry>(containerExtension);
            containerExtension.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerExtension.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerExtension.RegisterSingleton<IDeviceService, DeviceService>();

            // Each page's view model gets its own page's service; this one serves anything else.
            NavigationService = new PageNavigationService(containerExtension, this, null);
            containerExtension.RegisterInstance(NavigationService);

            // A modal page the device's back closed.
            ModalPopped += (sender, e) => PageNavigationService.OnDevicePopped(e.Modal, MainPage?.Navigation.ModalStack.LastOrDefault() ?? MainPage);

            initializer?.RegisterTypes(containerExtension);
            RegisterTypes(containerExtension);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>
        /// The application's navigation service: absolute URIs replace MainPage, relative ones set
        /// the first MainPage and later push onto it.
        /// </summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
