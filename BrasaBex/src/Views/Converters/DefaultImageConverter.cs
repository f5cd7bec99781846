/*
 * Converts an integer category id into a bundled image named from that id. For example, 3 becomes
 * default3.jpg. Converting back gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrasaBex.Views.Converters
{
    public class DefaultImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or is not a boxed int.
            var categoryId = (int)value;
            return new FileImageSource { File = $"default{categoryId}.jpg" };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
