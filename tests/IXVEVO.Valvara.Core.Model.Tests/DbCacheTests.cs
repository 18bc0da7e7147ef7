/*
 * Tests DbCache, which keeps objects grouped under a string ID in the store file. The first test
 * writes, disposes, then reads through a new instance so values must come back from the file; the
 * second starts from a file that is not a database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Valvara.Core.Model.DataRepository.Cache;
using IXVEVO.Valvara.Core.Utilities;
using Xunit;

namespace IXVEVO.Valvara.Core.Model.Tests
{
    public class DbCacheTests
    {
        [Serializable]
        public class CachedPoint
        {
            public int X;

            public string Label;
        }

        [Fact]
        public void CachesObjectsUnderAnId()
        {
            using (var cache = new DbCache())
            {
                Assert.True(cache.AddItemToCache("points", new CachedPoint() { X = 1, Label = "one" }));
                // One ID can hold several objects of different types; both come back from
                // GetCacheItems as their original types.
                Assert.True(cache.AddItemToCache("points", new List<string>() { "a", "b" }));
                Assert.True(cache.AddItemToCache("other", "kept"));
            }

            // the last Dispose closed the connection: a new cache reads the file again
            using (var cache = new DbCache())
            {
                var items = cache.GetCacheItems("points");
                Assert.Equal(2, items.Count);
                Assert.Contains(items, i => i is CachedPoint point && point.X == 1 && point.Label == "one");
                Assert.Contains(items, i => i is List<string> list && string.Join(",", list) == "a,b");

                cache.DeleteCacheItems("points");
                Assert.Empty(cache.GetCacheItems("points"));
                Assert.Equal(new List<object>() { "kept" }, cache.GetCacheItems("other"));
                // An ID never written yields an empty list.
                Assert.Empty(cache.GetCacheItems("never cached"));
            }
        }

        [Fact]
        public void UnreadableStoreIsResetAndOpened()
        {
            // Points XDG_DATA_HOME at a new folder so garbage can be written to a fresh valvara.db
            // without touching other tests' files.
            TestSetup.UseTemporaryDataFolder();
            Directory.CreateDirectory(OCCCommonStore.LocalAppDataPath);
            File.WriteAllText(Path.Combine(OCCCommonStore.LocalAppDataPath, "valvara.db"), "not a database at all");
            using (var cache = new DbCache())
            {
                Assert.True(cache.AddItemToCache("fresh", 42));
                Assert.Equal(new List<object>() { 42 }, cache.GetCacheItems("fresh"));
            }
        }
    }
}
