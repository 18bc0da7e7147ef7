using System;
using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository
{
    /// <summary>
    /// Database Table Interface
    /// </summary>
    public interface ITable
    {
        /// <summary>
        /// Name of the table
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Primary colum names
        /// </summary>
        List<string> PrimaryKeyNames { get; }

        /// <summary>
        /// Table columns and types
        /// </summary>
        Dictionary<string, Type> Columns { get; }

        /// <summary>
        /// Unique contraints
        /// </summary>
        List<string> UniqueContraints { get; }
    }
}
