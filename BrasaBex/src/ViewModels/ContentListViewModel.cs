/*
 * Drives a page listing the children of one category, received as the "Category" navigation
 * parameter. Depending on the category's SelectChildFrom, it subscribes either to the next items
 * or to the next categories from the content service. Each result replaces Content with fresh
 * ContentItemViewModel tiles. Grid layout is decided only in the categories branch. Every tile
 * gets the image rotation time from settings and this page's TrackingName as its breadcrumb.
 * Screen tracking is done by hand once the breadcrumb has been extended with the category title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public class ContentListViewModel : ViewModelBase
    {
        private readonly IContentService contentService;
        private readonly ISettingsService settingsService;
        private readonly IBrowserService browserService;
        private ObservableCollection<ContentItemViewModel> content;
        private Category parent;
        private bool displayAsGrid;

        public ContentListViewModel(IContentService contentService, INavigationService navigationService, IConnectivityService connectivityService, ISettingsService settingsService, IAnalytics analytics, IBrowserService browserService) : base(navigationService, connectivityService, analytics)
        {
            this.contentService = contentService;
            this.settingsService = settingsService;
            this.browserService = browserService;
            CallCommand = new Command(CallBookingSupport);
            // The screen is tracked explicitly in OnNavigatingTo through TrackScreen, after the
            // category and breadcrumb are known.
            HasManualAnalyticsTracking = true;
        }

        public ICommand CallCommand { get; private set; }

        public ObservableCollection<ContentItemViewModel> Content
        {
            get => content;
            set => SetProperty(ref content, value);
        }

        public bool DisplayAsGrid
        {
            get => displayAsGrid;
            set => SetProperty(ref displayAsGrid, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Without a Category parameter nothing loads and Content stays as it was.
            if (parameters.TryGetValue<Category>("Category", out var category))
            {
                parent = category;
                Title = parent.Title;
                if (parent.SelectChildFrom == SelectType.Items)
                {
                    // The items branch does not touch DisplayAsGrid, so it keeps its previous
                    // value, which is false on a new instance.
                    contentService.NextItems(parent).Subscribe(RefreshItemContent, OnContentRefreshError);
                }
                else
                {
                    DisplayAsGrid = parent.DisplayChildAs == DisplayView.Grid;
                    contentService.NextCategories(parent).Subscribe(RefreshCategoriesContent, OnContentRefreshError);
                }

                // Extends the previous page's breadcrumb with this category's title.
                var previousBreadcrumb = parameters["TrackingBreadcrumb"] as string;
                // The as-cast yields null when the breadcrumb value is not a string.
                UpdateTrackingNameWithBreadcrumbs(new[] { previousBreadcrumb, parent.Title});
                TrackScreen(("Title", parent.Title), ("CategoryId", parent.Id));
            }
        }

        private void RefreshCategoriesContent(System.Collections.Generic.IList<Category> categories)
        {
            // Each result replaces the whole collection instead of adding to it; TrackingName is
            // read at the moment each tile is built.
            Content = new ObservableCollection<ContentItemViewModel>(categories.Select(category => new ContentItemViewModel(NavigationService, category, TimeToChangeImage(), browserService, TrackingName)));
        }

        private void RefreshItemContent(System.Collections.Generic.IList<ContentItem> items)
        {
            Content = new ObservableCollection<ContentItemViewModel>(items.Select(item => new ContentItemViewModel(NavigationService, parent, item, TimeToChangeImage(), browserService, TrackingName)));
        }

        private void OnContentRefreshError(Exception ex)
        {
            // Errors are only logged, and the previously shown Content stays.
            Log.Debug($"Content refresh error {ex}");
        }

        private double TimeToChangeImage()
        {
            // Falls back to 1440 minutes, one day, when the setting is absent, the same as
            // MultiImageView's default TimeToChange, which it interprets as minutes.
            return (double)(settingsService.Get(Settings.TimeToChangeImage) ?? 1440.0);
        }
    }
}
