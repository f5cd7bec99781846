// Stands in for Microsoft.AppCenter.Crashes (the Microsoft.AppCenter.Crashes package): the
// crash-reporting service; a tracked error is written to standard error.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine($"[Crashes] {exception}");
        }
    }
}
