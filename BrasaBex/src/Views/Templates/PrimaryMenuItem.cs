/*
 * A menu entry built in code from a single label inside a content view, with one tap recognizer
 * attached.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// A menu entry: its text in the app's MenuItem style; a tap runs Command with
    /// CommandParameter.
    /// </summary>
    public class PrimaryMenuItem : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PrimaryMenuItem), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PrimaryMenuItem), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PrimaryMenuItem), null);

        public PrimaryMenuItem()
        {
            var label = new Label();
            // The style is set as a dynamic resource, so the label follows the resource if it is
            // replaced at runtime. Font and colour come from that style rather than being set
            // here.
            label.SetDynamicResource(StyleProperty, "MenuItem");
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = label;

            var tap = new TapGestureRecognizer();
            // The recognizer sits on the content view, so the whole item area responds to taps.
            // With no Command bound, a tap has no effect.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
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
    }
}
