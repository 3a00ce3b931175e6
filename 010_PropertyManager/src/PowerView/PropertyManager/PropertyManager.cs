/*
 * Acts as the single shared hub for property display and editing. On first use it registers type
 * converters, value formatters and UI editors for each extended property type with the property
 * pane. It also loads add-on enabler assemblies and adds the user property filter. Element and
 * object property enablers, presentation filters and context menu providers register with it.
 * Queries ask each registered enabler in turn and stamp every instance it returns with the source
 * object and that enabler. Read-only checks, unit conversions, localized strings and key-in entry
 * points that open the pane over the selection set all go through the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Bentley.MicroStation;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Interop;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.ECPropertyPane;

using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.Properties.TextProperties;

using Bentley.Units.Core;
using Unit = Bentley.Units.Core.Unit;
using Bentley.ECObjects.Units;

using Bentley.UI.Controls.WinForms;
using ECPropertyPane = Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Logging;
using Bentley.DesignLinks;
using Bentley.Windowing;

using Bentley.Geometry;

namespace Bentley.Properties
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets the instance be used by reference across application
    /// domain boundaries. The two interfaces let the pane pull its schema list and images from
    /// here. The constructor is private, so the static Instance property is the only way to reach
    /// an object.
    /// </summary>
    public class PropertyManager : MarshalByRefObject, IImageHandler, IECSchemaListProvider
    {
        /// <summary>
        /// Sentinel bit pattern for a "disconnect" double. IsDisconnect compares raw 64-bit
        /// patterns rather than double values, so only a value carrying exactly these bits is
        /// treated as the sentinel.
        /// </summary>
        const long DISCONNECTBITS = 0x7FEFFFFFFFFFFFFF;

        /// <summary>
        /// Built on the first GetLocalizedString call and reused for every later lookup.
        /// </summary>
        static private System.Resources.ResourceManager s_stringResourceManager;
        /// <summary>
        /// The singleton; assigned inside the Instance getter before add-on assemblies are loaded.
        /// </summary>
        static private PropertyManager s_propertyManager;
        /// <summary>
        /// Created lazily by the Log property.
        /// </summary>
        static private ILogger s_logger;

        /// <summary>
        /// Null until the first AddElementPropertyEnabler call. Enablers are queried in the order
        /// they were added, and that order decides which enabler wins in first-match lookups.
        /// </summary>
        List<IPropertyEnabler>? m_elementPropertyEnablers;
        /// <summary>
        /// Null until the first AddObjectPropertyEnabler call; queried in registration order just
        /// like the element list.
        /// </summary>
        List<IPropertyEnabler>? m_objectPropertyEnablers;
        /// <summary>
        /// Seeded by the constructor with the 2D Z-eliminating filter; Instance later appends the
        /// user property filter.
        /// </summary>
        ECFilterList? m_propertyFilters;
        ECMenuProviderList? m_menuProviders;
        /// <summary>
        /// Created once in the constructor so that SetElementReadOnlyDelegate hands the same
        /// delegate object to every class it is given.
        /// </summary>
        ReadOnlyDelegate? m_elementReadOnlyDelegate;

        /// <summary>
        /// Cache for DisconnectString, filled on its first read.
        /// </summary>
        string? m_disconnectString;
        NamedImageList? m_imageList;

        #region initialization
        /// <summary>
        /// Runs once, from Instance. The registrations here write into the property pane's static
        /// lookups, so they take effect for every pane, not only panes tied to this object. Each
        /// extended type may get a type converter (a Type the pane instantiates), a value formatter
        /// (a shared instance) and a WinForms editor (a Type).
        /// </summary>
        private PropertyManager()
        {
            m_elementPropertyEnablers = null;
            m_objectPropertyEnablers = null;
            m_propertyFilters = null;
            m_imageList = null;

            // Goes in first, so this filter precedes any filter added later, such as the user
            // property filter.
            this.AddPresentationFilter(new EliminateZIn2DFilter());

            // Converters are registered as types, unlike the formatters below, which are
            // registered as already-built instances.
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_CLASSIFICATION, typeof(ElementClassTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_COORDINATES, typeof(CoordinatesTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_UNITLESS_COORDINATES, typeof(UnitlessPointPropertyConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_DISTANCE, typeof(DistanceTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_AREA, typeof(AreaTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_ANGLE, typeof(AngleTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_DIRECTIONANGLE, typeof(DirectionAngleTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_TEXTSTYLE, typeof(TextStyleTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_VOLUME, typeof(VolumeTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_SCALE, typeof(ScaleTypeConverter));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_NAMEDSCALE, typeof(NamedScaleTypeConverter));
            
            // Formatter instances are shared by every property of the given extended type.
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_ANGLE, new AngleTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_DIRECTIONANGLE, new DirectionAngleTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_COORDINATES, new CoordinatesTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_UNITLESS_COORDINATES, new UnitlessPointPropertyConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_DISTANCE, new DistanceTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_AREA, new AreaTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_TEXTSTYLE, new TextStyleTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_CLASSIFICATION, new ElementClassTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_VOLUME, new VolumeTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_NAMEDSCALE, new NamedScaleTypeConverter());
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.ELEMENT_PROJECTIONMAPPING, new ProjectionMappingTypeConverter());

            //These formatters are needed to calculate the preferred column widths
            BooleanPropertyFormatter.Initialize();
            // Each Initialize call prepares a base formatter; the comment above ties them to
            // working out preferred column widths.
            DateTimePropertyFormatter.Initialize();
            DoublePropertyFormatter.Initialize();
            IntegerPropertyFormatter.Initialize();
            StringPropertyFormatter.Initialize();
            FilesizePropertyFormatter.Initialize();
            FileNameConverter.Initialize();
            PropertyFormatter.Initialize();

            // MDL Templates need to be edited in the property manager.
            // The Element Templates Property editor is in the mstempsupport DLL.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.ELEMENT_TEMPLATES, typeof(Bentley.MicroStation.Templates.Support.ElementTemplateEditor));
            // From here, several extended types are given both an editor and a converter, so the
            // pane can edit them and also convert their values to and from text.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.ELEMENT_POPUPARRAY, typeof(PopupArrayEditor));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_WEIGHT, typeof(WeightEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_WEIGHT, typeof(WeightTypeConverter));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_LINESTYLE, typeof(LineStyleEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_LINESTYLE, typeof(LineStyleTypeConverter));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.ELEMENT_MATERIAL, typeof(Bentley.MicroStation.Templates.Support.MaterialSpecificationEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_MATERIAL, typeof(Bentley.MicroStation.Templates.Support.MaterialTypeConverter));

            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_PROJECTIONMAPNAMED, typeof(Bentley.MicroStation.Templates.Support.ProjectionNamedGroupTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.ELEMENT_PROJECTIONMAPNAMED, typeof(Bentley.MicroStation.Templates.Support.ProjectionNamedGroupEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.ELEMENT_PROJECTIONMAPPING, typeof(ProjectionMappingTypeConverter));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_DISPLAYPRIORITY, typeof(DisplayPriorityEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_TRANSPARENCY, typeof(Bentley.MicroStation.WinForms.ECPropertyPane.DisplayPriorityTypeConverter));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_TRANSPARENCY, typeof(TransparencyEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_TRANSPARENCY, typeof(TransparencyTypeConverter));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_RGB, typeof(ColorEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_RGB, typeof(ColorTypeConverter));
            // The RGB colour and level types use a plain string formatter for display.
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.COLOR_RGB, new StringPropertyFormatter());

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.COLOR_LEVEL, typeof(LevelEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(ECPropertyPane.PropertyExtendedType.COLOR_LEVEL, typeof(LevelTypeConverter));
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.PropertyExtendedType.COLOR_LEVEL, new StringPropertyFormatter());

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.ELEMENT_NAMEDSCALE, typeof(ScaleEditor));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor(ECPropertyPane.PropertyExtendedType.DETAIL_SYMBOLREF, typeof(Bentley.MicroStation.Templates.Support.DetailSymbolRefEditor));

            // new non-xattribute properties to form the new ElementInformation enabler
            IECInstance thePropType;

            // CreateExtendedType returns an instance that stands for a named extended type. That
            // instance then serves as the key for the registrations that follow it.
            thePropType = ECPropertyPane.CreateExtendedType("Linkages");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(thePropType, typeof(LinkagesEditor));

            thePropType = ECPropertyPane.CreateExtendedType("XAttributes");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(thePropType, typeof(XAttributesEditor));

            // Text justification and line spacing types get a converter and a formatter but no
            // editor.
            thePropType = ECPropertyPane.CreateExtendedType("TextJustification");
            ECPropertyPane.SetExtendedTypeTypeConverter(thePropType, typeof(TextJustificationTypeConverter));
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(thePropType, new JustificationValueFormatter());

            thePropType = ECPropertyPane.CreateExtendedType("TextLineSpacingType");
            ECPropertyPane.SetExtendedTypeTypeConverter(thePropType, typeof(TextLineSpacingTypeConverter));
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(thePropType, new LineSpacingTypeValueFormatter());

            // FontName and BigFontName share the converter and the formatter type and differ only
            // in their editor.
            thePropType = ECPropertyPane.CreateExtendedType("FontName");
            ECPropertyPane.SetExtendedTypeTypeConverter(thePropType, typeof(FontNameTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(thePropType, typeof(FontNameEditor));
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(thePropType, new FontNameValueFormatter());

            thePropType = ECPropertyPane.CreateExtendedType("BigFontName");
            ECPropertyPane.SetExtendedTypeTypeConverter(thePropType, typeof(FontNameTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(thePropType, typeof(BigFontNameEditor));
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(thePropType, new FontNameValueFormatter());

            // Bound to this instance's ElementIsReadOnly so that lightweight classes can ask
            // whether an element's properties may be edited.
            m_elementReadOnlyDelegate = new ReadOnlyDelegate(this.ElementIsReadOnly);
        }
        #endregion

        /// <summary>
        /// The logger is created on first access and named with this class's full type name.
        /// </summary>
        internal static ILogger Log
        {
            get
            {
                if (null == s_logger)
                    s_logger = LoggerManager.CreateLogger(typeof(Bentley.Properties.PropertyManager).FullName!);
                return s_logger;
            }
        }

        /// <summary>
        /// Created empty on first read and kept for the life of the instance.
        /// </summary>
        public NamedImageList ImageList
        {
            get
            {
                if (null == m_imageList)
                    m_imageList = new NamedImageList();
                return m_imageList;
            }
        }

        #region Public Methods
        /// <summary>
        /// Returns the Model Reference of the specified instance if it can be determined.
        /// Will return the active model reference if defaultToActiveModel is true and no 
        /// specific model can be determined.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="defaultToActiveModel"></param>
        public static ModelReference ? GetModelRefFromInstance(IECInstance ?instance, bool defaultToActiveModel)
        {
            // Falls back to the active model only when the one-argument overload finds nothing and
            // the caller asked for a fallback.
            ModelReference ?modelRef = GetModelRefFromInstance(instance);
            if (null == modelRef && defaultToActiveModel)
                modelRef = ModelReference.Active;
            return modelRef;
        }

        /// <summary>
        /// Returns the Model Reference of the specified instance if it can be determined.
        /// </summary>
        /// <param name="instance"></param>
        public static ModelReference ? GetModelRefFromInstance(IECInstance ?instance)
        {
            // A null instance yields null. The reference object is then tested in a fixed order: a
            // model reference is returned as is, an element gives its own model, and a file object
            // gives its model reference.
            if( null == instance )
                return null;

            if( instance.ReferenceObject is ModelReference modelRef ) 
                return modelRef;

            if( instance.ReferenceObject is Element element )
                return element.GetModelReference();

            if( instance.ReferenceObject is Bentley.Internal.MicroStation.DgnFileObject file )
                return file.ModelReference;

            // Any text style maps to the active model, whichever style it is.
            if( instance.ReferenceObject is TextStyle style )
                return ModelReference.Active;

            // Reference objects of any other type, or a null reference object, give null.
            return null;
        }

        /// <summary>
        /// Show the property manager configured to show properties of the current element selection.
        /// </summary>
        /// <param name="unparsed"></param>
        [KeyinExpose]
        public static void FromSelection(string? unparsed)
        {
            // Opens the modeless, docked pane fed by a provider over the current selection set.
            Bentley.Properties.PropertyManager.ShowElementSet(new SelectionSetElementProvider(PropertyManagerApp.Instance), PropertyManagerApp.Instance);
        }

        /// <summary>
        /// Show the property manager configured to show properties of the current element selection.
        /// </summary>
        /// <param name="unparsed"></param>
        [KeyinExpose]
        public static void FromSelectionModal(string? unparsed)
        {
            // Same as FromSelection, but through the modal path, which blocks until the form
            // closes.
            Bentley.Properties.PropertyManager.ShowElementSetModal(new SelectionSetElementProvider(PropertyManagerApp.Instance), PropertyManagerApp.Instance);
        }

        /// <summary>
        /// Sends a keyin string to MicroStation.  
        /// </summary>
        /// <param name="keyinStringIn">Keyin string to send</param>
        /// 
        static private void mdlInput_sendKeyinExtended
        (
            [MarshalAs(UnmanagedType.LPStr)] string keyinStringIn,
            int literal,// Usually 0, else 1 for literal
            int position,// Cursor position or -1 if not going to remain in input queue
            [MarshalAs(UnmanagedType.LPStr)] string? taskId,
            int from, // Source: 400:command, 401: Journal, 402: Test script
            int saveKeyin,  // Usually 0, else 1 for save keyin
            int joutnalKeyin// Usually 0, else 1 for journal keyin
            ) => global::Mdl.mdlInput_sendKeyinExtended(keyinStringIn, literal, position, taskId, from, saveKeyin, joutnalKeyin); // the host stand-in's

        /// <summary>
        /// Passes the defaults described on the parameter list: not literal, not left in the input
        /// queue, sourced as a command, and neither saved nor journaled.
        /// </summary>
        public static void SendKeyin(string keyinStringIn)
        {
            mdlInput_sendKeyinExtended(keyinStringIn, 0, -1, null, 400, 0, 0);
        }

        #endregion

        #region IECSchemaListProvider Members
        /// <summary>
        /// Builds a new list on every read. Schemas from element enablers come first, then those
        /// from object enablers, and enablers whose Schema is null are skipped.
        /// </summary>
        public ECSchemaList SchemaList
        {
            get 
            {
                ECSchemaList schemaList = new ECSchemaList();
                if (null != m_elementPropertyEnablers)
                {
                    foreach (IPropertyEnabler theEnabler in m_elementPropertyEnablers)
                    {
                        IECSchema? schema = theEnabler.Schema;
                        if (null != schema)
                            schemaList.Add(schema);
                    }
                }
                if (null != m_objectPropertyEnablers)
                {
                    foreach (IPropertyEnabler theEnabler in m_objectPropertyEnablers)
                    {
                        IECSchema? schema = theEnabler.Schema;
                        if (null != schema)
                            schemaList.Add(schema);
                    }
                }
                return schemaList;
            }
        }

        EventHandler? m_schemaListChanged;
        /// <summary>
        /// Synchronized accessors on an instance member take a lock on this object, so concurrent
        /// subscribe and unsubscribe calls are serialized.
        /// </summary>
        public event System.EventHandler SchemaListChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_schemaListChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_schemaListChanged -= value;
            }
        }

        /// <summary>
        /// Notify anyone interested that the underlying SchemaList has changed
        /// </summary>
        protected void OnSchemaListChanged()
        {
            // With no subscribers the delegate field is null and nothing is raised. Every add and
            // remove of an enabler calls this.
            if (null != m_schemaListChanged)
                m_schemaListChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Element Properties
        /// <summary>
        /// Add an enabler for Element Properties
        /// </summary>
        /// <param name="enabler"></param>
        public void AddElementPropertyEnabler(IElementPropertyEnabler enabler)
        {
            // The list is created on first use. List.Add accepts duplicates, so an enabler added
            // twice is queried twice and contributes its schema twice.
            if (null == m_elementPropertyEnablers)
                m_elementPropertyEnablers = new List<IPropertyEnabler>();
            m_elementPropertyEnablers.Add(enabler);
            OnSchemaListChanged();
        }

        /// <summary>
        /// Remove an enabler for Element Properties
        /// </summary>
        /// <param name="enabler"></param>
        public void RemoveElementPropertyEnabler(IElementPropertyEnabler enabler)
        {
            if (null == m_elementPropertyEnablers)
                return;
            // List.Remove drops only the first matching entry. The change event is raised even
            // when the enabler was not in the list.
            m_elementPropertyEnablers.Remove(enabler);
            OnSchemaListChanged();
        }

        /// <summary>
        /// Get the list of element property enablers
        /// </summary>
        public List<IPropertyEnabler>? ElementPropertyEnablers
        {
            // Returns the live list, so changes made through it bypass SchemaListChanged.
            get { return m_elementPropertyEnablers; }
        }

        /// <summary>
        /// Get all the properties appropriate for specified element, very much like
        /// the properties node of Designers Item Types info in ecedit.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="categoryMask"></param>
        /// <param name="changeTrack"></param>
        public ECInstanceList GetElementProperties(Element element, ECPropertyPane.PropertyCategory categoryMask, bool changeTrack)
        {
            // The 2D/3D flags are set from the element's own dimension when it is graphic. For a
            // non-graphic Annotation3DRelative element they come from its model. For any other
            // element they keep the list's defaults.
            ECInstanceList ecInstanceList = new ECInstanceList();
            if( element.IsGraphics)
            {
                ecInstanceList.Has3DData = element.Is3d;
                ecInstanceList.Has2DData = !ecInstanceList.Has3DData;
            }
            else
                if( Element.ElementType.Annotation3DRelative == element.Type )
                {
                    var modelRef = element.GetModelReference();
                    ecInstanceList.Has3DData = modelRef.Is3D;
                    ecInstanceList.Has2DData = !ecInstanceList.Has3DData;
                }

            if( null != m_elementPropertyEnablers )
            {
                foreach( IElementPropertyEnabler enabler in m_elementPropertyEnablers )
                {
                    // Marks where this enabler's additions begin, so only newly appended instances
                    // get stamped. Example: with 3 instances already present, an enabler that
                    // appends 2 has indices 3 and 4 stamped.
                    int previousCount = ecInstanceList.Count;
                    try
                    {
                        // The returned status is not checked; whatever the enabler appended is
                        // stamped.
                        PropertyStatus propEnablerReturn = enabler.GetProperties(ecInstanceList, element, categoryMask);

                        for (int i = previousCount; i < ecInstanceList.Count; i++)
                        {
                            IECInstance instance = ecInstanceList[i];
                            // Recording the element and the enabler on each instance lets
                            // GetModelRefFromInstance and later edits find where the instance came
                            // from.
                            instance.ReferenceObject = element;
                            instance.Enabler = enabler;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing enabler only posts its message to the status bar, and the loop
                        // goes on to the next enabler.
                        Bentley.Properties.PropertyManagerApp.Instance.MessageCenter.StatusMessage = e.Message;
                    }
                }
            }

            return ecInstanceList;
        }

        /// <summary>
        /// GetElementInstance method, returning an IECInstance for the given enabler, class and Element
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="mstnElement"></param>
        public IECInstance? GetElementInstance(string? enablerName, string className, Element mstnElement )
        {
            // A null class name yields null without any enabler being asked.
            if (null == className) return null;

            // Walks the singleton's element list. A null enablerName matches every enabler, and
            // the first enabler in registration order to return an instance wins.
            foreach (IElementPropertyEnabler enabler in PropertyManager.Instance.m_elementPropertyEnablers!)
            {
                if (null != enablerName && enablerName != enabler.Name)
                    continue;

                IECInstance? ecInstance;
                if (null != (ecInstance = enabler.GetInstance(className, mstnElement)))
                {
                    ecInstance.Enabler = enabler;
                    ecInstance.ReferenceObject = mstnElement;
                    return ecInstance;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the IECPropertyValue for the specified Element
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="mstnElement"></param>
        public IECPropertyValue ? GetElementPropertyValue(string? enablerName, string ?className, string ?accessString, Element mstnElement)
        {
            IECInstance? ecInstance;
            IECPropertyValue ? propVal = null;

            // Without an access string there is nothing to look up, so the result is null.
            if (null == accessString) return null;

            // An empty class name is handled like a null one and takes the search path below.
            if (null != className && 0 != className.Length)
            {   // we have a class name, just get one
                if (null != (ecInstance = GetElementInstance(enablerName, className, mstnElement)))
                {
                    try
                    {
                        // The indexer throws when the access string is not in the class. That is
                        // swallowed, leaving the result null.
                        propVal = ecInstance[accessString];   // see if the instance has the property we want
                    }
                    catch  {}
                }
            }
            else
            {
                // No class name passed in, we don't know what to look for, search all element property enablers
                ECInstanceList ecInstanceList = new ECInstanceList();
                // Search path: each matching enabler refills the same list with all categories.
                // Only a Success status is examined further.
                foreach (IElementPropertyEnabler enabler in PropertyManager.Instance.m_elementPropertyEnablers!)
                {
                    if (null != enablerName && enablerName != enabler.Name)
                        continue;

                    ecInstanceList.Clear();

                    try
                    {
                        // AllCategories is requested so that a property is found whatever category
                        // it is filed under.
                        PropertyStatus ret = enabler.GetProperties(ecInstanceList, mstnElement, (ECPropertyPane.PropertyCategory.AllCategories));
                        if( PropertyStatus.Success == ret  )
                        {
                            foreach( IECInstance ecInstanceTry in ecInstanceList )
                            {
                                try{
                                    // The first instance whose indexer does not throw supplies the
                                    // value. The break leaves only the inner loop, so a later
                                    // matching enabler overwrites propVal, and the value from the
                                    // last enabler with a match is returned.
                                    propVal = ecInstanceTry[accessString];   // see if the instance has the property we want
                                    ecInstanceTry.Enabler = enabler;
                                    ecInstanceTry.ReferenceObject = mstnElement;
                                    break;
                                    }
                                catch  { }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // An enabler that throws posts its message to the status bar, and the
                        // search goes on.
                        Bentley.Properties.PropertyManagerApp.Instance.MessageCenter.StatusMessage = e.Message;
                    }
                }
            }
            return propVal;
        }

        /// <summary>
        /// Matches the ReadOnlyDelegate signature; instanceData is expected to be an Element. View
        /// elements are judged only by their non-model reference. For all other elements, checks
        /// run in this order: effective lock, then the root element by recursion, then the model's
        /// read-only and active state, then membership in a locked parent component.
        /// </summary>
        private bool ElementIsReadOnly(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {

            Element element = (Element)instanceData;
            // A view is read-only only when it has a non-model reference that is itself read-only;
            // no other check applies to views.
            if (Element.ElementType.View == element.Type)
            {
                Bentley.Internal.MicroStation.Elements.View view = (Bentley.Internal.MicroStation.Elements.View)element;
                ModelReference? nonModelRef = view.NonModelRef;
                if (null != nonModelRef && nonModelRef.IsReadOnly)
                    return true;

                return false;
            }

            if ( element.IsEffectivelyLocked)
                return true;

            // A component is judged by its root element, so every part of a complex element gets
            // the root's answer.
            Element root = element.Root;
            if (root != element)
                return ElementIsReadOnly(root, propertyData, arrayIndex, propVal);

            // An element with no model reference skips the model checks below.
            ModelReference? modelRef = element.GetModelReference();

            if (null != modelRef)
            {
                if (modelRef.IsReadOnly)
                    return true;

                // A model that is neither active, a self-attachment to the active model, nor a
                // non-model counts as read-only.
                if (!modelRef.IsActive && !modelRef.IsSelfAttachmentToActive && !modelRef.IsNonModel)
                    return true;
            }
            // TR 967114 - Disable Property editing for some separately unselectable components of non-editable elements
            if (Bentley.Properties.PropertyManager.UnmodifiableComponent(element))
                return true;

            return false;
        }

        // Need to know if we're dealing with a smart solid or a feature solid since we cannot edit smart solid properties.
        internal static bool IsSmartSolidOrFeatureSolid(Element element)
        {
            // True when the element carries at least one linkage of either of the two listed
            // identifiers.
            return (0 != element.GetLinkagesCount(21038) 
                || (0 != element.GetLinkagesCount(21033)));
        }

        internal static bool IsDisconnect(double doubleVal)
        {
            // Comparing bits rather than doubles makes the check exact and independent of
            // floating-point equality rules.
            return DISCONNECTBITS == BitConverter.DoubleToInt64Bits(doubleVal);
        }

        internal static double DisconnectValue
        {
            // Produces the double whose bits equal DISCONNECTBITS, so
            // IsDisconnect(DisconnectValue) is true.
            get { return BitConverter.Int64BitsToDouble(DISCONNECTBITS); }
        }
 
        /// <summary>
        /// This checks to see if the element is a component that's typically not selectable by itself but may be considered
        /// part of another modify-locked element.
        /// </summary>
        /// <param name="element">The element we're testing</param>
        /// <returns>true if the element is a disallowed component, false if not.</returns>
        public static bool UnmodifiableComponent(Element element)
        {
 	        // Only ancestors are examined, never the element itself, so a top-level element with
 	        // no parent always gives false.
 	        Element? parent = element.Parent;
            while(null != parent)
            {
                var parentType = parent.Type;
                // Any ancestor that is a cell, shared cell, line, complex chain or shape, surface,
                // smart solid or smart surface, or that carries the smart or feature solid
                // linkages, makes the element unmodifiable.
                if ((Element.ElementType.SharedCell == parentType)
                    || (Element.ElementType.CellHeader == parentType)
                    || (Element.ElementType.Line == parentType)
                    || (Element.ElementType.ComplexString == parentType)
                    || (Element.ElementType.ComplexShape == parentType)
                    || (Element.ElementType.Surface == parentType)
                    || (Element.ElementType.SmartSolid == parentType)
                    || (Element.ElementType.SmartSurface == parentType)
                    || IsSmartSolidOrFeatureSolid(parent))
                    return true;

                // Climbs one level at a time until an ancestor matches or the chain ends.
                parent = parent.Parent;
            }
            
            return false;
	    }
		
        /// <summary>
        /// Set the IsReadOnly delegate on the element class that checks if the element is read-only to determine if a property is too.
        /// </summary>
        /// <param name="enablerClass">The Class to set the delegate on</param>
        public static void SetElementReadOnlyDelegate( LightweightClass enablerClass )
        {
            // Reads Instance, so calling this creates the singleton if it does not yet exist.
            enablerClass.IsReadOnlyDelegate = Instance.m_elementReadOnlyDelegate;
        }

        /// <summary>
        /// Evaluate the property specified by access string for the element passed in and return its value, 
        /// is quicker and easier than creating an instance to do so.
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="mstnElement"></param>
        public Object? EvaluateElementProperty(string? enablerName, string? className, string? accessString, Element mstnElement)
        {
            IECPropertyValue? propVal;
            // Uses the same lookup rules as GetElementPropertyValue and unwraps the value to its
            // native .NET form. Null means no property was found.
            if ((propVal = GetElementPropertyValue(enablerName, className, accessString, mstnElement)) != null)
                return propVal.NativeValue;

            return null;
        }

        #endregion

        #region Non-element Properties
        /// <summary>
        /// Add an enabler for Object Properties
        /// </summary>
        /// <param name="enabler"></param>
        public void AddObjectPropertyEnabler(IObjectPropertyEnabler enabler)
        {
            // Mirrors AddElementPropertyEnabler for enablers that handle non-element objects.
            if (null == m_objectPropertyEnablers)
                m_objectPropertyEnablers = new List<IPropertyEnabler>();

            m_objectPropertyEnablers.Add(enabler);
            this.OnSchemaListChanged();
        }

        /// <summary>
        /// Remove an enabler for Object Properties
        /// </summary>
        /// <param name="enabler"></param>
        public void RemoveObjectPropertyEnabler(IObjectPropertyEnabler enabler)
        {
            if (null == m_objectPropertyEnablers)
                return;
            // Like the element version, this removes only the first match and raises the event
            // even when nothing was removed.
            m_objectPropertyEnablers.Remove(enabler);
            this.OnSchemaListChanged();
        }

        /// <summary>
        /// Get the list of object property enablers
        /// </summary>
        public List<IPropertyEnabler>? ObjectPropertyEnablers
        {
            // Returns the live list, not a copy.
            get { return m_objectPropertyEnablers; }
        }

        /// <summary>
        /// Get the object property enabler for the specified enabler name
        /// </summary>
		/// <param name="enablerName">Name of the enabler</param>
        public IObjectPropertyEnabler ? GetObjectPropertyEnabler(string enablerName)
        {
            if (null != m_objectPropertyEnablers)
            {
                foreach (IObjectPropertyEnabler objEnabler in m_objectPropertyEnablers)
                {
                    // enablerName must not be null because Equals is called on it. The comparison
                    // is ordinal and case-sensitive, and the first enabler in registration order
                    // with that name is returned.
                    if (enablerName.Equals(objEnabler.Name))
                        return objEnabler;
                }
            }
            return null;
        }

        /// <summary>
        /// Get all the properties appropriate for specified object
        /// </summary>
        /// <param name="sourceObj">The source object</param>
        public ECInstanceList GetObjectProperties(object sourceObj)
        {
            ECInstanceList ecInstanceList = new ECInstanceList();
            Bentley.Internal.MicroStation.DgnFileObject? dgnFileObject = null;
            ModelReference? modelRef = null;

            // A model reference is used directly, and a DGN file object supplies its model
            // reference. For any other source object the 2D/3D flags keep their defaults.
            if ((modelRef = sourceObj as ModelReference) == null)
            {
                if ((dgnFileObject = sourceObj as Bentley.Internal.MicroStation.DgnFileObject) != null)
                {
                    modelRef = dgnFileObject!.ModelReference;
                }
            }

            if (null != modelRef)
            {
                ecInstanceList.Has3DData = modelRef.Is3D;
                ecInstanceList.Has2DData = !ecInstanceList.Has3DData;
            }

            if (null != m_objectPropertyEnablers)
            {
                foreach (IObjectPropertyEnabler objEnabler in m_objectPropertyEnablers)
                {
                    // As in GetElementProperties, only the instances this enabler appended are
                    // stamped with the source object and the enabler.
                    int previousCount = ecInstanceList.Count;
                    try
                    {
                        PropertyStatus propEnablerReturn = objEnabler.GetProperties(ecInstanceList, sourceObj);

                        for (int i = previousCount; i < ecInstanceList.Count; i++)
                        {
                            IECInstance instance = ecInstanceList[i];
                            instance.ReferenceObject = sourceObj ;
                            instance.Enabler = objEnabler;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A failing object enabler only posts its message; the remaining enablers
                        // still run.
                        Bentley.Properties.PropertyManagerApp.Instance.MessageCenter.StatusMessage = e.Message;
                    }
                }
            }
            return ecInstanceList;
        }

        /// <summary>
        /// GetObjectInstance method, returning an IECInstance for the given enabler, class and source Object
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="srcObject"></param>
        public IECInstance? GetObjectInstance(string? enablerName, string? className, object srcObject)
        {
            // A null class name yields null.
            if ( null == className ) return null;

            // The first enabler, in registration order, that returns an instance for the class
            // wins. A null enablerName lets every enabler try.
            foreach (IObjectPropertyEnabler objEnabler in PropertyManager.Instance.m_objectPropertyEnablers!)
            {
                if (null != enablerName && enablerName != objEnabler.Name)
                    continue;
                IECInstance? ecInstance;
                if (null != (ecInstance = objEnabler.GetInstance(className, srcObject)))
                {
                    ecInstance.Enabler = objEnabler;
                    ecInstance.ReferenceObject = srcObject;
                    return ecInstance;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the IECPropertyValue for the specified source object
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="srcObject"></param>
        public IECPropertyValue ?GetObjectPropertyValue(string? enablerName, string? className, string? accessString, object srcObject)
        {
            IECInstance ?ecInstance;
            IECPropertyValue ?propVal = null;

            if (null == accessString) return null;

            // An empty class name falls through to the search over all object enablers.
            if ( null != className && className.Length != 0)
            {   // we have a class name, just get one
                if (null != (ecInstance = GetObjectInstance(enablerName, className, srcObject)))
                {
                    try
                    {
                        // An unknown access string makes the indexer throw. That is swallowed, so
                        // the result is null.
                        propVal = ecInstance[accessString];   // see if the instance has the property we want
                    }
                    catch { }
                }
            }
            else
            {
                // No class name passed in, we don't know what to look for, search all object property enablers
                ECInstanceList ecInstanceList = new ECInstanceList();
                // Each matching enabler refills the shared list, and only a Success status is
                // searched.
                foreach (IObjectPropertyEnabler objEnabler in PropertyManager.Instance.m_objectPropertyEnablers!)
                {
                    if (null != enablerName && enablerName != objEnabler.Name)
                        continue;

                    ecInstanceList.Clear();

                    try
                    {
                        PropertyStatus ret = objEnabler.GetProperties(ecInstanceList, srcObject);
                        if (PropertyStatus.Success == ret)
                        {
                            foreach (IECInstance ecInstanceTry in ecInstanceList)
                            {
                                try
                                {
                                    // The break ends only the inner loop, so a later enabler with
                                    // a match replaces propVal, and the last match is returned.
                                    propVal = ecInstanceTry[accessString];   // see if the instance has the property we want
                                    ecInstanceTry.Enabler = objEnabler;
                                    ecInstanceTry.ReferenceObject = srcObject;
                                    break;
                                }
                                catch { }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Bentley.Properties.PropertyManagerApp.Instance.MessageCenter.StatusMessage = e.Message;
                    }
                }
            }
            return propVal;
        }

        /// <summary>
        /// Evaluate the property specified by access string for the source object passed in and return its value, 
        /// is quicker and easier than creating an instance to do so.
        /// </summary>
        /// <param name="enablerName"></param>
        /// <param name="className"></param>
        /// <param name="accessString"></param>
        /// <param name="srcObject"></param>
        public Object? EvaluateObjectProperty(string? enablerName, string? className, string? accessString, object srcObject)
        {
            IECPropertyValue? propVal;
            // Returns the native value, or null when no enabler yields the property.
            if ((propVal = GetObjectPropertyValue(enablerName, className, accessString, srcObject)) != null)
                return propVal.NativeValue;
            return null;
        }
        #endregion

        #region PropertyFilters
        /// <summary>
        /// Add an IECPropertyFilter to the list of property filters.
        /// </summary>
        /// <param name="filter"></param>
        public void AddPresentationFilter(IECPresentationFilter filter)
        {
            // Filters are kept in the order they are added.
            if( null == m_propertyFilters )
                m_propertyFilters = new ECFilterList();
            m_propertyFilters.Add( filter );
        }

        public void AddContextMenuProvider(IECContextMenuProvider provider)
        {
            // Menu providers are also kept in insertion order; the user property filter is added
            // here by Instance.
            if( null == m_menuProviders )
                m_menuProviders = new ECMenuProviderList();
            m_menuProviders.Add( provider );
        }

        public ECFilterList? PropertyFilters { get { return m_propertyFilters; } }
        public ECMenuProviderList? MenuProviders { get { return m_menuProviders; } }

        #endregion

        internal string DisconnectString
        {
            get
            {
                // Looked up once. GetLocalizedString never returns null, so the cache is always
                // filled after the first read.
                if( null == m_disconnectString )
                    m_disconnectString = GetLocalizedString("Disconnect");
                return m_disconnectString;
            }
        }

        #region Public properties
        /// <summary>
        /// Lazily builds the singleton. The field is assigned before add-on assemblies load, so an
        /// add-on that reads Instance while registering enablers gets this same object instead of
        /// building another. Next the user filter is created from the expanded MS_DATA path and
        /// added both as a presentation filter and as a menu provider. Finally the expression
        /// evaluator is loaded if needed so the symbol provider can be attached.
        /// </summary>
        [InstanceOnLoad]
        static public PropertyManager Instance
        {
            get
            {
                if (null == s_propertyManager)
                {
                    s_propertyManager = new PropertyManager();
                    // Loads the assemblies named by MS_PROPERTYENABLER_APPS and runs their members
                    // marked InstanceOnLoad; this is where add-on enablers register.
                    AddIn.LoadAssemblyListByConfigVar("MS_PROPERTYENABLER_APPS", "PROPERTYMANAGER", typeof(InstanceOnLoadAttribute), false, null);	// load any additional enablers;

                    String expandVal = MdlConfigVar.GetExpandedConfigVar("MS_DATA");  
                    UserPropertyFilter userPropFilter = new UserPropertyFilter( s_propertyManager, expandVal );
                    s_propertyManager.AddPresentationFilter(userPropFilter);
                    s_propertyManager.AddContextMenuProvider( userPropFilter );

                    // The library add-in is loaded only when no evaluator is set. The next
                    // statement dereferences the evaluator either way.
                    if (null == NamedExpressionManager.ExpressionEvaluator)
                    {
                        AddIn.LoadLibraryAddIn("bentley.expressionevaluator", "EVALUATOR", "DefaultDomain", "");
                    }

                    NamedExpressionManager.ExpressionEvaluator.SymbolManager.AddSymbolsProvider(new SymbolProvider());
                    // Touches the DesignLinks manager during singleton creation.
                    DesignLinks.DesignLinks.GetManager();
                }
                return s_propertyManager;
            }
        }
        #endregion

        /// <summary>
        /// Modeless path: a fill-docked pane is placed in a host form attached as a top-level
        /// window. The form is then docked on the left, kept from docking horizontally, and shown
        /// without blocking.
        /// </summary>
        public static void ShowElementSet(IElementListProvider elementListProvider, AddIn addIn)
        { 
            Adapter form = new Adapter();
            form.Name = "BentleyPropertyManager";
            ElementPropertyPane epp = new ElementPropertyPane(elementListProvider, "testProp", true, addIn);
            epp.Dock = DockStyle.Fill;
            form.Controls.Add(epp);
            form.Size = new Size(300, 900);
            form.AttachAsTopLevelForm(addIn, true);

            WindowManager wm = WindowManager.GetForMicroStation();
            WindowContent window = wm.DockPanel(form, form.Name, form.Name, DockLocation.Left);
            window.CanDockHorizontally = false;

            form.Show();

        }
        /// <summary>
        /// Modal path: the pane is not fill-docked, the form is attached without docking, and
        /// Application.Run runs a message loop that returns only when the form closes.
        /// </summary>
        public static void ShowElementSetModal(IElementListProvider elementListProvider, AddIn addIn)
        {
            Adapter form = new Adapter();
            form.Name = "BentleyPropertyManager";
            ElementPropertyPane epp = new ElementPropertyPane(elementListProvider, "testProp", true, addIn);
            form.Controls.Add(epp);

            form.Size = new Size(300, 900);
            form.AttachAsTopLevelForm(addIn, false, form.Name);
            Application.Run(form);
        }

        #region Localization

        static private string GetLocalizedString(ResourceManager resourceManager, string key)
        {
            // A missing key comes back as a visible marker instead of null. For example, a missing
            // "Disconnect" becomes "XX-Disconnect-XX".
            return resourceManager.GetString(key) ?? String.Format("XX-{0}-XX", key);
        }

        /// <summary>
        /// Get a localized string for the specified string
        /// </summary>
        /// <param name="key">string to localize</param>
        static public string GetLocalizedString(string key)
        {
            // The resource manager reads the "LocalizableStrings" resources from this class's
            // assembly and is created on first call only.
            if (null == s_stringResourceManager)
            {
                Assembly ?ourAssembly = System.Reflection.Assembly.GetAssembly(typeof(PropertyManager));
                s_stringResourceManager = new ResourceManager("LocalizableStrings", ourAssembly);
            }
            return GetLocalizedString(s_stringResourceManager, key);
        }

        #endregion

        /// <summary>
        /// An event handler for drag and drop operations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dragEventArgs"></param>
        static internal void HandleDragDrop(object sender, DragEventArgs dragEventArgs)
        {
            // Only ECObjects drag data is accepted. Accepting it sets the copy effect and writes
            // its moniker, enabler, class and access string to the console; nothing else happens
            // on drop.
            IDataObject dataObject = dragEventArgs.Data;
            if (dataObject.GetDataPresent(typeof(Bentley.ECObjects.UI.ECObjectsDragDropData)))
            {
                Bentley.ECObjects.UI.ECObjectsDragDropData? dragDropData;
                if ((dragDropData = (dataObject.GetData(typeof(Bentley.ECObjects.UI.ECObjectsDragDropData))) as Bentley.ECObjects.UI.ECObjectsDragDropData) != null)
                {
                    dragEventArgs.Effect = DragDropEffects.Copy;
                    System.Console.WriteLine("Dropped valid data: {0}:{1}.{2}.{3}", dragDropData.Moniker, dragDropData.Enabler, dragDropData.ClassName, dragDropData.AccessString);
                }
            }
        }

        /// <summary>
        /// An event handler for drag and drop operations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dragEventArgs"></param>
        static internal void HandleDragOver(object sender, DragEventArgs dragEventArgs)
        {
            // Setting Effect to Copy while dragging is what lets the drop land on the control.
            IDataObject dataObject = dragEventArgs.Data;
            if (dataObject.GetDataPresent(typeof(Bentley.ECObjects.UI.ECObjectsDragDropData)))
            {
                Bentley.ECObjects.UI.ECObjectsDragDropData? dragDropData;
                if ((dragDropData = (dataObject.GetData(typeof(Bentley.ECObjects.UI.ECObjectsDragDropData))) as Bentley.ECObjects.UI.ECObjectsDragDropData) != null)
                {
                    dragEventArgs.Effect = DragDropEffects.Copy;
                    System.Console.WriteLine("Dragging over valid data: {0}:{1}.{2}.{3}", dragDropData.Moniker, dragDropData.Enabler, dragDropData.ClassName, dragDropData.AccessString);
                }
                string? htmlString;
                // HTML data on the clipboard object is only logged and does not change the drag
                // effect.
                if( null != (htmlString = (string)dataObject.GetData( DataFormats.Html )) )
                {
                    System.Console.WriteLine("Dragging over HTML data: {0}", htmlString );
                }

            }
        }

        // Test method for verifying DragDrop.  Load the PropertyManager app and keyin
        // PMGR TESTDROP
        // Which will create form with a control that allows drag/drop.  Then in the
        // property manager drag a property or entire category to the form to see what
        // data you're getting
        [KeyinExpose]
        static public void TestDrop(string unparsed)
        {
            // The form is shown without docking or top-level attachment. DragOver must set an
            // effect for DragDrop to fire.
            Adapter form = new Adapter();
            Control c = new Control();
            c.AllowDrop = true;
            c.Dock = DockStyle.Fill;

            c.DragDrop += new DragEventHandler(HandleDragDrop);
            c.DragOver += new DragEventHandler(HandleDragOver);

            form.Controls.Add(c);
            form.Size = new Size(300, 900);
            form.Show();
        }

        static public void DumpFormatInstance(ECInstanceXmlStreamWriter writer, string formatterName)
        {
            // Tracks the class of the first control instance so the second is written only when
            // its class differs. Two instances of the same class produce a single entry.
            IECClass ?lastClass = null;

            IECPropertyValueFormatter? valueFormatter = ECPropertyPane.GetPropertyValueFormatter(formatterName);
            // An unknown formatter name writes nothing.
            if (null == valueFormatter)
                return;
            IECInstance? ecInstance = valueFormatter.GetFormatControl(0, true);
            if (null != ecInstance)
            {
                lastClass = ecInstance.ClassDefinition;
                writer.Serialize(ecInstance);
            }

            ecInstance = valueFormatter.GetFormatControl(1, true);
            if (null != ecInstance)
            {
                if( ecInstance.ClassDefinition != lastClass)
                    writer.Serialize(ecInstance);
            }

        }

        [KeyinExpose]
        static public void DumpAllStyles(string unparsed)
        {
            // A missing or empty key-in argument falls back to a default file name.
            if (null == unparsed || unparsed.Length == 0)
                unparsed = "AllFormattingStyles";

            String outPath = MdlConfigVar.GetExpandedConfigVar("_USTN_OUT");

            // The path is joined by plain string concatenation, so any separator must come from
            // the value of _USTN_OUT.
            String saveName = outPath + unparsed;
            // The extension test is case-insensitive. For example, "Styles.XML" is kept as is,
            // while "Styles" becomes "Styles.xml".
            String testName = saveName.ToLower();
            // add the xml extension if it wasn't typed
            if (!testName.EndsWith(".xml"))
                saveName += ".xml";

            FileInfo ?fi = new FileInfo(saveName);
            // FileInfo.Create creates the file or overwrites an existing one.
            FileStream fs = fi.Create();


            ECInstanceXmlStreamWriter writer = new ECInstanceXmlStreamWriter(fs);
            ECSchemaXmlStreamWriter schemaWriter = new ECSchemaXmlStreamWriter(fs);

            // The formatter schema is written to the stream ahead of the instance entries, and
            // both writers share the same stream.
            schemaWriter.Serialize(Bentley.Properties.PropertyFormatter.Schema);

            DumpFormatInstance(writer, "Area");
            DumpFormatInstance(writer, "DirectionArea");
            DumpFormatInstance(writer, "Angle");
            DumpFormatInstance(writer, "Coordinates");
            DumpFormatInstance(writer, "Distance");
            DumpFormatInstance(writer, "Level");
            DumpFormatInstance(writer, "ElementClass");
            DumpFormatInstance(writer, ECObjects.ECObjects.BooleanType.Name);
            DumpFormatInstance(writer, ECObjects.ECObjects.DateTimeType.Name);
            DumpFormatInstance(writer, ECObjects.ECObjects.DoubleType.Name);
            DumpFormatInstance(writer, ECObjects.ECObjects.PointType.Name);
            DumpFormatInstance(writer, ECObjects.ECObjects.StringType.Name);
            DumpFormatInstance(writer, "PropertyManagerFileSize");
            DumpFormatInstance(writer, "PropertyManagerFileName");

            fs.Close();
        }

#region Mixed mode PropertyManager contexts and Trying to Mix modal and Modeless
        /// <summary>
        /// Matches by exact, case-sensitive name, first on the class itself and then depth-first
        /// through every base class. A class with no base classes matches only by its own name.
        /// </summary>
        static internal bool ClassMatches(IECClass classDefinition, string className)
        {
            if( className.Equals( classDefinition.Name ) )
                return true;
            IECClass[] baseList;
            if( null != (baseList = classDefinition.BaseClasses) )
            {
                foreach( IECClass theBase in baseList )
                {
                    if( ClassMatches( theBase, className ) )
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Create an ECInstanceListSet that is a modal copy of the ModeLess one.  Properties in the
        /// Modal list are copies of properties that are read only but unchangable
        /// </summary>
        /// <param name="ecInstanceSet"></param>
        /// <returns></returns>
        public static ECInstanceListSet MakeModalCopy(ECInstanceListSet ecInstanceSet)
        {
            foreach (ECInstanceList list in ecInstanceSet)
            {
                foreach (IECInstance instance in list)
                {
                    IObjectPropertyEnabler? objEnabler = instance.Enabler as IObjectPropertyEnabler;
                    if (null != objEnabler)
                    {
                        IECSchema? schema = objEnabler.Schema;
                    }
                    else
                    {
                        IElementPropertyEnabler? elemEnabler = instance.Enabler as IElementPropertyEnabler;
                        if (null != elemEnabler)
                        {
                            IECSchema? schema = elemEnabler.Schema;
                        }
                    }
                }
            }
            // The copy itself is made by the property pane.
            return ECPropertyPane.MakeModalCopy(ecInstanceSet);
        }

        /// <summary>
        /// Accept the ModalCopy and assigns them back to the corresponding original ECInstanceList
        /// </summary>
        /// <param name="target">ECInstanceListSet to receive the changes</param>
        /// <param name="source">ECInstanceListSet that will donate the changes</param>
        public static void AcceptModalCopy(ECInstanceListSet target, ECInstanceListSet source)
        {
            // Changes are written back by the property pane's own accept routine.
            ECPropertyPane.AcceptModalCopy(target, source);
        }


#endregion

#region Utlity functions

        /// <summary>
        /// Divides each coordinate by the model's UORs per meter. For example, at 10000 UORs per
        /// meter, x = 25000 becomes 2.5.
        /// </summary>
        public static void UORsToMeters(ref DPoint3d point, ModelReference modelRef)
        {
            var uorsPerPower = modelRef.UORsPerMeter;
            point.x = point.x / uorsPerPower;
            point.y = point.y / uorsPerPower;
            point.z = point.z / uorsPerPower;
        }
        /// <summary>
        /// Inverse of the point overload above: each coordinate is multiplied by UORs per meter.
        /// </summary>
        public static void MetersToUORs(ref DPoint3d point, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMeter;
            point.x = point.x * uorsPerPower;
            point.y = point.y * uorsPerPower;
            point.z = point.z * uorsPerPower;
        }
        /// <summary>
        /// For example, 5000 UORs at 10000 UORs per meter gives 0.5 meters.
        /// </summary>
        public static double UORsToMeters(double distance, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMeter;
            return distance / uorsPerPower;
        }
        public static double MetersToUORs(double distance, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMeter;
            return distance * uorsPerPower;
        }
        /// <summary>
        /// Area scales by the square of the factor. At 10000 UORs per meter, 5e8 square UORs
        /// becomes 5 square meters.
        /// </summary>
        public static double UORsSquaredToMetersSquared(double area, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMeter;
            return area / ( uorsPerPower * uorsPerPower);
        }
        /// <summary>
        /// Volume scales by the cube of the factor. At 10000 UORs per meter, 2e12 cubic UORs
        /// becomes 2 cubic meters.
        /// </summary>
        public static double UORsCubedToMetersCubed(double volume, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMeter;
            return volume / (uorsPerPower * uorsPerPower * uorsPerPower);
        }
        /// <summary>
        /// Converts through UORs: master units times UORs per master unit gives UORs, and dividing
        /// by UORs per meter gives meters. With 10 UORs per master unit and 10000 per meter, 2500
        /// becomes 2.5.
        /// </summary>
        public static double MasterUnitsToMeters(double distance, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMasterUnit;
            double uorsPower = modelRef.UORsPerMeter;
            return distance * uorsPerPower / uorsPower;
        }
        /// <summary>
        /// The exact inverse of MasterUnitsToMeters. With the same factors, 2.5 meters becomes 2500
        /// master units.
        /// </summary>
        public static double MetersToMasterUnits(double distance, ModelReference modelRef)
        {
            double uorsPerPower = modelRef.UORsPerMasterUnit;
            double uorsPower = modelRef.UORsPerMeter;
            return distance * uorsPower / uorsPerPower;
        }

        /// <summary>
        /// Tries a named PNG icon at the list's image size first, then falls back to the plain
        /// named icon's bitmap. The result is whatever the list's add call returns, or -1 when
        /// neither form yields an image.
        /// </summary>
        public int AddNamedImage(NamedImageList imageList, string name)
        {
            Size size = imageList.ImageList.ImageSize;
            var icon = new MicroStation.WinForms.Icon(name, MicroStation.WinForms.IconType.NamedPng, MicroStation.WinForms.IconStyle.None,
                MicroStation.WinForms.ColorIndex.ByCell, ref size);
            if (null != icon)
            {
                // The clone is taken before Dispose, so the list keeps an image that outlives the
                // wrapper.
                System.Drawing.Icon ?iconImage = (System.Drawing.Icon?)icon.GetIcon()?.Clone();     // A copy: disposing of icon releases its icon.
                icon.Dispose();     // Dispose of icon, we don't need it any more and will just end up leaking.
                if (null != iconImage)
                    return imageList.AddNamedIcon(name, iconImage);
            }
            icon = new MicroStation.WinForms.Icon(name, MicroStation.WinForms.IconStyle.None);
            if (null != icon)
            {
                // The bitmap is cloned for the same reason: disposing the wrapper would release
                // the original.
                Image? image = (Image?)icon.GetBitmap()?.Clone();     // A copy: disposing of icon releases its bitmap.
                icon.Dispose();
                if (null != image)
                    return imageList.AddNamedImage(name, image);
            }
            return -1;
        }

        /// <summary>
        /// Converts doubleVal in place between the property's preferred unit and the given base
        /// unit, with the flag choosing the direction. Properties without a unit specification are
        /// left alone. When the value cannot be resolved to a full instance with a schema, a
        /// warning is logged. When the two units cannot be converted, an error is logged. In both
        /// of those cases doubleVal is left unchanged.
        /// </summary>
        internal static void ConvertECUnits(Unit microstationBaseUnit, IECPropertyValue propVal, ref double doubleVal, bool convertToMicrostationBaseUnits)
        {
            if (null == propVal.Property.GetCustomAttributes(UnitsConstants.UnitSpecification))    // If no unit spec, nothing to do
                return;

            // The unit lookup needs the full property value behind a lightweight one.
            IECPropertyValue? propFromInstance = LightweightHelper.GetHeavyweightPropertyValue(propVal);

            if (null == propFromInstance || null == propFromInstance.Property.ClassDefinition.Schema)
            {
                Log.warning(String.Format("ConvertECUnits: can't handle PropertyValue - {0}:{1}", propVal.Property.ClassDefinition.Name, propVal.Property.Name));
                return;
            }

            Unit prefUnitSpec = ECSchemaUnitsManager.GetPropertyValueUnit(propFromInstance);
            if (null != prefUnitSpec)
            {
                // With the flag set, the value goes from the preferred unit to the base unit;
                // without it, from the base unit to the preferred unit.
                Unit fromUnit = convertToMicrostationBaseUnits ? prefUnitSpec : microstationBaseUnit;
                Unit toUnit = convertToMicrostationBaseUnits ? microstationBaseUnit : prefUnitSpec;
                if( toUnit.CanConvertBetween( fromUnit ) )
                    doubleVal = toUnit.ConvertFrom(doubleVal, fromUnit);
                else
                    Log.error(String.Format("ConvertECUnits: can convert units from \"{0}\" to \"{1}\"", fromUnit.ToString(), toUnit.ToString()));
            }
        }

#endregion
    }
}
