/*
 * Lookup tables for auto-fitting names. ClassNameLibrary maps between class names and display
 * names for a component type and shape, and FlangeLibrary finds the flange whose end preps include
 * a given one. JointLibrary keys joint entries by name and collects those whose end preps fit a
 * pair. Entry lists are filled by callers through their properties after construction. The class
 * and flange lookups scan in insertion order and return the first match or null. Disposing a
 * library disposes its entries and nulls its store, after which Add and the lookups throw.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Pairs a flange name with the end preps it fits. The list starts empty, and callers fill it
    /// through EndPreps, before or after adding the entry to a FlangeLibrary.
    /// </summary>
    internal class FlangeEntry : IDisposable
    {
        private string _name;
        private List<string> _endPreps;

        /// <summary>
        /// Creates a name and endref entry for auto fitting insert
        /// </summary>
        /// <param name="name"></param>
        // For speed sake no endps are created here.
        public FlangeEntry(string name)
        {
            _name = name;
            _endPreps = new List<string>();
        }

        /// <summary>
        /// destructor
        /// </summary>
        private void DoDestruct()
        {
            if (null != _endPreps)
            {
                foreach (string str in _endPreps)
                {
                    if (null != str)
                    {}
                }
                _endPreps.Clear();
                if (null != _endPreps as IDisposable)
                    (_endPreps as IDisposable).Dispose();
                // After this, EndPreps returns null, so an entry must not be disposed while a
                // FlangeLibrary still searches it.
                _endPreps = null;
            }
        }
        public string Name
        {
            get { return _name; }
        }

        public List<string> EndPreps
        {
            get { return _endPreps; }
        }

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }
    /// <summary>
    /// Declared without an access modifier, so it is internal like the other types here. It holds
    /// one row linking a class name to a display name for a component type and shape.
    /// </summary>
    class ClassEntry : IDisposable
    {
        #region MEMBERS
        private string _name;
        private string _displayname;
        private string _shape;
        private string _componentType;

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Class Entry constructor; 
        /// stores the Physical Component class name, the displayname.
        /// </summary>
        /// <param name="name">Physical component class name </param>
        /// <param name="displayname">displayed component name</param>
        public ClassEntry(string componentType, string shape, string name, string displayname)
        {
            // The four strings are stored as given and none is checked; a null value only matches
            // a null lookup argument.
            _name = name;
            _displayname = displayname;
            _shape = shape;
            _componentType = componentType;
        }
        #endregion

        #region DESTRUCTORS
        /// <summary>
        /// There is nothing to release, since the entry holds only strings, so every property stays
        /// readable after Dispose.
        /// </summary>
        private void DoDestruct()
        {
        }

        #endregion
        #region PROPERTIES
        public string Name
        {
            get { return _name; }
        }
        public string DisplayName
        {
            get { return _displayname; }
        }
        public string Shape
        {
            get { return _shape; }
        }
        public string ComponentType
        {
            get { return _componentType; }
        }

        #endregion

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    /// <summary>
    /// Describes a joint by name, the end preps allowed on its first and second side, and a list of
    /// matching property names. All three lists start empty and are filled by callers through the
    /// properties.
    /// </summary>
    internal class JointEntry : IDisposable
    {
        private List<string> _matchingProperties;
        private List<string> _firstEndPreps;
        private List<string> _secondEndPreps;
        private string _name;

        public JointEntry(string name)
        {
            _name = name;
            _firstEndPreps = new List<string>();
            _secondEndPreps = new List<string>();
            _matchingProperties = new List<string>();
        }

        /// <summary>
        /// destructor
        /// </summary>
        private void DoDestruct()
        {
            // NOTE: This is a modified way of clearing the lists. Sometimes, the foreach can fail if the underlying data 
            // structure is cleared quickly.
            if (null != _firstEndPreps)
            {
                // Each list is set to null after clearing, so a disposed entry returns null from
                // its list properties and GetMatchingJoints would throw on it. Dispose entries
                // only through or after their library.
                _firstEndPreps.Clear();
                if (null != _firstEndPreps as IDisposable)
                    (_firstEndPreps as IDisposable).Dispose();
                _firstEndPreps = null;
            }
            if (null != _secondEndPreps)
            {
                _secondEndPreps.Clear();
                if (null != _secondEndPreps as IDisposable)
                    (_secondEndPreps as IDisposable).Dispose();
                _secondEndPreps = null;
            }
            if (null != _matchingProperties)
            {
                _matchingProperties.Clear();
                if (null != _matchingProperties as IDisposable)
                    (_matchingProperties as IDisposable).Dispose();
                _matchingProperties = null;
            }

        }
        #region PROPERTIES
        public string Name
        {
            get { return _name; }
        }

        public List<string> FirstEndPreps
        {
            get { return _firstEndPreps; }
        }
        public List<string> SecondEndPreps
        {
            get { return _secondEndPreps; }
        }
        public List<string> MatchingProperties
        {
            get { return _matchingProperties; }
        }

        #endregion

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }
    /// <summary>
    /// A collection of ClassEntries.
    /// </summary>
    internal class ClassNameLibrary : IDisposable
    {
        /// <summary>
        /// Kept in insertion order, which decides which entry wins when several match the same
        /// lookup.
        /// </summary>
        private List<ClassEntry> _classes;

        public ClassNameLibrary()
        {
            _classes = new List<ClassEntry>();
        }

        /// <summary>
        /// destructor
        /// </summary>
        private void DoDestruct()
        {
            // Each entry is disposed, then the list is nulled, so Add and the lookups throw and
            // Classes returns null after Dispose.
            if (null != _classes)
            {
                foreach (ClassEntry entry in _classes)
                {
                    if (null != entry)
                        entry.Dispose();
                }
                _classes.Clear();
                if (null != _classes as IDisposable)
                    (_classes as IDisposable).Dispose();
                _classes = null;
            }
        }
        public List<ClassEntry> Classes
        {
            get { return _classes; }
        }

        /// <summary>
        /// There is no duplicate check, so the same triple can be added twice and the lookups only
        /// ever return the first one.
        /// </summary>
        public void Add(ClassEntry classEntry)
        {
            _classes.Add(classEntry);
        }

        /// <summary>
        /// Retrieve the MechC class name from class library
        /// </summary>
        /// <param name="displayName">The displayed component name</param>
        /// <returns>MechC class name</returns> 
        public string GetClassName(string compCategory, string shape, string displayName)
        {
            // Linear scan with case-sensitive string equality on all three keys. For example, with
            // (Duct, Round, A, Elbow) added before (Duct, Round, B, Elbow), GetClassName("Duct",
            // "Round", "Elbow") returns A. Returns null when no entry matches.
            foreach (ClassEntry entry in _classes)
            {
                if (entry.DisplayName == displayName && entry.ComponentType == compCategory && entry.Shape == shape)
                {
                    return entry.Name;
                }
            }
            return null;
        }
        /// <summary>
        /// Retrieve the displayed component name from class library
        /// </summary>
        /// <param name="className">The componentClass name from spec - MechC class Name </param>
        /// <returns>Displayed Component Name</returns> 
        public string GetDisplayName(string compCategory, string shape, string className)
        {
            // Inverse of GetClassName: the same scan keyed on the class name instead, returning
            // the display name of the first match, or null.
            foreach (ClassEntry entry in _classes)
            {
                if (entry.Name == className && entry.ComponentType == compCategory && entry.Shape == shape)
                {
                    return entry.DisplayName;
                }
            }
            return null;
        }

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
    /// <summary>
    /// A collection of FlangeEntries.
    /// </summary>
    internal class FlangeLibrary : IDisposable
    {
        /// <summary>
        /// Searched in insertion order, so when two flanges list the same end prep the one added
        /// first is returned.
        /// </summary>
        private List<FlangeEntry> _flanges;

        public FlangeLibrary()
        {
            _flanges = new List<FlangeEntry>();
        }

        /// <summary>
        /// destructor
        /// </summary>
        private void DoDestruct()
        {
            // Each flange entry is disposed and then the list is nulled, so Add and GetFlangeName
            // throw afterwards.
            if (null != _flanges)
            {
                foreach (FlangeEntry entry in _flanges)
                {
                    if (null != entry)
                        entry.Dispose();
                }
                _flanges.Clear();
                if (null != _flanges as IDisposable)
                    (_flanges as IDisposable).Dispose();
                _flanges = null;
            }
        }
        /// <summary>
        /// The library keeps the same object, so end preps added to the entry after this call are
        /// still found.
        /// </summary>
        public void Add(FlangeEntry flangeEntry)
        {
            _flanges.Add(flangeEntry);
        }

        /// <summary>
        /// Retrieve the flange name for an Endp 
        /// </summary>
        /// <param name="endPrep">The endp to query for</param>
        /// <returns>The flange name</returns> 
        public string GetFlangeName(string endPrep)
        {
            // Checks every end prep of each entry in turn with case-sensitive equality. The first
            // hit ends the search, and null means no flange lists that end prep.
            foreach (FlangeEntry entry in _flanges)
            {
                foreach (string endp in entry.EndPreps)
                {
                    if (endPrep == endp)
                    {
                        return entry.Name;
                    }
                }
            }
            return null;
        }

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    /// <summary>
    /// A collection of JointEntries.
    /// </summary>
    internal class JointLibrary : IDisposable
    {
        /// <summary>
        /// Keyed by joint name, so names are unique and the enumeration order does not follow the
        /// order of Add.
        /// </summary>
        Hashtable _jointLibrary;

        public JointLibrary()
        {
            _jointLibrary = new Hashtable();
        }

        /// <summary>
        /// destructor
        /// </summary>
        private void DoDestruct()
        {
            if (null != _jointLibrary)
            {
                // Entries are disposed before the table is cleared, and the as-cast skips any
                // value that is not a JointEntry.
                foreach (System.Collections.DictionaryEntry entry in _jointLibrary)
                {
                    JointEntry jentry = entry.Value as JointEntry;
                    if (null != jentry)
                        jentry.Dispose();
                }
                _jointLibrary.Clear();
                if (null != _jointLibrary as IDisposable)
                    (_jointLibrary as IDisposable).Dispose();
                _jointLibrary = null;
            }
        }
        /// <summary>
        /// The returned bool is marshalled as one byte. True means the entry was stored; false
        /// means an entry with that name already exists and is kept unchanged. A null name throws,
        /// since Hashtable rejects null keys.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Add(JointEntry jointEntry)
        {
            bool added = false;
            if (!_jointLibrary.Contains(jointEntry.Name))
            {
                _jointLibrary.Add(jointEntry.Name, jointEntry);
                added = true;
            }
            return added;
        }

        /// <summary>
        /// Collects every joint, not just the first, that fits the two end preps in either order,
        /// and an empty second end prep matches on the first side only. For a joint with
        /// FirstEndPreps {A} and SecondEndPreps {B}: (A, B) matches, (B, A) matches through the
        /// reversed test, (A, "") matches and (B, "") does not. Each joint is added once even when
        /// several tests hold, and the result is an empty list rather than null when none fit.
        /// </summary>
        public List<JointEntry> GetMatchingJoints(string endPrepOne, string endPrepTwo)
        {
            List<JointEntry> foundList = new List<JointEntry>();
            foreach (System.Collections.DictionaryEntry entry in _jointLibrary)
            {
                JointEntry jentry = entry.Value as JointEntry;
                if (null != jentry)
                {
                    if ((jentry.FirstEndPreps.Contains(endPrepOne) && jentry.SecondEndPreps.Contains(endPrepTwo)) ||
                        (endPrepTwo == "" && jentry.FirstEndPreps.Contains(endPrepOne))||
                        (jentry.FirstEndPreps.Contains(endPrepTwo) && jentry.SecondEndPreps.Contains(endPrepOne)))
                        foundList.Add(jentry);
                }
            }
            return foundList;
        }
        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
                // Unmanaged memory would be released here, but there aren't any.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
