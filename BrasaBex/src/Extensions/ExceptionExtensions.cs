/*
 * Tests whether an exception, or any exception along its InnerException chain, is of type T or
 * derives from it.
 */
using System;

namespace BrasaBex.Extensions
{
    public static class ExceptionExtensions
    {
        public static bool IsExceptionOfType<T>(this Exception exception) where T : Exception
        {
            if (exception is T)
            {
                return true;
            }

            return exception.InnerException != null && IsExceptionOfType<T>(exception.InnerException);
        }
    }
}
