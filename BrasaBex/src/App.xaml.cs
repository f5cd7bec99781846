/*
 * Sets up the Prism application on DryIoc. RegisterTypes fills the container with pages, Akavache
 * caches, Refit API clients and services. OnInitialized then starts logging, push, profile
 * migration and app-usage counting, and goes to the tabbed main pages or the welcome page
 * depending on whether a profile exists. A signed-up start also opens a session and starts chat,
 * and OnResume asks the content service to refresh. Resolve lets code outside the container reach
 * registered services.
 */
using System;
using Akavache;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Repository;
using BrasaBex.Repository.Local;
using BrasaBex.Services;
using BrasaBex.Services.Loading;
using BrasaBex.Services.Wrappers;
using BrasaBex.ViewModels;
using BrasaBex.Views;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Refit;

namespace BrasaBex
{
    public partial class App : PrismApplication
    {
        private const string MainTabsRoute = "app:///NavigationBarPage/MainPage?createTab=NavigationBarPage|HomePage&createTab=NavigationBarPage|NotificationCenterPage&createTab=NavigationBarPage|MenuPage&selectedTab=NavigationBarPage|HomePage&selectedTab=HomePage";
        /// <summary>
        /// Also absolute, so the welcome page replaces any existing stack.
        /// </summary>
        private const string WelcomeRoute = "app:///NavigationBarPage/WelcomePage";
        /// <summary>
        /// Used only when BRASABEX_API_URL is not set in the process environment.
        /// </summary>
        private const string DefaultApiUrl = "https://api.brasabex.example/";

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// The registered T, or default when the app is not running or T cannot be resolved.
        /// </summary>
        public static T Resolve<T>()
        {
            try
            {
                // Outside a running App, Current is not an App, and default is returned without
                // touching any container.
                return Current is App app ? app.Container.Resolve<T>() : default;
            }
            catch (Exception)
            {
                // Any resolution error is swallowed, so callers asking for a reference type must
                // handle null.
                return default;
            }
        }

        /// <summary>
        /// Declared async void to match Prism's void override; the steps run in order, so profile
        /// migration finishes before the profile check.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            Log.Initialize(new AppCenterLoggingService());

            // Created now so that it hears push tokens and tapped notifications from the start.
            var pushNotificationsService = Container.Resolve<IPushNotificationsService>();
            // Migrates profile data before HasUserDetails reads it below.
            Container.Resolve<IUserProfileRepository>().MigrateData();
            Container.Resolve<IRateService>().RegisterAppUsage();

            // Decides both the onboarding flag and which route is taken.
            var isSignedUp = Container.Resolve<IUserProfileService>().HasUserDetails();
            // A run that starts without a profile is the onboarding session.
            await Container.Resolve<ISettingsService>().Set("IsOnboardingSession", !isSignedUp);

            if (isSignedUp)
            {
                await NavigationService.NavigateAsync(MainTabsRoute);
                // Not awaited, so the session request does not hold up start-up; the current push
                // token goes with it.
                Container.Resolve<ISessionService>().OpenSession(SessionCallSource.AppStart, pushNotificationsService.GetPushNotificationToken()).FireAndForgetSafeAsync();
                // Chat is started only for a signed-up user, and the welcome path leaves it off.
                Container.Resolve<IChatService>().Initialize();
            }
            else
            {
                await NavigationService.NavigateAsync(WelcomeRoute);
            }
        }

        /// <summary>
        /// Back in the app, content is fetched again once its refresh time has passed.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Not awaited, so resume returns at once; the refresh is tagged with the OpenApp
            // source.
            Container.Resolve<IContentService>().RefreshContentAsync(SessionCallSource.OpenApp).FireAndForgetSafeAsync();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Pages, by the names the app navigates to.
            containerRegistry.RegisterForNavigation<NavigationBarPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<WelcomePage>();
            containerRegistry.RegisterForNavigation<SignUpPage>();
            containerRegistry.RegisterForNavigation<NotificationPermissionSoftAskPage>();
            containerRegistry.RegisterForNavigation<LocationPermissionSoftAskPage>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<NotificationCenterPage>();
            containerRegistry.RegisterForNavigation<MenuPage>();
            containerRegistry.RegisterForNavigation<ContentListPage>();
            containerRegistry.RegisterForNavigation<DetailsPage>();
            containerRegistry.RegisterForNavigation<FullScreenVideoPage>();
            // Paired explicitly with FullScreenVideoViewModel and named AndroidFullScreenVideoPage
            // for navigation.
            containerRegistry.RegisterForNavigation<AndroidFullScreenVideoPage, FullScreenVideoViewModel>(nameof(AndroidFullScreenVideoPage));
            containerRegistry.RegisterForNavigation<NotificationDetailPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<ProfileSettingsPage>();
            containerRegistry.RegisterForNavigation<LicensesPage>();

            // Storage and API clients.
            containerRegistry.RegisterInstance<IBlobCache>(BlobCache.LocalMachine);
            // The secure cache is registered under its own interface type, so encrypted storage is
            // requested separately from the local machine cache.
            containerRegistry.RegisterInstance<ISecureBlobCache>(BlobCache.Secure);
            // Every API client shares this base URL, and the environment variable overrides the
            // default.
            var apiUrl = System.Environment.GetEnvironmentVariable("BRASABEX_API_URL") ?? DefaultApiUrl;
            // Newtonsoft.Json serialises request and response bodies for all four clients.
            var refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());
            // RestService.For builds each client once, and that one instance is handed out on
            // every resolve.
            containerRegistry.RegisterInstance(RestService.For<IDeviceApi>(apiUrl, refitSettings));
            containerRegistry.RegisterInstance(RestService.For<IContentApi>(apiUrl, refitSettings));
            containerRegistry.RegisterInstance(RestService.For<INotificationApi>(apiUrl, refitSettings));
            containerRegistry.RegisterInstance(RestService.For<IProfileApi>(apiUrl, refitSettings));

            // Services holding shared state are single instances.
            containerRegistry.RegisterSingleton<IAnalytics, AnalyticsService>();
            // AnalyticsService looks up its provider in its constructor, so as a singleton that
            // lookup happens once.
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<IConnectivityService, ConnectivityService>();
            containerRegistry.RegisterSingleton<ILoadingService, LoadingService>();
            containerRegistry.RegisterSingleton<IProfileSettingsService, ProfileSettingsService>();
            // Must stay a singleton, because the instance created early in OnInitialized is the
            // one every later resolve receives.
            containerRegistry.RegisterSingleton<IPushNotificationsService, PushNotificationsService>();
            containerRegistry.RegisterSingleton<IContentService, ContentService>();
            containerRegistry.RegisterSingleton<ICurrentPageService, CurrentPageService>();
            containerRegistry.RegisterSingleton<IMapperContainer, MapperContainer>();
            containerRegistry.RegisterSingleton<ISessionService, SessionService>();
            containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
            // Register creates a new instance on each resolve, unlike the singletons above.
            containerRegistry.Register<IUserProfileRepository, UserProfileRepository>();
            containerRegistry.Register<IUserProfileService, UserProfileService>();
            containerRegistry.Register<IDeeplinkService, DeeplinkService>();
            containerRegistry.Register<ILocationService, LocationService>();
            containerRegistry.Register<ILicensesService, LicensesService>();
            containerRegistry.Register<ICountryService, CountryService>();
            containerRegistry.Register<IContentRefreshTimerService, ContentRefreshTimerService>();
            containerRegistry.Register<IDateTimeWrapper, DateTimeWrapper>();
            containerRegistry.Register<IUpdateThisAppService, UpdateThisAppService>();
            containerRegistry.Register<IXamarinEssentialsWrapper, XamarinEssentialsWrapper>();
        }
    }
}
