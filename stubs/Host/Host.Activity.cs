// Stands in for MainActivity and the Forms activity it derives from (FormsAppCompatActivity):
// the app's start in MainActivity's order, the activity lifecycle as Forms passes it to the
// Application (start, sleep, resume), the pushed notification and token events Android delivers,
// and the flush at the end.
using Akavache;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Droid.Platform;
using BrasaBex.Droid.PushNotification;
using BrasaBex.Droid.Services;
using BrasaBex.Events;
using BrasaBex.Services;
using BrasaBex.Views;
using BrasaBex.Views.Controls;
using BrasaBex.Views.Templates;
using Prism.Events;
using Xamarin.Forms;
using static BrasaBex.ViewModels.ViewModelBase;

namespace BrasaBex.Droid
{
    public partial class Host
    {
        private bool started;
        private bool stopped;

        private void OnCreate()
        {
            // The device: the app's private storage, its network, what it keeps outside the app.
            BlobCache.CacheDirectory = DataFolder;
            DeviceState.Load(DataFolder);
            DeviceNetwork.Install();
            DeviceNetwork.IsOn = true;
            Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            ChatService.ConversationShown += OnConversationShown;

            // This must be set before BlobCache is first used, or the cache uses a different
            // store name.
            BlobCache.ApplicationName = "BrasaBex_LifeStyle";
            MultiImageView.Init();

            Views.Scaler.Scaler.Initialize(ScreenSize);
            FormsPlatform.Init(ui, DataFolder, ScreenSize);
            LoadApplication(new App(new HostInitializer()));

            Log.Debug("LivePerson messaging: host stand-in");

            HandleIncomingPushNotification(Intent);
        }

        private void LoadApplication(Application app)
        {
            application = app;
            Application.SetCurrentApplication(app);
        }

        private void OnStart()
        {
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else
            {
                application.SendResume();
            }
        }

        private void OnResume()
        {
            // This only runs when the registered chat service is the concrete ChatService.
            if (App.Resolve<IChatService>() is ChatService chatService && chatService.IsChatOpen)
            {
                chatService.SendCloseChatEvent();
            }
        }

        private void OnStop()
        {
            if (!stopped)
            {
                stopped = true;
                application.SendSleep();
            }
        }

        private void OnRestart()
        {
            stopped = false;
            OnStart();
            OnResume();
        }

        private void OnDestroy()
        {
            ChatService.ConversationShown -= OnConversationShown;

            // Pending cache writes are flushed before teardown so they are not lost.
            BlobCache.LocalMachine.Flush();
            BlobCache.Secure.Flush();
        }

        private void OnConversationShown()
        {
            Device.BeginInvokeOnMainThread(OnStop);
        }

        /// <summary>
        /// Back from the conversation: the activity restarts and resumes.
        /// </summary>
        private void OnChatClosed()
        {
            if (stopped)
            {
                OnRestart();
            }
            else
            {
                OnResume();
            }
        }

        private void OnTabReselected(TabbedPage page)
        {
            (page as MainPage)?.OnCurrentPageReselected();
        }

        /// <summary>
        /// The extras of an intent (a tapped notification's), as
        /// MainActivity.HandleIncomingPushNotification reads them.
        /// </summary>
        private void HandleIncomingPushNotification(IDictionary<string, string> extras)
        {
            if (extras != null)
            {
                extras.TryGetValue("deepLink", out var deepLink);
                var notificationId = extras.TryGetValue("notificationId", out var id) ? id : string.Empty;

                // A missing or empty deep link publishes nothing. A missing notificationId is sent
                // as an empty string.
                if (!string.IsNullOrEmpty(deepLink))
                {
                    App.Resolve<IEventAggregator>()
                        ?.GetEvent<OnPushNotificationReceivedEvent>()
                        ?.Publish((notificationId, deepLink));
                }
            }
        }

        /// <summary>
        /// Firebase refreshed the token, as LCFirebaseIIDService.OnTokenRefresh handles it.
        /// </summary>
        private void OnTokenRefresh(string token)
        {
            FirebaseInstanceId.Refresh(token);
            string refreshedToken = FirebaseInstanceId.Token;
            Log.Debug($"Firebase refreshed token: {refreshedToken}");

            try
            {
                App.Resolve<IEventAggregator>()?.GetEvent<OnPushTokenReceivedEvent>()?.Publish(refreshedToken);
            }
            catch (System.Exception ex)
            {
                Log.Error("Failed to send FCM token to server", ex);
            }
        }

        /// <summary>
        /// Stands in for the renderers MainActivity's project exports that change behaviour:
        /// NavigationBarRenderer asks the page's view model before a pop.
        /// </summary>
        private void OnPageRendered(Page page)
        {
            if (page is NavigationBarPage navigationPage)
            {
                ((INavigationPageController)navigationPage).PopRequested += (sender, e) => e.Task = OnPopViewAsync(e.Page);
            }
        }

        private static async Task<bool> OnPopViewAsync(Page page)
        {
            if (page.BindingContext is IConfirmNavigateBack confirm && !await confirm.CanGoBack())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// SwipeableViewRenderer: a touch lifted without a swipe is the view's tap.
        /// </summary>
        private bool OnRendererTap(Element element)
        {
            if (element is SwipeableView swipeable)
            {
                swipeable.ExecuteOnTap();
                return true;
            }

            return false;
        }

        /// <summary>
        /// SwipeableViewRenderer: a swipe to the left over three quarters of the row, then the
        /// finger lifted; the view snaps open or closed.
        /// </summary>
        private string Swipe(string text)
        {
            var element = input.FindElement(text);
            var swipeable = FindSwipeable(element);
            if (swipeable == null)
            {
                return "nothing on screen that swipes reads \"" + text + "\"";
            }

            // The row's views have renderers; the list lays the row out at the screen's width,
            // and again as the swipe moves it.
            EnablePlatform(swipeable);
            var bounds = new Rectangle(0, 0, ScreenSize.Width, swipeable.Height > 0 ? swipeable.Height : 100);
            swipeable.Layout(bounds);
            foreach (var step in new[] { -10, -(ScreenSize.Width * 0.75 - 10) })
            {
                swipeable.OnSwipe(step, 0, false);
                swipeable.ForceLayout();
            }

            swipeable.OnSwipe(0, -1, true);
            return null;
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                EnablePlatform(child);
            }
        }

        /// <summary>
        /// The swipeable view holding the element, or inside it (a list row's cell).
        /// </summary>
        private static SwipeableView FindSwipeable(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is SwipeableView found)
                {
                    return found;
                }
            }

            return (element as ViewCell)?.View as SwipeableView
                ?? ((element as ViewCell)?.View as Layout<View>)?.Children.OfType<SwipeableView>().FirstOrDefault();
        }

        private void SetNetwork(bool on)
        {
            DeviceNetwork.IsOn = on;
            DeviceOutput.Print(on ? "the network is back" : "the network is gone");
            ui.Invoke(() => Xamarin.Essentials.Connectivity.SetNetworkAccess(
                on ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None));
        }
    }
}
