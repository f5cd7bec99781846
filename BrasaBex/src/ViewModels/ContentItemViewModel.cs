/*
 * Backs one tile in a content list. A tile is either a child category or a content item inside a
 * category, and it exposes a title, a subtitle, rotating background images and a tap command. The
 * two constructors set the mode: the item constructor copies the display fields from the item's
 * ListView data, while the category constructor goes through the Category setter, which copies
 * them from the category. A tap opens the category's launch URL externally when the category is
 * shown as a web page. Otherwise it opens the item's details modally when an item is set, or else
 * pushes a content list for the category, passing on the breadcrumb received at construction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Common;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Mvvm;
using Prism.Navigation;

namespace BrasaBex.ViewModels
{
    public class ContentItemViewModel : BindableBase
    {
        private readonly INavigationService navigationService;
        private readonly IBrowserService browserService;
        private readonly string previousTrackingBreadcrumb;
        private Category category;
        private ContentItem contentItem;
        private string title;
        private string subtitle;
        private IList<string> images;
        private double timeToChangeImage;

        public ContentItemViewModel(INavigationService navigationService, Category category, ContentItem contentItem, double timeToChangeImage, IBrowserService browserService, string previousTrackingBreadcrumb)
        {
            this.navigationService = navigationService;
            OnTapCommand = new AsyncCommand(OnTap);
            this.category = category;
            this.contentItem = contentItem;
            this.browserService = browserService;
            this.previousTrackingBreadcrumb = previousTrackingBreadcrumb;
            // The display fields come from the item, not the category; the category is kept only
            // for tap routing and navigation parameters.
            Title = contentItem.ListView.Title;
            Subtitle = contentItem.ListView.Subtitle;
            Images = contentItem.ListView.Backgrounds;
            TimeToChangeImage = timeToChangeImage;
        }

        public ContentItemViewModel(INavigationService navigationService, Category category, double timeToChangeImage, IBrowserService browserService, string previousTrackingBreadcrumb)
        {
            this.navigationService = navigationService;
            this.browserService = browserService;
            this.previousTrackingBreadcrumb = previousTrackingBreadcrumb;
            OnTapCommand = new AsyncCommand(OnTap);
            // Assigns through the property so that its setter fills Title, Subtitle and Images
            // from the category.
            Category = category;
            // A null item makes OnTap route to the category list or to the launch URL instead of
            // the details page.
            contentItem = null;
            TimeToChangeImage = timeToChangeImage;
        }

        public ICommand OnTapCommand { get; private set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public Category Category
        {
            get => category;
            // Setting a category always overwrites Title, Subtitle and Images, so assigning it on
            // an item tile would replace the item's display fields.
            set
            {
                SetProperty(ref category, value);
                Title = category.Title;
                Subtitle = category.Subtitle;
                Images = category.Backgrounds;
            }
        }

        public ContentItem ContentItem
        {
            get => contentItem;
            set => SetProperty(ref contentItem, value);
        }

        public string Subtitle
        {
            get => subtitle;
            set => SetProperty(ref subtitle, value);
        }

        public IList<string> Images
        {
            get => images;
            set => SetProperty(ref images, value);
        }

        public double TimeToChangeImage
        {
            get => timeToChangeImage;
            set => SetProperty(ref timeToChangeImage, value);
        }

        public override int GetHashCode()
        {
            // Tiles for categories with the same Id hash alike; with no Category the default
            // object hash is used.
            return Category?.Id.GetHashCode() ?? base.GetHashCode();
        }

        private Task OnTap()
        {
            // The web page check runs first, so a category with a launch URL opens externally even
            // when an item is set; an empty or null URL falls through to normal navigation.
            if (category.DisplayChildAs == DisplayView.WebPage && !string.IsNullOrEmpty(category.LaunchUrl))
            {
                NavigateDirectlyToUrl();
                return Task.CompletedTask;
            }
            if (contentItem != null)
            {
                return NavigateToDetails();
            }

            var navigationParameters = new NavigationParameters
            {
                { "Category", category },
                { "TrackingBreadcrumb", previousTrackingBreadcrumb }
            };
            return navigationService.NavigateAsync("ContentListPage", navigationParameters);
        }

        private Task NavigateToDetails()
        {
            var navigationParameters = new NavigationParameters
            {
                { "ContentItem", contentItem },
                { "Category", category },
                { "TrackingBreadcrumb", previousTrackingBreadcrumb }
            };

            // Details open modally with animation, while the category list uses the default
            // navigation.
            return navigationService.NavigateAsync("DetailsPage", navigationParameters, useModalNavigation: true, animated: true);
        }

        private void NavigateDirectlyToUrl()
        {
            browserService.OpenExternalUrl(category.LaunchUrl);
        }
    }
}
