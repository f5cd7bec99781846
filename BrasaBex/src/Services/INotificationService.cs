/*
 * Declares the notification contract, which pairs observable fetches for the list, one
 * notification and the unread status with task-based calls. The task-based calls fetch the next
 * page, update cached unread counts or status, and remove or mark notifications as read, either
 * remotely or only in the local cache.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;

namespace BrasaBex.Services
{
    public interface INotificationService
    {       
        IObservable<NotificationList> FetchNotifications();
        /// <summary>
        /// Unlike FetchNotifications, this returns a single task result rather than an observable
        /// stream.
        /// </summary>
        Task<NotificationList> FetchNextNotifications();
        IObservable<NotificationDetail> FetchNotification(Guid id);
        IObservable<UnreadNotificationsStatus> FetchUnreadNotificationsStatus();
        /// <summary>
        /// chatCount is optional and defaults to null, so a caller may update only the offers
        /// count.
        /// </summary>
        Task UpdateCachedUnreadNotificationsCount(int? offersCount, int? chatCount = null);
        Task UpdateCachedUnreadNotificationsStatus(UnreadNotificationsStatus status);
        Task RemoveNotificationFromLocalCache(Guid notificationId);
        Task<bool> RemoveNotification(Guid notificationId);
        Task ReadNotification(Guid notificationId);
        Task MarkAsReadInLocalCache(Guid notificationId);
        Task ChatViewed(string bookingInfo = null);
        Task<UnreadNotificationsStatus> GetCachedUnreadNotificationsStatus();
    }
}
