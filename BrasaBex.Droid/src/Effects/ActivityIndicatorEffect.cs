/*
 * Shows a full-screen busy overlay over a page while the page's IsBusy is true. OnAttached
 * inflates the overlay layout without a parent and paints its background with the color set on the
 * shared Forms effect. Each IsBusy change then posts a visibility update to the main thread, which
 * adds the overlay to the container's root view or takes it out again. OnDetached removes and
 * disposes the overlay, so it is never left in the view tree after the effect goes away.
 */
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;
using BrasaBex.Droid.Effects;
using Android.App;
using BrasaBex;
using Android.Content;

[assembly: ExportEffect(typeof(ActivityIndicatorEffect), nameof(ActivityIndicatorEffect))]
namespace BrasaBex.Droid.Effects
{
    public class ActivityIndicatorEffect : PlatformEffect
    {
        private BrasaBex.Views.Effects.ActivityIndicatorEffect? activityIndicatorEffect;
        private View? activityIndicatorView;

        protected override void OnAttached()
        {
            // Reads the Forms-side effect instance from the element, because it carries the
            // overlay's BackgroundColor.
            activityIndicatorEffect = (BrasaBex.Views.Effects.ActivityIndicatorEffect?)Element.Effects.FirstOrDefault(e => e is BrasaBex.Views.Effects.ActivityIndicatorEffect);

            LayoutInflater layoutInflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);

            // Inflated with a null root so it is not yet in any hierarchy; it is only attached
            // when the page becomes busy.
            activityIndicatorView = layoutInflater.Inflate(Resource.Layout.activityIndicator, null);
            activityIndicatorView.SetBackgroundColor(activityIndicatorEffect.BackgroundColor.ToAndroid());
        }

        protected override void OnDetached()
        {
            activityIndicatorView.RemoveFromParent();
            activityIndicatorView.Dispose();
            activityIndicatorView = null;
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            // Reacts only to IsBusy; other page property changes leave the overlay as it is.
            if (args.PropertyName == Page.IsBusyProperty.PropertyName)
            {
                // Posted to the main thread because the update adds views to or removes them from
                // the Android view tree.
                Device.BeginInvokeOnMainThread(UpdateActivityIndicatorVisibility);
            }
        }

        /// <summary>
        /// Adding places the overlay as the last child of the root view, so it draws above the page
        /// content.
        /// </summary>
        private void ShowHideActivityIndicator(bool visible)
        {
            if (visible)
            {
                (Container.RootView as ViewGroup)?.AddView(activityIndicatorView);
            }
            else
            {
                activityIndicatorView.RemoveFromParent();
            }
        }

        void UpdateActivityIndicatorVisibility()
        {
            // A non-page element, or no element, counts as not busy, so the overlay is removed.
            ShowHideActivityIndicator((Element as Page)?.IsBusy ?? false);
        }
    }
}
