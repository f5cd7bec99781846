// Stands in for what an Android device shows outside the app's own screens (system browser,
// store, system settings, toasts): each such event becomes a "[android] ..." line in the output.
using System.Collections.Generic;

namespace BrasaBex.Droid.Platform
{
    public static class DeviceOutput
    {
        private static readonly object gate = new object();
        private static readonly List<string> lines = new List<string>();

        public static void Print(string line)
        {
            lock (gate)
            {
                lines.Add("[android] " + line);
            }
        }

        /// <summary>
        /// Returns the lines printed since the last call and forgets them.
        /// </summary>
        public static IList<string> Drain()
        {
            lock (gate)
            {
                var result = lines.ToArray();
                lines.Clear();
                return result;
            }
        }
    }
}
