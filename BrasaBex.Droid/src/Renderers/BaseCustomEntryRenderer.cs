/*
 * Replaces the renderer for every Xamarin.Forms Entry on Android. The native field gets no
 * background or padding, and plain text entries get a visible-password input type. After every
 * text change, characters outside a fixed Latin range are removed and the cleaned text is written
 * back to the Entry.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Text;
using Xamarin.Forms;
using Android.Graphics;
using System.Text.RegularExpressions;
using Android.Views;

[assembly: ExportRenderer(typeof(Entry), typeof(BrasaBex.Droid.Renderers.BaseCustomEntryRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class BaseCustomEntryRenderer : EntryRenderer
    {
        public BaseCustomEntryRenderer(Context context): base(context)
        {
        }

        /// <summary>
        /// Public and static, so other renderers can apply the same borderless look to their own
        /// EditText.
        /// </summary>
        public static void SetStyle(EditText control)
        {
            control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            control.SetPadding(0, 0, 0, 0);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if(Control != null)
            {
                SetStyle(Control);

                // Numeric, telephone, email and password entries keep their own input types. Only
                // the other text entries get this input type.
                if(Element.Keyboard != Keyboard.Numeric &&
                   Element.Keyboard != Keyboard.Telephone &&
                   Element.Keyboard != Keyboard.Email &&
                   !Element.IsPassword)
                {
                    Control.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
                }
            }
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(Element.Text))
                {
                    //https://stackoverflow.com/questions/34865400/how-can-i-blacklist-android-emoji-letters
                    var sanitizedText = Element.Text;
                    // \p{Cs} matches UTF-16 surrogate halves, which removes emoji and other
                    // characters outside the Basic Multilingual Plane. For example "Olá😀" becomes
                    // "Olá".
                    sanitizedText = Regex.Replace(sanitizedText, @"\p{Cs}", string.Empty);
                    // Keeps only ASCII (U+0000–U+007F) and U+00C0–U+017F. The "á" in "Olá" is
                    // U+00E1 and stays, while other scripts are stripped.
                    sanitizedText = Regex.Replace(sanitizedText, @"[^\u0000-\u007F\u00C0-\u017F]+", string.Empty);

                    // Writing Text back runs this handler again, and that second pass finds
                    // nothing more to strip.
                    Element.Text = sanitizedText;
                }
            }
        }
    }
}
