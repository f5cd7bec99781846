/*
 * Returns the device position, falling back to a fixed default at latitude and longitude zero when
 * permission is not granted, geolocation is unsupported or disabled, no position comes back, or an
 * exception is thrown. A cached last known position is preferred over a fresh fix.
 */
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using Plugin.Geolocator;

namespace BrasaBex.Services
{
    public class LocationService : ILocationService
    {
        private readonly IPermissionService permissionService;

        private readonly DeviceLocation DefaultLocation = new DeviceLocation(0D, 0D); // Null Island

        public LocationService(IPermissionService permissionService)
        {
            this.permissionService = permissionService;
        }

        public async Task<DeviceLocation> GetLocationAsync()
        {
            try
            {
                // The checks run left to right and stop at the first false, so the geolocator is
                // queried only after permission is granted.
                if (permissionService.GetLocationPermissionStatus() == PermissionStatus.Granted && CrossGeolocator.IsSupported && CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    return await GetDeviceLocationAsync();
                }

                return DefaultLocation;
            }
            catch (System.Exception ex)
            {
                // Failures are logged and never propagated to the caller.
                Log.Error(ex);

                return DefaultLocation;
            }
        }

        private async Task<DeviceLocation> GetDeviceLocationAsync()
        {
            // Try to get the last known location first. This will be faster and doesn't require turning on GPS.
            var position = await CrossGeolocator.Current.GetLastKnownLocationAsync() ??
                           await CrossGeolocator.Current.GetPositionAsync();
            if (position != null)
            {
                return new DeviceLocation(position.Latitude, position.Longitude);
            }

            return DefaultLocation;
        }
    }
}
