namespace BrasaBex.Models
{
    public enum PermissionStatus
    {
        Granted,
        Denied,
        NotDetermined,
        Provisional,
        Undetermined
    }
}
