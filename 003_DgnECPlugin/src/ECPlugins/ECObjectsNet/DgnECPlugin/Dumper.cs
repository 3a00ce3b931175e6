/*
 * Writes the EC data of DGN elements as XML: the ECInstances, plus either their ECRelationships or
 * their ECX relationships. Output can be produced in two ways. ProcessElement loads and writes
 * each element's instances at once. ProcessElementForCollectingECInstancesAndRelationships only
 * loads instances into the helper's m_instanceList, and DumpCollectedInstancesAndRelationships
 * later writes that list one instance per element block, with sorted relationships. Every static
 * writer method reaches the XML writer through s_hSingleton, so a helper must be constructed
 * before any of them runs and disposed only after the last one. Failures are logged through s_log
 * and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;
using System.IO;
using System.Xml;

using Bentley.Collections;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Standards;
using Bentley.ECObjects.XML;
using Bentley.EC.Persistence;

using Bentley.Logging;
using Bentley.Geometry.Common;
using Bentley.Geometry;

using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.MicroStation.Interfaces;
using Bentley.MicroStation;
using Bentley.Windowing;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    #region Dumper

    partial class ECDumperScanHelper : IDisposable
        {
        #region logging

        /// <summary>
        /// One logger, named "DgnECPlugin.Dumper", shared by every static and instance member; Log
        /// exposes the same object.
        /// </summary>
        private static ILogger s_log = Bentley.ECSystem.Logging.LoggerManager.CreateLogger ("DgnECPlugin.Dumper");
        public static ILogger Log { get { return s_log; } }

        #endregion

        /// <summary>
        /// Loads all ECInstances attached to one element, with relationship instances, and writes
        /// them at once. The element block is opened before any instance is written and closed in
        /// the finally block. Returns 0 in every path.
        /// </summary>
        public static unsafe int ProcessElement (DgnRepositoryConnection connection, IElementRef* elementRef,
                                                       DgnModelRef* modelRef,
                                                       bool onlyECInstances,
                                                       Dumper.ElementInfoLevel elementInfoLevel,
                                                       Dumper.RelationshipInfoLevel relationshipInfoLevel)
            {
            // Stays null if LoadAllECInstances throws, which the count below treats as zero
            // instances.
            IList<IECInstance> instanceList = null;

            try
                {
                // Asks the loader to attach relationship instances to each loaded ECInstance.
                LoadModifiers loadModifiers = LoadModifiers.LoadRelationshipInstances;                

                ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
                instanceList = ECInstancePersistenceManager.LoadAllECInstances (connection,
                                                                                elementRef, modelRef, loadModifiers, 
                                                                                ExtendedParameters.Create());

                // Only the EC level needs the extra related-instance load; the ECX level reads
                // relationship data straight from the element later.
                if (Dumper.RelationshipInfoLevel.EC == relationshipInfoLevel)
                    {
                    LoadRelationshipsForInstanceList (connection, instanceList);
                    }
                }
            catch (Exception ex)
                {
                // The first argument names relationships only when they were loaded too, so at
                // level EC the message reads "loading ECInstances and ECRelationships".
                object[] args = new object[] { (Dumper.RelationshipInfoLevel.EC == relationshipInfoLevel ? " and ECRelationships" : ""),
                    GetElementInformation(elementRef), ex.ToString()};

                // The failure is only logged; processing continues with whatever instanceList
                // holds.
                s_log.error(string.Format(CultureInfo.CurrentCulture,
                    "Exception occurred while loading ECInstances{0} for DgnElement:\r\n{1}\r\nException: {2}",
                    args));
                }

            int instanceCount;

            // if it is NULL it means no instances were found.
            if (null != instanceList)
                instanceCount = instanceList.Count;
            else
                instanceCount = 0;

            // no instances on this element, just and get out, reporting a problem would only add noise
            if ((true == onlyECInstances) && (0 == instanceCount))
                return 0;

            // Paired with DumpElementEnd in the finally block below, so the element's output is
            // closed even when writing an instance or relationship throws.
            DumpElementStart (elementRef, modelRef, instanceCount, elementInfoLevel);

            try
                {
                try
                    {
                    // dump out any instances found
                    if ((instanceList.Count > 0) && (Dumper.ElementInfoLevel.None != elementInfoLevel))
                        {
                        // The "ECInstances" wrapper is written only when there is at least one
                        // instance and element info is requested; at level None the instances are
                        // written without a wrapper.
                        s_hSingleton.m_XmlTextWriter.WriteStartElement ("ECInstances");
                        }

                    foreach (IECInstance ecInstance in instanceList)
                        DumpECInstance (ecInstance, elementRef, elementInfoLevel);

                    if ((instanceList.Count > 0) && (Dumper.ElementInfoLevel.None != elementInfoLevel))
                        {
                        // Closes the wrapper under exactly the same condition that opened it,
                        // keeping start and end tags balanced.
                        s_hSingleton.m_XmlTextWriter.WriteEndElement ();
                        }

                    // Check to see if we should dump out ECRelationshipInstances
                    if (Dumper.RelationshipInfoLevel.EC == relationshipInfoLevel)
                        {
                        foreach (IECInstance ecInstance in instanceList)
                            {
                            // Holds the relationship instances attached during loading; an
                            // instance with none is skipped.
                            IECRelationshipInstanceCollection rels = ecInstance.GetRelationshipInstances();

                            if (null == rels)
                                continue;

                            foreach (IECRelationshipInstance ecRelationshipInstance in rels)
                                {
                                // The flag is 1 only at element level None, which makes
                                // DumpECRelationship leave out the instanceID, ElementID and
                                // ElementType attributes.
                                byte noElementInfo = (byte)((Dumper.ElementInfoLevel.None == elementInfoLevel) ? 1 : 0);

                                DumpECRelationship (connection, ecRelationshipInstance, noElementInfo != 0);
                                }
                            }
                        }
                    // Check to see if we should dump out ECX Relationships
                    else if(Dumper.RelationshipInfoLevel.ECX == relationshipInfoLevel)
                        {
                        // ECX relationships are written once per element, not once per instance.
                        DumpECXRelationship (elementRef, modelRef);
                        }
                    }
                catch (Exception ex)
                    {
                    // A failure part way through is logged; the finally block still closes the
                    // element.
                    object[] args = new object[] { GetElementInformation (elementRef), ex.ToString() };

                    s_log.error(string.Format(CultureInfo.CurrentCulture,
                        "Exception occurred while dumping DgnElement:\r\n {0}\r\nException: {1}",
                        args));
                    }
                }
            finally
                {
                DumpElementEnd (elementInfoLevel);
                }
            
            return 0; // keep processing until done
            }

        /// <summary>
        /// Writes nothing. It loads the element's instances, plus related instances at level EC,
        /// and appends them to the helper's m_instanceList for a later
        /// DumpCollectedInstancesAndRelationships call. m_instanceList is assigned only when the
        /// constructor received a non-null list, so such a list must be supplied before this runs.
        /// Returns 0 in every path.
        /// </summary>
        public static unsafe int ProcessElementForCollectingECInstancesAndRelationships (
                DgnRepositoryConnection connection,
                Bentley.IElementRef* elementRef,
                DgnModelRef* modelRef,
                Dumper.RelationshipInfoLevel relationshipInfoLevel)
            {
            try
                {
                LoadModifiers loadModifiers = LoadModifiers.LoadRelationshipInstances;

                ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
                // If this load throws, nothing is appended for the element.
                IList<IECInstance> instanceList = ECInstancePersistenceManager.LoadAllECInstances (connection, elementRef, modelRef, 
                                                                    loadModifiers, ExtendedParameters.Create());

                if (Dumper.RelationshipInfoLevel.EC == relationshipInfoLevel)
                    {
                    LoadRelationshipsForInstanceList (connection, instanceList);
                    }

                // Copy the found ECInstances into our holding collection.
                s_hSingleton.m_instanceList.AddRange (instanceList);
                }
            catch (Exception ex)
                {
                object[] args = new object[] { GetElementInformation (elementRef), ex.ToString() };

                s_log.error(string.Format(CultureInfo.CurrentCulture,
                    "Exception occurred while loading ECInstances for DgnElement:\r\n{0}\r\nException: {1}",
                    args));
                }

            return 0; // keep processing until done
            }

        /// <summary>
        /// Writes the collected instances, each in its own element block with a count of 1, even
        /// when several instances belong to the same element. The element ref is looked up from the
        /// instance id. elementStarted makes the finally block close a block only if
        /// DumpElementStart returned, so a failed lookup or start never emits an unmatched end tag.
        /// </summary>
        public static unsafe void DumpCollectedInstancesAndRelationships (DgnRepositoryConnection connection,
                                                                          IList <IECInstance> instanceList,
                                                                          DgnModelRef* modelRef,
                                                                          Dumper.ElementInfoLevel elementInfoLevel,
                                                                          Dumper.RelationshipInfoLevel relationshipInfoLevel)
            {
            // Declared outside the loop and reassigned for every instance.
            IECRelationshipInstanceCollection unsortedRelationshipsCollection = null;
            IList<IECRelationshipInstance> sortedRelationshipsList = null;

            foreach (IECInstance ecInstance in instanceList)
                {
                IElementRef* elementRef = null;
                bool elementStarted = false;
                try
                    {
                    elementRef = null;
                    Utils.TryGetElementRef (connection, ecInstance.InstanceId, out elementRef);

                    DumpElementStart (elementRef, modelRef, 1, elementInfoLevel);
                    // Set only after DumpElementStart has returned, so the finally block never
                    // closes a block that was not opened.
                    elementStarted = true;

                    DumpECInstance (ecInstance, elementRef, elementInfoLevel);

                    if (Dumper.RelationshipInfoLevel.EC == relationshipInfoLevel)
                        {
                        unsortedRelationshipsCollection = ecInstance.GetRelationshipInstances();

                        // This continue still runs the finally block, so the element block is
                        // closed for an instance without relationships.
                        if (null == unsortedRelationshipsCollection)
                            continue;

                        // Unlike ProcessElement, relationships are written in the order returned
                        // by Dumper.GetSortedRelationshipInstances rather than in collection
                        // order.
                        sortedRelationshipsList = Dumper.GetSortedRelationshipInstances (unsortedRelationshipsCollection);

                        foreach (IECRelationshipInstance aEachUnsortedRelationshipInstance in sortedRelationshipsList)
                            {
                            byte noElementInfo = (byte)((Dumper.ElementInfoLevel.None == elementInfoLevel) ? 1 : 0);
                            
                            DumpECRelationship (connection, aEachUnsortedRelationshipInstance, noElementInfo != 0);
                            }
                        }
                    else if (Dumper.RelationshipInfoLevel.ECX == relationshipInfoLevel)
                        {
                        // Check to see if we should dump out ECX Relationships
                        DumpECXRelationship (elementRef, modelRef);
                        }
                    }
                catch (Exception ex)
                    {
                    // The instance id is logged as well, because several collected instances may
                    // share the same element.
                    object[] args = new object[] { ecInstance.InstanceId, GetElementInformation (elementRef), ex.ToString() };

                    s_log.error(string.Format(CultureInfo.CurrentCulture,
                        "Exception occurred while Dumping <ECInstance>:{0} and its ECRelationships for DgnElement:\r\n{1}\r\nException: {2}",
                        args));
                    }
                finally
                    {
                    if (elementStarted)
                        DumpElementEnd (elementInfoLevel);
                    }
                }
            }

        /// <summary>
        /// Writes an XML comment listing every schema active in the connection, sorted with
        /// Array.Sort. When fullSchemas is true, it also serializes each schema it can locate to
        /// its own file next to outputFileName. It does not use s_hSingleton, so it can run without
        /// a helper.
        /// </summary>
        public static void DumpSchemas (RepositoryConnection connection, XmlTextWriter xmlTextWriter, string outputFileName, bool fullSchemas)
            {
            xmlTextWriter.WriteComment ("Schemas active in the RepositoryConnection:");

            // List of schemas
            string[] schemaFullNames = PersistenceServiceFactory.GetService().GetSchemaFullNames (connection);

            // Sort
            Array.Sort (schemaFullNames);

            // Get the connection's SchemaContext
            object context = PersistenceServiceFactory.GetService().GetSchemaContext (connection);

            // Every name is listed as a comment, whether or not its schema can later be located.
            for (int i = 0; i < schemaFullNames.Length; i++)
                {
                string schemaString = schemaFullNames[i];
                xmlTextWriter.WriteComment ("    " + schemaString);

                // If we're serializing full schemas, get and serialize it to a file beside the main Dump file
                if (fullSchemas)
                    {
                    // Only an exact name match is accepted; a schema that is not found is listed
                    // but gets no file.
                    IECSchema schema = ECObjects.ECObjects.LocateSchema (schemaString, SchemaMatchType.Exact, null, context);
                    if (null != schema)
                        {
                        // The file name is the schema full name plus ".ecschema.xml", so for
                        // output "out/dump.xml" and schema "Foo.01.00" it becomes
                        // "out/Foo.01.00.ecschema.xml".
                        string schemaFileName = Path.Combine(Path.GetDirectoryName (outputFileName), schemaString + ".ecschema.xml");
                        // With a null encoding, XmlTextWriter writes UTF-8.
                        XmlTextWriter xmlSchemaWriter = new XmlTextWriter (schemaFileName, null);
                        ECSchemaXmlWriter schemaWriter = new ECSchemaXmlWriter();
                        schemaWriter.Serialize (xmlSchemaWriter, schema);
                        // Each schema file is flushed and closed before the next schema is
                        // processed.
                        xmlSchemaWriter.Flush();
                        xmlSchemaWriter.Close();
                        }
                    }
                }
            }

        /// <summary>
        /// Stores the caller's XML writer and creates one instance serializer. It then registers
        /// itself as s_hSingleton; a later construction replaces the previous helper for all static
        /// methods, so only one dump can run at a time.
        /// </summary>
        public ECDumperScanHelper (XmlTextWriter xmlTextWriter, List <IECInstance> instanceList, bool serializeEmptyArrayProperties)
            {
            m_XmlTextWriter = xmlTextWriter;

            m_ecInstanceXmlWriter = new ECInstanceXmlWriter ();
            // When null is passed, m_instanceList keeps its default and the collecting scan has no
            // list to fill.
            if (null != instanceList)
                m_instanceList = instanceList;

            // set a global this dumper object can always use to get to all member variables
            s_hSingleton = this;

            // The default ECObjects schema XML serializer does not serialize EmptyProperties
            // set this value to true to override that behavior
            s_hSingleton.m_ecInstanceXmlWriter.SerializeEmptyArrayProperties = serializeEmptyArrayProperties;
            }

        /// <summary>
        /// Only clears the shared static; static writer calls made after this have no helper to
        /// reach. The XmlTextWriter is not closed here, because the caller who passed it in still
        /// owns it.
        /// </summary>
        protected virtual void Dispose (bool disposing)
            {
            if (disposing)
                {
                // release any "managed" variables
                s_hSingleton = null;
                }
            }

        /// <summary>
        /// Standard dispose pattern: release, then skip finalization.
        /// </summary>
        public void Dispose ()
            {
            Dispose (true /* disposing */);
            // Tell the CLR not to bother to call finalize, we have already been cleaned up
            GC.SuppressFinalize (this);
            }

        /// <summary>
        /// Builds the element description used in every log message: its type, file position and
        /// element id, read through MdlElementRefInterop.
        /// </summary>
        private static unsafe string GetElementInformation(IElementRef* elementRef)
            {
            object[] args = new object[] { MdlElementRefInterop.elementRef_getElemType (elementRef),
                            MdlElementRefInterop.elementRef_getFilePos (elementRef),
                            MdlElementRefInterop.elementRef_getElemID (elementRef)};

            return string.Format(CultureInfo.CurrentCulture, "Type={0}, File Position={1}, Element Id={2}", args);
            }

        #region LoadRelationshipsForInstanceList

        /// <summary>
        /// Runs a related-instance load from the database for each instance in turn, with
        /// LoadRelationshipInstances and a new empty dictionary for every call.
        /// </summary>
        private static void LoadRelationshipsForInstanceList (DgnRepositoryConnection dgnConnection, IList <IECInstance> instancesList)
            {
            foreach (IECInstance ecInstance in instancesList)
                {
                DgnECRepository dgnRepository = dgnConnection.DgnECRepository;
                DgnECRepository.LoadSelectedRelatedInstancesForSelectAllFromDatabase (dgnConnection.ECConnection, 
                                                                                        ecInstance, null, LoadModifiers.LoadRelationshipInstances, 
                                                                                        new Dictionary<string, IECInstance>(), null, null);
                }
            }

        #endregion

        #region DumpElementEnd


        /// <summary>
        /// Closes the current XML element unless element info is None, matching the level-dependent
        /// start written for each element.
        /// </summary>
        private static void DumpElementEnd (Dumper.ElementInfoLevel elementInfoLevel)
            {
            if (Dumper.ElementInfoLevel.None != elementInfoLevel)
                s_hSingleton.m_XmlTextWriter.WriteEndElement ();
            }

        #endregion

        #region DumpECInstance

        /// <summary>
        /// Serializes one instance through the shared instance writer into the shared XML writer.
        /// At level None the InstanceId is blanked for the duration of serialization and then put
        /// back. A failure is logged, not rethrown.
        /// </summary>
        private static unsafe void DumpECInstance (IECInstance ecInstance,
                                                   IElementRef* elementRef,
                                                   Dumper.ElementInfoLevel elementInfoLevel)
            {
            // Declared outside the try so the original id stays available for restoring after
            // serialization.
            string sourceRoleInstanceId = null;
            Exception exception = null;

            try
                {
                // Since we are taking ownership of the Instance, store the Instance's InstanceId for later.
                sourceRoleInstanceId = ecInstance.InstanceId;

                if (Dumper.ElementInfoLevel.None == elementInfoLevel)
                    {
                    // Clear the InstanceId to prevent the serializer from writing xsi:noNamespaceSchemaLocation
                    ecInstance.InstanceId = string.Empty;
                    }
                    
                s_hSingleton.m_ecInstanceXmlWriter.Serialize (s_hSingleton.m_XmlTextWriter, ecInstance);

                // Restore it after we are finished serializing.
                ecInstance.InstanceId = sourceRoleInstanceId;
                }
            catch (Exception ex)
                {
                exception = ex;
                object[] args = new object[] { ecInstance.InstanceId, GetElementInformation (elementRef), exception.ToString() };
                
                s_log.error(string.Format(CultureInfo.CurrentCulture,
                    "Exception occurred while dumping <ECInstance>:{0} for DgnElement:\r\n{1}\r\nException: {2}",
                    args));
                }
            }

        #endregion

        #region DumpECXRelationship
        /// <summary>
        /// Hands the element and the shared XML writer to ECXRelationshipsManager, which writes any
        /// ECX relationship data found on the element.
        /// </summary>
        private static unsafe void DumpECXRelationship(IElementRef* elementRef, DgnModelRef* modelRef)
            {
            // Call ECX Relationship code to dump relationships out on an element.  Will do nothing if no relationship data is there.
            ECXRelationshipsManager.DumpECRelationships (elementRef,
                modelRef,
                s_hSingleton.m_XmlTextWriter);
            }
        #endregion

        #region DumpECRelationshioInstance

        /// <summary>
        /// Writes one relationship as an ECRelationship element holding a Source element and a
        /// Target element. Each of these gets a Class and a DisplayLabel attribute. When
        /// noElementInfo is false, each also gets an instanceID and, if the element can be found,
        /// ElementID and ElementType. The three WriteEndElement calls close Source, Target and
        /// ECRelationship, in that order.
        /// </summary>
        static unsafe void DumpECRelationship(DgnRepositoryConnection dgnRepositoryConnection, IECRelationshipInstance ecRelationshipInstance, bool noElementInfo)
            {
            // write out an ECRelationship start tag
            s_hSingleton.m_XmlTextWriter.WriteStartElement ("ECRelationship");

            
            // Records the relationship's class name, not the names of its endpoint classes.
            s_hSingleton.m_XmlTextWriter.WriteAttributeString ("RelationshipClass", ecRelationshipInstance.ClassDefinition.Name);

            // write out a Source tag
            s_hSingleton.m_XmlTextWriter.WriteStartElement ("Source");
            s_hSingleton.m_XmlTextWriter.WriteAttributeString ("Class", ecRelationshipInstance.Source.ClassDefinition.Name);
            s_hSingleton.m_XmlTextWriter.WriteAttributeString ("DisplayLabel", InstanceLabel.Get(ecRelationshipInstance.Source));

            if (!noElementInfo)
                {
                // get the elementRef from the source and dump out the element info
                s_hSingleton.m_XmlTextWriter.WriteAttributeString ("instanceID", ecRelationshipInstance.Source.InstanceId);
                
                // Starts at zero; only a non-zero ref after the lookup adds the ElementID and
                // ElementType attributes.
                IElementRef* elementRef = (IElementRef*)0;
                Utils.TryGetElementRef (dgnRepositoryConnection, ecRelationshipInstance.Source.InstanceId, out elementRef);
                if ((IElementRef*)0 != elementRef)
                    {
                    // This is the source element ID
                    ulong sourceElementId = MdlElementRefInterop.elementRef_getElemID (elementRef);
                    // The number is formatted with the current culture, as the log messages are.
                    s_hSingleton.m_XmlTextWriter.WriteAttributeString ("ElementID", sourceElementId.ToString(CultureInfo.CurrentCulture));

                    // This is the source element type
                    int sourceElementType = MdlElementRefInterop.elementRef_getElemType (elementRef);
                    s_hSingleton.m_XmlTextWriter.WriteAttributeString ("ElementType", sourceElementType.ToString(CultureInfo.CurrentCulture));
                    }
                }
            // write the Source end tag
            s_hSingleton.m_XmlTextWriter.WriteEndElement ();

            s_hSingleton.m_XmlTextWriter.WriteStartElement ("Target");
            s_hSingleton.m_XmlTextWriter.WriteAttributeString ("Class", ecRelationshipInstance.Target.ClassDefinition.Name);
            s_hSingleton.m_XmlTextWriter.WriteAttributeString ("DisplayLabel", InstanceLabel.Get(ecRelationshipInstance.Target));

            if (!noElementInfo)
                {
                s_hSingleton.m_XmlTextWriter.WriteAttributeString ("instanceID", ecRelationshipInstance.Target.InstanceId);
                // Same lookup as for the source; the target element's attributes are written only
                // when a ref is found.
                IElementRef* elementRef = (IElementRef*)0;
                Utils.TryGetElementRef (dgnRepositoryConnection, ecRelationshipInstance.Target.InstanceId, out elementRef);
                if ((IElementRef*)0 != elementRef)
                    {
                    ulong targetElementId = MdlElementRefInterop.elementRef_getElemID (elementRef);
                    s_hSingleton.m_XmlTextWriter.WriteAttributeString ("ElementID", targetElementId.ToString(CultureInfo.CurrentCulture));
                    int targetElementType = MdlElementRefInterop.elementRef_getElemType (elementRef);
                    s_hSingleton.m_XmlTextWriter.WriteAttributeString ("ElementType", targetElementType.ToString(CultureInfo.CurrentCulture));
                    }
                }

            // write the Target end tag
            s_hSingleton.m_XmlTextWriter.WriteEndElement ();

            // Write the end tag for the ECRelationship
            s_hSingleton.m_XmlTextWriter.WriteEndElement ();
            }
        #endregion

        // private members shared among all the helper methods
        protected static ECDumperScanHelper s_hSingleton = null;
        /// <summary>
        /// The caller's writer; every element, wrapper and relationship tag is written here.
        /// </summary>
        protected XmlTextWriter m_XmlTextWriter;
        /// <summary>
        /// Created once per helper; its SerializeEmptyArrayProperties setting comes from the
        /// constructor argument.
        /// </summary>
        protected readonly ECInstanceXmlWriter m_ecInstanceXmlWriter;
        /// <summary>
        /// Public so the caller can read the instances gathered by the collecting scan and pass
        /// them to DumpCollectedInstancesAndRelationships.
        /// </summary>
        public List<IECInstance> m_instanceList;
        }

    #endregion
    }
