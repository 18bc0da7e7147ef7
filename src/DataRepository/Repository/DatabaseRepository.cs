/*
 * Gives access to a SQLite database through one connection stored in static members, so every
 * instance of the same closed generic type shares it under one lock. Each successful construction
 * or OpenDatabase call raises a shared count and each Dispose lowers it; the connection is closed
 * only when the count returns to zero. Table schemas come from ITable descriptions turned into
 * CREATE TABLE text. Rows read by a query become new T objects filled column by column, and writes
 * are parameterized INSERT OR REPLACE statements run inside transactions. Most methods catch
 * errors, log them and report false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

using IXVEVO.Valvara.Core.Common.Extensions;
using IXVEVO.Valvara.Core.Utilities;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Repository
{
    /// <summary>
    /// Static members exist once per closed generic type, so DatabaseRepository&lt;A&gt; and
    /// DatabaseRepository&lt;B&gt; hold separate connections, counts and locks even when they open
    /// the same file.
    /// </summary>
    public class DatabaseRepository<T> : IDatabaseRepository<T>, IDisposable where T : IEntry, new()
    {
        private static bool _disposed = false;
        /// <summary>
        /// Guards Connection, ConnectionCount and every command. Monitor locks are re-entrant, so
        /// methods that already hold it may still call IsValidConnection, which takes it again.
        /// </summary>
        private static object _connectionLock = new object();
        private const string IN_MEMORY_DB = ":memory:";
        private static SQLiteConnection Connection { get; set; }
        /// <summary>
        /// Number of current holders of the shared connection; Dispose closes the connection when
        /// it drops to zero.
        /// </summary>
        private static int ConnectionCount { get; set; }
        /// <summary>
        /// Set by Init on each attempt and reused by OpenDatabase to reopen the connection after
        /// the last Dispose. It stays null if every Init attempt failed before assigning it.
        /// </summary>
        private SQLiteConnectionStringBuilder _connectionStringBuilder;
        private const int MAX_OPEN_ATTEMPTS = 3;

        /// <summary>
        /// Tries Init up to MAX_OPEN_ATTEMPTS times and stops at the first success. Each failed
        /// attempt deletes the database file, so a later attempt starts from a new empty file. Init
        /// failures do not propagate: after three failures the instance exists without having
        /// raised the count, and later calls find whatever Connection other instances left.
        /// </summary>
        public DatabaseRepository(bool readOnly = true, bool testMode = false)
        {
            int attempts = MAX_OPEN_ATTEMPTS;
            while (attempts > 0)
            {
                if (Init(readOnly, testMode))
                {
                    break;
                }

                attempts--;
            }
        }

        #region Init / Database Open

        /// <summary>
        /// Returns true once the shared connection is open, whether opened here or earlier by
        /// another instance, and the count has been raised. Any exception is logged and answered by
        /// deleting the file at the chosen path.
        /// </summary>
        private bool Init(bool readOnly, bool testMode)
        {
            string dbFilePath = string.Empty;

            try
            {
                // Test mode uses SQLite's in-memory database, which lives only as long as the
                // shared connection, so its data vanishes once the last instance is disposed.
                if (testMode)
                {
                    dbFilePath = IN_MEMORY_DB;
                }
                else
                {
                    string localAppDataPath = OCCCommonStore.LocalAppDataPath;

                    if (!Directory.Exists(localAppDataPath))
                    {
                        Directory.CreateDirectory(localAppDataPath);
                    }
                    // Production data lives in a single file under the local application data
                    // folder, which is created here if it is missing.
                    dbFilePath = Path.Combine(localAppDataPath, "valvara.db");
                }

                CryptUtil cryptUtil = new CryptUtil();
                // Every attempt rebuilds the connection string, including the key from CryptUtil;
                // OpenDatabase later reuses this builder.
                _connectionStringBuilder = new SQLiteConnectionStringBuilder()
                {
                    //Add the file path
                    DataSource = dbFilePath,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    HexPassword = cryptUtil.GetDecrypt16bitKey()
                };

                // Only the first instance to get here opens the connection, and later ones reuse
                // it. Clearing _disposed lets the next final Dispose release this new connection.
                lock (_connectionLock)
                {
                    if (Connection == null)
                    {
                        var connection = new SQLiteConnection(_connectionStringBuilder.ConnectionString);
                        connection.Open();
                        Connection = connection;
                        _disposed = false;
                    }
                }
                // Counted on every success, including when an existing connection was reused, so
                // each constructed instance needs exactly one Dispose.
                ConnectionCount++;

                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "Failed to create database instance.");
                // Any failure, including one while opening an existing file, deletes that file
                // before the caller retries, so stored data is dropped in favour of a fresh
                // database.
                ResetDatabaseFile(dbFilePath);
                return false;
            }
        }

        /// <summary>
        /// Reports true when the path is empty, names no file, or the file was deleted. It reports
        /// false with a log entry when deletion throws; Init ignores the result.
        /// </summary>
        private bool ResetDatabaseFile(string dbFilepath)
        {
            try
            {
                if (!string.IsNullOrEmpty(dbFilepath) && File.Exists(dbFilepath))
                {
                    File.Delete(dbFilepath);
                }
                return true;
            }
            catch (Exception e)
            {
                this.LogError("Failed to delete dabaseFile " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs every CREATE statement in one transaction. If any table fails, the commit is never
        /// reached, the transaction is disposed uncommitted, and no table from this call is kept;
        /// the error is logged and false is returned. An empty list commits an empty transaction
        /// and returns true.
        /// </summary>
        public bool CreateTables(IList<ITable> tables)
        {
            try
            {
                lock (_connectionLock)
                {
                    using (var command = new SQLiteCommand { Connection = Connection })
                    {
                        using (SQLiteTransaction transaction = Connection.BeginTransaction())
                        {
                            command.Transaction = transaction;

                            foreach(var table in tables)
                            {
                                command.CommandText = CreateTableString(table);
                                command.ExecuteNonQuery();
                            }
                            transaction.Commit();
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.LogError("CreateTables failed " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Wraps the column list from AddColumns and an optional UNIQUE group in CREATE TABLE IF
        /// NOT EXISTS, so an existing table is left as it is even if its columns differ. Example:
        /// table Items with columns ID string and Count int, primary key ID and unique Name gives
        /// CREATE TABLE IF NOT EXISTS Items(ID TEXT,Count INTEGER, PRIMARY KEY (ID), UNIQUE(Name)).
        /// </summary>
        public string CreateTableString(ITable table)
        {
            StringBuilder stringBuilder = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
            stringBuilder.Append(table.Name).Append("(");

            stringBuilder.Append(this.AddColumns(table));
            var uniqueContrants = table.UniqueContraints;
            if (uniqueContrants != null && uniqueContrants.Count != 0)
            {
                stringBuilder.Append(", ");
                stringBuilder.Append(this.GetUniqueContrants(uniqueContrants));
            }

            stringBuilder.Append(")");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Issues one ALTER TABLE ADD COLUMN for each listed column whose name is not already a key
        /// of table.Columns, all in one transaction. This means table.Columns must describe the
        /// columns the stored table already has. Failures are only logged, leaving the transaction
        /// uncommitted, and the caller gets no result.
        /// </summary>
        public void AddColumnsToTable(IList<Tuple<string, Type>> columns, ITable table)
        {
            try
            {
                lock (_connectionLock)
                {
                    using (var command = new SQLiteCommand { Connection = Connection })
                    {
                        using (SQLiteTransaction transaction = Connection.BeginTransaction())
                        {
                            command.Transaction = transaction;

                            foreach (var column in columns)
                            {
                                if (!table.Columns.Keys.Contains(column.Item1))
                                {
                                    // Determine the SQLite type based on C# type
                                    string sqlType = GetSqliteType(column.Item2);

                                    StringBuilder stringBuilder = new StringBuilder("ALTER TABLE ");
                                    stringBuilder.Append(table.Name);
                                    stringBuilder.Append(" ADD COLUMN ");
                                    stringBuilder.Append(column.Item1);
                                    stringBuilder.Append(" ");
                                    // For an unmapped C# type, GetSqliteType returns null and
                                    // Append adds nothing, so the column is declared with no type;
                                    // AddColumns throws in the same case.
                                    stringBuilder.Append(sqlType);
                                    stringBuilder.Append(";");
                                    command.CommandText = stringBuilder.ToString();
                                    command.ExecuteNonQuery();
                                }
                                else
                                {
                                    // Names already present are skipped rather than failing the
                                    // whole batch.
                                    this.LogInfo($"Skipped duplicate column: {column}");
                                }
                            }
                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("AddColumnsToTable failed " + ex.Message);
            }
        }

        /// <summary>
        /// Turns table.Columns into comma-separated name TYPE pairs in the dictionary's enumeration
        /// order. It then appends one PRIMARY KEY clause over all PrimaryKeyNames, which makes the
        /// key composite when several names are given. Example: {ID: string, Size: long} with key
        /// ID gives ID TEXT,Size INTEGER, PRIMARY KEY (ID).
        /// </summary>
        public virtual string AddColumns(ITable table)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                KeyValuePair<string, Type> keyValuePair = table.Columns.ElementAt(i);

                stringBuilder.Append(keyValuePair.Key);
                stringBuilder.Append(" ");

                // Determine the SQLite type based on C# type
                string sqlType = GetSqliteType(keyValuePair.Value);
                if (sqlType == null)
                {
                    // Stops schema creation for types GetSqliteType cannot map; CreateTables
                    // catches this and returns false.
                    throw new InvalidOperationException($"Type {keyValuePair.Value} is not supported");
                }
                stringBuilder.Append(sqlType);

                if (i != table.Columns.Count - 1)
                {
                    stringBuilder.Append(",");
                }
            }

            // Add Primary key
            if (table.PrimaryKeyNames != null && table.PrimaryKeyNames.Count > 0)
            {
                stringBuilder.Append(", PRIMARY KEY (");
                stringBuilder.Append(string.Join(", ", table.PrimaryKeyNames));
                stringBuilder.Append(")");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Produces a single UNIQUE constraint over all names together, so only the combination
        /// must be unique, not each column: [A, B] gives UNIQUE(A,B). An empty list gives an empty
        /// string, though CreateTableString already skips that case.
        /// </summary>
        public virtual string GetUniqueContrants(List<string> uniqueContrants)
        {
            if(uniqueContrants.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder stringBuilder = new StringBuilder("UNIQUE(");
            stringBuilder.Append(string.Join(",", uniqueContrants));
            stringBuilder.Append(")");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maps exactly five C# types, with int and long sharing INTEGER. Anything else, including
        /// bool, DateTime and nullable types such as int?, gives null. AddColumns rejects that,
        /// while AddColumnsToTable writes it as an untyped column.
        /// </summary>
        public string GetSqliteType(Type type)
        {
            // Map some common C# types to SQLite types
            if (type == typeof(int) || type == typeof(long))
            {
                return "INTEGER";
            }
            else if (type == typeof(string))
            {
                return "TEXT";
            }
            else if (type == typeof(double))
            {
                return "REAL";
            }
            else if (type == typeof(byte[]))
            {
                return "BLOB";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reopens the shared connection with this instance's connection string when the last
        /// Dispose has cleared it. It raises the count on every call, even when the connection was
        /// already open, so each call needs its own Dispose. A prior Init on this instance must
        /// have set the builder.
        /// </summary>
        public void OpenDatabase()
        {
            lock (_connectionLock)
            {
                if (Connection == null)
                {
                    Connection = new SQLiteConnection(_connectionStringBuilder.ConnectionString);
                    Connection.Open();
                    _disposed = false;
                }
                ConnectionCount++;
            }
        }

        #endregion

        #region Serialise / Deserialise
        /// <summary>
        /// Copies each column of the current row into the property of the same name on newValue,
        /// choosing the reader getter from the type declared in columnDictionary. A result column
        /// missing from the dictionary throws KeyNotFoundException, which GetValue turns into an
        /// empty list. NULL values, and declared types other than the five handled here, leave the
        /// property at its default.
        /// </summary>
        private void ParseValueFromColumn(T newValue, SQLiteDataReader reader,
            Dictionary<string, Type> columnDictionary)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string columnName = reader.GetName(i);
                Type columnType = columnDictionary[columnName];
                object columnValue = reader.GetValue(i);
                if (columnValue != null && !(columnValue is DBNull))
                {
                    // Set value based on the column type
                    // Check the type of the column and set the property accordingly
                    if (columnType == typeof(int))
                    {
                        newValue.SetProperty(columnName, reader.GetInt32(i));
                    }
                    else if (columnType == typeof(long))
                    {
                        newValue.SetProperty(columnName, reader.GetInt64(i));
                    }
                    else if (columnType == typeof(string))
                    {
                        newValue.SetProperty(columnName, reader.GetString(i));
                    }
                    else if (columnType == typeof(byte[]))
                    {
                        // A blob value is already a byte array, so the raw value is passed without
                        // a typed getter.
                        newValue.SetProperty(columnName, columnValue as byte[]);
                    }
                    else if (columnType == typeof(double))
                    {
                        newValue.SetProperty(columnName, reader.GetDouble(i));
                    }
                }
            }
        }

        private void MakeSQLCommand(StringBuilder queryBuilder, string tableName,
            SQLiteCommand sqliteCommand, SQLiteTransaction transaction,
            Dictionary<string, object> properties)
        {
            sqliteCommand.Connection = Connection;
            sqliteCommand.Transaction = transaction;

            queryBuilder.Append("INSERT OR REPLACE INTO ").Append(tableName);

            // Insert the properties one by one
            StringBuilder columns = new StringBuilder();
            StringBuilder parameters = new StringBuilder();

            // Columns and parameters are appended in the same pass, so their positions match. An
            // empty dictionary yields an empty column list, which SQLite rejects, so the call
            // throws.
            for (int i = 0; i < properties.Count; i++)
            {
                var item = properties.ElementAt(i);
                columns.Append(item.Key);
                parameters.Append("@" + item.Key);
                if (i != properties.Count - 1)
                {
                    columns.Append(",");
                    parameters.Append(",");
                }
                sqliteCommand.Parameters.AddWithValue("@" + item.Key, item.Value);
            }

            queryBuilder.Append("(").Append(columns.ToString()).Append(")");
            queryBuilder.Append(" SELECT * FROM (SELECT ").Append(parameters.ToString()).Append(") as temp");
            sqliteCommand.CommandText = queryBuilder.ToString();
            // The statement runs when the reader is created, and disposing the reader at once
            // frees the connection for the next command on the same transaction.
            sqliteCommand.ExecuteReader().Dispose();
        }

#endregion

        #region SQL Operations

        /// <summary>
        /// Runs an arbitrary query under the lock and builds one T per row, using columnDictionary
        /// to decide each column's type. Every error, including a missing connection or an unknown
        /// column, is logged and answered with an empty list. An empty result therefore does not by
        /// itself mean the query matched nothing.
        /// </summary>
        public List<T> GetValue(Dictionary<string, Type> columnDictionary, string stringQuery)
        {
            try
            {
                var values = new List<T>();
                lock (_connectionLock)
                {
                    using (SQLiteCommand sqliteCommand = new SQLiteCommand(stringQuery))
                    {
                        sqliteCommand.Connection = Connection;
                        using SQLiteDataReader reader = sqliteCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            var newValue = new T();
                            ParseValueFromColumn(newValue, reader, columnDictionary);
                            values.Add(newValue);
                        }
                    }
                }
                return values;
            }
            catch (Exception ex)
            {
                this.LogError("Transaction failed " + ex.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// Works like the dictionary overload but uses the table's own column map; the Select
        /// extensions call this one.
        /// </summary>
        public List<T> GetValue(ITable table, string stringQuery)
        {
            try
            {
                var values = new List<T>();
                lock (_connectionLock)
                {
                    using (SQLiteCommand sqliteCommand = new SQLiteCommand(stringQuery))
                    {
                        sqliteCommand.Connection = Connection;
                        using SQLiteDataReader reader = sqliteCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            var newValue = new T();
                            ParseValueFromColumn(newValue, reader, table.Columns);
                            values.Add(newValue);
                        }
                    }
                }
                return values;
            }
            catch (Exception ex)
            {
                this.LogError("Transaction failed " + ex.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is no row. Unlike the
        /// other queries it catches nothing, so errors reach the caller.
        /// </summary>
        public object ExecuteScaler(string query)
        {
            lock (_connectionLock)
            {
                using (var command = new SQLiteCommand { Connection = Connection })
                {
                    command.CommandText = query;
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Upserts one row in its own transaction, rolling back and returning false if building or
        /// running the statement fails. The connection is not checked first, so when it is missing,
        /// BeginTransaction throws to the caller instead of returning false.
        /// </summary>
        public bool InsertValue(string tableName, Dictionary<string, object> properties)
        {
            bool returnVal;
            lock (_connectionLock)
            {
                using (var command = new SQLiteCommand { Connection = Connection })
                {
                    using (SQLiteTransaction transaction = Connection.BeginTransaction())
                    {
                        StringBuilder queryBuilder = new StringBuilder();
                        try
                        {
                            MakeSQLCommand(queryBuilder, tableName,
                                       command, transaction, properties);
                            transaction.Commit();
                            returnVal = true;
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            this.LogError("Transaction failed " +
                                          ex.Message);
                            returnVal = false;
                        }
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Upserts all items in one transaction: a failure on any item rolls back the whole batch
        /// and returns false, so either every item is stored or none is. Null input or an unusable
        /// connection returns false at once, and an empty sequence commits nothing and returns
        /// true. Column names come from each item's GetProperties keys.
        /// </summary>
        public bool InsertValues(string tableName, IEnumerable<IEntry> itemsToAdd)
        {
            if (itemsToAdd == null)
            {
                return false;

            }
            lock (_connectionLock)
            {
                try
                {
                    if (!IsValidConnection())
                    {
                        return false;
                    }

                    using (SQLiteTransaction transaction =
                           Connection.BeginTransaction())
                    {
                        try
                        {
                            foreach (var item in itemsToAdd)
                            {
                                InsertObjectProperties(tableName, transaction,
                                                       item.GetProperties());
                            }
                            transaction.Commit();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            this.LogError("Transaction failed " +
                                          ex.Message);
                        }

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    this.LogError("InsertValues failed " +
                                         ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds a fresh command for each item so parameters from the previous item are not
        /// carried over. Exceptions reach InsertValues, which rolls back.
        /// </summary>
        private void InsertObjectProperties(string tableName, SQLiteTransaction transaction, Dictionary<string, object> properties)
        {
            StringBuilder queryBuilder = new StringBuilder();
            using (var command = new SQLiteCommand { Connection = Connection })
            {
                try
                {
                    MakeSQLCommand(queryBuilder, tableName, command,
                                   transaction, properties);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Any state other than Closed or Broken counts as usable; a null connection does not.
        /// </summary>
        private bool IsValidConnection()
        {
            lock (_connectionLock)
            {
                return Connection != null && Connection.State != ConnectionState.Closed
                                          && Connection.State != ConnectionState.Broken;
            }
        }

        /// <summary>
        /// Returns true only when the statement reports at least one changed row. An UPDATE or
        /// DELETE that matches nothing therefore returns false, just as an error or a missing
        /// connection does. Errors are logged, not thrown.
        /// </summary>
        public bool ExecuteNonResultQuery(string query)
        {
            lock (_connectionLock)
            {
                try
                {
                    if (IsValidConnection())
                    {
                        using (var command = new SQLiteCommand(query, Connection))
                        {
                            var resultNumber = command.ExecuteNonQuery();
                            return resultNumber > 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.LogError("Error while trying to ExecuteNonResultQuery:" + ex.Message);
                }

                return false;
            }
        }

        public bool DeleteItems(string tableName, IEnumerable<IEntry> itemsToDelete)
        {
            lock (_connectionLock)
            {
                if (Connection == null)
                {
                    return false;
                }

                using (var command = new SQLiteCommand(Connection))
                {
                    StringBuilder queryBuilder = new StringBuilder("DELETE FROM ");
                    queryBuilder.Append(tableName);
                    queryBuilder.Append(" WHERE ID in (");
                    int i = 0;
                    foreach (var item in itemsToDelete)
                    {
                        string id = "@id" + i;
                        queryBuilder.Append(id);
                        command.Parameters.AddWithValue(id, item.ID);

                        // Count() enumerates the sequence again on every pass, so the input must
                        // yield the same items each time it is enumerated.
                        if (i != itemsToDelete.Count() - 1)
                        {
                            queryBuilder.Append(" ,");
                        }

                        i++;
                    }

                    queryBuilder.Append(")");

                    command.CommandText = queryBuilder.ToString();
                    var resultNumber = command.ExecuteNonQuery();
                    return resultNumber > 0;
                }
            }
        }

        /// <summary>
        /// Builds the same statement from raw ID strings. An empty list gives ID in (), which
        /// matches nothing and returns false.
        /// </summary>
        public bool DeleteItems(string tableName, List<string> itemIds)
        {
            lock (_connectionLock)
            {
                if (Connection == null)
                {
                    return false;
                }
                using (var command = new SQLiteCommand(Connection))
                {
                    StringBuilder queryBuilder = new StringBuilder("DELETE FROM ");
                    queryBuilder.Append(tableName);
                    queryBuilder.Append(" WHERE ID in (");
                    int i = 0;
                    foreach (var item in itemIds)
                    {
                        string id = "@id" + i;
                        queryBuilder.Append(id);
                        command.Parameters.AddWithValue(id, item);
                        if (i != itemIds.Count - 1)
                        {
                            queryBuilder.Append(" ,");
                        }

                        i++;
                    }

                    queryBuilder.Append(")");

                    command.CommandText = queryBuilder.ToString();
                    var resultNumber = command.ExecuteNonQuery();
                    return resultNumber > 0;
                }
            }
        }

        /// <summary>
        /// Removes every row with an unconditional DELETE. The result is false both with no
        /// connection and when the table was already empty, since no rows changed.
        /// </summary>
        public bool TruncateTable(ITable table)
        {
            lock (_connectionLock)
            {
                if (Connection == null)
                {
                    this.LogInfo("TruncateTable(): Connection is null");
                    return false;
                }

                using (var command = new SQLiteCommand(Connection))
                {
                    StringBuilder queryBuilder = new StringBuilder("DELETE FROM ");
                    queryBuilder.Append(table.Name);

                    command.CommandText = queryBuilder.ToString();
                    var resultNumber = command.ExecuteNonQuery();
                    return resultNumber > 0;
                }
            }
        }

        /// <summary>
        /// Has no IF EXISTS, so dropping a missing table throws to the caller; otherwise it returns
        /// true once the statement has run.
        /// </summary>
        public bool DropTable(string tableName)
        {
            lock (_connectionLock)
            {
                if (Connection == null)
                {
                    this.LogInfo("DropTable(): Connection is null");
                    return false;
                }

                using (var command = new SQLiteCommand(Connection))
                {
                    StringBuilder queryBuilder = new StringBuilder("DROP TABLE ");
                    queryBuilder.Append(tableName);

                    command.CommandText = queryBuilder.ToString();
                    command.ExecuteNonQuery();
                    return true;

                }
            }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Lowers the shared count. Only for the last holder does it dispose the connection and
        /// clear Connection, so the next constructor or OpenDatabase opens a new one. Errors while
        /// disposing are swallowed.
        /// </summary>
        public void Dispose()
        {
            lock (_connectionLock)
            {
                if (--ConnectionCount == 0)
                {
                    try
                    {
                        Dispose(true);
                        // Reached only when disposal did not throw; otherwise Connection keeps the
                        // old object.
                        Connection = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // To prevent this class from being finalized
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The static _disposed flag makes this run once per opened connection: it is set here and
        /// cleared again whenever Init or OpenDatabase opens a new connection.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Connection?.Dispose();
            }

            _disposed = true;
        }
        #endregion
    }
}
