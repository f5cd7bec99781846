/*
 * Builds, in code, the header cell of the notification centre list: a black stack holding a chat
 * button and a row with the list heading and a new-notifications counter. The cell has no view
 * model of its own. Each binding uses the element named "thisPage" as its source and reads through
 * that element's BindingContext. The parents array must be filled before LoadDataTemplate runs,
 * because the name and resource lookups search it in order and resources then fall back to the
 * application's.
 */
namespace BrasaBex.Views {
    public partial class NotificationCenterPage : global::BrasaBex.Views.BaseHomePage {

        private sealed class StickyHeaderTemplate {
            /// <summary>
            /// Searched front to back by both lookups, so nearer elements should come first; a null
            /// array throws on the first lookup.
            /// </summary>
            internal object[] parents;

            internal object LoadDataTemplate() {
                // Null when no parent's name scope has this name.
                var page = FindByName("thisPage");

                var cell = new global::Xamarin.Forms.ViewCell {Height = 120d};

                var chatLayout = new global::Xamarin.Forms.StackLayout {Padding = new global::Xamarin.Forms.Thickness(20.0, 0.0, 20.0, 5.0), BackgroundColor = global::Xamarin.Forms.Color.Black, Spacing = 0.0, VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand};

                var chatButton = new global::Xamarin.Forms.Button {HeightRequest = 55d, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, Style = (global::Xamarin.Forms.Style)FindResource("ChatButton"), VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand};
                // The path starts at BindingContext because the source is the page, not its view
                // model, so a replaced view model updates the button.
                chatButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.StartChatCommand", source: page));
                chatButton.SetBinding(global::Xamarin.Forms.Button.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.OpenChatButtonTitle", source: page));
                chatLayout.Children.Add(chatButton);

                var listHeaderLayout = new global::Xamarin.Forms.FlexLayout {Margin = new global::Xamarin.Forms.Thickness(0.0, 30.0, 0.0, 0.0), AlignItems = global::Xamarin.Forms.FlexAlignItems.End, Direction = global::Xamarin.Forms.FlexDirection.Row, JustifyContent = global::Xamarin.Forms.FlexJustify.SpaceBetween};

                // The heading is a static string read once when the cell is built, not bound.
                var listHeaderLabel = new global::Xamarin.Forms.Label {Style = (global::Xamarin.Forms.Style)FindResource("MenuItem"), Text = global::BrasaBex.Common.Strings.ConciergeDesk_ListHeader, VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand};
                listHeaderLayout.Children.Add(listHeaderLabel);

                var newNotificationsCounterLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0.0, 0.0, 0.0, 3.0)};
                // Visible only when the IsNotZero converter accepts NotificationsCount, while the
                // text comes separately from NewNotificationsTitle.
                newNotificationsCounterLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("BindingContext.NotificationsCount", converter: (global::Xamarin.Forms.IValueConverter)FindResource("IsNotZero"), source: page));
                newNotificationsCounterLabel.Style = (global::Xamarin.Forms.Style)FindResource("NewNotificationCounter");
                newNotificationsCounterLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("BindingContext.NewNotificationsTitle", source: page));
                newNotificationsCounterLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                listHeaderLayout.Children.Add(newNotificationsCounterLabel);

                chatLayout.Children.Add(listHeaderLayout);
                cell.View = chatLayout;

                return cell;
            }

            /// <summary>
            /// Returns the first match in parents order, checking only BindableObjects that have a
            /// name scope, and returns null when none matches.
            /// </summary>
            private object FindByName(string name) {
                foreach (var parent in parents) {
                    if (parent is global::Xamarin.Forms.BindableObject bindable) {
                        var scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(bindable);
                        var found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// Checks each VisualElement's own Resources in parents order, but not their ancestors,
            /// then the application's resources, and returns null when no level has the key. A
            /// missing style key therefore casts to a null Style.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parents) {
                    if (parent is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // Application.Current may be null, and then the lookup ends with null.
                var application = global::Xamarin.Forms.Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
