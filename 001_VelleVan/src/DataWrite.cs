/*
 * Stores and reads DataItem rows in a local SQLite database. Callers await Instance, which builds
 * one DataWrite, then ensures the table exists before handing it out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelleVan;
using VelleVan.Models;
using VelleVan.Util;
using SQLite;

namespace VelleVan
{
    public class DataWrite
    {
        static SQLiteAsyncConnection database;

        public static readonly AsyncLazy<DataWrite> Instance = new AsyncLazy<DataWrite>(async () =>
        {
            var instance = new DataWrite();
            // This must follow the constructor, because the constructor is what assigns the static
            // connection used here.
            await database.CreateTableAsync<DataItem>();
            return instance;
        });

        public DataWrite()
        {
            // The connection is static, so every new DataWrite replaces the one shared by all
            // instances.
            database = new SQLiteAsyncConnection(Constants.DatabasePath, Constants.Flags, true);
        }

        public Task<List<DataItem>> GetItemsAsync()
        {
            return database.Table<DataItem>().ToListAsync();
        }

        public Task<DataItem> GetItemByKeyAsync(string key)
        {
            // Returns null when no row has this key.
            return database.Table<DataItem>().Where(i => i.Key == key).FirstOrDefaultAsync();
        }

        public Task<int> SaveItemAsync(DataItem item)
        {
            // A row with the same primary key is overwritten; the task yields the number of rows
            // changed.
            return database.InsertOrReplaceAsync(item);
        }

        public Task<int> DeleteItemAsync(DataItem item)
        {
            return database.DeleteAsync(item);
        }
    }
}
