/*
 * XAML markup extension that picks one scaling input and returns the value the Scaler class
 * computes for it. Inputs are tried in a fixed order: width, height, font size, thickness, layout
 * bounds, grid width, then grid height. The first input set to a non-zero value wins. If none is
 * set, the result is null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views.Scaler
{
    public class ScalerExtension : IMarkupExtension
    {
        public double ScaleWidth { get; set; } = 0;

        public double ScaleHeight { get; set; } = 0;

        public double ScaleFontSize { get; set; } = 0;

        /// <summary>
        /// A Thickness or Rectangle counts as set when it differs from its all-zero default.
        /// </summary>
        public Thickness ScaleThickness { get; set; }
        public Rectangle ScaleLayoutBounds { get; set; }
        public GridLength ScaleGridWidth { get; set; }
        public GridLength ScaleGridHeight { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With ScaleWidth=10 and ScaleHeight=20 only the width is scaled, because the chain
            // stops at the first match. For grid lengths, new GridLength(0).Value is 0, so the
            // test is simply for a positive value. The result is rebuilt with the one-argument
            // GridLength constructor, which makes it absolute whatever unit the input had.
            if (ScaleWidth > 0)
                return Views.Scaler.Scaler.ScaleWidth(ScaleWidth);
            else if (ScaleHeight > 0)
                return Views.Scaler.Scaler.ScaleHeight(ScaleHeight);
            else if (ScaleFontSize > 0)
                return Views.Scaler.Scaler.ScaleFontSize(ScaleFontSize);
            else if (ScaleThickness != new Thickness())
                return Views.Scaler.Scaler.ScaleThickness(ScaleThickness);
            else if (ScaleLayoutBounds != new Rectangle())
                return Views.Scaler.Scaler.ScaleLayoutBounds(ScaleLayoutBounds);
            else if (ScaleGridWidth.Value > new GridLength(0).Value)
            return new GridLength(Views.Scaler.Scaler.ScaleWidth(ScaleGridWidth.Value));
            else if (ScaleGridHeight.Value > new GridLength(0).Value)
        return new GridLength(Views.Scaler.Scaler.ScaleHeight(ScaleGridHeight.Value));
            return null;
        }
    }
}
