/*
 * Shrinks a TextView's font size until its text fits the view's width and height. A layout-change
 * listener is added on attach and removed on detach; each layout pass with a positive size checks
 * whether the text fits and, if not, does a binary search between 1 px and the current size.
 * Setting the result triggers another layout, in which the text fits and nothing further changes.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BrasaBex.Droid.Effects;
using View = Android.Views.View;

[assembly:ExportEffect(typeof(SizeFontToFitPlatformEffect), BrasaBex.Views.Effects.SizeFontToFitEffect.EffectExportName)]
namespace BrasaBex.Droid.Effects
{
    public class SizeFontToFitPlatformEffect : PlatformEffect
    {
        /// <summary>
        /// Kept so that OnDetached can remove the same listener instance.
        /// </summary>
        private AdjustsFontSizeOnLayoutChangeListener listener;

        protected override void OnAttached()
        {
            if (Control is TextView textView)
            {
                textView.AddOnLayoutChangeListener(listener = new AdjustsFontSizeOnLayoutChangeListener(textView));
            }
        }

        protected override void OnDetached()
        {
            if (Control is TextView textView)
            {
                textView.RemoveOnLayoutChangeListener(listener);
            }
        }

        class AdjustsFontSizeOnLayoutChangeListener : Java.Lang.Object, View.IOnLayoutChangeListener
        {
            private const float threshold = 0.5f;
            private readonly TextView textView;

            public AdjustsFontSizeOnLayoutChangeListener(TextView textView)
            {
                this.textView = textView;
            }

            public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                // Before the view has a size there is nothing to fit against.
                if (textView.Width <= 0 || textView.Height <= 0)
                    return;

                // TextSize is already in pixels, and ApplyDimension with the Px unit returns it
                // unchanged, so the search starts at the current size.
                float maxTextSize = ConvertSpToPixels(textView.TextSize, textView.Context);
                float minTextSize = 1;
                float newTextSize = minTextSize;

                // A copy is measured so the TextView's own paint is not changed while trying
                // sizes.
                var paint = new Paint(textView.Paint);

                Rect textBounds = new Rect();

                // Text that already fits keeps its size, so no further layout is started.
                paint.GetTextBounds(textView.Text, 0, textView.Text.Length, textBounds);
                if (paint.MeasureText(textView.Text) < (float)textView.Width && textBounds.Height() < (float)textView.Height)
                    return;

                // Stops once the range is 0.5 px or less; for example 40 px and 1 px narrow
                // through 20.5, 30.25 and so on in about seven steps.
                while (maxTextSize - minTextSize > threshold)
                {
                    newTextSize = (maxTextSize + minTextSize) / 2;
                    paint.TextSize = newTextSize;
                    paint.GetTextBounds(textView.Text, 0, textView.Text.Length, textBounds);
                    // Text that fits too wide or too tall lowers the upper limit; text that fits
                    // moves the lower limit up.
                    if (paint.MeasureText(textView.Text) >= (float)textView.Width || textBounds.Height() >= (float)textView.Height)
                        maxTextSize = newTextSize;
                    else
                        minTextSize = newTextSize;
                }

                // Uses the largest size known to fit. This causes another layout, in which the text
                // fits and the size is kept.
                textView.SetTextSize(ComplexUnitType.Px, minTextSize);
            }

            static float ConvertSpToPixels(float sp, Context context)
            {
                return TypedValue.ApplyDimension(ComplexUnitType.Px, sp, context.Resources.DisplayMetrics);
            }
        }
    }
}
