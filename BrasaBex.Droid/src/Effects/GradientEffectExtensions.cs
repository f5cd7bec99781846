/*
 * Maps each gradient orientation to start and end points inside a unit square (0 to 1 on each
 * axis), which the gradient shader then scales by the drawn width and height. Vertical runs
 * top-center to bottom-center, Diagonal top-left to bottom-right, AntiDiagonal top-right to
 * bottom-left, and any other value left-middle to right-middle.
 */
using Android.Graphics;
using Xamarin.Forms;
using GradientEffectOrientation = BrasaBex.Views.Effects.GradientEffectOrientation;

namespace BrasaBex.Droid.Effects
{
    public static class GradientEffectExtensions
    {
        public static PointF ToStartPoint(this GradientEffectOrientation orientation)
        {
            // Points are fractions of the size; for example (0.5, 0) on a 200x100 view becomes
            // (100, 0).
            switch (orientation)
            {
                case GradientEffectOrientation.Vertical:
                    return new PointF(0.5f, 0f);
                case GradientEffectOrientation.Diagonal:
                    return new PointF(0f, 0f);
                case GradientEffectOrientation.AntiDiagonal:
                    return new PointF(1f, 0f);
                default:
                    // Any value not listed, such as horizontal, starts at the left middle.
                    return new PointF(0f, 0.5f);
            }
        }

        /// <summary>
        /// AntiDiagonal ends at the bottom left, so it runs diagonally the other way from Diagonal.
        /// </summary>
        public static PointF ToEndPoint(this GradientEffectOrientation orientation)
        {
            switch (orientation)
            {
                case GradientEffectOrientation.Vertical:
                    return new PointF(0.5f, 1f);
                case GradientEffectOrientation.Diagonal:
                    return new PointF(1f, 1f);
                case GradientEffectOrientation.AntiDiagonal:
                    return new PointF(0f, 1f);
                default:
                    // Any value not listed ends at the right middle, which makes a left-to-right
                    // gradient.
                    return new PointF(1f, 0.5f);
            }
        }
    }
}
