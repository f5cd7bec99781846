// Stands in for Plugin.Geolocator.Abstractions (the Xam.Plugin.Geolocator package): the
// geolocator interface, its position and its error, with only the members this app calls.
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationEnabled { get; }

        /// <summary>
        /// The last position the device knew, or null when it knows none.
        /// </summary>
        Task<Position> GetLastKnownLocationAsync();

        Task<Position> GetPositionAsync();
    }

    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Location switched off: no last known position, and asking for one fails.
    /// </summary>
    internal sealed class DisabledGeolocator : IGeolocator
    {
        public bool IsGeolocationEnabled => false;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult<Position>(null);

        public Task<Position> GetPositionAsync() =>
            Task.FromException<Position>(new GeolocationException("Location is switched off on this device."));
    }
}
