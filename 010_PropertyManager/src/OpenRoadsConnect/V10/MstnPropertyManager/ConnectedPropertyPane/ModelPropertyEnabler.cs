/*
 * Supplies the property pane with properties for models, model items, reference attachments and
 * named groups, built as lightweight EC classes whose values are not stored but read and written
 * through delegates. Each delegate receives the source object as instance data and a
 * ModelPropertySelector as property data, casts both, and switches on the selector to reach the
 * matching member of the model, its sheet definition, the attachment or the named group.
 * GetProperties picks which class instances to return from the source object's runtime type. The
 * classes, and the schema that holds them, are built lazily on first access and then reused. The
 * constructor must run first: it creates the shared value types, categories and extended types
 * that the Fill methods pass into every property, and it registers the enabler with the
 * PropertyManager.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.UI;
using Bentley.ECXAttributes;

namespace Bentley.Properties.Model
    {
    using NamedGroup = Bentley.Internal.MicroStation.Elements.NamedGroup;

    [InstanceOnLoad]
    public class ModelPropertyEnabler : BaseObjectPropertyEnabler
        {
        /// <summary>
        /// Built once by the Schema getter and returned unchanged on every later access.
        /// </summary>
        private IECSchema m_schema;
        /// <summary>
        /// Each class field stays null until its getter builds and fills it, and later calls reuse
        /// that object. Every instance the enabler returns for one kind of source therefore shares
        /// one class definition.
        /// </summary>
        private LightweightClass m_generalPropertiesClass;
        private LightweightClass m_generalItemPropertiesClass;
        private LightweightClass m_sheetPropertiesClass;
        private LightweightClass m_attachmentPropertiesClass;
        private LightweightClass m_namedGroupPropertiesClass;
        private LightweightClass m_ngDesignLinksPropertiesClass;
        private LightweightClass m_drawingPropertiesClass;

        /// <summary>
        /// Value types for ModelItem sources. Each has a getter and a null setter, so the item
        /// properties can only be read.
        /// </summary>
        private LightweightInt32Type m_itemInt;
        private LightweightBooleanType m_itemBoolean;
        private LightweightStringType m_itemString;
        /// <summary>
        /// Value types shared by the model, sheet, drawing and attachment properties. Each pairs a
        /// getter with a setter, and both dispatch on the selector carried as property data.
        /// </summary>
        private LightweightInt32Type m_int;
        private LightweightBooleanType m_boolean;
        private LightweightDoubleType m_double;
        private LightweightStringType m_string;
        private LightweightDPoint3dType m_point3d;
        /// <summary>
        /// Not built in the constructor; the ScaleType getter creates it the first time a scale
        /// property is made.
        /// </summary>
        private LightweightScaleType m_scaleType;
        /// <summary>
        /// Stored in the CellType property for a model that cannot be placed as a cell. The
        /// CellType pick list pairs it with the localized None label, and SetIntDelegate turns it
        /// back into CanBePlacedAsCell set to false.
        /// </summary>
        private const int CannotBePlacedAsCell = -1;
        /// <summary>
        /// Static, so every enabler instance shares it. The constructor replaces the sheet category
        /// on each run but creates the drawing category only while that field is still null.
        /// </summary>
        private static IECInstance s_sheetCategory = null;
        private static IECInstance s_drawingPropertiesCategory = null;
        /// <summary>
        /// Extended types whose type converters supply the pick lists for the model Type property
        /// and the attachment NamedGroup and Presentation properties.
        /// </summary>
        private IECInstance m_modelType;
        private IECInstance m_namedGroupType;
        private IECInstance m_displayStyleType;

        public ModelPropertyEnabler ()
            : base ("ModelPropertyEnabler", PropertyManager.GetLocalizedString("Model Properties"))
            {
            // The item types get no setter, while the general types below get both directions.
            // This is the only thing that makes ModelItem properties read-only, apart from the
            // class-level delegate.
            m_itemInt = new LightweightInt32Type (GetItemIntDelegate, null);
            m_itemBoolean = new LightweightBooleanType (GetItemBooleanDelegate, null);
            m_itemString = new LightweightStringType (GetItemStringDelegate, null);

            // These five objects are handed to nearly every property in the Fill methods, so one
            // getter and one setter per value kind serve dozens of properties, told apart only by
            // their selector.
            m_int = new LightweightInt32Type (GetIntDelegate, SetIntDelegate);
            m_boolean = new LightweightBooleanType (GetBooleanDelegate, SetBooleanDelegate);
            m_double = new LightweightDoubleType (GetDoubleDelegate, SetDoubleDelegate);
            m_string = new LightweightStringType (GetStringDelegate, SetStringDelegate);
            m_point3d = new LightweightDPoint3dType (GetDPoint3dDelegate, SetDPoint3dDelegate);

            // Only the integer and string types get extra delegates. IntReadOnlyDelegate can lock
            // VisibleEdgeDisplay for each attachment, and StringIsNullDelegate reports drawing
            // values as null when their data cannot be collected.
            m_int.IsReadOnlyDelegate = IntReadOnlyDelegate;
            m_string.IsNullDelegate = StringIsNullDelegate;

            // Uses the same sort value of 100000 as the drawing category below and the attachment
            // category built in FillAttachmentModelProperties.
            s_sheetCategory = ECPropertyPane.CreateCategory ("Sheet", PropertyManager.GetLocalizedString("Sheet"), null, 100000);

            if (null == s_drawingPropertiesCategory)
                s_drawingPropertiesCategory = ECPropertyPane.CreateCategory ("Drawing", PropertyManager.GetLocalizedString("DrawingPropertiesCategory"), null, 100000);

            // Each extended type is tied to one nested converter class below. A property uses it
            // only after it receives the type through SetExtendedType in a Fill method.
            m_modelType = ECPropertyPane.CreateExtendedType ("ModelType");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_modelType, typeof (ModelTypeConverter));

            m_namedGroupType = ECPropertyPane.CreateExtendedType ("NamedGroupType");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_namedGroupType, typeof (NamedGroupTypeConverter));

            m_displayStyleType = ECPropertyPane.CreateExtendedType ("DisplayStyleType");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_displayStyleType, typeof (DisplayStyleTypeConverter));

            // Registration comes last, after every field the Fill methods rely on has been set, so
            // the enabler is complete before the PropertyManager can use it.
            PropertyManager.Instance.AddObjectPropertyEnabler (this);
            }

        public override IECSchema Schema
            {
            get
                {
                if (this.m_schema == null)
                    {
                    // On first access this adds all seven classes in a fixed order, and each add
                    // builds its class through the lazy getter. After that the schema and its
                    // classes live as long as the enabler.
                    this.m_schema = new ECSchema ("DgnModelSchema", 1, 0, "dgnmodel");
                    this.m_schema.AddClass (this.GeneralModelPropertiesClass);
                    this.m_schema.AddClass (this.GeneralModelItemPropertiesClass);
                    this.m_schema.AddClass (this.SheetModelPropertiesClass);
                    this.m_schema.AddClass (this.AttachmentModelPropertiesClass);
                    this.m_schema.AddClass (this.NamedGroupPropertiesClass);
                    this.m_schema.AddClass (this.NamedGroupDesignLinksPropertiesClass);
                    this.m_schema.AddClass (this.DrawingPropertiesClass);
                    }

                return this.m_schema;
                }
            }

        /*---------------------------------------------------------------------------------**//**
        * Model Item Delegates
        +---------------+---------------+---------------+---------------+----------------------*/
        private int GetItemIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            // Reads from a ModelItem. Only the Type selector has a value, which is the item's type
            // enum cast to int; any other selector reads 0.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelItem modelInfo = (ModelItem)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.Type:
                    return (int)modelInfo.Type;
                }

            return 0;
            }

        private int GetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            // Serves the integer properties of both plain models and attachments. The cast to
            // ModelReference also succeeds for attachments, because GetProperties reaches the
            // attachment branch only for objects that already passed its ModelReference test.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            // refAttach is non-null only for an attachment, so the attachment selectors below
            // depend on being asked only by instances of the attachment class.
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment; // could also have a model

            switch (propertySelector)
                {
                case ModelPropertySelector.Type:
                    return modelRef.ExtendedType;
                case ModelPropertySelector.CellType:
                    // A model that cannot be a cell reports CannotBePlacedAsCell (-1) instead of
                    // its stored CellType, so the pick list shows None.
                    if (modelRef.CanBePlacedAsCell)
                        return (int)modelRef.CellType;
                    else
                        return CannotBePlacedAsCell;
                case ModelPropertySelector.SheetNumber:
                {
                    // Sheet values live on the model's sheet definition, reached through
                    // ModelHandle, not on the reference itself. The unsigned sheet number is cast
                    // to int for the Int32 type.
                    ModelHandle model = modelRef.ModelHandle;
                    return (int)model.SheetDefinition.SheetNumber;
                }
                case ModelPropertySelector.Slot:
                    // Slot, DisplayPriority and NestDepth are returned as they are; the
                    // enum-valued members below are cast to int, so their values line up with the
                    // int arrays of the matching pick lists.
                    return refAttach.Slot;
                case ModelPropertySelector.DisplayOverrides:
                    return (int)refAttach.NestOverride;
                case ModelPropertySelector.NewLevelDisplay:
                    return (int)refAttach.NewLevelDisplay;
                case ModelPropertySelector.GlobalLineStyleScale:
                    return (int)refAttach.GlobalLineStyleScale;
                case ModelPropertySelector.Priority:
                    return refAttach.DisplayPriority;
                case ModelPropertySelector.ActivateStatus:
                    return (int)refAttach.ActivateStatus;
                // The level is held unsigned and cast to int here; SetIntDelegate casts the edited
                // value back to uint.
                case ModelPropertySelector.Level:
                    return (int)refAttach.Level;
                case ModelPropertySelector.NestDepth:
                    return refAttach.NestDepth;
                case ModelPropertySelector.NestedAttachments:
                    return (int)refAttach.NestMode;
                case ModelPropertySelector.VisibleEdgeDisplay:
                    return (int)refAttach.VisibleEdgeDisplay;
                }

            // Any selector without a case reads 0.
            return 0;
            }

        private void SetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, int valueIn)
            {
            // Writes back an edit from the pane. Slot, Priority and ActivateStatus have getters
            // but no case here, so an edit to them changes nothing.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            // Enum-valued cases cast the int straight to the attachment's enum, so the incoming
            // value needs to be one that the property's pick list offers.
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment; // could also have a model

            switch (propertySelector)
                {
                case ModelPropertySelector.VisibleEdgeDisplay:
                    refAttach.VisibleEdgeDisplay = (ReferenceAttachment.RefVisibleEdgeDisplay)valueIn;
                    break;

                case ModelPropertySelector.Type: // integers
                    modelRef.ExtendedType = valueIn;
                    break;

                case ModelPropertySelector.CellType:
                    // Example: choosing None writes -1, which only clears CanBePlacedAsCell and
                    // leaves CellType unchanged. Choosing Graphic sets the flag to true first and
                    // then stores the cell type.
                    if (CannotBePlacedAsCell == valueIn)
                        modelRef.CanBePlacedAsCell = false;
                    else
                        {
                        modelRef.CanBePlacedAsCell = true;
                        modelRef.CellType = (ModelReference.CellLibType)valueIn;
                        }
                    break;

                case ModelPropertySelector.SheetNumber:
                {
                    ModelHandle model = modelRef.ModelHandle;
                    // The int from the pane is cast to uint, and a later read casts it back, so
                    // values from 0 to int.MaxValue round-trip unchanged.
                    model.SheetDefinition.SheetNumber = (uint)valueIn;
                    break;
                }

                case ModelPropertySelector.DisplayOverrides:
                    refAttach.NestOverride = (ReferenceAttachment.RefNestOverride)valueIn;
                    break;

                case ModelPropertySelector.NewLevelDisplay:
                    refAttach.NewLevelDisplay = (ReferenceAttachment.RefNewLevelDisplay)valueIn;
                    break;

                case ModelPropertySelector.GlobalLineStyleScale:
                    refAttach.GlobalLineStyleScale = (ReferenceAttachment.RefGlobalLineStyleScale)valueIn;
                    break;

                case ModelPropertySelector.Level:
                    refAttach.Level = (uint)valueIn;
                    break;

                case ModelPropertySelector.NestDepth:
                    refAttach.NestDepth = valueIn;
                    break;

                case ModelPropertySelector.NestedAttachments:
                    refAttach.NestMode = (ReferenceAttachment.RefNestMode)valueIn;
                    break;
                }
            }

        private bool GetItemBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            // A ModelItem exposes only Is3D as a boolean; every other selector reads false.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelItem modelInfo = (ModelItem)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.Is3D:
                    return modelInfo.Is3D;
                }

            return false;
            }

        private bool GetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            // Combines model-level flags (IsActive, Is3D, TreatAs3D, sheet enabled and annotation
            // scale propagation) with attachment flags. The attachment cases use refAttach, which
            // is set only for attachments.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment; // could also have a model

            switch (propertySelector)
                {
                case ModelPropertySelector.IsActive:
                    return modelRef.IsActive;
                case ModelPropertySelector.Is3D:
                    return modelRef.Is3D;
                case ModelPropertySelector.TreatAs3D:
                    return modelRef.TreatAs3D;
                case ModelPropertySelector.IsSheetEnabled:
                    // This local is declared without braces, so its scope covers the whole switch.
                    // Another case that declares a variable named model would not compile unless
                    // its case is wrapped in braces, as the other delegates do.
                    ModelHandle model = modelRef.ModelHandle;
                    return model.SheetDefinition.IsEnabled;
                case ModelPropertySelector.RefDisplay: // ReferenceAttachment.Display
                    // Each Ref case reads the like-named member of the attachment directly; none
                    // of them converts the value.
                    return refAttach.Display;
                case ModelPropertySelector.RefSnap: // ReferenceAttachment.Snap
                    return refAttach.Snap;
                case ModelPropertySelector.RefLocate: // ReferenceAttachment.Locate
                    return refAttach.Locate;
                case ModelPropertySelector.RefDisplayRasterRefs: // ReferenceAttachment.DisplayRasterRefs
                    return refAttach.DisplayRasterRefs;
                case ModelPropertySelector.RefUseLights: // ReferenceAttachment.UseLights
                    return refAttach.UseLights;
                case ModelPropertySelector.RefScaleLineStyles: // ReferenceAttachment.ScaleLineStyles
                    return refAttach.ScaleLineStyles;
                case ModelPropertySelector.TreatAttachAsElement: // ReferenceAttachment.TreatAsElement
                    return refAttach.TreatAsElement;
                case ModelPropertySelector.TrueScale: // ReferenceAttachment.TrueScale
                    return refAttach.TrueScale;
                case ModelPropertySelector.ClipFront: // ReferenceAttachment.ClipFront
                    return refAttach.ClipFront;
                case ModelPropertySelector.ClipBack: // ReferenceAttachment.ClipBack
                    return refAttach.ClipBack;
                case ModelPropertySelector.PlotAs3D: // ReferenceAttachment.PlotAs3D
                    return refAttach.PlotAs3D;
                case ModelPropertySelector.UseActiveAnnotationScale: // ReferenceAttachment.UseActiveAnnotationScale
                    return refAttach.UseActiveAnnotationScale;
                case ModelPropertySelector.IgnoreAttachmentForLiveNest: // ReferenceAttachment.IgnoreWhenLiveNesting
                    return refAttach.IgnoreWhenLiveNesting;
                case ModelPropertySelector.Anonymous:                   // ReferenceAttachment.Anonymous
                    return refAttach.Anonymous;
                // Read from the model reference rather than refAttach, because
                // PropagateAnnotationScale belongs to the general model class and not to the
                // attachment class.
                case ModelPropertySelector.IsPropagateAnnotationScale:
                    return modelRef.IsPropagateAnnotationScale;
                }

            // Any selector without a case reads false.
            return false;
            }

        private void SetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, bool valueIn)
            {
            // Sets the flags the getter reads, except IsActive, Is3D, TreatAs3D and Anonymous,
            // which have no case here and so ignore edits.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment;

            switch (propertySelector)
                {
                case ModelPropertySelector.IsSheetEnabled:
                    // As in the getter, the sheet enabled flag is written on the model's sheet
                    // definition and not on the reference.
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.IsEnabled = valueIn;
                    break;
                case ModelPropertySelector.RefDisplay:
                    refAttach.Display = valueIn;
                    break;
                case ModelPropertySelector.RefSnap:
                    refAttach.Snap = valueIn;
                    break;
                case ModelPropertySelector.RefLocate:
                    refAttach.Locate = valueIn;
                    break;
                case ModelPropertySelector.RefDisplayRasterRefs:
                    refAttach.DisplayRasterRefs = valueIn;
                    break;
                case ModelPropertySelector.RefUseLights:
                    refAttach.UseLights = valueIn;
                    break;
                case ModelPropertySelector.RefScaleLineStyles:
                    refAttach.ScaleLineStyles = valueIn;
                    break;
                case ModelPropertySelector.TreatAttachAsElement:
                    refAttach.TreatAsElement = valueIn;
                    break;
                case ModelPropertySelector.TrueScale:
                    refAttach.TrueScale = valueIn;
                    break;
                case ModelPropertySelector.ClipFront:
                    refAttach.ClipFront = valueIn;
                    break;
                case ModelPropertySelector.ClipBack:
                    refAttach.ClipBack = valueIn;
                    break;
                case ModelPropertySelector.PlotAs3D:
                    refAttach.PlotAs3D = valueIn;
                    break;
                case ModelPropertySelector.UseActiveAnnotationScale:
                    refAttach.UseActiveAnnotationScale = valueIn;
                    break;
                case ModelPropertySelector.IgnoreAttachmentForLiveNest:
                    refAttach.IgnoreWhenLiveNesting = valueIn;
                    break;
                case ModelPropertySelector.IsPropagateAnnotationScale:
                    modelRef.IsPropagateAnnotationScale = valueIn;
                    break;
                }
            }

        private double GetDoubleDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // Sheet width, height and rotation come from the sheet definition. The attachment
            // scale and transparency cases cast the instance to ReferenceAttachment inside their
            // own blocks, so only those cases need an attachment.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.SheetWidth:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    return model.SheetDefinition.Width;
                    }
                case ModelPropertySelector.SheetHeight:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    return model.SheetDefinition.Height;
                    }
                case ModelPropertySelector.SheetRotation:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    return model.SheetDefinition.Rotation;
                    }
                case ModelPropertySelector.RefScale:
                {
                    ReferenceAttachment refAttach = (ReferenceAttachment)instanceDataIn;
                    // DisplayScale is passed through as it is; the Scale property shows it with
                    // the Scale2 extended type and is created with true as its last flag.
                    return refAttach.DisplayScale;
                }
                case ModelPropertySelector.RefTransparency:
                {
                    ReferenceAttachment refAttach = (ReferenceAttachment)instanceDataIn;
                    // Transparency is stored as a fraction and shown as a percentage, to match the
                    // Percent extended type on the property. A stored 0.25 reads as 25.0.
                    return refAttach.Transparency * 100.0;
                }
                }

            // Any selector without a case reads 0.0.
            return 0.0;
            }

        private void SetDoubleDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, double valueIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            // RefScale has no write case here, so this delegate ignores scale edits.
            ModelReference modelRef = (ModelReference)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.SheetWidth:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.Width = valueIn;
                    break;
                    }
                case ModelPropertySelector.SheetHeight:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.Height = valueIn;
                    break;
                    }
                case ModelPropertySelector.SheetRotation:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.Rotation = valueIn;
                    break;
                    }
                case ModelPropertySelector.RefTransparency:
                {
                    ReferenceAttachment refAttach = (ReferenceAttachment)instanceDataIn;
                    // Reverses the getter's scaling: an entry of 40 stores 0.4, and 100 stores
                    // 1.0.
                    refAttach.Transparency = valueIn / 100.0;
                    break;
                }
                }
            }

        private string GetItemStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            // Reads the model name and description from a ModelItem; any other selector gets an
            // empty string.
            ModelItem modelItem = (ModelItem)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.Name:
                    return modelItem.ModelName;
                case ModelPropertySelector.Description:
                    return modelItem.ModelDescription;
                }

            return "";
            }

        private string GetRevision(ReferenceAttachment referenceAttach)
            {
            // Returns the attachment's own revision string when it has one. When that string is
            // null or empty, it opens the history of the attachment's file and uses a localized
            // label: NoHistory when the file has zero history revisions, otherwise LatestRevision.
            // Example: an attachment without a revision string whose file holds three revisions
            // shows LatestRevision.
            string revision = referenceAttach.Revision;
            if (String.IsNullOrEmpty(revision))
                {
                DgnHistoryObject hisoryObject = new DgnHistoryObject(referenceAttach.DgnFileIntPtr);
                if (hisoryObject.DesignHistoryRevisionCount == 0)
                    revision = PropertyManager.GetLocalizedString("NoHistory");
                else
                    revision = PropertyManager.GetLocalizedString("LatestRevision");
                }
            return revision;
            }

        private string GetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            // String values for models and attachments. Model strings come from modelRef and
            // attachment strings from refAttach. Drawing strings are collected from the model
            // again on every read.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment; // could also have a model

            switch (propertySelector)
                {
                case ModelPropertySelector.Description:
                    // Description, DefaultRefLogical and Name come from the model reference, so
                    // they answer for attachments as well; the attachment class uses the Name
                    // selector for its ModelName property.
                    return modelRef.Description;
                case ModelPropertySelector.DefaultRefLogical:
                    return modelRef.DefaultRefLogical;
                case ModelPropertySelector.Name:
                    return modelRef.Name;
                case ModelPropertySelector.RefLogicalName: // ReferenceAttachment.LogicalName
                    return refAttach.LogicalName;
                case ModelPropertySelector.RefAttachName: // ReferenceAttachment.AttachName
                    return refAttach.AttachName;
                case ModelPropertySelector.RefDescription: // ReferenceAttachment.Description
                    return refAttach.Description;
                case ModelPropertySelector.RefSymbologyTemplate:
                    // An empty or null template is shown as the localized None, which
                    // SetStringDelegate maps back to an empty string.
                    if (!String.IsNullOrEmpty(refAttach.SymbologyTemplate))
                        return refAttach.SymbologyTemplate;
                    else
                        return PropertyManager.GetLocalizedString("None");
                case ModelPropertySelector.SheetName:
                {
                    ModelHandle model = modelRef.ModelHandle;
                    return model.SheetDefinition.SheetName;
                }
                case ModelPropertySelector.RefFoundFullPath:
                    // FoundFullPath reads the attachment's FileName, while AttachName reads
                    // AttachName, so the two properties can show different text.
                    return refAttach.FileName;
                case ModelPropertySelector.Presentation:
                    return refAttach.Presentation;
                case ModelPropertySelector.NamedGroup:
                    return refAttach.NamedGroup;
                case ModelPropertySelector.Revision:
                    // Revision is computed rather than stored and may open the file's history; see
                    // GetRevision.
                    return this.GetRevision(refAttach);
                case ModelPropertySelector.GeoCS:
                    return refAttach.GCSName;
                case ModelPropertySelector.DrawingReferenceName:
                    // Each drawing case builds its own collector, gathers from the model and
                    // disposes it through using, so reading all five drawing properties collects
                    // five times. A valid collection with an empty value gives the localized
                    // DrawingBlankValue, and a valid non-empty value comes back as it is. After an
                    // invalid collection the method returns whatever the collector holds, and
                    // StringIsNullDelegate already reports that value as Null.
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        string refName = drawingProperiesCollector.ReferenceName;
                        // xattribute values may be valid but empty string may still be sucessfuly retrieved. If xattribute is invalid valid string will be null
                        return (drawingProperiesCollector.IsValid && refName == String.Empty) ? PropertyManager.GetLocalizedString ("DrawingBlankValue") : refName;
                        }
                case ModelPropertySelector.DrawingViewType:
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        string viewType = drawingProperiesCollector.ViewType;

                        // Same three-way rule as the reference name: a view type that is valid but
                        // empty becomes DrawingBlankValue.
                        return (drawingProperiesCollector.IsValid && viewType == String.Empty) ? PropertyManager.GetLocalizedString ("DrawingBlankValue") : viewType;
                        }
                case ModelPropertySelector.DrawingViewName:
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        string viewName = drawingProperiesCollector.ViewName;

                        return (drawingProperiesCollector.IsValid && viewName == String.Empty) ? PropertyManager.GetLocalizedString ("DrawingBlankValue") : viewName;
                        }
                case ModelPropertySelector.DrawingDiscipline:
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        string discipline = drawingProperiesCollector.Discipline;

                        // Discipline and purpose below follow the same pattern, each with its own
                        // collector.
                        return (drawingProperiesCollector.IsValid && discipline == String.Empty) ? PropertyManager.GetLocalizedString ("DrawingBlankValue") : discipline;
                        }
                case ModelPropertySelector.DrawingPurpose:
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        string purpose = drawingProperiesCollector.Purpose;

                        return (drawingProperiesCollector.IsValid && purpose == String.Empty) ? PropertyManager.GetLocalizedString ("DrawingBlankValue") : purpose;
                        }
                }

            // Any selector without a case reads an empty string.
            return "";
            }

        private void SetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
            {
            // Only selectors that have a case below are written; any other string edit is dropped.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            ReferenceAttachment refAttach = instanceDataIn as ReferenceAttachment;

            switch (propertySelector)
                {
                case ModelPropertySelector.Description:
                    modelRef.Description = valueIn;
                    break;
                case ModelPropertySelector.DefaultRefLogical:
                    modelRef.DefaultRefLogical = valueIn;
                    break;
                case ModelPropertySelector.RefLogicalName: // ReferenceAttachment.LogicalName
                    refAttach.LogicalName = valueIn;
                    break;
                case ModelPropertySelector.RefDescription: // ReferenceAttachment.Description
                    refAttach.Description = valueIn;
                    break;
                case ModelPropertySelector.RefSymbologyTemplate:
                {
                    // Written only when the attachment supports templates. An empty entry or the
                    // localized None label stores an empty string, so the None shown by the getter
                    // round-trips to no template; any other text is stored as typed.
                    if (refAttach.IsSymbologyTemplateSupported) 
                    refAttach.SymbologyTemplate = ((String.IsNullOrEmpty(valueIn) || valueIn == PropertyManager.GetLocalizedString("None")) ? String.Empty : valueIn);
                    break;
                }

                case ModelPropertySelector.SheetName:
                {
                    ModelHandle model = modelRef.ModelHandle;
                    // The sheet name, like the other sheet fields, is written on the model's sheet
                    // definition.
                    model.SheetDefinition.SheetName = valueIn;
                    break;
                }
                case ModelPropertySelector.NamedGroup:
                    // The pick list for this property comes from NamedGroupTypeConverter, which
                    // reads the named groups of the attachment's file.
                    refAttach.NamedGroup = valueIn;
                    break;
                }
            }

        private LWIsNullReturnValue StringIsNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Tells the string type whether a value exists. Only the five drawing selectors can be
            // Null, decided by collecting from the model and testing IsValid; every other string
            // is Valid.
            ModelReference modelRef = (ModelReference)instanceData;
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;

            switch (propertySelector)
                {
                case ModelPropertySelector.DrawingReferenceName:
                case ModelPropertySelector.DrawingViewType:
                case ModelPropertySelector.DrawingViewName:
                case ModelPropertySelector.DrawingDiscipline:
                case ModelPropertySelector.DrawingPurpose:
                    using (DrawingPropertiesCollectorWrapper drawingProperiesCollector = new DrawingPropertiesCollectorWrapper())
                        {
                        drawingProperiesCollector.CollectFromDrawingModel (modelRef);
                        // This collection is separate from the one GetStringDelegate makes for the
                        // value itself, so one drawing property shown in the pane may collect
                        // twice.
                        return (drawingProperiesCollector.IsValid ? LWIsNullReturnValue.Valid : LWIsNullReturnValue.Null);
                        }
                }

            return LWIsNullReturnValue.Valid;
            }

        private bool IntReadOnlyDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Read-only test for each integer value: VisibleEdgeDisplay is locked when the
            // attachment does not allow visible edge display. For other selectors, or a source
            // that is not an attachment, this delegate returns false; the class-level
            // ModelReadOnlyDelegate is a separate check.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;
            switch (propertySelector)
                {
                case ModelPropertySelector.VisibleEdgeDisplay:
                    ReferenceAttachment attachment = instanceData as ReferenceAttachment;
                    if (attachment != null)
                        return !attachment.IsVisibleEdgeDisplayAllowed;
                    break;
                }

            return false;
            }

        private void GetDPoint3dDelegate (out DPoint3d pointOut, object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;
            // The point starts at the origin because an out parameter must be assigned on every
            // path, so a selector without a case returns (0, 0, 0).
            pointOut = new DPoint3d (0.0, 0.0, 0.0);

            switch (propertySelector)
                {
                case ModelPropertySelector.SheetOrigin:
                    {
                    ModelHandle model = modelRef.ModelHandle;
                    // The sheet origin is two-dimensional: x and y are copied, z stays 0, and the
                    // point is then converted from UORs to meters for display.
                    DPoint2d point = model.SheetDefinition.Origin;
                    pointOut.x = point.x;
                    pointOut.y = point.y;

                    PropertyManager.UORsToMeters (ref pointOut, modelRef);
                    break;
                    }
                case ModelPropertySelector.RefOffset: // ReferenceAttachment.Offset
                    {
                    ReferenceAttachment refAttach = (ReferenceAttachment)instanceDataIn;
                    // The offset is already a 3D point. It is converted from UORs to meters
                    // through modelRef, which here is the attachment itself.
                    pointOut = refAttach.Offset;

                    PropertyManager.UORsToMeters (ref pointOut, modelRef);
                    }
                    break;
                default:
                    break;
                }
            }

        private void SetDPoint3dDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, ref DPoint3d valueIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            ModelReference modelRef = (ModelReference)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.SheetOrigin:
                    // Converts the pane's meters to UORs in place on valueIn, a ref parameter,
                    // before copying x and y. z is dropped because the sheet origin holds only two
                    // coordinates.
                    PropertyManager.MetersToUORs (ref valueIn, modelRef);
                    DPoint2d point = new DPoint2d();
                    point.x = valueIn.x;
                    point.y = valueIn.y;
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.Origin = point;
                    break;
                }
            }

        private bool ModelReadOnlyDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Class-level read-only test shared by most classes here. The attachment check must
            // come first: an attachment reaching these classes is also a ModelReference, so
            // testing ModelReference first would use the model's IsReadOnly instead of the
            // attachment's Modifiable flag.
            ReferenceAttachment refAttach;
            ModelReference modelRef;
            NamedGroup ngInfo;

            if (null != (refAttach = instanceData as ReferenceAttachment))
                return !refAttach.Modifiable;

            if (null != (modelRef = instanceData as ModelReference))
                return modelRef.IsReadOnly;

            if (null != (ngInfo = instanceData as NamedGroup))
                return ngInfo.IsReadOnly;

            // An object that matches none of the three type tests is treated as read-only.
            return true;
            }

        private void GetScaleDelegate (out object scale, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue)
            {
            // Scale values travel as object. The sheet annotation scale comes from the model's
            // sheet definition and the detail scale from the attachment; any other selector leaves
            // scale null.
            scale = null;

            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;
            switch (propertySelector)
                {
                case ModelPropertySelector.SheetAnnotationScale:
                    {
                    ModelReference modelRef = (ModelReference)instanceData;
                    if (null == modelRef)
                        return;

                    ModelHandle model = modelRef.ModelHandle;
                    scale = model.SheetDefinition.AnnotationScale;
                    break;
                    }

                case ModelPropertySelector.DetailScale:
                    {
                    ReferenceAttachment attach = (ReferenceAttachment)instanceData;
                    if (null == attach)
                        return;

                    scale = attach.DetailScale;
                    break;
                    }
                }
            }

        private void SetScaleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value)
            {
            // Only the sheet annotation scale is written, so detail scale edits are dropped.
            // Because of the as cast, a value that is not a Scale reaches the sheet definition as
            // null.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;
            switch (propertySelector)
                {
                case ModelPropertySelector.SheetAnnotationScale:
                    {
                    ModelReference modelRef = (ModelReference)instanceData;
                    if (null == modelRef)
                        return;

                    Scale scale = value as Scale;
                    ModelHandle model = modelRef.ModelHandle;
                    model.SheetDefinition.AnnotationScale = scale;
                    break;
                    }
                }
            }

        private LightweightScaleType ScaleType
            {
            get
                {
                // Built on first use, when FillGeneralModelProperties or
                // FillAttachmentModelProperties creates a scale property, and both then share this
                // one instance.
                if (null == m_scaleType)
                    m_scaleType = new LightweightScaleType (GetScaleDelegate, SetScaleDelegate);

                return m_scaleType;
                }
            }

        private void FillGeneralModelItemProperties (LightweightClass propertiesClassIn)
            {
            // Fills the read-only view of a ModelItem with four properties in the General
            // category, ordered from 999 down to 996.
            IECInstance generalCategory = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.General);
            // typeInts and typeNames pair by index, so Design maps to ModelItem.ItemType.Design
            // and Sheet to ItemType.Sheet. The two arrays must keep the same length and order.
            int[] typeInts = { (int)ModelItem.ItemType.Design, (int)ModelItem.ItemType.Sheet };
            string[] typeNames = { PropertyManager.GetLocalizedString("Design"), PropertyManager.GetLocalizedString("Sheet") };

            string typeLabel = PropertyManager.GetLocalizedString("Type");
            string is3dLabel = PropertyManager.GetLocalizedString("Is3D");
            string nameLabel = PropertyManager.GetLocalizedString("Name");
            string descriptionLabel = PropertyManager.GetLocalizedString("Description");

            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Name", nameLabel, m_itemString, ModelPropertySelector.Name, 999, generalCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("Type", typeLabel, m_itemInt, ModelPropertySelector.Type, 998, generalCategory, ECPropertyPane.PropertyExtendedType.None, false, typeNames, typeInts));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Is3D", is3dLabel, m_itemBoolean, ModelPropertySelector.Is3D, 997, generalCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Description", descriptionLabel, m_itemString, ModelPropertySelector.Description, 996, generalCategory, false));
            }

        private void FillGeneralModelProperties (LightweightClass propertiesClassIn)
            {
            // Fills the general class used for every plain model, attachments excluded, with all
            // properties in the General category.
            IECInstance generalCategory = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.General);


            string typeDesignLabel = PropertyManager.GetLocalizedString("Design");
            string typeDrawingLabel = PropertyManager.GetLocalizedString("Drawing");
            string typeSheetLabel = PropertyManager.GetLocalizedString("Sheet");
            // cellTypes and cellTypeNames pair by index, so the None label carries
            // CannotBePlacedAsCell and Graphic and Point carry their enum values.
            int[] cellTypes = { CannotBePlacedAsCell, (int)ModelReference.CellLibType.Graphic, (int)ModelReference.CellLibType.Point };
            string[] cellTypeNames = { PropertyManager.GetLocalizedString("None"), PropertyManager.GetLocalizedString("Graphic"), PropertyManager.GetLocalizedString("Point") };

            string nameLabel = PropertyManager.GetLocalizedString("Name");
            string typeLabel = PropertyManager.GetLocalizedString("Type");
            string isActiveLabel = PropertyManager.GetLocalizedString("IsActive");
            string is3dLabel = PropertyManager.GetLocalizedString("Is3D");
            string treatAs3dLabel = PropertyManager.GetLocalizedString("TreatAs3D");
            string cellTypeLabel = PropertyManager.GetLocalizedString("CellType");

            string descriptionLabel = PropertyManager.GetLocalizedString("Description");
            string defaultRefLabel = PropertyManager.GetLocalizedString("DefaultRefLogical");
            string annotationScaleLabel = PropertyManager.GetLocalizedString("AnnotationScale");
            string propagateAnnotationScaleLabel = PropertyManager.GetLocalizedString("PropagateAnnotationScale");

            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Name", nameLabel, m_string, ModelPropertySelector.Name, 999, generalCategory, false));
            // Type is created without a value list of its own. Its choices come from
            // ModelTypeConverter once m_modelType is attached below, which lets the list depend on
            // whether the model is 3D.
            LightweightProperty typeProperty = LightweightPropertyHelper.CreateIntProperty ("Type", typeLabel, m_int, ModelPropertySelector.Type, 998, generalCategory, ECPropertyPane.PropertyExtendedType.None, false);
            propertiesClassIn.Add (typeProperty);
            propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("IsActive", isActiveLabel, m_boolean, ModelPropertySelector.IsActive, 997, generalCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("Is3D", is3dLabel, m_boolean, ModelPropertySelector.Is3D, 996, generalCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("TreatAs3D", treatAs3dLabel, m_boolean, ModelPropertySelector.TreatAs3D, 995, generalCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("CellType", cellTypeLabel, m_int, ModelPropertySelector.CellType, 994, generalCategory, ECPropertyPane.PropertyExtendedType.None, false, cellTypeNames, cellTypes));

            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Description", descriptionLabel, m_string, ModelPropertySelector.Description, 993, generalCategory, false));
            // The sort values here do not follow the add order: Description 993, AnnotationScale
            // 992, PropagateAnnotationScale 991 and DefaultRefLogical 990. The pane order follows
            // these numbers, not the Add calls.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DefaultRefLogical", defaultRefLabel, m_string, ModelPropertySelector.DefaultRefLogical, 990,
                                                                      generalCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("PropagateAnnotationScale", propagateAnnotationScaleLabel, m_boolean, ModelPropertySelector.IsPropagateAnnotationScale, 991, generalCategory, false));

            ECPropertyPane.SetExtendedType (typeProperty, m_modelType);
            // The annotation scale uses ScaleType, which builds the shared scale type on its first
            // call, together with the AnnotationScale3 extended type.
            IECProperty annotationScaleProperty = LightweightPropertyHelper.CreateProperty ("AnnotationScale", annotationScaleLabel, ScaleType, ModelPropertySelector.SheetAnnotationScale, 992, generalCategory, false);
            ECPropertyPane.SetExtendedType (annotationScaleProperty, ECPropertyPane.PropertyExtendedType.AnnotationScale3);
            propertiesClassIn.Add (annotationScaleProperty);
            }

        private void FillSheetModelProperties (LightweightClass propertiesClassIn)
            {
            // Sheet settings, added only for models whose ExtendedType is Sheet. Several
            // properties share order 997, so these numbers do not separate them.
            IECInstance sheetCategory = s_sheetCategory;

            string isEnabledLabel = PropertyManager.GetLocalizedString("IsEnabled");
            string originLabel = PropertyManager.GetLocalizedString("Origin");
            string widthLabel = PropertyManager.GetLocalizedString("Width");
            string heightLabel = PropertyManager.GetLocalizedString("Height");
            string rotationLabel = PropertyManager.GetLocalizedString("Rotation");
            string sheetNumberLabel = PropertyManager.GetLocalizedString("SheetNumber");
            string sheetNameLabel = PropertyManager.GetLocalizedString("SheetName");

            propertiesClassIn.Add (LightweightPropertyHelper.CreateTrueFalseProperty ("IsEnabled", isEnabledLabel, m_boolean, ModelPropertySelector.IsSheetEnabled, 999, sheetCategory));
            // The origin uses the point type, which converts between UORs and meters in both
            // directions; width and height use distance properties, and rotation uses an angle
            // property.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateDPoint3dProperty ("SheetOrigin", originLabel, m_point3d, ModelPropertySelector.SheetOrigin, 998, sheetCategory));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateDistanceProperty ("SheetWidth", widthLabel, m_double, ModelPropertySelector.SheetWidth, 997, sheetCategory));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateDistanceProperty ("SheetHeight", heightLabel, m_double, ModelPropertySelector.SheetHeight, 997, sheetCategory));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateAngleProperty ("SheetRotation", rotationLabel, m_double, ModelPropertySelector.SheetRotation, 997, sheetCategory));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("SheetNumber", sheetNumberLabel, m_int, ModelPropertySelector.SheetNumber, 997, sheetCategory));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("SheetName", sheetNameLabel, m_string, ModelPropertySelector.SheetName, 997, sheetCategory));
            }

        /// <summary>
        /// Adds five drawing strings read through m_string. Because the counter is decremented
        /// before each use, they get orders 999, 998, 997, 996 and 995.
        /// </summary>
        private void FillDrawingProperties (LightweightClass propertiesClassIn)
            {
            int sortProperty = 1000; // sort properties from logically largest to smallest - bigger sort properties are earlier in list than smaller ones.

            // These are all read-only.. Ignore model read-only status.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DrawingReferenceName", PropertyManager.GetLocalizedString("DrawingReferenceName"), m_string, ModelPropertySelector.DrawingReferenceName, --sortProperty, s_drawingPropertiesCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DrawingViewType", PropertyManager.GetLocalizedString("DrawingViewType"), m_string, ModelPropertySelector.DrawingViewType, --sortProperty, s_drawingPropertiesCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DrawingViewName", PropertyManager.GetLocalizedString("DrawingViewName"), m_string, ModelPropertySelector.DrawingViewName, --sortProperty, s_drawingPropertiesCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DrawingDiscipline", PropertyManager.GetLocalizedString("DrawingDiscipline"), m_string, ModelPropertySelector.DrawingDiscipline, --sortProperty, s_drawingPropertiesCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("DrawingPurpose", PropertyManager.GetLocalizedString("DrawingPurpose"), m_string, ModelPropertySelector.DrawingPurpose, --sortProperty, s_drawingPropertiesCategory, true));
            }

        private bool GetLocalRotationValues (out int axis, out Angle angle, out int view, ReferenceAttachment refAttach)
            {
            // Reads the attachment's rotation matrix, writes its transpose into viewMatrix, and
            // asks MSViews whether that matrix is a rotation from a standard view. It returns that
            // yes-or-no answer together with the axis, angle and view it reports.
            DMatrix3d rMatrix = new DMatrix3d();
            refAttach.GetRotation (ref rMatrix);
            DMatrix3d viewMatrix = new DMatrix3d (1.0);

            viewMatrix.TransposeOf (ref rMatrix);

            return MSViews.IsRotationFromStandardView (ref viewMatrix, out axis, out angle, out view, false, false, true);
            }

        private double GetRotationDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            ReferenceAttachment refAttach;
            // Only the LocalRotationAngle selector of an attachment has a value: the reported
            // angle with its sign flipped, so 0.5 radians reads as -0.5. This getter does not use
            // the boolean from GetLocalRotationValues; RotationDisplayNullDelegate decides whether
            // the value is shown.
            if (null != (refAttach = instanceData as ReferenceAttachment))
                {
                int axis;
                Angle angle;
                int view;
                ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;
                switch (propertySelector)
                    {
                    case ModelPropertySelector.LocalRotationAngle:
                        GetLocalRotationValues (out axis, out angle, out view, refAttach);
                        return -1.0 * angle.Radians;
                    }
                }

            return 0.0;
            }

        private LWIsNullReturnValue RotationDisplayNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            ReferenceAttachment refAttach;
            if (null != (refAttach = instanceData as ReferenceAttachment))
                {
                int axis;
                Angle angle;
                int view;

                // The value is Valid only when the rotation is recognized and the reported axis is
                // 2. An unrecognized rotation, any other axis, or a source that is not an
                // attachment makes the value Null.
                bool notNull = GetLocalRotationValues (out axis, out angle, out view, refAttach);
                notNull = notNull && (2 == axis);

                if (!notNull)
                return LWIsNullReturnValue.Null;

                return LWIsNullReturnValue.Valid;
                }

            return LWIsNullReturnValue.Null;
            }

        private void AddRotationProperties (LightweightClass propertiesClassIn, IECInstance category)
            {
            // Builds a separate double type for the rotation angle instead of the shared m_double,
            // because it needs its own getter and null test and has no setter.
            LightweightDoubleType.ValueDelegate rotationDelegate = new LightweightDoubleType.ValueDelegate (this.GetRotationDelegate);
            LightweightDoubleType doubleType = new LightweightDoubleType (rotationDelegate, null);
            IsNullDelegate rotationDisplayNullDelegate = new IsNullDelegate (this.RotationDisplayNullDelegate);
            doubleType.IsNullDelegate = rotationDisplayNullDelegate;

            string propertyName = PropertyManager.GetLocalizedString("RotationAngle");
            const int propertyOrder = 963;

            // The property sits at order 963 in the given category and uses the ElementRotate
            // extended type.
            LightweightProperty property = LightweightPropertyHelper.CreateDoubleProperty ("RotationAngle", propertyName, doubleType, ModelPropertySelector.LocalRotationAngle, propertyOrder, category, true);
            propertiesClassIn.Add (property);

            ECPropertyPane.SetExtendedType (property, ECPropertyPane.PropertyExtendedType.ElementRotate);
            }

        private void FillAttachmentModelProperties (LightweightClass propertiesClassIn)
            {
            // Fills the attachment class. A new Attachment category is created each time this
            // runs, which with the lazy getter happens once per enabler.
            IECInstance attachmentCategory = ECPropertyPane.CreateCategory ("Attachment", PropertyManager.GetLocalizedString("Attachment"), null, 100000);

            string logicalNameLabel = PropertyManager.GetLocalizedString("LogicalName");
            string fileNameLabel = PropertyManager.GetLocalizedString("FileName");
            string refFullFileLabel = PropertyManager.GetLocalizedString("RefFullPath");
            string modelLabel = PropertyManager.GetLocalizedString("Model");
            string descriptionLabel = PropertyManager.GetLocalizedString("Description");
            string activateStatusLabel = PropertyManager.GetLocalizedString("ActivateStatus");
            string slotLabel = PropertyManager.GetLocalizedString("Slot");
            string presentationLabel = PropertyManager.GetLocalizedString("Presentation");
            string namedGroupLabel = PropertyManager.GetLocalizedString("NamedGroup");
            string revisionLabel = PropertyManager.GetLocalizedString("Revision");
            string levelLabel = PropertyManager.GetLocalizedString("Level");
            string nestedAttachmentLabel = PropertyManager.GetLocalizedString("NestedAttachments");
            string nestDepthLabel = PropertyManager.GetLocalizedString("NestDepth");
            string geoCSLabel = PropertyManager.GetLocalizedString("GeoCS");
            string displayOverridesLabel = PropertyManager.GetLocalizedString("DisplayOverrides");
            string newLevelDisplayLabel = PropertyManager.GetLocalizedString("NewLevelDisplay");
            string globalLineStyleScaleLabel = PropertyManager.GetLocalizedString("GlobalLineStyleScale");
            string displayLabel = PropertyManager.GetLocalizedString("Display");
            string snapLabel = PropertyManager.GetLocalizedString("Snap");
            string locateLabel = PropertyManager.GetLocalizedString("Locate");
            string treatAsElementLabel = PropertyManager.GetLocalizedString("TreatAttachmentAsElement");
            string trueScaleLabel = PropertyManager.GetLocalizedString("TrueScale");
            string scaleLineStylesLabel = PropertyManager.GetLocalizedString("ScaleLineStyles");
            string clipBackLabel = PropertyManager.GetLocalizedString("ClipBack");
            string clipFrontLabel = PropertyManager.GetLocalizedString("ClipFront");
            string displayRasterRefsLabel = PropertyManager.GetLocalizedString("DisplayRasterRefs");
            string ignoreAttachmentForLiveNestLabel = PropertyManager.GetLocalizedString("IgnoreAttachmentForLiveNest");
            string useLightsLabel = PropertyManager.GetLocalizedString("UseLights");
            string plotAs3DLabel = PropertyManager.GetLocalizedString("PlotAs3D");
            string useActiveAnnotationScaleLabel = PropertyManager.GetLocalizedString("UseActiveAnnotationScale");
            string anonymousLabel = PropertyManager.GetLocalizedString("Anonymous");
            string transparencyLabel = PropertyManager.GetLocalizedString("Transparency");
            string displayPriorityLabel = PropertyManager.GetLocalizedString("DisplayPriority");
            string refOffsetLabel = PropertyManager.GetLocalizedString("Offset");
            string refScaleLabel = PropertyManager.GetLocalizedString("Scale");
            string refDetailScaleLabel = PropertyManager.GetLocalizedString("DetailScale");
            string symbologyTemplateLabel = PropertyManager.GetLocalizedString("Template");
            string visibleEdgeDisplayLabel = PropertyManager.GetLocalizedString("VisibleEdgeDisplay");

            // Each value array below pairs by index with the name array that follows it, so the
            // two must stay aligned in length and order for the pick list to map labels to values.
            int[] activateStatusValues = { (int)ReferenceAttachment.RefActivateStatus.ReadOnly, (int)ReferenceAttachment.RefActivateStatus.Activated, (int)ReferenceAttachment.RefActivateStatus.WriteLocked };
            string[] activateStatusNames = { PropertyManager.GetLocalizedString("RefReadOnly"), PropertyManager.GetLocalizedString("RefActivated"), PropertyManager.GetLocalizedString("RefWriteLocked") };

            int[] displayOverrideValues = { (int)ReferenceAttachment.RefNestOverride.AsRequired, (int)ReferenceAttachment.RefNestOverride.Always, (int)ReferenceAttachment.RefNestOverride.Never };
            string[] displayOverrideValueNames = { PropertyManager.GetLocalizedString("NestOverrideAsRequired"), PropertyManager.GetLocalizedString("NestOverrideAlways"), PropertyManager.GetLocalizedString("NestOverrideNever") };

            int[] nestedAttachmentValues = { (int)ReferenceAttachment.RefNestMode.Dynamic, (int)ReferenceAttachment.RefNestMode.Live, (int)ReferenceAttachment.RefNestMode.Cell };
            string[] nestedAttachmentValueNames = { PropertyManager.GetLocalizedString("NestModeNone"), PropertyManager.GetLocalizedString("NestModeLive"), PropertyManager.GetLocalizedString("NestModeCopy") };

            int[] newLevelDisplayValues = { (int)ReferenceAttachment.RefNewLevelDisplay.FromConfig, (int)ReferenceAttachment.RefNewLevelDisplay.Always, (int)ReferenceAttachment.RefNewLevelDisplay.Never };
            string[] newLevelDisplayValueNames = { PropertyManager.GetLocalizedString("RefNewLevelFromConfig"), PropertyManager.GetLocalizedString("RefNewLevelAlways"), PropertyManager.GetLocalizedString("RefNewLevelNever") };

            // The line-style list has four entries, while the lists around it have three.
            int[] globalLineStyleValues = { (int)ReferenceAttachment.RefGlobalLineStyleScale.None, (int)ReferenceAttachment.RefGlobalLineStyleScale.Master, (int)ReferenceAttachment.RefGlobalLineStyleScale.Reference, (int)ReferenceAttachment.RefGlobalLineStyleScale.Both };
            string[] globalLineStyleValueNames = { PropertyManager.GetLocalizedString("RefGlobalLineStyleNone"), PropertyManager.GetLocalizedString("RefGlobalLineStyleMaster"), PropertyManager.GetLocalizedString("RefGlobalLineStyleReference"), PropertyManager.GetLocalizedString("RefGlobalLineStyleBoth") };

            int[] visibleEdgeDisplayOverrideValues = { (int)ReferenceAttachment.RefVisibleEdgeDisplay.Dynamic, (int)ReferenceAttachment.RefVisibleEdgeDisplay.Cached, (int)ReferenceAttachment.RefVisibleEdgeDisplay.Legacy };
            string[] visibleEdgeDisplayOverrideValueNames = { PropertyManager.GetLocalizedString("VisibleEdgeDisplay_Dynamic"), PropertyManager.GetLocalizedString("VisibleEdgeDisplay_Cached"), PropertyManager.GetLocalizedString("VisibleEdgeDisplay_Legacy") };

            // VisibleEdgeDisplay is added first but sorts at 993, and whether it can be edited
            // also depends on IntReadOnlyDelegate.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("VisibleEdgeDisplay", visibleEdgeDisplayLabel, m_int, ModelPropertySelector.VisibleEdgeDisplay, 993, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false, visibleEdgeDisplayOverrideValueNames, visibleEdgeDisplayOverrideValues));

            // These are the properties that are in Reference Attachment
            ECPropertyPane.PropertyExtendedType levelType = ECPropertyPane.PropertyExtendedType.Level;

            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("LogicalName", logicalNameLabel, m_string, ModelPropertySelector.RefLogicalName, 999, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("AttachName", fileNameLabel, m_string, ModelPropertySelector.RefAttachName, 998, attachmentCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateFileNameProperty ("FoundFullPath", refFullFileLabel, m_string, ModelPropertySelector.RefFoundFullPath, 997, attachmentCategory, true));
            // ModelName reads through the Name selector, which GetStringDelegate answers from
            // modelRef; this works for attachments because each attachment here is also a model
            // reference.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("ModelName", modelLabel, m_string, ModelPropertySelector.Name, 996, attachmentCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Description", descriptionLabel, m_string, ModelPropertySelector.RefDescription, 995, attachmentCategory, false));

            // Presentation and NamedGroup are kept in locals so that their extended types can be
            // set after the other properties are added.
            LightweightProperty presentationProp = LightweightPropertyHelper.CreateStringProperty ("Presentation", presentationLabel, m_string, ModelPropertySelector.Presentation, 994, attachmentCategory, false);
            propertiesClassIn.Add (presentationProp);
            LightweightProperty namedGroupProp = LightweightPropertyHelper.CreateStringProperty ("NamedGroup", namedGroupLabel, m_string, ModelPropertySelector.NamedGroup, 992, attachmentCategory, false);
            propertiesClassIn.Add (namedGroupProp);

            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("Revision", revisionLabel, m_string, ModelPropertySelector.Revision, 991, attachmentCategory, true));
            // Level uses the Level extended type rather than a pick list; its value is the
            // attachment's unsigned level cast to int.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("Level", levelLabel, m_int, ModelPropertySelector.Level, 990, attachmentCategory, levelType, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("NestedAttachments", nestedAttachmentLabel, m_int, ModelPropertySelector.NestedAttachments, 989, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false, nestedAttachmentValueNames, nestedAttachmentValues));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("NestDepth", nestDepthLabel, m_int, ModelPropertySelector.NestDepth, 988, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateStringProperty ("GeoCS", geoCSLabel, m_string, ModelPropertySelector.GeoCS, 987, attachmentCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("Slot", slotLabel, m_int, ModelPropertySelector.Slot, 986, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("ActivateStatus", activateStatusLabel, m_int, ModelPropertySelector.ActivateStatus, 985, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, true, activateStatusNames, activateStatusValues));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("DisplayOverrides", displayOverridesLabel, m_int, ModelPropertySelector.DisplayOverrides, 984, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false, displayOverrideValueNames, displayOverrideValues));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("NewLevelDisplay", newLevelDisplayLabel, m_int, ModelPropertySelector.NewLevelDisplay, 983, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false, newLevelDisplayValueNames, newLevelDisplayValues));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("GlobalLineStyleScale", globalLineStyleScaleLabel, m_int, ModelPropertySelector.GlobalLineStyleScale, 982, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, false, globalLineStyleValueNames, globalLineStyleValues));

            // The boolean flags run in one block from order 981 down to 968, in the same order as
            // they are added.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("Display", displayLabel, m_boolean, ModelPropertySelector.RefDisplay, 981, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("Snap", snapLabel, m_boolean, ModelPropertySelector.RefSnap, 980, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("Locate", locateLabel, m_boolean, ModelPropertySelector.RefLocate, 979, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("TreatAttachAsElement", treatAsElementLabel, m_boolean, ModelPropertySelector.TreatAttachAsElement, 978, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("TrueScale", trueScaleLabel, m_boolean, ModelPropertySelector.TrueScale, 977, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("ScaleLineStyles", scaleLineStylesLabel, m_boolean, ModelPropertySelector.RefScaleLineStyles, 976, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("ClipFront", clipFrontLabel, m_boolean, ModelPropertySelector.ClipFront, 975, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("ClipBack", clipBackLabel, m_boolean, ModelPropertySelector.ClipBack, 974, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("DisplayRasterRefs", displayRasterRefsLabel, m_boolean, ModelPropertySelector.RefDisplayRasterRefs, 973, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("IgnoreAttachmentForLiveNest", ignoreAttachmentForLiveNestLabel, m_boolean, ModelPropertySelector.IgnoreAttachmentForLiveNest, 972, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("UseLights", useLightsLabel, m_boolean, ModelPropertySelector.RefUseLights, 971, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("PlotAs3D", plotAs3DLabel, m_boolean, ModelPropertySelector.PlotAs3D, 970, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("UseActiveAnnotationScale", useActiveAnnotationScaleLabel, m_boolean, ModelPropertySelector.UseActiveAnnotationScale, 969, attachmentCategory, false));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateOnOffProperty ("Anonymous", anonymousLabel, m_boolean, ModelPropertySelector.Anonymous, 968, attachmentCategory, true));

            // From here the add order and sort order differ: Offset 964, Priority 965,
            // Transparency 967, Scale 962, DetailScale 961, SymbologyTemplate 966 and
            // RotationAngle 963.
            propertiesClassIn.Add (LightweightPropertyHelper.CreateDPoint3dProperty ("Offset", refOffsetLabel, m_point3d, ModelPropertySelector.RefOffset, 964, attachmentCategory, true));
            propertiesClassIn.Add (LightweightPropertyHelper.CreateIntProperty ("Priority", displayPriorityLabel, m_int, ModelPropertySelector.Priority, 965, attachmentCategory, ECPropertyPane.PropertyExtendedType.None, true));
            IECProperty transparencyProp = LightweightPropertyHelper.CreateDoubleProperty ("Transparency", transparencyLabel, m_double, ModelPropertySelector.RefTransparency, 967, attachmentCategory, false);
            // The Percent extended type matches the multiply and divide by 100 in the double
            // delegates.
            ECPropertyPane.SetExtendedType (transparencyProp, ECPropertyPane.PropertyExtendedType.Percent);
            propertiesClassIn.Add (transparencyProp);
            IECProperty refScaleProp = LightweightPropertyHelper.CreateDoubleProperty ("Scale", refScaleLabel, m_double, ModelPropertySelector.RefScale, 962, attachmentCategory, true);
            ECPropertyPane.SetExtendedType (refScaleProp, ECPropertyPane.PropertyExtendedType.Scale2);
            propertiesClassIn.Add (refScaleProp);
            // DetailScale reuses the shared ScaleType with the same AnnotationScale3 extended type
            // as the sheet annotation scale.
            IECProperty refDetailScaleProp = LightweightPropertyHelper.CreateProperty ("DetailScale", refDetailScaleLabel, ScaleType, ModelPropertySelector.DetailScale, 961, attachmentCategory, true);
            ECPropertyPane.SetExtendedType (refDetailScaleProp, ECPropertyPane.PropertyExtendedType.AnnotationScale3);
            propertiesClassIn.Add (refDetailScaleProp);
            IECProperty symbologyTemplateProp = LightweightPropertyHelper.CreateStringProperty ("SymbologyTemplate", symbologyTemplateLabel, m_string, ModelPropertySelector.RefSymbologyTemplate, 966, attachmentCategory, false);
            // The template uses the Resource extended type; GetStringDelegate shows None when the
            // template is empty.
            ECPropertyPane.SetExtendedType (symbologyTemplateProp, ECPropertyPane.PropertyExtendedType.Resource);
            propertiesClassIn.Add (symbologyTemplateProp);

            // These link the NamedGroup and Presentation properties to the converters that list
            // named groups from the attachment's file and display styles from the active model's
            // file.
            ECPropertyPane.SetExtendedType (namedGroupProp, m_namedGroupType);
            ECPropertyPane.SetExtendedType (presentationProp, m_displayStyleType);

            // Adds the rotation angle last, in the same attachment category, at order 963.
            AddRotationProperties (propertiesClassIn, attachmentCategory);
            }

        private LightweightClass GeneralModelItemPropertiesClass
            {
            get
                {
                // Each class getter below follows the same pattern: create the class, set
                // ModelReadOnlyDelegate so the class follows the source's read-only state, then
                // fill it. The null test makes the fill run once.
                if (m_generalItemPropertiesClass == null)
                    {
                    m_generalItemPropertiesClass = new LightweightClass ("GeneralModelItemProperties");
                    m_generalItemPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                    FillGeneralModelItemProperties (m_generalItemPropertiesClass);
                    }

                return m_generalItemPropertiesClass;
                }
            }

        private LightweightClass GeneralModelPropertiesClass
            {
            get
                {
                if (m_generalPropertiesClass == null)
                    {
                    // The general class is created for every plain model that GetProperties
                    // handles.
                    m_generalPropertiesClass = new LightweightClass ("GeneralModelProperties");
                    m_generalPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                    FillGeneralModelProperties (m_generalPropertiesClass);
                    }

                return m_generalPropertiesClass;
                }
            }

        private LightweightClass SheetModelPropertiesClass
            {
            get
                {
                if (m_sheetPropertiesClass == null)
                    {
                    // Reached from GetProperties only for models whose ExtendedType is Sheet, and
                    // from the Schema getter.
                    m_sheetPropertiesClass = new LightweightClass ("SheetModelProperties");
                    m_sheetPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                    FillSheetModelProperties (m_sheetPropertiesClass);
                    }

                return m_sheetPropertiesClass;
                }
            }

        private LightweightClass DrawingPropertiesClass
            {
            get
                {
                if (m_drawingPropertiesClass == null)
                    {
                    // Reached from GetProperties only for models whose ExtendedType is Drawing,
                    // and from the Schema getter.
                    m_drawingPropertiesClass = new LightweightClass ("DrawingProperties");
                    m_drawingPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                    FillDrawingProperties (m_drawingPropertiesClass);
                    }

                return m_drawingPropertiesClass;
                }
            }

        private LightweightClass AttachmentModelPropertiesClass
            {
            get
                {
                if (m_attachmentPropertiesClass == null)
                    {
                    // Created for attachment sources only; plain models never receive this class.
                    m_attachmentPropertiesClass = new LightweightClass ("AttachmentModelProperties");
                    m_attachmentPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                    FillAttachmentModelProperties (m_attachmentPropertiesClass);
                    }

                return m_attachmentPropertiesClass;
                }
            }


        /*---------------------------------------------------------------------------------**//**
        * Named Group Properties
        +---------------+---------------+---------------+---------------+----------------------*/
        private static void MarkupPropertyFormatter (IECInstance ecInstance)
            {
            // Converts the CreateDate of a Markup instance to local time. NativeValue must hold a
            // DateTime, since it is cast directly.
            IECPropertyValue valueCreateDate = ecInstance["CreateDate"];
            DateTime createDate = (DateTime)valueCreateDate.NativeValue;

            // IsReadOnly on the property is cleared before the converted value is stored back into
            // the same property value.
            valueCreateDate.Property.IsReadOnly = false;
            valueCreateDate.NativeValue = createDate.ToLocalTime();
            }

        private static void CommentPropertyFormatter (IECInstance ecInstance)
            {
            // Applies the same local-time conversion to the Date property of Comment and
            // AuditComment instances.
            IECPropertyValue valueDate = ecInstance["Date"];
            DateTime createDate = (DateTime)valueDate.NativeValue;

            valueDate.Property.IsReadOnly = false;
            valueDate.NativeValue = createDate.ToLocalTime();
            }

        private static bool CollectMHEProperties (IECInstance ecInstance, object userObj)
            {
            // Callback for each instance found on the model header element. It first converts
            // dates according to the class: Markup gets CreateDate converted, and Comment and
            // AuditComment get Date converted.
            if (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_Markup") &&
                 ecInstance.ClassDefinition.Name.Equals ("Markup"))
                {
                MarkupPropertyFormatter (ecInstance);
                }
            else if ((ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_Common_Classes") &&
                      ecInstance.ClassDefinition.Name.Equals ("Comment")) ||
                     (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_MarkupExtension") &&
                      ecInstance.ClassDefinition.Name.Equals ("AuditComment")))
                {
                CommentPropertyFormatter (ecInstance);
                }

            // Since && binds more tightly than ||, this test matches exactly four classes: Markup
            // in Bentley_Markup, MarkupExtension and AuditComment in Bentley_MarkupExtension, and
            // Comment in Bentley_Common_Classes.
            if (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_Markup") &&
                 ecInstance.ClassDefinition.Name.Equals ("Markup") ||
                 (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_MarkupExtension") &&
                 (ecInstance.ClassDefinition.Name.Equals ("MarkupExtension")) ||
                 (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_MarkupExtension") &&
                  ecInstance.ClassDefinition.Name.Equals ("AuditComment")) ||
                  (ecInstance.ClassDefinition.Schema.Name.Equals ("Bentley_Common_Classes") &&
                   ecInstance.ClassDefinition.Name.Equals ("Comment"))))
                {
                // Expects the class to carry a Category custom attribute with a DisplayLabel
                // property, which is replaced by a localized string keyed on the class name.
                IECInstance category = ecInstance.ClassDefinition.GetCustomAttributes ("Category");
                IECPropertyValue categoryDisplayLabel = category.GetPropertyValue ("DisplayLabel");
                categoryDisplayLabel.NativeValue = PropertyManager.GetLocalizedString(ecInstance.ClassDefinition.Name);

                foreach (IECPropertyValue value in ecInstance)
                    {
                    // Each property label is replaced by a localized string keyed on the property
                    // name, for every property of the instance.
                    value.Property.DisplayLabel = PropertyManager.GetLocalizedString(value.Property.Name);
                    }
                }

            (userObj as ECInstanceList).Add (ecInstance);

            // Every instance, whether it matched a class above or not, has already been added to
            // the list passed as userObj before this return.
            return false;
            }

        private static bool RejectUnresolvedMHEProperties (string xml, IECInstance ecInstance, object userObj)
            {
            // Returns false for every unresolved instance, whatever its XML.
            return false;
            }
       
        private LWIsNullReturnValue NamedGroupStringNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Only NamedGroupType can be Null, either when the source is not a NamedGroup or when
            // its Type string has no characters. NamedGroupPropertiesClass is passed to
            // SetDontShowNullProperties.
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyData;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupType:
                    NamedGroup ngInfo = instanceData as NamedGroup;
                    if (null == ngInfo)
                        return LWIsNullReturnValue.Null;
                    else if (ngInfo.Type.Length <= 0)
                        return LWIsNullReturnValue.Null;

                    break;
                }

            return LWIsNullReturnValue.Valid;
            }

        private string GetNamedGroupString (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            // Name, description and type come straight from the named group; any other selector
            // gets an empty string.
            NamedGroup ngInfo = (NamedGroup)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupName:
                    return ngInfo.Name;
                case ModelPropertySelector.NamedGroupDescription:
                    return ngInfo.Description;
                case ModelPropertySelector.NamedGroupType:
                    return ngInfo.Type;
                }

            return "";
            }

        private void SetNamedGroupString (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            // Only the description is written; Name and Type edits are dropped.
            NamedGroup ngInfo = (NamedGroup)instanceDataIn;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupDescription:
                    ngInfo.Description = valueIn;
                    break;
                }
            }

        private int GetNamedGroupInt (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            NamedGroup ngInfo = instanceDataIn as NamedGroup;

            // The three propagation settings are fetched together by GetDefaultPropagationFlags,
            // and each case returns one of them. Member and group counts come straight from the
            // group.
            NamedGroup.Propagation forwardProp, backwardProp, groupProp;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupForwardProp:
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    return (int)forwardProp;
                case ModelPropertySelector.NamedGroupBackwardProp:
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    return (int)backwardProp;
                case ModelPropertySelector.NamedGroupGroupProp:
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    return (int)groupProp;
                case ModelPropertySelector.NamedGroupMemberCount:
                    return ngInfo.MemberCount;
                case ModelPropertySelector.NamedGroupGroupCount:
                    return ngInfo.GroupCount;
                }

            return 0;
            }

        private void SetNamedGroupInt (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, int valueIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            NamedGroup ngInfo = instanceDataIn as NamedGroup;

            NamedGroup.Propagation forwardProp, backwardProp, groupProp;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupForwardProp:
                    // The three flags are set as a unit, so each case reads all three, replaces
                    // one and writes all three back, keeping the other two. Example: changing
                    // forward to Both while backward is None and group is GroupLock writes Both,
                    // None and GroupLock.
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    forwardProp = (NamedGroup.Propagation)valueIn;
                    ngInfo.SetDefaultPropagationFlags (forwardProp, backwardProp, groupProp);
                    break;
                case ModelPropertySelector.NamedGroupBackwardProp:
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    backwardProp = (NamedGroup.Propagation)valueIn;
                    ngInfo.SetDefaultPropagationFlags (forwardProp, backwardProp, groupProp);
                    break;
                case ModelPropertySelector.NamedGroupGroupProp:
                    ngInfo.GetDefaultPropagationFlags (out forwardProp, out backwardProp, out groupProp);
                    groupProp = (NamedGroup.Propagation)valueIn;
                    ngInfo.SetDefaultPropagationFlags (forwardProp, backwardProp, groupProp);
                    break;
                }
            }

        private bool GetNamedGroupBoolean (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            // Selectable is the only boolean for a named group; any other selector reads false.
            NamedGroup ngInfo = instanceDataIn as NamedGroup;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupSelectable:
                    return ngInfo.IsSelectable;
                }

            return false;
            }

        private void SetNamedGroupBoolean (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, bool valueIn)
            {
            ModelPropertySelector propertySelector = (ModelPropertySelector)propertyDataIn;
            NamedGroup ngInfo = instanceDataIn as NamedGroup;

            switch (propertySelector)
                {
                case ModelPropertySelector.NamedGroupSelectable:
                    // Writing the Selectable flag goes straight to the group, with no other
                    // boolean cases.
                    ngInfo.IsSelectable = valueIn;
                    break;
                }
            }

        private LightweightClass NamedGroupPropertiesClass
            {
            get
                {
                // Unlike the other class getters, this one builds its own value types instead of
                // using the shared fields, because named groups need their own getters, setters
                // and a null test on the type string.
                if (m_namedGroupPropertiesClass != null)
                    return m_namedGroupPropertiesClass;

                m_namedGroupPropertiesClass = new LightweightClass ("NamedGroupProperties");
                // The class is passed to SetDontShowNullProperties before its properties are
                // added, and it uses the same read-only delegate as the other classes.
                ECPropertyPane.SetDontShowNullProperties (m_namedGroupPropertiesClass);

                IECInstance generalCategory = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.General);
                m_namedGroupPropertiesClass.IsReadOnlyDelegate = ModelReadOnlyDelegate;
                LightweightStringType namedGroupStringType = new LightweightStringType (GetNamedGroupString, SetNamedGroupString);
                namedGroupStringType.IsNullDelegate = NamedGroupStringNullDelegate;
                LightweightInt32Type namedGroupIntType = new LightweightInt32Type (GetNamedGroupInt, SetNamedGroupInt);
                LightweightBooleanType namedGroupBoolType = new LightweightBooleanType (GetNamedGroupBoolean, SetNamedGroupBoolean);

                string nameLabel = PropertyManager.GetLocalizedString("NamedGroupName");
                string descriptionLabel = PropertyManager.GetLocalizedString("NamedGroupDescription");
                string typeLabel = PropertyManager.GetLocalizedString("NamedGroupType");
                string forwardPropLabel = PropertyManager.GetLocalizedString("NamedGroupForwardProp");
                string backwardPropLabel = PropertyManager.GetLocalizedString("NamedGroupBackwardProp");
                string groupPropLabel = PropertyManager.GetLocalizedString("NamedGroupGroupProp");
                string membersLabel = PropertyManager.GetLocalizedString("NamedGroupMemberCount");
                string groupsLabel = PropertyManager.GetLocalizedString("NamedGroupGroupCount");
                string selectableLabel = PropertyManager.GetLocalizedString("NamedGroupSelectable");
                string selectableYesLabel = PropertyManager.GetLocalizedString("Yes");
                string selectableNoLabel = PropertyManager.GetLocalizedString("No");

                // The propagation list pairs by index: GroupLock with the GroupLock label, None
                // with the label Never, and Both with the label Always.
                int[] propagateValues = { (int)NamedGroup.Propagation.GroupLock, (int)NamedGroup.Propagation.None, (int)NamedGroup.Propagation.Both };
                string[] propagateNames = { PropertyManager.GetLocalizedString("GroupLock"), PropertyManager.GetLocalizedString("Never"), PropertyManager.GetLocalizedString("Always") };

                // Orders count down from 999 with gaps: Name 999, Description 998, Type 997,
                // Selectable 994, the three propagation settings 990 to 988, MemberCount 985 and
                // GroupCount 984.
                const int basePropertyDescriptorOrder = 999;
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateStringProperty ("Name", nameLabel, namedGroupStringType, ModelPropertySelector.NamedGroupName, basePropertyDescriptorOrder, generalCategory, false));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateStringProperty ("Description", descriptionLabel, namedGroupStringType, ModelPropertySelector.NamedGroupDescription, basePropertyDescriptorOrder-1, generalCategory, false));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateStringProperty ("Type", typeLabel, namedGroupStringType, ModelPropertySelector.NamedGroupType, basePropertyDescriptorOrder-2, generalCategory, true));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateBooleanProperty ("Selectable", selectableLabel, namedGroupBoolType, ModelPropertySelector.NamedGroupSelectable, basePropertyDescriptorOrder-5, generalCategory, false, selectableYesLabel, selectableNoLabel));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateIntProperty ("ForwardPropagation", forwardPropLabel, namedGroupIntType, ModelPropertySelector.NamedGroupForwardProp, basePropertyDescriptorOrder-9, generalCategory, ECPropertyPane.PropertyExtendedType.None, false, propagateNames, propagateValues));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateIntProperty ("BackwardPropagation", backwardPropLabel, namedGroupIntType, ModelPropertySelector.NamedGroupBackwardProp, basePropertyDescriptorOrder-10, generalCategory, ECPropertyPane.PropertyExtendedType.None, false, propagateNames, propagateValues));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateIntProperty ("GroupPropagation", groupPropLabel, namedGroupIntType, ModelPropertySelector.NamedGroupGroupProp, basePropertyDescriptorOrder-11, generalCategory, ECPropertyPane.PropertyExtendedType.None, false, propagateNames, propagateValues));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateIntProperty ("MemberCount", membersLabel, namedGroupIntType, ModelPropertySelector.NamedGroupMemberCount, basePropertyDescriptorOrder-14, generalCategory, ECPropertyPane.PropertyExtendedType.None, false));
                m_namedGroupPropertiesClass.Add (LightweightPropertyHelper.CreateIntProperty ("GroupCount", groupsLabel, namedGroupIntType, ModelPropertySelector.NamedGroupGroupCount, basePropertyDescriptorOrder-15, generalCategory, ECPropertyPane.PropertyExtendedType.None, false));

                return m_namedGroupPropertiesClass;
                }
            }

        private LightweightClass NamedGroupDesignLinksPropertiesClass
            {
            get
                {
                // Holds only the annotation link property that MstnElementPropertyEnabler adds,
                // and sets no read-only delegate of its own.
                if (m_ngDesignLinksPropertiesClass != null)
                    return m_ngDesignLinksPropertiesClass;

                m_ngDesignLinksPropertiesClass = new LightweightClass ("NGDesignLinksProperties");
                MstnElementPropertyEnabler.AddAnnotationLinkProperty (m_ngDesignLinksPropertiesClass);

                return m_ngDesignLinksPropertiesClass;
                }
            }

        // get all props for a Model (like RefAttach).
        public override PropertyStatus GetProperties (ECInstanceList propertyListOut, object sourceObjectIn)
            {
            // The order of the checks matters: ModelItem and NamedGroup are tested first and
            // return at once, so they never reach the model header traversal at the end.
            ModelItem modelInfo = sourceObjectIn as ModelItem;
            if (null != modelInfo)
                {
                propertyListOut.Add (GeneralModelItemPropertiesClass.CreateInstance (modelInfo));
                return PropertyStatus.Success;
                }

            NamedGroup ngInfo = sourceObjectIn as NamedGroup;
            if (null != ngInfo)
                {
                // A named group gets two instances, its own properties followed by the design-link
                // class, both built from the same object.
                propertyListOut.Add (NamedGroupPropertiesClass.CreateInstance (ngInfo));
                propertyListOut.Add (NamedGroupDesignLinksPropertiesClass.CreateInstance (ngInfo));
                return PropertyStatus.Success;
                }

            ModelReference modelRef = sourceObjectIn as ModelReference;
            // Anything that is not a model reference returns NoProperties and leaves the list
            // unchanged.
            if (null == modelRef)
                return PropertyStatus.NoProperties;

            ReferenceAttachment refAttach = sourceObjectIn as ReferenceAttachment; // could also have a model

            // An attachment gets only the attachment class, never the general, sheet or drawing
            // classes, even though it is also a ModelReference.
            if (null != refAttach)
                propertyListOut.Add (AttachmentModelPropertiesClass.CreateInstance (refAttach));
            else
                {
                propertyListOut.Add (GeneralModelPropertiesClass.CreateInstance (modelRef));

                // Sheet and Drawing models gain one extra class, while a Design model or any other
                // extended type gets the general class alone. Example: a sheet model returns
                // GeneralModelProperties and SheetModelProperties before the header instances.
                switch (modelRef.ExtendedType)
                    {
                    case (int)ModelReference.ModelType.Sheet:
                        propertyListOut.Add (SheetModelPropertiesClass.CreateInstance (modelRef));
                        break;

                    case (int)ModelReference.ModelType.Drawing:
                        propertyListOut.Add(DrawingPropertiesClass.CreateInstance(modelRef));
                        break;
                    }
                }

            // Runs for both attachments and plain models. CollectMHEProperties appends each header
            // instance to propertyListOut, which arrives as its user object.
            Bentley.ECXAttributes.ECXAttributes.TraverseModelHeaderElement (CollectMHEProperties, RejectUnresolvedMHEProperties, modelRef, propertyListOut);

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Evaluates nothing: valueOut is null and the status is NoProperties for every class name
        /// and access string.
        /// </summary>
        public virtual PropertyStatus EvaluateProperty (out object valueOut, string classNameIn, string accessStringIn, object sourceObjIn)
            {
            valueOut = null;
            return PropertyStatus.NoProperties;
            }

        internal class ModelTypeConverter : ECSimpleListTypeConverter
            {
            protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Builds the Type pick list from the model being edited: Design and Sheet always,
                // Drawing only for 2D models, so a 3D model cannot be switched to Drawing. A
                // source that is not a ModelReference gets no list.
                ModelReference modelRef = propVal.Instance.ReferenceObject as ModelReference;
                if (null == modelRef)
                    return null;

                ECStandardValueMemberArray memberArray = new ECStandardValueMemberArray ();

                memberArray.Add (new ECStandardValueMember (PropertyManager.GetLocalizedString("Design"), (int)ModelReference.ModelType.Design));
                if (!modelRef.Is3D)
                    memberArray.Add (new ECStandardValueMember (PropertyManager.GetLocalizedString("Drawing"), (int)ModelReference.ModelType.Drawing));
                memberArray.Add (new ECStandardValueMember (PropertyManager.GetLocalizedString("Sheet"), (int)ModelReference.ModelType.Sheet));

                return memberArray;
                }
            }

        internal class NamedGroupTypeConverter : ECSimpleStringListTypeConverter
            {
            public NamedGroupTypeConverter ()
                : base (true)
                {
                }

            protected override ICollection GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Lists the named groups of the attachment's file, found through refAttach.Name,
                // and a source that is not an attachment gets no list.
                ReferenceAttachment refAttach = propVal.Instance.ReferenceObject as ReferenceAttachment;
                if (null == refAttach)
                    return null;

                ArrayList typeList = new ArrayList ();
                Bentley.Internal.MicroStation.DgnFileObject fileInfo = new Bentley.Internal.MicroStation.DgnFileObject (refAttach);
                fileInfo.GetNamedGroups (typeList, refAttach.Name);
                // The file object is released once the list is filled; the returned ArrayList does
                // not depend on it.
                fileInfo.ReleaseFile ();

                return typeList;
                }
            }

        internal class DisplayStyleTypeConverter : ECSimpleStringListTypeConverter
            {
            public DisplayStyleTypeConverter ()
                : base (true)
                {
                }

            protected override ICollection GetStandardValueMemberArray (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Ignores the property value and lists the display styles of the active model's
                // file, whichever attachment is being edited.
                ArrayList typeList = new ArrayList ();

                Bentley.Internal.MicroStation.DgnFileObject fileInfo = new Bentley.Internal.MicroStation.DgnFileObject (ModelReference.Active);
                fileInfo.GetDisplayStyles (typeList);
                // The file object is released after filling, as in NamedGroupTypeConverter.
                fileInfo.ReleaseFile ();

                return typeList;
                }
            }
        }
    }
