/*
 * Builds a two-row grid in code. The auto-height header row is bound to the page's own Title and
 * Subtitle, and the star row holds whatever view PageContent has, which its change handler swaps
 * in and out. A red banner spans both rows and stays last among the grid's children, so it is
 * drawn on top. IsActive and the badge flags are plain bindable values here, with no change
 * handler.
 */
using BrasaBex.Views.Controls;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    /// <summary>
    /// Root page of a tab: a header with the page's title and subtitle above PageContent, under
    /// the offline banner. IsActive follows the view model (the tabbed page selects the tab when it
    /// turns true); the badge properties drive the tab's notification badge.
    /// </summary>
    public class BaseHomePage : ContentPage
    {
        /// <summary>
        /// The default is null, so no content row exists until PageContent is first set.
        /// </summary>
        public static readonly BindableProperty PageContentProperty =
            BindableProperty.Create(nameof(PageContent), typeof(View), typeof(BaseHomePage), null, propertyChanged: OnPageContentChanged);

        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(nameof(Subtitle), typeof(string), typeof(BaseHomePage), null);

        /// <summary>
        /// Defaults to false and has no change handler in this class.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(BaseHomePage), false);

        /// <summary>
        /// HasNotificationBadge and IsNotificationBadgeVisible are separate values, both defaulting
        /// to false, and nothing in this class keeps one in step with the other.
        /// </summary>
        public static readonly BindableProperty HasNotificationBadgeProperty =
            BindableProperty.Create(nameof(HasNotificationBadge), typeof(bool), typeof(BaseHomePage), false);

        public static readonly BindableProperty IsNotificationBadgeVisibleProperty =
            BindableProperty.Create(nameof(IsNotificationBadgeVisible), typeof(bool), typeof(BaseHomePage), false);

        /// <summary>
        /// The base constructor runs before a derived page's InitializeComponent, so this grid
        /// already exists whenever PageContent is set from XAML.
        /// </summary>
        private readonly Grid layout;

        public BaseHomePage()
        {
            BackgroundColor = Color.Black;

            var titleLabel = new Label { FontSize = 25, TextColor = Color.White };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoBlack");
            // The source is this page, not its BindingContext, so the header follows the page's
            // Title whatever view model is attached.
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            var subtitleLabel = new Label { FontSize = 14 };
            subtitleLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoRegular");
            // The font and colour are looked up by resource key at run time and follow later
            // changes to those resources.
            subtitleLabel.SetDynamicResource(Label.TextColorProperty, "White60p");
            subtitleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Subtitle), source: this));

            layout = new Grid { RowSpacing = 0 };
            // Row 0 sizes itself to the header, and row 1 takes the remaining height for
            // PageContent.
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var header = new StackLayout { Padding = new Thickness(20, 10, 20, 15), Spacing = 4, Children = { titleLabel, subtitleLabel } };
            layout.Children.Add(header, 0, 0);

            // With Start alignment, a height of 40 and a span over both rows, the banner overlays
            // the top of the page instead of taking a row of its own.
            var banner = new MessageBannerView { VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.Red, HeightRequest = 40 };
            Grid.SetRowSpan(banner, 2);
            layout.Children.Add(banner);

            Content = layout;
        }

        public View PageContent
        {
            get => (View)GetValue(PageContentProperty);
            set => SetValue(PageContentProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool HasNotificationBadge
        {
            get => (bool)GetValue(HasNotificationBadgeProperty);
            set => SetValue(HasNotificationBadgeProperty, value);
        }

        public bool IsNotificationBadgeVisible
        {
            get => (bool)GetValue(IsNotificationBadgeVisibleProperty);
            set => SetValue(IsNotificationBadgeVisibleProperty, value);
        }

        /// <summary>
        /// Runs each time PageContent changes to a different value; setting the same view again
        /// does not call it, because bindable properties skip equal values.
        /// </summary>
        private static void OnPageContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (BaseHomePage)bindable;
            if (oldValue is View oldView)
            {
                // Removing the old view first keeps at most one content view in the grid.
                page.layout.Children.Remove(oldView);
            }

            if (newValue is View newView)
            {
                // Row 1 is the star row below the header. Index 1 assumes the children are exactly
                // header then banner once the old view is removed, so any other child added to
                // this grid would shift the position.
                Grid.SetRow(newView, 1);
                // Inserted between the header and the banner, so the banner is drawn above it.
                page.layout.Children.Insert(1, newView);
            }
        }
    }
}
