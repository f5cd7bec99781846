// Stands in for Xamarin.CommunityToolkit's TimeSpanToDoubleConverter (the
// Xamarin.CommunityToolkit package): a TimeSpan as its number of seconds and back.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class TimeSpanToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeSpan ? timeSpan.TotalSeconds : 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double seconds ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
        }
    }
}
