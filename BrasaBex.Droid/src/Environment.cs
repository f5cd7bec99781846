using Android.OS;
using Android.Provider;
using Android.Telephony;
using Application = Android.App.Application;

namespace BrasaBex.Droid
{
    /// <summary>
    /// Describes the app, the device and its mobile network for the session's DeviceInfo and the
    /// chat SDK. Values the device does not have are empty strings.
    /// </summary>
    public static class Environment
    {
        public static string GetApplicationID() => Application.Context.PackageName;

        public static string GetBluetoothName() =>
            Settings.Secure.GetString(Application.Context.ContentResolver, "bluetooth_name") ?? string.Empty;

        /// <summary>
        /// Build.Serial is hidden from apps since Android 8, so the per-device Android id stands
        /// for the serial.
        /// </summary>
        public static string GetDeviceSerial() =>
            Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId) ?? string.Empty;

        /// <summary>
        /// The name the user gave the device, or its model where it has none.
        /// </summary>
        public static string GetDeviceName() =>
            Settings.Global.GetString(Application.Context.ContentResolver, "device_name") ?? Build.Model;

        public static string GetDeviceModel() => Build.Model;

        public static string GetOSName() => "Android";

        public static string GetOSVersion() => Build.VERSION.Release;

        public static string GetCarrierName() => GetTelephonyManager()?.NetworkOperatorName ?? string.Empty;

        /// <summary>
        /// The network operator is MCC (3 digits) followed by MNC (2 or 3 digits), e.g. "310260".
        /// </summary>
        public static string GetNetworkMcc()
        {
            string networkOperator = GetTelephonyManager()?.NetworkOperator;
            return networkOperator?.Length > 3 ? networkOperator.Substring(0, 3) : string.Empty;
        }

        public static string GetNetworkMnc()
        {
            string networkOperator = GetTelephonyManager()?.NetworkOperator;
            return networkOperator?.Length > 3 ? networkOperator.Substring(3) : string.Empty;
        }

        private static TelephonyManager GetTelephonyManager() =>
            Application.Context.GetSystemService(Android.Content.Context.TelephonyService) as TelephonyManager;
    }
}
