/*
 * Contract for reading the device's position asynchronously as a DeviceLocation.
 */
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface ILocationService
    {
        Task<DeviceLocation> GetLocationAsync();
    }
}
