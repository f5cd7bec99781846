/*
 * A TextView that cuts HTML text to its maximum line count and ends it with "...", while keeping
 * the HTML styling on the part that stays. Setting the max lines or a text change marks the text
 * stale, and the next draw rebuilds it by measuring plain-text layouts at the view's current
 * width. The view's own rewrite of the text is flagged so it does not mark the text stale again.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms.Platform.Android;
using BrasaBex.Droid.Renderers;
using Html = Android.Text.Html;

namespace BrasaBex.Droid.Renderers
{
    public class HtmlEllipsizeTextView : FormsTextView
    {
        /// <summary>
        /// Three dots, not a single ellipsis character, so its length is 3 in the offsets below.
        /// </summary>
        private const string Ellipsis = "...";

        /// <summary>
        /// Set by SetMaxLines and outside text changes; checked in OnDraw to rebuild the text once.
        /// </summary>
        private bool isStale;
        /// <summary>
        /// True only while ResetText sets the text, so that change does not make the text stale
        /// again.
        /// </summary>
        private bool programmaticChange;
        private float lineAdditionalVerticalPadding;
        /// <summary>
        /// -1 means no limit, in which case ResetText leaves the text as it is.
        /// </summary>
        private int maxLines = -1;
        private float lineSpacingMultiplier = 1.0f;

        public HtmlEllipsizeTextView(Context context) : base(context)
        {
        }

        public string HtmlText { get; set; }

        public override void SetMaxLines(int maxLines)
        {
            base.SetMaxLines(maxLines);
            this.maxLines = maxLines;
            isStale = true;
        }
        public int GetMaxLines()
        {
            return maxLines;
        }

        public override void SetLineSpacing(float add, float mult)
        {
            // Saved so the measuring layouts use the same spacing as the view itself.
            lineAdditionalVerticalPadding = add;
            lineSpacingMultiplier = mult;

            base.SetLineSpacing(add, mult);
        }

        protected override void OnTextChanged(ICharSequence text, int start, int before, int after)
        {
            base.OnTextChanged(text, start, before, after);

            if (!programmaticChange)
            {
                isStale = true;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (isStale)
            {
                // The built-in ellipsizing is turned off because the text is cut by hand below.
                Ellipsize = null;
                ResetText();
            }
            base.OnDraw(canvas);
        }

        private void ResetText()
        {
            var maxLines = GetMaxLines();
            if (maxLines == -1)
            {
                isStale = false;
                return;
            }

            // HtmlText is parsed again each time; a null value is treated as empty text.
            var formatted = Html.FromHtml(HtmlText ?? string.Empty, FromHtmlOptions.ModeCompact);
            var fullText = formatted.ToString();

            var layout = CreateWorkingLayout(fullText);

            if (layout.LineCount > maxLines)
            {
                // Gives the offset just past the last visible character of the last allowed line.
                var lastCharShown = layout.GetLineVisibleEnd(maxLines - 1);

                fullText = fullText.Substring(0, lastCharShown).Trim();
                // Drops one character at a time until the text plus "..." fits in the allowed line
                // count.
                while (CreateWorkingLayout(fullText + Ellipsis).LineCount > maxLines)
                {
                    fullText = fullText.Substring(0, fullText.Length - 1);
                }

                programmaticChange = true;
                try
                {
                    // Working on the formatted text keeps its spans; the plain string only
                    // supplies the cut position.
                    var formattedText = new SpannableString(formatted);
                    var result = new SpannableStringBuilder(formattedText);
                    // The three characters after the cut are replaced with "...", then everything
                    // after it is deleted.
                    result = (SpannableStringBuilder)result.Replace(fullText.Length, fullText.Length + Ellipsis.Length, Ellipsis);
                    result = (SpannableStringBuilder)result.Delete(fullText.Length + Ellipsis.Length, result.Length());

                    SetText(result, BufferType.Spannable);
                }
                finally
                {
                    programmaticChange = false;
                }
            }

            isStale = false;
        }
        private Layout CreateWorkingLayout(string workingText)
        {
            // Uses the view's inner width, without padding, so the measured lines match what will
            // be drawn.
            return new StaticLayout(workingText, Paint, Width - PaddingLeft - PaddingRight,
                Android.Text.Layout.Alignment.AlignNormal, lineSpacingMultiplier, lineAdditionalVerticalPadding,
                false /* include pad */);
        }
    }
}
