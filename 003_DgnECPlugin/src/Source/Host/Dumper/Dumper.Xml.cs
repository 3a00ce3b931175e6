/*
 * Writes an XML dump of a DGN EC connection's schemas and of the ECInstances and relationships on
 * the elements of every model in its scope, wrapped in a DgnECDump root element. The dump goes
 * either straight to a file or to the console. The XML writer is also published in the static
 * s_xmlWriter only while the dump runs. Elements are read model by model through a model scan and
 * either dumped as they are met or, when sorting, collected first and written afterwards in sorted
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
{
    // The DumpXml overload that the others call.
    public sealed partial class Dumper
    {
        /// <summary>
        /// Writes an XML dump of the connection: the schemas, then, element by element of the models in the
        /// connection's scope, the ECInstances stored on the element and its relationships (as ECRelationship instances
        /// or as the stored ECX relationships). With sortInstances the instances are collected first and written sorted
        /// by the properties of sortByPropertyList (or by ECInstanceId). The dump goes to the output file (the
        /// standard output when none is given).
        /// </summary>
        internal static unsafe void DumpXml (RepositoryConnection connection, string outputFileName, bool dumpFullInputFileName, bool noPropertyEnablers, bool onlyECInstances,
                                             bool sortInstances, bool fullSchemas, ElementInfoLevel elementInfoLevel, RelationshipInfoLevel relationshipInfoLevel,
                                             string[] sortByPropertyList, bool serializeEmptyArrayProperties)
        {
            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
            if (null == dgnConnection)
                throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentException ("Not a DGN EC connection.", "connection"));

            // With no output file name the dump goes to the console's writer, which the finally
            // block leaves open; a named file is created or overwritten by the StreamWriter.
            TextWriter output = string.IsNullOrEmpty (outputFileName) ? Console.Out : new StreamWriter (outputFileName);
            XmlTextWriter writer = new XmlTextWriter (output);
            writer.Formatting = Formatting.Indented;
            // Published for the duration of the dump only: the finally block resets it to null
            // even when a step throws.
            s_xmlWriter = writer;
            try
            {
                writer.WriteStartElement ("DgnECDump");
                string fileName = Utils.GetFileName (dgnConnection.RootModel);
                // With dumpFullInputFileName false only the last path segment is written, so
                // C:\work\a.dgn becomes a.dgn.
                writer.WriteAttributeString ("File", dumpFullInputFileName ? fileName : Path.GetFileName (fileName));
                writer.WriteAttributeString ("Model", Utils.GetModelName (dgnConnection.RootModel));

                ECDumperScanHelper.DumpSchemas (connection, writer, outputFileName, fullSchemas);

                // The list exists only when sorting; it is handed to the scan helper, and after
                // the scan this same list is what GetSortedInstances orders.
                List<IECInstance> collected = sortInstances ? new List<IECInstance> () : null;
                // The helper is disposed only after the collected instances have been written, so
                // both the scan and the sorted dump run inside its scope.
                using (new ECDumperScanHelper (writer, collected, serializeEmptyArrayProperties))
                {
                    foreach (IntPtr model in dgnConnection.GetScopeModels ())
                    {
                        DgnModelRef* modelRef = (DgnModelRef*)model;
                        using (ModelScannerCriteria criteria = ModelScannerCriteria.CreateForDefaultCachingCriteria ())
                        {
                            // Each pass restricts fresh default caching criteria to a single scope
                            // model, so elements come model by model in the order GetScopeModels
                            // yields them.
                            global::Module1.mdlScanCriteria_setModel ((scanCriteria*)criteria.MdlScanCriteria.ToPointer (), modelRef);
                            ElementRefEnumerator elements = new ModelScanner ().StartScan (criteria);
                            while (elements.MoveNext ())
                            {
                                IElementRef* elementRef = (IElementRef*)elements.Current.ToPointer ();
                                // When sorting, each element is collected instead of written right
                                // away, and onlyECInstances is passed only on the unsorted path.
                                if (sortInstances)
                                    ECDumperScanHelper.ProcessElementForCollectingECInstancesAndRelationships (dgnConnection, elementRef, modelRef, relationshipInfoLevel);
                                else
                                    ECDumperScanHelper.ProcessElement (dgnConnection, elementRef, modelRef, onlyECInstances, elementInfoLevel, relationshipInfoLevel);
                            }
                        }
                    }

                    if (sortInstances)
                    {
                        // A null property list is passed as an empty array, so GetSortedInstances
                        // never receives null; the sorted instances are then written against the
                        // root model.
                        IList<IECInstance> sorted = GetSortedInstances (null == sortByPropertyList ? new string[0] : sortByPropertyList, collected);
                        ECDumperScanHelper.DumpCollectedInstancesAndRelationships (dgnConnection, sorted, dgnConnection.RootModel, elementInfoLevel, relationshipInfoLevel);
                    }
                }
                // Reached only when no step above threw, so only a complete dump gets its closing
                // tag and flush.
                writer.WriteEndElement ();
                writer.Flush ();
            }
            finally
            {
                s_xmlWriter = null;
                // Only a writer this method created is closed; the console's writer stays usable.
                if (output != Console.Out)
                    output.Close ();
            }
        }
    }
}
