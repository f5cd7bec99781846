namespace BrasaBex.Models
{
    public enum PermissionStatus
    {
        Granted,
        Denied,
        NotDetermined,
        Provisional,
        // Android's name for NotDetermined (notifications not yet turned on).
        Undetermined = NotDetermined
    }
}
