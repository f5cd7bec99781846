/*
 * Replaces the renderer for every Forms Button. When a button has both an image and text, the
 * image and text are drawn centred together as one block. CenterImageAndText left-aligns the
 * native content and turns on drawing. OnDraw then shifts the canvas so the whole block sits in
 * the middle. The centring is re-run when the image or text changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Text.Method;
using BrasaBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            CenterImageAndText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.ImageProperty.PropertyName || e.PropertyName == Button.TextProperty.PropertyName)
            {
                // Re-applied because a new image or text changes the width of the block being
                // centred.
                CenterImageAndText();
            }
        }

        private void CenterImageAndText()
        {
            if (Control != null)
            {
                if (Element?.Image != null)
                {
                    if (!string.IsNullOrEmpty(Element?.Text))
                    {
                        // Left gravity starts the content at the left edge. This gives OnDraw a
                        // known starting point to shift from.
                        Control.Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                        // Without this, a view group skips OnDraw, and no centring shift would
                        // happen.
                        SetWillNotDraw(false);
                    }
                }
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            // Index 0 is the left compound drawable. Buttons without one are drawn unchanged.
            var drawables = Control.GetCompoundDrawables();
            var drawableLeft = drawables[0];
            if (drawableLeft != null)
            {
                var width = this.Width - this.PaddingLeft - this.PaddingRight;
                // Measures the text as it is displayed, after any transformation such as
                // upper-casing, so the width matches what is drawn.
                var text = Control.TransformationMethod == null ? Control.Text : Control.TransformationMethod.GetTransformation(Control.Text, this);
                var textWidth = Control.Paint.MeasureText(text);
                var drawableWidth = drawableLeft != null ? drawableLeft.IntrinsicWidth : 0;
                var padding = textWidth > 0 && drawableLeft != null ? Control.CompoundDrawablePadding : 0;
                var bodyWidth = textWidth + drawableWidth + padding;
                // Example: width 300, text 100, icon 24 and padding 8 give a body of 132. The
                // canvas then moves right by (300 - 132) / 2 = 84.
                canvas.Translate((width - bodyWidth) / 2, 0);
            }

            base.OnDraw(canvas);
        }
    }
}
