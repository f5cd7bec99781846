// Stands in for the state an Android device keeps for the app outside it: the permissions the
// user granted, whether the app's notifications are on, and the Firebase instance token. Kept in
// a file in the host's data folder, as the device keeps it across starts.
using System;
using System.IO;
using System.Text.Json;

namespace BrasaBex.Droid.Platform
{
    public class DeviceState
    {
        private static readonly object gate = new object();
        private static string filePath;

        public static DeviceState Current { get; private set; } = new DeviceState();

        public bool LocationPermissionGranted { get; set; }

        /// <summary>
        /// Off on a new device, as Android 13 and later keep them until the user allows them.
        /// </summary>
        public bool NotificationsEnabled { get; set; }

        public string FirebaseToken { get; set; }

        public static void Load(string dataFolder)
        {
            lock (gate)
            {
                filePath = Path.Combine(dataFolder, "device.json");
                Current = File.Exists(filePath)
                    ? JsonSerializer.Deserialize<DeviceState>(File.ReadAllText(filePath))
                    : new DeviceState();
            }
        }

        /// <summary>
        /// Changes the state and keeps it.
        /// </summary>
        public static void Update(Action<DeviceState> change)
        {
            lock (gate)
            {
                change(Current);
                if (filePath != null)
                {
                    File.WriteAllText(filePath, JsonSerializer.Serialize(Current));
                }
            }
        }
    }
}
