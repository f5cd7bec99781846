/*
 * Lets a Forms label's Android TextView wrap onto more than one line, up to the limit set by the
 * MaxLines attached property. The limit is applied only once, when the effect is attached, and is
 * not undone on detach. Any control that is not a TextView makes attaching throw.
 */
using System;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BrasaBex.Droid.Effects;
using BrasaBex.Views.Effects;

[assembly: ExportEffect(typeof(MaxLinesPlatformEffect), nameof(MaxLinesEffect))]
namespace BrasaBex.Droid.Effects
{
    public class MaxLinesPlatformEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is TextView label)
            {
                var maxLines = MaxLinesEffect.GetMaxLines(Element as Label);
                // A limit of 1 or less leaves the TextView's own line settings unchanged.
                if (maxLines > 1)
                {
                    // Single-line mode has to be turned off, or the TextView would stay on one
                    // line whatever the limit.
                    label.SetSingleLine(false);
                    label.SetMaxLines(maxLines);
                }
            }
            else
            {
                throw new NotSupportedException($"The effect {nameof(MaxLinesEffect)} is not acceptable for controls of type {Control?.GetType().Name}");
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
