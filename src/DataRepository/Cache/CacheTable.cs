using System;
using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Cache
{
    /// <summary>
    /// Cache table with a string ID and a byte array payload. It declares no primary key and no
    /// unique constraints.
    /// </summary>
    public class CacheTable : ITable
    {
        /// <summary>
        /// Name of the table
        /// </summary>
        public string Name => "Cache";

        /// <summary>
        /// Primary Key Name(s)
        /// </summary>
        public List<string> PrimaryKeyNames => new List<string>();

        /// <summary>
        /// Table Columns and Types
        /// </summary>
        public Dictionary<string, Type> Columns
        {
            get
            {
                // A new dictionary is built on every read, so callers that change it never alter
                // the table's columns.
                return new Dictionary<string, Type>()
                {
                    { "ID", typeof(string) },

                    { "Data", typeof(byte[]) }
                };
            }
        }

        /// <summary>
        /// Unique contraint(s)
        /// </summary>
        public List<string> UniqueContraints => new List<string>();
    }
}
