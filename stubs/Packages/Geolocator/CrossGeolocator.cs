// Stands in for Plugin.Geolocator's CrossGeolocator (the Xam.Plugin.Geolocator package): a
// device whose location service is switched off, so no position is known.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new DisabledGeolocator();
    }
}
