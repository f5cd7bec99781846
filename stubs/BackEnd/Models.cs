// Stands in for the app's API server: the request and reply shapes of its device, content,
// notification and profile API, as the app's Refit interfaces send and read them (Newtonsoft,
// PascalCase member names).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BackEnd
{
    public class DeviceInfo
    {
        public string AppBundleId { get; set; }
        public string AppVersion { get; set; }
        public int AppBuildType { get; set; }
        public string DeviceName { get; set; }
        public string DeviceModel { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
    }

    public class UserInfo
    {
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string ZipCode { get; set; }
        public string Bin { get; set; }
        public string RegionCode { get; set; }
    }

    public class DeviceLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class DeviceSessionRequest
    {
        public DeviceInfo DeviceInfo { get; set; }
        public double UtcOffsetMinutes { get; set; }
        public UserInfo UserInfo { get; set; }
        public string Source { get; set; }
        public DeviceLocation Location { get; set; }
        public string PnsToken { get; set; }
    }

    public class UnreadNotificationsStatus
    {
        public int OffersCount { get; set; }
        public int ChatCount { get; set; }
        public int Total => OffersCount + ChatCount;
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

    public class BookingInfoModel
    {
        public string BookingInfo { get; set; }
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

    /// <summary>Data/users.json: what a member starts with, by phone number (E.164).</summary>
    public class UserSeed
    {
        public string Phone { get; set; }
        public int ChatUnread { get; set; }
        public ProfileSettings Settings { get; set; }
        public List<string> ViewedNotifications { get; set; }
        public List<string> DeletedNotifications { get; set; }
    }

    public class UserSeeds
    {
        public UserSeed Defaults { get; set; }
        public List<UserSeed> Users { get; set; }
    }
}
