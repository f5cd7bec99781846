// Stands in for what the Android renderers do as pages and list rows come on and off screen:
// pages get SendAppearing/SendDisappearing, are marked platform-enabled (so their pending alerts
// are shown), and list rows raise ListView.ItemAppearing once each. The text screen has no fold,
// so every row of a list on screen counts as shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BrasaBex.Droid.Platform
{
    public class PageTracker
    {
        private readonly ConditionalWeakTable<ListView, HashSet<object>> shownRows = new ConditionalWeakTable<ListView, HashSet<object>>();
        private List<Page> shown = new List<Page>();

        /// <summary>
        /// Raised once for each page as it gets its renderer.
        /// </summary>
        public event Action<Page> PageRendered;

        /// <summary>
        /// Brings the platform state up to date with the screen; true when it raised anything
        /// (which may have started more work).
        /// </summary>
        public bool Update(Application application, Dialogs dialogs)
        {
            var changed = false;
            var pages = Screen.VisiblePages(application).ToList();
            foreach (var gone in shown.AsEnumerable().Reverse().Where(p => !pages.Contains(p)).ToList())
            {
                gone.SendDisappearing();
                changed = true;
            }

            // Every page with a renderer: MainPage, the modal pages and the pages on screen.
            var main = application.MainPage;
            var rendered = pages.Concat(main == null ? new Page[0] : main.Navigation.ModalStack.Prepend(main))
                .Concat(pages.OfType<TabbedPage>().SelectMany(t => t.Children));
            foreach (var page in rendered.Distinct())
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                    PageRendered?.Invoke(page);
                    changed = true;
                }
            }

            foreach (var page in pages)
            {
                if (!shown.Contains(page))
                {
                    page.SendAppearing();
                    changed = true;
                }
            }

            shown = pages;

            foreach (var row in Screen.Read(application, dialogs).Items.Where(i => i.Kind == ItemKind.Row))
            {
                var rows = shownRows.GetOrCreateValue(row.List);
                var item = row.Cell.BindingContext;
                if (item != null && rows.Add(item))
                {
                    row.List.SendCellAppearing(row.Cell);
                    changed = true;
                }
            }

            return changed;
        }
    }
}
