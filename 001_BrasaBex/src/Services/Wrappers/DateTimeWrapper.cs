using System;

namespace BrasaBex.Services.Wrappers
{
    public class DateTimeWrapper : IDateTimeWrapper
    {
        /// <summary>
        /// Returns local time, not UTC, so that callers can be given a fixed clock in tests.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }
    }
}
