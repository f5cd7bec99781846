using System;

namespace BrasaBex.Services.Wrappers
{
    public class DateTimeWrapper : IDateTimeWrapper
    {
        /// <summary>
        /// Returns local time, not UTC.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }
    }
}
