using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// Label showing HTML; the platform renderer styles HtmlText from the label's font and colour.
    /// </summary>
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty HtmlTextProperty =
            BindableProperty.Create(nameof(HtmlText), typeof(string), typeof(HtmlLabel), null);

        public string HtmlText
        {
            get => (string)GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }
    }
}
