// Stands in for the app's API server: its members, sessions, notifications and settings, held in
// memory and seeded from the data files in Data/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackEnd
{
    public class ApiError : Exception
    {
        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class Store
    {
        public const string InvalidPhoneNumber = "Unsupported or invalid phone number ";

        private readonly object gate = new object();
        private readonly ServerSettings settings;
        private readonly Dictionary<string, PhoneRule> phoneRules;
        private readonly List<NotificationTemplate> templates;
        private readonly UserSeed seed;
        private readonly JObject content;
        private readonly Dictionary<string, Member> members = new Dictionary<string, Member>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public Store(string dataFolder, IConfiguration overrides)
        {
            settings = Read<ServerSettings>(dataFolder, "server.json");
            overrides.Bind(settings);
            phoneRules = Read<List<PhoneRule>>(dataFolder, "regions.json")
                .ToDictionary(r => r.RegionCode, StringComparer.OrdinalIgnoreCase);
            templates = Read<List<NotificationTemplate>>(dataFolder, "notifications.json");
            seed = Read<UserSeed>(dataFolder, "users.json");
            content = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "content.json")));
        }

        private static T Read<T>(string folder, string name)
            => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(folder, name)));

        // *** Sessions ***

        public SessionInfo OpenSession(DeviceSessionRequest request)
        {
            if (request?.DeviceInfo == null || request.UserInfo == null)
                throw new ApiError(400, "The session request needs DeviceInfo and UserInfo");

            CheckAppVersion(request.DeviceInfo.AppVersion);
            var key = NormalisePhoneNumber(request.UserInfo.PhoneNumber, request.UserInfo.RegionCode);

            lock (gate)
            {
                if (!members.TryGetValue(key, out var member))
                {
                    member = NewMember(key, request.UserInfo.RegionCode);
                    members[key] = member;
                }

                member.Info = request.UserInfo;

                var now = DateTimeOffset.UtcNow;
                // Expired sessions are dropped whenever a new one opens.
                foreach (var expired in sessions.Where(s => s.Value.ExpiresAtUtc <= now).Select(s => s.Key).ToList())
                    sessions.Remove(expired);

                var session = new Session
                {
                    Token = RandomHex(32),
                    MemberKey = key,
                    ExpiresAtUtc = now.AddMinutes(settings.SessionLifetimeMinutes),
                    ChatCode = RandomHex(16)
                };
                sessions[session.Token] = session;

                return new SessionInfo
                {
                    SessionToken = session.Token,
                    SessionExpiresAtUtc = session.ExpiresAtUtc,
                    WarningMessage = UpdateWarning(request.DeviceInfo.AppVersion),
                    Settings = new Dictionary<string, string>
                    {
                        { "TIME_TO_REFRESH_CONTENT", settings.TimeToRefreshContentMinutes.ToString(CultureInfo.InvariantCulture) },
                        { "TIME_TO_CHANGE_IMAGE", settings.TimeToChangeImageMinutes.ToString(CultureInfo.InvariantCulture) }
                    },
                    UnreadNotificationsStatus = Unread(member),
                    OAuth2Code = session.ChatCode
                };
            }
        }

        /// <summary>
        /// Finds the member of a live session; an unknown or expired token is a 401.
        /// </summary>
        public Member Authenticate(string token)
        {
            lock (gate)
            {
                if (string.IsNullOrEmpty(token) || !sessions.TryGetValue(token, out var session))
                    throw new ApiError(401, "Unknown session token");

                if (session.ExpiresAtUtc <= DateTimeOffset.UtcNow)
                {
                    sessions.Remove(token);
                    throw new ApiError(401, "The session has expired");
                }

                return members[session.MemberKey];
            }
        }

        private void CheckAppVersion(string appVersion)
        {
            if (!TryParseVersion(appVersion, out var version) || version < Version.Parse(settings.MinimumAppVersion))
                throw new ApiError(403, $"This version of the app ({appVersion}) is no longer supported. Please update to version {settings.MinimumAppVersion} or later.");
        }

        private string UpdateWarning(string appVersion)
        {
            var latest = Version.Parse(settings.LatestAppVersion);
            return TryParseVersion(appVersion, out var version) && version < latest
                ? $"Version {settings.LatestAppVersion} of the app is available. You have version {appVersion}."
                : null;
        }

        private static bool TryParseVersion(string text, out Version version)
        {
            version = null;
            return !string.IsNullOrWhiteSpace(text) && Version.TryParse(text.Trim(), out version);
        }

        /// <summary>
        /// Turns the number the member typed into E.164 form ("+34612345678"), which keys the
        /// member. Spaces, dashes, dots and brackets are ignored; an international prefix ("+" or
        /// "00") must carry the region's country code; the trunk prefix is dropped; what remains
        /// must be digits only, of the region's length, starting with one of its mobile prefixes.
        /// Anything else, or an unknown region, is a 400.
        /// </summary>
        public string NormalisePhoneNumber(string phoneNumber, string regionCode)
        {
            var invalid = new ApiError(400, InvalidPhoneNumber + phoneNumber);
            if (string.IsNullOrWhiteSpace(phoneNumber) || regionCode == null || !phoneRules.TryGetValue(regionCode.Trim(), out var rule))
                throw invalid;

            var number = new string(phoneNumber.Where(c => !" -.()".Contains(c)).ToArray());
            var countryCode = rule.CountryPhoneCode.ToString(CultureInfo.InvariantCulture);
            if (number.StartsWith("+") || number.StartsWith("00"))
            {
                number = number.Substring(number.StartsWith("+") ? 1 : 2);
                if (!number.StartsWith(countryCode))
                    throw invalid;
                number = number.Substring(countryCode.Length);
            }
            else if (!string.IsNullOrEmpty(rule.TrunkPrefix) && number.StartsWith(rule.TrunkPrefix))
            {
                number = number.Substring(rule.TrunkPrefix.Length);
            }

            if (number.Length < rule.MinLength || number.Length > rule.MaxLength
                || !number.All(c => c >= '0' && c <= '9')
                || !rule.MobilePrefixes.Any(p => number.StartsWith(p)))
                throw invalid;

            return "+" + countryCode + number;
        }

        private Member NewMember(string key, string regionCode)
        {
            var member = new Member
            {
                ChatUnread = seed.ChatUnread,
                Settings = new ProfileSettings
                {
                    ChatNotificationsEnabled = seed.Settings.ChatNotificationsEnabled,
                    OfferNotificationsEnabled = seed.Settings.OfferNotificationsEnabled
                }
            };

            foreach (var template in templates.Where(t => t.Regions == null || t.Regions.Count == 0
                || t.Regions.Contains(regionCode, StringComparer.OrdinalIgnoreCase)))
            {
                member.Notifications.Add(new MemberNotification
                {
                    // Stable per member and notification, so ids survive a server restart.
                    Id = StableGuid(key + "/" + template.Key),
                    Template = template,
                    Viewed = seed.ViewedNotifications.Contains(template.Key)
                });
            }

            return member;
        }

        // *** Content ***

        /// <summary>
        /// The content tree without expired entries.
        /// </summary>
        public JObject Content()
        {
            var now = DateTime.UtcNow;
            bool Live(JToken entry) => entry["ExpirationDateUtc"].Type == JTokenType.Null
                || entry["ExpirationDateUtc"].Value<DateTime>() > now;

            return new JObject
            {
                ["Categories"] = new JArray(content["Categories"].Where(Live).Select(c => c.DeepClone())),
                ["Items"] = new JArray(content["Items"].Where(Live).Select(i => i.DeepClone())),
                ["Menu"] = new JArray(content["Menu"].Where(Live).Select(m => m.DeepClone()))
            };
        }

        // *** Notifications ***

        /// <summary>
        /// Newest first. The continuation names the last notification sent, so the next page
        /// starts right after it even when notifications were deleted in between.
        /// </summary>
        public NotificationList Page(Member member, int pageSize, string continuation)
        {
            if (pageSize < 1 || pageSize > 100)
                throw new ApiError(400, $"pageSize must be between 1 and 100, not {pageSize}");

            lock (gate)
            {
                IEnumerable<MemberNotification> ordered = member.Notifications
                    .OrderByDescending(n => n.Template.SentUtc).ThenBy(n => n.Id);

                if (!string.IsNullOrEmpty(continuation))
                {
                    var (sentUtc, id) = ReadContinuation(continuation);
                    ordered = ordered.Where(n => n.Template.SentUtc < sentUtc || (n.Template.SentUtc == sentUtc && n.Id.CompareTo(id) > 0));
                }

                var rest = ordered.ToList();
                var page = rest.Take(pageSize).ToList();

                return new NotificationList
                {
                    Notifications = page.Select(n => new Notification
                    {
                        NotificationId = n.Id,
                        Viewed = n.Viewed,
                        Title = Fill(n.Template.Title, member),
                        Summary = Fill(n.Template.Summary, member),
                        SentUtc = n.Template.SentUtc,
                        ThumbnailUrl = n.Template.ThumbnailUrl
                    }).ToList(),
                    Continuation = rest.Count > page.Count ? WriteContinuation(page.Last()) : null
                };
            }
        }

        public NotificationDetail Detail(Member member, Guid id)
        {
            lock (gate)
            {
                return new NotificationDetail { FullContent = Fill(Find(member, id).Template.FullContent, member) };
            }
        }

        public void MarkRead(Member member, Guid id)
        {
            lock (gate)
            {
                Find(member, id).Viewed = true;
            }
        }

        public void Delete(Member member, Guid id)
        {
            lock (gate)
            {
                member.Notifications.Remove(Find(member, id));
            }
        }

        public void ChatViewed(Member member)
        {
            lock (gate)
            {
                member.ChatUnread = 0;
            }
        }

        public UnreadNotificationsStatus Unread(Member member)
        {
            lock (gate)
            {
                return new UnreadNotificationsStatus
                {
                    OffersCount = member.Notifications.Count(n => !n.Viewed),
                    ChatCount = member.ChatUnread
                };
            }
        }

        /// <summary>
        /// A new notification for a member, sent now. Returns the data of the push that
        /// announces it, as Firebase delivers it to the member's device.
        /// </summary>
        public Dictionary<string, string> Send(NewNotification request)
        {
            if (string.IsNullOrWhiteSpace(request?.Title))
                throw new ApiError(400, "The notification needs a Title");

            lock (gate)
            {
                if (request.PhoneNumber == null || !members.TryGetValue(request.PhoneNumber, out var member))
                    throw new ApiError(404, $"No member with the phone number {request.PhoneNumber}");

                var notification = new MemberNotification
                {
                    Id = Guid.NewGuid(),
                    Template = new NotificationTemplate
                    {
                        Title = request.Title,
                        Summary = request.Summary,
                        SentUtc = DateTime.UtcNow,
                        FullContent = request.FullContent
                    }
                };
                member.Notifications.Add(notification);

                var id = notification.Id.ToString();
                return new Dictionary<string, string>
                {
                    { "notificationId", id },
                    { "deepLink", "galmelor://notification/" + id },
                    { "title", Fill(request.Title, member) },
                    { "body", Fill(request.Summary, member) ?? "" }
                };
            }
        }

        private static MemberNotification Find(Member member, Guid id)
            => member.Notifications.FirstOrDefault(n => n.Id == id)
               ?? throw new ApiError(404, $"No notification {id}");

        private static string Fill(string text, Member member)
            => text?
                .Replace("{FirstName}", member.Info?.FirstName ?? "")
                .Replace("{LastName}", member.Info?.LastName ?? "")
                .Replace("{Salutation}", member.Info?.Salutation ?? "");

        private static string WriteContinuation(MemberNotification last)
            => Convert.ToBase64String(Encoding.UTF8.GetBytes($"{last.Template.SentUtc.Ticks}|{last.Id}"));

        private static (DateTime, Guid) ReadContinuation(string continuation)
        {
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(continuation)).Split('|');
                return (new DateTime(long.Parse(parts[0], CultureInfo.InvariantCulture), DateTimeKind.Utc), Guid.Parse(parts[1]));
            }
            catch (Exception)
            {
                throw new ApiError(400, "Invalid continuation token");
            }
        }

        // *** Profile settings ***

        public ProfileSettings GetSettings(Member member)
        {
            lock (gate)
            {
                return new ProfileSettings
                {
                    ChatNotificationsEnabled = member.Settings.ChatNotificationsEnabled,
                    OfferNotificationsEnabled = member.Settings.OfferNotificationsEnabled
                };
            }
        }

        public void UpdateSettings(Member member, ProfileSettings newSettings)
        {
            if (newSettings == null)
                throw new ApiError(400, "Settings are missing");

            lock (gate)
            {
                member.Settings.ChatNotificationsEnabled = newSettings.ChatNotificationsEnabled;
                member.Settings.OfferNotificationsEnabled = newSettings.OfferNotificationsEnabled;
            }
        }

        private static string RandomHex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        private static Guid StableGuid(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }

    public class Member
    {
        public UserInfo Info { get; set; }
        public int ChatUnread { get; set; }
        public ProfileSettings Settings { get; set; }
        public List<MemberNotification> Notifications { get; } = new List<MemberNotification>();
    }

    public class MemberNotification
    {
        public Guid Id { get; set; }
        public NotificationTemplate Template { get; set; }
        public bool Viewed { get; set; }
    }

    public class Session
    {
        public string Token { get; set; }
        public string MemberKey { get; set; }
        public DateTimeOffset ExpiresAtUtc { get; set; }
        public string ChatCode { get; set; }
    }
}
