/*
 * Exposes MicroStation element data as lightweight EC properties for a property pane. Each
 * property's type is built from get and set delegates that receive the element as instanceData and
 * a PropertyIndex as propertyData, and those delegates switch on that index to pick the field they
 * read or write. Annotation links and DWG custom object info appear as arrays: a count delegate
 * sets the length and a value delegate fetches each member by index, and for DWG info both walk
 * the element's linkages in the same order. Cell properties are built once into the cached
 * m_cellClass, with IsNull delegates marking some rows null and read-only. The rotation delegates
 * convert between an element's rotation matrix and either per-axis angles or a single local angle
 * about a standard view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;

using Bentley.Geometry;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
{
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {
        #region Annotation Link   
        /// <summary>
        /// Registers the "Links" property as an array of strings: each member is read and written
        /// through the annotation link string delegates, and the array length comes from
        /// GetAnnotationLinkCountDelegate. The method is static, so the language requires all three
        /// of those delegate targets to be static methods as well.
        /// </summary>
        internal static void AddAnnotationLinkProperty(LightweightClass classIn)
        {
            // The value delegate
            LightweightStringType.ValueDelegate valueDelegate = new LightweightStringType.ValueDelegate(GetAnnotationLinkStringDelegate);

            // the set delegate
            LightweightStringType.SetDelegate setDelegate = new LightweightStringType.SetDelegate(SetAnnotationLinkStringDelegate);

            // The string type describes one member and the array type wraps it; the pane gets the
            // number of members from the count delegate and then asks for each index in turn.
            LightweightStringType annoLinkStringType = new LightweightStringType(valueDelegate, setDelegate);
            LightweightArrayType annoLinkArrayType = new LightweightArrayType(annoLinkStringType, new LightweightArrayType.CountDelegate(GetAnnotationLinkCountDelegate));
            IECProperty annoLinkProp = MstnElementPropertyEnabler.AddProperty(classIn, "Links", PropertyExtendedType.None, SortPriority.ElementDescr, PropertyCategory.None, PropertyIndex.AnnotationLinks, false, annoLinkArrayType, null);

            // we need to make up extended types for the array type and the member type. this is the same sort of thing unit blaster does for ECEnumerations
            IECInstance arrayExtendedType = ECPropertyPane.CreateExtendedType("AnnotationLinkArrayType");
            // The array-level extended type carries the type converter for the array as a whole,
            // while the member-level type set up below applies to each link in it.
            ECPropertyPane.SetExtendedTypeTypeConverter(arrayExtendedType, typeof(AnnotationLinkArrayTypeConverter));
            ECPropertyPane.SetExtendedType(annoLinkProp, arrayExtendedType);

            // Each member gets its own WinForms UI editor and type converter, so every link row is
            // edited with AnnotationLinkEditor rather than as a plain string.
            IECInstance memberExtendedType = ECPropertyPane.CreateExtendedType("AnnotationLinkMemberType");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(memberExtendedType, typeof(AnnotationLinkEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(memberExtendedType, typeof(AnnotationLinkTypeConverter));
            ECPropertyPane.SetMemberExtendedType(annoLinkProp, memberExtendedType);

            // allows us to be expanded by default
            ECPropertyPane.SetAlwaysExpand(annoLinkProp, true);

            // The category sort value 100000 is the same as the one used for the DWG custom object
            // category further down.
            IECInstance annoLinkCategory = ECPropertyPane.CreateCategory("AnnotationLinks", PropertyManager.GetLocalizedString("Links"), null, 100000);
            ECPropertyPane.SetCategory(annoLinkProp, annoLinkCategory);
        }
        #endregion

        // DwgCustomObjectInfo
        #region DwgCustomObjectInfo

        string GetDwgCustomObjectInfoStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            // This cast throws for a non-null instanceData that is not an Element; a null passes
            // the cast and is handled by the null check below.
            Element e = (Element)instanceData;

            // A negative arrayIndex skips the search and returns null.
            if (arrayIndex >= 0)
            {
                // Only applies to dwg point cell and ole elements.
                if (null != e
                    && (Element.ElementType.PointCell == e.Type
                        || Element.ElementType.CommentCell == e.Type))
                {
                    // Counts only the linkages whose type is 85, so arrayIndex n selects the nth
                    // such linkage and skips any others. For example, with linkage types [85, 12,
                    // 85], arrayIndex 1 matches the linkage at i = 2.
                    int tempArrayIndex = 0;
                    // Find all the REVDATA_AG(85) stored in the DGNPointColumns of the element and check if its ArrayIndex is the arrayIndex we want.

                    // Iterate through all DGNPointColumns of the element
                    for (int i = 0; ; i++)
                    {
                        // Fetches the i-th linkage with this numeric id; the loop ends at the
                        // first null, so indexes are assumed to be contiguous from zero.
                        Linkage objectData = e.GetLinkage(i, 22226);
                        if (null == objectData)
                            break; // no more DGNPointColumns can be found

                        // This read advances the linkage's read position. The reads further down
                        // depend on the type field having been consumed first.
                        short tdType = objectData.ReadInt16();      // read type of object, in the case of a REVDATA_AG point cell it will be 0x55 (DGNObjectType::REVDATA_AG or ObjectDataType::APPLICATIONDATA)
                        if (85 == tdType)
                        {
                            // The post-increment compares the count of earlier matches before
                            // adding this one, so the first type-85 linkage is index 0.
                            if (arrayIndex == tempArrayIndex++) // OLE's this should always be 0
                            {
                                // The value is discarded, but it must still be read so that the
                                // next read lands on the length field.
                                objectData.ReadInt16();             // appMajorType: Application major type that the data was created by (PropertyManager).
                                // The length read here is passed directly as the character count
                                // for ReadVariChars.
                                int length = objectData.ReadInt32();// entire structure length 
                                char[] chars = objectData.ReadVariChars(length); // this will read the AppminorData and AppData which is just the string (e.g "PointCell Data %i", PMObject->GetObjectID())

                                return new string(chars);
                            }
                        }
                    }
                }
            }
            // Null is returned for a negative index, a null or non-cell element, or when fewer
            // than arrayIndex + 1 type-85 linkages exist.
            return null;
        }

        // This will go through the point columns and count all the REVDATA_AG(0x55) objects.
        int GetDwgCustomObjectInfoCountDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            // Performs the same linkage walk as the value delegate and must match how it counts.
            // If the two disagreed, the pane would request members that the value delegate returns
            // as null.
            Element e = (Element)instanceData;
            int count = 0;

            if (null != e)
            {
                if (Element.ElementType.PointCell == e.Type
                    || Element.ElementType.CommentCell == e.Type)
                {
                    // Iterate through all DGNPointColumns of the element
                    for (int i = 0; ; i++)
                    {
                        Linkage objectData = e.GetLinkage(i, 22226);
                        if (null == objectData)
                            break; // no more DGNPointColumns can be found

                        // add count up when its type is REVDATA_AG
                        short tdType = objectData.ReadInt16();      // REVDATA_AG=0x55  (ObjectDataType::APPLICATIONDATA)
                        // Each linkage is read from its start, and only the first Int16 is needed
                        // to decide whether it counts.
                        if (85 == tdType)
                        {
                            count++;
                        }
                    }
                }
            }
            // The count is 0 for a null element, for element types other than point and comment
            // cells, and when no linkage has type 85.
            return count;
        }

        /// <summary>
        /// This is an instance method because its delegates bind to instance methods. It passes no
        /// set delegate, so the members can be read but not written through this type.
        /// </summary>
        private void AddDwgCustomObjectInfoProperty(LightweightClass classIn)
        {
            LightweightStringType.ValueDelegate valueDelegate = new LightweightStringType.ValueDelegate(this.GetDwgCustomObjectInfoStringDelegate);

            LightweightStringType stringType = new LightweightStringType(valueDelegate, null);
            LightweightArrayType arrayType = new LightweightArrayType(stringType, new LightweightArrayType.CountDelegate(GetDwgCustomObjectInfoCountDelegate));

            IECProperty property = AddProperty(classIn, "DwgCustomObjectPropertyList", PropertyExtendedType.None, SortPriority.ElementDescr, PropertyCategory.None, PropertyIndex.DwgCustomObjectProperties, true, arrayType, null);
            ECPropertyPane.SetAlwaysExpand(property, true);
            // Asks the pane to derive each member's name from its value instead of from its array
            // position.
            ECPropertyPane.SetMemberNameFromValue(property);

            IECInstance memberExtendedType = ECPropertyPane.CreateExtendedType("DwgCustomObjectInfoType");
            ECPropertyPane.SetExtendedTypeTypeConverter(memberExtendedType, typeof(DwgCustomObjectInfoTypeConverter));
            ECPropertyPane.SetMemberExtendedType(property, memberExtendedType);

            IECInstance category = ECPropertyPane.CreateCategory("DwgCustomObjectProperties", PropertyManager.GetLocalizedString("DwgCustomObjectProperties"), null, 100000);
            ECPropertyPane.SetCategory(property, category);
        }

        #endregion

        /// <summary>
        /// Adds exactly two instances in order: a header instance chosen by whether the element is
        /// graphic, then the locked-state instance. The result is always Success.
        /// </summary>
        private PropertyStatus GetDefaultProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
        {
            if (mstnElement.IsGraphics)
                propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            else
                propertyList.Add(NonGraphicsHeaderClass.CreateInstance(mstnElement));

            propertyList.Add(LockedClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;

        }
  
        /// <summary>
        /// The out parameter must be assigned on every path, so a non-cell element or any index
        /// other than Origin yields the zero point.
        /// </summary>
        private void GetCellPointDelegate(out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is Cell)
            {
                Cell cell = (Cell)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex == PropertyIndex.Origin)
                {
                    point = cell.Origin;
                    // The stored origin is in UORs and is converted in place to meters for the
                    // given model. SetCellPointDelegate applies the reverse conversion, so a value
                    // read and written back unchanged round-trips.
                    PropertyManager.UORsToMeters(ref point, cell.GetModelReference());
                }
                else
                {
                    point = new DPoint3d(0.0, 0.0, 0.0);
                }
            }
            else
            {
                point = new DPoint3d(0.0, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Writes only the Origin of a Cell; any other element type or index is ignored.
        /// </summary>
        private void SetCellPointDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
        {
            if (instanceData is Cell)
            {
                Cell cell = (Cell)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex != PropertyIndex.Origin)
                    return;

                // valueIn is passed by ref, so it is converted in place and holds UORs after this
                // call.
                PropertyManager.MetersToUORs(ref valueIn, cell.GetModelReference());
                cell.Origin = valueIn;
            }
        }

        /// <summary>
        /// Returns the cell name for CellName, and String.Empty for other indexes or non-cell
        /// elements.
        /// </summary>
        private string GetCellStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is Cell)
            {
                Cell cell = (Cell)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex == PropertyIndex.CellName)
                    return cell.CellName;
                else
                    return String.Empty;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Only the CellName index is writable; other indexes return without changing the cell.
        /// </summary>
        private void SetCellStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
        {
            if (instanceData is Cell)
            {
                Cell cell = (Cell)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex != PropertyIndex.CellName)
                    return;

                cell.CellName = value;
            }
        }

        /// <summary>
        /// Returns the child count of a ComplexElement for NumElements, and 0 for every other case.
        /// </summary>
        private int GetComplexIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is ComplexElement)
            {
                ComplexElement complex = (ComplexElement)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex == PropertyIndex.NumElements)
                    return complex.ChildCount;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps three PropertyIndex values onto booleans. For CellType, true means point display.
        /// IsAnnotation returns the annotation flag, and AnnotationPurpose reports CanBeAnnotation.
        /// </summary>
        private bool GetCellBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is Cell)
            {
                Cell cell = (Cell)instanceData;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                if (propertyIndex == PropertyIndex.CellType)
                    return cell.CellType == Cell.CellDisplayType.CellDisplayTypePoint;
                else if (propertyIndex == PropertyIndex.IsAnnotation)
                    return cell.IsAnnotation;
                else if (propertyIndex == PropertyIndex.AnnotationPurpose)
                    return cell.CanBeAnnotation;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only CellType and IsAnnotation are written here, so a value set on AnnotationPurpose has
        /// no effect on the cell.
        /// </summary>
        private void SetCellBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
        {
            if (instanceData is Cell)
            {
                Cell cell = instanceData as Cell;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;

                // true selects point display and false selects graphic display, matching the
                // "Point"/"Graphic" labels registered for CellType.
                if (propertyIndex == PropertyIndex.CellType)
                    cell.CellType = value ? Cell.CellDisplayType.CellDisplayTypePoint : Cell.CellDisplayType.CellDisplayTypeGraphic;
                else if (propertyIndex == PropertyIndex.IsAnnotation)
                    cell.IsAnnotation = value;
            }
        }

        /// <summary>
        /// scale starts as null, so a non-cell element or an index other than AnnotationScale
        /// yields null.
        /// </summary>
        private void GetCellScaleDelegate(out object scale, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            scale = null;

            Cell cell = instanceData as Cell;
            if (null == cell)
                return;

            PropertyIndex propertyIndex = (PropertyIndex)propertyData;

            if (propertyIndex != PropertyIndex.AnnotationScale)
                return;

            scale = cell.AnnotationScale;
        }

        private void SetCellScaleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            Cell cell = instanceData as Cell;
            if (null == cell)
                return;

            PropertyIndex propertyIndex = (PropertyIndex)propertyData;

            if (propertyIndex != PropertyIndex.AnnotationScale)
                return;

            // A value that is not a Scale reaches the cell as null through the 'as' cast.
            cell.AnnotationScale = value as Scale;
        }

        /// <summary>
        /// Checks the index first so properties other than AnnotationScale are never affected. For
        /// a non-annotation cell, or a model that propagates annotation scale, the scale is
        /// reported null and read-only; otherwise DontCare leaves the value as it is.
        /// </summary>
        LWIsNullReturnValue CellScaleNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            if (propertyIndex != PropertyIndex.AnnotationScale)
                return LWIsNullReturnValue.DontCare;

            if (!(instanceData is Cell))
                return LWIsNullReturnValue.DontCare;

            Cell cell = (Cell)instanceData;
            if (!cell.IsAnnotation)
                return LWIsNullReturnValue.IsNullAndReadonly;

            if (cell.GetModelReference().IsPropagateAnnotationScale)
                return LWIsNullReturnValue.IsNullAndReadonly;

            return LWIsNullReturnValue.DontCare;
        }

        /// <summary>
        /// This delegate is shared by the point, double, boolean and string types of the cell
        /// class, so it switches on the index to give each property its own rule. Non-cell elements
        /// get DontCare.
        /// </summary>
        LWIsNullReturnValue CellDisplayNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            Cell cell = instanceData as Cell;
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            if (null != cell)
            {
                switch (propertyIndex)
                {
                    // NumElements falls through to DontCare.
                    case PropertyIndex.NumElements:
                        break;
                    // IsAnnotation is blanked and locked for cells that cannot be annotations.
                    case PropertyIndex.IsAnnotation:
                        {
                            if (!cell.CanBeAnnotation)
                                return LWIsNullReturnValue.IsNullAndReadonly;
                            else
                                return LWIsNullReturnValue.DontCare;
                        }
                    // Origin is blanked for note cells, and for cells where the element itself
                    // reports this access string as null.
                    case PropertyIndex.Origin: 
                    {
                        // The null check looks the property up by schema "MstnProp", class
                        // "MstnCellProperties" and the value's access string.
                        if (cell.IsNoteCell || cell.IsNullProperty("MstnProp", "MstnCellProperties", propVal.AccessString))
                            return LWIsNullReturnValue.IsNullAndReadonly;
                        else
                            return LWIsNullReturnValue.DontCare;
                    }
                    // CellName, CellType and AnnotationPurpose rely only on the element's own null
                    // report for this access string.
                    case PropertyIndex.CellName:
                    case PropertyIndex.CellType:
                    case PropertyIndex.AnnotationPurpose:
                    {
                        if (cell.IsNullProperty("MstnProp", "MstnCellProperties", propVal.AccessString))
                            return LWIsNullReturnValue.IsNullAndReadonly;
                        else
                            return LWIsNullReturnValue.DontCare;
                    }
                    default:
                        break;
                }
            }
            return LWIsNullReturnValue.DontCare;
        }

        /// <summary>
        /// Builds the cell class on the first get and caches it in m_cellClass; every later get
        /// returns that same instance, along with the delegates bound to this enabler.
        /// </summary>
        private LightweightClass CellClass
        {
            get
            {
                if (null == m_cellClass)
                {
                    // now extended type
                    PropertyExtendedType cellScaleExtendedType = PropertyExtendedType.AnnotationScale;
                    PropertyExtendedType angleExtendedType = PropertyExtendedType.Angle;

                    m_cellClass = new LightweightClass("MstnCellProperties");
                    PropertyManager.SetElementReadOnlyDelegate(m_cellClass);

                    // The class is marked so that the pane does not show properties reported as
                    // null.
                    ECPropertyPane.SetDontShowNullProperties(m_cellClass);

                    PropertyCategory symbologyCategory = PropertyCategory.SymbologyAttributes;
                    PropertyCategory currentCategory = PropertyCategory.CurrentSymbologyAttributes;

                    LightweightDoubleType.ValueDelegate doubleValueDelegate = new LightweightDoubleType.ValueDelegate(GetDoubleParamsDelegate);
                    LightweightDoubleType.SetDelegate doubleSetDelegate = new LightweightDoubleType.SetDelegate(SetDoubleParamsDelegate);

                    LightweightDPoint3dType.ValueDelegate cellPointValueDelegate = new LightweightDPoint3dType.ValueDelegate(GetCellPointDelegate);
                    LightweightDPoint3dType.SetDelegate cellPointSetDelegate = new LightweightDPoint3dType.SetDelegate(SetCellPointDelegate);

                    LightweightStringType.ValueDelegate cellStringValueDelegate = new LightweightStringType.ValueDelegate(GetCellStringDelegate);
                    LightweightStringType.SetDelegate cellStringSetDelegate = new LightweightStringType.SetDelegate(SetCellStringDelegate);

                    LightweightBooleanType.ValueDelegate cellBooleanValueDelegate = new LightweightBooleanType.ValueDelegate(GetCellBooleanDelegate);
                    LightweightBooleanType.SetDelegate cellBooleanSetDelegate = new LightweightBooleanType.SetDelegate(SetCellBooleanDelegate);

                    LightweightScaleType.ValueDelegate cellScaleValueDelegate = new LightweightScaleType.ValueDelegate(GetCellScaleDelegate);
                    LightweightScaleType.SetDelegate cellScaleSetDelegate = new LightweightScaleType.SetDelegate(SetCellScaleDelegate);

                    // One lightweight type instance per value kind is shared by every property of
                    // that kind. For example, CellType, IsAnnotation and AnnotationPurpose all use
                    // cellBooleanType, and its delegates tell them apart by PropertyIndex.
                    LightweightDoubleType doubleType = new LightweightDoubleType(doubleValueDelegate, doubleSetDelegate);
                    LightweightDPoint3dType cellPointType = new LightweightDPoint3dType(cellPointValueDelegate, cellPointSetDelegate);
                    LightweightStringType cellStringType = new LightweightStringType(cellStringValueDelegate, cellStringSetDelegate);
                    LightweightBooleanType cellBooleanType = new LightweightBooleanType(cellBooleanValueDelegate, cellBooleanSetDelegate);
                    LightweightScaleType cellScaleType = new LightweightScaleType(cellScaleValueDelegate, cellScaleSetDelegate);
                    // AnnotationScale uses its own null delegate and is the one type not given
                    // displayNullDelegate below.
                    cellScaleType.IsNullDelegate = new IsNullDelegate(CellScaleNullDelegate);

                    AddProperty(m_cellClass, "Origin", PropertyExtendedType.Coordinates, SortPriority.ElementDescr, symbologyCategory,
                                                             PropertyIndex.Origin, false, cellPointType, "InsertPoint");

                    AddProperty(m_cellClass, "CellName", PropertyExtendedType.None, SortPriority.Style,
                                                                currentCategory, PropertyIndex.CellName, false,
                                                                cellStringType, "Name");

                    // The two strings label the boolean's true and false states as "Point" and
                    // "Graphic".
                    AddProperty(m_cellClass, "CellType", PropertyExtendedType.None, SortPriority.Weight, currentCategory, PropertyIndex.CellType,
                                                            false, cellBooleanType, "Point", "Graphic", null);

                    AddProperty(m_cellClass, "IsAnnotation", PropertyExtendedType.None, SortPriority.Priority, currentCategory, PropertyIndex.IsAnnotation,
                                                            false, cellBooleanType, null);

                    // AnnotationPurpose is registered with true where the other cell properties
                    // pass false, and its states are labeled "True" and "False".
                    AddProperty(m_cellClass, "AnnotationPurpose", PropertyExtendedType.None, SortPriority.Priority, currentCategory,
                                                            PropertyIndex.AnnotationPurpose, true, cellBooleanType, "True", "False", null);


                    AddProperty(m_cellClass, "AnnotationScale", cellScaleExtendedType, SortPriority.OleTransparent, currentCategory,
                                                            PropertyIndex.AnnotationScale, false, cellScaleType, null);


                    // A single delegate instance is assigned to all four types; it works per
                    // property because it switches on PropertyIndex.
                    IsNullDelegate displayNullDelegate = new IsNullDelegate(CellDisplayNullDelegate);
                    cellPointType.IsNullDelegate = displayNullDelegate;
                    doubleType.IsNullDelegate = displayNullDelegate;
                    cellBooleanType.IsNullDelegate = displayNullDelegate;
                    cellStringType.IsNullDelegate = displayNullDelegate;
                }

                return m_cellClass;
            }
        }

        // Properties: Rotation
        #region Rotation

        private double GetRotationComponent(ref DMatrix3d rotation, PropertyIndex propertyIndex)
        {
            // The matrix is split into X, Y and Z angles plus a scale. Any index other than
            // RotationX or RotationY, including Rotation, returns the Z angle.
            Angle xAngle, yAngle, zAngle;
            double scale;

            rotation.IsXRotationYRotationZRotationScale(out xAngle, out yAngle, out zAngle, out scale);

            if (PropertyIndex.RotationX == propertyIndex)
                return xAngle.Radians;
            else if (PropertyIndex.RotationY == propertyIndex)
                return yAngle.Radians;
            else
                return zAngle.Radians;
        }

        /// <summary>
        /// The matrix is rebuilt only when the decomposition succeeds. Otherwise it is left
        /// unchanged, and SetRotationDelegate writes back the original rotation.
        /// </summary>
        private void SetRotationComponent(ref DMatrix3d rotation, double value, PropertyIndex propertyIndex)
        {
            Angle xAngle, yAngle, zAngle;
            Angle newAngleValue = Angle.FromRadians(value);
            double scale;

            if (rotation.IsXRotationYRotationZRotationScale(out xAngle, out yAngle, out zAngle, out scale))
            {
                if (PropertyIndex.RotationX == propertyIndex)
                    xAngle = newAngleValue;
                else if (PropertyIndex.RotationY == propertyIndex)
                    yAngle = newAngleValue;
                else
                    zAngle = newAngleValue;

                // Only the chosen angle is replaced and the other two are kept, but the matrix is
                // rebuilt with scale 1.0, so any scale found by the decomposition is dropped. For
                // example, setting RotationY to π/2 keeps X and Z and produces a pure rotation.
                rotation.InitXRotationYRotationZRotationScale(xAngle, yAngle, zAngle, 1.0);
            }
        }


        /// <summary>
        /// The element rotation is transposed before it is matched against standard views. The
        /// result is true when the matrix is a standard view rotated about one axis, which is
        /// reported through axis, angle and view.
        /// </summary>
        private bool GetLocalRotationValues(out int axis, out Angle angle, out int view, IElementRotation elementRotation)
        {
            DMatrix3d rotation = new DMatrix3d();
            elementRotation.GetRotation(ref rotation);
            DMatrix3d transposeRotation = new DMatrix3d(true);
            transposeRotation.TransposeOf(ref rotation);
            return MSViews.IsRotationFromStandardView(ref transposeRotation, out axis, out angle, out view, false, false, true);
        }

        /// <summary>
        /// A new matrix is built only when the rotation matches a standard view about axis 2. In
        /// every other case newRotation is the current rotation, so writing it back changes
        /// nothing.
        /// </summary>
        private void SetLocalRotation(out DMatrix3d newRotation, IElementRotation elementRotation, double newAngle)
        {
            int axis;
            Angle angle;
            int view;
            if (GetLocalRotationValues(out axis, out angle, out view, elementRotation))
            {
                // Only set the value if there already is a local rotation
                if (2 == axis)
                {
                    // The entered angle is negated to mirror the negation in GetRotationDelegate.
                    // For example, a value of 0.5 rad shown in the pane becomes an angle of -0.5
                    // rad here.
                    Angle newAngleValue = Angle.FromRadians(-1.0 * newAngle);
                    MSViews.RotationFromStandardView(out newRotation, axis, newAngleValue, view);
                    // Transposing the result undoes the transpose that GetLocalRotationValues
                    // applied before matching, which returns the matrix to the element's own
                    // orientation.
                    newRotation.TransposeOf(ref newRotation);
                }
                else
                {
                    newRotation = new DMatrix3d();
                    elementRotation.GetRotation(ref newRotation);
                }
            }
            else
            {
                newRotation = new DMatrix3d();
                elementRotation.GetRotation(ref newRotation);
            }
        }

        /// <summary>
        /// Rotation and the per-axis indexes are decomposed from the element's matrix, and
        /// LocalRotationAngle comes from the standard-view match. Every other index, and any
        /// element without IElementRotation, yields 0.0.
        /// </summary>
        private double GetRotationDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is IElementRotation)
            {
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;
                IElementRotation rotation = instanceData as IElementRotation;
                DMatrix3d elemRotation = new DMatrix3d();

                switch (propertyIndex)
                {
                    case PropertyIndex.Rotation:
                    case PropertyIndex.RotationX:
                    case PropertyIndex.RotationY:
                    case PropertyIndex.RotationZ:
                        {
                            rotation.GetRotation(ref elemRotation);
                            return GetRotationComponent(ref elemRotation, propertyIndex);
                        }
                    case PropertyIndex.LocalRotationAngle:
                        {
                            int axis; Angle angle; int view;
                            GetLocalRotationValues(out axis, out angle, out view, rotation);

                            // The negation here pairs with the negation in SetLocalRotation, so
                            // the value read from the pane can be written back unchanged.
                            return -1.0 * angle.Radians;
                        }
                    default:
                        return 0.0;
                }
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Every supported index reads the current matrix, changes it and passes it to SetRotation.
        /// When the change is skipped inside the helpers, the same rotation is written back.
        /// </summary>
        private void SetRotationDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
            if (instanceData is IElementRotation)
            {
                IElementRotation rotation = instanceData as IElementRotation;
                PropertyIndex propertyIndex = (PropertyIndex)propertyData;
                DMatrix3d elemRotation = new DMatrix3d();

                switch (propertyIndex)
                {
                    case PropertyIndex.Rotation:
                    case PropertyIndex.RotationX:
                    case PropertyIndex.RotationY:
                    case PropertyIndex.RotationZ:
                        {
                            rotation.GetRotation(ref elemRotation);
                            SetRotationComponent(ref elemRotation, value, propertyIndex);
                            rotation.SetRotation(ref elemRotation);
                            break;
                        }
                    case PropertyIndex.LocalRotationAngle:
                        {
                            SetLocalRotation(out elemRotation, rotation, value);
                            rotation.SetRotation(ref elemRotation);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only LocalRotationView returns a value, which is the view number from the standard-view
        /// match; all other cases return 0.
        /// </summary>
        private int GetRotationIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            if (instanceData is IElementRotation)
            {
                int axis;
                Angle angle;
                int view;

                PropertyIndex propertyIndex = (PropertyIndex)propertyData;
                IElementRotation rotation = instanceData as IElementRotation;
                switch (propertyIndex)
                {
                    case PropertyIndex.LocalRotationView:
                        {
                            GetLocalRotationValues(out axis, out angle, out view, rotation);
                            return view;
                        }
                    default:
                        return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Rotation is read-only for OLE elements, tags and attachments. The null test on the 'as'
        /// cast matches the same instances that 'is Attachment' would.
        /// </summary>
        private bool RotationReadonlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            bool isReadOnly = instanceData is OleElement
                              || instanceData is Tag
                              || (null != (instanceData as Attachment));

            return isReadOnly;
        }

        #endregion
    }
}
