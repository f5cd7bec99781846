/*
 * Holds the app's user-facing English texts as static read-only fields. Format texts are filled
 * with string.Format, and some texts are meant to be joined with others, as Utils does with
 * ConnectionErrorMessage and PleaseTryAgain.
 */
namespace BrasaBex.Common
{
    /// <summary>
    /// Texts shown by the app; the format keys take the arguments named beside them.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// {0} environment label (empty or ending in a space), {1} version.
        /// </summary>
        public static readonly string AppVersionFormat = "{0}Version {1}";
        public static readonly string ApplyNow = "Apply now";
        public static readonly string Cancel = "Cancel";
        public static readonly string Concierge = "Concierge";
        public static readonly string ConciergeDesk_BodyText = "Our concierge team can help with bookings, reservations and any request, day and night.";
        public static readonly string ConciergeDesk_ListHeader = "Notifications";
        public static readonly string ConciergeDesk_Title = "Messages";
        /// <summary>
        /// Ends with a full stop. Utils appends a space, PleaseTryAgain and another full stop,
        /// giving "The content could not be loaded. Please check your connection. Please try
        /// again."
        /// </summary>
        public static readonly string ConnectionErrorMessage = "The content could not be loaded. Please check your connection.";
        public static readonly string Continue = "Continue";
        public static readonly string CountryCode = "Country code";
        public static readonly string CountryCodePlaceholder = "Select your country code";
        public static readonly string Email = "Email";
        public static readonly string EmailPlaceholder = "Enter your email";
        public static readonly string Error = "Error";
        public static readonly string FailedToRemoveNotification = "The notification could not be removed. Please try again.";
        public static readonly string FirstName = "First name";
        public static readonly string FirstNamePlaceholder = "Enter your first name";
        /// <summary>
        /// Asks for six digits only; SignUp_Error_InvalidCreditCardNumber carries the matching
        /// error text.
        /// </summary>
        public static readonly string FirstSixDigitsCardNumber = "First six digits of your card number";
        public static readonly string FirstSixDigitsCardNumberPlaceholder = "Enter the first six digits";
        public static readonly string GetStarted = "Get started";
        /// <summary>
        /// {0} first name.
        /// </summary>
        public static readonly string HelloUser = "Hello, {0}";
        public static readonly string HowCanWeHelpYouToday = "How can we help you today?";
        public static readonly string LastName = "Last name";
        public static readonly string LastNamePlaceholder = "Enter your last name";
        public static readonly string LeaveAReview = "Leave a review";
        /// <summary>
        /// Three full stops rather than an ellipsis character.
        /// </summary>
        public static readonly string Loading = "Loading...";
        public static readonly string MakeARequest = "Make a request";
        public static readonly string Menu_ResetApp = "Reset app";
        /// <summary>
        /// Phrased as a yes/no question about the Menu_ResetApp action.
        /// </summary>
        public static readonly string Menu_ResetAppDialogMessage = "Your profile and messages will be removed from this device. Do you want to continue?";
        public static readonly string Menu_Title = "Menu";
        public static readonly string Message = "Message";
        /// <summary>
        /// Same text as ConciergeDesk_Title, but kept as its own field.
        /// </summary>
        public static readonly string MessagesPage = "Messages";
        /// <summary>
        /// Utils lower-cases this text and puts it into PleaseEnterYour, giving "Please enter your
        /// mobile phone number".
        /// </summary>
        public static readonly string MobilePhoneNumber = "Mobile phone number";
        /// <summary>
        /// {0} is a count. This is the singular text, and NewMessages is its plural.
        /// </summary>
        public static readonly string NewMessage = "{0} new message";
        /// <summary>
        /// For example, string.Format(NewMessages, 3) gives "3 new messages".
        /// </summary>
        public static readonly string NewMessages = "{0} new messages";
        /// <summary>
        /// Same singular/plural pairing as the message texts, with {0} the count.
        /// </summary>
        public static readonly string NewNotification = "{0} new notification";
        public static readonly string NewNotifications = "{0} new notifications";
        public static readonly string NewOffers = "New offers";
        public static readonly string NoInternetConnection = "No internet connection";
        public static readonly string NoThanks = "No, thanks";
        public static readonly string NotACardmember = "Not a cardmember?";
        public static readonly string NotNow = "Not now";
        public static readonly string NotificationsPage_EmptyStateSubitle = "New offers and updates will appear here.";
        public static readonly string NotificationsPage_EmptyStateTitle = "No notifications yet";
        public static readonly string OK = "OK";
        public static readonly string OpenLiveChat = "Open live chat";
        public static readonly string Perks = "Perks";
        public static readonly string PhoneNumberPlaceholder = "Enter your mobile phone number";
        /// <summary>
        /// Fixed text with no argument, unlike the PleaseEnterYour format.
        /// </summary>
        public static readonly string PleaseEnterValidEmail = "Please enter a valid email";
        /// <summary>
        /// {0} lower-cased field name.
        /// </summary>
        public static readonly string PleaseEnterYour = "Please enter your {0}";
        public static readonly string PleaseSelectSalutation = "Please select a salutation";
        /// <summary>
        /// Has no full stop of its own; Utils adds it.
        /// </summary>
        public static readonly string PleaseTryAgain = "Please try again";
        public static readonly string ProfileSettings = "Profile settings";
        public static readonly string PushNotifications = "Push notifications";
        public static readonly string RateThisAppBody = "Enjoying BrasaBex? Please take a moment to rate the app.";
        public static readonly string RateThisAppTitle = "Rate this app";
        public static readonly string Salutation = "Salutation";
        public static readonly string SalutationPlaceholder = "Select your salutation";
        public static readonly string Settings = "Settings";
        public static readonly string SettingsPage_ConciergeDescription = "Be told when the concierge replies";
        public static readonly string SettingsPage_NewOffersDescription = "Be told about new offers";
        public static readonly string ShareLocation = "Share location";
        public static readonly string ShareLocationMessage = "Share your location so we can suggest offers and venues near you.";
        public static readonly string SignUp_AgreeToThe = "I agree to the ";
        public static readonly string SignUp_Error_InvalidCreditCardNumber = "Please enter the first six digits of an eligible card";
        public static readonly string SignUp_Subtitle = "Enter your details to get started";
        public static readonly string SignUp_TermsAndConditions = "Terms and Conditions";
        public static readonly string SoftAsk_AllowButton = "Allow notifications";
        public static readonly string SoftAsk_Description = "Turn on notifications so you never miss a reply from your concierge or a new offer.";
        /// <summary>
        /// A variant of SoftAsk_Description for notifications in the provisional state.
        /// </summary>
        public static readonly string SoftAsk_ProvisionalDescription = "Notifications arrive quietly for now. Allow them so replies from your concierge and new offers reach you at once.";
        /// <summary>
        /// Same text as NotNow, but a separate field.
        /// </summary>
        public static readonly string SoftAsk_RefuseButton = "Not now";
        public static readonly string SoftAsk_Title = "Stay in the loop";
        public static readonly string Update = "Update";
        public static readonly string UpdateAvailable = "Update available";
        public static readonly string UserInformation = "User information";
        public static readonly string WelcomePage_ConciergeDescription = "Your personal concierge for dining, travel and events, wherever you are.";
        public static readonly string WelcomePage_ConciergeTitle = "Welcome to BrasaBex";
        public static readonly string YourProfile = "Your profile";
        public static readonly string ZipCode = "Zip code";
        public static readonly string ZipCodePlaceholder = "Enter your zip code";
    }
}
