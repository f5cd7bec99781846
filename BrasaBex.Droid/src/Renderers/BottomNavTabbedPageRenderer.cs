/*
 * Gives the app's main tabbed page a bottom bar with hidden tab labels, a notification badge on
 * one tab, and a hook for re-tapping the current tab. OnElementChanged runs four setup steps in
 * order. First it hides the labels and adds the badge view; then it subscribes to badge changes on
 * the tab pages, and the first state update needs that view to exist already. Setup finds its
 * targets by walking the renderer's whole native view tree with GetAllChildViews. Only one badge
 * view is kept, on the tab whose title matches a localized string, and every page that has a badge
 * drives that same view.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using BrasaBex.Common;
using BrasaBex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(MainPage), typeof(BrasaBex.Droid.Renderers.BottomNavTabbedPageRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class BottomNavTabbedPageRenderer : TabbedPageRenderer
    {
        /// <summary>
        /// Deferred LINQ query over the tab pages. It is evaluated again each time it is
        /// enumerated, so Dispose walks Element.Children as they are at that moment.
        /// </summary>
        private IEnumerable<BaseHomePage> pagesWithBadge;
        /// <summary>
        /// The one badge view added to the matching tab. Any page with HasNotificationBadge toggles
        /// its visibility.
        /// </summary>
        private View badgeView;
        /// <summary>
        /// A tab gets the badge when its menu title equals this string exactly.
        /// </summary>
        private readonly string TabWithBadgeName = Strings.ConciergeDesk_Title;

        public BottomNavTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            // Base setup builds the native bottom navigation views that the following steps search
            // for.
            base.OnElementChanged(e);
            RemoveLabels();
            AddNotificationBadge();
            SetBadgePropertyChangedEventHandler();
            SetNavigationItemReselectedHandler();
        }

        private void SetBadgePropertyChangedEventHandler()
        {
            // Tabs that are not NavigationPages, or whose root is not a BaseHomePage, are skipped.
            pagesWithBadge = Element.Children
                .OfType<NavigationPage>()
                .Select(page => page.RootPage)
                .Where(page => page != null)
                .OfType<BaseHomePage>();

            foreach (var page in pagesWithBadge)
            {
                page.PropertyChanged += BadgePagePropertyChanged;
                // Applies the current badge state at once, without waiting for a later property
                // change.
                UpdateBadgeIconState(page);
            }
        }

        private void SetNavigationItemReselectedHandler()
        {
            // Every BottomNavigationView found in the tree gets the handler.
            var children = GetAllChildViews(ViewGroup);
            foreach (var child in children)
            {
                if (child is BottomNavigationView bottomNavigationView)
                {
                    bottomNavigationView.NavigationItemReselected += OnTabReselected;
                }
            }
        }

        private void OnTabReselected(object sender, BottomNavigationView.NavigationItemReselectedEventArgs e)
        {
            (this.Element as MainPage).OnCurrentPageReselected();
        }

        private void BadgePagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the page are ignored.
            if (e.PropertyName == BaseHomePage.IsNotificationBadgeVisibleProperty.PropertyName)
            {
                if (sender is BaseHomePage page)
                {
                    UpdateBadgeIconState(page);
                }
            }
        }

        private void RemoveLabels()
        {
            var views = GetAllChildViews(ViewGroup);

            // Converts 9 dp to pixels, rounded to the nearest whole pixel. At density 2.75 this
            // gives 9 × 2.75 + 0.5 = 25.25, which becomes 25 px.
            var density = Resources.DisplayMetrics.Density;
            var marginInDp = 9;
            var marginInPx = (int)((marginInDp * density) + 0.5f);

            foreach (var view in views)
            {
                if (view is BottomNavigationItemView bottomNavigationItemView)
                {
                    // Only the top padding changes, which moves each tab's contents down in place
                    // of the label.
                    bottomNavigationItemView.SetPadding(
                        bottomNavigationItemView.PaddingLeft,
                        marginInPx,
                        bottomNavigationItemView.PaddingRight,
                        bottomNavigationItemView.PaddingBottom);
                }
                else if (view is TextView textView)
                {
                    // Labels are made transparent rather than removed, so their TextViews still
                    // take up space in the layout.
                    textView.SetTextColor(Color.Transparent.ToAndroid());
                }
            }
        }

        /// <summary>
        /// Returns every view below the given one, depth first. A view that is not a ViewGroup
        /// returns a list holding just itself.
        /// </summary>
        private List<View> GetAllChildViews(View view)
        {
            if (!(view is ViewGroup viewGroup))
            {
                return new List<View> { view };
            }

            var allChildren = new List<View>();
            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);

                var childAndItsChildren = new List<View> { child };
                // For a leaf child, the recursive call returns the child itself, so it is added
                // twice. The Distinct call below drops the duplicate.
                childAndItsChildren.AddRange(GetAllChildViews(child));

                allChildren.AddRange(childAndItsChildren);
            }

            return allChildren.Distinct().ToList();
        }

        private BottomNavigationMenuView GetBottomNavigationMenuView(List<View> views)
        {
            foreach (var view in views)
            {
                if (view is BottomNavigationMenuView menuView)
                {
                    return menuView;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the menu's direct children are checked. The first item with a matching title is
        /// returned, or null if none matches.
        /// </summary>
        private BottomNavigationItemView GetItemWithBadge(BottomNavigationMenuView bottomNav)
        {
            for (var i = 0; i < bottomNav.ChildCount; i++)
            {
                if (bottomNav.GetChildAt(i) is BottomNavigationItemView tab)
                {
                    if (tab.ItemData.Title == TabWithBadgeName)
                    {
                        return tab;
                    }
                }
            }

            return null;
        }

        private void AddNotificationBadge()
        {
            var children = GetAllChildViews(ViewGroup);
            var bottomNav = GetBottomNavigationMenuView(children);
            if (bottomNav == null)
            {
                return;
            }

            var itemWithBadge = GetItemWithBadge(bottomNav);

            // Inflating with bottomNav as the parent, but not attaching it, gives the view layout
            // parameters that can be copied below.
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.tabbed_page_badge_icon, bottomNav, false);
            badgeView = view;

            var lp = new FrameLayout.LayoutParams(view.LayoutParameters)
            {
                Gravity = GravityFlags.CenterHorizontal
            };
            lp.TopMargin = (int)Resources.GetDimension(Resource.Dimension.tabbed_page_badge_icon_offset_top);
            lp.LeftMargin = (int)Context.ToPixels(8);

            // The badge starts hidden. It becomes visible only when a page reports
            // IsNotificationBadgeVisible.
            badgeView.Visibility = ViewStates.Invisible;

            // If no tab matches, the view is not added, but badgeView is still assigned, so
            // visibility updates have no effect on screen.
            itemWithBadge?.AddView(view, lp);
        }

        private void UpdateBadgeIconState(BaseHomePage page)
        {
            // Pages without a badge never change the shared badge view.
            if (page.HasNotificationBadge)
            {
                badgeView.Visibility = page.IsNotificationBadgeVisible ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var page in pagesWithBadge)
            {
                page.PropertyChanged -= BadgePagePropertyChanged;
            }

            base.Dispose(disposing);
        }
    }
}
