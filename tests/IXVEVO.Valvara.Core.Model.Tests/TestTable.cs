/*
 * Describes a table of TestEntry rows keyed on ID; the collections can be changed, so a test can
 * add columns or unique constraints before creating the table.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Valvara.Core.Model.DataRepository;

namespace IXVEVO.Valvara.Core.Model.Tests
{
    /// <summary>
    /// Table of TestEntry rows: ID (primary key), Name, Count
    /// </summary>
    public class TestTable : ITable
    {
        public TestTable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<string> PrimaryKeyNames { get; } = new List<string>() { "ID" };

        /// <summary>
        /// string maps to TEXT and long to INTEGER in the generated CREATE TABLE.
        /// </summary>
        public Dictionary<string, Type> Columns { get; } = new Dictionary<string, Type>()
        {
            { "ID", typeof(string) },
            { "Name", typeof(string) },
            { "Count", typeof(long) }
        };

        public List<string> UniqueContraints { get; } = new List<string>();
    }
}
