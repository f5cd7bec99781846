/*
 * Adds an Akavache cache read that falls back to a given value for keys not yet stored.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace BrasaBex.Extensions
{
    public static class BlobCacheExtensions
    {
        public static async Task<T> GetObject<T>(this IBlobCache cache, string key, T @default)
        {
            try
            {
                return await cache.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                // Stores the default so that later reads find it instead of failing again.
                await cache.InsertObject(key, @default);
                return @default;
            }
        }
    }
}
