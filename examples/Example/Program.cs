/*
 * Sends trace output to the console and prints the store path. It then clears the "example" cache
 * key, adds a string and a list, and prints what the cache returns. Last, it clears the "notes"
 * collection of a LiteDB file, inserts one Note and reads it back by predicate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXVEVO.Valvara.Core.Model.DataRepository.Cache;
using IXVEVO.Valvara.Core.Model.DataRepository.LiteDB;
using IXVEVO.Valvara.Core.Utilities;

// Without this listener, Trace messages such as the log extensions' output would not reach the
// console.
Trace.Listeners.Add(new ConsoleTraceListener());
Console.WriteLine("Store: " + OCCCommonStore.LocalAppDataPath);

using (var cache = new DbCache())
{
    cache.DeleteCacheItems("example");
    cache.AddItemToCache("example", "first object");
    cache.AddItemToCache("example", new List<string> { "second", "object" });
    foreach (var item in cache.GetCacheItems("example"))
    {
        // A cached list is joined with spaces; any other item is printed through string
        // concatenation.
        Console.WriteLine("Cached: " + (item is List<string> list ? string.Join(" ", list) : item));
    }
}

using (var documents = new LiteDbRespository("example.db"))
{
    documents.DeleteItems<Note>("notes");
    documents.Insert("notes", new Note { Id = Guid.NewGuid(), Text = "a stored document" });
    Console.WriteLine("Document: " + documents.GetValue<Note>("notes", n => n.Text != null).Text);
}

/// <summary>
/// A document of the example
/// </summary>
public class Note
{
    public Guid Id { get; set; }

    public string Text { get; set; }
}
