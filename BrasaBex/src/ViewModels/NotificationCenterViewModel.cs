/*
 * Drives the messages tab: one group of notification items from the notification service, unread
 * counts for offers and chat, the in-app and app-icon badges, and the live-chat button. The first
 * navigation starts the initial fetch; after that, activation, push events and read events call
 * RefreshContent, which refetches unless the one-shot dontRefresh flag is set, and always re-reads
 * the counts from the local cache. Viewing, clearing and deep-linked reads update the local cache
 * and lower the cached offer count by one instead of refetching. Closing the chat leads to a
 * one-time notification soft ask or a rating prompt, and the loading service toggles
 * HasBackgroundCallsRunning.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Extensions;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using BrasaBex.Services.Loading;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace BrasaBex.ViewModels
{
    public class NotificationCenterViewModel : TabbedViewModelBase, IGetLoadingNotifications
    {
        private readonly IChatService chatService;
        private readonly ICurrentPageService currentPageService;
        private readonly IEventAggregator eventAggregator;
        private readonly IPermissionService permissionService;
        private readonly ISettingsService settingsService;
        private readonly IRateService rateService;
        private readonly IPageDialogService dialogService;
        private readonly INotificationService notificationService;
        private readonly IPushNotificationPlatformService pushNotificationPlatformService;
        private readonly IAppBadgeService appBadgeService;
        private readonly IXamarinEssentialsWrapper xamarinEssentials;

        public readonly ICommand startChatCommand;
        public ICommand StartChatCommand { get; private set; }
        public ICommand LoadMoreNotificationsCommand { get; private set; }
        public ICommand TemporaryEmptyStateCommand { get; private set; }

        /// <summary>
        /// Stays true until the first OnNavigatingTo. While it is true, RefreshContent fetches
        /// nothing, so activations or events before that only update badges from the cache.
        /// </summary>
        private bool isInitialLoad = true;

        public NotificationCenterViewModel(INavigationService navigationService,
                                           IChatService chatService,
                                           ICurrentPageService currentPageService,
                                           INotificationService notificationService,
                                           IPermissionService permissionService,
                                           ISettingsService settingsService,
                                           IEventAggregator eventAggregator,
                                           IRateService rateService,
                                           IConnectivityService connectivityService,
                                           IPageDialogService dialogService,
                                           IPushNotificationPlatformService pushNotificationPlatformService,
                                           IAppBadgeService appBadgeService,
                                           ILoadingService loadingService,
                                           IXamarinEssentialsWrapper xamarinEssentials,
                                           IAnalytics analytics) : base(navigationService, connectivityService, analytics)
        {
            this.chatService = chatService;
            this.currentPageService = currentPageService;
            this.eventAggregator = eventAggregator;
            this.permissionService = permissionService;
            this.settingsService = settingsService;
            this.rateService = rateService;
            this.dialogService = dialogService;
            this.notificationService = notificationService;
            this.pushNotificationPlatformService = pushNotificationPlatformService;
            this.appBadgeService = appBadgeService;
            this.xamarinEssentials = xamarinEssentials;

            StartChatCommand = new AsyncCommand(OpenChat);
            // Paging is allowed only while hasNextPage is true; OnFetchNotifications sets it from
            // the continuation of each fetched list.
            LoadMoreNotificationsCommand = new AsyncCommand(LoadMoreNotifications, () => hasNextPage);
            OpenChatButtonTitle = Strings.OpenLiveChat;
            // One DelegateCommand serves both the refresh gesture and the empty-state button, so
            // both run the same RefreshContent rules.
            RefreshContentCommand = TemporaryEmptyStateCommand = new Prism.Commands.DelegateCommand(RefreshContent);

            this.eventAggregator.GetEvent<PushNotificationPublishedEvent>().Subscribe(RefreshContent);
            this.eventAggregator.GetEvent<OnChatClosedEvent>().Subscribe(OnChatClosed);
            this.eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Subscribe(OnDeeplinkReceived);
            this.eventAggregator.GetEvent<PushNotificationReadEvent>().Subscribe(RefreshContentOnNotificationRead);
            this.eventAggregator.GetEvent<UnviewedMessagesCacheUpdated>().Subscribe(UpdateUnviewedMessageBadgesFromLocalCache);

            TrackingName = Strings.MessagesPage;
            // Starts with one empty group so the view has a group to bind before the first fetch;
            // later code always reads the first group.
            Notifications = new System.Collections.ObjectModel.ObservableCollection<NotificationsGroupViewModel>
            {
                new NotificationsGroupViewModel()
            };
            // Runs at construction so the dot shows at once if the app badge is already displayed.
            CheckBadgeStatus();
            // Registers this instance with the loading service under the notification key;
            // ShowLoading and HideLoading at the end of the class are the members that toggle
            // HasBackgroundCallsRunning.
            loadingService.RegisterForNotifications(this, new System.Collections.Generic.List<string> { LoadingKeys.Notification });
        }

        private void CheckBadgeStatus()
        {
            // This only turns the flag on; it goes off only through UpdateInAppBadge when a total
            // of zero is computed.
            if(appBadgeService.BadgeIsDisplayed())
            {
                HasNewMessages = true;
            }
        }

        private bool hasNewMessages;
        public bool HasNewMessages
        {
            get => hasNewMessages;
            set => SetProperty(ref hasNewMessages, value);
        }

        private System.Collections.ObjectModel.ObservableCollection<NotificationsGroupViewModel> notifications;
        public System.Collections.ObjectModel.ObservableCollection<NotificationsGroupViewModel> Notifications
        {
            get => notifications;
            set => SetProperty(ref notifications, value); 
        }

        private int notificationsCount;
        public int NotificationsCount
        {
            get => notificationsCount;
            set => SetProperty(ref notificationsCount, value);
        }

        private string newNotificationsTitle;
        public string NewNotificationsTitle
        {
            get => newNotificationsTitle;
            set => SetProperty(ref newNotificationsTitle, value);
        }

        private string openChatButtonTitle;
        public string OpenChatButtonTitle
        {
            get => openChatButtonTitle;
            set => SetProperty(ref openChatButtonTitle, value);
        }

        private bool hasNextPage;
        /// <summary>
        /// One-shot flag: set by the "FromNotificationDetails" navigation parameter or by a deep
        /// link to this tab, and reset by the next RefreshContent, whether or not that call skipped
        /// its fetch.
        /// </summary>
        private bool dontRefresh;

        public ICommand refreshContentCommand;
        public ICommand RefreshContentCommand
        {
            get => refreshContentCommand;
            set => SetProperty(ref refreshContentCommand, value);
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
                // A return from the detail page passes this flag so the next refresh is skipped.
                parameters.TryGetValue("FromNotificationDetails", out dontRefresh);

                // Only the first navigation fetches here; later arrivals depend on OnActivated and
                // the subscribed events. Clearing isInitialLoad first lets later RefreshContent
                // calls fetch.
                if (isInitialLoad)
                {
                    isInitialLoad = false;
                    NotificationsCount = 0;
                    notificationService.FetchNotifications().Subscribe(OnFetchNotifications, OnFetchError);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        protected override void OnActivated()
        {
            // The badge check runs before the refresh, so the dot reflects the app badge even when
            // RefreshContent skips its fetch.
            CheckBadgeStatus();
            RefreshContent();
        }

        private async Task OpenChat()
        {
            using (new Busy(this))
            {
                // Opening the chat treats the chat count as zero: the in-app badge is recomputed
                // from the cached offers count alone and the button goes back to its default text.
                var unreadNotifications = await notificationService.GetCachedUnreadNotificationsStatus();
                UpdateInAppBadge(unreadNotifications.OffersCount);
                UpdateChatButtonText(0);
                await chatService.OpenChat(null);
            }
        }

        private async void OnChatClosed()
        {
            try
            {
                var notificationStatus = await permissionService.GetNotificationPermissionStatus();
                // The soft ask page is shown at most once, tracked by the "SoftAskShown" setting,
                // and only while permission is not determined or provisional; every other case
                // goes to the rating prompt.
                if (notificationStatus == PermissionStatus.NotDetermined || notificationStatus == PermissionStatus.Provisional)
                {
                    if (settingsService.Get<bool>("SoftAskShown"))
                    {
                        await rateService.AskForRateThisAppAsync();
                    }
                    else
                    {
                        NavigationParameters parameters = new NavigationParameters()
                        {
                            { "SoftAskShouldPop", true },
                        };
                        // The flag is saved before navigating, so a failed navigation still does
                        // not bring the soft ask back.
                        await settingsService.Set("SoftAskShown", true);
                        await NavigationService.NavigateAsync("NotificationPermissionSoftAskPage", parameters, useModalNavigation: true);
                    }
                }
                else
                {
                    await rateService.AskForRateThisAppAsync();
                }
                
                 // Runs after either branch so the badges and chat button text come from the cache
                 // once the chat has closed.
                 UpdateUnviewedMessageBadgesFromLocalCache();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void RefreshContent()
        {
            // Skipped until the first fetch has started, so OnActivated does not duplicate it, and
            // skipped once after a return from details or a deep link to this tab. The badges are
            // still updated from the cache either way.
            if (!dontRefresh && !isInitialLoad)
            {
                // The list and the unread counts are two separate streams; either may fail on its
                // own, and a failure is only logged.
                notificationService.FetchNotifications().Subscribe(OnFetchNotifications, OnFetchError);
                notificationService.FetchUnreadNotificationsStatus().Subscribe(OnFetchUnreadNotificationsCount, OnFetchError);
            }
            dontRefresh = false;

            UpdateUnviewedMessageBadgesFromLocalCache();
        }

        private void OnFetchNotifications(NotificationList updatedNotifications)
        {
            // Each call replaces the whole list with one new group built from the given
            // NotificationList, so the screen shows exactly what that list holds;
            // LoadMoreNotifications also goes through here.
            NotificationsCount = updatedNotifications.Notifications.Count;
            var notificationGroup = new NotificationsGroupViewModel();
            foreach (var n in updatedNotifications.Notifications)
            {
                notificationGroup.Add(new NotificationItemViewModel
                {
                    Id = n.NotificationId,
                    IsUnread = !n.Viewed,
                    Title = n.Title,
                    Text = n.Summary,
                    Posted = n.SentUtc,
                    Image = n.ThumbnailUrl,
                    OnViewClickedCommand = new AsyncCommand<NotificationItemViewModel>(ViewNotification),
                    OnClearClickedCommand = new AsyncCommand<NotificationItemViewModel>(ClearNotification),
                });
            }
            Notifications = new System.Collections.ObjectModel.ObservableCollection<NotificationsGroupViewModel> { notificationGroup };
            // A null continuation means no further page, which disables
            // LoadMoreNotificationsCommand.
            hasNextPage = updatedNotifications.Continuation != null;
        }

        private async Task ViewNotification(NotificationItemViewModel notification)
        {
            var parameters = new NavigationParameters()
            {
                { "NotificationItem", notification.Id }
            };
            // The detail page opens first; the read is marked only after that navigation call
            // completes, and only for unread items, so no count is lowered twice.
            await NavigationService.NavigateAsync("NotificationDetailPage", parameters, useModalNavigation: true);
            if (notification.IsUnread)
            {
                await MarkNotificationAsRead(notification.Id);
            }

            // The dismissal task is not awaited, so a slow or failing dismissal does not hold up
            // the view.
            pushNotificationPlatformService.DismissPushNotification(notification.Id.ToString()).FireAndForgetSafeAsync();  // Clean notification as it's now read by the user
        }

        private async Task ClearNotification(NotificationItemViewModel notification)
        {
            using (new Busy(this))
            {
                // The server removal must succeed first; only then are the cache, the list, the
                // count and the push notification updated. A failure shows an alert and leaves the
                // list unchanged.
                if (await notificationService.RemoveNotification(notification.Id))
                {
                    await notificationService.RemoveNotificationFromLocalCache(notification.Id);
                    Notifications.First().Remove(notification);
                    NotificationsCount = Notifications.First().Count();
                    await pushNotificationPlatformService.DismissPushNotification(notification.Id.ToString());

                    // Clearing an unread item lowers the cached offer count by one, just as
                    // reading it would.
                    if (notification.IsUnread)
                    {
                        await UpdateNewNotificationsCountLocally();
                    }
                }
                else
                {
                    await dialogService.DisplayAlertAsync(Strings.Error, Strings.FailedToRemoveNotification, Strings.OK);
                }
            }
        }

        private async Task MarkNotificationAsRead(Guid notificationId, bool localOnly = false)
        {
            // Looks the id up in the first group; the null-conditional chain means a missing group
            // or item skips the local update without throwing.
            var notification = Notifications
                ?.FirstOrDefault()
                ?.FirstOrDefault(n => n.Id == notificationId);

            // Only an item still marked unread lowers the count, so repeating a read does not
            // lower it twice.
            if (notification?.IsUnread == true)
            {
                notification.IsUnread = false;
                await notificationService.MarkAsReadInLocalCache(notification.Id);
                await UpdateNewNotificationsCountLocally();
            }

            // Deep-linked reads pass localOnly and skip the server call; every other read reports
            // it to the server.
            if (!localOnly)
            {
                await notificationService.ReadNotification(notificationId);
            }
        }

        private void OnFetchUnreadNotificationsCount(UnreadNotificationsStatus status)
        {
            SetNotificationsTitle(status.OffersCount);
            UpdateChatButtonText(status.ChatCount);
            // The total drives both the in-app dot and the app-icon badge; the SetBadgeCount task
            // is not awaited here.
            UpdateInAppBadge(status.Total);
            appBadgeService.SetBadgeCount(status.Total);
        }

        private void UpdateInAppBadge(int totalCount)
        {
            // Callers include Rx subscriptions and async continuations, so the bound property is
            // set on the main thread.
            xamarinEssentials.BeginInvokeOnMainThread(() =>
            {
                HasNewMessages = totalCount > 0;
            });
        }

        private void UpdateChatButtonText(int chatCount)
        {
            var chatButtonText = Strings.OpenLiveChat;
            if (chatCount > 0)
            {
                // For example, 1 picks NewMessage and 3 formats NewMessages with 3; 0 keeps the
                // default OpenLiveChat text.
                chatButtonText = string.Format(chatCount == 1 ? Strings.NewMessage : Strings.NewMessages, chatCount);
            }
            OpenChatButtonTitle = chatButtonText;
        }

        private void SetNotificationsTitle(int count)
        {
            // Only a count of exactly 1 uses the singular format; 0 uses the plural one.
            var format = count == 1 ? Strings.NewNotification : Strings.NewNotifications;
            NewNotificationsTitle = string.Format(format, count);
        }

        private async Task UpdateNewNotificationsCountLocally()
        {
            var oldStatus = await notificationService.GetCachedUnreadNotificationsStatus();
            // For example, 3 cached offers with 2 chats give 2 offers and a total of 4; 0 offers
            // stays at 0 rather than going negative.
            var newUnreadCount = Math.Max(oldStatus.OffersCount - 1, 0);
            await notificationService.UpdateCachedUnreadNotificationsCount(newUnreadCount, oldStatus.ChatCount);
            SetNotificationsTitle(newUnreadCount);

            var total = newUnreadCount + oldStatus.ChatCount;
            UpdateInAppBadge(total);
            appBadgeService.SetBadgeCount(total).FireAndForgetSafeAsync();
        }

        private void OnFetchError(Exception ex)
        {
            // Fetch errors are only debug-logged and leave the current list and counts unchanged.
            Log.Debug($"Notifications refresh error {ex}");
        }

        private async Task LoadMoreNotifications()
        {
            var notifications = await notificationService.FetchNextNotifications();
            // The next page goes through OnFetchNotifications, which also resets hasNextPage from
            // its continuation.
            OnFetchNotifications(notifications);
        }

        private void RefreshContentOnNotificationRead()
        {
            RefreshContent();
        }

        private async void UpdateUnviewedMessageBadgesFromLocalCache()
        {
            try
            {
                // Being async void, this catches its own errors so failures from the cache read or
                // from badge updates are logged rather than left unobserved.
                var unreadNotifications = await notificationService.GetCachedUnreadNotificationsStatus();

                OnFetchUnreadNotificationsCount(unreadNotifications);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private async void OnDeeplinkReceived(NavigationDetails navigationDetails)
        {
            try
            {
                // Deep links for both the list and the detail page are handled; other routes are
                // ignored here.
                if (navigationDetails.Route == "NotificationCenterPage" || navigationDetails.Route == "NotificationDetailPage")
                {
                    // Only a deep link to this tab skips the next refresh.
                    dontRefresh = true;
                    // Any modal page is closed before switching to this tab.
                    await NavigationService.GoBackAsync(useModalNavigation: true);
                    if (!IsiOS)
                        await Task.Delay(300); // Android is slow and IsActive does not execute correctly if not enough time between GoBackAsync and IsActive
                    if (!IsActive)
                    {
                        IsActive = true; // Go to this tab
                    }
                    // Only a link carrying a Guid "NotificationItem" opens that page modally and
                    // marks the item as read in the local cache and counts.
                    if (navigationDetails.Parameters.TryGetValue("NotificationItem", out Guid id))
                    {
                        await NavigationService.NavigateAsync(navigationDetails.Route, navigationDetails.Parameters, useModalNavigation: true);
                        await MarkNotificationAsRead(id, localOnly: true);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public bool HasBackgroundCallsRunning { get => hasBackgroundCallsRunning; set => SetProperty(ref hasBackgroundCallsRunning, value); }
        private bool hasBackgroundCallsRunning;

        /// <summary>
        /// Both handlers only flip the bound flag and return an already completed task.
        /// </summary>
        public Task ShowLoading()
        {
            HasBackgroundCallsRunning = true;
            return Task.CompletedTask;
        }

        public Task HideLoading()
        {
            HasBackgroundCallsRunning = false;
            return Task.CompletedTask;
        }
    }
}
