/*
 * Renders HtmlLabel as HTML on Android and makes its URL spans open through the system. UpdateText
 * styles the HTML and writes the result into Element.Text and the custom text view. That change to
 * Text comes back through OnElementPropertyChanged and runs SetupLinks. SetupLinks replaces each
 * URLSpan with a clickable span that opens the URL with Xamarin.Essentials Launcher. Labels that
 * have gesture recognizers keep their text without link handling.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using BrasaBex.Droid;
using BrasaBex.Views.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(HtmlLabel), typeof(BrasaBex.Droid.Renderers.HtmlLabelRenderer))]
namespace BrasaBex.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class HtmlLabelRenderer : LabelRenderer
    {
        public HtmlLabelRenderer(Context context) : base(context)
        {
        }

        public static void Initialize()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            UpdateText();
            SetupLinks();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Any property that changes how the HTML is styled causes the text to be rebuilt from
            // HtmlText.
            if (e.PropertyName == HtmlLabel.HtmlTextProperty.PropertyName
                || e.PropertyName == Label.FontAttributesProperty.PropertyName
                || e.PropertyName == Label.FontFamilyProperty.PropertyName
                || e.PropertyName == Label.FontSizeProperty.PropertyName
                || e.PropertyName == Label.HorizontalTextAlignmentProperty.PropertyName
                || e.PropertyName == Label.TextColorProperty.PropertyName)
            {
                UpdateText();
            }

            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                SetupLinks();
            }
        }

        protected override TextView CreateNativeControl()
        {
            // The native control is always an HtmlEllipsizeTextView, which the casts in UpdateText
            // rely on.
            return new HtmlEllipsizeTextView(Context);
        }

        private void UpdateText()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            // With no HtmlText, the label's existing Text is left untouched.
            if (string.IsNullOrEmpty(((HtmlLabel)Element).HtmlText))
            {
                return;
            }

            var styler = new HtmlLabelStyleHelper(Element, ((HtmlLabel)Element).HtmlText);
            // Setting Element.Text raises a Text property change, which leads to SetupLinks
            // running on the new content.
            Element.Text = styler.ApplyBaseStyles();

            ((HtmlEllipsizeTextView)Control).HtmlText = Element.Text;
            Control.SetIncludeFontPadding(false);
        }

        private void SetupLinks()
        {
            // Labels with gesture recognizers are left alone, so LinkMovementMethod does not take
            // over their taps.
            if (Element.GestureRecognizers.Any())
            {
                return;
            }

            var spannableText = new SpannableString(Control.TextFormatted);
            // LinkMovementMethod makes the TextView send taps to the ClickableSpans it contains.
            Control.MovementMethod = LinkMovementMethod.Instance;
            var strBuilder = new SpannableStringBuilder(spannableText);
            Java.Lang.Object[] urls = strBuilder.GetSpans(0, spannableText.Length(), Java.Lang.Class.FromType(typeof(URLSpan)));
            foreach (var span in urls)
            {
                MakeLinkClickable(strBuilder, (URLSpan)span);
            }
            Control.SetText(strBuilder, TextView.BufferType.Spannable);

            // A default text colour keeps the theme's link colour.
            if (!Element.TextColor.IsDefault)
            {
                Control.SetLinkTextColor(Element.TextColor.ToAndroid());
            }
        }

        private void MakeLinkClickable(ISpannable strBuilder, URLSpan span)
        {
            int start = strBuilder.GetSpanStart(span);
            int end = strBuilder.GetSpanEnd(span);
            SpanTypes flags = strBuilder.GetSpanFlags(span);
            var clickable = new LinkClickableSpan(span);
            // The clickable span keeps the original span's range and flags, so it covers exactly
            // the same text.
            strBuilder.SetSpan(clickable, start, end, flags);
            // Spans are changed on a copy, which SetupLinks then assigns to Control.
            strBuilder.RemoveSpan(span);
        }

        private class LinkClickableSpan : ClickableSpan
        {
            private readonly URLSpan _span;

            public LinkClickableSpan(URLSpan span)
            {
                _span = span;
            }

            public override async void OnClick(View widget)
            {
                // The event args are created here and not passed to any handler, so Cancel keeps
                // its initial value.
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = _span.URL }, _span.URL);
                if (args.Cancel)
                {
                    return;
                }

                // Opens the span's URL with whatever the system uses to handle that address.
                await Launcher.OpenAsync(new Uri(_span.URL));
            }
        }
    }
}
