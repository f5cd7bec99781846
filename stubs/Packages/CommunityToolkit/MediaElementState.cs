// Stands in for Xamarin.CommunityToolkit's MediaElementState (the Xamarin.CommunityToolkit
// package).
namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
    }
}
