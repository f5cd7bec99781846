// Stands in for Akavache.Sqlite3's SQLiteEncryptedBlobCache (the Akavache.Sqlite3 package): the
// SQLite blob cache with its values encrypted. The device keystore's part is played by a key file
// kept beside the database.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Akavache.Sqlite3
{
    public class SQLiteEncryptedBlobCache : SQLitePersistentBlobCache, ISecureBlobCache
    {
        private readonly byte[] key;

        public SQLiteEncryptedBlobCache(string databaseFile)
            : base(databaseFile)
        {
            var keyFile = databaseFile + ".key";
            if (!File.Exists(keyFile))
            {
                File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
            }
            key = File.ReadAllBytes(keyFile);
        }

        /// <summary>
        /// AES-CBC; the random IV is stored in front of the cipher text.
        /// </summary>
        protected override byte[] Encode(byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            aes.GenerateIV();
            return aes.IV.Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
        }

        protected override byte[] Decode(byte[] stored)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            var ivLength = aes.BlockSize / 8;
            return aes.DecryptCbc(stored.AsSpan(ivLength), stored.AsSpan(0, ivLength));
        }
    }
}
