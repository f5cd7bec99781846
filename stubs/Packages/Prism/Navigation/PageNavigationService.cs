// Stand-in for Prism.Forms (not served here): the navigation service of one page (or, without a
// page, of the application). Pages and their view models are built through the container; view
// models hear INavigationAware, IActiveAware and IDestructible calls as pages come and go.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.DryIoc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        private const string AbsolutePrefix = "app:///";
        private const string PopSegment = "..";
        private const string CreateTabKey = "createTab";
        private const string SelectedTabKey = "selectedTab";

        private static readonly ConditionalWeakTable<Page, PageInfo> pageInfos = new ConditionalWeakTable<Page, PageInfo>();

        // Navigations of this service under way; a pop outside them is the device's back.
        private static int serviceNavigations;

        private readonly DryIocContainerExtension container;
        private readonly Application application;
        private readonly Page page;

        /// <param name="page">The page whose view model uses this service; null for the
        /// application's own service.</param>
        public PageNavigationService(DryIocContainerExtension container, Application application, Page page)
        {
            this.container = container;
            this.application = application;
            this.page = page;
        }

        /// <summary>
        /// "Name" pushes onto the page's NavigationPage (modally when it has none or when asked),
        /// "A/B" builds A holding B, each leading "../" first takes one page off the page's stack,
        /// "app:///A/B" replaces Application.MainPage. The query of a segment is added to the
        /// parameters its page receives; a TabbedPage takes its tabs from createTab ("Nav|Page" is
        /// a NavigationPage holding Page) and selects the one named by selectedTab.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                serviceNavigations++;
                var absolute = name.StartsWith(AbsolutePrefix, StringComparison.OrdinalIgnoreCase);
                var path = absolute ? name.Substring(AbsolutePrefix.Length) : name;
                var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
                var pops = absolute ? 0 : segments.TakeWhile(s => s == PopSegment).Count();
                segments.RemoveRange(0, pops);

                if (segments.Count == 0)
                {
                    throw new ArgumentException($"\"{name}\" names no page.", nameof(name));
                }

                var created = new List<(Page Page, NavigationParameters Parameters)>();
                var deferredModals = new List<Page>();
                var first = await BuildAsync(segments, parameters, created, deferredModals);

                Page covered;
                var removed = new List<Page>();
                if (absolute)
                {
                    covered = TopPage();
                    removed.AddRange(await PopAllModalsAsync());
                    if (application.MainPage != null)
                    {
                        removed.Add(application.MainPage);
                    }

                    application.MainPage = first;
                }
                else if (pops > 0)
                {
                    covered = await ReplaceTopAsync(pops, first, removed, useModalNavigation, animated);
                }
                else
                {
                    covered = await PlaceAsync(page, first, useModalNavigation, animated);
                }

                foreach (var modal in deferredModals)
                {
                    await application.MainPage.Navigation.PushModalAsync(modal, animated);
                }

                var leftParameters = parameters ?? new NavigationParameters();
                foreach (var viewModel in ViewModelsOf(Chain(covered)))
                {
                    (viewModel as INavigationAware)?.OnNavigatedFrom(leftParameters);
                }

                Destroy(removed);

                foreach (var (createdPage, pageParameters) in created)
                {
                    (ViewModelOf(createdPage) as INavigationAware)?.OnNavigatedTo(pageParameters);
                }

                return new NavigationResult(true);
            }
            catch (Exception)
            {
                return new NavigationResult(false);
            }
            finally
            {
                serviceNavigations--;
            }
        }

        /// <summary>
        /// Pops the page's NavigationPage, or the modal stack when asked, or when the page's stack
        /// holds only its root. The parameters reach OnNavigatedFrom of the page left and
        /// OnNavigatingTo/OnNavigatedTo of the page returned to and of the pages it shows (its
        /// NavigationPage's current page, its TabbedPage's selected tab, and so on).
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                serviceNavigations++;
                parameters = parameters ?? new NavigationParameters();
                var navigationPage = NavigationPageOf(page ?? Chain(TopPage()).LastOrDefault());
                var modal = useModalNavigation
                    ?? (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2);

                Page left;
                Page returnedTo;
                if (modal)
                {
                    if (application.MainPage == null || application.MainPage.Navigation.ModalStack.Count == 0)
                    {
                        throw new InvalidOperationException("There is no modal page to go back from.");
                    }

                    left = await application.MainPage.Navigation.PopModalAsync(animated);
                    returnedTo = TopPage();
                }
                else
                {
                    if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                    {
                        throw new InvalidOperationException("There is no page to go back to.");
                    }

                    left = await navigationPage.PopAsync(animated);
                    returnedTo = navigationPage.CurrentPage;
                }

                Returned(Chain(left), new[] { left }, returnedTo, parameters);
                return new NavigationResult(true);
            }
            catch (Exception)
            {
                return new NavigationResult(false);
            }
            finally
            {
                serviceNavigations--;
            }
        }

        /// <summary>
        /// Pops the page's NavigationPage down to its root; nothing happens when it is there already.
        /// </summary>
        public async Task<INavigationResult> GoBackToRootAsync()
        {
            try
            {
                serviceNavigations++;
                var navigationPage = NavigationPageOf(page ?? Chain(TopPage()).LastOrDefault());
                if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                {
                    return new NavigationResult(true);
                }

                var left = Chain(navigationPage.CurrentPage).ToList();
                var popped = navigationPage.Navigation.NavigationStack.Skip(1).ToList();
                await navigationPage.PopToRootAsync();

                Returned(left, popped, navigationPage.RootPage, new NavigationParameters());
                return new NavigationResult(true);
            }
            catch (Exception)
            {
                return new NavigationResult(false);
            }
            finally
            {
                serviceNavigations--;
            }
        }

        private static object ViewModelOf(Page page)
        {
            return page != null && pageInfos.TryGetValue(page, out var info) ? info.ViewModel : null;
        }

        private static IEnumerable<object> ViewModelsOf(IEnumerable<Page> pages)
        {
            return pages.Select(ViewModelOf).Where(vm => vm != null).ToList();
        }

        /// <summary>
        /// The page and the pages it shows: a NavigationPage's current page, a TabbedPage's
        /// selected tab, recursively.
        /// </summary>
        private static IEnumerable<Page> Chain(Page page)
        {
            while (page != null)
            {
                yield return page;
                page = page is NavigationPage navigationPage
                    ? navigationPage.CurrentPage
                    : (page as TabbedPage)?.CurrentPage;
            }
        }

        /// <summary>
        /// The page and every page it holds.
        /// </summary>
        private static IEnumerable<Page> Tree(Page page)
        {
            yield return page;

            var children = page is NavigationPage navigationPage
                ? navigationPage.Navigation.NavigationStack
                : (IEnumerable<Page>)(page as TabbedPage)?.Children ?? Array.Empty<Page>();

            foreach (var child in children.ToList())
            {
                foreach (var descendant in Tree(child))
                {
                    yield return descendant;
                }
            }
        }

        private static NavigationPage NavigationPageOf(Page page)
        {
            return page as NavigationPage ?? page?.Parent as NavigationPage;
        }

        private static void Destroy(IEnumerable<Page> pages)
        {
            foreach (var removedPage in pages.SelectMany(Tree).ToList())
            {
                (ViewModelOf(removedPage) as IDestructible)?.Destroy();
            }
        }

        private static string NameOf(Page page)
        {
            return page != null && pageInfos.TryGetValue(page, out var info) ? info.Name : page?.GetType().Name;
        }

        /// <summary>
        /// A page the device's back took off a stack (not this service): its view model hears
        /// OnNavigatedFrom and is destroyed, and the page returned to hears it was navigated to.
        /// </summary>
        internal static void OnDevicePopped(Page left, Page returnedTo)
        {
            if (serviceNavigations == 0)
            {
                Returned(Chain(left), new[] { left }, returnedTo, new NavigationParameters());
            }
        }

        private static void Returned(IEnumerable<Page> left, IEnumerable<Page> removed, Page returnedTo, NavigationParameters parameters)
        {
            foreach (var viewModel in ViewModelsOf(left))
            {
                (viewModel as INavigationAware)?.OnNavigatedFrom(parameters);
            }

            Destroy(removed);

            var arrived = ViewModelsOf(Chain(returnedTo));
            foreach (var viewModel in arrived)
            {
                (viewModel as INavigationAware)?.OnNavigatingTo(parameters);
            }

            foreach (var viewModel in arrived)
            {
                (viewModel as INavigationAware)?.OnNavigatedTo(parameters);
            }
        }

        /// <summary>
        /// The topmost modal page, else the main page.
        /// </summary>
        private Page TopPage()
        {
            var mainPage = application.MainPage;
            return mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
        }

        private async Task<List<Page>> PopAllModalsAsync()
        {
            var popped = new List<Page>();
            while (application.MainPage != null && application.MainPage.Navigation.ModalStack.Count > 0)
            {
                popped.Add(await application.MainPage.Navigation.PopModalAsync(false));
            }

            return popped;
        }

        /// <summary>
        /// Shows <paramref name="newPage"/> from <paramref name="from"/>: pushed onto its
        /// NavigationPage, else modally; from the application with no main page yet, it becomes
        /// the main page. Returns the page it covers.
        /// </summary>
        private async Task<Page> PlaceAsync(Page from, Page newPage, bool? useModalNavigation, bool animated)
        {
            if (from == null && application.MainPage == null)
            {
                application.MainPage = newPage;
                return null;
            }

            var navigationPage = from == null ? application.MainPage as NavigationPage : NavigationPageOf(from);
            if (useModalNavigation != true && navigationPage != null && !(newPage is NavigationPage))
            {
                var covered = navigationPage.CurrentPage;
                await navigationPage.PushAsync(newPage, animated);
                return covered;
            }

            var top = TopPage();
            await application.MainPage.Navigation.PushModalAsync(newPage, animated);
            return top;
        }

        /// <summary>
        /// Takes <paramref name="pops"/> pages off the page's stack (its NavigationPage, else the
        /// modal stack) and shows <paramref name="newPage"/> in their place; when every page of a
        /// NavigationPage goes, the new page becomes its root. Returns the page it covers.
        /// </summary>
        private async Task<Page> ReplaceTopAsync(int pops, Page newPage, List<Page> removed, bool? useModalNavigation, bool animated)
        {
            var navigationPage = page?.Parent as NavigationPage;
            if (navigationPage != null)
            {
                var stack = navigationPage.Navigation.NavigationStack.ToList();
                var index = stack.IndexOf(page);
                var count = Math.Min(pops, index + 1);
                removed.AddRange(stack.Skip(index + 1 - count).Take(count));

                var covered = navigationPage.CurrentPage;
                await navigationPage.PushAsync(newPage, animated);
                foreach (var removedPage in removed)
                {
                    navigationPage.Navigation.RemovePage(removedPage);
                }

                return covered;
            }

            var modalCovered = TopPage();
            for (var i = 0; i < pops && application.MainPage.Navigation.ModalStack.Count > 0; i++)
            {
                removed.Add(await application.MainPage.Navigation.PopModalAsync(false));
            }

            await PlaceAsync(Chain(TopPage()).LastOrDefault(), newPage, useModalNavigation, animated);
            return modalCovered;
        }

        /// <summary>
        /// Builds the pages of the segments (each with its view model, which hears OnNavigatingTo),
        /// each later one inside the one before: pushed onto it when it is a NavigationPage or is
        /// inside one, else queued to be shown modally once the first is in place.
        /// </summary>
        private async Task<Page> BuildAsync(IList<string> segments, NavigationParameters parameters, List<(Page, NavigationParameters)> created, List<Page> deferredModals)
        {
            Page first = null;
            Page previous = null;
            NavigationPage currentNavigationPage = null;

            foreach (var segment in segments)
            {
                var queryStart = segment.IndexOf('?');
                var pageName = queryStart < 0 ? segment : segment.Substring(0, queryStart);
                var pageParameters = new NavigationParameters(queryStart < 0 ? null : segment.Substring(queryStart + 1));
                foreach (var parameter in parameters ?? new NavigationParameters())
                {
                    pageParameters.Add(parameter.Key, parameter.Value);
                }

                var newPage = CreatePage(pageName, pageParameters, created);
                if (newPage is TabbedPage tabbedPage)
                {
                    await BuildTabsAsync(tabbedPage, pageParameters, created);
                }

                if (previous == null)
                {
                    first = newPage;
                }
                else if (previous is NavigationPage previousNavigationPage)
                {
                    await previousNavigationPage.PushAsync(newPage, false);
                    currentNavigationPage = previousNavigationPage;
                }
                else if (currentNavigationPage != null && !(newPage is NavigationPage))
                {
                    await currentNavigationPage.PushAsync(newPage, false);
                }
                else
                {
                    currentNavigationPage = null;
                    deferredModals.Add(newPage);
                }

                previous = newPage;
            }

            return first;
        }

        /// <summary>
        /// createTab=Nav|Page adds a Nav already holding Page as its root (MainPage looks at the
        /// root as each tab is added), showing the root's title and icon; createTab=Page adds
        /// Page. selectedTab (same forms, or just the root's name) selects a tab. Each tab root's
        /// IActiveAware view model is told whether its tab is the current one once the tabs are
        /// created, again after the selection, and on every change.
        /// </summary>
        private async Task BuildTabsAsync(TabbedPage tabbedPage, NavigationParameters parameters, List<(Page, NavigationParameters)> created)
        {
            foreach (var tab in parameters.GetValues<string>(CreateTabKey))
            {
                var names = tab.Split('|');
                var tabPage = CreatePage(names[0], parameters, created);
                if (names.Length > 1)
                {
                    if (!(tabPage is NavigationPage tabNavigationPage))
                    {
                        throw new InvalidOperationException($"createTab={tab}: {names[0]} is not a NavigationPage.");
                    }

                    var root = CreatePage(names[1], parameters, created);
                    await tabNavigationPage.PushAsync(root, false);

                    // The tab shows its root's title and icon, and follows them as they change.
                    tabNavigationPage.SetBinding(Page.TitleProperty, new Binding(nameof(Page.Title), source: root));
                    tabNavigationPage.SetBinding(Page.IconImageSourceProperty, new Binding(nameof(Page.IconImageSource), source: root));
                }

                tabbedPage.Children.Add(tabPage);
            }

            // The tabs hear IsActive once as they are created, then again once one is selected.
            UpdateActiveTabs(tabbedPage);

            foreach (var tab in parameters.GetValues<string>(SelectedTabKey))
            {
                var names = tab.Split('|');
                var selected = tabbedPage.Children.FirstOrDefault(child => names.Length > 1
                    ? NameOf(child) == names[0] && NameOf((child as NavigationPage)?.RootPage) == names[1]
                    : NameOf(child) == names[0] || NameOf((child as NavigationPage)?.RootPage) == names[0]);

                tabbedPage.CurrentPage = selected
                    ?? throw new InvalidOperationException($"selectedTab={tab}: no such tab.");
            }

            UpdateActiveTabs(tabbedPage);
            tabbedPage.CurrentPageChanged += (sender, e) => UpdateActiveTabs(tabbedPage);
        }

        private static void UpdateActiveTabs(TabbedPage tabbedPage)
        {
            foreach (var tab in tabbedPage.Children.ToList())
            {
                var root = (tab as NavigationPage)?.RootPage ?? tab;
                if (ViewModelOf(root) is IActiveAware activeAware)
                {
                    activeAware.IsActive = tab == tabbedPage.CurrentPage;
                }
            }
        }

        /// <summary>
        /// The registered page, built through the container, with its view model (explicit, else
        /// Views.XPage -> ViewModels.XViewModel in the view's assembly, if that exists) as its
        /// BindingContext, given this page's own navigation service; the view model then hears
        /// OnNavigatingTo.
        /// </summary>
        private Page CreatePage(string name, NavigationParameters parameters, List<(Page, NavigationParameters)> created)
        {
            if (!container.TryGetPage(name, out var viewType, out var viewModelType))
            {
                throw new InvalidOperationException($"No page is registered for navigation as \"{name}\".");
            }

            var newPage = (Page)container.Resolve(viewType);
            if (newPage is NavigationPage navigationPage)
            {
                navigationPage.Popped += (sender, e) => OnDevicePopped(e.Page, navigationPage.CurrentPage);
            }

            viewModelType = viewModelType ?? ConventionViewModelType(viewType);

            object viewModel = null;
            if (viewModelType != null)
            {
                viewModel = container.Instance.Resolve(viewModelType, new object[]
                {
                    new PageNavigationService(container, application, newPage)
                });
                newPage.BindingContext = viewModel;
            }

            pageInfos.AddOrUpdate(newPage, new PageInfo(name, viewModel));
            created.Add((newPage, parameters));
            (viewModel as INavigationAware)?.OnNavigatingTo(parameters);
            return newPage;
        }

        private static Type ConventionViewModelType(Type viewType)
        {
            var fullName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            fullName = fullName.EndsWith("Page") ? fullName.Substring(0, fullName.Length - 4) : fullName;
            return viewType.Assembly.GetType(fullName + "ViewModel");
        }

        private sealed class PageInfo
        {
            public PageInfo(string name, object viewModel)
            {
                Name = name;
                ViewModel = viewModel;
            }

            public string Name { get; }

            public object ViewModel { get; }
        }
    }
}
