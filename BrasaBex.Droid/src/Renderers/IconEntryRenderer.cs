/*
 * Shows an optional icon at the right end of an IconEntry and turns taps on that icon into calls
 * to the element's OnIconTapped. SetIcon decides whether to show the icon from the icon name, the
 * display mode and the current text. It runs again whenever any of these or the icon size changes.
 * Showing the icon also installs a touch listener that tests whether the finger lifted over the
 * icon area. Font family, attributes and size are re-applied when the keyboard changes.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using BrasaBex.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(IconEntry), typeof(BrasaBex.Droid.Renderers.IconEntryRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class IconEntryRenderer : BaseCustomEntryRenderer
    {
        /// <summary>
        /// Null when the element is not an IconEntry. The setup in OnElementChanged checks for
        /// this.
        /// </summary>
        private IconEntry Entry => Element as IconEntry;

        public IconEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Setup runs only when an element is attached for the first time, not when one element
            // replaces another.
            if (e.OldElement != null || e.NewElement == null)
            {
                return;
            }

            if (Entry != null && !string.IsNullOrWhiteSpace(Entry.Icon))
            {
                SetIcon();
            }

            if (Control != null)
            {
                Control.Gravity = GravityFlags.CenterVertical;
            }

            UpdateFont();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == IconEntry.IconProperty.PropertyName ||
                e.PropertyName == IconEntry.IconWidthProperty.PropertyName ||
                e.PropertyName == IconEntry.IconHeightProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Entry.TextProperty.PropertyName)
            {
                // Text is included because WhenNotEmpty mode shows or hides the icon as the text
                // becomes empty or non-empty.
                SetIcon();
            }
            else if (e.PropertyName == InputView.KeyboardProperty.PropertyName)
            {
                // A keyboard change can reset the native typeface or size, so the font is applied
                // again.
                UpdateFont();
            }
        }

        private void SetIcon()
        {
            // Shown when an icon is named and mode is Always, or mode is WhenNotEmpty and
            // there is text; otherwise the drawable and touch listener are both removed.
            if (!string.IsNullOrWhiteSpace(Entry.Icon) &&
                (Entry.IconDisplayMode == IconEntry.DisplayMode.Always
                || Entry.IconDisplayMode == IconEntry.DisplayMode.WhenNotEmpty && !string.IsNullOrEmpty(Entry.Text)))
            {
                // Slot three is the right end of the field. GetIconX reads the icon's width from
                // that same slot.
                Control.SetCompoundDrawables(null, null, GetDrawable(Entry.Icon, Entry.IconWidth, Entry.IconHeight), null);
                Control.SetOnTouchListener(new OnTouchListener(Entry.OnIconTapped));
                return;
            }

            // Clears all compound drawables, including any whose bounds were set by hand.
            Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            Control.SetOnTouchListener(null);
        }

        private Drawable GetDrawable(string icon, double iconWidth, double iconHeight)
        {
            // The icon name is lowercased before lookup, because it is looked up by name among the
            // app's drawable resources.
            var id = Resources.GetIdentifier(icon.ToLowerInvariant(), "drawable", Context.PackageName);
            var drawable = ContextCompat.GetDrawable(Context, id);
            var density = Context.Resources.DisplayMetrics.Density;
            // Width and height are in dp and converted to px: 24 dp at density 3 gives 72 px. Set as
            // bounds, so bitmap, vector and other drawables are all scaled.
            drawable.SetBounds(0, 0, (int)(iconWidth * density), (int)(iconHeight * density));
            return drawable;
        }

        private void UpdateFont()
        {
            Control.Typeface = Android.Graphics.Typeface.Create(Entry.FontFamily, Entry.FontAttributes.ToTypefaceStyle());
            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
        }

        private class OnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            private readonly Action action;

            public OnTouchListener(Action action)
            {
                this.action = action;
            }

            /// <summary>
            /// Example: at width 400 px with a 72 px icon, lifting the finger at x 328 or more
            /// calls the action and consumes the touch. Other touches return false, so the field
            /// handles them normally.
            /// </summary>
            public bool OnTouch(View view, MotionEvent evt)
            {
                if (evt.Action == MotionEventActions.Up &&
                    evt.GetX() >= GetIconX((FormsEditText)view))
                {
                    action();
                    return true;
                }

                return false;
            }

            private int GetIconX(FormsEditText entry)
            {
                // Measured from the view's right edge by the icon's width. Padding and drawable
                // padding are not taken into account.
                return entry.Width - entry.GetCompoundDrawables()[2].Bounds.Width();
            }
        }
    }
}
