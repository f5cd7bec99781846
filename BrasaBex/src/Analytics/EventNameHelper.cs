using System.Linq;
using System.Text.RegularExpressions;

namespace BrasaBex.Analytics
{
    public static class EventNameHelper
    {
        private const int MaxLength = 40;

        /// <summary>
        /// Joins the non-empty parts with underscores, keeping letters, digits and underscores, at
        /// most 40 characters (the form analytics event names take), e.g. "UI_ButtonPress_Reset".
        /// </summary>
        public static string CreateEventName(string category, string action, string label)
        {
            var name = string.Join("_", new[] { category, action, label }.Where(part => !string.IsNullOrEmpty(part)));
            name = Regex.Replace(name, "[^A-Za-z0-9_]", "_");

            return name.Length > MaxLength ? name.Substring(0, MaxLength) : name;
        }
    }
}
