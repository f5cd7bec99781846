/*
 * Keeps a Label's text trimmed and upper-cased with the invariant culture, applying this once on
 * attach and again on every Text change.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace BrasaBex.Views.Behaviors
{
    public class LabelUpperCaseBehavior : Behavior<Label>
    {
        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);
            UpdateTextToUpperCase(bindable);
            bindable.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.PropertyChanged -= OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var label = sender as Label;
            if (label is null)
            {
                return;
            }

            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                UpdateTextToUpperCase(label);
            }
        }

        private void UpdateTextToUpperCase(Label label)
        {
            if (label?.Text is null)
            {
                return;
            }

            var textTrim = label.Text.Trim();
            // Both sides are trimmed, so text that differs only by outer whitespace is left as is:
            // " ABC " stays unchanged, while "abc" becomes "ABC".
            var textUpperCase = label.Text.ToUpperInvariant().Trim();

            // Only update if is necessary
            if (textTrim != textUpperCase)
            {
                // Writing Text raises PropertyChanged again, but the second pass finds the text
                // already upper case and stops, so there is no loop.
                label.Text = textUpperCase;
            }
        }
    }
}
