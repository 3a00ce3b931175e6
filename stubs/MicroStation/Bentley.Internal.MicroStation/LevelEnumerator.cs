// Stand-in for Bentley.Internal.MicroStation.LevelEnumerator (MicroStation host API): walks the level table of the
// stand-in (see Settings): every level, in table order. The stand-in has no hidden or system levels, so the
// userOnly/visibleOnly filters let every level through.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class LevelEnumerator : IEnumerator<Level>
    {
        readonly ModelReference modelRef;
        readonly List<string> names;
        int index = -1;

        public LevelEnumerator(ModelReference modelRef, bool userOnly, bool visibleOnly)
        {
            this.modelRef = modelRef;
            names = Settings.LevelNames();
        }

        public Level Current => new Level(modelRef, (LevelID)(index + 1));
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < names.Count;
        public void Reset() => index = -1;
        void IDisposable.Dispose() { }
    }
}
