// Stands in for BrasaBex.Droid.Environment (the Android head's device and app details, read from
// Android): the same values, read from the machine the host runs on. A machine has no SIM, so the
// carrier and network codes are empty.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace BrasaBex.Droid
{
    public static class DeviceEnvironment
    {
        public static string GetApplicationID() => "com.brasabex.lifestyle";

        public static string GetBluetoothName() => System.Environment.MachineName;

        /// <summary>
        /// A stable serial for this machine and user.
        /// </summary>
        public static string GetDeviceSerial()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(System.Environment.MachineName + "/" + System.Environment.UserName));
                return Convert.ToHexString(hash, 0, 8);
            }
        }

        public static string GetDeviceName() => System.Environment.MachineName;

        public static string GetDeviceModel() => RuntimeInformation.OSArchitecture.ToString();

        public static string GetOSName()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows"
                : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "macOS"
                : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux"
                : "Unknown";
        }

        public static string GetOSVersion() => System.Environment.OSVersion.Version.ToString();

        public static string GetCarrierName() => string.Empty;

        public static string GetNetworkMcc() => string.Empty;

        public static string GetNetworkMnc() => string.Empty;
    }
}
