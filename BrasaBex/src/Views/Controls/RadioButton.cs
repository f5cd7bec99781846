/*
 * Draws a 24-unit white ring with a 12-unit white dot centred inside it. The dot's visibility is
 * bound to State, and a tap anywhere on the control flips State. State is two-way by default, so a
 * bound view-model value follows each tap.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// A round check that flips State on each tap.
    /// </summary>
    public class RadioButton : ContentView
    {
        /// <summary>
        /// TwoWay is the default mode, so XAML bindings write each tap back without needing to
        /// state a mode.
        /// </summary>
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay);

        public RadioButton()
        {
            var dot = new BoxView
            {
                Color = Color.White,
                CornerRadius = 6,
                WidthRequest = 12,
                HeightRequest = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The source is the control itself, so the dot follows State whatever the
            // BindingContext is.
            dot.SetBinding(IsVisibleProperty, new Binding(nameof(State), source: this));

            Content = new Frame
            {
                Content = dot,
                BorderColor = Color.White,
                BackgroundColor = Color.Transparent,
                CornerRadius = 12,
                HasShadow = false,
                Padding = 0,
                WidthRequest = 24,
                HeightRequest = 24
            };

            var tap = new TapGestureRecognizer();
            // A tap on a set button clears it again, and nothing here unsets any other
            // RadioButton.
            tap.Tapped += (sender, e) => State = !State;
            GestureRecognizers.Add(tap);
        }

        public bool State
        {
            get => (bool)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
    }
}
