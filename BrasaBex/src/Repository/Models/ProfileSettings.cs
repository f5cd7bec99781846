/*
 * Two notification switches on the user's profile, and the reply wrapper that carries them.
 */
namespace BrasaBex.Repository.Models
{
    public class ProfileSettings
    {
        public bool ChatNotificationsEnabled { get; set; }
        public bool OfferNotificationsEnabled { get; set; }
    }

    public class ProfileSettingsResponse
    {
        public ProfileSettings Settings { get; set; }
    }
}
