/*
 * Lets a source hand out its current element collection and announce through ElementListChanged
 * that the collection has changed.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Bentley.Properties
{
    public delegate void ElementListChangedHandler (object sender, EventArgs args);

    public interface IElementListProvider
    {
        ICollection GetElementList ();
        event ElementListChangedHandler ElementListChanged;
    }
}
