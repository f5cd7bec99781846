using System.Collections.ObjectModel;

namespace BrasaBex.ViewModels
{
    /// <summary>
    /// One group of the notification centre's grouped list.
    /// </summary>
    public class NotificationsGroupViewModel : ObservableCollection<NotificationItemViewModel>
    {
    }
}
