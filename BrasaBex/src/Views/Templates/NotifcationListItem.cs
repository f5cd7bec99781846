/*
 * A notification row built in code: a 60-point thumbnail on the left, and on the right a column
 * with the title, summary and formatted time, plus a small dot beside the title. Text and dot
 * visibility follow the bindable properties through bindings that use this control as source.
 * Image and Posted go through change callbacks instead, because their values are converted first.
 * The whole row carries one tap recognizer that forwards Command and CommandParameter.
 */
using System;
using System.Windows.Input;
using BrasaBex.Views.Controls;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// One notification row: thumbnail, title, summary and sent time, with a dot while unread; a
    /// tap runs Command with CommandParameter.
    /// </summary>
    public class NotifcationListItem : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(NotifcationListItem), null);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(NotifcationListItem), null);

        /// <summary>
        /// Kept as a string and turned into an ImageSource in OnImageChanged, rather than bound
        /// straight to the thumbnail.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(NotifcationListItem), null, propertyChanged: OnImageChanged);

        public static readonly BindableProperty IsUnreadProperty =
            BindableProperty.Create(nameof(IsUnread), typeof(bool), typeof(NotifcationListItem), false);

        /// <summary>
        /// The default of default(DateTime) means the callback does not run until a different time
        /// is assigned, so the time label stays empty while Posted is unset.
        /// </summary>
        public static readonly BindableProperty PostedProperty =
            BindableProperty.Create(nameof(Posted), typeof(DateTime), typeof(NotifcationListItem), default(DateTime), propertyChanged: OnPostedChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NotifcationListItem), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NotifcationListItem), null);

        /// <summary>
        /// Both are written by the static change callbacks, which is why they are kept as fields
        /// rather than left as locals in the constructor.
        /// </summary>
        private readonly ImageView thumbnail;
        private readonly Label postedLabel;

        public NotifcationListItem()
        {
            // Top-aligned so a tall text column does not push the thumbnail down; AspectFill crops
            // the image to fill the 60 by 60 square.
            thumbnail = new ImageView { Aspect = Aspect.AspectFill, WidthRequest = 60, HeightRequest = 60, VerticalOptions = LayoutOptions.Start };

            var unreadDot = new BoxView { Color = Color.White, CornerRadius = 4, WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center };
            // The dot's visibility follows IsUnread directly, so marking the item read hides the
            // dot without rebuilding the row.
            unreadDot.SetBinding(IsVisibleProperty, new Binding(nameof(IsUnread), source: this));

            // FillAndExpand lets the title take the row's remaining width beside the 8-point dot.
            // Titles wrap to at most two lines and summaries to three.
            var titleLabel = new Label { FontSize = 16, TextColor = Color.White, MaxLines = 2, HorizontalOptions = LayoutOptions.FillAndExpand };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoBlack");
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            var textLabel = new Label { FontSize = 14, TextColor = Color.White, Opacity = 0.8, MaxLines = 3 };
            textLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoRegular");
            textLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            postedLabel = new Label { FontSize = 12 };
            postedLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoRegular");
            postedLabel.SetDynamicResource(Label.TextColorProperty, "White60p");

            var texts = new StackLayout
            {
                Spacing = 4,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { unreadDot, titleLabel } },
                    textLabel,
                    postedLabel
                }
            };

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                Padding = new Thickness(10),
                Children = { thumbnail, texts }
            };
            // The row colour is looked up in the app's resources and follows later changes to that
            // resource.
            SetDynamicResource(BackgroundColorProperty, "DarkGrayTwo");

            var tap = new TapGestureRecognizer();
            // With no Command bound, a tap has no effect; CommandParameter is handed to the
            // command unchanged on each tap.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool IsUnread
        {
            get => (bool)GetValue(IsUnreadProperty);
            set => SetValue(IsUnreadProperty, value);
        }

        public DateTime Posted
        {
            get => (DateTime)GetValue(PostedProperty);
            set => SetValue(PostedProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Assigning a string uses ImageSource's implicit conversion: an absolute non-file URI
        /// becomes a URI source, and anything else becomes a file source.
        /// </summary>
        private static void OnImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NotifcationListItem)bindable).thumbnail.ImageSource = (string)newValue;
        }

        /// <summary>
        /// Sent times are UTC; they show in the phone's local time.
        /// </summary>
        private static void OnPostedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NotifcationListItem)bindable).postedLabel.Text = ((DateTime)newValue).ToLocalTime().ToString("g");
        }
    }
}
