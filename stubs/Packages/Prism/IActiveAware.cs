// Stand-in for Prism.Forms (not served here): implemented by a tab's view model; the navigation
// service sets IsActive on each tab root's view model when the TabbedPage's current tab changes.
using System;

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
