/*
 * Stores any object as binary-serialized bytes in the "Cache" table, keyed by a string ID, using
 * the base repository's insert, select and non-query calls. The constructor creates the table
 * first, and all three public methods take the table name from that one CacheTable instance.
 * CacheTable declares no primary key and no unique constraint, and a read returns every matching
 * row as a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Cache
{
    public class DbCache : Repository.DatabaseRepository<CacheItem>
    {
        private readonly ITable _table;

        public DbCache() : base(true)
        {
            _table = new CacheTable();
            // Creates the Cache table during construction, so the add, get and delete methods can
            // assume it already exists.
            CreateTables(new List<ITable>() { _table });
        }

        /// <summary>
        /// Adds one data set to the cache
        /// </summary>
        /// <param name="id">ID of the cache item</param>
        /// <param name="objectToCache">Object to be cached</param>
        /// <returns></returns>
        public bool AddItemToCache(string id, object objectToCache)
        {
            byte[] cachedObject;
            using (var memoryStream = new MemoryStream())
            {
                IFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, objectToCache);
                // ToArray copies the whole stream buffer, whatever the current stream position is.
                cachedObject = memoryStream.ToArray();
            }
            var item = new CacheItem()
            {
                ID = id,
                Data = cachedObject
            };

            // The keys from GetProperties are "ID" and "Data", which match the column names in
            // CacheTable.Columns.
            return InsertValue(_table.Name, item.GetProperties());
        }

        /// <summary>
        /// Gets the cached objects stored under the given id
        /// </summary>
        /// <param name="id">ID of the cache item</param>
        /// <returns></returns>
        public List<object> GetCacheItems(string id)
        {
            // Single quotes in the id are doubled inside the SQL literal, so a'b becomes 'a''b'. A
            // null id gives WHERE ID = ''.
            var compiledItems = GetValue(_table, "SELECT * FROM " + _table.Name + " WHERE ID = '" + id?.Replace("'", "''") + "'");
            var items = new List<object>();
            foreach (var item in compiledItems)
            {
                IFormatter binaryFormatter = new BinaryFormatter();
                try
                {
                    using (var memoryStream = new MemoryStream(item.Data))
                    {
                        items.Add(binaryFormatter.Deserialize(memoryStream));
                    }
                }
                catch (Exception)
                {
                    // A row whose bytes fail to deserialize is skipped, so the list can hold fewer
                    // items than there are matching rows.
                    continue;
                }
            }
            return items;
        }

        public void DeleteCacheItems(string id)
        {
            try
            {
                // Any exception is caught and ignored, and the boolean result is discarded, so
                // callers get no sign of whether rows were removed.
                ExecuteNonResultQuery("DELETE FROM " + _table.Name + " WHERE ID = '" + id?.Replace("'", "''") + "'");
            }
            catch (Exception)
            {
            }
        }
    }
}
