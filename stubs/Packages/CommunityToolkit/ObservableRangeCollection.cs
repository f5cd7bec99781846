// Stands in for Xamarin.CommunityToolkit's ObservableRangeCollection<T> (the
// Xamarin.CommunityToolkit package); the app only uses what ObservableCollection<T> offers.
using System.Collections.ObjectModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
    }
}
