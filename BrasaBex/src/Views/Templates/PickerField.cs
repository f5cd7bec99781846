/*
 * A labelled picker whose label switches between two texts depending on whether the field is
 * read-only. ItemsSource and SelectedItem pass straight through to the inner picker, and the
 * selection flows back two-way. Placeholder becomes the picker's own Title prompt. Title,
 * ReadOnlyTitle and IsReadOnly share one callback that rewrites the label, so the label always
 * reflects the latest of the three.
 */
using System.Collections;
using Xamarin.Forms;
using Picker = BrasaBex.Views.Controls.Picker;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// A titled picker showing Placeholder until an item is picked; read-only it shows
    /// ReadOnlyTitle and cannot be opened.
    /// </summary>
    public class PickerField : StackLayout
    {
        /// <summary>
        /// A change to any one of Title, ReadOnlyTitle or IsReadOnly reruns OnTitleChanged, since
        /// each can change which text the label shows.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(PickerField), null, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(PickerField), null);

        public static readonly BindableProperty ReadOnlyTitleProperty =
            BindableProperty.Create(nameof(ReadOnlyTitle), typeof(string), typeof(PickerField), null, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PickerField), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PickerField), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(PickerField), false, propertyChanged: OnTitleChanged);

        /// <summary>
        /// A field rather than a bound label, because its text depends on two properties at once
        /// and is set by the callback.
        /// </summary>
        private readonly Label titleLabel;

        public PickerField()
        {
            Spacing = 6;

            titleLabel = new Label { FontSize = 12 };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoMedium");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "White60p");

            var picker = new Picker { TextColor = Color.White, FontSize = 16 };
            // Font family is a property of the base Xamarin.Forms picker, so it is named through
            // that type; the placeholder colour property belongs to the aliased picker class.
            picker.SetDynamicResource(Xamarin.Forms.Picker.FontFamilyProperty, "RobotoRegular");
            picker.SetDynamicResource(Picker.PlaceholderColorProperty, "White40p");
            // The base picker shows its Title while nothing is selected, so Placeholder is bound
            // there and not to the label above.
            picker.SetBinding(Xamarin.Forms.Picker.TitleProperty, new Binding(nameof(Placeholder), source: this));
            picker.SetBinding(Xamarin.Forms.Picker.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            // Two-way, so a choice made in the picker updates SelectedItem and, through it,
            // whatever is bound to SelectedItem.
            picker.SetBinding(Xamarin.Forms.Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
            // The converter turns IsReadOnly into IsEnabled, and disabling the picker is what
            // stops it from opening.
            picker.SetBinding(IsEnabledProperty, new Binding(nameof(IsReadOnly), source: this, converter: new Converters.InverseBoolConverter()));

            Children.Add(titleLabel);
            Children.Add(picker);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public string ReadOnlyTitle
        {
            get => (string)GetValue(ReadOnlyTitleProperty);
            set => SetValue(ReadOnlyTitleProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var field = (PickerField)bindable;
            // ReadOnlyTitle does not fall back to Title: a read-only field with ReadOnlyTitle null
            // shows an empty label even when Title is set.
            field.titleLabel.Text = field.IsReadOnly ? field.ReadOnlyTitle : field.Title;
        }
    }
}
