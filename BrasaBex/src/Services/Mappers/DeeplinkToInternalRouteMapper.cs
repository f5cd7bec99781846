/*
 * Turns a deep link into the name of an internal page route. Only strings that start with the
 * custom scheme are considered. The scheme is removed and the first path segment is looked up in a
 * fixed table. Null, other schemes and unknown segments all yield null.
 */
using System;
using System.Collections.Generic;

namespace BrasaBex.Services.Mappers
{
    public class DeeplinkToInternalRouteMapper : IMapper<string, string>
    {
        private const string GalmelorUriSchema = "galmelor://";

        static readonly IDictionary<string, string> RoutesMapping = new Dictionary<string, string>
        {
            { "SettingsPage", "SettingsPage" },
            { "ProfileSettingsPage", "ProfileSettingsPage" },
            { "osl", "LicensesPage" },
            { "content", "DetailsPage" },
            { "category", "ContentListPage" },
            { "chat", "chat" },
            { "messages", "NotificationCenterPage" },
            { "menu", "MenuPage" },
            { "notification", "NotificationDetailPage" },
            { "concierge", "concierge" },
        };

        public string Map(string obj)
        {
            if (IsValidSchema(obj))
            {
                var internalDestination = obj.Replace(GalmelorUriSchema, string.Empty)
                    .Split('/');

                // The dictionary uses the default ordinal comparer, so "Content" does not match
                // "content".
                if (RoutesMapping.TryGetValue(internalDestination[0], out var route))
                {
                    return route;
                }
            }

            return null;
        }

        private bool IsValidSchema(string obj)
        {
            return obj?.StartsWith(GalmelorUriSchema, StringComparison.InvariantCulture) ?? false;
        }
    }
}
