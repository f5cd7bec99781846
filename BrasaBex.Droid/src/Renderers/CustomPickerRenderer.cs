/*
 * Adapts the app's own Picker control on Android. It applies the shared entry style, the
 * placeholder colour and disables long press on the native field. It also links the element's
 * OnShowOptions event to a click on that field. The event is subscribed for the new element and
 * unsubscribed from the old one, so a recycled renderer does not keep reacting to a detached
 * picker.
 */
using System;
using Android.Content;
using BrasaBex.Droid.Renderers;
using BrasaBex.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Picker = BrasaBex.Views.Controls.Picker;

[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        private Context context;

        public CustomPickerRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (e.NewElement is Picker formsPicker)
                {
                    // Uses the same static styling as the custom entry renderers, so pickers and
                    // entries look alike.
                    BaseCustomEntryRenderer.SetStyle(Control);
                    Control.SetHintTextColor(formsPicker.PlaceholderColor.ToAndroid());
                    Control.LongClickable = false;
                    formsPicker.OnShowOptions += OnShowOptions;
                }
            }
            if (e.OldElement != null)
            {
                if (e.OldElement is Picker formsPicker)
                {
                    // Unsubscribing stops an old element from clicking a control that now belongs
                    // to another element.
                    formsPicker.OnShowOptions -= OnShowOptions;
                }
            }

        }

        private void OnShowOptions(object sender, EventArgs e)
        {
            // A programmatic click here acts like the user tapping the field.
            Control.PerformClick();
        }
    }
}
