/*
 * Applies letter spacing and line spacing from attached properties to a label's Android TextView
 * once, on attach. Each value is applied only when it differs from its bindable property's
 * default, so the TextView keeps its own settings otherwise. Non-TextView controls make attaching
 * throw, and detaching does nothing.
 */
using System;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BrasaBex.Droid.Effects;
using BrasaBex.Views.Effects;

[assembly:ExportEffect(typeof(TextAttributesPlatformEffect), nameof(TextAttributesEffect))]
namespace BrasaBex.Droid.Effects
{
    public class TextAttributesPlatformEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                var letterSpacing = TextAttributesEffect.GetLetterSpacing(Element);
                // The default value is stored as an object, so it is converted to float before the
                // comparison.
                if (Math.Abs(letterSpacing - Convert.ToSingle(TextAttributesEffect.LetterSpacingProperty.DefaultValue)) > 0)
                {
                    textView.LetterSpacing = letterSpacing;
                }

                var lineHeight = TextAttributesEffect.GetLineHeight(Element);
                if (Math.Abs(lineHeight - Convert.ToSingle(TextAttributesEffect.LineHeightProperty.DefaultValue)) > 0)
                {
                    // Passes the line height as extra spacing added to each line, with a
                    // multiplier of 1 that leaves the base line height unchanged.
                    textView.SetLineSpacing(lineHeight, 1f);
                }
            }
            else
            {
                throw new NotSupportedException($"The effect BrasaBex.{nameof(TextAttributesEffect)} is not acceptable for controls of type {Control?.GetType().Name}");
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
