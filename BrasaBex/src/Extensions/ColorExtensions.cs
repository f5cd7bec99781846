/*
 * Converts a color to an #RRGGBBAA hex string.
 */
using Xamarin.Forms;

namespace BrasaBex.Extensions
{
    public static class ColorExtensions
    {
        public static string ToHexString(this Color color)
        {
            // Channels run from 0 to 1; scaling and truncating gives 0 to 255, so 0.5 becomes 127,
            // shown as 7F.
            var red = (int) (color.R * 255);
            var green = (int) (color.G * 255);
            var blue = (int) (color.B * 255);
            var alpha = (int) (color.A * 255);
            return $"#{red:X2}{green:X2}{blue:X2}{alpha:X2}";
        }
    }
}
