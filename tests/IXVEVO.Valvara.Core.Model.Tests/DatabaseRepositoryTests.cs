/*
 * Tests DatabaseRepository<TestEntry> against real tables in the store file, each test using its
 * own table name so rows never mix between tests. Most tests open through OpenWithTable, drive
 * inserts, raw SQL and the Where/AndWhere/OrWhere/Set chains, then compare rows flattened by Rows.
 * Failures are expected as false return values plus a trace message rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.Valvara.Core.Model.DataRepository;
using IXVEVO.Valvara.Core.Model.DataRepository.Repository;
using IXVEVO.Valvara.Core.Model.DataRepository.Repository.Extensions;
using IXVEVO.Valvara.Core.Utilities;
using Xunit;

namespace IXVEVO.Valvara.Core.Model.Tests
{
    public class DatabaseRepositoryTests
    {
        /// <summary>
        /// Asserts table creation and seeding here, so a broken setup fails at once instead of in a
        /// later comparison; the caller disposes the returned repository.
        /// </summary>
        private static DatabaseRepository<TestEntry> OpenWithTable(ITable table, params TestEntry[] entries)
        {
            var repository = new DatabaseRepository<TestEntry>(false);
            Assert.True(repository.CreateTables(new List<ITable>() { table }));
            if (entries.Length > 0)
            {
                Assert.True(repository.InsertValues(table.Name, entries));
            }
            return repository;
        }

        private static TestEntry Entry(string id, string name, long count = 0)
        {
            return new TestEntry() { ID = id, Name = name, Count = count };
        }

        /// <summary>
        /// Orders by ID as strings and formats "ID:Name:Count", leaving Share out; IDs here are
        /// single characters, so string order equals numeric order.
        /// </summary>
        private static string[] Rows(IEnumerable<TestEntry> entries)
        {
            return entries.OrderBy(e => e.ID).Select(e => $"{e.ID}:{e.Name}:{e.Count}").ToArray();
        }

        [Fact]
        public void OpensEncryptedStoreAndDefinesTables()
        {
            using (var repository = new DatabaseRepository<TestEntry>(false))
            {
                Assert.True(repository.CreateTables(new List<ITable>() { new TestTable("Defined"), new TestTable("DefinedToo") }));
                // COUNT(*) comes back boxed as a long, hence 2L.
                Assert.Equal(2L, repository.ExecuteScaler(
                    "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('Defined', 'DefinedToo')"));
            }

            // On Linux LocalApplicationData follows XDG_DATA_HOME, which TestSetup points at a
            // per-run temporary folder.
            byte[] file = File.ReadAllBytes(Path.Combine(OCCCommonStore.LocalAppDataPath, "valvara.db"));
            Assert.True(file.Length >= 16);
            // A plain SQLite file begins with the ASCII header "SQLite format 3", so other leading
            // bytes show the store is not written as plain SQLite; the length check keeps
            // GetString inside a short file.
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(file, 0, 15));
        }

        [Fact]
        public void ConnectionClosesWithTheLastDisposeAndOpensAgain()
        {
            var table = new TestTable("Reopened");
            var first = OpenWithTable(table);
            // Disposing another repository of the same entry type must not close the connection
            // that first still uses.
            new DatabaseRepository<TestEntry>(false).Dispose();
            Assert.True(first.InsertValues(table.Name, new[] { Entry("1", "open") }));

            first.Dispose();
            // With first disposed no instance holds the connection, so the insert reports false
            // and row 2 is never stored.
            Assert.False(first.InsertValues(table.Name, new[] { Entry("2", "closed") }));

            first.OpenDatabase();
            Assert.True(first.InsertValues(table.Name, new[] { Entry("3", "reopened") }));
            Assert.Equal(new[] { "1:open:0", "3:reopened:0" }, Rows(first.Select(table)));
            first.Dispose();
            // Scans this process's open descriptors under /proc/self/fd, which exists only on
            // Linux, for a link to valvara.db.
            Assert.DoesNotContain(new DirectoryInfo("/proc/self/fd").GetFileSystemInfos(), f => f.LinkTarget?.EndsWith("valvara.db") == true);
        }

        [Fact]
        public void WritesRows()
        {
            var table = new TestTable("Written");
            using (var repository = OpenWithTable(table))
            {
                Assert.True(repository.InsertValue(table.Name, Entry("1", "one").GetProperties()));
                Assert.True(repository.InsertValues(table.Name, new[] { Entry("2", "two"), Entry("3", "three") }));
                // Matches on the ID key: row 1 becomes "uno" with count 0, row 2 becomes "dos"
                // with count 2, row 4 is added and row 3 stays.
                Assert.True(repository.InsertOrUpdate(table, Entry("1", "uno")));
                Assert.True(repository.InsertOrUpdate(table, new List<IEntry>() { Entry("2", "dos", 2), Entry("4", "four") }));

                Assert.Equal(new[] { "1:uno:0", "2:dos:2", "3:three:0", "4:four:0" }, Rows(repository.Select(table)));
            }
        }

        [Fact]
        public void ReadsRowsWithAndOrJoins()
        {
            var table = new TestTable("Read");
            using (var repository = OpenWithTable(table, Entry("1", "red", 1), Entry("2", "green", 2), Entry("3", "red", 3)))
            {
                Assert.Equal(new[] { "2:green:2", "3:red:3" }, Rows(repository.GetValue(table, "SELECT * FROM Read WHERE Count > 1")));
                var columns = new Dictionary<string, Type>() { { "ID", typeof(string) }, { "Name", typeof(string) } };
                // A column map reads only ID and Name, so Count keeps its default 0.
                Assert.Equal(new[] { "2:green:0" }, Rows(repository.GetValue(columns, "SELECT ID, Name FROM Read WHERE ID = '2'")));
                Assert.Equal(3L, repository.ExecuteScaler("SELECT MAX(Count) FROM Read"));

                Assert.Equal(3, repository.Select(table).Count);
                // These expectations only hold if each Select leaves no conditions behind for the
                // next chain.
                Assert.Equal(new[] { "1:red:1", "3:red:3" }, Rows(repository.Where("Name", "red").Select(table)));
                Assert.Equal(new[] { "3:red:3" }, Rows(repository.Where("Name", "red").AndWhere("Count", 3).Select(table)));
                Assert.Equal(new[] { "2:green:2", "3:red:3" }, Rows(repository.Where("Name", "green").OrWhere("ID", "3").Select(table)));
                Assert.Equal(new[] { "1:red:1", "2:green:2" }, Rows(repository.Where("Name", "red").AndWhere("Count", 1).OrWhere("ID", "2").Select(table)));
                // Conditions combine in written order, not by SQL's AND before OR: (Name green OR
                // ID 3) gives rows 2 and 3, then Count 3 keeps row 3 only.
                Assert.Equal(new[] { "3:red:3" }, Rows(repository.Where("Name", "green").OrWhere("ID", "3").AndWhere("Count", 3).Select(table)));
                // A one-argument Where takes a raw SQL condition.
                Assert.Equal(new[] { "2:green:2" }, Rows(repository.Where("Count = 2").Select(table)));
            }
        }

        [Fact]
        public void ChangesRows()
        {
            var table = new TestTable("Changed");
            table.Columns.Add("Share", typeof(double));
            using (var repository = OpenWithTable(table, Entry("1", "red", 1), Entry("2", "green", 2), Entry("3", "red", 3)))
            {
                var culture = CultureInfo.CurrentCulture;
                // Under de-DE 0.5 formats as "0,5"; reading back 0.5 shows the value is written
                // independently of the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.True(repository.Where("ID", "1").OrWhere("ID", "3").Set("Count", 10).Set("Share", 0.5).Update(table));
                CultureInfo.CurrentCulture = culture;
                Assert.True(repository.Where("ID", "2").Set("Name = 'blue'").Update(table));
                // No row has ID 9, so an update that touches nothing reports false.
                Assert.False(repository.Where("ID", "9").Set("Name", "none").Update(table));
                Assert.True(repository.ExecuteNonResultQuery("UPDATE Changed SET Count = Count + 1 WHERE ID = '2'"));

                Assert.Equal(new[] { "1:red:10", "2:blue:3", "3:red:10" }, Rows(repository.Select(table)));
                // GetProperties never writes Share, so row 2 reads back 0.
                Assert.Equal(new[] { 0.5, 0, 0.5 }, repository.Select(table).OrderBy(e => e.ID).Select(e => e.Share));
            }
        }

        [Fact]
        public void QuotesInWhereAndSetValuesAreEscaped()
        {
            var table = new TestTable("Quoted");
            using (var repository = OpenWithTable(table, Entry("1", "O'Brien"), Entry("2", "plain")))
            {
                Assert.True(repository.Where("Name", "O'Brien").Set("Name", "D'Arcy").Update(table));
                Assert.Equal(new[] { "1:D'Arcy:0" }, Rows(repository.Where("Name", "D'Arcy").Select(table)));
                // The whole string is compared as one literal name, so the embedded OR clause
                // matches nothing.
                Assert.Empty(repository.Where("Name", "x' OR '1'='1").Select(table));
            }
        }

        [Fact]
        public void RemovesRowsAndTables()
        {
            var table = new TestTable("Removed");
            var entries = Enumerable.Range(1, 8).Select(i => Entry(i.ToString(), "n" + i)).ToArray();
            using (var repository = OpenWithTable(table, entries))
            {
                // Rows 1 to 3 go by entry or ID string, 4 to 7 through Where chains, leaving row
                // 8.
                Assert.True(repository.DeleteItems(table.Name, new List<IEntry>() { entries[0], entries[1] }));
                Assert.True(repository.DeleteItems(table.Name, new List<string>() { "3" }));
                Assert.True(repository.Where("ID", "4").Delete(table));
                Assert.True(repository.Where("ID", "5").AndWhere("Name", "n5").Delete(table));
                Assert.True(repository.Where("ID", "6").OrWhere("ID", "7").Delete(table));
                Assert.Equal(new[] { "8:n8:0" }, Rows(repository.Select(table)));

                Assert.True(repository.TruncateTable(table));
                Assert.Empty(repository.Select(table));

                // The table is already empty, so a second truncate reports false.
                Assert.False(repository.TruncateTable(table));
                Assert.True(repository.DropTable(table.Name));
                Assert.Equal(0L, repository.ExecuteScaler("SELECT COUNT(*) FROM sqlite_master WHERE name = 'Removed'"));
                Assert.Empty(repository.Select(table));
            }
        }

        [Fact]
        public void CreateTableStringHasPrimaryKeyAndUniqueConstraint()
        {
            var table = new TestTable("Keyed");
            table.UniqueContraints.Add("Name");
            // Seeding trace: "1:a" is stored, "1:b" replaces it on ID, then "2:b" replaces that on
            // the unique Name, leaving "2:b" while InsertValues still reports true.
            using (var repository = OpenWithTable(table, Entry("1", "a"), Entry("1", "b"), Entry("2", "b")))
            {
                Assert.Equal("CREATE TABLE IF NOT EXISTS Keyed(ID TEXT,Name TEXT,Count INTEGER, PRIMARY KEY (ID), UNIQUE(Name))",
                    repository.CreateTableString(table));
                Assert.Equal(new[] { "2:b:0" }, Rows(repository.Select(table)));
            }
        }

        [Fact]
        public void AddColumnsToTableSkipsColumnsTheTableHas()
        {
            var table = new TestTable("Extended");
            using (var repository = OpenWithTable(table))
            {
                // Name exists and is skipped; only Extra is added, taking three columns to four.
                repository.AddColumnsToTable(new List<Tuple<string, Type>>()
                {
                    Tuple.Create("Name", typeof(string)),
                    Tuple.Create("Extra", typeof(long))
                }, table);
                Assert.Equal(4L, repository.ExecuteScaler("SELECT COUNT(*) FROM pragma_table_info('Extended')"));
            }
        }

        [Fact]
        public void FailuresReturnFalseAndAreLogged()
        {
            var table = new TestTable("Unsupported");
            table.Columns.Add("When", typeof(DateTime));
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            // The listener is removed in finally so later tests never write into this
            // StringWriter, even after a failed assertion.
            Trace.Listeners.Add(listener);
            try
            {
                using (var repository = new DatabaseRepository<TestEntry>(false))
                {
                    Assert.Throws<InvalidOperationException>(() => repository.CreateTableString(table));
                    Assert.False(repository.CreateTables(new List<ITable>() { table }));
                    Assert.False(repository.InsertValues(table.Name, null));
                    Assert.False(repository.InsertValue("Missing", Entry("1", "lost").GetProperties()));
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            listener.Flush();
            // "DatabaseRepository`1" is GetType().Name of the generic repository, the prefix
            // LogExtensions writes.
            Assert.Contains("DatabaseRepository`1: CreateTables failed Type System.DateTime is not supported", log.ToString());
        }
    }
}
