// Stand-in for Bentley.Internal.MicroStation.ColorBookEntryEnumerator (MicroStation host API): enumerates the
// entries of a colour book; CurrentIndex may also be set directly.
using System;

namespace Bentley.Internal.MicroStation
{
    public class ColorBookEntryEnumerator : IDisposable
    {
        readonly ColorBook book;

        public ColorBookEntryEnumerator(ColorBook book) { this.book = book; }

        public int Count => book.Entries.Count;
        public int CurrentIndex { get; set; } = -1;
        public ColorBookEntry Current => CurrentIndex >= 0 && CurrentIndex < Count ? book.Entries[CurrentIndex] : null;

        public bool MoveNext() => ++CurrentIndex < Count;

        public void Dispose() { }
    }
}
