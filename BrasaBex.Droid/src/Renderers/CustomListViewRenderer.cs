/*
 * Renders every Xamarin.Forms ListView as a native list with no vertical scrollbar and a
 * transparent selector, both applied once the base renderer has built the control.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(BrasaBex.Droid.Renderers.CustomListViewRenderer))]
namespace BrasaBex.Droid.Renderers
{
    /// <summary>
    /// List without a scrollbar or a row-selection highlight.
    /// </summary>
    public class CustomListViewRenderer : ListViewRenderer
    {
        public CustomListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            // Styling needs the native list, so nothing is set while Control is null.
            if (Control == null)
            {
                return;
            }

            Control.VerticalScrollBarEnabled = false;
            // A transparent selector hides the pressed-row highlight.
            Control.SetSelector(Android.Resource.Color.Transparent);
        }
    }
}
