using Akavache.Sqlite3;

namespace BrasaBex
{
    // This class will never be called. It's only purpose is to ensure that the linker
    // knows that it must preserve the specified classes (and their members via reflection).
    public static class LinkerPreserve
    {
        /// <summary>
        /// Static constructor runs only if the class is touched; its value is the typeof references
        /// the linker sees.
        /// </summary>
        static LinkerPreserve()
        {
            // Discarding FullName keeps a real use of each type without storing anything.
            _ = typeof(SQLitePersistentBlobCache).FullName;
            _ = typeof(SQLiteEncryptedBlobCache).FullName;
        }
    }
}
