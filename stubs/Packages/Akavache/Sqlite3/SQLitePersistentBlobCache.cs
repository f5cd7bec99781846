// Stands in for Akavache.Sqlite3's SQLitePersistentBlobCache (the Akavache.Sqlite3 package): a
// blob cache kept in one SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using Microsoft.Data.Sqlite;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : IBlobCache
    {
        private readonly object gate = new object();
        private readonly SqliteConnection connection;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(databaseFile)));
            // Without pooling, Dispose really closes the file.
            connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = databaseFile,
                Pooling = false,
            }.ToString());
            connection.Open();
            Execute(
                "CREATE TABLE IF NOT EXISTS CacheElement (Key TEXT PRIMARY KEY, Value BLOB NOT NULL, " +
                "CreatedAt INTEGER NOT NULL, Expiration INTEGER NULL)");
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            // Insert runs on the calling thread before it returns, and the observable only replays
            // the outcome, so subscribing never repeats the write. In Akavache the SQLite work is
            // queued on a background thread and the observable reports the result later.
            return ImmediateObservable<Unit>.Run(() =>
            {
                var stored = Encode(data);
                lock (gate)
                {
                    Execute(
                        "INSERT OR REPLACE INTO CacheElement (Key, Value, CreatedAt, Expiration) " +
                        "VALUES ($key, $value, $createdAt, $expiration)",
                        ("$key", key),
                        ("$value", stored),
                        ("$createdAt", DateTimeOffset.UtcNow.UtcTicks),
                        ("$expiration", absoluteExpiration?.UtcTicks));
                }
                return Unit.Default;
            });
        }

        public IObservable<byte[]> Get(string key)
        {
            return ImmediateObservable<byte[]>.Run(() =>
            {
                byte[] stored;
                lock (gate)
                {
                    stored = (byte[])QueryLiveEntry("Value", key);
                }
                if (stored == null)
                {
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                }
                return Decode(stored);
            });
        }

        public IObservable<DateTimeOffset?> GetCreatedAt(string key)
        {
            return ImmediateObservable<DateTimeOffset?>.Run(() =>
            {
                lock (gate)
                {
                    var ticks = QueryLiveEntry("CreatedAt", key);
                    return ticks == null ? null : new DateTimeOffset((long)ticks, TimeSpan.Zero);
                }
            });
        }

        public IObservable<Unit> Invalidate(string key)
        {
            return ImmediateObservable<Unit>.Run(() =>
            {
                lock (gate)
                {
                    Execute("DELETE FROM CacheElement WHERE Key = $key", ("$key", key));
                }
                return Unit.Default;
            });
        }

        /// <summary>
        /// Every write is committed when it is made, so there is nothing left to write.
        /// </summary>
        public IObservable<Unit> Flush() => ImmediateObservable<Unit>.Return(Unit.Default);

        public void Dispose()
        {
            lock (gate)
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Turns the caller's data into what the file stores.
        /// </summary>
        protected virtual byte[] Encode(byte[] data) => data;

        /// <summary>
        /// Turns what the file stores back into the caller's data.
        /// </summary>
        protected virtual byte[] Decode(byte[] stored) => stored;

        /// <summary>
        /// One column of the key's entry, or null when the key is missing or has expired.
        /// </summary>
        private object QueryLiveEntry(string column, string key)
        {
            using var command = connection.CreateCommand();
            command.CommandText =
                $"SELECT {column} FROM CacheElement WHERE Key = $key AND (Expiration IS NULL OR Expiration > $now)";
            command.Parameters.AddWithValue("$key", key);
            command.Parameters.AddWithValue("$now", DateTimeOffset.UtcNow.UtcTicks);
            var result = command.ExecuteScalar();
            return result is DBNull ? null : result;
        }

        private void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            command.ExecuteNonQuery();
        }
    }
}
