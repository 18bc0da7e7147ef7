/*
 * Builds SQL text through chained calls. Where on a repository starts a chain; AndWhere, OrWhere
 * and Set return objects carrying the repository and clause lists; and Select, Update or Delete
 * join those lists into one statement run through GetValue or ExecuteNonResultQuery. Overloads
 * taking a property name and value write name = 'value' with quotes escaped, while overloads
 * taking a query string insert it unchanged. Switching between AND and OR collapses earlier
 * clauses into one parenthesized group, so precedence follows call order. Some calls append to the
 * source's own list, so an earlier chain object can see clauses added later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Repository.Extensions
{
    public static class RepositoryExtensions
    {
        #region Select
        /// <summary>
        /// Reads every row of the table with no condition.
        /// </summary>
        public static List<TRepo> Select<TRepo>(this DatabaseRepository<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            string sqlQuery = "SELECT * from " + table.Name;
            return source.GetValue(table, sqlQuery);
        }

        public static List<TRepo> Select<TRepo>(this RepositoryWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            var where = string.Join(" AND ", source.WhereClauses.ToArray());
            string sqlQuery = "SELECT * from " + table.Name + " WHERE " + where;
            return source.Repository.GetValue(table, sqlQuery);
        }

        public static List<TRepo> Select<TRepo>(this RepositoryAndWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            var where = string.Join(" AND ", source.WhereClauses.ToArray());
            string sqlQuery = "SELECT * from " + table.Name + " WHERE " + where;
            return source.Repository.GetValue(table, sqlQuery);
        }

        public static List<TRepo> Select<TRepo>(this RepositoryOrWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            var where = string.Join(" OR ", source.WhereClauses.ToArray());
            // Conditions of an OR chain are joined with OR; calling AndWhere or Set on it first
            // collapses them into one grouped item.
            string sqlQuery = "SELECT * from " + table.Name + " WHERE " + where;
            return source.Repository.GetValue(table, sqlQuery);
        }

        #endregion

        #region Insert / Update

        /// <summary>
        /// Upserts through INSERT OR REPLACE. Only table.Name is used; the column names come from
        /// each item's GetProperties.
        /// </summary>
        public static bool InsertOrUpdate<TRepo>(this IDatabaseRepository<TRepo> source, ITable table,
                                                 IEnumerable<IEntry> items)
            where TRepo : IEntry, new()
        {
            return source.InsertValues(table.Name, items);
        }

        public static bool InsertOrUpdate<TRepo>(this IDatabaseRepository<TRepo> source, ITable table,
                                                 IEntry item)
            where TRepo : IEntry, new()
        {
            var items = new List<IEntry>() { item };
            return source.InsertValues(table.Name, items);
        }

        /// <summary>
        /// Joins SET assignments with commas and conditions with AND. Example: Where("ID",
        /// 5).Set("Name", "O'Neil") gives UPDATE t SET Name='O''Neil' WHERE ID = '5'. Returns true
        /// only if a row changed.
        /// </summary>
        public static bool Update<TRepo>(this RepositorySet<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            string sqlQuery = "UPDATE " + table.Name + " SET " +
                              string.Join(", ", source.SetClauses) + " WHERE " +
                              string.Join(" AND ", source.WhereClauses.ToArray());
            return source.Repository.ExecuteNonResultQuery(sqlQuery);
        }
        #endregion

        #region Delete
        public static bool Delete<TRepo>(this RepositoryWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            string sqlQuery = "DELETE FROM " + table.Name + " WHERE " + string.Join(" AND ", source.WhereClauses.ToArray());
            return source.Repository.ExecuteNonResultQuery(sqlQuery);
        }

        public static bool Delete<TRepo>(this RepositoryAndWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            string sqlQuery = "DELETE FROM " + table.Name + " WHERE " + string.Join(" AND ", source.WhereClauses.ToArray());
            return source.Repository.ExecuteNonResultQuery(sqlQuery);
        }

        public static bool Delete<TRepo>(this RepositoryOrWhere<TRepo> source, ITable table)
            where TRepo : IEntry, new()
        {
            string sqlQuery = "DELETE FROM " + table.Name + " WHERE " + string.Join(" OR ", source.WhereClauses.ToArray());
            return source.Repository.ExecuteNonResultQuery(sqlQuery);
        }
        #endregion

        #region Set/Where/And
        /// <summary>
        /// Starts or extends the SET list. A RepositorySet source passes its own list along, while
        /// an OR source first has its conditions grouped, because Update joins conditions with AND.
        /// Example: Where(a,1).OrWhere(b,2).Set(c,3) gives WHERE ((a = '1') OR b = '2').
        /// </summary>
        public static RepositorySet<TRepo> Set<TRepo, TArg>(this RepositoryWhere<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            var result = new RepositorySet<TRepo>()
            {
                Repository = source.Repository,
                WhereClauses = source is RepositoryOrWhere<TRepo> ? GroupedClauses(source, " OR ") : source.WhereClauses,
                SetClauses = (source as RepositorySet<TRepo>)?.SetClauses ?? new List<string>()
            };
            result.SetClauses.Add($"{propertyName}='{EscapeValue(propertyValue)}'");
            return result;
        }

        /// <summary>
        /// In this raw variant the assignment text is added unchanged, so any values inside it are
        /// not escaped.
        /// </summary>
        public static RepositorySet<TRepo> Set<TRepo>(this RepositoryWhere<TRepo> source, string query)
            where TRepo : IEntry, new()
        {
            var result = new RepositorySet<TRepo>()
            {
                Repository = source.Repository,
                WhereClauses = source is RepositoryOrWhere<TRepo> ? GroupedClauses(source, " OR ") : source.WhereClauses,
                SetClauses = (source as RepositorySet<TRepo>)?.SetClauses ?? new List<string>()
            };
            result.SetClauses.Add(query);
            return result;
        }

        /// <summary>
        /// Starts a chain with one equality, and every value is compared as a quoted string
        /// literal. For example, Where("Size", 1.5) adds Size = '1.5' in any culture.
        /// </summary>
        public static RepositoryWhere<TRepo> Where<TRepo, TArg>(this DatabaseRepository<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            var result = new RepositoryWhere<TRepo>()
            {
                Repository = source
            };
            result.WhereClauses.Add($"{propertyName} = '{EscapeValue(propertyValue)}'");
            return result;
        }

        /// <summary>
        /// Adds query.ToString() unchanged as the first condition; a null query throws.
        /// </summary>
        public static RepositoryWhere<TRepo> Where<TRepo, TArg>(this DatabaseRepository<TRepo> source, TArg query)
            where TRepo : IEntry, new()
        {
            var result = new RepositoryWhere<TRepo>()
            {
                Repository = source
            };
            result.WhereClauses.Add(query.ToString());
            return result;
        }

        /// <summary>
        /// From a plain or AND source, the new object shares the source's list, so the added
        /// condition also appears in the source. From an OR source, the earlier conditions are
        /// grouped first. Example: Where(a,1).OrWhere(b,2).AndWhere(c,3) gives ((a = '1') OR b =
        /// '2') AND c = '3'.
        /// </summary>
        public static RepositoryAndWhere<TRepo> AndWhere<TRepo, TArg>(this RepositoryWhere<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            var result = new RepositoryAndWhere<TRepo>()
            {
                Repository = source.Repository,
                WhereClauses = source is RepositoryOrWhere<TRepo> ? GroupedClauses(source, " OR ") : source.WhereClauses
            };
            result.WhereClauses.Add($"{propertyName} = '{EscapeValue(propertyValue)}'");
            return result;
        }

        public static RepositoryAndWhere<TRepo> AndWhere<TRepo>(this RepositoryWhere<TRepo> source, string query)
            where TRepo : IEntry, new()
        {
            var result = new RepositoryAndWhere<TRepo>()
            {
                Repository = source.Repository,
                WhereClauses = source is RepositoryOrWhere<TRepo> ? GroupedClauses(source, " OR ") : source.WhereClauses
            };
            result.WhereClauses.Add(query);
            return result;
        }

        /// <summary>
        /// On an AND chain the condition is appended to the source's own list and the same object
        /// is returned.
        /// </summary>
        public static RepositoryAndWhere<TRepo> AndWhere<TRepo>(this RepositoryAndWhere<TRepo> source, string query)
            where TRepo : IEntry, new()
        {
            source.WhereClauses.Add(query);
            return source;
        }

        public static RepositoryAndWhere<TRepo> AndWhere<TRepo, TArg>(this RepositoryAndWhere<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            source.WhereClauses.Add($"{propertyName} = '{EscapeValue(propertyValue)}'");
            return source;
        }

        /// <summary>
        /// Groups the conditions so far with AND into one parenthesized item before adding the OR
        /// alternative. For example, Where(a,1).AndWhere(b,2).OrWhere(c,3) gives (a = '1' AND b =
        /// '2') OR c = '3' in Select.
        /// </summary>
        public static RepositoryOrWhere<TRepo> OrWhere<TRepo, TArg>(this RepositoryWhere<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            var result = new RepositoryOrWhere<TRepo>()
            {
                Repository = source.Repository,
                WhereClauses = GroupedClauses(source, " AND ")
            };
            result.WhereClauses.Add($"{propertyName} = '{EscapeValue(propertyValue)}'");
            return result;
        }

        /// <summary>
        /// Further OR conditions go straight into the existing list.
        /// </summary>
        public static RepositoryOrWhere<TRepo> OrWhere<TRepo, TArg>(this RepositoryOrWhere<TRepo> source, string propertyName,
            TArg propertyValue)
            where TRepo : IEntry, new()
        {
            source.WhereClauses.Add($"{propertyName} = '{EscapeValue(propertyValue)}'");
            return source;
        }

        /// <summary>
        /// Returns a new one-item list and leaves the source's list unchanged.
        /// </summary>
        private static List<string> GroupedClauses<TRepo>(RepositoryWhere<TRepo> source, string separator)
            where TRepo : IEntry, new()
        {
            return new List<string>() { "(" + string.Join(separator, source.WhereClauses) + ")" };
        }

        /// <summary>
        /// Converts the value with the invariant culture and doubles single quotes so it stays
        /// inside one SQL string literal. A null value becomes an empty string, not NULL.
        /// </summary>
        private static string EscapeValue<TArg>(TArg value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace("'", "''");
        }
        #endregion
    }
}
