using IXVEVO.Valvara.Core.Common.Extensions;
using IXVEVO.Valvara.Core.Utilities;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace IXVEVO.Valvara.Core.Model.DataRepository.LiteDB
{
    /// <summary>
    /// Every collection is opened with BsonAutoId.Guid, so a document inserted without an Id value
    /// gets a Guid key.
    /// </summary>
    public class LiteDbRespository : ILiteDatabase
    {
        private readonly LiteDatabase _database = null;

        /// <summary>
        /// LiteDbRespository instance
        /// </summary>
        /// <param name="dbName">Database name</param>
        public LiteDbRespository(string dbName)
        {
            var localAppDataDbPath = OCCCommonStore.LocalAppDataPath;

            // The folder is created on first use so that LiteDB can create the database file
            // inside it.
            if (!Directory.Exists(localAppDataDbPath))
            {
                Directory.CreateDirectory(localAppDataDbPath);
            }

            var dbPath = Path.Combine(localAppDataDbPath, dbName);

            var cryptUtil = new CryptUtil();
            var liteDbBuilder = new LiteDbBuilder().WithFileName(dbPath).
                                WithPassword(cryptUtil.GetDecrypt16bitKey().ToString()). //If you want to encrypt database, use a password
                                IsSharedDB(true);

            _database = new LiteDatabase(liteDbBuilder.BuildConnection());
        }

        /// <summary>
        /// LiteDbRespository instance
        /// </summary>
        /// <param name="liteDbBuilder">LiteDbBuilder object</param>
        public LiteDbRespository(LiteDbBuilder liteDbBuilder)
        {
            // The builder's settings are used as given. No folder is created on this path.
            _database = new LiteDatabase(liteDbBuilder.BuildConnection());
        }

        /// <summary>
        /// Releases all resource used by the <see cref="LiteDbRespository"/> object.
        /// </summary>
        public void Dispose()
        {
            // Any member called after this fails, because the single LiteDatabase instance is
            // owned and released here.
            _database.Dispose();
        }

        /// <summary>
        /// Set class object's key
        /// </summary>
        /// <typeparam name="T"> type of object </typeparam>
        /// <typeparam name="K">Type of key</typeparam>
        /// <param name="Id">Collection class property key</param>
        public void SetObjectKey<T, K>(Expression<Func<T, K>> Id)
        {
            try
            {
                BsonMapper.Global.Entity<T>().Id<K>(Id, true);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(SetObjectKey));
            }
        }

        /// <summary>
        /// Collection object's references
        /// </summary>
        /// <typeparam name="T"> type of collection object </typeparam>
        /// <typeparam name="K">Type to refer</typeparam>
        /// <param name="toReference">Collection class property key</param>
        /// <param name="collectionName">Collection name of K refer</param>
        public void AddCollectionReference<T, K>(Expression<Func<T, K>> keySelector, string toCollection)
        {
            try
            {
                // The K property is stored as a reference into toCollection. It is filled back in
                // only on reads that pass it to Include.
                BsonMapper.Global.Entity<T>().DbRef<K>(keySelector, toCollection);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(AddCollectionReference));
            }
        }

        /// <summary>
        /// This method checks if the index by the given key selector exists, and creates a new one if not.
        /// </summary>
        public bool CreateIndex<T, K>(string collectionName, Expression<Func<T, K>> keySelector)
        {
            // GetCollection runs outside the try block, so its errors reach the caller; only
            // EnsureIndex errors are logged here.
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // EnsureIndex returns true only when it creates the index, so false can also mean
                // the index already existed.
                return liteCollection.EnsureIndex(keySelector, false);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(CreateIndex));
                return false;
            }
        }

        /// <summary>
        /// This method checks if the index by the given index name exists, and creates a new one if not.
        /// </summary>
        public bool CreateIndex<T, K>(string indexName, string collectionName, Expression<Func<T, K>> keySelector)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // The named index is non-unique as well. False again covers both "already exists"
                // and a logged failure.
                return liteCollection.EnsureIndex(indexName, keySelector);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(CreateIndex));
                return false;
            }
        }

        /// <summary>
        /// Single object fetch
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="predicate">Predicate tocondition object</param>
        /// <returns>Object</returns>
        public T GetValue<T>(string collectionName, Expression<Func<T, bool>> predicate)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // FindOne returns the first match, or default(T) when nothing matches. A logged
                // failure gives the same result.
                return liteCollection.FindOne(predicate);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValue));
                return default(T);
            }
        }

        /// <summary>
        /// Single object fetch
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <typeparam name="K">type of object reference</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="predicate">BsonValue object</param>
        /// /// <param name="dbRef">Type of object reference e.g. x=>x.reference</param>
        /// <returns>Object</returns>
        public T GetValue<T, K>(string collectionName, Expression<Func<T, bool>> predicate, Expression<Func<T, K>> dbRef)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // Include resolves the reference registered by AddCollectionReference before the
                // match is returned.
                return liteCollection.Include(dbRef).FindOne(predicate);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValue));
                return default(T);
            }
        }

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <param name="collection">Collection name</param>
        /// <returns>collection of fetched object e.g. Object</returns>
        public IEnumerable<T> GetValues<T>(string collection)
        {
            var liteCollection = _database.GetCollection<T>(collection, BsonAutoId.Guid);
            try
            {
                // The documents are read when the caller enumerates the result, after this try
                // block has exited.
                return liteCollection.FindAll();
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValues));
                return Enumerable.Empty<T>();
            }
        }

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <typeparam name="K">Collection object type to reference</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="dbRef">Type of df object reference</param>
        /// <returns></returns>
        public IEnumerable<T> GetValues<T, K>(string collectionName, Expression<Func<T, K>> dbRef)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                return liteCollection.Include(dbRef).FindAll();
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValues));
                return Enumerable.Empty<T>();
            }
        }

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">object Type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="expression">Expression to fetch objects</param>
        /// <returns>IEnumerable of object</returns>
        public IEnumerable<T> GetValues<T>(string collectionName, Expression<Func<T, bool>> expression)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // As with FindAll, the query runs lazily, outside this try block.
                return liteCollection.Find(expression);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValues));
                return Enumerable.Empty<T>();
            }
        }

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">object Type</typeparam>
        /// <typeparam name="K">Type of object reference</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="expression">Expression to fetch objects</param>
        /// <param name="dbRef">Type of object reference e.g. docs</param>
        /// <returns>IEnumerable of object</returns>
        public IEnumerable<T> GetValues<T, K>(string collectionName, Expression<Func<T, bool>> expression, Expression<Func<T, K>> dbRef)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                return liteCollection.Include(dbRef).Find(expression);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(GetValues));
                return Enumerable.Empty<T>();
            }
        }

        /// <summary>
        /// Single object insert in Collection
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collection">Collection name</param>
        /// <param name="entity">object to save</param>
        /// <returns>boolean result of operation</returns>
        public bool Insert<T>(string collectionName, T entity)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            var inserted = false;
            try
            {
                // Insert returns the new document's Id as a BsonValue, and the comparison with 0
                // turns it into the bool result.
                inserted = liteCollection.Insert(entity) > 0;
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(Insert));
            }

            return inserted;
        }

        /// <summary>
        /// Multiple object(collection) insert in collection
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="collectionName">collection name</param>
        /// <param name="entities">multiple objects</param>
        /// <returns>int result of operation</returns>
        public int Insert<T>(string collectionName, IEnumerable<T> entities)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // This returns the number of documents inserted.
                return liteCollection.Insert(entities);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(Insert));
                return 0;
            }
        }

        /// <summary>
        /// Single object update in collection
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collection">collection name</param>
        /// <param name="entity">object to update</param>
        /// <returns>bool result of operation</returns>
        public bool Update<T>(string collectionName, T entity)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // The document is matched by its _id. False means no document had that id, or the
                // update failed.
                return liteCollection.Update(entity);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(Update));
                return false;
            }
        }

        /// <summary>
        /// Multiple objects updation
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="entities">bulk objects</param>
        /// <returns>int result of operation</returns>
        public int Update<T>(string collectionName, IEnumerable<T> entities)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                return liteCollection.Update(entities);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(Update));
                return 0;
            }
        }

        /// <summary>
        /// Multiple objects updation
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="expression">object to update</param>
        /// <param name="bsonExpression">Predicate to fetch objects to update</param>
        /// <returns> no. of objects udpated as result</returns>
        public int Update<T>(string collectionName, Expression<Func<T,T>> expression, Expression<Func<T, bool>> predicate)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // This returns the number of documents that matched the predicate and were
                // rewritten.
                return liteCollection.UpdateMany(expression, predicate);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(Update));
                return 0;
            }
        }

        /// <summary>
        /// Single object updation or Insertion
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="entity">object to insert or update</param>
        /// <returns>bool result of operation</returns>
        public bool UpdateOrInsert<T>(string collectionName, T entity)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                //Upsert : Insert new document. If Id already exists in the collection, updates current document.
                return liteCollection.Upsert(entity);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(UpdateOrInsert));
                return false;
            }
        }

        /// <summary>
        /// Multiple objects updation or Insertion
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="entities">bulk objects to insert or update</param>
        /// <returns>int result of operation</returns>
        public int UpdateOrInsert<T>(string collectionName, IEnumerable<T> entities)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                //Upsert : Insert new document. If Id already exists in the collection, updates current document.
                return liteCollection.Upsert(entities);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(UpdateOrInsert));
                return 0;
            }
        }

        /// <summary>
        /// One object deletion
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="entity">object to delete</param>
        /// <returns>bool result of operation</returns>
        public bool DeleteItem<T>(string collectionName, T entity)
        {
            try
            {
                // Unlike the other members, GetCollection is inside the try block here, so its
                // failures are also logged and return false.
                var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
                // The entity is mapped only to read its _id; all other fields are ignored when
                // deleting.
                var liteObj = BsonMapper.Global.ToDocument(entity);
                return liteCollection.Delete(liteObj["_id"]);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(DeleteItem));
                return false;
            }
        }

        /// <summary>
        /// Multiple objects deletion
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="entity">object to delete</param>
        /// <param name="bsonExpression">Predicate to fetch objects to delete</param>
        /// <returns>int result of operation</returns>
        public int DeleteItems<T>(string collectionName, Expression<Func<T, bool>> expression)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // This returns the number of documents removed.
                return liteCollection.DeleteMany(expression);
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(DeleteItems));
                return 0;
            }
        }

        /// <summary>
        /// Delete multiple objects
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <returns>int result of operation</returns>
        public int DeleteItems<T>(string collectionName)
        {
            var liteCollection = _database.GetCollection<T>(collectionName, BsonAutoId.Guid);
            try
            {
                // All documents are removed, but the collection and its indexes remain.
                return liteCollection.DeleteAll();
            }
            catch (Exception e)
            {
                this.LogError(string.Format("{0}", e), nameof(DeleteItems));
                return 0;
            }
        }
    }
}
