/*
 * Forwards only errors to App Center crash reporting through Crashes.TrackError. Debug and Info
 * messages are discarded, and the message text of the two-argument Error overload is not sent.
 */
using System;
using Microsoft.AppCenter.Crashes;

namespace BrasaBex.Services
{
    public class AppCenterLoggingService : ILoggingService
    {
        public void Debug(string message)
        {
        }

        public void Info(string message)
        {
        }

        public void Error(string message, Exception ex)
        {
            Crashes.TrackError(ex);
        }

        public void Error(Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
