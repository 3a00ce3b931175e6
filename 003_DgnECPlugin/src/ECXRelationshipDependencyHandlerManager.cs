namespace Bentley.DGNECPlugin
	{
	using System;
	using System.Collections.Generic;
    using System.Globalization;
	using System.Runtime.InteropServices;

	using Bentley.DGNECPlugin;
	using Bentley.ECObjects;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.Schema;
	using Bentley.ECSystem;
	using Bentley.EC.Persistence.Query;
	using Bentley.Ustn.Element;

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Manager for handling DependencyHandlers for IECRelationshipClasses.
	/// </summary>
	///---------------------------------------------------------------------------------------
	public class ECXRelationshipDependencyHandlerManager
		{
		/// <summary>
		/// Maps a GetKey string to its handler. It stays null until the first RegisterHandler call,
		/// so every reader checks for null before use. A later registration under the same key
		/// replaces the earlier one.
		/// </summary>
		static Dictionary<string, IECXRelationshipDependencyHandler> s_handlerMap;

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Makes a consistent key for the dictionary the manager uses.
        /// </summary>
        /// <param name="schemaName">The schemaName of the schema.</param>
        /// <param name="className">The className of the class.</param>
        /// <param name="direction">The RelationDirection required.</param>
        ///--------------------------------------------------------------------------------------
		private static string GetKey (string schemaName, string className, RelatedInstanceDirection direction)
			{
			// A null className gives just the schema name, with no direction, so a schema-wide
			// handler serves both directions. Otherwise the three parts are joined with "_$_". For
			// example, schema "S" and class "C" give "S_$_C_$_" followed by the direction's text.
			// Invariant culture keeps keys the same under any thread culture.
			return (null == className) ? schemaName : string.Format(CultureInfo.InvariantCulture, "{0}_$_{1}_$_{2}", schemaName, className, direction);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method retrieves the handler for the specified relationship.
        /// </summary>
        /// <param name="classDefinition">Defines the class of relationship.</param>
        ///--------------------------------------------------------------------------------------
        internal static IECXRelationshipDependencyHandler GetHandler (DirectedRelationship classDefinition)
			{
			IECXRelationshipDependencyHandler retVal = null;

			// Returns null when no relationship is given or when nothing was ever registered.
			if ((null != classDefinition) && (null != s_handlerMap))
				{
				IECRelationshipClass theClass = classDefinition.RelationshipClass;
				string schemaName = theClass.Schema.Name;

				string key = GetKey (schemaName, theClass.Name, classDefinition.RelatedDirection);
				retVal = null;

				// The class-specific handler wins. Only when it is missing is the schema-wide
				// handler (registered with a null className) tried. retVal stays null if neither
				// key is found.
				if (!s_handlerMap.TryGetValue (key, out retVal))
                    s_handlerMap.TryGetValue(GetKey(schemaName, null, classDefinition.RelatedDirection), out retVal);
				}

			return retVal;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method retrieves the set of missing keys when synching an object.  The ECX 
        ///     handler is responsible for sorting out any of its own internal representations 
        ///     of what this means.
        /// </summary>
        /// <param name="classDefinition">Defines the class of relationship.</param>
        /// <param name="elRef">Reference to the element.</param>
        /// <param name="targetLocalKeys">The collection of local keys in the target of the relationship.</param>
        ///--------------------------------------------------------------------------------------
        internal static unsafe IEnumerable<string> GetMissingLocalKeys (DirectedRelationship classDefinition, IElementRef* elRef, IEnumerable<string> targetLocalKeys)
			{
			// A null worker covers three cases alike: no classDefinition, no registrations, and no
			// matching key.
			IECXRelationshipDependencyHandler worker = GetHandler (classDefinition);

			if (null != worker)
				return worker.GetMissingLocalKeys (elRef, targetLocalKeys);

			// Null, not an empty sequence, means no handler claims this relationship, so callers
			// must tell the two apart.
			return null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method retrieves the handler for the specified relationship and runs the
        ///     interface.
        /// </summary>
        /// <param name="classDefinition">Defines the class of relationship.</param>
        /// <param name="elRef">Reference to the element.</param>
        ///--------------------------------------------------------------------------------------
        internal static unsafe bool NeedToCheckDeletedLocalKeys (DirectedRelationship classDefinition, IElementRef* elRef)
			{
			IECXRelationshipDependencyHandler worker = GetHandler (classDefinition);

			if (null != worker)
				return worker.RequiresDeletedLocalKeysCheck (elRef);

			// If no handler, assume the worst
			return true;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns true if the change status will result in a call to the DependencyHandler 
        ///     for that change.
        /// </summary>
        /// <param name="changeStatus">The ChanceStatus in question.</param>
        ///--------------------------------------------------------------------------------------
        internal static bool NotificationNeeded (IDependencyHandler.ChangeStatus changeStatus)
			{
			// Only Added and Changed lead to a handler call; every other status returns false.
			switch (changeStatus)
				{
				case IDependencyHandler.ChangeStatus.Added :
				case IDependencyHandler.ChangeStatus.Changed :
					return true;
				}

			return false;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns true if notificatios are needed.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        internal static bool NotificationsNeeded
			{
			get
				{
				// No map, or an empty one, means no notifications are needed.
				if ((null != s_handlerMap) && (s_handlerMap.Count > 0))
					{
					foreach (IECXRelationshipDependencyHandler handler in s_handlerMap.Values)
						{
						IECXRelationshipDependencyHandlerInfo info = handler as IECXRelationshipDependencyHandlerInfo;
                        
                        // A handler that does not implement IECXRelationshipDependencyHandlerInfo
                        // cannot report that it needs nothing, so it is taken to need
                        // notifications. The first handler needing them ends the scan.
                        if (null == info)
                            return true;

                        if (info.NotificationsNeeded)
                            return true;
						}
					}

				return false;
				}
			}


        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Indicates if there are any handlers registered.
        /// </summary>
        ///--------------------------------------------------------------------------------------
        public static bool AnyHandlers
			{
            get {return (null != s_handlerMap) && (0 != s_handlerMap.Count);}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method registers the specified ECXRelationshipDependencyHandler to field 
        ///     requests for the ECRelationship in the ECSchema defined by the first parameter.
        /// </summary>
        /// <param name="schemaName">Name of schema that has the ECRelationship.</param>
        /// <param name="className">Name of the class of the relationship (or null to match all).</param>
        /// <param name="direction">RelationedInstanceDirection needed.</param>
        /// <param name="handler">The ECXRelationshipDependencyHandler to register for the ECRelationship.</param>
        ///--------------------------------------------------------------------------------------
        public static IECXRelationshipDependencyHandler RegisterHandler(string schemaName, string className, RelatedInstanceDirection direction, IECXRelationshipDependencyHandler handler)
			{
			IECXRelationshipDependencyHandler retVal = null;

			if (null == s_handlerMap)
				s_handlerMap = new Dictionary<string, IECXRelationshipDependencyHandler>();

            string key = GetKey(schemaName, className, direction);

			retVal = null;

			// The previous handler for this key is fetched before it is overwritten. The caller
			// gets back what was replaced, or null if the key was new.
			s_handlerMap.TryGetValue (key, out retVal);
			s_handlerMap[key] = handler;

			return retVal;
			}
		}
    }
