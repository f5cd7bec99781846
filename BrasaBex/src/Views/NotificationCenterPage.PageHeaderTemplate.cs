/*
 * Builds the notification page's header as a two-row, two-column grid: the Concierge title across
 * the top, then an icon on the left beside body text on the right, with the styles and image
 * looked up as static resources by key.
 */
using System.Reactive.Concurrency;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Services;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views
{
    /// <summary>
    /// Page header of the notifications list: the Concierge heading, its icon and the body text.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationCenterPage : BaseHomePage
    {
        /// <summary>
        /// Each call creates a new grid and new controls; nothing is cached between calls.
        /// </summary>
        private object LoadPageHeaderTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(20, 0, 20, 30),
                ColumnSpacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            // The title row is fixed at 47 units, while the second row grows to fit the wrapped
            // body text.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(47) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The icon column is fixed at 55 units, and the star column takes whatever width is
            // left after the 20-unit side padding and the 15-unit column spacing.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleLabel = new Label
            {
                Style = (Style)FindStaticResource("MenuItem"),
                Text = Strings.Concierge,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            // The span lets the title start at the left edge and stretch across both the icon and
            // text columns.
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var messageImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = (ImageSource)FindStaticResource("ConciergeMessage"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(messageImage, 1);
            Grid.SetColumn(messageImage, 0);
            grid.Children.Add(messageImage);

            var bodyLabel = new Label
            {
                Style = (Style)FindStaticResource("BodyText"),
                Text = Strings.ConciergeDesk_BodyText
            };
            Grid.SetRow(bodyLabel, 1);
            Grid.SetColumn(bodyLabel, 1);
            grid.Children.Add(bodyLabel);

            return grid;
        }
    }
}
