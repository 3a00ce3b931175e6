// Stand-in for Bentley.Internal.MicroStation.ColorBookEnumerator (MicroStation host API): enumerates the colour
// books (see ColorBook).
using System;
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class ColorBookEnumerator : IDisposable
    {
        readonly List<string> names = ColorBook.BookNames();

        public int Count => names.Count;
        public int CurrentIndex { get; set; } = -1;
        public ColorBook Current => CurrentIndex >= 0 && CurrentIndex < names.Count ? new ColorBook(names[CurrentIndex]) : null;

        public bool MoveNext() => ++CurrentIndex < names.Count;

        public void Dispose() { }
    }
}
