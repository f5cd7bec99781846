/*
 * A labelled text entry that mirrors its own bindable properties onto an inner Entry and shows
 * validation state beneath it. Typed text flows out through the two-way Value binding. When the
 * entry loses focus or the user completes it, ValidateCommand is asked to run, and its results
 * reach the view only through IsValid, Errors and DisplayErrors. A change to any of those three
 * reruns one shared callback that rebuilds the error label from scratch, so the label never keeps
 * text from an earlier state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    /// <summary>
    /// A titled entry; leaving it runs ValidateCommand, and its first error shows underneath while
    /// DisplayErrors is on and the value is not valid.
    /// </summary>
    public class EntryField : StackLayout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(EntryField), null);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EntryField), null);

        /// <summary>
        /// Two-way by default, so a binding on Value set in markup without a mode still carries
        /// typed text back to its source.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(EntryField), null, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryField), Keyboard.Default);

        /// <summary>
        /// With int.MaxValue as the default, the inner entry has no practical length limit until
        /// one is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(EntryField), int.MaxValue);

        /// <summary>
        /// Starts true, and DisplayErrors starts false, so the error label stays hidden before the
        /// first validation.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryField), true, propertyChanged: OnErrorStateChanged);

        public static readonly BindableProperty DisplayErrorsProperty =
            BindableProperty.Create(nameof(DisplayErrors), typeof(bool), typeof(EntryField), false, propertyChanged: OnErrorStateChanged);

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(EntryField), false);

        public static readonly BindableProperty ValidateCommandProperty =
            BindableProperty.Create(nameof(ValidateCommand), typeof(ICommand), typeof(EntryField), null);

        /// <summary>
        /// The callback runs only when a different list is assigned. Adding to or removing from the
        /// current list in place does not refresh the label, so a new list has to be set.
        /// </summary>
        public static readonly BindableProperty ErrorsProperty =
            BindableProperty.Create(nameof(Errors), typeof(List<string>), typeof(EntryField), null, propertyChanged: OnErrorStateChanged);

        /// <summary>
        /// Kept as a field because the static change callback has to reach it; the title label and
        /// the entry are reached only through bindings.
        /// </summary>
        private readonly Label errorLabel;

        public EntryField()
        {
            Spacing = 6;

            var titleLabel = new Label { FontSize = 12 };
            titleLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoMedium");
            titleLabel.SetDynamicResource(Label.TextColorProperty, "White60p");
            // Each binding uses source: this, so it reads this control's properties whatever
            // BindingContext the control inherits from its page.
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            var entry = new Entry { TextColor = Color.White, FontSize = 16 };
            entry.SetDynamicResource(Entry.FontFamilyProperty, "RobotoRegular");
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "White40p");
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Value), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            entry.SetBinding(InputView.IsReadOnlyProperty, new Binding(nameof(IsReadOnly), source: this));
            // Losing focus and pressing return both run validation, each event calling Validate on
            // its own.
            entry.Unfocused += (sender, e) => Validate();
            entry.Completed += (sender, e) => Validate();

            errorLabel = new Label { FontSize = 12, TextColor = Color.Red, IsVisible = false };
            errorLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoRegular");

            Children.Add(titleLabel);
            Children.Add(entry);
            Children.Add(errorLabel);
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

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool DisplayErrors
        {
            get => (bool)GetValue(DisplayErrorsProperty);
            set => SetValue(DisplayErrorsProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public ICommand ValidateCommand
        {
            get => (ICommand)GetValue(ValidateCommandProperty);
            set => SetValue(ValidateCommandProperty, value);
        }

        public List<string> Errors
        {
            get => (List<string>)GetValue(ErrorsProperty);
            set => SetValue(ErrorsProperty, value);
        }

        private void Validate()
        {
            // A null command, or one whose CanExecute returns false, makes leaving the field do
            // nothing; null is passed as the parameter to both calls.
            if (ValidateCommand?.CanExecute(null) ?? false)
            {
                ValidateCommand.Execute(null);
            }
        }

        private static void OnErrorStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var field = (EntryField)bindable;
            // Only the first error is shown: with Errors of ["Required", "Too short"] the label
            // reads "Required", and a null or empty list leaves Text null.
            field.errorLabel.Text = field.Errors?.FirstOrDefault();
            // The label shows only when errors are turned on, the value is invalid and there is
            // text to show. DisplayErrors true and IsValid false with an empty Errors list still
            // keeps it hidden.
            field.errorLabel.IsVisible = field.DisplayErrors && !field.IsValid && !string.IsNullOrEmpty(field.errorLabel.Text);
        }
    }
}
