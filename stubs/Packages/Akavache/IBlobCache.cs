// Stands in for Akavache's IBlobCache and ISecureBlobCache (the Akavache package), with only the
// members this app calls.
using System;
using System.Reactive;

namespace Akavache
{
    /// <summary>
    /// A key/value store of byte blobs with optional expiration. Every operation runs when it is
    /// called; the returned observable only reports the result.
    /// </summary>
    public interface IBlobCache : IDisposable
    {
        /// <summary>
        /// Stores the data under the key, replacing any earlier entry; it expires at the given
        /// time, or never when null.
        /// </summary>
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>
        /// The stored data; a missing or expired key fails with KeyNotFoundException.
        /// </summary>
        IObservable<byte[]> Get(string key);

        /// <summary>
        /// When the entry was stored; null for a missing or expired key.
        /// </summary>
        IObservable<DateTimeOffset?> GetCreatedAt(string key);

        IObservable<Unit> Invalidate(string key);

        /// <summary>
        /// Completes once everything written so far is on disk.
        /// </summary>
        IObservable<Unit> Flush();
    }

    /// <summary>
    /// A blob cache whose contents are encrypted at rest.
    /// </summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }
}
