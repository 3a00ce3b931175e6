namespace Bentley.DGNECPlugin
	{
	using System.Diagnostics;

	using Bentley.Collections;
	using Bentley.DGNECPlugin;
	using Bentley.ECObjects;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.Schema;
	using Bentley.Ustn;


	///--------------------------------------------------------------------------------------
	/// <summary>
    ///     Strongly typed container class for the arguments used to specify arguments
    ///     needed for operations that deal with a single EC relationship.
	/// </summary>
	///--------------------------------------------------------------------------------------
	public class RelationArgs : ElementArgs
		{
        /// <summary>
        /// The constructors fix everything about the related end. Only RelationshipName can change
        /// afterwards.
        /// </summary>
        private DirectedRelationship m_directedRelationship;
        /// <summary>
        /// Raw pointers are stored as given. Nothing here keeps the model or element alive, so a
        /// RelationArgs must not be used after they are freed.
        /// </summary>
        private unsafe DgnModelRef* m_relatedElementModel;
        private unsafe IElementRef* m_relatedElementRef;
        private string m_relatedLocalKey;
        /// <summary>
        /// Null unless the constructor that takes an IECRelationshipInstance was used.
        /// </summary>
        private IECRelationshipInstance m_relationshipInstance;
        /// <summary>
        /// An object handle rather than a string. AddECRelations sets it from relationNames for
        /// named relationships and leaves it null otherwise.
        /// </summary>
        private object m_relationshipName;

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This constructor creates a RelationArgs from the supplied arguments.
        /// </summary>
        /// <param name="source">The source element for the relationship.</param>
        /// <param name="directedRelationship">The directed relationship to use.</param>
        /// <param name="relatedElementModel">The related target model.</param>
        /// <param name="relatedElementRef">The related target element.</param>
        /// <param name="relatedLocalKey">The related target local key.</param>
        ///--------------------------------------------------------------------------------------
        public unsafe RelationArgs (ElementArgs source, DirectedRelationship directedRelationship, DgnModelRef* relatedElementModel, IElementRef* relatedElementRef, string relatedLocalKey) : base(source)
			{
			// base(source) supplies the source end's connection, model, element, local key and
			// extended parameters. Only the related end is set here.
			m_directedRelationship = directedRelationship;
			m_relatedElementModel = relatedElementModel;
			m_relatedElementRef = relatedElementRef;
			m_relatedLocalKey = relatedLocalKey;
			m_relationshipInstance = null;
            m_relationshipName = null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This constructor creates a RelationArgs from the supplied arguments.
        /// </summary>
        /// <param name="dgnConnection">DgnRepositoryConnection to use when accessing this element.</param>
        /// <param name="elementModel">ISupportSecuredModel in which the element resides.</param>
        /// <param name="elementRef">Reference to the element whose local key is being computed.</param>
        /// <param name="localKey">The local key to assume for this element.</param>
        /// <param name="directedRelationship">The directed relationship to use.</param>
        /// <param name="relatedElementModel">The related target model.</param>
        /// <param name="relatedElementRef">The related target element.</param>
        /// <param name="relatedLocalKey">The related target local key.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public unsafe RelationArgs (DgnRepositoryConnection dgnConnection,
										 DgnModelRef* elementModel,
										 IElementRef* elementRef,
										 string localKey,
										 DirectedRelationship directedRelationship,
										 DgnModelRef* relatedElementModel,
										 IElementRef* relatedElementRef,
										 string relatedLocalKey,
										 IExtendedParameters extendedParameters) : base(dgnConnection, elementModel, elementRef, localKey, extendedParameters)
			{
			// Same fields as the first constructor, with the source end given piece by piece. No
			// relationship instance is attached.
			m_directedRelationship = directedRelationship;
			m_relatedElementModel = relatedElementModel;
			m_relatedElementRef = relatedElementRef;
			m_relatedLocalKey = relatedLocalKey;
			m_relationshipInstance = null;
            m_relationshipName = null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This constructor creates a RelationArgs from the supplied arguments.
        /// </summary>
        /// <param name="dgnConnection">DgnRepositoryConnection to use when accessing this element.</param>
        /// <param name="elementModel">ISupportSecuredModel in which the element resides.</param>
        /// <param name="elementRef">Reference to the element whose local key is being computed.</param>
        /// <param name="localKey">The local key to assume for this element.</param>
        /// <param name="directedRelationship">The directed relationship to use.</param>
        /// <param name="relatedElementModel">The related target model.</param>
        /// <param name="relatedElementRef">The related target element.</param>
        /// <param name="relatedLocalKey">The related target local key.</param>
        /// <param name="relation">The EC relationship instance to use for this ElementArgs.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public unsafe RelationArgs (DgnRepositoryConnection dgnConnection,
										 DgnModelRef* elementModel,
										 IElementRef* elementRef,
										 string localKey,
										 DirectedRelationship directedRelationship,
										 DgnModelRef* relatedElementModel,
										 IElementRef* relatedElementRef,
										 string relatedLocalKey,
										 IECRelationshipInstance relation,
										 IExtendedParameters extendedParameters) : base(dgnConnection, elementModel, elementRef, localKey, extendedParameters)
			{
			m_directedRelationship = directedRelationship;
			m_relatedElementModel = relatedElementModel;
			m_relatedElementRef = relatedElementRef;
			m_relatedLocalKey = relatedLocalKey;
			// This is the only constructor that attaches a relationship instance.
			m_relationshipInstance = relation;
			m_relationshipName = null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property indicates the directed relationship to use with this
        ///     RelationArgs.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public DirectedRelationship Relationship
			{
            // DebuggerStepThrough makes the debugger step over these trivial getters instead of
            // into them.
            [DebuggerStepThrough()]
            get			        {return m_directedRelationship;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property indicates the relationshipInstance to use with this
        ///     RelationArgs.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public IECRelationshipInstance RelationshipInstance
			{
            [DebuggerStepThrough()]
            get			        {return m_relationshipInstance;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property indicates the target element model (if any).
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public unsafe DgnModelRef* RelatedElementModel
			{
            [DebuggerStepThrough()]
            get			        {return m_relatedElementModel;}
			}

       ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property indicates the target element.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public unsafe IElementRef* RelatedElementRef
			{
            [DebuggerStepThrough()]
            get			        {return m_relatedElementRef;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property indicates the target local key.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public string RelatedLocalKey
			{
            [DebuggerStepThrough()]
            get			        {return m_relatedLocalKey;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property gets or sets a relationship name handle.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public object RelationshipName
			{
            [DebuggerStepThrough()]
            get			        {return m_relationshipName;}
            // The only mutable member. This lets a name be assigned after construction, as
            // AddECRelations does for each target.
            set			        {m_relationshipName = value;}
			}

		} // RelationArgs 
	} // Bentley.DGNECPlugin
