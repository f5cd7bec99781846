/*
 * Data exchanged when a device opens a session. The request carries the device, the user, the
 * location, the push token, the offset from UTC and the call source. The reply carries the session
 * token with its expiry, server settings, unread counts and a chat code. FailedResponse holds the
 * message from an API error reply.
 */
using System;
using System.Collections.Generic;
using BrasaBex.Models;
using BrasaBex.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrasaBex.Repository.Models
{
    public class SessionInfo
    {
        public string SessionToken { get; set; }
        public DateTimeOffset SessionExpiresAtUtc { get; set; }
        /// <summary>
        /// Set when a newer app version is available.
        /// </summary>
        public string WarningMessage { get; set; }
        /// <summary>
        /// Server settings, e.g. "TIME_TO_REFRESH_CONTENT" and "TIME_TO_CHANGE_IMAGE" as double text.
        /// </summary>
        public IDictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Not initialised here, so it stays null unless it is set or filled from a reply;
        /// UnreadNotificationsStatus.Default gives a zeroed value instead.
        /// </summary>
        public UnreadNotificationsStatus UnreadNotificationsStatus { get; set; }
        /// <summary>
        /// Authorisation code for the live chat.
        /// </summary>
        public string OAuth2Code { get; set; }
    }

    public class DeviceSessionRequest
    {
        /// <summary>
        /// Each argument goes straight into the property of the same role with no checks, so null
        /// or empty values pass through unchanged.
        /// </summary>
        public DeviceSessionRequest(DeviceInfo deviceInfo, double utcOffsetMinutes, UserInfo userInfo, SessionCallSource source, DeviceLocation location, string pnsToken)
        {
            DeviceInfo = deviceInfo;
            UtcOffsetMinutes = utcOffsetMinutes;
            UserInfo = userInfo;
            Source = source;
            Location = location;
            PnsToken = pnsToken;
        }

        public DeviceInfo DeviceInfo { get; set; }
        public double UtcOffsetMinutes { get; set; }
        public UserInfo UserInfo { get; set; }
        /// <summary>
        /// Serialized as the member's name rather than its number, for example
        /// SessionCallSource.OpenApp is written as "OpenApp", so reordering the enum does not
        /// change what is sent.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SessionCallSource Source { get; set; }
        public DeviceLocation Location { get; set; }
        public string PnsToken { get; set; }
    }

    public class UserInfo
    {
        /// <summary>
        /// All eight values are stored as given, with no check for null, format or length.
        /// </summary>
        public UserInfo(string salutation, string firstName, string lastName, string email, string phoneNumber, string zipCode, string bin, string regionCode)
        {
            Salutation = salutation;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            PhoneNumber = phoneNumber;
            ZipCode = zipCode;
            Bin = bin;
            RegionCode = regionCode;
        }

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
        /// <summary>
        /// Both values are stored as given, with no range check.
        /// </summary>
        public DeviceLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Body of an API error reply.
    /// </summary>
    public class FailedResponse
    {
        public string ErrorMessage { get; set; }
    }
}
