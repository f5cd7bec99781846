/*
 * Record of app and device details. Every value except AppBuildType is set in the constructor, and
 * the private setters keep it read-only from outside the class.
 */
namespace BrasaBex.Models
{
    public class DeviceInfo
    {
        public string AppBundleId { get; private set; }
        public string AppVersion { get; private set; }

        /// <summary>
        /// Always 1; it is not taken as a constructor argument.
        /// </summary>
        public int AppBuildType => 1;

        public string DeviceBluetoothName { get; private set; }
        public string DeviceSerial { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceModel { get; private set; }
        public string OsName { get; private set; }
        public string OsVersion { get; private set; }
        public string CarrierName { get; private set; }
        /// <summary>
        /// NetworkMcc and NetworkMnc are kept as strings, so leading zeros in the codes survive.
        /// </summary>
        public string NetworkMcc { get; private set; }
        public string NetworkMnc { get; private set; }

        // ctor
        public DeviceInfo(string appBundleId, string appVersion, string deviceBluetoothName, string deviceSerial, string deviceName, string deviceModel,
            string osName, string osVersion, string carrierName, string networkMcc, string networkMnc)
        {
            // Arguments map one to one onto the properties; none is checked, so nulls are stored
            // as given.
            AppBundleId = appBundleId;
            AppVersion = appVersion;
            DeviceBluetoothName = deviceBluetoothName;
            DeviceSerial = deviceSerial;
            DeviceName = deviceName;
            DeviceModel = deviceModel;
            OsName = osName;
            OsVersion = osVersion;
            CarrierName = carrierName;
            NetworkMcc = networkMcc;
            NetworkMnc = networkMnc;
        }
    }
}
