/*
 * Builds the cell that shows one row in the notification list. The cell is a swipeable view: the
 * bound notification item is its content, and a panel with View and Clear buttons is its actions
 * view. The item and the View button bind to the same command with the row itself as parameter, so
 * tapping the item and pressing View go to the same handler. Resources are looked up on the page
 * first and then on the application.
 */
using System.Windows.Input;
using BrasaBex.Views.Effects;
using BrasaBex.Views.Templates;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    public partial class NotificationCenterPage : BaseHomePage
    {
        private ViewCell LoadNotificationsListItemTemplate()
        {
            var actions = new Grid
            {
                Margin = new Thickness(10, 10, 20, 0)
            };
            // The corner radius is set through the effect's attached property, and the value must
            // be a double to match its type.
            actions.SetValue(RoundedCornersEffect.CornerRadiusProperty, 3d);
            actions.BackgroundColor = (Color)FindStaticResource("DarkGrayTwo");
            actions.HorizontalOptions = LayoutOptions.End;
            // The three columns add up to 84 + 1 + 84 = 169 units of width, and the 1-unit middle
            // column holds the black separator.
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(84) });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(84) });
            actions.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // The command paths are resolved against each row's binding context, not against the
            // page.
            var viewButton = CreateActionButton("View", "OnViewClickedCommand");
            Grid.SetRow(viewButton, 0);
            Grid.SetColumn(viewButton, 0);
            actions.Children.Add(viewButton);

            var separator = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Black
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 1);
            actions.Children.Add(separator);

            var clearButton = CreateActionButton("Clear", "OnClearClickedCommand");
            Grid.SetRow(clearButton, 0);
            Grid.SetColumn(clearButton, 2);
            actions.Children.Add(clearButton);

            var item = new NotifcationListItem();
            item.SetBinding(NotifcationListItem.TitleProperty, "Title");
            item.Margin = new Thickness(20, 10, 20, 0);
            item.SetBinding(NotifcationListItem.CommandProperty, "OnViewClickedCommand");
            // The "." path passes the whole row object as the command parameter.
            item.SetBinding(NotifcationListItem.CommandParameterProperty, ".");
            item.SetBinding(NotifcationListItem.ImageProperty, "Image");
            item.SetBinding(NotifcationListItem.IsUnreadProperty, "IsUnread");
            item.SetBinding(NotifcationListItem.PostedProperty, "Posted");
            item.SetBinding(NotifcationListItem.TextProperty, "Text");

            var swipeable = new SwipeableView
            {
                ActionsView = actions,
                ContentView = item
            };

            return new ViewCell { View = swipeable };
        }

        private Button CreateActionButton(string text, string commandPath)
        {
            var button = new Button
            {
                BackgroundColor = Color.Transparent
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            // The "." path hands the row object to whichever command the path selects.
            button.SetBinding(Button.CommandParameterProperty, ".");
            button.FontFamily = (string)FindStaticResource("RobotoRegular");
            button.FontSize = 14;
            button.HorizontalOptions = LayoutOptions.Fill;
            button.Text = text;
            button.TextColor = Color.White;
            button.VerticalOptions = LayoutOptions.Fill;
            return button;
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary is the fallback, and its indexer throws if the key is
            // missing there as well.
            return Application.Current.Resources[key];
        }
    }
}
