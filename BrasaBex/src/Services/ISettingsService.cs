/*
 * Declares a key-value settings store with untyped and generic reads, asynchronous writes and
 * removals, and a key check.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public interface ISettingsService
    {
        Task Set(string key, object value);
        object Get(string key);
        T Get<T>(string key);
        Task Remove(string key);
        bool HasKey(string key);
    }
}
