/*
 * Offers shortcut overloads that fill in default dump options, plus helpers that order EC
 * instances and relationship instances by string keys before they are written. Both sort helpers
 * group items in a SortedDictionary keyed by a string and then flatten the groups in key order, so
 * items with equal keys keep their input order. The design-file header pointer and XML writer are
 * static, so they are shared by every call on the class.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

using Bentley.ECSystem.Repository;
using Bentley.ECObjects.Standards;

namespace Bentley.DGNECPlugin
{
    public sealed partial class Dumper
    {
        internal static unsafe IElementRef* s_designFileHeader = null;

        internal static XmlTextWriter      s_xmlWriter;

        internal enum ElementInfoLevel
        {
            All = 0,
            TypeAndIDs,
            None,
        }

        internal enum RelationshipInfoLevel
        {
            ECX = 0,
            EC,
            None,
        }

        /// <summary>
        /// Passes fixed defaults for the remaining options: both extra flags false,
        /// ElementInfoLevel.All, RelationshipInfoLevel.ECX, a null argument and false.
        /// </summary>
        public static void DumpXml (RepositoryConnection connection, string outputFileName, bool dumpFullInputFileName, bool noPropertyEnablers, bool onlyECInstances)
        {
            DumpXml (connection, outputFileName, dumpFullInputFileName, noPropertyEnablers, onlyECInstances, false, false, ElementInfoLevel.All, RelationshipInfoLevel.ECX, null, false);
        }

        public static void DumpXml (RepositoryConnection connection, string outputFileName)
        {
            // Defaults dumpFullInputFileName to true and both other flags to false.
            DumpXml (connection, outputFileName, true, false, false);
        }

        public static void DumpXml (RepositoryConnection connection)
        {
            // Passes a null output file name on to the two-argument overload.
            DumpXml (connection, null);
        }

        #region XML Format Generation

        /// <summary>
        /// The constructor is private, so no instance can be created outside the class and its
        /// members are reached statically.
        /// </summary>
        private Dumper()
        {
        }

        #endregion

        #region *** Sort List ***
        /// <summary>
        /// Orders instances by the key from GetSortKeyForInstance; instances whose keys match form
        /// one group in their original relative order.
        /// </summary>
        private static IList<IECInstance> GetSortedInstances (string[] sortByPropertyList, IList<IECInstance> instanceList)
        {
            SortedDictionary<string, IList<IECInstance>> sortedDictionary = new SortedDictionary<string, IList<IECInstance>> ();
            IList<IECInstance> dictValue = null;
            foreach (IECInstance instance in instanceList)
            {
                string key  = GetSortKeyForInstance (instance, sortByPropertyList);
                dictValue = null;
                if (!sortedDictionary.TryGetValue (key, out dictValue))
                {
                    dictValue = new List<IECInstance> ();
                    sortedDictionary[key] = dictValue;
                }
                dictValue.Add (instance);
            }

            List<IECInstance> orderedList = new List<IECInstance> ();
            // SortedDictionary enumerates its keys in ascending comparer order, which is what puts
            // the groups in order.
            foreach (string myKey in sortedDictionary.Keys)
            {
                IList<IECInstance> myValue = sortedDictionary[myKey];
                orderedList.AddRange (myValue);
            }
            return orderedList;
        }

        /// <summary>
        /// Builds a string key for one instance from the listed property names, joining their
        /// values with dots.
        /// </summary>
        private static string GetSortKeyForInstance (IECInstance instance, string[] sortByPropertyList)
        {
            string sortKey;
            string returnValue = string.Empty;
            IECPropertyValue propValue = null;

            // A single entry matching -InstanceId, -DisplayLabel or -ClassName (ignoring case)
            // selects that attribute directly; with more entries these names are looked up as
            // ordinary properties.
            if (1 == sortByPropertyList.Length)
            {
                if (0 == string.Compare ("-InstanceId", sortByPropertyList[0], StringComparison.OrdinalIgnoreCase))
                {
                    return instance.InstanceId;
                }
                else if (0 == string.Compare ("-DisplayLabel", sortByPropertyList[0], StringComparison.OrdinalIgnoreCase))
                {
                    return InstanceLabel.Get (instance);
                }
                else if (0 == string.Compare ("-ClassName", sortByPropertyList[0], StringComparison.OrdinalIgnoreCase))
                {
                    return instance.ClassDefinition.Name;
                }
            }

            foreach (string propName in sortByPropertyList)
            {
                if (null != propName && 0 != propName.Length)
                {
                    propValue = null;
                    try
                    {
                        propValue = instance[propName];
                    }
                    catch (ECObjects.ECObjectsException.PropertyNotFound)
                    {
                        // Properties missing on this instance are skipped.
                        continue;
                    }
                    
                    // Null values and array values add nothing to the key.
                    if (null != propValue && !propValue.IsNull && !propValue.IsArray)
                    {
                        sortKey = propValue.StringValue;
                        if (null != sortKey && 0 != sortKey.Length)
                        {
                            // Strip off spaces and commas as sometimes that messes with sort.
                            sortKey = sortKey.Replace (' ', '-');
                            // For example, properties Name = "Wall A" and Size = "10,5" give the
                            // key "Wall-A.10-5".
                            sortKey = sortKey.Replace (',', '-');

                            if (0 == returnValue.Length)
                            {
                                returnValue = sortKey;
                            }
                            else
                            {
                                returnValue = returnValue + "." + sortKey;
                            }
                        }
                    }
                }
            }

            // An empty list or no usable values falls back to "zzz" plus the class name, so such
            // instances group by class and sort after keys beginning with letters earlier in the
            // alphabet.
            if (returnValue.Length == 0)
            {
                returnValue = "zzz" + instance.ClassDefinition.Name;
            }

            return returnValue;
        }

        /// <summary>
        /// Groups relationship instances by relationship class name only, so classes come out in
        /// name order and instances within a class keep collection order.
        /// </summary>
        internal static IList<IECRelationshipInstance> GetSortedRelationshipInstances (IECRelationshipInstanceCollection relationshipInstancesCollection)
        {
            SortedDictionary<string, IList<IECRelationshipInstance>> sortedDictionary = new SortedDictionary<string, IList<IECRelationshipInstance>> ();
            IList<IECRelationshipInstance> dictValue = null;
            foreach (IECRelationshipInstance instance in relationshipInstancesCollection)
            {
                string key = instance.ClassDefinition.Name;
                if (!sortedDictionary.TryGetValue (key, out dictValue))
                {
                    dictValue = new List<IECRelationshipInstance> ();
                    sortedDictionary[key] = dictValue;
                }
                dictValue.Add (instance);
            }

            List<IECRelationshipInstance> orderedList = new List<IECRelationshipInstance> ();
            foreach (IList<IECRelationshipInstance> myValue in sortedDictionary.Values)
            {
                orderedList.AddRange (myValue);
            }
            return orderedList;
        }
        #endregion
    }
}
