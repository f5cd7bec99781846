/*
 * Adapts NavigationBarPage on Android. It sets the toolbar title font from the page's
 * TitleFontFamily, keeps the title horizontally centred, and lets a page's view model block going
 * back. OnViewAdded captures the toolbar when it is attached. The first TextView then added to the
 * toolbar is treated as the title and given the font. After each layout pass the title is
 * repositioned to the middle of the toolbar.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BrasaBex.Droid.Renderers;
using static BrasaBex.ViewModels.ViewModelBase;
using BrasaBex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

[assembly: ExportRenderer(typeof(NavigationBarPage), typeof(NavigationBarRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class NavigationBarRenderer : NavigationPageRenderer
    {
        private Context context;
        private Toolbar toolbar;
        private TextView titleTextView;

        public NavigationBarRenderer(Context context)
            : base(context)
        {
            this.context = context;
        }

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);
            // Exact type match: only a plain Toolbar is captured, not a subclass.
            if (child.GetType() == typeof(Toolbar))
            {
                toolbar = (Toolbar)child;
                toolbar.ChildViewAdded += ToolbarChildViewAdded;
            }
        }

        protected override async Task<bool> OnPopViewAsync(Page page, bool animated)
        {
            // When the page's view model implements IConfirmNavigateBack and CanGoBack returns
            // false, the pop is cancelled.
            if (page.BindingContext is IConfirmNavigateBack confirm && !await confirm.CanGoBack())
            {
                return false;
            }

            return await base.OnPopViewAsync(page, animated);
        }

        private void ToolbarChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            if (e.Child is TextView)
            {
                var navigationPage = this.Element as NavigationBarPage;
                if (navigationPage != null)
                {
                    var fontFamily = navigationPage.TitleFontFamily;
                    // Keeps only the part before the first '#'. For example, "Font.ttf#Font Name"
                    // becomes "Font.ttf", which is then loaded as an asset path.
                    fontFamily = fontFamily.Contains("#") ? fontFamily.Split('#').First() : fontFamily;
                    titleTextView = (TextView)e.Child;
                    var typeface = Typeface.CreateFromAsset(context.ApplicationContext.Assets, fontFamily);
                    titleTextView.Typeface = typeface;
                    // Unsubscribing after the first TextView means later text views in the toolbar
                    // keep their own font.
                    toolbar.ChildViewAdded -= ToolbarChildViewAdded;
                }
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (titleTextView != null)
            {
                // Both widths are halved with integer division before becoming floats. A toolbar
                // of 1080 and a title of 301 give 540 - 150 = 390 as the title's x.
                float toolbarCenter = toolbar.MeasuredWidth / 2;
                float titleCenter = titleTextView.MeasuredWidth / 2;
                titleTextView.SetX(toolbarCenter - titleCenter);
            }
        }
    }
}
