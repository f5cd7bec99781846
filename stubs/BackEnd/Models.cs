// Stands in for the app's API server: the request parts it reads and the reply shapes of its
// device, content, notification and profile API, as the app's Refit interfaces send and read them
// (Newtonsoft, PascalCase member names).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BackEnd
{
    public class DeviceInfo
    {
        public string AppVersion { get; set; }
    }

    public class UserInfo
    {
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string RegionCode { get; set; }
    }

    public class DeviceSessionRequest
    {
        public DeviceInfo DeviceInfo { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public class UnreadNotificationsStatus
    {
        public int OffersCount { get; set; }
        public int ChatCount { get; set; }
    }

    public class SessionInfo
    {
        public string SessionToken { get; set; }
        public DateTimeOffset SessionExpiresAtUtc { get; set; }
        public string WarningMessage { get; set; }
        public IDictionary<string, string> Settings { get; set; }
        public UnreadNotificationsStatus UnreadNotificationsStatus { get; set; }
        public string OAuth2Code { get; set; }
    }

    public class FailedResponse
    {
        public string ErrorMessage { get; set; }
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

    public class NotificationList
    {
        public List<Notification> Notifications { get; set; }
        public string Continuation { get; set; }
    }

    public class NotificationListResponse
    {
        public NotificationList Results { get; set; }
    }

    public class NotificationDetail
    {
        public string FullContent { get; set; }
    }

    public class NotificationResponse
    {
        public NotificationDetail Notification { get; set; }
    }

    public class UnreadNotificationsResponse
    {
        public UnreadNotificationsStatus UnreadNotificationsStatus { get; set; }
    }

    public class ProfileSettings
    {
        public bool ChatNotificationsEnabled { get; set; }
        public bool OfferNotificationsEnabled { get; set; }
    }

    public class ProfileSettingsResponse
    {
        public ProfileSettings Settings { get; set; }
    }

    public class ContentResponse
    {
        public JObject Content { get; set; }
    }

    // Data files (Data/*.json)

    /// <summary>Mobile number plan of one region (Data/regions.json).</summary>
    public class PhoneRule
    {
        public string RegionCode { get; set; }
        public int CountryPhoneCode { get; set; }
        /// <summary>National trunk prefix dropped before checking, e.g. "0".</summary>
        public string TrunkPrefix { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        /// <summary>Leading digits a mobile number of the region starts with.</summary>
        public List<string> MobilePrefixes { get; set; }
    }

    /// <summary>Data/server.json.</summary>
    public class ServerSettings
    {
        public string MinimumAppVersion { get; set; }
        public string LatestAppVersion { get; set; }
        public int SessionLifetimeMinutes { get; set; }
        public double TimeToRefreshContentMinutes { get; set; }
        public double TimeToChangeImageMinutes { get; set; }
    }

    /// <summary>One notification of Data/notifications.json; {FirstName}, {LastName} and
    /// {Salutation} in its texts are filled in per user.</summary>
    public class NotificationTemplate
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public DateTime SentUtc { get; set; }
        public string ThumbnailUrl { get; set; }
        public string FullContent { get; set; }
        /// <summary>Regions whose members get it; empty or missing = everyone.</summary>
        public List<string> Regions { get; set; }
    }

    /// <summary>A notification the server sends a member, named by the phone number that keys
    /// it (E.164, e.g. "+34612345678").</summary>
    public class NewNotification
    {
        public string PhoneNumber { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string FullContent { get; set; }
    }

    /// <summary>Data/users.json: what a new member starts with.</summary>
    public class UserSeed
    {
        public int ChatUnread { get; set; }
        public ProfileSettings Settings { get; set; }
        public List<string> ViewedNotifications { get; set; }
    }
}
