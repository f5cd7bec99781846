/*
 * A tabbed root page that keeps the selected tab in step with its pages and drives back navigation
 * between tabs. A tab is selected when its home page sets IsActive, and each selection is reported
 * to the current-page service. On Android, every shown tab is recorded so the back button can
 * return to earlier tabs. Reselecting a tab returns it to its root, after asking the view model
 * first when it requires confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaBex.Common;
using BrasaBex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BrasaBex.ViewModels.ViewModelBase;

namespace BrasaBex.Views
{
    public partial class MainPage : TabbedPage
    {
        /// <summary>
        /// Tab visit history with the newest tab on top. It is filled only on Android.
        /// </summary>
        private readonly Stack<Page> tabStack;

        /// <summary>
        /// These casts assume every tab is a NavigationBarPage. Any other tab page makes the
        /// property access throw.
        /// </summary>
        private BaseHomePage CurrentBaseHomePage => (CurrentPage as NavigationBarPage).CurrentPage as BaseHomePage;

        private ViewModels.ViewModelBase CurrentViewModel => (CurrentPage as NavigationBarPage).CurrentPage.BindingContext as ViewModels.ViewModelBase;

        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            tabStack = new Stack<Page>();
        }

        /// <summary>
        /// Because the method is async void, exceptions are caught and logged here, since no caller
        /// can observe them.
        /// </summary>
        public async void OnCurrentPageReselected()
        {
            try
            {
                // A view model that implements IConfirmNavigateBack can veto the reset. If
                // CanGoBack returns false, the tab keeps its stack.
                if (CurrentViewModel is IConfirmNavigateBack confirmingViewModel)
                {
                    if (await confirmingViewModel.CanGoBack())
                    {
                        await CurrentViewModel?.NavigateBackToRootAsync();
                    }
                }
                else
                {
                    await CurrentViewModel?.NavigateBackToRootAsync();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            // The handler is attached only if a BaseHomePage is already showing when the tab is
            // added.
            if ((child as NavigationBarPage)?.CurrentPage is BaseHomePage pageChild)
            {
                pageChild.PropertyChanged += OnChildPagePropertyChanged;
            }
        }

        private void OnChildPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // React only when IsActive turns true on a page whose tab is not already current.
            if (e.PropertyName == BaseHomePage.IsActiveProperty.PropertyName
                && (sender as BaseHomePage).IsActive
                && CurrentBaseHomePage != sender)
            {
                Page targetPage = Children.FirstOrDefault(page => (page as NavigationBarPage).RootPage == sender);
                CurrentPage = targetPage;
            }
        }

        protected override void OnCurrentPageChanged()
        {
            Page currentRootPage = (CurrentPage as NavigationBarPage).RootPage;

            ICurrentPageService service = App.Resolve<ICurrentPageService>();
            if (service != null)
            {
                if (currentRootPage is HomePage)
                {
                    service.SetCurrentPage(CurrentPageDescription.Home);
                }
                else if (currentRootPage is NotificationCenterPage)
                {
                    service.SetCurrentPage(CurrentPageDescription.NotificationCenter);
                }
                else if (currentRootPage is SettingsPage)
                {
                    service.SetCurrentPage(CurrentPageDescription.Settings);
                }
            }

            // Setting CurrentPage from the back handler also lands here and pushes that tab again.
            if (Device.RuntimePlatform == Device.Android && CurrentPage != null)
            {
                tabStack.Push(CurrentPage);
            }

            base.OnCurrentPageChanged();
        }

        protected override bool OnBackButtonPressed()
        {
            // The tab's own navigation handles back first.
            if (base.CurrentPage.SendBackButtonPressed())
            {
                return true;
            }

            // The top entry is the tab currently shown.
            if (tabStack.Any()) //Pop the last tab in the stack as it was the last page shown
            {
                tabStack.Pop();
            }

            if (tabStack.Any()) //See if there is anything left after removing the last tab
            {
                // With the stack [Home, Settings], back pops Settings, pops Home and selects it,
                // which pushes Home again. The next back press empties the stack and returns
                // false.
                CurrentPage = tabStack.Pop();
                return true;
            }

            return false;
        }
    }
}
