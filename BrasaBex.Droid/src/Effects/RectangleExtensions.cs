/*
 * Converts a Forms rectangle into an Android pixel Rect inside given bounds. Each component
 * between 0 and 1 is a proportion of the bounds; any other value is a dp size, scaled by screen
 * density.
 */
using System;
using Android.Graphics;
using Android.Util;
using Xamarin.Forms;
using Math = System.Math;

namespace BrasaBex.Droid.Effects
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Example with bounds 200x100 and rectangle (0.5, 0, 0.5, 1): width 0.5*200=100, height
        /// 1*100=100, x=(200-100)*0.5=50, y=0, giving Rect(50, 0, 150, 100).
        /// </summary>
        public static Rect ToRect(this Rectangle rectangle, Rect bounds, DisplayMetrics metrics)
        {
            // Density is applied only to absolute values; proportions stay unitless until scaled
            // by the bounds.
            double width = IsProportionalValue(rectangle.Width) ? rectangle.Width : rectangle.Width * metrics.Density;
            double height = IsProportionalValue(rectangle.Height) ? rectangle.Height : rectangle.Height * metrics.Density;
            double x = IsProportionalValue(rectangle.X) ? rectangle.X : rectangle.X * metrics.Density;
            double y = IsProportionalValue(rectangle.Y) ? rectangle.Y : rectangle.Y * metrics.Density;
            double calculatedWidth = GetProportionalValue(width, bounds.Width(), null);
            double calculatedHeight = GetProportionalValue(height, bounds.Height(), null);
            double calculatedX = GetProportionalValue(x, bounds.Width(), calculatedWidth);
            double calculatedY = GetProportionalValue(y, bounds.Height(), calculatedHeight);
            return new Rect((int)Math.Round(calculatedX), (int)Math.Round(calculatedY), (int)Math.Round(calculatedX + calculatedWidth), (int)Math.Round(calculatedY + calculatedHeight));
        }

        static bool IsProportionalValue(double proportion)
        {
            // Both ends are inclusive, so 1.0 means the full size and 0.0 means zero, not one or
            // zero dp.
            return proportion >= 0.0 && proportion <= 1.0;
        }

        /// <summary>
        /// Without actual, a proportion scales the value (a size); with actual, it places the item
        /// in the space left over, so 0 aligns to the start and 1 to the end.
        /// </summary>
        static double GetProportionalValue(double proportion, double value, double? actual = null)
        {
            if (!actual.HasValue)
            {
                return IsProportionalValue(proportion) ? proportion * value : proportion;
            }
            // Absolute values are returned unchanged in both cases.
            return IsProportionalValue(proportion) ? ((value - actual.Value) * proportion) : proportion;
        }
    }
}
