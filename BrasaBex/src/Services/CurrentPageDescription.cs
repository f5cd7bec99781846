/*
 * Names the three screens that can be recorded as the current page.
 */
namespace BrasaBex.Services
{
    public enum CurrentPageDescription
    {
        Home,
        NotificationCenter,
        Settings
    }
}
