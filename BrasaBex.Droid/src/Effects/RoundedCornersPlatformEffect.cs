/*
 * Rounds a layout's corners by giving its container a GradientDrawable background with a corner
 * radius in dp, filled with the element's background color, and clipping the container to that
 * outline so children are cut at the curved corners. Only Android Lollipop and later are changed,
 * and a missing container makes attaching throw. Detaching clears the container's background
 * entirely.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using BrasaBex.Droid.Effects;
using BrasaBex.Views.Effects;
using Android.App;

[assembly: ResolutionGroupName("BrasaBex")]
[assembly: ExportEffect(typeof(RoundedCornersPlatformEffect), RoundedCornersEffect.EXPORT_NAME)]
namespace BrasaBex.Droid.Effects
{
    public class RoundedCornersPlatformEffect : PlatformEffect
    {
        /// <summary>
        /// Stroke width in pixels; the stroke is drawn transparent, so it does not show.
        /// </summary>
        private static readonly int STROKE_WIDTH = 1;

        protected override void OnAttached()
        {
            if (Container == null)
            {
                throw new ArgumentNullException("Container", "Container is null! This effect works only for layouts ...");
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                GradientDrawable border = new GradientDrawable();
                border.SetShape(ShapeType.Rectangle);
                border.SetStroke(STROKE_WIDTH, Xamarin.Forms.Color.Transparent.ToAndroid());

                var cornerRadius = RoundedCornersEffect.GetCornerRadius(Element);
                // For example a radius of 8 dp at density 2 is drawn as 16 px.
                border.SetCornerRadius(DpToPixels((float)cornerRadius));

                // The drawable replaces the container's background, so the element's background
                // color has to be painted into it.
                Color backgroundColor = (Element as Xamarin.Forms.VisualElement).BackgroundColor;
                border.SetColor(backgroundColor.ToAndroid());

                Container.SetBackground(border);
                // Clipping to the outline is what makes children inside the layout follow the
                // rounded corners.
                Container.ClipToOutline = true;
            }
        }

        protected override void OnDetached()
        {
            if (Container != null && Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Container.SetBackground(null);
            }
        }

        private float DpToPixels(float valueInDp)
        {
            DisplayMetrics metrics = Android.App.Application.Context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
