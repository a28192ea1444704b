using Xamarin.Essentials;
using SQLite;
using System;
using System.IO;

namespace VelleVan.Util
{
    public static class Constants
    {
        public const string DatabaseFilename = "VelleVan.db3";

        /// <summary>
        /// SharedCache lets connections on different threads share one cache; Create makes the file
        /// on first open.
        /// </summary>
        public const SQLiteOpenFlags Flags =
            // open the database in read/write mode
            SQLiteOpenFlags.ReadWrite |
            // create the database if it doesn't exist
            SQLiteOpenFlags.Create |
            // enable multi-threaded database access
            SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Evaluated on each access, giving a per-app writable location.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(FileSystem.AppDataDirectory, DatabaseFilename);
    }
}
