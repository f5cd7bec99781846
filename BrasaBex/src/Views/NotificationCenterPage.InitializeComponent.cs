/*
 * Builds the notification page in code. It registers styles, converters and templates as page
 * resources, then shows the grouped, infinitely scrolling list or the empty-state view, depending
 * on whether NotificationsCount is zero.
 */
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.ViewModels;
using BrasaBex.Views.Behaviors;
using BrasaBex.Views.Controls;
using BrasaBex.Views.Converters;
using BrasaBex.Views.Effects;
using Plugin.Geolocator;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views
{
    /// <summary>
    /// Notification center page.
    /// </summary>
    public partial class NotificationCenterPage : BaseHomePage
    {
        private NotificationCenterPage thisPage;

        /// <summary>
        /// Passes the page as the template's parent so each sticky group header can reach it.
        /// </summary>
        private object LoadStickyHeaderTemplate() => new StickyHeaderTemplate { parents = new object[] { this } }.LoadDataTemplate();

        private static object GetApplicationResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            thisPage = this;
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, new global::Xamarin.Forms.Internals.NameScope());
            global::Xamarin.Forms.Internals.NameScope.GetNameScope(this).RegisterName("thisPage", this);

            var resources = new ResourceDictionary();
            resources.Add("ConciergeMessage", new FileImageSource { File = "conciergeMessage.png" });
            resources.Add("Envelope", new FileImageSource { File = "envelope.png" });
            resources.Add("IsZero", new EqualsConverter<int> { ValidValue = 0 });
            resources.Add("IsNotZero", new EqualsConverter<int> { Invert = true, ValidValue = 0 });

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetApplicationResource("RobotoBlack") });
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            titleStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            resources.Add("Title", titleStyle);

            var bodyTextStyle = new Style(typeof(Label));
            bodyTextStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetApplicationResource("RobotoRegular") });
            bodyTextStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            bodyTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            bodyTextStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
            bodyTextStyle.Setters.Add(new Setter { Property = TextAttributesEffect.LineHeightProperty, Value = 7f });
            resources.Add("BodyText", bodyTextStyle);

            var chatButtonStyle = new Style(typeof(Button));
            chatButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            chatButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
            chatButtonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = GetApplicationResource("RobotoMedium") });
            chatButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 14d });
            chatButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 3 });
            resources.Add("ChatButton", chatButtonStyle);

            var newNotificationCounterStyle = new Style(typeof(Label));
            newNotificationCounterStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetApplicationResource("RobotoRegular") });
            newNotificationCounterStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            newNotificationCounterStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetApplicationResource("White80p") });
            newNotificationCounterStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            resources.Add("NewNotificationCounter", newNotificationCounterStyle);

            var emptyStateTextStyle = new Style(typeof(Label));
            emptyStateTextStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetApplicationResource("RobotoBlack") });
            emptyStateTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            emptyStateTextStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetApplicationResource("White80p") });
            emptyStateTextStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("EmptyStateText", emptyStateTextStyle);

            var emptyStateSubtextStyle = new Style(typeof(Label));
            emptyStateSubtextStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetApplicationResource("RobotoRegular") });
            emptyStateSubtextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            emptyStateSubtextStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetApplicationResource("White60p") });
            resources.Add("EmptyStateSubtext", emptyStateSubtextStyle);

            var notificationsListItemTemplate = new DataTemplate(LoadNotificationsListItemTemplate);
            resources.Add("NotificationsListItemTemplate", notificationsListItemTemplate);
            var pageHeaderTemplate = new DataTemplate(LoadPageHeaderTemplate);
            resources.Add("PageHeader", pageHeaderTemplate);
            var stickyHeaderTemplate = new DataTemplate(LoadStickyHeaderTemplate);
            resources.Add("StickyHeader", stickyHeaderTemplate);

            Resources = resources;

            Title = Strings.ConciergeDesk_Title;
            SetValue(BaseHomePage.HasNotificationBadgeProperty, true);
            SetValue(Page.IconProperty, (FileImageSource)"conciergeActive");
            SetBinding(BaseHomePage.IsActiveProperty, new Binding("IsActive"));
            SetBinding(Page.IsBusyProperty, new Binding("IsBusy"));
            SetBinding(BaseHomePage.IsNotificationBadgeVisibleProperty, new Binding("HasNewMessages"));
            SetBinding(RefreshCommandProperty, new Binding("RefreshContentCommand"));

            var activityIndicatorEffect = new ActivityIndicatorEffect
            {
                BackgroundColor = (Color)GetApplicationResource("Black30")
            };
            Effects.Add(activityIndicatorEffect);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var notificationsList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                GroupHeaderTemplate = stickyHeaderTemplate,
                HasUnevenRows = true,
                HeaderTemplate = pageHeaderTemplate,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsGroupingEnabled = true,
                ItemTemplate = notificationsListItemTemplate,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorColor = Color.Black,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(notificationsList, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(notificationsList, AbsoluteLayoutFlags.All);
            notificationsList.SetBinding(ListView.HeaderProperty, new Binding("."));
            notificationsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotificationsCount", converter: (IValueConverter)resources["IsNotZero"]));
            notificationsList.SetBinding(ListView.ItemsSourceProperty, new Binding("Notifications"));
            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.LoadMoreCommandProperty, new Binding("LoadMoreNotificationsCommand"));
            notificationsList.Behaviors.Add(infiniteScrollBehavior);
            rootGrid.Children.Add(notificationsList);

            var emptyStateScrollView = new ScrollView();
            emptyStateScrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotificationsCount", converter: (IValueConverter)resources["IsZero"]));

            var emptyStateGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            emptyStateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            emptyStateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            emptyStateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var introGrid = new Grid
            {
                Padding = new Thickness(20, 0, 20, 30),
                ColumnSpacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            Grid.SetRow(introGrid, 0);
            introGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(47) });
            introGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            introGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            introGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var conciergeLabel = new Label
            {
                Style = (Style)GetApplicationResource("MenuItem"),
                Text = Strings.Concierge,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(conciergeLabel, 0);
            Grid.SetColumn(conciergeLabel, 0);
            Grid.SetColumnSpan(conciergeLabel, 2);
            introGrid.Children.Add(conciergeLabel);

            var conciergeImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = (ImageSource)resources["ConciergeMessage"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(conciergeImage, 1);
            Grid.SetColumn(conciergeImage, 0);
            introGrid.Children.Add(conciergeImage);

            var bodyLabel = new Label
            {
                Style = bodyTextStyle,
                Text = Strings.ConciergeDesk_BodyText
            };
            Grid.SetRow(bodyLabel, 1);
            Grid.SetColumn(bodyLabel, 1);
            introGrid.Children.Add(bodyLabel);

            emptyStateGrid.Children.Add(introGrid);

            var chatLayout = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 5),
                BackgroundColor = Color.Black,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(chatLayout, 1);

            var chatButton = new Button
            {
                HeightRequest = 55,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = chatButtonStyle,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            chatButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.StartChatCommand", source: thisPage));
            chatButton.SetBinding(Button.TextProperty, new Binding("BindingContext.OpenChatButtonTitle", source: thisPage));
            chatLayout.Children.Add(chatButton);

            var listHeaderLayout = new FlexLayout
            {
                Margin = new Thickness(0, 30, 0, 0),
                AlignItems = FlexAlignItems.End,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.SpaceBetween
            };
            var listHeaderTap = new TapGestureRecognizer();
            listHeaderTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TemporaryEmptyStateCommand", source: thisPage));
            listHeaderLayout.GestureRecognizers.Add(listHeaderTap);

            var listHeaderLabel = new Label
            {
                Style = (Style)GetApplicationResource("MenuItem"),
                Text = Strings.ConciergeDesk_ListHeader,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            listHeaderLayout.Children.Add(listHeaderLabel);
            chatLayout.Children.Add(listHeaderLayout);

            emptyStateGrid.Children.Add(chatLayout);

            var emptyStateLayout = new StackLayout
            {
                Padding = new Thickness(25, 14, 25, 25),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(emptyStateLayout, 2);

            var envelopeImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = (ImageSource)resources["Envelope"]
            };
            emptyStateLayout.Children.Add(envelopeImage);

            var emptyStateTitleLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 5),
                HorizontalOptions = LayoutOptions.Center,
                Style = emptyStateTextStyle,
                Text = Strings.NotificationsPage_EmptyStateTitle
            };
            emptyStateLayout.Children.Add(emptyStateTitleLabel);

            var emptyStateSubtitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = emptyStateSubtextStyle,
                Text = Strings.NotificationsPage_EmptyStateSubitle
            };
            emptyStateLayout.Children.Add(emptyStateSubtitleLabel);

            emptyStateGrid.Children.Add(emptyStateLayout);

            emptyStateScrollView.Content = emptyStateGrid;
            rootGrid.Children.Add(emptyStateScrollView);

            var backgroundActivityIndicator = new BackgroundActivityIndicator();
            backgroundActivityIndicator.SetBinding(BackgroundActivityIndicator.IsRunningProperty, new Binding("HasBackgroundCallsRunning"));
            rootGrid.Children.Add(backgroundActivityIndicator);

            PageContent = rootGrid;
        }
    }
}
