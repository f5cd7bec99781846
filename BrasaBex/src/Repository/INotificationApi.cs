/*
 * Refit client for the user's notifications and chat: paged list, unread count, single fetch, mark
 * as read, delete and a chat-viewed report. Each call sends the session token in the
 * X-Session-Token header.
 */
using System;
using System.Threading.Tasks;
using BrasaBex.Repository.Models;
using Refit;

namespace BrasaBex.Repository
{
    public interface INotificationApi
    {
        /// <summary>
        /// A null continuation asks for the first page; the last page has no continuation.
        /// </summary>
        [Get("/api/notifications")]
        Task<NotificationListResponse> FetchNotifications([Header("X-Session-Token")] string sessionToken, int pageSize, string continuation);

        [Get("/api/notifications/unread")]
        Task<UnreadNotificationsResponse> FetchUnreadNotificationsCount([Header("X-Session-Token")] string sessionToken);

        /// <summary>
        /// The Guid fills the {notificationId} path segment, matched by its parameter name.
        /// </summary>
        [Get("/api/notifications/{notificationId}")]
        Task<NotificationResponse> FetchNotification([Header("X-Session-Token")] string sessionToken, Guid notificationId);

        [Post("/api/notifications/{notificationId}/read")]
        Task ReadNotification([Header("X-Session-Token")] string sessionToken, Guid notificationId);

        [Delete("/api/notifications/{notificationId}")]
        Task DeleteNotification([Header("X-Session-Token")] string sessionToken, Guid notificationId);

        /// <summary>
        /// Unlike the other calls, this one sends a JSON BookingInfoModel as its body instead of
        /// path values.
        /// </summary>
        [Post("/api/chat/viewed")]
        Task ChatViewed([Header("X-Session-Token")] string sessionToken, [Body] BookingInfoModel bookingInfo);
    }
}
