// Stands in for Akavache's object extension methods on IBlobCache (the Akavache package): values
// kept as JSON, with only the methods this app calls.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public static class BlobCacheObjectExtensions
    {
        /// <summary>
        /// The stored value; a missing or expired key fails with KeyNotFoundException.
        /// </summary>
        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key)
        {
            var stored = ReadNow(cache.Get(key));
            return stored.Error != null
                ? ImmediateObservable<T>.Throw(stored.Error)
                : ImmediateObservable<T>.Run(() => Deserialize<T>(stored.Value));
        }

        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.Insert(key, Serialize(value), absoluteExpiration);
        }

        /// <summary>
        /// The value expires the given time after it is stored.
        /// </summary>
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, TimeSpan expiration)
        {
            return cache.InsertObject(key, value, DateTimeOffset.UtcNow + expiration);
        }

        public static IObservable<Unit> InvalidateObject<T>(this IBlobCache cache, string key)
        {
            return cache.Invalidate(key);
        }

        /// <summary>
        /// The stored value; when the key is missing or expired, the created value is stored and
        /// returned.
        /// </summary>
        public static IObservable<T> GetOrCreateObject<T>(this IBlobCache cache, string key, Func<T> create)
        {
            var stored = ReadNow(cache.Get(key));
            if (stored.Error is KeyNotFoundException)
            {
                return ImmediateObservable<T>.Run(() =>
                {
                    var value = create();
                    ReadNow(cache.InsertObject(key, value)).ThrowIfError();
                    return value;
                });
            }
            return cache.GetObject<T>(key);
        }

        /// <summary>
        /// Each subscription emits the cached value first, if there is a live one, then runs the
        /// fetch, stores its result under the key and emits it. A failed fetch ends with its error
        /// and leaves the cache as it was.
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc)
        {
            return Observable.Create<T>(async observer =>
            {
                var cached = ReadNow(cache.GetObject<T>(key));
                if (cached.Error == null)
                {
                    observer.OnNext(cached.Value);
                }
                else if (!(cached.Error is KeyNotFoundException))
                {
                    observer.OnError(cached.Error);
                    return;
                }

                T fetched;
                try
                {
                    fetched = await fetchFunc();
                    ReadNow(cache.InsertObject(key, fetched)).ThrowIfError();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }

                observer.OnNext(fetched);
                observer.OnCompleted();
            });
        }

        private static byte[] Serialize<T>(T value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

        private static T Deserialize<T>(byte[] data) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));

        /// <summary>
        /// The outcome of one of this cache's observables, which have already run.
        /// </summary>
        private static Outcome<T> ReadNow<T>(IObservable<T> source)
        {
            var outcome = new Outcome<T>();
            source.Subscribe(value => outcome.Value = value, error => outcome.Error = error);
            return outcome;
        }

        private sealed class Outcome<T>
        {
            public T Value { get; set; }

            public Exception Error { get; set; }

            public void ThrowIfError()
            {
                if (Error != null)
                {
                    throw Error;
                }
            }
        }
    }
}
