/*
 * Contract for logging at debug, info and error levels, where an error can be logged with or
 * without a message.
 */
using System;

namespace BrasaBex.Services
{
    public interface ILoggingService
    {
        void Debug(string message);
        void Info(string message);
        void Error(string message, Exception ex);
        void Error(Exception ex);
    }
}
