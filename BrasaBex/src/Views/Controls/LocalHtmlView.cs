/*
 * Every HtmlSource change becomes a new HtmlWebViewSource, and every navigation is checked. A URL
 * that starts with the internal scheme, in any letter case, is cancelled before it loads and
 * passed as text to the command. All other URLs load as usual.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// Web view of an HTML string; a tapped link to the app's own scheme is not loaded but handed
    /// to OpenInternalLinkCommand.
    /// </summary>
    public class LocalHtmlView : WebView
    {
        /// <summary>
        /// Matched only as a prefix, with letter case ignored.
        /// </summary>
        private const string InternalLinkScheme = "galmelor://";

        public static readonly BindableProperty HtmlSourceProperty =
            BindableProperty.Create(nameof(HtmlSource), typeof(string), typeof(LocalHtmlView), null, propertyChanged: OnHtmlSourceChanged);

        public static readonly BindableProperty OpenInternalLinkCommandProperty =
            BindableProperty.Create(nameof(OpenInternalLinkCommand), typeof(ICommand), typeof(LocalHtmlView), null);

        public LocalHtmlView()
        {
            // Subscribed for the whole life of the view; the handler reads the command at each
            // navigation, so a command bound later still takes effect.
            Navigating += OnNavigating;
        }

        public string HtmlSource
        {
            get => (string)GetValue(HtmlSourceProperty);
            set => SetValue(HtmlSourceProperty, value);
        }

        public ICommand OpenInternalLinkCommand
        {
            get => (ICommand)GetValue(OpenInternalLinkCommandProperty);
            set => SetValue(OpenInternalLinkCommandProperty, value);
        }

        /// <summary>
        /// A null value becomes an empty page rather than an Html of null.
        /// </summary>
        private static void OnHtmlSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LocalHtmlView)bindable).Source = new HtmlWebViewSource { Html = (string)newValue ?? string.Empty };
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // A null URL or any other scheme returns without setting Cancel, so the web view loads
            // it normally.
            if (e.Url == null || !e.Url.StartsWith(InternalLinkScheme, System.StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Cancel is set even when no command is bound, so an internal link never loads inside
            // the view.
            e.Cancel = true;
            OpenInternalLinkCommand?.Execute(e.Url);
        }
    }
}
