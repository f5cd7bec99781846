/*
 * Underlines a TextView control while the effect named UnderlineEffect is attached, and removes
 * the underline when it is detached.
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BrasaBex.Droid.Effects;
using BrasaBex.Views.Effects;

[assembly: ExportEffect(typeof(UnderlinePlatformEffect), nameof(UnderlineEffect))]
namespace BrasaBex.Droid.Effects
{
    /// <summary>
    /// Underlines the whole text of a TextView, as for a link.
    /// </summary>
    public class UnderlinePlatformEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                // OR sets the underline bit and leaves the other paint flags as they were.
                textView.PaintFlags |= PaintFlags.UnderlineText;
            }
        }

        protected override void OnDetached()
        {
            if (Control is TextView textView)
            {
                // AND with the complement clears just that bit; controls that are not TextViews
                // are skipped in both hooks.
                textView.PaintFlags &= ~PaintFlags.UnderlineText;
            }
        }
    }
}
