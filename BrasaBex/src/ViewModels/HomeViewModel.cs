/*
 * Drives the home tab. It keeps a list of tile view models in step with the root categories
 * stream, fills a greeting with the user's first name when the tab becomes active, and routes
 * non-modal content deep links. RefreshContent reconciles Tiles with each categories emission. For
 * categories that pick their child from items, it also subscribes to the next-items stream so
 * RefreshNextItems can attach a single item to the matching tile. Deep links arrive through the
 * event aggregator and are opened with a platform-specific order of tab activation, popping to
 * root and pushing the route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Events;
using BrasaBex.Extensions;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace BrasaBex.ViewModels
{
	public class HomeViewModel : TabbedViewModelBase
	{
		private readonly IUserProfileService profileService;
		private readonly IContentService contentService;
		private readonly ISettingsService settingsService;
		private readonly IEventAggregator eventAggregator;
		private readonly IChatService chatService;
		private readonly IBrowserService browserService;
		private bool expandedLayout;
		private ObservableRangeCollection<ContentItemViewModel> tiles;
		private string greeting;

		public HomeViewModel(
			INavigationService navigationService,
			IUserProfileService profileService,
			IContentService contentService,
			IConnectivityService connectivityService,
			ISettingsService settingsService,
			IEventAggregator eventAggregator,
			IChatService chatService,
			IAnalytics analytics,
			IBrowserService browserService)
			: base(navigationService, connectivityService, analytics)
		{
			this.profileService = profileService;
			this.contentService = contentService;
			this.settingsService = settingsService;
			this.eventAggregator = eventAggregator;
			this.chatService = chatService;
			this.browserService = browserService;

			// The greeting is fetched on each activation, not once in the constructor.
			IsActiveChanged += OnIsActiveChanged;

			TrackingName = "Home";

			Tiles = new ObservableRangeCollection<ContentItemViewModel>();

			// Only non-modal content routes are acted on here. Modal links are left to
			// MainViewModel, which subscribes to the same event.
			this.eventAggregator.GetEvent<OnDeeplinkReceivedEvent>().Subscribe(async (navDetails) =>
			{
				await OpenDeeplinkPage(navDetails);
			});
		}

		public string Greeting { get => greeting; set => SetProperty(ref greeting, value); }
		public ObservableRangeCollection<ContentItemViewModel> Tiles { get => tiles; set => SetProperty(ref tiles, value); }
		public bool ExpandedLayout { get => expandedLayout; set => SetProperty(ref expandedLayout, value); }

		public override void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);
			// Each emission of root categories reconciles Tiles, and stream errors are only
			// logged.
			contentService.RootCategories().Subscribe(RefreshContent, OnContentRefreshError);
		}

		private void RefreshContent(IList<Category> categories)
		{
			// The setting is read on every refresh so that new tiles use its current value, with
			// 1440 when it is absent.
			var timeToChangeImage = (double)(settingsService.Get(Settings.TimeToChangeImage) ?? 1440d);

			// Tiles whose category is missing from this emission are removed first. ToList copies
			// the matches so that removing them does not alter the sequence being enumerated.
			foreach (var tile in Tiles.Where(t => categories.All(c => c.Id != t.Category.Id)).ToList())
			{
				Tiles.Remove(tile);
			}

			foreach (var category in categories)
			{
				var viewModel = Tiles.FirstOrDefault(t => t.Category.Id == category.Id);
				var updateTile = false;

				if (viewModel != null)
				{
					// A changed sequence replaces the tile with a new one appended at the end,
					// which reorders the list. For example, tiles A(1) and B(2) plus an emission
					// with A at 3 and B at 2 leave B followed by a new A. With an unchanged
					// sequence, the existing tile is kept and only given the new category object.
					if (viewModel.Category.Sequence != category.Sequence)
					{
						Tiles.Remove(viewModel);
						updateTile = true;
					}
					else
					{
						viewModel.Category = category;
					}
				}

				if (viewModel == null || updateTile)
				{
					Tiles.Add(new ContentItemViewModel(NavigationService, category, timeToChangeImage, browserService, TrackingName));
				}

				// A next-items subscription is made for such categories on every emission, whether
				// or not the tile was kept.
				if (category.SelectChildFrom == SelectType.Items)
				{
					contentService.NextItems(category).Subscribe(RefreshNextItems, OnNextItemsRefreshError);
				}
			}

			// For example, four tiles give the expanded layout, and three or fewer do not.
			ExpandedLayout = Tiles.Count > 3;
		}

		private void OnContentRefreshError(Exception ex)
		{
			Log.Error($"Content refresh error {ex}", ex);
		}

		private void RefreshNextItems(IList<ContentItem> items)
		{
			// A tile gets an item only when exactly one comes back. More than one returns here,
			// and none returns at the null check below.
			if (items.Count > 1)
			{
				return;
			}

			var nextItem = items.OrderBy(item => item.Sequence).FirstOrDefault();

			if (nextItem == null)
			{
				return;
			}

			// The item is matched to its tile through ParentId, and if no tile matches, the item
			// is dropped.
			var matchingTile = Tiles.FirstOrDefault(tile => tile.Category.Id == nextItem.ParentId);

			if (matchingTile != null)
			{
				matchingTile.ContentItem = nextItem;
			}
		}

		private void OnNextItemsRefreshError(Exception ex)
		{
			Log.Error($"Next items content refresh error {ex}", ex);
		}

		/// <summary>
		/// This is an async void event handler, so every exception is caught and logged here
		/// instead of escaping. Only activation, not deactivation, fetches the user details.
		/// </summary>
		private async void OnIsActiveChanged(object sender, EventArgs e)
		{
			try
			{
				if (IsActive)
				{
					var userDetails = await profileService.GetUserDetails();
					Greeting = string.Format(Strings.HelloUser, userDetails.FirstName);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		private async Task OpenDeeplinkPage(BrasaBex.Events.NavigationDetails navigationDetails)
		{
			if (IsContentDeeplink(navigationDetails))
			{
				if(IsiOS)
				{
					await NavigateToDeeplinkiOS(navigationDetails);
				}
				else
				{
					await NavigateToDeeplinkAndroid(navigationDetails);
				}
			}
		}

		private static bool IsContentDeeplink(NavigationDetails navigationDetails) =>
			!navigationDetails.IsModal 
			&& (navigationDetails.Route == Routes.ContentListPage || navigationDetails.Route == "DetailsPage");

		private async Task NavigateToDeeplinkiOS(NavigationDetails deeplink)
		{
			// On iOS the tab is activated before popping and the chat is closed. The push then
			// waits 50 ms and is dispatched to the main thread without being awaited.
			ActivateHomeTab();
			await Task.WhenAll(
				NavigationService.GoBackToRootAsync(),
				NavigationService.GoBackAsync(null, true, false));

			chatService.CloseChat();

			await Task.Delay(50).ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() =>
			{
				NavigationService.NavigateAsync(deeplink.Route, deeplink.Parameters, false, true).FireAndForgetSafeAsync();
			}));
		}

		private async Task NavigateToDeeplinkAndroid(NavigationDetails navigationDetails)
		{
			// On Android the pop to root, the back navigation and the push are started together
			// and awaited as a group. The tab is activated only after all of them finish.
			await Task.WhenAll(
				NavigationService.GoBackToRootAsync(),
				NavigationService.GoBackAsync(null, true, false),
				NavigationService.NavigateAsync(navigationDetails.Route, navigationDetails.Parameters, false, true));

			ActivateHomeTab();
		}

		private void ActivateHomeTab()
		{
			if (!IsActive)
			{
				IsActive = true;
			}
		}
	}
}
