// Stands in for MainActivity.AndroidInitializer: registers the same platform services with the
// same interfaces and lifetimes, the Android parts replaced by the host's stand-ins.
using BrasaBex.Analytics;
using BrasaBex.Droid.Analytics;
using BrasaBex.Models;
using BrasaBex.Services;
using Prism;
using Prism.Ioc;

namespace BrasaBex.Droid
{
    public class HostInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Services
            containerRegistry.RegisterSingleton<IBrowserService, Services.BrowserService>();
            containerRegistry.RegisterSingleton<IChatService, Services.ChatService>();
            containerRegistry.RegisterSingleton<IPermissionService, Services.PermissionService>();
            containerRegistry.RegisterSingleton<IAppBadgeService, Services.AppBadgeService>();
            containerRegistry.RegisterSingleton<IOrientationService, Services.OrientationService>();
            // These are transient, so each resolve gets a new instance.
            containerRegistry.Register<IPushNotificationPlatformService, PushNotification.PushNotificationPlatformService>();
            containerRegistry.Register<IDeviceService, Services.DeviceService>();
            containerRegistry.Register<IRateService, Services.RateService>();

            // Device Info
            var deviceInfo = new DeviceInfo(DeviceEnvironment.GetApplicationID(),
                    "1.11.2114",
                    DeviceEnvironment.GetBluetoothName(),
                    DeviceEnvironment.GetDeviceSerial(),
                    DeviceEnvironment.GetDeviceName(),
                    DeviceEnvironment.GetDeviceModel(),
                    DeviceEnvironment.GetOSName(),
                    DeviceEnvironment.GetOSVersion(),
                    DeviceEnvironment.GetCarrierName(),
                    DeviceEnvironment.GetNetworkMcc(),
                    DeviceEnvironment.GetNetworkMnc()
                    );
            containerRegistry.RegisterInstance(deviceInfo);

            // This is a named registration, so it must be resolved by this same name.
            containerRegistry.Register<IAnalyticsProvider, FirebaseAnalyticsProvider>("FirebaseAnalyticsProvider");
        }
    }
}
