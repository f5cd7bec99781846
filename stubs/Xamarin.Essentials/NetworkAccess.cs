// Stands in for Xamarin.Essentials' NetworkAccess (the Xamarin.Essentials package), with the
// package's values of the two states the host sets.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None = 1,
        Internet = 4,
    }
}
