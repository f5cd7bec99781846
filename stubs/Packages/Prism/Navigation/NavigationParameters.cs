// Stand-in for Prism.Forms (not served here): the values handed to the view models of the pages a
// navigation reaches, from the caller and from the URI's query. A key may repeat (createTab).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Prism.Navigation
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads a query such as "a=1&amp;b=x%20y" (with or without the leading '?'); values stay strings.
        /// </summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var key = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>
        /// The first value under the key, or null when there is none.
        /// </summary>
        public object this[string key]
        {
            get
            {
                foreach (var entry in entries)
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }

                return null;
            }
        }

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return entries.Any(e => e.Key == key);
        }

        /// <summary>
        /// False (and the default) when the key is missing or its value is not a T nor a string
        /// convertible to T.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in entries.Where(e => e.Key == key))
            {
                if (TryConvert(entry.Value, out value))
                {
                    return true;
                }
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Every value under the key, in the order added.
        /// </summary>
        public IEnumerable<T> GetValues<T>(string key)
        {
            foreach (var entry in entries.Where(e => e.Key == key))
            {
                if (TryConvert(entry.Value, out T value))
                {
                    yield return value;
                }
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static bool TryConvert<T>(object raw, out T value)
        {
            if (raw is T typed)
            {
                value = typed;
                return true;
            }

            if (raw is string text)
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        value = (T)converter.ConvertFromInvariantString(text);
                        return true;
                    }
                    catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException)
                    {
                    }
                }
            }

            value = default;
            return false;
        }
    }
}
