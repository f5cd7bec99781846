/*
 * A tile built from a three-layer grid: a plain placeholder image at the bottom, a multi-image
 * background above it, and a text column on top. Every visual setting except the image-change
 * interval is bound to this control's own properties, with defaults of 25 and 12 for the title and
 * subtitle font sizes and 4 for the gap between them. The interval is read from the tile's
 * BindingContext instead, so it depends on the item the tile is given. One tap recognizer forwards
 * Command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BrasaBex.Views.Controls;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// A tappable tile: one of its background images (placeholder underneath until it loads) with
    /// the title and subtitle at the bottom left.
    /// </summary>
    public class TileView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(TileView), null);

        public static readonly BindableProperty SubTitleProperty =
            BindableProperty.Create(nameof(SubTitle), typeof(string), typeof(TileView), null);

        /// <summary>
        /// Defaults to white to match the title; only the subtitle's colour can be changed, and the
        /// title stays white.
        /// </summary>
        public static readonly BindableProperty SubtitleColorProperty =
            BindableProperty.Create(nameof(SubtitleColor), typeof(Color), typeof(TileView), Color.White);

        /// <summary>
        /// Handed unchanged to the background view; the tile itself never reads the list.
        /// </summary>
        public static readonly BindableProperty BackgroundsProperty =
            BindableProperty.Create(nameof(Backgrounds), typeof(IList<string>), typeof(TileView), null);

        public static readonly BindableProperty PlaceholderImageProperty =
            BindableProperty.Create(nameof(PlaceholderImage), typeof(ImageSource), typeof(TileView), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TileView), null);

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(TileView), 25d);

        public static readonly BindableProperty SubtitleFontSizeProperty =
            BindableProperty.Create(nameof(SubtitleFontSize), typeof(double), typeof(TileView), 12d);

        public static readonly BindableProperty TitleSubtitleSpacingProperty =
            BindableProperty.Create(nameof(TitleSubtitleSpacing), typeof(double), typeof(TileView), 4d);

        public TileView()
        {
            // Both images use AspectFill, cropping to fill the tile instead of letterboxing, so
            // the two layers cover the same area.
            var placeholder = new Image { Aspect = Aspect.AspectFill };
            placeholder.SetBinding(Image.SourceProperty, new Binding(nameof(PlaceholderImage), source: this));

            var background = new MultiImageView { Aspect = Aspect.AspectFill };
            // The tile's item carries the server's image-change time, as the details page binds it.
            background.SetBinding(MultiImageView.TimeToChangeProperty, new Binding("BindingContext.TimeToChangeImage", source: this));
            background.SetBinding(MultiImageView.ImagesSourceProperty, new Binding(nameof(Backgrounds), source: this));

            var title = new Label { TextColor = Color.White };
            title.SetDynamicResource(Label.FontFamilyProperty, "RobotoBlack");
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.FontSizeProperty, new Binding(nameof(TitleFontSize), source: this));

            var subtitle = new Label();
            subtitle.SetDynamicResource(Label.FontFamilyProperty, "RobotoMedium");
            subtitle.SetBinding(Label.TextProperty, new Binding(nameof(SubTitle), source: this));
            subtitle.SetBinding(Label.TextColorProperty, new Binding(nameof(SubtitleColor), source: this));
            subtitle.SetBinding(Label.FontSizeProperty, new Binding(nameof(SubtitleFontSize), source: this));

            // Bottom-aligned with 15 points of padding, which places the two labels in the tile's
            // bottom-left corner.
            var texts = new StackLayout
            {
                Padding = new Thickness(15),
                VerticalOptions = LayoutOptions.End,
                Children = { title, subtitle }
            };
            // Bound after construction because an object initializer cannot set bindings; the
            // spacing follows TitleSubtitleSpacing and defaults to 4.
            texts.SetBinding(StackLayout.SpacingProperty, new Binding(nameof(TitleSubtitleSpacing), source: this));

            // Grid children without row or column settings share the single cell and stack in
            // insertion order. The texts therefore sit over the background, which sits over the
            // placeholder, and black shows wherever neither image covers.
            Content = new Grid
            {
                BackgroundColor = Color.Black,
                Children = { placeholder, background, texts }
            };

            var tap = new TapGestureRecognizer();
            // No CommandParameter is bound, so the command always receives null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public Color SubtitleColor
        {
            get => (Color)GetValue(SubtitleColorProperty);
            set => SetValue(SubtitleColorProperty, value);
        }

        public IList<string> Backgrounds
        {
            get => (IList<string>)GetValue(BackgroundsProperty);
            set => SetValue(BackgroundsProperty, value);
        }

        public ImageSource PlaceholderImage
        {
            get => (ImageSource)GetValue(PlaceholderImageProperty);
            set => SetValue(PlaceholderImageProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public double SubtitleFontSize
        {
            get => (double)GetValue(SubtitleFontSizeProperty);
            set => SetValue(SubtitleFontSizeProperty, value);
        }

        public double TitleSubtitleSpacing
        {
            get => (double)GetValue(TitleSubtitleSpacingProperty);
            set => SetValue(TitleSubtitleSpacingProperty, value);
        }
    }
}
