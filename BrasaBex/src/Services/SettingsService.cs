/*
 * Key-value settings store backed by Xamarin.Forms Application.Properties when an application
 * exists, otherwise by an in-memory dictionary chosen once at construction. Set and Remove save
 * through SavePropertiesAsync, while reads only consult the dictionary.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrasaBex.Services
{
    public class SettingsService : ISettingsService
    {
        readonly System.Collections.Generic.IDictionary<string, object> dictionary;

        public SettingsService()
        {
            dictionary = Application.Current?.Properties ?? new System.Collections.Generic.Dictionary<string, object>();
        }

        public Task Set(string key, object value)
        {
            dictionary[key] = value;
            // Every write persists all properties when an application is running.
            return Save();
        }

        public object Get(string key)
        {
            return !HasKey(key) ? null : dictionary[key];
        }

        public T Get<T>(string key)
        {
            // The cast unboxes exactly, so a double stored by Set and read as Get<int> throws
            // InvalidCastException. A missing key returns default(T).
            return !HasKey(key) ? default : (T)dictionary[key];
        }

        public bool HasKey(string key)
        {
            return dictionary.ContainsKey(key);
        }

        public async Task Remove(string key)
        {
            if (HasKey(key))
            {
                dictionary.Remove(key);

                await Save();
            }
        }

        private Task Save()
        {
            // Without a running application this completes at once, and values stay only in
            // memory.
            return Application.Current?.SavePropertiesAsync() ?? Task.CompletedTask;
        }
    }
}
