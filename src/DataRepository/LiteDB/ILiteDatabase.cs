using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IXVEVO.Valvara.Core.Model.DataRepository.LiteDB
{
    public interface ILiteDatabase : IDisposable
    {
        /// <summary>
        /// Set class object's key
        /// </summary>
        /// <typeparam name="T"> type of object </typeparam>
        /// <typeparam name="K">Type of key</typeparam>
        /// <param name="Id">Collection class property key</param>
        void SetObjectKey<T, K>(Expression<Func<T, K>> Id);

        /// <summary>
        /// Collection object's references
        /// </summary>
        /// <typeparam name="T"> type of collection object </typeparam>
        /// <typeparam name="K">Type to refer</typeparam>
        /// <param name="toReference">Collection class property key</param>
        /// <param name="collectionName">Collection name of K refer</param>
        void AddCollectionReference<T, K>(Expression<Func<T, K>> keySelector, string toCollection);

        /// <summary>
        /// Creates index on the given collection name and key selector property of the collection object type
        /// </summary>
        bool CreateIndex<T, K>(string collectionName, Expression<Func<T, K>> keySelector);

        /// <summary>
        /// Creates index on the given collection name and key selector property of the collection object type
        /// </summary>
        bool CreateIndex<T, K>(string indexName, string collectionName, Expression<Func<T, K>> keySelector);

        /// <summary>
        /// Single object fetch
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <param name="collection">Collection name</param>
        /// <param name="expression">Predicate tocondition object</param>
        /// <returns>Object</returns>
        T GetValue<T>(string collection, Expression<Func<T, bool>> expression);

        /// <summary>
        /// Single object fetch
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <typeparam name="K">type of object reference</typeparam>
        /// <param name="collection">Collection name</param>
        /// <param name="expression">BsonValue object</param>
        /// /// <param name="dbRef">Type of object reference e.g. x=>x.reference</param>
        /// <returns>Object</returns>
        T GetValue<T, K>(string collection, Expression<Func<T, bool>> expression, Expression<Func<T, K>> dbRef);

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <param name="collection">Collection name</param>
        /// <returns>collection of fetched object e.g. Object</returns>
        IEnumerable<T> GetValues<T>(string collection);

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">Collection object type</typeparam>
        /// <typeparam name="K">Collection object type to reference</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="dbRef">Type of df object reference</param>
        /// <returns></returns>
        IEnumerable<T> GetValues<T, K>(string collectionName, Expression<Func<T, K>> dbRef);

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collection">Collection name</param>
        /// <param name="expression">Expression to fetch objects</param>
        /// <returns>IEnumerable of object</returns>
        IEnumerable<T> GetValues<T>(string collection, Expression<Func<T, bool>> expression);

        /// <summary>
        /// to fetch a list of objects from any collection
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <typeparam name="K">Type of object reference</typeparam>
        /// <param name="collection">Collection name</param>
        /// <param name="expression">Expression to fetch objects</param>
        /// <param name="dbRef">Type of object reference e.g. docs</param>
        /// <returns>IEnumerable of object</returns>
        IEnumerable<T> GetValues<T, K>(string collection, Expression<Func<T, bool>> expression, Expression<Func<T, K>> dbRef);

        /// <summary>
        /// Single object insert in collection
        /// </summary>
        /// <typeparam name="T">object Type</typeparam>
        /// <param name="collection">collection name</param>
        /// <param name="entity">object to save</param>
        /// <returns>boolean result of operation</returns>
        bool Insert<T>(string collection, T entity);

        /// <summary>
        /// Multiple object(collection) insert in collection
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">collection name</param>
        /// <param name="entities">multiple objects</param>
        /// <returns>int result of operation</returns>
        int Insert<T>(string collectionName, IEnumerable<T> entities);

        /// <summary>
        /// Single object update in collection
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">collection name</param>
        /// <param name="entity">object to update</param>
        /// <returns>bool result of operation</returns>
        bool Update<T>(string collectionName, T entity);

        /// <summary>
        /// Multiple objects updation
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="entities">bulk objects</param>
        /// <returns>int result of operation</returns>
        int Update<T>(string collectionName, IEnumerable<T> entities);

        /// <summary>
        /// Multiple objects updation with predicate
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection name</param>
        /// <param name="expression">object to update</param>
        /// <param name="bsonExpression">Predicate to fetch objects to update</param>
        /// <returns> no. of objects updated as result</returns>
        int Update<T>(string collectionName, Expression<Func<T, T>> expression, Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Updates or inserts the DbDoc as per id in _database
        /// </summary>
        /// <typeparam name="T">Any Type</typeparam>
        /// <param name="collectionName">Collection Name where entity is saved</param>
        /// <param name="entity">Entity to be stored</param>
        /// <returns></returns>
        bool UpdateOrInsert<T>(string collectionName, T entity);

        /// <summary>
        /// Multiple objects updation or Insertion
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="entities">bulk objects to insert or update</param>
        /// <returns>int result of operation</returns>
        int UpdateOrInsert<T>(string collectionName, IEnumerable<T> entities);

        /// <summary>
        /// One object deletion
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collection">Collection Name</param>
        /// <param name="entity">object to delete</param>
        /// <returns>bool result of operation</returns>
        bool DeleteItem<T>(string collection, T entity);

        /// <summary>
        /// Multiple objects deletion
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <param name="expression">Predicate to fetch objects to delete</param>
        /// <returns>int result of operation</returns>
        int DeleteItems<T>(string collectionName, Expression<Func<T, bool>> expression);

        /// <summary>
        /// Delete multiple objects
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="collectionName">Collection Name</param>
        /// <returns>int result of operation</returns>
        int DeleteItems<T>(string collectionName);
    }
}
