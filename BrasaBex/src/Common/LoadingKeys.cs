/*
 * Keys for loading states, each holding its own field name as text.
 */
namespace BrasaBex.Common
{
    public static class LoadingKeys
    {
        public static string Notification = nameof(Notification);
    }
}
