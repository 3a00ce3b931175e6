/*
 * Reads plant component metadata from one shared EC schema and answers questions about it:
 * associated items, replacement and peer classes, value maps, end preparations, joint fasteners,
 * display names, business keys and class-type checks. The schema is held in a static field. It is
 * set either by injection through Initialize(IECSchema) or lazily by the PlantSchema getter, which
 * loads it by reflection from the mechanical API assembly; most lookups go through PlantSchema, so
 * the first read triggers that load. Most queries follow a custom attribute on a class or property
 * to a class name, resolve that name in the schema, then walk the properties or array entries
 * found there. Two static lists cache project and associated component class names on first use,
 * and no code here resets them. Instance creation and default values are passed by reflection to
 * the API's instance manager.
 */
namespace Bentley.Plant.Utilities
{
	#region NameSpaces
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Collections;
	using Bentley.ECObjects.Schema;
	using Bentley.ECObjects.Instance;
	using Bentley.Plant.Utilities;
	using Bentley.ECObjects.Standards;
	#endregion
	
	/// <summary>
	/// Utility class
	/// </summary>
	public static class SchemaUtilities
	{
		
        #region Declarations
        /// <summary>
        /// The EC Schema that will be given by BMECApi and will be treated as the master schema.
        /// </summary>
        private static IECSchema m_ECSchema = null;
        /// <summary>
        /// Cache of class names that IsProjectClass treats as project classes. It is null until the
        /// first call builds it and is not rebuilt afterwards, so a schema swapped in later through
        /// Initialize(IECSchema) does not change it.
        /// </summary>
        private static List<string> m_ProjectClassNames;
        /// <summary>
        /// Cache of every EC_CLASS_NAME listed in any class's OPENPLANT_ASSOCIATED_COMPONENT_LIST
        /// attribute. IsAssociatedComponentClass fills it once, and it is likewise not cleared when
        /// the schema changes.
        /// </summary>
        private static List<string> m_AssociatedCompList;
        #endregion
		
        #region Properties
        /// <summary>
        /// The EC Schema that will be given by BMECApi and will be treated as the master schema.
        /// </summary>
        public static IECSchema PlantSchema
        {
            get
            {
                // Lazy load: the first read with no schema set calls Initialize(). If the API
                // cannot supply the schema, that method shows an error box and rethrows, so
                // callers of any lookup here may see that exception.
                if (m_ECSchema == null)
                {
                    Initialize();
                }
                // Initialize only reacts to exceptions, so this can still be null if the API call
                // itself returned null.
                return m_ECSchema;
            }
        }

        #endregion
		
		#region GetAssociatedSpecGroupClass

        /// <summary>
        /// Gets the associated spec group class.
        /// </summary>
        /// <param name="ecClass">The ecClass.</param>
        /// <returns></returns>
		public static string GetAssociatedSpecGroupClass(IECClass ecClass)
        {
            // The empty string is the "no spec group" result for every early exit below, so
            // callers cannot tell a missing attribute from a list with no match.
            string strReturnGroupClass = "";
            if (ecClass == null)
            {
                return strReturnGroupClass;
            }

            #region Extract associated item list

            // First hop of the chain this method shares with the three below: the class's
            // ASSOCIATED_ITEM_LIST_POINTER attribute holds, in ASSOCIATED_ITEM_CLASS, the name of
            // a list class elsewhere in the schema.
            IECInstance assocItemList = ecClass.GetCustomAttributes("ASSOCIATED_ITEM_LIST_POINTER");
            if (assocItemList == null)
            {
                return strReturnGroupClass;
            }
            IECPropertyValue assocItemListClass = assocItemList.GetPropertyValue("ASSOCIATED_ITEM_CLASS");
            if (assocItemListClass == null)
            {
                return strReturnGroupClass;
            }
            if (assocItemListClass.IsNull)
            {
                return strReturnGroupClass;
            }
            // Resolved in the master schema rather than ecClass's own schema, so a list class
            // present only in another schema yields no result.
            IECClass itemList = PlantSchema.GetClass(assocItemListClass.StringValue);
            if (itemList == null)
            {
                return strReturnGroupClass;
            }

            #endregion

            #region Extract Spec Group List

            // Each property of the list class names one associated item class. Properties whose
            // name is not also a class in the schema are ignored.
            foreach (Bentley.ECObjects.Schema.IECProperty classProp in itemList)
            {
                IECClass propClass = PlantSchema.GetClass(classProp.Name);
                if (propClass != null)
                {
                    // The SPEC_GROUP_FILTER class is looked up again on every pass. A property
                    // carrying that attribute marks the spec group item.
                    IECInstance specGroupFilterObj = classProp.GetCustomAttributes(PlantSchema.GetClass("SPEC_GROUP_FILTER"));
                    if (specGroupFilterObj != null)
                    {
                        // No break follows, so if several properties carry the filter, the last
                        // one in the list class's property order is returned.
                        strReturnGroupClass = classProp.Name;
                    }
                }
            }

            #endregion

            return strReturnGroupClass;
        }
        #endregion
		
		#region GetAssociatedItems

        /// <summary>
        /// Returns a string array containing the names of all the
        /// classes which can remain associated when 
        /// this component is replaced.
        /// </summary>
        /// <param name="ecClass">The class of the component being palced for which to find associated components.</param>
        /// <returns>A string array of class names.</returns>
        public static ArrayList GetAssociatedItems(IECClass ecClass)
        {
            // Entries are strings of the form "ItemClass|Relationship". The ArrayList is untyped,
            // so callers must cast each element to string.
            ArrayList arrName = new ArrayList();
            if (ecClass == null)
            {
                return arrName;
            }

            #region Extract associated item list

            // Same chain as GetAssociatedSpecGroupClass: the pointer attribute on the class, then
            // the named list class, then its properties.
            IECInstance assocItemList = ecClass.GetCustomAttributes("ASSOCIATED_ITEM_LIST_POINTER");
            if (assocItemList == null)
            {
                return arrName;
            }
            IECPropertyValue assocItemListClass = assocItemList.GetPropertyValue("ASSOCIATED_ITEM_CLASS");
            if (assocItemListClass == null)
            {
                return arrName;
            }
            if (assocItemListClass.IsNull)
            {
                return arrName;
            }
            IECClass itemList = PlantSchema.GetClass(assocItemListClass.StringValue);
            if (itemList == null)
            {
                return arrName;
            }

            #endregion

            #region Extract associated items

            // Example: take a list class with properties A and B, where only A names a schema
            // class and carries ASSOCIATED_ITEM_RELATIONSHIP with RELATIONSHIP_TO_USE "R1". The
            // result is the single entry "A|R1".
            foreach (Bentley.ECObjects.Schema.IECProperty classProp in itemList)
            {
                IECClass propClass = PlantSchema.GetClass(classProp.Name);
                if (propClass != null)
                {
                    #region Extract associated item relationship

                    IECInstance assocItemRelationship = classProp.GetCustomAttributes(PlantSchema.GetClass("ASSOCIATED_ITEM_RELATIONSHIP"));
                    if (assocItemRelationship != null)
                    {
                        IECPropertyValue assocItemRelationshipClass = assocItemRelationship.GetPropertyValue("RELATIONSHIP_TO_USE");
                        // A relationship that is not null but holds an empty string is still
                        // added, giving an entry that ends in "|".
                        if (assocItemRelationshipClass != null)
                            if (!assocItemRelationshipClass.IsNull)
                                arrName.Add(classProp.Name + "|" + assocItemRelationshipClass.StringValue);
                    }

                    #endregion
                }
            }

            #endregion

            return arrName;
        }

        #endregion
		
		#region GetAssociatedItemInformation

        /// <summary>
        /// Returns list of associated items with relationship information
        /// </summary>
        /// <param name="ecClass">Class for which GetAssociatedItem information would be required</param>
        /// <returns></returns>
        public static ArrayList GetAssociatedItemInformation(IECClass ecClass)
        {
            // Unlike GetAssociatedItems, this adds one entry per property of the list class,
            // whether or not the property resolves to a class or has a relationship.
            ArrayList arrName = new ArrayList();
            if (ecClass == null)
            {
                return arrName;
            }

            #region Extract associated item list

            IECInstance assocItemList = ecClass.GetCustomAttributes("ASSOCIATED_ITEM_LIST_POINTER");
            if (assocItemList == null)
            {
                return arrName;
            }
            IECPropertyValue assocItemListClass = assocItemList.GetPropertyValue("ASSOCIATED_ITEM_CLASS");
            if (assocItemListClass == null)
            {
                return arrName;
            }
            if (assocItemListClass.IsNull)
            {
                return arrName;
            }
            IECClass itemList = PlantSchema.GetClass(assocItemListClass.StringValue);
            if (itemList == null)
            {
                return arrName;
            }

            #endregion

            #region Extract associated items

            foreach (Bentley.ECObjects.Schema.IECProperty classProp in itemList)
            {
                // The name prefix is added only when the property names a schema class. The
                // relationship is looked up either way.
                string strInfo = "";
                IECClass propClass = PlantSchema.GetClass(classProp.Name);
                if (propClass != null)
                {
                    strInfo = classProp.Name + "|";
                }
                #region Extract associated item relationship

                IECInstance assocItemRelationship = classProp.GetCustomAttributes(PlantSchema.GetClass("ASSOCIATED_ITEM_RELATIONSHIP"));
                if (assocItemRelationship != null)
                {
                    IECPropertyValue assocItemRelationshipClass = assocItemRelationship.GetPropertyValue("RELATIONSHIP_TO_USE");
                    if (assocItemRelationshipClass != null)
                        if (!assocItemRelationshipClass.IsNull)
                            strInfo += assocItemRelationshipClass.StringValue;
                }

                #endregion
                // Possible entries per property: "A|R1" when both parts exist, "A|" with no
                // relationship, "R1" when the name is not a class, and "" when neither applies.
                // List positions therefore match the property order of the list class.
                arrName.Add(strInfo);
            }

            #endregion

            return arrName;
        }

        #endregion
		
		#region GetAssociatedItemsUsingMappingFor2D3DWorkflow

        /// <summary>
        /// Gets the associated items using mapping.
        /// </summary>
        /// <param name="ecClass">The ec class.</param>
        /// <param name="bAllowDefaults">if set to <c>true</c> [b allow defaults].</param>
        /// <returns></returns>
        public static ArrayList GetAssociatedItemsUsingMappingFor2D3DWorkflow(IECClass ecClass, bool bAllowDefaults)
        {
            // ecClass must be non-null here: it is used at once, with no early return for null.
            ArrayList arrName = new ArrayList();
            IECInstance assocItemList = ecClass.GetCustomAttributes("ASSOCIATED_ITEM_LIST_POINTER");
            if (assocItemList == null)
            {
                return arrName;
            }
            IECPropertyValue assocItemListClass = assocItemList.GetPropertyValue("ASSOCIATED_ITEM_CLASS");
            if (assocItemListClass == null)
            {
                return arrName;
            }
            if (assocItemListClass.IsNull)
            {
                return arrName;
            }
            IECClass itemList = PlantSchema.GetClass(assocItemListClass.StringValue);
            if (itemList == null)
            {
                return arrName;
            }

            #region Extract associated items

            foreach (Bentley.ECObjects.Schema.IECProperty classProp in itemList)
            {
                // As in GetAssociatedItems, only properties that name a schema class are
                // considered.
                IECClass propClass = PlantSchema.GetClass(classProp.Name);
                if (propClass != null)
                {
                    string propName = "";
                    string propRelationship = "";
                    #region Extract Label and Relationship for OPM 2D3D workflow
                    // When the 2D/3D mapping attribute is complete, its OPPID_CLASS and
                    // OPPID_RELATIONSHIP values replace both parts of the entry.
                    IECInstance opm2d3dAssocItemMapping = classProp.GetCustomAttributes("OPM_2D3D_ASSOCIATION_MAPPING");
                    if (opm2d3dAssocItemMapping == null)
                    {
                        // With no mapping attribute the property is skipped unless bAllowDefaults
                        // is true. In that case it falls back to the ASSOCIATED_ITEM_RELATIONSHIP
                        // attribute, as GetAssociatedItems does.
                        if (!bAllowDefaults)
                            continue;
                        opm2d3dAssocItemMapping = classProp.GetCustomAttributes(PlantSchema.GetClass("ASSOCIATED_ITEM_RELATIONSHIP"));
                        if (opm2d3dAssocItemMapping == null)
                            continue;
                        IECPropertyValue itemRelns = opm2d3dAssocItemMapping.GetPropertyValue("RELATIONSHIP_TO_USE");
                        // Empty relationship strings are rejected here, though GetAssociatedItems
                        // accepts them.
                        if (itemRelns == null || itemRelns.IsNull || String.IsNullOrEmpty(itemRelns.StringValue))
                            continue;
                        propName = classProp.Name;
                        propRelationship = itemRelns.StringValue;
                    }
                    else
                    {
                        IECPropertyValue opm2d3dClass = opm2d3dAssocItemMapping.GetPropertyValue("OPPID_CLASS");
                        IECPropertyValue opm2d3dRelationship = opm2d3dAssocItemMapping.GetPropertyValue("OPPID_RELATIONSHIP");
                        // A mapping that is present but has either value null or empty is treated
                        // like a missing mapping and takes the same default path.
                        if (opm2d3dClass == null || opm2d3dRelationship == null || opm2d3dClass.IsNull || opm2d3dRelationship.IsNull || String.IsNullOrEmpty(opm2d3dClass.StringValue) || String.IsNullOrEmpty(opm2d3dRelationship.StringValue))
                        {
                            if (!bAllowDefaults)
                                continue;
                            opm2d3dAssocItemMapping = classProp.GetCustomAttributes(PlantSchema.GetClass("ASSOCIATED_ITEM_RELATIONSHIP"));
                            if (opm2d3dAssocItemMapping == null)
                                continue;
                            IECPropertyValue itemRelns = opm2d3dAssocItemMapping.GetPropertyValue("RELATIONSHIP_TO_USE");
                            if (itemRelns == null || itemRelns.IsNull || String.IsNullOrEmpty(itemRelns.StringValue))
                                continue;
                            propName = classProp.Name;
                            propRelationship = itemRelns.StringValue;
                        }
                        else
                        {
                            // Example: property A whose mapping has OPPID_CLASS "P" and
                            // OPPID_RELATIONSHIP "Q" gives "P|Q". With the mapping left blank,
                            // bAllowDefaults true and RELATIONSHIP_TO_USE "R1", it gives "A|R1".
                            // With bAllowDefaults false it gives nothing.
                            propName = opm2d3dClass.StringValue;
                            propRelationship = opm2d3dRelationship.StringValue;
                        }
                    }
                    #endregion
                    arrName.Add(propName + "|" + propRelationship);
                }
            }

            #endregion

            return arrName;
        }

        #endregion
		
		#region GetReplacementOptions

        /// <summary>
        /// Returns a list of all the mechanical
        /// classes which can be used to replace the with the selected class.
        /// This is determined using the ReplacementOptions
        /// ECCustomAttribute
        /// </summary>
        /// <param name="ecClass">The mechanical class of the component being placed for which to find 
        /// replacement components.</param>
        /// <returns>A list of classes.</returns>
        public static List<IECClass> GetReplamentOptions(IECClass ecClass)
        {
            // The result keeps the order of the CLASSES array and any duplicates in it. Names that
            // do not resolve in PlantSchema are dropped silently.
            List<IECClass> arrClasses = new List<IECClass>();

            if (ecClass == null)
            {
                return arrClasses;
            }

            IECInstance replacementOptionsAttribute 
                = ecClass.GetCustomAttributes("ReplacementOptions");

            if (replacementOptionsAttribute == null)
            {
                return arrClasses;
            }

            // The as cast turns a CLASSES value that is not an array into null, which ends the
            // search with an empty list.
            IECArrayValue replacementOptionsClasses
                = replacementOptionsAttribute.GetPropertyValue("CLASSES")
                as IECArrayValue;
            if (replacementOptionsClasses == null)
            {
                return arrClasses;
            }

            if(replacementOptionsClasses.IsNull)
            {
                return arrClasses;
            }

            for (int i = 0; i < replacementOptionsClasses.Count; i++)
            {
                IECPropertyValue replacementOptionsClass
                    = replacementOptionsClasses[i];

                if (replacementOptionsClass != null
                    && !replacementOptionsClass.IsNull)
                {
                    // Class names are looked up in the master schema, not in ecClass's schema.
                    IECClass foundClass
                        = PlantSchema.GetClass(replacementOptionsClass.StringValue);

                    if (foundClass != null)
                    {
                        arrClasses.Add(foundClass);
                    }
                }
            }

            return arrClasses;
        }

        #endregion
		
		#region GetPeerClasses

        /// <summary>
        /// Returns a list of all the mechanical
        /// classes which have the same base class as the specified component.
        /// </summary>
        /// <param name="ecClass">The mechanical class of the component being placed for which to find 
        /// base component.</param>
        /// <returns>A list of classes.</returns>
        public static List<IECClass> GetPeerClasses(IECClass ecClass)
        {
            // The returned list is empty, the class alone, or the classes derived from its first
            // base class.
            List<IECClass> arrClasses = new List<IECClass>();

            if (ecClass == null)
            {
                return arrClasses;
            }

            // For comps .. modifications/banklock etc.
            if (ecClass.BaseClasses[0] == null)
            {
                return arrClasses;
            }
            // Only the first base class is considered when a class has several.
            IECClass baseClass = ecClass.BaseClasses[0];
            // A class directly under PIPING_COMPONENT or DEVICE gets itself as its only peer, so
            // its siblings under those bases are not listed.
            if(baseClass.Name == "PIPING_COMPONENT" || baseClass.Name == "DEVICE")
            {
                arrClasses.Add(ecClass);
                return arrClasses;
            }
            ECSchemaAnalyzer.ECClassDescriptor descriptor = null;
            // The analyzer sees only the base class's own schema, so derived classes defined in
            // other schemas are not found.
            ECSchemaAnalyzer analyzer = new ECSchemaAnalyzer(new IECSchema[] { baseClass.Schema });
            descriptor = analyzer.GetClassDescriptor(baseClass);

            if (descriptor != null)
            {
                // Replaces the empty list. If no descriptor is found, the empty list is returned.
                arrClasses = descriptor.GetDerivedClasses(false);
            }

            return arrClasses;
        }

        #endregion
		
		#region GetAssociatedJointItems
		/// <summary>
        /// Returns a EC object collection containing the Class names of all the
        /// which can remain associated when this component is replaced.
        /// </summary>
        /// <param name="ecClass">The class of the component being placed for which to find associated components.</param>
        /// <returns>A EC object collection containing the Class names</returns>
        public static ArrayList GetAssociatedJointItems(IECClass ecClass)
        {
            // Returns the EC_CLASS_NAME of each struct in ASSOCIATED_COMPONENTS, in array order
            // and with duplicates kept. IsAssociatedComponentClass reads the same attribute across
            // all classes and removes duplicates.
            ArrayList arrName = new ArrayList();

            IECInstance jointAssociatedCompList = ecClass.GetCustomAttributes("OPENPLANT_ASSOCIATED_COMPONENT_LIST");
            if (jointAssociatedCompList == null)
            {
                return arrName;
            }
            // Hard cast and indexers: ecClass must be non-null, the attribute must hold an
            // ASSOCIATED_COMPONENTS array, and each entry must have an EC_CLASS_NAME member.
            IECArrayValue associatedComponents = (IECArrayValue)jointAssociatedCompList["ASSOCIATED_COMPONENTS"];
            foreach (IECStructValue structValue in associatedComponents)
            {
                string sclassName = structValue["EC_CLASS_NAME"].StringValue;
                arrName.Add(sclassName);
            }
            return arrName;
        }
        #endregion		
		
		#region GetMapValues

        /// <summary>
        /// Gets the map values.
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        /// <param name="ecClass">The ec class.</param>
        /// <returns></returns>
        public static Hashtable GetMapValues(string PropertyName, IECClass ecClass)
        {
            // Keys are the property names of the lookup map class and values are their display
            // labels, forming a code-to-label list.
            Hashtable htValues = new Hashtable();
            if (ecClass == null || string.IsNullOrEmpty(PropertyName))
            {
                return htValues;
            }

            // The property is looked up on ecClass itself. An unknown property name leads to an
            // empty table.
            Bentley.ECObjects.Schema.IECProperty ecProp = ecClass[PropertyName];
            IECInstance attriPointer = null;
            if (ecProp != null)
            {
                attriPointer = ecProp.GetCustomAttributes("LOOKUP_VALUE_MAP_POINTER");
            }
            if (attriPointer == null)
            {
                return htValues;
            }
            IECPropertyValue addBlnkOpt = attriPointer.GetPropertyValue("ADD_BLANK_VALUE");
            // NativeValue is cast to bool, so ADD_BLANK_VALUE must hold a boolean. When it is
            // true, the table gets a blank key "" with label " " before any map entries.
            if (addBlnkOpt != null && !addBlnkOpt.IsNull && (bool)addBlnkOpt.NativeValue)
            {
                htValues.Add("", " ");
            }
            // The variable is reused for the map class name. Because the blank entry was added
            // first, an early return here can still hand back a table holding only that entry.
            addBlnkOpt = attriPointer.GetPropertyValue("LOOKUP_VALUE_MAP_CLASS");
            if (addBlnkOpt == null || addBlnkOpt.IsNull)
            {
                return htValues;
            }
            IECClass valueMapCls = PlantSchema.GetClass(addBlnkOpt.StringValue);
            if (valueMapCls == null)
            {
                return htValues;
            }

            // Hashtable order is not the property order of the map class, so callers that need
            // schema order must sort or read the class again.
            foreach (Bentley.ECObjects.Schema.IECProperty mapPropty in valueMapCls)
            {
                htValues.Add(mapPropty.Name, mapPropty.DisplayLabel);
            }
            return htValues;
        }

        #endregion
		
		#region GetStandardPrefInputMethodForProperty

        /// <summary>
        /// Gets the input method for property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static string GetStandardPrefInputMethodForProperty(string propertyName)
        {
            // Null means "not defined": there is no PIPING_COMPONENT class, no such property on
            // it, or no StandardPreference attribute.
            string inputMethod = null;
            IECClass ecClass = PlantSchema.GetClass("PIPING_COMPONENT");
            if (ecClass == null)
            {
                return null;
            }
            // The property is looked up on PIPING_COMPONENT whatever component the caller has in
            // mind.
            Bentley.ECObjects.Schema.IECProperty ecProp = ecClass[propertyName];
            IECInstance attriPointer = null;
            if (ecProp != null)
            {
                attriPointer = ecProp.GetCustomAttributes("StandardPreference");
            }
            else
            {
                return null;
            }
            if (attriPointer != null)
            {
                // InputMethod is read through the indexer, so the attribute is expected to define
                // it.
                inputMethod = attriPointer["InputMethod"].StringValue;
            }
            return inputMethod;
        }

        /// <summary>
        /// Gets the name of the end prep type class.
        /// </summary>
        /// <param name="endprepName">Name of the endprep.</param>
        /// <returns></returns>
        public static string GetEndPrepTypeClassName(string endprepName)
        {
            // endprepName is used as a property name on the WELD_VALUE_MAP class. That property's
            // END_PREPARATION_TYPE_INFORMATION_MAP attribute names the end preparation type class.
            string endPrepName = null;
            IECClass ecClass = PlantSchema.GetClass("WELD_VALUE_MAP");
            // Returns null for a missing WELD_VALUE_MAP class, a null or empty name, an unknown
            // property or a missing attribute.
            if (ecClass == null || string.IsNullOrEmpty(endprepName))
            {
                return null;
            }
            string propName = endprepName;
            Bentley.ECObjects.Schema.IECProperty ecProp = ecClass[propName];
            IECInstance attriPointer = null;
            if (ecProp != null)
            {
                attriPointer = ecProp.GetCustomAttributes("END_PREPARATION_TYPE_INFORMATION_MAP");
            }
            else
            {
                return null;
            }
            IECPropertyValue endPrepObj = null;
            if (attriPointer != null)
            {
                endPrepObj = attriPointer["END_PREPARATION_TYPE_CLASS_NAME"];
                endPrepName = endPrepObj.StringValue;
            }
            return endPrepName;
        }

        /// <summary>
        /// Gets the end prep script assembly info.
        /// </summary>
        /// <param name="endprepName">Name of the endprep.</param>
        /// <returns></returns>
        public static Hashtable GetEndPrepScriptAssemblyInfo(string endprepName)
        {
            // Returns a table with the keys ASSEMBLY_NAME, NAMESPACE and CLASS_NAME, or null when
            // no script information is found.
            Hashtable endPrepScriptAssemblyInfo = null;
            IECClass ecClass = PlantSchema.GetClass("WELD_VALUE_MAP");
            if (ecClass == null || string.IsNullOrEmpty(endprepName))
            {
                return null;
            }
            string propName = endprepName;
            Bentley.ECObjects.Schema.IECProperty ecProp = ecClass[propName];
            IECInstance attriPointer = null;
            if (ecProp != null)
            {
                // First choice: script information attached directly to the WELD_VALUE_MAP
                // property.
                attriPointer = ecProp.GetCustomAttributes("END_PREPARATION_SCRIPT_INFORMATION");
                if (attriPointer != null)
                {
                    endPrepScriptAssemblyInfo = new Hashtable();
                    endPrepScriptAssemblyInfo.Add("ASSEMBLY_NAME", attriPointer["ASSEMBLY_NAME"].StringValue);
                    endPrepScriptAssemblyInfo.Add("NAMESPACE", attriPointer["NAMESPACE"].StringValue);
                    endPrepScriptAssemblyInfo.Add("CLASS_NAME", attriPointer["CLASS_NAME"].StringValue);
                    return endPrepScriptAssemblyInfo;
                }
                else
                {
                    // Fallback: resolve the end preparation type class through
                    // GetEndPrepTypeClassName and read the same attribute from that class.
                    string className = GetEndPrepTypeClassName(endprepName);
                    if (className != null)
                    {
                        // The class named by the map must exist in PlantSchema, since the result
                        // is used without a check.
                        IECClass classDefn = PlantSchema.GetClass(className);
                        attriPointer =  classDefn.GetCustomAttributes("END_PREPARATION_SCRIPT_INFORMATION");
                        if (attriPointer != null)
                        {
                            endPrepScriptAssemblyInfo = new Hashtable();
                            endPrepScriptAssemblyInfo.Add("ASSEMBLY_NAME", attriPointer["ASSEMBLY_NAME"].StringValue);
                            endPrepScriptAssemblyInfo.Add("NAMESPACE", attriPointer["NAMESPACE"].StringValue);
                            endPrepScriptAssemblyInfo.Add("CLASS_NAME", attriPointer["CLASS_NAME"].StringValue);
                            return endPrepScriptAssemblyInfo;
                        }
                    }
                }
            }
            else
            {
                // Unknown end preparation name; the table is still null at this point.
                return endPrepScriptAssemblyInfo;
            }
            return endPrepScriptAssemblyInfo;
        }

        /// <summary>
        /// Gets the end prep type property map.
        /// </summary>
        /// <param name="endprepName">Name of the endprep.</param>
        /// <returns></returns>
        public static Hashtable GetEndPrepTypePropertyMap(string endprepName)
        {
            // Maps each end preparation type property name to the port property it is filled from,
            // the reverse of the order in which the struct lists them.
            Hashtable endPrepTypePropertyMap = null;
            IECClass ecClass = PlantSchema.GetClass("WELD_VALUE_MAP");
            if (ecClass == null || string.IsNullOrEmpty(endprepName))
            {
                return null;
            }
            string propName = endprepName;
            Bentley.ECObjects.Schema.IECProperty ecProp = ecClass[propName];
            IECInstance attriPointer = null;
            if (ecProp != null)
            {
                attriPointer = ecProp.GetCustomAttributes("END_PREPARATION_TYPE_INFORMATION_MAP");
            }
            else
            {
                return null;
            }
            IECArrayValue propertyVal = null;
            if (attriPointer != null)
            {
                // Each struct entry holds one PORT_PROPERTY and END_PREPARATION_TYPE_PROPERTY
                // pair.
                propertyVal = (IECArrayValue)attriPointer["END_PREPARATION_TYPE_PROPERTY_MAP"];
                endPrepTypePropertyMap = new Hashtable();
                string portPropertyName;
                string portPreparationName;
                foreach (IECStructValue structValue in propertyVal)
                {
                    portPropertyName = structValue["PORT_PROPERTY"].StringValue;
                    portPreparationName = structValue["END_PREPARATION_TYPE_PROPERTY"].StringValue;
                    // Example: an entry with PORT_PROPERTY "X" and END_PREPARATION_TYPE_PROPERTY
                    // "Y" becomes key "Y", value "X". Two entries with the same
                    // END_PREPARATION_TYPE_PROPERTY make Hashtable.Add throw.
                    endPrepTypePropertyMap.Add(portPreparationName, portPropertyName);
                }
            }
            // Null when the attribute is missing, but an empty table when the attribute exists
            // with no entries.
            return endPrepTypePropertyMap;
        }

        /// <summary>
        /// Gets the fastener list for joint.
        /// </summary>
        /// <param name="jointTypeName">Name of the joint type.</param>
        /// <returns></returns>
        public static ArrayList GetFastenerListForJoint(string jointTypeName)
        {
            // Fastener names for a joint type come from the JOINT class's
            // OpenPlant_3D_JointTypeProperties_Map attribute, whose JOINT_TYPE array holds one
            // struct per joint name.
            IECClass ecClass = PlantSchema.GetClass("JOINT");
            if(ecClass == null)
            {
                return null;
            }
            ArrayList fastenerList = null;
            IECInstance jointMapAttribute = null;
            jointMapAttribute = ecClass.GetCustomAttributes("OpenPlant_3D_JointTypeProperties_Map");
            if(jointMapAttribute != null)
            {
                IECArrayValue jointTypeMap = (IECArrayValue)jointMapAttribute["JOINT_TYPE"];
                foreach (IECStructValue jointTypeValue in jointTypeMap)
                {
                    string name = jointTypeValue["JOINT_NAME"].StringValue;
                    // The match is exact and case-sensitive. The first matching struct wins, and
                    // later ones with the same name are ignored.
                    if(name == jointTypeName)
                    {
                        IECArrayValue fastenerArray = (IECArrayValue)jointTypeValue["FASTENER"];
                        fastenerList = new ArrayList();
                        foreach (IECPropertyValue item in fastenerArray)
                        {
                            fastenerList.Add(item.StringValue);
                        }
                        break;
                    }
                }
            }
            // Null when there is no JOINT class, no map attribute or no matching name. An empty
            // list when the joint matches but lists no fasteners.
            return fastenerList;
        }

        #endregion
		
		#region Initialize

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            #region Initialize the PlantSchem

            try
            {
                // An injected schema is kept: the API lookup runs only while no schema is set.
                if (m_ECSchema == null)
                {
                    // The assembly is loaded by name at run time, so the host process must be able
                    // to resolve the mechanical API assembly.
                    Assembly apiAssembly = Assembly.Load("Bentley.Building.Mechanical.Api");

                    MethodInfo getInstanceInfo = apiAssembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager").GetMethod("GetApplicationSchema");
                    // GetApplicationSchema is static, hence the null target and no arguments. The
                    // result is cast to IECSchema and stored for all later lookups.
                    object refData = getInstanceInfo.Invoke(null, null);
                    m_ECSchema = (IECSchema)refData;
                }
            }
            catch (Exception ex)
            {
                // The user sees the message box before the exception is rethrown unchanged, so
                // callers still have to handle it.
                MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
                throw;
            }

            #endregion

        }

        #endregion
		
		#region InitializePlantSchema

        /// <summary>
        /// Initializes the plant schema.
        /// </summary>
		public static void Initialize(IECSchema plantSchema)
        {
            // Replaces the schema unconditionally. Passing null makes the next PlantSchema read
            // load it from the API again. The cached class-name lists are not rebuilt.
            m_ECSchema = plantSchema;
        }

        #endregion
		
		#region Create EC Instance

		/// <summary>
		/// Method to create an EC Instance
		/// </summary>
		/// <param name="ecClass"></param>
		/// <returns></returns>
		public static IECInstance CreateECInstance(string ecClass)
		{
            // ecClass here is a class name string. The new instance comes from the API's instance
            // manager and then receives defaults.
            IECInstance ecIsntance = null;
            try
            {
                Assembly apiAssembly = Assembly.Load("Bentley.Building.Mechanical.Api");
                Type bmecApi = apiAssembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                // Reaches the API singleton through its static Instance property, then its
                // InstanceManager property, all by reflection.
                object apiRef = bmecApi.InvokeMember("Instance", BindingFlags.GetProperty, null, bmecApi, null);
                apiRef = apiRef.GetType().GetProperty("InstanceManager").GetValue(apiRef, null);
                // The overload is chosen by the runtime type of ecClass, which is string.
                Type[] methodTypes = { ecClass.GetType() };
                MethodInfo ecInstMethod = apiRef.GetType().GetMethod("CreateECInstance", methodTypes);
                object[] methodParams = new object[] { ecClass };
                object ecInstObj = ecInstMethod.Invoke(apiRef, methodParams);
                ecIsntance = (IECInstance)ecInstObj;
                // Defaults are applied with overrideExistingValues true, so they replace whatever
                // values the manager already set.
                SetDefaultValues(ref ecIsntance, true);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and rethrown. A null from the API passes the cast
                // and then fails inside SetDefaultValues, which reports it the same way.
                MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
                throw;
            }
			return ecIsntance;
		}


        /// <summary>
        /// Sets the default values.
        /// </summary>
        /// <param name="ecIsntance">The ec isntance.</param>
        /// <param name="overrideExistingValues">if set to <c>true</c> [override existing values].</param>
		public static void SetDefaultValues(ref IECInstance ecIsntance, bool overrideExistingValues)
		{
            try
            {
                // Same reflection path as CreateECInstance to reach the instance manager.
                Assembly apiAssembly = Assembly.Load("Bentley.Building.Mechanical.Api");
                Type bmecApi = apiAssembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                object apiRef = bmecApi.InvokeMember("Instance", BindingFlags.GetProperty, null, bmecApi, null);
                apiRef = apiRef.GetType().GetProperty("InstanceManager").GetValue(apiRef, null);
                // The overload is looked up from the runtime type of the instance and from bool.
                // The ref variable itself is not reassigned here.
                Type[] methodTypes = { ecIsntance.GetType(), overrideExistingValues.GetType() };
                MethodInfo ecInstMethod = apiRef.GetType().GetMethod("SetDefaultValues", methodTypes);
                object[] methodParams = new object[] { ecIsntance, overrideExistingValues };
                ecInstMethod.Invoke(apiRef, methodParams);
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(LocalizableStrings.GeneralError, ex.Message));
                throw;
            }
		}

		#endregion
		
        #region Get Name

        /// <summary>
        /// Method to get name for the Ec isntance
        /// </summary>
        /// <param name="ecInstance"></param>
        /// <returns></returns>
        public static string GetDisplayNameForECInstance(IECInstance ecInstance)
        {
            // Shortcut that reads NAME with no calculated-state switch.
            return GetDisplayNameForECInstance(ecInstance, false);
        }
        
        /// <summary>
        /// This will get a string value of a property REGARDLESS of whether or not it is calculated.
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="skipCalculatedECExp"></param>
        /// <returns></returns>
		public static string GetPropValueWithCalcECSuppresion(IECPropertyValue propVal, bool skipCalculatedECExp)
		{
			bool bSetState = false;
			
            // The CalculatedECPropertySpecification attribute of the property behind the value
            // shows whether it is calculated.
            CalculatedECPropertySpecification calculatedECPropSpec = EncapsulatedECCustomAttribute<IECProperty, CalculatedECPropertySpecification>.Get(propVal.Property);
            Bentley.ECObjects.Instance.CalculatedECStringValue IECPropValueAsString;
            CalculatedPropertyState originalState = default(CalculatedPropertyState);
            // The state is switched only when skipCalculatedECExp is true and the property is
            // calculated. A value that is not a CalculatedECStringValue is read as is.
            if (skipCalculatedECExp && calculatedECPropSpec != null)
            {
                IECPropValueAsString = propVal as Bentley.ECObjects.Instance.CalculatedECStringValue;
                if (IECPropValueAsString != null)
                {
                    originalState          = IECPropValueAsString.State;
                    // The original state is saved first so it can be put back after the read.
                    IECPropValueAsString.State= CalculatedPropertyState.PreCalculated;
                }
                bSetState = true;
            }
			
            string propValue = "";
            // Null input, or a value that is null, gives "".
            if (propVal == null || propVal.IsNull)
            {
                propValue = "";
            }
            else
            {
            	propValue = propVal.StringValue;
            }
            
			// bSetState is true whenever the property is calculated and skipping was asked for,
			// even if the cast failed. The repeated cast makes the restore do nothing in that
			// case.
			if (bSetState)
			{
                IECPropValueAsString = propVal as Bentley.ECObjects.Instance.CalculatedECStringValue;
                if (IECPropValueAsString != null)
                {
                    IECPropValueAsString.State = originalState;
                }
			}
			
			return propValue;
		}
        
        /// <summary>
        /// Gets the display name for EC instance.
        /// </summary>
        /// <param name="ecInstance">The ec instance.</param>
        /// <param name="skipCalculatedECExp">if set to <c>true</c> [skip calculated EEXP].</param>
        /// <returns></returns>
        public static string GetDisplayNameForECInstance(IECInstance ecInstance, bool skipCalculatedECExp)
        {
            #region Get Name E
            // Search order for the name: the NAME property, then the business key property, then
            // the class display label or the instance's ToString().
            if (ecInstance == null)
            {
                return "";
            }

            string strName = String.Empty;
            IECPropertyValue NameProperty = ecInstance.GetPropertyValue("NAME");
            if (NameProperty != null && !NameProperty.IsNull)
            {
                // NAME is read through GetPropValueWithCalcECSuppresion, so the calculated-state
                // switch applies and the original state is restored afterwards.
                strName = GetPropValueWithCalcECSuppresion(NameProperty, skipCalculatedECExp);
            }
            if (strName != "")
            {
                return strName;
            }

            // The class is looked up by name in the master schema rather than taken from the
            // instance, so the business key attribute comes from PlantSchema's definition.
            IECClass theClass = PlantSchema[ecInstance.ClassDefinition.Name];
            IECInstance bizKeySpecCA = theClass.GetCustomAttributes("BusinessKeySpecification");

            // With no business key, the class display label is the final answer, even when it is
            // empty.
            if (bizKeySpecCA == null)
            {
                if (strName == "")
                {
                    strName = ecInstance.ClassDefinition.DisplayLabel;
                }

                return strName;
            }

            if (!bizKeySpecCA["PropertyName"].IsNull)
            {
                string propertyName = "";
                propertyName = bizKeySpecCA["PropertyName"].StringValue;
                // The business key value is read directly through NativeValue, with no
                // calculated-state handling.
                if (!ecInstance[propertyName].IsNull)
                {
                    strName = ecInstance[propertyName].NativeValue.ToString();
                }
            }

            if (strName == "")
            {
                // Last resort when neither NAME nor the business key gave any text.
                strName = (ecInstance).ToString();
            }

            return strName;
            #endregion
        }

        #endregion
		
		#region GetKey

        /// <summary>
        /// Method to get the one ECProeprty which uniquely identifies an ECInstance
        /// </summary>
        /// <param name="ecClass"></param>
        /// <returns></returns>
		public static IECProperty GetBusinessKeyForClass(IECClass ecClass)
		{
            // Uses the master schema for the attribute lookup.
            return GetBusinessKeyForClass(ecClass, PlantSchema);
		}

        /// <summary>
        /// Gets the business key for class.
        /// </summary>
        /// <param name="ecClass">The ec class.</param>
        /// <param name="schema">The schema.</param>
        /// <returns></returns>
        public static IECProperty GetBusinessKeyForClass(IECClass ecClass, IECSchema schema)
        {
            // The default key is the NAME property of ecClass, which may itself be null.
            if (ecClass == null)
            {
                return null;
            }
            if (schema == null)
            {
                // When no schema is given, the class's own schema is used.
                schema = ecClass.Schema;
            }

            IECProperty defaultCheck = ecClass["NAME"];
            // The class is read again from the given schema by name, so the
            // BusinessKeySpecification there decides. The property returned still comes from
            // ecClass.
            IECClass theClass = schema[ecClass.Name];

            if (theClass == null)
            {
                return defaultCheck;
            }

            IECInstance bizKeySpecCA = theClass.GetCustomAttributes("BusinessKeySpecification");

            try
            {
                bizKeySpecCA = theClass.GetCustomAttributes("BusinessKeySpecification");
            }
            catch (Exception e)
            {
                // An exception from this second read is discarded, and the value from the read
                // above stays.
                e.Message.ToString();
            }

            if (bizKeySpecCA == null)
            {
                return defaultCheck;
            }

            // Example: PropertyName "TAG" returns ecClass["TAG"], which is null when ecClass lacks
            // that property. An empty PropertyName keeps NAME.
            if (!bizKeySpecCA["PropertyName"].IsNull)
            {
                string propertyName = "";
                propertyName = bizKeySpecCA["PropertyName"].StringValue;
                if (propertyName != "")
                {
                    defaultCheck = ecClass[propertyName];
                }
            }

            return defaultCheck;
        }

        #endregion
		
		#region Custom Attribute Check
        
        #region IsComponentOfType
        /// <summary>
        /// Returns an indication as to whether the EC instance represents a component of the given type.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="ecClassName"></param>
        /// <returns></returns>
        public static bool IsComponentOfType(IECInstance instance, string ecClassName)
        {
            // instance must be non-null; its class definition is what gets checked.
            IECClass ecInstance = instance.ClassDefinition;
            return IsClassOfType(ecInstance, ecClassName);
        }
		
        /// <summary>
        /// Returns an indication as to whether the given IECClass represents a component of the given type.
        /// </summary>
        /// <param name="ecClass"></param>
        /// <param name="ecClassName"></param>
        /// <returns></returns>
        public static bool IsClassOfType(IECClass ecClass, string ecClassName)
        {
        	if (ecClass == null)
        		return false;

        	// Performance : case 1 - class name is as same as the baseclass name....
        	// in such cases, the traverse class is causing performance issue.
        	// to improve the performance exit early from here
        	if (ecClass.Name.Equals(ecClassName))
        			return true;
            // now check with baseclasses
            InstanceDefinedAsClassCallbackArgument callbackArg = new InstanceDefinedAsClassCallbackArgument(ecClassName);
            // Walks the base classes with the callback. The argument object carries the target
            // name in and the match flag out.
            ecClass.TraverseBaseClasses(InstanceDefinedAsClassCallback, true, callbackArg);

            // The flag stays false when no base class name matches.
            return callbackArg.InstanceDefinedAsClass;
		}
        
        private static bool InstanceDefinedAsClassCallback(IECClass baseClass, object arg)
        {
            InstanceDefinedAsClassCallbackArgument callbackArg = arg as InstanceDefinedAsClassCallbackArgument;
            // Exact, case-sensitive name comparison, as in the early check in IsClassOfType.
            if (baseClass.Name.Equals(callbackArg.ClassName))
            {
                callbackArg.InstanceDefinedAsClass = true;
                // A match sets the flag that IsClassOfType reads and returns true to the
                // traversal.
                return true;
            }

            return false;
        }
        
        #endregion
        
        #region IsNozzle
        /// <summary>
        /// Checks for the component whether it is nozzle or not
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsNozzle( IECInstance instance)
        {
            // Example: an instance whose class derives from NOZZLE through any number of base
            // levels gives true, through the name match in IsClassOfType.
            return SchemaUtilities.IsComponentOfType(instance, "NOZZLE");
        }
        #endregion

        #region IsPipingComponent
        /// <summary>
        /// This will check if the input instance us an Piping component or not
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsPipingComponent(IECInstance instance)
        {
            // Same name-based check as IsNozzle, against PIPING_COMPONENT.
            return SchemaUtilities.IsComponentOfType(instance, "PIPING_COMPONENT");
        }
        #endregion

        #region IsTrayComponent
        /// <summary>
        /// Checks for the component whether it is a CableTray Component
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsTrayComponent(IECInstance instance)
        {
            // Same name-based check, against CABLETRAY_COMPONENT.
            return SchemaUtilities.IsComponentOfType(instance, "CABLETRAY_COMPONENT");
        }
        #endregion

        #region IsHVACComponent
        /// <summary>
        /// Checks for the component whether it is a HVAC Component
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static bool IsHVACComponent(IECInstance instance)
        {
            // Same name-based check, against HVAC_COMPONENT.
            return SchemaUtilities.IsComponentOfType(instance, "HVAC_COMPONENT");
        }
        #endregion
		
        /// <summary>
        /// Determines whether the specified class name is project class.
        /// </summary>
        /// <param name="strClassName">Name of the string class.</param>
        /// <returns>
        ///     <c>true</c> if the specified class name is project class; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsProjectClass(string strClassName)
        {
            // The cache is built on the first call only. It reads m_ECSchema directly rather than
            // through PlantSchema, so the schema must already be set by Initialize or by an
            // earlier PlantSchema read.
            if (m_ProjectClassNames == null)
            {
                m_ProjectClassNames = new List<string>();

                List<IECClass> refgsAssocItemClasses = new List<IECClass>();
                List<string> refgsAssocItemProps = new List<string>();

                // Work off of AssociatedItemList - find classes that subclass AssociatedItemList and harvest
                // all the properties from these classes
                IECClass assocItemSchemaClass = m_ECSchema.GetClass("ASSOCIATED_ITEM_LIST");

                // Scans every class in the schema for those that are ASSOCIATED_ITEM_LIST classes.
                foreach (IECClass potentialAssocClass in m_ECSchema.GetClasses())
                {
                    if (potentialAssocClass.Is(assocItemSchemaClass))
                    {
                        refgsAssocItemClasses.Add(potentialAssocClass);
                    }
                }

                foreach (IECClass refgsAssocClass in refgsAssocItemClasses)
                {
                    foreach (IECProperty assocProp in refgsAssocClass)
                    {
                        // Property names are merged across all list classes without duplicates.
                        if (!refgsAssocItemProps.Contains(assocProp.Name))
                        {
                            refgsAssocItemProps.Add(assocProp.Name);
                        }
                    }
                }

                // Non-graphical associated item classes without an associated item list of their own
                // are treated as project classes
                IECClass projSchemaClass;
                // Example: list classes hold properties A and B. If A is a class whose
                // CREATION_ATTRIBUTE is "nongraphical" or absent, and A has no
                // ASSOCIATED_ITEM_LIST_POINTER, then A is a project class. If B is graphical or
                // has its own list pointer, it is not.
                foreach (string assocPropName in refgsAssocItemProps)
                {
                    projSchemaClass = m_ECSchema.GetClass(assocPropName);
                    if (projSchemaClass != null)
                    {
                        if (!IsGraphical(projSchemaClass))
                        {
                            if (projSchemaClass.GetCustomAttributes("ASSOCIATED_ITEM_LIST_POINTER") == null)
                            {
                                m_ProjectClassNames.Add(projSchemaClass.Name);
                            }
                        }
                    }
                }
            }

            // Now check if a class is a ProjectClass .. just a check against a cache list
            if (m_ProjectClassNames.Contains(strClassName))
            {
                // Exact, case-sensitive lookup against the cached names.
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Determines whether the specified class name is associated component class.
        /// </summary>
        /// <param name="strClassName">Name of the string class.</param>
        /// <returns>
        ///     <c>true</c> if the specified class name is associated component class; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAssociatedComponentClass(string strClassName)
        {
            // After the first call, the answer is only a lookup in the cache.
            if (m_AssociatedCompList != null)
                return m_AssociatedCompList.Contains(strClassName);

            m_AssociatedCompList = new List<string>();
            // Enumerates every class in the schema. Like IsProjectClass it uses the field
            // directly, so the schema must already be set.
            foreach (IECClass ecClass in m_ECSchema)
            {
                // Relationship classes are skipped.
                if (ecClass is IECRelationshipClass) 
                    continue;
                IECInstance caJointAssociatedCompList = ecClass.GetCustomAttributes("OPENPLANT_ASSOCIATED_COMPONENT_LIST");
                if (caJointAssociatedCompList != null)
                {
                    // A missing or empty ASSOCIATED_COMPONENTS array adds nothing.
                    IECArrayValue associatedComponents = (IECArrayValue)caJointAssociatedCompList.FindPropertyValue("ASSOCIATED_COMPONENTS", false, false, false);
                    if (associatedComponents != null && associatedComponents.Count > 0)
                    {
                        foreach (IECPropertyValue property in associatedComponents)
                        {
                            IECStructValue structValue = (IECStructValue)property;
                            IECPropertyValue classNameValue = structValue.FindPropertyValue("EC_CLASS_NAME", false, false, false);
                            // Null or empty class names are skipped, and each name is stored once
                            // however many classes list it.
                            if (classNameValue != null && !classNameValue.IsNull && !String.IsNullOrEmpty(classNameValue.StringValue))
                            {
                                if (!m_AssociatedCompList.Contains(classNameValue.StringValue))
                                {
                                    m_AssociatedCompList.Add(classNameValue.StringValue);
                                }
                            }
                        }
                    }
                }
            }

            return m_AssociatedCompList.Contains(strClassName);
        }
        
        /// <summary>
		/// Determines whether the specified EC class is graphical.
		/// </summary>
		/// <param name="ecClass">The ec class.</param>
		/// <returns>
		///   <c>true</c> if the specified ec class is graphical; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsGraphical(IECClass ecClass)
		{
			// A class is graphical only when CREATION_ATTRIBUTE exists with a non-null CLASS_NAME
			// other than "nongraphical".
			IECInstance creationAttribute = ecClass.GetCustomAttributes("CREATION_ATTRIBUTE");
			if (creationAttribute != null)
			{
				IECPropertyValue creationType = creationAttribute["CLASS_NAME"];
				if (creationType != null && !creationType.IsNull)
				{
					// The comparison ignores case: "NonGraphical" counts as non-graphical, while
					// any other text, including an empty string, counts as graphical.
					if (creationType.StringValue.ToLower() != "nongraphical")
					{
						return true;
					}
				}
			}
			return false;
		}
        #endregion
    }
}
