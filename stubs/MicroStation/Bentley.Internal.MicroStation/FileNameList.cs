// Stand-in for Bentley.Internal.MicroStation.FileNameList (MicroStation host API): a list of file names, loaded from a
// configuration variable that names files separated by ';' (the design-file stand-in's "config NAME = VALUE").
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Internal.MicroStation.Interop;

namespace Bentley.Internal.MicroStation
{
    public class FileNameList : List<FileName>
    {
        /// <summary>Adds the files the variable names; with expand, $(NAME) references in it are expanded first.</summary>
        public void LoadUsingCfgVariable(string cfgVar, bool expand)
        {
            var value = expand ? MdlConfigVar.GetExpandedConfigVar(cfgVar)
                : (HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(cfgVar, out var raw) ? raw : null);
            if (string.IsNullOrEmpty(value)) return;
            foreach (var name in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                Add(new FileName(name.Trim()));
        }

        /// <summary>Removes the files the variable names.</summary>
        public void RemoveFromListUsingCfgVariable(string cfgVar, bool expand)
        {
            var names = new FileNameList();
            names.LoadUsingCfgVariable(cfgVar, expand);
            RemoveAll(f => names.Any(n => string.Equals(n.FullName, f.FullName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Sorts the files by full name (case ignored), ascending or descending.</summary>
        public void Sort(bool ascending)
        {
            Sort((a, b) => (ascending ? 1 : -1) * string.Compare(a.FullName, b.FullName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The entry with that full name, or null.</summary>
        public FileName FindByName(string name) =>
            this.FirstOrDefault(f => string.Equals(f.FullName, name, StringComparison.OrdinalIgnoreCase));
    }
}
