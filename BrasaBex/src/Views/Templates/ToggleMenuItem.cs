/*
 * A menu row pairing a title with a switch, with a description beneath, where the switch and
 * IsToggled are kept in step from both sides. Changes that arrive through the binding are pushed
 * into the switch by OnIsToggledChanged. User flips come back through OnSwitchToggled, which
 * writes IsToggled before running the command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// A titled switch with a description; ToggledCommand runs only when the user flips the
    /// switch, not when IsToggled is set from the binding.
    /// </summary>
    public class ToggleMenuItem : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ToggleMenuItem), null);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(ToggleMenuItem), null);

        /// <summary>
        /// Two-way, so a user flip written to IsToggled reaches the bound source before
        /// ToggledCommand runs.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ToggleMenuItem), false, BindingMode.TwoWay, propertyChanged: OnIsToggledChanged);

        public static readonly BindableProperty ToggledCommandProperty =
            BindableProperty.Create(nameof(ToggledCommand), typeof(ICommand), typeof(ToggleMenuItem), null);

        /// <summary>
        /// Held as a field so the static change callback can set it; it is not bound, so the two
        /// callbacks are its only link to IsToggled.
        /// </summary>
        private readonly Switch toggle;

        public ToggleMenuItem()
        {
            var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            titleLabel.SetDynamicResource(StyleProperty, "MenuItem");
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            toggle = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Center };
            toggle.Toggled += OnSwitchToggled;

            var descriptionLabel = new Label { FontSize = 14, TextColor = Color.White, Opacity = 0.7 };
            descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoRegular");
            descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(Description), source: this));

            Content = new StackLayout
            {
                Spacing = 8,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { titleLabel, toggle } },
                    descriptionLabel
                }
            };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public ICommand ToggledCommand
        {
            get => (ICommand)GetValue(ToggledCommandProperty);
            set => SetValue(ToggledCommandProperty, value);
        }

        private static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ToggleMenuItem)bindable).toggle.IsToggled = (bool)newValue;
        }

        private void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            // A switch already matching IsToggled was set from the binding, not by the user.
            if (e.Value == IsToggled)
            {
                return;
            }

            // Tracing a user flip from off to on: e.Value is true while IsToggled is false, so
            // IsToggled becomes true. OnIsToggledChanged then sets the switch to true, which it
            // already is, so no second event arrives.
            IsToggled = e.Value;
            // Runs with a null parameter and without checking CanExecute; with no command bound, a
            // flip only updates IsToggled.
            ToggledCommand?.Execute(null);
        }
    }
}
