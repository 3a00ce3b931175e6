// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.SelectionSetElementProvider (MicroStation property pane):
// offers the elements of the selection set to a property pane. It implements 010's IElementListProvider, so it is
// built into 010's assembly (see 010_PropertyManager.csproj; the host stand-in's assembly can't see the part's interface).
using System;
using System.Collections;
using System.Collections.Generic;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation;
using Bentley.Properties;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class SelectionSetElementProvider : IElementListProvider
    {
        public SelectionSetElementProvider(AddIn addIn) { AddIn = addIn; }

        public AddIn AddIn { get; }

        public event ElementListChangedHandler ElementListChanged;

        /// <summary>The elements selected now.</summary>
        public ICollection GetElementList()
        {
            var elements = new List<Element>();
            var selection = new SelectionSet();
            while (selection.MoveNext())
                elements.Add(selection.Current);
            return elements;
        }

        /// <summary>Tells the panes that the selection changed.</summary>
        public void OnSelectionChanged() => ElementListChanged?.Invoke(this, EventArgs.Empty);
    }
}
