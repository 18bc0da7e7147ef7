/*
 * Tests LiteDbRespository, a wrapper over LiteDB collections addressed by name. One test runs a
 * document's full life cycle, one covers custom keys, references between collections and indexes,
 * and one checks LiteDbBuilder options on a temporary file. Single calls report success as a bool,
 * while list and predicate calls report how many documents they touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Valvara.Core.Model.DataRepository.LiteDB;
using Xunit;

namespace IXVEVO.Valvara.Core.Model.Tests
{
    public class LiteDbRespositoryTests
    {
        public class Note
        {
            public Guid Id { get; set; }

            public string Text { get; set; }

            public int Rank { get; set; }
        }

        public class Author
        {
            public int Id { get; set; }

            public string Name { get; set; }
        }

        public class Book
        {
            public string Isbn { get; set; }

            public string Title { get; set; }

            public Author Author { get; set; }
        }

        private static Note NewNote(string text, int rank)
        {
            return new Note() { Id = Guid.NewGuid(), Text = text, Rank = rank };
        }

        [Fact]
        public void StoresFindsChangesAndRemovesDocuments()
        {
            using (var store = new LiteDbRespository("docs.db"))
            {
                Note first = NewNote("first", 1), second = NewNote("second", 2), third = NewNote("third", 3);
                Assert.True(store.Insert("notes", first));
                Assert.Equal(3, store.Insert<Note>("notes", new List<Note>() { second, third, NewNote("fourth", 4) }));
                Assert.Equal("first", store.GetValue<Note>("notes", n => n.Rank == 1).Text);
                Assert.Equal(4, store.GetValues<Note>("notes").Count());
                Assert.Equal(2, store.GetValues<Note>("notes", n => n.Rank > 2).Count());

                first.Text = "changed";
                Assert.True(store.Update("notes", first));
                second.Rank = 20;
                third.Rank = 30;
                Assert.Equal(2, store.Update<Note>("notes", new List<Note>() { second, third }));
                // Sets Text to "bulk" on every note with Rank 20 or more, which matches second and
                // third only, so first keeps "changed".
                Assert.Equal(2, store.Update<Note>("notes", n => new Note() { Text = "bulk" }, n => n.Rank >= 20));
                Assert.Equal(new[] { "bulk", "bulk" }, store.GetValues<Note>("notes", n => n.Rank >= 20).Select(n => n.Text));
                Assert.Equal("changed", store.GetValue<Note>("notes", n => n.Id == first.Id).Text);

                first.Text = "again";
                // The document already exists and is updated, so the call reports false; it
                // reports true when it inserts.
                Assert.False(store.UpdateOrInsert("notes", first));
                Assert.Equal("again", store.GetValue<Note>("notes", n => n.Rank == 1).Text);
                Assert.True(store.UpdateOrInsert("notes", NewNote("fifth", 5)));
                first.Text = "once more";
                // Counts only inserts: first is updated and "sixth" is added, giving 1 and six
                // notes in total.
                Assert.Equal(1, store.UpdateOrInsert<Note>("notes", new List<Note>() { first, NewNote("sixth", 6) }));
                Assert.Equal("once more", store.GetValue<Note>("notes", n => n.Rank == 1).Text);
                Assert.Equal(6, store.GetValues<Note>("notes").Count());

                Assert.True(store.DeleteItem("notes", first));
                Assert.Equal(2, store.DeleteItems<Note>("notes", n => n.Text == "bulk"));
                // Six notes, minus first and the two "bulk" ones, leave fourth, fifth and sixth,
                // so 3 are removed.
                Assert.Equal(3, store.DeleteItems<Note>("notes"));
                Assert.Empty(store.GetValues<Note>("notes"));
            }
        }

        [Fact]
        public void KeysReferencesAndIndexes()
        {
            using (var store = new LiteDbRespository("library.db"))
            {
                // Isbn becomes the document key, so a second book with Isbn "111" is refused.
                store.SetObjectKey<Book, string>(b => b.Isbn);
                store.AddCollectionReference<Book, Author>(b => b.Author, "authors");
                var author = new Author() { Id = 7, Name = "Ada" };
                Assert.True(store.Insert("authors", author));
                Assert.Equal(2, store.Insert<Book>("books", new List<Book>()
                {
                    new Book() { Isbn = "111", Title = "One", Author = author },
                    new Book() { Isbn = "222", Title = "Two", Author = author }
                }));

                // the key is Isbn: a second document with the same one is refused
                Assert.False(store.Insert("books", new Book() { Isbn = "111", Title = "Copy" }));
                // Without an include only the referenced author's key is loaded, so Name is null.
                Assert.Null(store.GetValue<Book>("books", b => b.Isbn == "111").Author.Name);
                Assert.Equal("Ada", store.GetValue<Book, Author>("books", b => b.Isbn == "111", b => b.Author).Author.Name);
                Assert.Equal(new[] { "Ada", "Ada" }, store.GetValues<Book, Author>("books", b => b.Author).Select(b => b.Author.Name));
                Assert.Equal("Ada", Assert.Single(store.GetValues<Book, Author>("books", b => b.Title == "Two", b => b.Author)).Author.Name);

                Assert.True(store.CreateIndex<Book, string>("books", b => b.Title));
                // The index on Title exists after the first call, so a repeat reports false.
                Assert.False(store.CreateIndex<Book, string>("books", b => b.Title));
                Assert.True(store.CreateIndex<Author, string>("by_name", "authors", a => a.Name));
                Assert.False(store.CreateIndex<Author, string>("by_name", "authors", a => a.Name));
            }
        }

        [Fact]
        public void BuilderOptionsAreHonoured()
        {
            string path = Path.Combine(Path.GetTempPath(), "valvara-options-" + Guid.NewGuid() + ".db");
            // Shared mode lets both repositories open the same file at once; the other instance
            // reads the note store just inserted.
            using (var store = new LiteDbRespository(new LiteDbBuilder().WithFileName(path).IsSharedDB(true).WithInitialSize(64 * 1024)))
            using (var other = new LiteDbRespository(new LiteDbBuilder().WithFileName(path).IsSharedDB(true)))
            {
                Assert.True(store.Insert("notes", NewNote("shared", 1)));
                Assert.Equal("shared", Assert.Single(other.GetValues<Note>("notes")).Text);
            }
            // The file keeps the 64 KiB initial size requested.
            Assert.True(new FileInfo(path).Length >= 64 * 1024);

            using (var readOnly = new LiteDbRespository(new LiteDbBuilder().WithFileName(path).IsReadOnly()))
            {
                Assert.Single(readOnly.GetValues<Note>("notes"));
                // A read-only store reports false on insert instead of throwing.
                Assert.False(readOnly.Insert("notes", NewNote("refused", 2)));
            }
            using (var store = new LiteDbRespository(new LiteDbBuilder().WithFileName(path).WithUpgrade(true)))
            {
                Assert.Single(store.GetValues<Note>("notes"));
            }

            string securePath = path + ".secure";
            using (var store = new LiteDbRespository(new LiteDbBuilder().WithFileName(securePath).WithPassword("secret")))
            {
                Assert.True(store.Insert("notes", NewNote("secret", 1)));
            }
            // Opening the password file without a password throws.
            Assert.ThrowsAny<Exception>(() => new LiteDbRespository(new LiteDbBuilder().WithFileName(securePath)));
            using (var store = new LiteDbRespository(new LiteDbBuilder().WithFileName(securePath).WithPassword("secret")))
            {
                Assert.Equal("secret", Assert.Single(store.GetValues<Note>("notes")).Text);
            }
            File.Delete(path);
            File.Delete(securePath);
        }
    }
}
