using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace BrasaBex.Droid
{
    /// <summary>
    /// Wraps a label's HTML in a block styled with the label's font family, size, attributes,
    /// colour and alignment, so the HTML reads like the label around it.
    /// </summary>
    public class HtmlLabelStyleHelper
    {
        private readonly Label label;
        private readonly string html;

        public HtmlLabelStyleHelper(Label label, string html)
        {
            this.label = label;
            this.html = html;
        }

        /// <summary>
        /// Only values the label sets are written, e.g. a centred 14pt black label gives
        /// &lt;div style="font-size:14px;color:#000000;text-align:center"&gt;…&lt;/div&gt;.
        /// </summary>
        public string ApplyBaseStyles()
        {
            var styles = new List<string>();

            if (!string.IsNullOrEmpty(label.FontFamily))
            {
                // "Roboto-Regular.ttf#Roboto" names the font "Roboto".
                styles.Add($"font-family:'{label.FontFamily.Split('#')[^1]}'");
            }

            if (label.FontSize > 0)
            {
                styles.Add(string.Format(CultureInfo.InvariantCulture, "font-size:{0}px", label.FontSize));
            }

            if (label.FontAttributes.HasFlag(FontAttributes.Bold))
            {
                styles.Add("font-weight:bold");
            }

            if (label.FontAttributes.HasFlag(FontAttributes.Italic))
            {
                styles.Add("font-style:italic");
            }

            if (label.TextColor != Color.Default)
            {
                var color = label.TextColor;
                styles.Add($"color:#{(int)(color.R * 255):X2}{(int)(color.G * 255):X2}{(int)(color.B * 255):X2}");
            }

            styles.Add($"text-align:{ToCssAlignment(label.HorizontalTextAlignment)}");

            return $"<div style=\"{string.Join(";", styles)}\">{html}</div>";
        }

        private static string ToCssAlignment(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return "center";
                case TextAlignment.End:
                    return "right";
                default:
                    return "left";
            }
        }
    }
}
