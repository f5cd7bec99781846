using BrasaBex.Views.Controls;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    /// <summary>
    /// Page whose PageContent sits under the offline banner, which drops in over the top of the
    /// content when the connectivity alert fires.
    /// </summary>
    public class BasePage : ContentPage
    {
        public static readonly BindableProperty PageContentProperty =
            BindableProperty.Create(nameof(PageContent), typeof(View), typeof(BasePage), null, propertyChanged: OnPageContentChanged);

        private readonly Grid layout;

        public BasePage()
        {
            layout = new Grid { RowSpacing = 0 };
            layout.Children.Add(new MessageBannerView { VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.Red, HeightRequest = 40 });
            Content = layout;
        }

        public View PageContent
        {
            get => (View)GetValue(PageContentProperty);
            set => SetValue(PageContentProperty, value);
        }

        private static void OnPageContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (BasePage)bindable;
            if (oldValue is View oldView)
            {
                page.layout.Children.Remove(oldView);
            }

            if (newValue is View newView)
            {
                // Inserted first so the banner, added last, is drawn above it.
                page.layout.Children.Insert(0, newView);
            }
        }
    }
}
