/*
 * One-way converter that turns a collection of validation error strings into just its first
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

namespace BrasaBex.Views.Converters
{
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string collection and an empty collection both give null. For
            // example, {"Required", "Too short"} gives "Required".
            if (value is ICollection<string> errors && errors.Count > 0)
            {
                return errors.ElementAt(0);
            }

            return null;
        }

        /// <summary>
        /// Throws on every call, so this converter cannot serve the back direction of a two-way
        /// binding.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
