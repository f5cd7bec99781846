/*
 * Generic converter state: a ValidValue of type T and an Invert flag, plus a ConvertBack that
 * gives null for every input.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrasaBex.Views.Converters
{
    public partial class EqualsConverter<T> : IValueConverter
    {
        public T ValidValue { get; set; }
        public bool Invert { get; set; }

        /// <summary>
        /// Ignores the value, target type and parameter alike.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
