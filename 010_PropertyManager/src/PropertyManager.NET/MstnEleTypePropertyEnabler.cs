/*
 * Supplies MicroStation elements with lightweight EC property classes for rotation, scale and
 * shared cells: each class is built once on first access and cached in a field, and callers can
 * then ask it for instances. Each property is tied to a PropertyIndex that comes back to the
 * shared typed delegates as propertyData. The switch in each delegate uses that index to pick the
 * element member to read or write. Null delegates decide, per element and per property, whether a
 * value is shown (ValueOnNormal) or only reported as null (ValueOnlyInNull). Element-level methods
 * such as GetCellProperties call the class getters and collect one instance per applicable class
 * into the caller's list.
 */
using System;

using Bentley.Geometry;

using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;


using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;

using Bentley.General;

namespace Bentley.Properties
    {
    #region MstnElementPropertyEnabler

    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region RotationClass

        /// <summary>
        /// Decides per property whether rotation is shown. Point-display shared cells and note
        /// cells hide all rotation properties. OLE elements show them only in Free rotation mode.
        /// For IElementRotation elements, local rotation shows the angle and plane and hides X/Y/Z;
        /// otherwise it is the reverse. Any other instance gets ValueOnlyInNull.
        /// </summary>
        LWIsNullReturnValue RotationDisplayNullDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // propertyData is unboxed to the PropertyIndex this property was registered with; the
            // local-versus-XYZ switch below depends on it.
            PropertyIndex mstnProp = (PropertyIndex)propertyData;
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (cellElem != null && cellElem.IsPointDisplay)
                return LWIsNullReturnValue.ValueOnlyInNull;

            Cell mstnElement = instanceData as Cell;
            if (mstnElement != null && mstnElement.IsNoteCell)
                return LWIsNullReturnValue.ValueOnlyInNull;

            OleElement ole;
            // For OLE the rotation mode alone decides, before any IElementRotation check, and the
            // result is the same for all five rotation properties.
            if (null != (ole = instanceData as OleElement))
                return OleElement.OleViewRotationMode.Free != ole.RotationMode ? LWIsNullReturnValue.ValueOnlyInNull : LWIsNullReturnValue.ValueOnNormal;

            IElementRotation elemRot;
            if (null != (elemRot = instanceData as IElementRotation))
                {
                int viewNum;
                Angle localRotation;
                int matrixType;
                // isLocal needs GetLocalRotationValues to succeed and the view number to equal 2.
                // If the call succeeds with viewNum 1, isLocal is false: X/Y/Z become
                // ValueOnNormal and RotationAngle/RotationPlane become ValueOnlyInNull.
                bool isLocal = GetLocalRotationValues(out viewNum, out localRotation, out matrixType, elemRot) && 2 == viewNum;
                switch (mstnProp)
                    {
                    case PropertyIndex.RotationX:
                    case PropertyIndex.RotationY:
                    case PropertyIndex.RotationZ:
                        return isLocal ? LWIsNullReturnValue.ValueOnlyInNull : LWIsNullReturnValue.ValueOnNormal;
                    case PropertyIndex.LocalRotationAngle:
                    case PropertyIndex.LocalRotationView:
                        return isLocal ? LWIsNullReturnValue.ValueOnNormal : LWIsNullReturnValue.ValueOnlyInNull;
                    // Any other index defers to the element's own null check, using the
                    // "MstnRotation" class name that HasRotationClass gives its class. A
                    // non-Element instance here is shown.
                    default:
                        Element mstnElem;
                        return null != (mstnElem = instanceData as Element) && mstnElem.IsNullProperty("MstnProp", "MstnRotation", propVal.AccessString) ? LWIsNullReturnValue.ValueOnlyInNull : LWIsNullReturnValue.ValueOnNormal;
                    }
                }
            // Reached only by instances that match none of the element kinds tested above, so they
            // never display rotation.
            return LWIsNullReturnValue.ValueOnlyInNull;
            }

        /// <summary>
        /// Adds the five rotation properties to lwClass. RotationX/Y/Z and RotationAngle share one
        /// double type, and RotationPlane uses an int type. All five share
        /// RotationDisplayNullDelegate, so at most one of the two groups (XYZ or local angle/plane)
        /// shows for a given element.
        /// </summary>
        void AddRotationProperties(LightweightClass lwClass, PropertyCategory category, IECInstance customCategory)
            {
            PropertyExtendedType doubleType = PropertyExtendedType.RotationAngle;
            PropertyExtendedType intType = PropertyExtendedType.RotationView;

            // One type object serves four properties, so its getter and setter tell them apart
            // only through the PropertyIndex passed as propertyData.
            LightweightDoubleType.ValueDelegate rotationDelegate = new LightweightDoubleType.ValueDelegate(this.GetRotationDelegate);
            LightweightDoubleType.SetDelegate setRotationDelegate = new LightweightDoubleType.SetDelegate(this.SetRotationDelegate);
            LightweightDoubleType rotationType = new LightweightDoubleType(rotationDelegate, setRotationDelegate);

            LightweightInt32Type.ValueDelegate rotationIntDelegate = new LightweightInt32Type.ValueDelegate(this.GetRotationIntDelegate);
            // The int type is built with a null setter and no read-only delegate, unlike the
            // double type.
            LightweightInt32Type rotationIntType = new LightweightInt32Type(rotationIntDelegate, null);

            // Builds a parallel value/name table for the RotationPlane enum: values 1 to 8, each
            // named by View.GetStandardNameFromIndex with the same number. For example, i = 0
            // yields value 1 with the standard name of index 1.
            int[] enumLists = new int[8];
            string[] enumNames = new string[8];
            for (int i = 0; i < 8; ++i)
                {
                enumLists[i] = i + 1;
                enumNames[i] = View.GetStandardNameFromIndex(i + 1);
                }

            LightweightProperty rotXProp = AddProperty(lwClass, "RotationX", doubleType, SortPriority.ElementClass, category, PropertyIndex.RotationX, false, rotationType);
            LightweightProperty rotYProp = AddProperty(lwClass, "RotationY", doubleType, SortPriority.RotationY, category, PropertyIndex.RotationY, false, rotationType);
            LightweightProperty rotZProp = AddProperty(lwClass, "RotationZ", doubleType, SortPriority.RotationZ, category, PropertyIndex.RotationZ, false, rotationType);

            LightweightProperty rotAngleProp = AddProperty(lwClass, "RotationAngle", doubleType, SortPriority.Rotation, category, PropertyIndex.LocalRotationAngle, false, rotationType);

            LightweightProperty rotViewProp = AddProperty(lwClass, "RotationPlane", PropertyExtendedType.None, SortPriority.RotationView, category, PropertyIndex.LocalRotationView,
                true, rotationIntType, enumNames, enumLists);

            // HideProperty is applied to RotationPlane and RotationX/Y/Z; RotationAngle is the
            // only one of the five left out.
            rotViewProp.HideProperty(true, false);
            rotXProp.HideProperty(true, false);
            rotYProp.HideProperty(true, false);
            rotZProp.HideProperty(true, false);

            // Both types receive the null delegate after the properties are created; only the
            // double type gets the read-only delegate.
            IsNullDelegate nullDelegate = new IsNullDelegate(this.RotationDisplayNullDelegate);
            ReadOnlyDelegate readonlyDelegate = new ReadOnlyDelegate(this.RotationReadonlyDelegate);
            rotationIntType.IsNullDelegate = nullDelegate;
            rotationType.IsNullDelegate = nullDelegate;
            rotationType.IsReadOnlyDelegate = readonlyDelegate;

            // A non-null customCategory moves all five properties out of the category passed to
            // AddProperty. HasRotationClass passes null, so its properties stay in
            // PropertyCategory.Rotation.
            if (null != customCategory)
                {
                rotXProp.SetCategory(customCategory);
                rotYProp.SetCategory(customCategory);
                rotZProp.SetCategory(customCategory);
                rotAngleProp.SetCategory(customCategory);
                rotViewProp.SetCategory(customCategory);
                }
            }

        /// <summary>
        /// Builds the "MstnRotation" class on first access and returns the cached
        /// m_hasRotationClass afterwards. Cells and breps both take instances from this one class.
        /// </summary>
        LightweightClass HasRotationClass
            {
            get
                {
                    if (null == m_hasRotationClass)
                    {
                        PropertyCategory category = PropertyCategory.Rotation;

                        m_hasRotationClass = new LightweightClass("MstnRotation");
                        PropertyManager.SetElementReadOnlyDelegate(m_hasRotationClass);
                        // Marks the class not to show null properties; the null delegate's
                        // ValueOnlyInNull results are what mark a property as null.
                        m_hasRotationClass.SetDontShowNullProperties();

                        AddRotationProperties(m_hasRotationClass, category, null);
                    }
                    return m_hasRotationClass;
                }
            }
        #endregion

        #region ScaleClass

        /// <summary>
        /// Reads the whole scale vector from an IElementScale and returns the component that
        /// matches the index. It returns 0.0 for other indexes or instances without IElementScale.
        /// </summary>
        double GetScaleDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex mstnProp = (PropertyIndex)propertyData;
            IElementScale elemScale;
            // Starts from a zeroed point because GetScale fills it through a ref parameter.
            Bentley.Geometry.DPoint3d scale = new Bentley.Geometry.DPoint3d();

            if (null != (elemScale = instanceData as IElementScale))
                {
                elemScale.GetScale(ref scale);

                switch (mstnProp)
                    {
                    case PropertyIndex.ScaleX:
                        return scale.x;
                    case PropertyIndex.ScaleY:
                        return scale.y;
                    case PropertyIndex.ScaleZ:
                        return scale.z;
                    default:
                        return 0.0;
                    }
                }
            return 0.0;
            }

        /// <summary>
        /// Read-modify-write: the setter fetches the current vector, replaces one component and
        /// writes the whole vector back, so the other two components are kept. Example: with scale
        /// (2, 3, 1), setting ScaleX to 4 writes (4, 3, 1).
        /// </summary>
        void SetScaleDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            PropertyIndex mstnProp = (PropertyIndex)propertyData;
            IElementScale elemScale;
            Bentley.Geometry.DPoint3d scale = new Bentley.Geometry.DPoint3d();

            if (null != (elemScale = instanceData as IElementScale))
                {
                elemScale.GetScale(ref scale);

                switch (mstnProp)
                    {
                    case PropertyIndex.ScaleX:
                        // Zero or negative input keeps the old component, but SetScale is still
                        // called. Example: with (2, 3, 1), setting ScaleY to -5 writes (2, 3, 1)
                        // unchanged.
                        scale.x = value > 0.0 ? value : scale.x;
                        elemScale.SetScale(ref scale);
                        break;
                    case PropertyIndex.ScaleY:
                        scale.y = value > 0.0 ? value : scale.y;
                        elemScale.SetScale(ref scale);
                        break;
                    case PropertyIndex.ScaleZ:
                        scale.z = value > 0.0 ? value : scale.z;
                        elemScale.SetScale(ref scale);
                        break;
                    default:
                        break;
                    }
                }
            }

        /// <summary>
        /// Same early hiding as rotation for point-display shared cells and note cells, but this
        /// delegate ignores propertyData, so all three scale properties share one outcome per
        /// element.
        /// </summary>
        LWIsNullReturnValue ScaleDisplayNullDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (cellElem != null && cellElem.IsPointDisplay)
                return LWIsNullReturnValue.ValueOnlyInNull;

            Cell mstnElement = instanceData as Cell;
            if (mstnElement != null && mstnElement.IsNoteCell)
                return LWIsNullReturnValue.ValueOnlyInNull;

            // mstnElement is the Cell cast from above. A non-Cell instance, such as a brep, skips
            // the per-property check and is shown. Cells consult the "MstnScale" class name used
            // by HasScaleClass.
            return null != mstnElement && mstnElement.IsNullProperty("MstnProp", "MstnScale", propVal.AccessString) ? LWIsNullReturnValue.ValueOnlyInNull : LWIsNullReturnValue.ValueOnNormal;
            }
        /// <summary>
        /// Builds the "MstnScale" class once and caches it in m_hasScaleClass. All three scale
        /// properties share one double type whose delegates switch on the index.
        /// </summary>
        LightweightClass HasScaleClass
            {
            get
                {
                if (null == m_hasScaleClass)
                    {

                    // Scale properties are placed in the Rotation category, the same one
                    // HasRotationClass uses.
                    PropertyCategory category = PropertyCategory.Rotation;
                    PropertyExtendedType doubleType = PropertyExtendedType.ScaleFactor;

                    LightweightDoubleType.ValueDelegate scaleDelegate = new LightweightDoubleType.ValueDelegate(this.GetScaleDelegate);
                    LightweightDoubleType.SetDelegate setScaleDelegate = new LightweightDoubleType.SetDelegate(this.SetScaleDelegate);
                    LightweightDoubleType scaleType = new LightweightDoubleType(scaleDelegate, setScaleDelegate);

                    m_hasScaleClass = new LightweightClass("MstnScale");
                    PropertyManager.SetElementReadOnlyDelegate(m_hasScaleClass);
                    m_hasScaleClass.SetDontShowNullProperties();

                    AddProperty(m_hasScaleClass, "ScaleX", doubleType, SortPriority.ScaleX, category, PropertyIndex.ScaleX, false, scaleType, "XScaleFactor");
                    AddProperty(m_hasScaleClass, "ScaleY", doubleType, SortPriority.ScaleY, category, PropertyIndex.ScaleY, false, scaleType, "YScaleFactor");
                    IECProperty prop = AddProperty(m_hasScaleClass, "ScaleZ", doubleType, SortPriority.PrimaryVector, category, PropertyIndex.ScaleZ, false, scaleType, "ZScaleFactor");
                    // Only ScaleZ is hidden; ScaleX and ScaleY are added without further change.
                    prop.HideProperty(true, false);

                    IsNullDelegate nullDelegate = new IsNullDelegate(this.ScaleDisplayNullDelegate);
                    scaleType.IsNullDelegate = nullDelegate;
                    }

                return m_hasScaleClass;
                }
            }
        #endregion
        #region SharedCell

        /// <summary>
        /// Collects the property instances for a cell in a fixed order: graphics header, cell,
        /// complex, locked, rotation, scale. It returns Success in every path.
        /// </summary>
        PropertyStatus GetCellProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));

            propertyList.Add(CellClass.CreateInstance(mstnElement));
            propertyList.Add(ComplexClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            propertyList.Add(HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(HasScaleClass.CreateInstance(mstnElement));

            // The element is cast straight to Cell, so this method requires a Cell; any other
            // Element throws InvalidCastException here. The closed-boundary instance is added only
            // for cells that enclose an area.
            if (((Cell)mstnElement).EnclosesArea)
                propertyList.Add(ClosedBoundaryClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Like GetCellProperties, but the cell class is replaced by the encloses-volume class, and
        /// there is no Cell cast.
        /// </summary>
        PropertyStatus GetBrepProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));

            propertyList.Add(EnclosesVolumeClass.CreateInstance(mstnElement));
            propertyList.Add(ComplexClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            propertyList.Add(HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(HasScaleClass.CreateInstance(mstnElement));

            // The face-attached material instance is added only for elements that report they can
            // have a material assignment.
            if (mstnElement.CanHaveMaterialAssignment)
                propertyList.Add(FaceAttachedMaterialClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }
        #endregion

        #region SharedCellDefinition
        /// <summary>
        /// Returns the definition's Name or Description for those two indexes. It returns an empty
        /// string for any other index or for instances that are not SharedCellDefinition.
        /// </summary>
        string GetSharedCellDefStringDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
    
            SharedCellDefinition cellDef = instanceData as SharedCellDefinition;
            if (null != cellDef)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.Name:
                        return cellDef.Name;
                    case PropertyIndex.Description:
                        return cellDef.Description;
                
                    default:
                        return string.Empty;
                    }
                }
            return string.Empty;
            }

        bool GetSharedCellDefinitionBooleanDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
    
            SharedCellDefinition cellDef = instanceData as SharedCellDefinition;
            if (null != cellDef)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;
                
                switch (mstnProp)
                    {
                        
                    default:
                        return false;
                    }
                }
            return false;
            }

        void SetSharedCellDefinitionBooleanDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
    
            SharedCellDefinition cellDef = instanceData as SharedCellDefinition;
            if (null != cellDef)
                {
                }
                
            }

        /// <summary>
        /// Builds "MstnSharedCellDefinitionProperties" once and caches it. CellName and Description
        /// both read through one string type whose setter is null.
        /// </summary>
        LightweightClass SharedCellDefinitionClass
            {
            get
                {
                if (null == m_sharedCellDefinitionClass)
                    {

                    PropertyCategory category = PropertyCategory.SharedCell;

                    LightweightStringType.ValueDelegate stringDelegate = new LightweightStringType.ValueDelegate(this.GetSharedCellDefStringDelegate);
                    LightweightStringType stringType = new LightweightStringType(stringDelegate, null);

                    LightweightBooleanType.ValueDelegate booleanDelegate = new LightweightBooleanType.ValueDelegate(this.GetSharedCellDefinitionBooleanDelegate);
                    LightweightBooleanType.SetDelegate setBooleanDelegate = new LightweightBooleanType.SetDelegate(this.SetSharedCellDefinitionBooleanDelegate);
                    LightweightBooleanType booleanType = new LightweightBooleanType(booleanDelegate, setBooleanDelegate);

                    m_sharedCellDefinitionClass = new LightweightClass("MstnSharedCellDefinitionProperties");
                    PropertyManager.SetElementReadOnlyDelegate(m_sharedCellDefinitionClass);
                    m_sharedCellDefinitionClass.SetDontShowNullProperties();

                    // The display name "CellName" maps to PropertyIndex.Name, which
                    // GetSharedCellDefStringDelegate answers with cellDef.Name.
                    AddProperty(m_sharedCellDefinitionClass, "CellName", PropertyExtendedType.None, SortPriority.ElementDescr, category, PropertyIndex.Name, true, stringType, "Name");
                    AddProperty(m_sharedCellDefinitionClass, "Description", PropertyExtendedType.None, SortPriority.Level, category, PropertyIndex.Description, true, stringType, null);
            
                    }

                return m_sharedCellDefinitionClass;
                }
            }

        /// <summary>
        /// A shared cell definition gets only the graphics header and definition instances, in that
        /// order, and always returns Success.
        /// </summary>
        PropertyStatus GetSharedCellDefProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));

            propertyList.Add(SharedCellDefinitionClass.CreateInstance(mstnElement));
            
            return PropertyStatus.Success;
            }

        /// <summary>
        /// Same Name/Description lookup as for definitions, read from a SharedCellInstance instead.
        /// </summary>
        string GetSharedCellInstanceStringDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
    
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.Name:
                        return cellElem.Name;
                    case PropertyIndex.Description:
                        return cellElem.Description;
                
                    default:
                        return string.Empty;
                    }
                }
            return string.Empty;
            }

        /// <summary>
        /// Both Origin and InsertionPoint report the same cell Origin, converted from UORs to
        /// meters with the cell's own model reference. The out value stays at zero for other
        /// indexes or non-instance data.
        /// </summary>
        void GetSharedCellInstancePointDelegate(out DPoint3d valueOut, Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            valueOut = new DPoint3d (0.0, 0.0, 0.0);
            valueOut.y = 0;  
            valueOut.z = 0;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.Origin:
                        {
                        valueOut = cellElem.Origin;
                        PropertyManager.UORsToMeters(ref valueOut, cellElem.GetModelReference());
                        }
                        break;
                    case PropertyIndex.InsertionPoint:
                        {
                        valueOut = cellElem.Origin;
                        PropertyManager.UORsToMeters(ref valueOut, cellElem.GetModelReference());
                        }
                        break;
                
                    default:
                        break;
                    }
                }
            }

        /// <summary>
        /// Writing either Origin or InsertionPoint moves the cell's Origin. The incoming meters are
        /// converted to UORs in place, so the caller's ref variable holds UORs after the call.
        /// </summary>
        void SetSharedCellInstancePointDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
            {
    
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.Origin:
                        PropertyManager.MetersToUORs(ref valueIn, cellElem.GetModelReference());
                        cellElem.Origin = valueIn;
                        break;
                    case PropertyIndex.InsertionPoint:
                        PropertyManager.MetersToUORs(ref valueIn, cellElem.GetModelReference());
                        cellElem.Origin = valueIn;
                        break;
                    default:
                        break;
                    }
                }
            }

        void SetSharedCellInstanceDoubleDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, double valueIn)
            {
            }
        
        /// <summary>
        /// IsAnnotation returns the current annotation flag. AnnotationPurpose returns
        /// CanBeAnnotation instead.
        /// </summary>
        bool GetSharedCellInstanceBooleanDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
    
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.IsAnnotation:
                        return cellElem.IsAnnotation;
                    case PropertyIndex.AnnotationPurpose:
                        return cellElem.CanBeAnnotation;
                
                    default:
                        return false;
                    }
                }
            return false;
            }

        /// <summary>
        /// Only IsAnnotation is writable here; AnnotationPurpose and all other indexes fall to the
        /// default and leave the cell unchanged.
        /// </summary>
        void SetSharedCellInstanceBooleanDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
    
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.IsAnnotation:
                        cellElem.IsAnnotation = value;
                        break;
                
                    default:
                        break;
                    }
                }
                
            }

        /// <summary>
        /// For a shared cell instance, InsertionPoint and Origin are mutually exclusive:
        /// point-display cells show InsertionPoint, and all others show Origin. IsAnnotation needs
        /// both non-point display and CanBeAnnotation. AnnotationPurpose is always shown.
        /// </summary>
        LWIsNullReturnValue SharedCellDisplayNullDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.InsertionPoint:
                        return cellElem.IsPointDisplay ? LWIsNullReturnValue.ValueOnNormal : LWIsNullReturnValue.ValueOnlyInNull;

                    case PropertyIndex.Origin:
                        return cellElem.IsPointDisplay ? LWIsNullReturnValue.ValueOnlyInNull : LWIsNullReturnValue.ValueOnNormal;

                    case PropertyIndex.IsAnnotation:
                        return !cellElem.IsPointDisplay && cellElem.CanBeAnnotation ? LWIsNullReturnValue.ValueOnNormal : LWIsNullReturnValue.ValueOnlyInNull;

                    case PropertyIndex.AnnotationPurpose:
                        return LWIsNullReturnValue.ValueOnNormal;

                    }
                }
            // Reached by any index not listed in the switch, as well as by non-instance data, so
            // such properties are treated as null.
            return LWIsNullReturnValue.ValueOnlyInNull;
            }

        /// <summary>
        /// Only AnnotationScale yields a value: the cell's numeric annotation factor is turned into
        /// a Scale object by Scale.FindByFactor. Every other case leaves scale null.
        /// </summary>
        void GetSharedCellInstanceScaleDelegate(out Object scale, Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            scale = null;
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.AnnotationScale:
                        scale = Scale.FindByFactor(cellElem.AnnotationScale);
                        break;
                    }
                }            
            }

        /// <summary>
        /// Reverse of the getter: a Scale object is stored back as its numeric Value in the cell's
        /// AnnotationScale.
        /// </summary>
        void SetSharedCellInstanceScaleDelegate(Object instanceData, Object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
            {
    
            SharedCellInstance cellElem = instanceData as SharedCellInstance;
            if (null != cellElem)
                {
                PropertyIndex mstnProp = (PropertyIndex)propertyData;

                switch (mstnProp)
                    {
                    case PropertyIndex.AnnotationScale:
                        {
                        // The value is expected to be a Scale. Only its Value is kept, so the rest
                        // of the object is not stored on the cell.
                        Scale sc = value as Scale;
                        cellElem.AnnotationScale = sc.Value;
                        break;
                        }
                    
                    default:
                        break;
                    }
                }
            }
        #endregion
		}

    #endregion
}
