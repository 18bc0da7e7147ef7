/*
 * Sets out a table-based repository that creates tables, inserts, queries and deletes rows, and
 * maps query results to entries of type T.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Repository
{
    public interface IDatabaseRepository<T> : IDisposable
    {
        void OpenDatabase();

        bool CreateTables(IList<ITable> tables);

        bool InsertValue(string tableName, Dictionary<string, object> properties);

        /// <summary>
        /// DbCache passes a complete SELECT statement here, along with the table that describes the
        /// result columns.
        /// </summary>
        List<T> GetValue(ITable table, string stringQuery);

        bool InsertValues(string tableName, IEnumerable<IEntry> itemsToAdd);

        bool DeleteItems(string tableName, IEnumerable<IEntry> itemsToDelete);

        bool DeleteItems(string tableName, List<string> itemIds);

        /// <summary>
        /// Despite the parameter name, DbCache passes a complete SQL statement here.
        /// </summary>
        bool ExecuteNonResultQuery(string id);
    }
}
