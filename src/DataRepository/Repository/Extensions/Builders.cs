/*
 * Hold the state of a chained query built by RepositoryExtensions: the repository the final call
 * runs on, the WHERE conditions and, for updates, the SET assignments. Each condition and
 * assignment is stored as finished SQL text.
 */
using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Repository.Extensions
{
    // Query Builder

    public class RepositoryAction<TRepo> where TRepo : IEntry, new()
    {
        #region Properties
        internal DatabaseRepository<TRepo> Repository { get; set; }
        #endregion
    }

    public class RepositoryWhere<TRepo> : RepositoryAction<TRepo>
        where TRepo : IEntry, new()
    {
        public RepositoryWhere()
        {
            WhereClauses = new List<string>();
        }

        #region Properties
        internal List<string> WhereClauses { get; set; }
        #endregion
    }

    /// <summary>
    /// Adds no members; this type alone makes Select and Delete join its clauses with AND.
    /// </summary>
    public class RepositoryAndWhere<TRepo> : RepositoryWhere<TRepo>
        where TRepo : IEntry, new()
    {
    }

    /// <summary>
    /// Adds no members; this type alone makes Select and Delete join its clauses with OR.
    /// </summary>
    public class RepositoryOrWhere<TRepo> : RepositoryWhere<TRepo>
        where TRepo : IEntry, new()
    {
    }

    public class RepositorySet<TRepo> : RepositoryWhere<TRepo>
        where TRepo : IEntry, new()
    {
        public RepositorySet()
        {
            SetClauses = new List<string>();
        }

        #region Properties
        internal List<string> SetClauses { get; set; }
        #endregion
    }
}
