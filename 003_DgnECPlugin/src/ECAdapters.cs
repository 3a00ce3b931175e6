/*
 * Defines argument holders passed between parts of the DGN EC plugin. An operations context
 * carries a repository connection, load and write modifiers, operation lists, a batch controller,
 * comments and extended parameters. ElementArgs pairs a connection with native model and element
 * pointers, a local key and extended parameters, and InstanceArgs adds an EC instance on top of
 * that. Constructors set nearly all state, which is then exposed through properties; only the
 * operations list and the recursion flag have setters. A member-less marker attribute for classes
 * is also declared.
 */
using System;
using System.Collections.Generic;

using Bentley.ECSystem;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Operations;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.DGNECPlugin;
using System.Collections;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Built by one of two constructors that fill different lists. The first takes the main
    /// operation list and load modifiers and sets ProcessRelatedInstances to true. The second takes
    /// pre- and post-operation lists, leaves Operations null, defaults the load modifiers, and
    /// leaves ProcessRelatedInstances at false. Callers reading PreOperations, PostOperations or
    /// Operations must therefore expect null depending on which constructor was used.
    /// </summary>
    public class DgnECOperationsContext
        {
        DgnRepositoryConnection m_dgnConnection;
        Bentley.EC.Persistence.LoadModifiers m_loadModifiers;
        Bentley.EC.Persistence.WriteModifiers m_writeModifiers;
        IList<ECOperation> m_preOperations;
        IList<ECOperation> m_operations;
        IList<ECOperation> m_postOperations;
        BatchExecutionController<IECInstance> m_batchController;
        string m_comments;
        Bentley.Collections.IExtendedParameters m_extendedParameters;
        bool m_processRelatedInstances;
        /// <summary>
        /// Neither constructor assigns this, so it starts false; only the InRecursiveOperation
        /// setter changes it.
        /// </summary>
        bool m_inRecursiveOperation;
        internal DgnECOperationsContext (DgnRepositoryConnection repositoryConnection, Bentley.EC.Persistence.LoadModifiers loadModifiers, Bentley.EC.Persistence.WriteModifiers writeModifiers, IList<ECOperation> operations, BatchExecutionController<IECInstance> batchController, string comments, Bentley.Collections.IExtendedParameters extendedParameters)
            {
            m_dgnConnection = repositoryConnection;
            m_loadModifiers = loadModifiers;
            m_writeModifiers = writeModifiers;
            m_preOperations = null;
            m_operations = operations;
            m_postOperations = null;
            m_batchController = batchController;
            m_comments = comments;
            m_extendedParameters = extendedParameters;
            // Only this constructor enables related-instance processing; the pre/post constructor
            // keeps the field at its default false.
            m_processRelatedInstances = true;
            }
        internal DgnECOperationsContext (DgnRepositoryConnection repositoryConnection, Bentley.EC.Persistence.WriteModifiers writeModifiers, IList<ECOperation> preOperations, IList<ECOperation> postOperations, BatchExecutionController<IECInstance> batchController, string comments, Bentley.Collections.IExtendedParameters extendedParameters)
            {
            m_dgnConnection = repositoryConnection;
            // No load modifiers are supplied on this path, so LoadMods returns the type's default
            // value.
            m_loadModifiers = default (Bentley.EC.Persistence.LoadModifiers);
            m_writeModifiers = writeModifiers;
            m_preOperations = preOperations;
            // Stays null until a caller assigns Operations through its setter.
            m_operations = null;
            m_postOperations = postOperations;
            m_batchController = batchController;
            m_comments = comments;
            m_extendedParameters = extendedParameters;
            }
        public DgnRepositoryConnection DgnConnection { get { return m_dgnConnection; } }
        public Bentley.EC.Persistence.LoadModifiers LoadMods { get { return m_loadModifiers; } }
        public Bentley.EC.Persistence.WriteModifiers WriteMods { get { return m_writeModifiers; } }
        public IList<ECOperation> PreOperations { get { return m_preOperations; } }
        public IList<ECOperation> PostOperations { get { return m_postOperations; } }
        public IList<ECOperation> Operations { get { return m_operations; } set { m_operations = value; } }
        public BatchExecutionController<IECInstance> BatchController { get { return m_batchController; } }
        public Bentley.Collections.IExtendedParameters ExtendedParameters { get { return m_extendedParameters; } }
        public bool ProcessRelatedInstances { get { return m_processRelatedInstances; } }
        public bool InRecursiveOperation { get { return m_inRecursiveOperation; } set { m_inRecursiveOperation = value; } }
        public string Comments { get { return m_comments; } }
        }
    /// <summary>
    /// Holds raw native pointers to a model and an element without owning them, so they stay valid
    /// only as long as the native objects they point to.
    /// </summary>
    public class ElementArgs
        {
        DgnRepositoryConnection m_dgnConnection;
        unsafe Bentley.Ustn.DgnModelRef* m_elementModel;
        unsafe Bentley.IElementRef* m_elementRef;
        string m_localKey;
        Bentley.Collections.IExtendedParameters m_extendedParameters;
        /// <summary>
        /// Copies the pointer values rather than the native data, so the copy and the source refer
        /// to the same native model and element.
        /// </summary>
        public unsafe ElementArgs (ElementArgs source)
            {
            m_dgnConnection = source.m_dgnConnection;
            m_elementModel = source.m_elementModel;
            m_elementRef = source.m_elementRef;
            m_localKey = source.m_localKey;
            m_extendedParameters = source.m_extendedParameters;
            }
        public unsafe ElementArgs (DgnRepositoryConnection dgnConnection, Bentley.Ustn.DgnModelRef* elementModel, Bentley.IElementRef* elementRef, string localKey, Bentley.Collections.IExtendedParameters extendedParameters)
            {
            m_dgnConnection = dgnConnection;
            m_elementModel = elementModel;
            m_elementRef = elementRef;
            m_localKey = localKey;
            m_extendedParameters = extendedParameters;
            }
        public DgnRepositoryConnection DGNConnection { get { return m_dgnConnection; } }
        public unsafe Bentley.Ustn.DgnModelRef* ElementModel { get { return m_elementModel; } }
        public unsafe Bentley.IElementRef* ElementRef { get { return m_elementRef; } }
        public string LocalKey { get { return m_localKey; } }
        public Bentley.Collections.IExtendedParameters ExtendedParameters { get { return m_extendedParameters; } }
        }
    /// <summary>
    /// Forwards everything except the EC instance to the ElementArgs constructor and stores only
    /// the instance itself.
    /// </summary>
    public class InstanceArgs : ElementArgs
        {
        IECInstance m_ecInstance;
        public unsafe InstanceArgs (DgnRepositoryConnection dgnConnection, Bentley.Ustn.DgnModelRef* elementModel, Bentley.IElementRef* elementRef, string localKey, IECInstance ecInstance, Bentley.Collections.IExtendedParameters extendedParameters) : base (dgnConnection, elementModel, elementRef, localKey, extendedParameters)
            {
            m_ecInstance = ecInstance;
            }
        public IECInstance ECInstance { get { return m_ecInstance; } }
        }
    /// <summary>
    /// Applies only to classes, at most once per class, and is not inherited by derived classes;
    /// its presence is the only information it carries.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class InstanceOnLoadAttribute: Attribute{ }
    }
