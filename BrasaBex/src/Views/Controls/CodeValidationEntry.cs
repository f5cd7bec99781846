/*
 * An Entry that exposes public methods raising its backspace and text-reentered events, so code
 * holding the control can report these actions to subscribers.
 */
using System;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    public class CodeValidationEntry : Entry
    {
        public delegate void BackspaceEventHandler(object sender, EventArgs e);
        public event BackspaceEventHandler OnBackspace;

        public delegate void TextReenteredEventHandler(object sender, EventArgs e);
        public event TextReenteredEventHandler TextReentered;

        public void OnBackspacePressed()
        {
            // Event args are passed as null, so handlers must not read e.
            OnBackspace?.Invoke(this, null);
        }

        public void OnTextReplaced()
        {
            // A text replacement is reported through the same OnBackspace event as a backspace
            // press.
            OnBackspace?.Invoke(this, null);
        }

        public void OnTextReentered()
        {
            TextReentered?.Invoke(this, null);
        }
    }
}
