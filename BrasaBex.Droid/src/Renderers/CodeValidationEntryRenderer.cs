/*
 * Turns native events from the code-entry field into calls on the CodeValidationEntry element. Key
 * presses and text changes are subscribed once the native control exists. A backspace on an empty
 * field is reported as OnBackspacePressed. A text change is reported as OnTextReentered.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using BrasaBex.Views.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CodeValidationEntry), typeof(BrasaBex.Droid.Renderers.CodeValidationEntryRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class CodeValidationEntryRenderer : BaseCustomEntryRenderer
    {
        public CodeValidationEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                return;
            }

            // Both handlers read Element when they fire, so they report to whichever element is
            // attached at that time.
            Control.KeyPress += OnKeyPress;
            Control.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Calls OnTextReentered only when the field is not empty and the event's text equals
            // the control's current text.
            if (!string.IsNullOrEmpty(Control?.Text))
            {
                if (Control.Text.Equals(e.Text?.ToString()))
                {
                    if (Element is CodeValidationEntry codeValidationEntry)
                    {
                        codeValidationEntry.OnTextReentered();
                    }
                }
            }
        }

        private void OnKeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Del && e.Event.Action == KeyEventActions.Down)
            {
                // Checked on key down, before the EditText deletes, and only on an empty field, so
                // deleting a real character does not also signal a step back.
                if (Element is CodeValidationEntry codeValidationEntry && string.IsNullOrEmpty(codeValidationEntry.Text))
                {
                    codeValidationEntry.OnBackspacePressed();
                }
            }

            // Leaving the event unhandled lets the EditText still perform its normal key handling,
            // such as deleting.
            e.Handled = false;
        }
    }
}
