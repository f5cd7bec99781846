/*
 * Declares one method returning the current DateTime.
 */
using System;

namespace BrasaBex.Services.Wrappers
{
    public interface IDateTimeWrapper
    {
        DateTime GetCurrentDateTime();
    }
}
