using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrasaBex.Views.Converters
{
    /// <summary>
    /// A nullable duration in seconds, for a slider's Maximum; while the duration is unknown or
    /// zero the slider keeps its own maximum, since a maximum must exceed the minimum.
    /// </summary>
    public class TimeSpanToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan timeSpan && timeSpan.TotalSeconds > 0)
            {
                return timeSpan.TotalSeconds;
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a slider's Maximum is never written back.
            throw new NotImplementedException();
        }
    }
}
