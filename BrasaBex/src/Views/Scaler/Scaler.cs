using Xamarin.Forms;

namespace BrasaBex.Views.Scaler
{
    public static class Scaler
    {
        private static Size DesignSize = new Size(375, 812);
        private const int ProportionalBound = 1;
        private static double FontScalingFactor;

        public static Size DeviceSize { get; private set; }

        /// <summary>
        /// Call this before any scaling method; until then DeviceSize is 0x0 and every scaled value
        /// comes out 0.
        /// </summary>
        public static void Initialize(Size deviceSize)
        {
            DeviceSize = deviceSize;
            FontScalingFactor = GetFontScalingFactor();
        }

        private static double GetFontScalingFactor()
        {
            var designArea = DesignSize.Width * DesignSize.Height;
            // The square root of the area ratio, so fonts grow as the layouts do: a 750x1624
            // device gives sqrt((750*1624)/(375*812)) = 2, turning 10 into 20.
            return System.Math.Sqrt((DeviceSize.Width * DeviceSize.Height) / designArea);
        }

        // Scaling methods

        public static double ScaleWidth(double width)
        {
            return (width / DesignSize.Width) * DeviceSize.Width;
        }

        public static double ScaleHeight(double height)
        {
            return (height / DesignSize.Height) * DeviceSize.Height;
        }

        public static double ScaleFontSize(double fontSize)
        {
            return fontSize * FontScalingFactor;
        }

        public static Thickness ScaleThickness(Thickness padding)
        {
            // Left and right follow the width ratio, top and bottom the height ratio.
            return new Thickness(ScaleWidth(padding.Left), ScaleHeight(padding.Top), ScaleWidth(padding.Right), ScaleHeight(padding.Bottom));
        }

        // LayoutBounds and LayoutFlags will be useful when scaling views whose size is proportional.
        // For example, a view whose width is at 50% of its parent's would be scaled based on other factors and not just scaled,
        // which defeats the purpose of setting the width in proportional to its parent. To avoid that,
        // we must check what is the value being scaled, and if it's proportional, then don't scale it.

        public static Rectangle ScaleLayoutBounds(Rectangle layoutBounds)
        {
            return new Rectangle(
                ShouldScaleLayoutValue(layoutBounds.X) ? ScaleWidth(layoutBounds.X) : layoutBounds.X,
                ShouldScaleLayoutValue(layoutBounds.Y) ? ScaleHeight(layoutBounds.Y) : layoutBounds.Y,
                ShouldScaleLayoutValue(layoutBounds.Width) ? ScaleWidth(layoutBounds.Width) : layoutBounds.Width,
                ShouldScaleLayoutValue(layoutBounds.Height) ? ScaleHeight(layoutBounds.Height) : layoutBounds.Height
            );
        }

        private static bool ShouldScaleLayoutValue(double value)
        {
            // Strict greater-than, so exactly 1, zero and negatives all count as proportional and
            // stay unscaled.
            return value > ProportionalBound;
        }
    }
}
