/*
 * Declares permission requests and status checks for notifications and location; only
 * GetLocationPermissionStatus is synchronous.
 */
using System.Threading.Tasks;
using BrasaBex.Models;

namespace BrasaBex.Services
{
    public interface IPermissionService
    {
        /// <summary>
        /// forceHardAsk is optional and false unless a caller sets it.
        /// </summary>
        Task<PermissionStatus> RequestNotificationPermission(bool forceHardAsk = false);
        Task<PermissionStatus> RequestLocationPermissionAsync();
        PermissionStatus GetLocationPermissionStatus();
        Task<PermissionStatus> GetNotificationPermissionStatus();
        Task<bool> NotificationsPermissionEnabled();
    }   
}
