using System;
using System.Globalization;

namespace BrasaBex.Views.Converters
{
    public partial class EqualsConverter<T>
    {
        /// <summary>
        /// True when the value equals ValidValue, flipped by Invert.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, ValidValue) ^ Invert;
        }
    }
}
