/*
 * Data shapes for the notification centre: unread offer and chat counts, pages of notification
 * summaries, one notification's body, booking text, and reply wrappers that each carry one of
 * these in a single property.
 */
using System;
using System.Collections.Generic;

namespace BrasaBex.Repository.Models
{
    public class UnreadNotificationsStatus
    {
        /// <summary>
        /// A new instance with both counts at zero is built on every read, so a caller can change
        /// it without affecting anyone else who holds one.
        /// </summary>
        public static UnreadNotificationsStatus Default => new UnreadNotificationsStatus();

        public int OffersCount { get; set; }
        public int ChatCount { get; set; }
        /// <summary>
        /// Computed on each read rather than stored, for example 2 offers and 3 chats give 5.
        /// </summary>
        public int Total => OffersCount + ChatCount;
    }

    /// <summary>
    /// One or more pages of notifications; a null or empty Continuation means the last page.
    /// </summary>
    public class NotificationList
    {
        public List<Notification> Notifications { get; set; } = new List<Notification>();
        public string Continuation { get; set; }
    }

    public class Notification
    {
        public Guid NotificationId { get; set; }
        public bool Viewed { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public DateTime SentUtc { get; set; }
        public string ThumbnailUrl { get; set; }
    }

    public class NotificationDetail
    {
        /// <summary>
        /// The HTML body.
        /// </summary>
        public string FullContent { get; set; }
    }

    public class BookingInfoModel
    {
        public string BookingInfo { get; set; }
    }

    public class NotificationListResponse
    {
        public NotificationList Results { get; set; }
    }

    public class UnreadNotificationsResponse
    {
        public UnreadNotificationsStatus UnreadNotificationsStatus { get; set; }
    }

    public class NotificationResponse
    {
        public NotificationDetail Notification { get; set; }
    }
}
