/*
 * Acts as the Android entry point for the Xamarin.Forms app. On creation it initializes platform
 * plugins and caches, measures the screen in dp for the scaler, and starts the Forms app with a
 * Prism initializer that registers the Android service implementations. Deep links in
 * push-notification extras, arriving at launch or as a new intent, are published through the
 * shared event aggregator. Permission results go to both plugins that may have asked for them, and
 * the caches are flushed when the activity is destroyed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Akavache;
using Firebase.Analytics;
using FFImageLoading.Forms.Platform;
using Java.Util;
using LivePerson.Droid;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Droid.Analytics;
using BrasaBex.Droid.PushNotification;
using BrasaBex.Droid.Services;
using BrasaBex.Events;
using BrasaBex.Models;
using BrasaBex.Services;
using BrasaBex.Views.Controls;
using MediaManager;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BrasaBex.Droid
{
    /// <summary>
    /// Because of SingleInstance, a notification tapped while the activity exists arrives through
    /// OnNewIntent rather than a fresh OnCreate, so both paths call the notification handler.
    /// Declaring orientation and screen size changes stops rotation from recreating the activity.
    /// </summary>
    [Activity(
        Label = "BrasaBex",
        Icon = "@mipmap/ic_launcher",
        Theme = "@style/MainTheme.Launcher",
        MainLauncher = true,
        LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // These are assigned before base.OnCreate so the base class can use them when it
            // builds its toolbar and tabs.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            CrossCurrentActivity.Current.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);

            FirebaseAnalytics.GetInstance(this);

            // Replaces the launcher theme before base.OnCreate, so the main content is themed with
            // MainTheme.
            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(bundle);
            
            CachedImageRenderer.Init(false);
            
            BlobCache.ApplicationName = "BrasaBex_LifeStyle";
            MultiImageView.Init();

            CrossMediaManager.Current.Init();

            // Pixels are divided by density to get dp; for example 1920 px at density 3.0 gives
            // 640, and the int cast drops any fraction. The scaler is initialized before
            // LoadApplication, so pages built by App can use it.
            int contentHeightInDp = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            int contentWidthInDp = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            Views.Scaler.Scaler.Initialize(new Size(contentWidthInDp, contentHeightInDp));
            Xamarin.Forms.Forms.Init(this, bundle);
            // Passing AndroidInitializer lets the container hold the registrations below before
            // App resolves any service.
            LoadApplication(new App(new AndroidInitializer()));

            Log.Debug(LPMessageSDK.SDKVersion);

            GoogleApiAvailability.Instance.MakeGooglePlayServicesAvailable(this);

            LCFirebaseIIDService.CreateNotificationChannel(this);

            // Runs after LoadApplication, so App.Resolve has a populated container when the launch
            // intent is handled.
            HandleIncomingPushNotification(Intent);
        }

        protected override void OnResume()
        {
            base.OnResume();

            GoogleApiAvailability.Instance.MakeGooglePlayServicesAvailable(this);
            // A close event is sent only when the resolved service is the concrete ChatService and
            // its chat is open. Any other implementation is skipped.
            if (App.Resolve<IChatService>() is ChatService chatService && chatService.IsChatOpen)
                chatService.SendCloseChatEvent();
        }

        protected override void OnDestroy()
        {
            // Both the local and secure caches are flushed before teardown so their pending writes
            // are persisted.
            BlobCache.LocalMachine.Flush();
            BlobCache.Secure.Flush();

            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleIncomingPushNotification(intent);
        }

        private void HandleIncomingPushNotification(Intent intent) 
        {
            // A plain launcher start may carry no extras. A missing notificationId becomes an
            // empty string, and nothing is published unless deepLink is non-empty.
            if (intent.Extras != null)
            {
                string deepLink = intent.Extras.GetString("deepLink");
                string notificationId = intent.Extras.GetString("notificationId", string.Empty);

                if (!string.IsNullOrEmpty(deepLink))
                {
                   // The null-conditional calls skip publishing if the aggregator or the event
                   // cannot be obtained.
                   App.Resolve<IEventAggregator>()
                       ?.GetEvent<OnPushNotificationReceivedEvent>()
                       ?.Publish((notificationId, deepLink));
                }
            }
        }

        public class AndroidInitializer : IPlatformInitializer
        {
            /// <summary>
            /// RegisterSingleton services share one instance for the app's lifetime, while Register
            /// gives a new instance on each resolve. The device info is read once here and
            /// registered as a fixed instance.
            /// </summary>
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                // Services
                containerRegistry.RegisterSingleton<IBrowserService, Services.BrowserService>();
                containerRegistry.RegisterSingleton<IChatService, Services.ChatService>();
                containerRegistry.RegisterSingleton<IPermissionService, Services.PermissionService>();
                containerRegistry.RegisterSingleton<IAppBadgeService, Services.AppBadgeService>();
                containerRegistry.RegisterSingleton<IOrientationService, Services.OrientationService>();
                containerRegistry.Register<IPushNotificationPlatformService, Droid.PushNotification.PushNotificationPlatformService>();
                containerRegistry.Register<IDeviceService, Services.DeviceService>();
                containerRegistry.Register<IRateService, Services.RateService>();

                // Device Info
                var deviceInfo = new DeviceInfo(Environment.GetApplicationID(),
                        "1.11.2114",
                        Environment.GetBluetoothName(),
                        Environment.GetDeviceSerial(),
                        Environment.GetDeviceName(),
                        Environment.GetDeviceModel(),
                        Environment.GetOSName(),
                        Environment.GetOSVersion(),
                        Environment.GetCarrierName(),
                        Environment.GetNetworkMcc(),
                        Environment.GetNetworkMnc()
                        );
                containerRegistry.RegisterInstance(deviceInfo);

                // Registered under a name, so consumers must resolve this provider by that key.
                containerRegistry.Register<IAnalyticsProvider, FirebaseAnalyticsProvider>("FirebaseAnalyticsProvider");
            }
        }
    }
}
