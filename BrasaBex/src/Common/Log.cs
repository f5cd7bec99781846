/*
 * Static logging front that forwards each call to the ILoggingService stored by Initialize.
 * Initialize must run before any other method, because each call uses the stored service without a
 * null check.
 */
using System;
using BrasaBex.Services;

namespace BrasaBex.Common
{
    public static class Log
    {
        static ILoggingService LoggingService;

        public static void Initialize(ILoggingService loggingService)
        {
            LoggingService = loggingService;
        }

        public static void Debug(string message)
        {
            LoggingService.Debug(message);
        }

        public static void Info(string message)
        {
            LoggingService.Info(message);
        }

        public static void Error(string message, Exception ex)
        {
            LoggingService.Error(message, ex);
        }

        public static void Error(Exception ex)
        {
            LoggingService.Error(ex);
        }
    }
}
