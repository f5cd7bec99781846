/*
 * Contract for a refresh interval in minutes: reading and setting it, checking whether it has
 * passed, and restarting it.
 */
namespace BrasaBex.Services
{
    public interface IContentRefreshTimerService
    {
        double GetTimeToRefreshContent();
        void SetTimeToRefreshContent(double minutes);
        bool HasTimeToRefreshContentPassed();
        void ResetTimer();
    }
}
