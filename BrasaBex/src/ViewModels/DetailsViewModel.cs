/*
 * Presents one content item on a details page. OnNavigatingTo reads the ContentItem and Category
 * from the navigation parameters. SetContent then copies the item into bindable properties, and
 * SetButton picks the bottom button's text, icon and command, which either opens the item's promo
 * link or starts a chat. The analytics page name chosen during navigation is reused by every
 * tracked button press through AnalyticsParameters. OpenVideo passes the checked VideoUrl to the
 * full-screen video route, and leaving the page starts a rate-the-app prompt without waiting for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Extensions;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using BrasaBex.Views.Controls;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
	public partial class DetailsViewModel : ViewModelBase
	{
		private readonly IChatService chatService;
		private readonly ISettingsService settingsService;
		private readonly IRateService rateService;
		private readonly INotificationService notificationService;
		private readonly IOrientationService orientationService;

		private ContentItem content;
		private string name;
		private string subtitle;
		private string description;
		private string locationsAvailable;
		private ObservableCollection<string> bullets;
		private bool hasBullets;
		private bool hasLocationsAvailable;
		private string bottomButtonText;
		private IList<string> headerImages;
		private string buttonIcon;
		private string bulletsTitle;
		private string logo;
		private bool hasPngLogo;
		private bool hasSvgLogo;
		private string contentId;
		private double timeToChangeImage;
		private string analyticsPageName;
		private ICommand bottomButtonCommand;
		private string videoUrl;

		/// <summary>
		/// These are compared with Path.GetExtension output in SetLogoVisibility, and the
		/// comparison is case-sensitive, so ".SVG" or ".PNG" match neither.
		/// </summary>
		private const string SvgFileExtension = ".svg";
		private const string PngFileExtension = ".png";

		public IList<string> HeaderImages
		{
			get => headerImages;
			set => SetProperty(ref headerImages, value);
		}

		public string Logo
		{
			get => logo;
			// Each assignment re-derives the logo flags from the new value. SetLogoVisibility only
			// ever sets flags to true, so a later logo can add a flag but never clears one.
			set
			{
				SetProperty(ref logo, value);
				SetLogoVisibility();
			}
		}

		public bool HasPngLogo
		{
			get => hasPngLogo;
			set => SetProperty(ref hasPngLogo, value);
		}
		
		public bool HasSvgLogo
		{
			get => hasSvgLogo;
			set => SetProperty(ref hasSvgLogo, value);
		}

		public string Name
		{
			get => name;
			set => SetProperty(ref name, value);
		}

		public string Subtitle
		{
			get => subtitle;
			set => SetProperty(ref subtitle, value);
		}

		public string Description
		{
			get => description;
			set => SetProperty(ref description, value);
		}

		public ObservableCollection<string> Bullets
		{
			get => bullets;
			// HasBullets reflects the collection only at assignment time. A null or empty
			// collection gives false, and later Add or Remove calls on the same collection do not
			// update it.
			set
			{
				SetProperty(ref bullets, value);
				HasBullets = value?.Any() ?? false;
			}
		}

		public string LocationsAvailable
		{
			get => locationsAvailable;
			set => SetProperty(ref locationsAvailable, value);
		}

		public string BottomButtonText
		{
			get => bottomButtonText;
			set => SetProperty(ref bottomButtonText, value);
		}

		public bool HasBullets
		{
			get => hasBullets;
			set => SetProperty(ref hasBullets, value);
		}

		public bool HasLocationsAvailable
		{
			get => hasLocationsAvailable;
			set => SetProperty(ref hasLocationsAvailable, value);
		}

		public string BulletsTitle
		{
			get => bulletsTitle;
			set => SetProperty(ref bulletsTitle, value);
		}

		public string ButtonIcon
		{
			get => buttonIcon;
			set => SetProperty(ref buttonIcon, value);
		}

		public string ContentId
		{
			get => contentId;
			set => SetProperty(ref contentId, value);
		}

		public double TimeToChangeImage
		{
			get => timeToChangeImage;
			set => SetProperty(ref timeToChangeImage, value);
		}

		public ICommand BottomButtonCommand { get => bottomButtonCommand; set => SetProperty(ref bottomButtonCommand, value); }

		public string VideoUrl
		{
			get => videoUrl;
			set
			{
				var formattedUrl = value?.Replace("http://", "https://");
				if (Uri.TryCreate(formattedUrl, UriKind.Absolute, out var uriResult)
					&& uriResult.Scheme == Uri.UriSchemeHttps)
				{
					SetProperty(ref this.videoUrl, formattedUrl);
					// HasVideo has no backing field, so its change notification is raised by hand
					// whenever a URL is accepted.
					RaisePropertyChanged(nameof(HasVideo));
				}
			}
		}
		
		public bool HasVideo => !String.IsNullOrEmpty(VideoUrl);

		public ICommand CloseCommand { get; private set; }

		public ICommand CallCommand { get; private set; }
		
		public ICommand OpenVideoCommand { get; private set; }

		public DetailsViewModel(
			INavigationService navigationService,
			IChatService chatService,
			IConnectivityService connectivityService,
			ISettingsService settingsService,
			IRateService rateService,
			INotificationService notificationService,
			IAnalytics analytics)
			: base(navigationService, connectivityService, analytics)
		{
			this.chatService = chatService;
			this.settingsService = settingsService;
			this.rateService = rateService;
			this.notificationService = notificationService;

			CloseCommand = new AsyncCommand(Close);
			CallCommand = new Command(CallBookingSupport);
			OpenVideoCommand = new AsyncCommand(OpenVideo);

			// This is set alongside the explicit TrackScreen call at the end of OnNavigatingTo,
			// which runs only after the tracking name has been built from the content.
			HasManualAnalyticsTracking = true;

			// The setting is unboxed as a double and falls back to 1440 when absent.
			TimeToChangeImage = (double)(this.settingsService.Get(Settings.TimeToChangeImage) ?? 1440d);
		}

		public override void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);

			content = parameters[Keys.ContentItem] as ContentItem;
			Category category = parameters[Keys.Category] as Category;
			string previousBreadcrumb = parameters["TrackingBreadcrumb"] as string;

			// Without a content item nothing is filled in or tracked, so every bound property
			// keeps its default.
			if (content == null)
			{
				return;
			}

			Title = category.Title != Strings.Perks ? category.Title : Strings.Perks;

			SetContent(content);
			SetButton(content);

			// The name falls back from the detail title to the list title to the id. For example,
			// an empty detail title and a list title of "Spa" gives "Spa", and if both titles are
			// empty the id is used as text.
			analyticsPageName = !String.IsNullOrEmpty(content.DetailView?.Title) ? content.DetailView.Title :
				!String.IsNullOrEmpty(content.ListView?.Title) ? content.ListView.Title : content.Id.ToString();

			UpdateTrackingNameWithBreadcrumbs(previousBreadcrumb, analyticsPageName);

			TrackScreen(AnalyticsParameters());
		}

		public override void OnNavigatedFrom(NavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);

			// The prompt is started and not awaited, so leaving the page does not wait on it.
			rateService.AskForRateThisAppAsync().FireAndForgetSafeAsync();
		}

		public Task OpenVideo()
		{
			Analytics.TrackButtonPress("VideoOpened", AnalyticsParameters());
			var navigationParameters = new NavigationParameters { { Keys.VideoUrl, VideoUrl } };

			return NavigationService.NavigateAsync(Routes.FullScreenVideo, navigationParameters, true);
		}

		private async Task StartChat()
		{
			Analytics.TrackButtonPress("MakeARequest", AnalyticsParameters());
			// The chat opens with the item's booking instructions, or with the literal "N/A" when
			// they are null or empty.
			await chatService.OpenChat(String.IsNullOrEmpty(content.BookInstructions) ? "N/A" : content.BookInstructions);
		}

		private void SetButton(ContentItem item)
		{
			// A promo URL takes precedence, and the early return keeps the chat button settings
			// below from overwriting the link button.
			if (!String.IsNullOrEmpty(item.PromoUrl))
			{
				BottomButtonText = Strings.GetStarted;
				BottomButtonCommand = new DelegateCommand(OpenUrl);
				ButtonIcon = "externalLink";
				return;
			}

			BottomButtonText = Strings.MakeARequest;
			BottomButtonCommand = new AsyncCommand(StartChat);
			ButtonIcon = "conciergeIcon";
		}

		private void SetContent(ContentItem item)
		{
			// item.DetailView and item.Description are dereferenced directly, so both must be set
			// when the page is reached.
			HeaderImages = item.DetailView.Backgrounds;
			Name = item.DetailView.Title;
			Subtitle = item.DetailView.Subtitle;
			Description = item.Description.WithAdditionalLine();
			Logo = item.Logo;
			// A missing bullet list becomes an empty collection, so Bullets is never null here and
			// HasBullets comes out false.
			Bullets = item.Bullets != null ? new ObservableCollection<string>(item.Bullets) : new ObservableCollection<string>();
			BulletsTitle = item.BulletsTitle;
			HasLocationsAvailable = item.Locations?.Any() ?? false;
			ContentId = $"#{item.Id}";
			VideoUrl = content.VideoUrl;

			// LocationsAvailable is written only when there is at least one location. For example,
			// ["A", "B"] becomes "A  |  B".
			if (HasLocationsAvailable)
			{
				LocationsAvailable = FormatLocations(item.Locations);
			}
		}

		private void SetLogoVisibility()
		{
			// A null or empty Logo leaves both flags untouched.
			if (String.IsNullOrEmpty(Logo))
			{
				return;
			}

			try
			{
				var uri = new Uri(Logo);
				// Only the last path segment is examined, so a query string does not affect the
				// extension. For example, a URI ending in /img/logo.svg gives ".svg" and turns on
				// HasSvgLogo.
				var extension = Path.GetExtension(uri.Segments.Last());
				if (extension == SvgFileExtension)
				{
					HasSvgLogo = true;
				}
				else
				{
					// Any extension other than .svg or .png leaves both flags as they were, and a
					// non-absolute Logo lands in the catch below with the same result.
					HasPngLogo |= extension == PngFileExtension;
				}
			}
			catch (UriFormatException)
			{
				//ignored because this scenario shouldn't happened, since CMS validated when saving
			}
		}

		private Task Close()
		{
			return NavigationService.GoBackAsync();
		}

		private void OpenUrl()
		{
			Analytics.TrackButtonPress("GetStarted", AnalyticsParameters());
			// This uses the promo URL that SetButton checked for non-empty. A value that is not an
			// absolute URI makes the Uri constructor throw here.
			Device.OpenUri(new Uri(content.PromoUrl));
		}

		private string FormatLocations(IList<string> locations) => string.Join("  |  ", locations);

		/// <summary>
		/// This is the shared payload for every screen and button event on this page. The
		/// null-conditional reads let it run before content is set, in which case it reports null
		/// ids.
		/// </summary>
		private (string, object)[] AnalyticsParameters()
		{
			return new (string, object)[] {
				("Name", analyticsPageName), ("ContentId", content?.Id), ("CategoryId", content?.ParentId)
			};
		}
	}
}
