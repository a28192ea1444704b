/*
 * SQLite key-value row with an edit time; the primary key allows one row per Key.
 */
using SQLite;
using System;

namespace VelleVan.Models
{
    public class DataItem
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
        public DateTime editTime { get; set; }
    }
}
