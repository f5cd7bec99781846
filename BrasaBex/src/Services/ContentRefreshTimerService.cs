/*
 * Decides whether content is due for a refresh by comparing the minutes elapsed since a stored
 * last-refresh time with a configurable interval, both kept in the settings store. ResetTimer
 * records the baseline, and HasTimeToRefreshContentPassed compares against it using
 * GetTimeToRefreshContent.
 */
using System;
using BrasaBex.Services.Wrappers;

namespace BrasaBex.Services
{
    public class ContentRefreshTimerService : IContentRefreshTimerService
    {
        private readonly ISettingsService settings;
        private readonly IDateTimeWrapper dateTimeWrapper;

        public ContentRefreshTimerService(ISettingsService settings, IDateTimeWrapper dateTimeWrapper)
        {
            this.settings = settings;
            this.dateTimeWrapper = dateTimeWrapper;
        }

        public double GetTimeToRefreshContent()
        {
            var time = settings.Get("TimeToRefreshContent");

            // With no stored interval, 1440 minutes (one day) is written back and returned, so
            // later reads find it.
            if (time is null)
            {
                settings.Set("TimeToRefreshContent", 1440D);
                return 1440D;
            }

            else
                return (double)(time);
        }

        public void SetTimeToRefreshContent(double minutes)
        {
            settings.Set("TimeToRefreshContent", minutes);
        }

        public bool HasTimeToRefreshContentPassed()
        {
            var previousTime = settings.Get("LastTimeRefreshed");

            // A missing or non-DateTime value counts as elapsed, so a refresh is due until
            // ResetTimer first runs.
            if (previousTime != null && previousTime is DateTime)
            {
                var previousDateTimeValue = (DateTime)previousTime;
                // Strictly greater: last 10:00, now 11:30, interval 60 gives 90 > 60, true;
                // exactly 60 gives false.
                return (dateTimeWrapper.GetCurrentDateTime()
                    .Subtract(previousDateTimeValue).TotalMinutes > GetTimeToRefreshContent());
            }

            return true;
        }

        public void ResetTimer()
        {
            settings.Set("LastTimeRefreshed", dateTimeWrapper.GetCurrentDateTime());
        }
    }
}
