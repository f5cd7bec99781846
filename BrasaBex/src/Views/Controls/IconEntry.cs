/*
 * Extends Entry with bindable settings for an icon: its string, width, height, a line colour and a
 * display mode. The class itself only holds these values and exposes OnIconTapped, which raises
 * IconTapped for any subscribers.
 */
using System;
using Xamarin.Forms;
namespace BrasaBex.Views.Controls
{
    public class IconEntry : Entry
    {
        /// <summary>
        /// Both icon dimensions default to -1 rather than 0.
        /// </summary>
        const double DEFAULT_DIMENSION = -1;
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconEntry), null);
        public static readonly BindableProperty IconWidthProperty = BindableProperty.Create(nameof(IconWidth), typeof(double), typeof(IconEntry), DEFAULT_DIMENSION);
        public static readonly BindableProperty IconHeightProperty = BindableProperty.Create(nameof(IconHeight), typeof(double), typeof(IconEntry), DEFAULT_DIMENSION);
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(IconEntry), default(Color));
        /// <summary>
        /// Registered under the name IconDisplayMode, which matches the CLR property below, with
        /// Always as its default.
        /// </summary>
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(nameof(IconDisplayMode), typeof(DisplayMode), typeof(IconEntry), DisplayMode.Always);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public DisplayMode IconDisplayMode
        {
            get => (DisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        /// <summary>
        /// The explicit values 1 and 2 leave 0 without a name. The default of a new instance comes
        /// from the bindable property, which is Always.
        /// </summary>
        public enum DisplayMode
        {
            Always = 1,
            WhenNotEmpty = 2
        }
        /// <summary>
        /// Passes null as the event args. The null-conditional invoke makes a call with no
        /// subscribers do nothing.
        /// </summary>
        public void OnIconTapped() => IconTapped?.Invoke(this, null);

        public event EventHandler IconTapped;
    }
}
