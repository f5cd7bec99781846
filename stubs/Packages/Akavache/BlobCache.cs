// Stands in for Akavache's static BlobCache (the Akavache package): the app's two caches, kept
// in SQLite files named after ApplicationName.
using System;
using System.IO;
using System.Reflection;
using Akavache.Sqlite3;

namespace Akavache
{
    public static class BlobCache
    {
        private static readonly object gate = new object();
        private static string applicationName;
        private static string cacheDirectory;
        private static IBlobCache localMachine;
        private static ISecureBlobCache secure;

        /// <summary>
        /// Names the cache files and their default folder; set it before the first use of a
        /// cache. Changing it closes the open caches, so the next use opens the new files.
        /// </summary>
        public static string ApplicationName
        {
            get => applicationName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache";
            set
            {
                lock (gate)
                {
                    applicationName = value;
                    CloseCaches();
                }
            }
        }

        /// <summary>
        /// Folder of the cache files; by default the user's local application data folder plus
        /// ApplicationName. A host or test sets it to keep its files apart; changing it closes
        /// the open caches, so the next use opens the files in the new folder.
        /// </summary>
        public static string CacheDirectory
        {
            get => cacheDirectory ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName);
            set
            {
                lock (gate)
                {
                    cacheDirectory = value;
                    CloseCaches();
                }
            }
        }

        public static IBlobCache LocalMachine
        {
            get
            {
                lock (gate)
                {
                    return localMachine ??= new SQLitePersistentBlobCache(
                        Path.Combine(CacheDirectory, ApplicationName + ".db"));
                }
            }
        }

        public static ISecureBlobCache Secure
        {
            get
            {
                lock (gate)
                {
                    return secure ??= new SQLiteEncryptedBlobCache(
                        Path.Combine(CacheDirectory, ApplicationName + ".secure.db"));
                }
            }
        }

        private static void CloseCaches()
        {
            localMachine?.Dispose();
            secure?.Dispose();
            localMachine = null;
            secure = null;
        }
    }
}
