/*
 * Builds lazily cached lightweight property-class definitions for B-spline curves, B-spline
 * surfaces, their boundary data, and complex shapes and strings, and adds instances of them to an
 * element's property list. Each class getter builds its definition on first access, wiring typed
 * value descriptors to shared B-spline or complex getter, setter, null and read-only callbacks,
 * then returns the cached field on later calls. The Get…Properties methods call these getters and
 * the shared header, locked and range classes, so a definition is only built when an element of
 * that kind is first inspected. The surface definition pulls in the boundary struct, so building
 * it also builds the boundary struct.
 */
namespace Bentley.Properties
{
    using System;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Lightweight;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.UI;
    using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
    using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;
    using MstnElem = Bentley.Internal.MicroStation.Elements;

    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {

        #region Class Definitions

        #region BsplineBoundaryData

        /// <summary>
        /// Struct definition for a surface's boundary data, built once and cached in
        /// m_bsplineBoundaryDataStruct. It is reached through the surface class's Boundary
        /// property.
        /// </summary>
        private LightweightClass BSplineBoundaryDataStruct
        {
            get
            {
                // Lazy build: only the first access constructs the definition, and every later
                // access returns the same cached object.
                if (null == m_bsplineBoundaryDataStruct)
                {
                    PropertyCategory propertyCategory = PropertyCategory.PropCategory_BSpline;
                    
                    // The second constructor argument is passed as true here, unlike the curve and
                    // surface classes, which use the one-argument form.
                    m_bsplineBoundaryDataStruct = new LightweightClass("BsplineBoundaryData", true);
                    ECPropertyPane.SetDontShowNullProperties(m_bsplineBoundaryDataStruct);
                    // Unlike the curve class, both descriptors here get a setter as well as a
                    // getter. Editability is left to the null callback and the read-only flags
                    // passed to AddProperty.
                    LightweightInt32Type intType = new LightweightInt32Type(GetBSplineInt32Delegate, SetBSplineInt32Delegate);
                    LightweightBooleanType boolType = new LightweightBooleanType(GetBSplineBooleanDelegate, SetBSplineBooleanDelegate);
                    // One null callback is shared by the integer and boolean descriptors, so every
                    // property built from either can be hidden by BSplinePropNullDelegate.
                    IsNullDelegate isnull = new IsNullDelegate(BSplinePropNullDelegate);
                    intType.IsNullDelegate = isnull;
                    boolType.IsNullDelegate = isnull;

                    // Passes false where most properties pass true, and supplies the two display
                    // labels "Hole" and "Solid" for the boolean value.
                    AddProperty(m_bsplineBoundaryDataStruct, "BoundaryClockwiseSense", PropertyExtendedType.Default, SortPriority.BSplineBoundaryClockwiseSense, propertyCategory, PropertyIndex.BSplineBoundaryClockwiseSense, false, boolType, "Hole", "Solid");
                    AddProperty(m_bsplineBoundaryDataStruct, "BoundaryCount", PropertyExtendedType.Default, SortPriority.BSplineBoundaryCount, propertyCategory, PropertyIndex.BSplineBoundaryCount, true, intType);
                    // Array of BSplineBoundaryData entries whose length comes from
                    // GetBoundaryCountDelegate, so the number of rows tracks the element's
                    // boundary count.
                    LightweightArrayType BoundaryDataListType = new LightweightArrayType(BSplineBoundaryData, GetBoundaryCountDelegate);
                    AddProperty(m_bsplineBoundaryDataStruct, "BoundaryData", PropertyExtendedType.Default, SortPriority.MeshFaceColors, propertyCategory, PropertyIndex.BSplineBoundaryData, true, BoundaryDataListType);
                }
                return m_bsplineBoundaryDataStruct;
            }
        }
        #endregion

        #region BSplines

        #region BSpline Curve

        /// <summary>
        /// Property class for B-spline curves, built once and cached in m_bsplineCurveClass. It
        /// combines scalar properties with nested struct properties for control, fit, knot and
        /// end-point data.
        /// </summary>
        private LightweightClass BSplineCurveClass
        {
            get
            {
                if (null == m_bsplineCurveClass)
                {
                    PropertyCategory propertyCategory = PropertyCategory.PropCategory_BSpline;
                    PropertyExtendedType lengthType = PropertyExtendedType.Distance;
                    PropertyExtendedType tangentType = PropertyExtendedType.Vector;

                    m_bsplineCurveClass = new LightweightClass("MstnBSplineCurve");
                    // Ties the class to the element-level read-only check, in addition to the
                    // per-descriptor read-only delegate set below.
                    PropertyManager.SetElementReadOnlyDelegate(m_bsplineCurveClass);
                    ECPropertyPane.SetDontShowNullProperties(m_bsplineCurveClass);

                    // The integer, double and point descriptors get only a getter, so Order,
                    // Length, Degree and DwgEndTangent have no setter.
                    LightweightInt32Type intType = new LightweightInt32Type(GetBSplineInt32Delegate);
                    LightweightBooleanType boolType = new LightweightBooleanType(GetBSplineBooleanDelegate, SetBSplineBooleanDelegate);
                    LightweightDoubleType lengthDouble = new LightweightDoubleType(GetBSplineDoubleDelegate);
                    LightweightDPoint3dType dpoint3dType = new LightweightDPoint3dType(GetBSplineDPoint3dDelegate);
                    IsNullDelegate isNull = new IsNullDelegate(BSplinePropNullDelegate);
                    lengthDouble.IsNullDelegate = isNull;
                    // Only the boolean descriptor gets BSplinePropReadOnlyDelegate, so Closed,
                    // Rational, Planar and ControlPolygon can be judged editable or not per
                    // property.
                    ReadOnlyDelegate readOnly = new ReadOnlyDelegate(BSplinePropReadOnlyDelegate);
                    boolType.IsReadOnlyDelegate = readOnly;

                    AddProperty(m_bsplineCurveClass, "Order", PropertyExtendedType.Default, SortPriority.ElementDescr, propertyCategory, PropertyIndex.BSplineOrder, true, intType);
                    AddYNProperty(m_bsplineCurveClass, "Closed", PropertyExtendedType.Default, SortPriority.Level, propertyCategory, PropertyIndex.BSplineClosed, true, boolType);
                    AddYNProperty(m_bsplineCurveClass, "Rational", PropertyExtendedType.Default, SortPriority.Style, propertyCategory, PropertyIndex.BSplineRational, true, boolType);
                    AddProperty(m_bsplineCurveClass, "Length", lengthType, SortPriority.TotalLength, propertyCategory, PropertyIndex.BSplineLength, true, lengthDouble);
                    // The trailing "IsPlanar" argument is an extra name passed only for this
                    // Planar property, not for the surface class's Planar.
                    AddYNProperty(m_bsplineCurveClass, "Planar", PropertyExtendedType.Default, SortPriority.Area, propertyCategory, PropertyIndex.BSplinePlanar, true, boolType,"IsPlanar");

                    // Shares PropertyIndex.BSplineControlPolygon with the surface's ControlNet, so
                    // both resolve through the same index in the shared B-spline callbacks.
                    AddProperty(m_bsplineCurveClass, "ControlPolygon", PropertyExtendedType.Default, SortPriority.ZDepth, propertyCategory, PropertyIndex.BSplineControlPolygon, false, boolType, "Visible", "Hidden");
                    AddProperty(m_bsplineCurveClass, "ControlPointData", PropertyExtendedType.Default, SortPriority.Justification, propertyCategory, PropertyIndex.BSplineControlPointData, false, BSplineControlPointDataStruct);
                    AddProperty(m_bsplineCurveClass, "FitPointData", PropertyExtendedType.Default, SortPriority.BSplineFitPointData, propertyCategory, PropertyIndex.BSplineFitPointData, false, BSplineFitPointDataStruct);
                    AddProperty(m_bsplineCurveClass, "KnotData", PropertyExtendedType.Default, SortPriority.MeshFaceVertices, propertyCategory, PropertyIndex.BSplineKnotData, true, BSplineKnotDataStruct);
                    // StartPointData and EndPointData reuse one struct definition and are told
                    // apart only by their PropertyIndex values.
                    AddProperty(m_bsplineCurveClass, "StartPointData", PropertyExtendedType.Default, SortPriority.MeshFaceParameters, propertyCategory, PropertyIndex.BSplineStartPointData, false, BSplineStartEndPointDataStruct);
                    AddProperty(m_bsplineCurveClass, "EndPointData", PropertyExtendedType.Default, SortPriority.MeshFaceColorIndices, propertyCategory, PropertyIndex.BSplineEndPointData, false, BSplineStartEndPointDataStruct);

                    // These three properties take sort priority 0 and are hidden straight after
                    // being added, so they exist on the class but do not appear as ordinary pane
                    // rows.
                    IECProperty DegreeProperty = AddProperty(m_bsplineCurveClass, "Degree", PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.BSplineDegree, true, intType, "Degree");
                    IECProperty DwgClosedProperty = AddYNProperty(m_bsplineCurveClass, "DwgClosed", PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.BSplineDwgClosed, true, boolType, "Closed");
                    IECProperty DwgEndTangentProperty = AddProperty(m_bsplineCurveClass, "DwgEndTangent", tangentType, (SortPriority)0, propertyCategory, PropertyIndex.BSplineDwgEndTangent, true, dpoint3dType, "EndTangent");
                    ECPropertyPane.HideProperty(DegreeProperty, true, true);
                    ECPropertyPane.HideProperty(DwgClosedProperty, true, true);
                    ECPropertyPane.HideProperty(DwgEndTangentProperty, true, true);
                }
                return m_bsplineCurveClass;
            }
        }
        #endregion

        #region BSpline Surface
        /// <summary>
        /// Adds seven hidden grid properties (type, row and column counts, densities and closure
        /// flags) to the surface class passed in. It is called once, from the BSplineSurfaceClass
        /// getter while it builds the class.
        /// </summary>
        private void bsplineSurfaceClass_setPotentialDwgFieldProperties(LightweightClass bsplineSurfaceClass)
        {
            PropertyCategory propertyCategory = PropertyCategory.PropCategory_BSpline;
            // Both descriptors here have only getters and share BSplinePropNullDelegate, so every
            // grid property is read-only at the descriptor level and can be hidden when null.
            LightweightInt32Type intType = new LightweightInt32Type(GetBSplineInt32Delegate);
            LightweightBooleanType boolType = new LightweightBooleanType(GetBSplineBooleanDelegate);
            IsNullDelegate isNull = new IsNullDelegate(BSplinePropNullDelegate);
            intType.IsNullDelegate = isNull;
            boolType.IsNullDelegate = isNull;

            // Labels and values are paired by position, so both arrays must stay the same length
            // and order. For example, label index 2 ("Cubic") maps to stored value 6, and label
            // index 3 ("Bezier") maps to 8.
            string[] Bsurfacetype = new string[] { PropertyManager.GetLocalizedString("None"), PropertyManager.GetLocalizedString("Quadratic"), PropertyManager.GetLocalizedString("Cubic"), PropertyManager.GetLocalizedString("Bezier") };
            int[] Bsurfacevalues = new int[] { 0, 5, 6, 8 };
            // The grid properties use the PropertyIndex.PolygridMesh… indices, so their values are
            // looked up through those indices rather than dedicated B-spline ones.
            IECProperty GridTypeProperty = AddProperty(bsplineSurfaceClass, "GridType",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshType, true, intType, Bsurfacetype, Bsurfacevalues, "Type");
            IECProperty GridRowCountProperty = AddProperty(bsplineSurfaceClass, "GridRowCount",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshRowCount, true, intType, "MVertexCount");
            IECProperty GridColCountProperty = AddProperty(bsplineSurfaceClass, "GridColCount",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshColCount, true, intType, "NVertexCount");
            IECProperty GridRowDensityProperty = AddProperty(bsplineSurfaceClass, "GridRowDensity",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshRowDensity, true, intType, "MDensity");
            IECProperty GridColDensityProperty = AddProperty(bsplineSurfaceClass, "GridColDensity",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshColDensity, true, intType, "NDensity");
            IECProperty GridRowsClosedProperty = AddYNProperty(bsplineSurfaceClass, "GridRowsClosed",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshRowsClosed, true, boolType, "MClose");
            IECProperty GridColsClosedProperty = AddYNProperty(bsplineSurfaceClass, "GridColsClosed",
                PropertyExtendedType.Default, (SortPriority)0, propertyCategory, PropertyIndex.PolygridMeshColsClosed, true, boolType, "NClose");
            // Hiding comes after all the adds because each call needs the IECProperty returned by
            // its AddProperty or AddYNProperty call.
            ECPropertyPane.HideProperty(GridTypeProperty, true, true);
            ECPropertyPane.HideProperty(GridRowCountProperty, true, true);
            ECPropertyPane.HideProperty(GridColCountProperty, true, true);
            ECPropertyPane.HideProperty(GridRowDensityProperty, true, true);
            ECPropertyPane.HideProperty(GridColDensityProperty, true, true);
            ECPropertyPane.HideProperty(GridRowsClosedProperty, true, true);
            ECPropertyPane.HideProperty(GridColsClosedProperty, true, true);

        }

        /// <summary>
        /// Property class for B-spline surfaces, built once and cached in m_bsplineSurfaceClass.
        /// Building it also forces the UV and boundary struct definitions and the hidden grid
        /// properties to be built.
        /// </summary>
        private LightweightClass BSplineSurfaceClass
        {
            get
            {
                if (null == m_bsplineSurfaceClass)
                {
                    PropertyCategory propertyCategory = PropertyCategory.PropCategory_BSpline;
                    PropertyExtendedType areaType = PropertyExtendedType.Area;

                    m_bsplineSurfaceClass = new LightweightClass("MstnBSplineSurface");
                    PropertyManager.SetElementReadOnlyDelegate(m_bsplineSurfaceClass);
                    ECPropertyPane.SetDontShowNullProperties(m_bsplineSurfaceClass);

                    LightweightBooleanType boolType = new LightweightBooleanType(GetBSplineBooleanDelegate, SetBSplineBooleanDelegate);
                    // Surface area is read-only through the getter-only double descriptor and can
                    // be hidden via the shared null callback.
                    LightweightDoubleType doubleType = new LightweightDoubleType(GetBSplineDoubleDelegate);
                    IsNullDelegate isNull = new IsNullDelegate(BSplinePropNullDelegate);
                    doubleType.IsNullDelegate = isNull;
                    ReadOnlyDelegate readOnly = new ReadOnlyDelegate(BSplinePropReadOnlyDelegate);
                    boolType.IsReadOnlyDelegate = readOnly;

                    AddYNProperty(m_bsplineSurfaceClass, "Rational", PropertyExtendedType.Default, SortPriority.Style, propertyCategory, PropertyIndex.BSplineRational, true, boolType);
                    AddProperty(m_bsplineSurfaceClass, "SurfaceArea", areaType, SortPriority.SurfaceArea, propertyCategory, PropertyIndex.BSplineSurfaceArea, true, doubleType);
                    AddYNProperty(m_bsplineSurfaceClass, "Planar", PropertyExtendedType.Default, SortPriority.Area, propertyCategory, PropertyIndex.BSplinePlanar, true, boolType);

                    AddProperty(m_bsplineSurfaceClass, "ControlNet", PropertyExtendedType.Default, SortPriority.ZDepth, propertyCategory, PropertyIndex.BSplineControlPolygon, false, boolType, "Visible", "Hidden");
                    // UData and VData share one struct definition and are distinguished only by
                    // BSplineUData versus BSplineVData.
                    AddProperty(m_bsplineSurfaceClass, "UData", PropertyExtendedType.Default, SortPriority.BSplineUData, propertyCategory, PropertyIndex.BSplineUData, false, BSplineUVDataStruct);
                    AddProperty(m_bsplineSurfaceClass, "VData", PropertyExtendedType.Default, SortPriority.BSplineVData, propertyCategory, PropertyIndex.BSplineVData, false, BSplineUVDataStruct);
                    AddProperty(m_bsplineSurfaceClass, "Boundary", PropertyExtendedType.Default, SortPriority.MeshFaceColors, propertyCategory, PropertyIndex.BSplineBoundaryData, false, BSplineBoundaryDataStruct);
                    // Must run after m_bsplineSurfaceClass is assigned, because it adds properties
                    // to that instance.
                    bsplineSurfaceClass_setPotentialDwgFieldProperties(m_bsplineSurfaceClass);
                }
                return m_bsplineSurfaceClass;
            }
        }
        #endregion
        #endregion

        #endregion

        #region GetProperties
       
        /*---------------------------------------------------------------------------
                               BSpline Curve and Surface
        ---------------------------------------------------------------------------*/

        private PropertyStatus GetBSplineCurveProperties(ECInstanceList propertyList, MstnElem.Element mstnElement, PropertyCategory categoryMask)
        {
            // Instances are appended in this order: header, curve, locked, range. The
            // closed-boundary instance is added last and only when the element is a BSplineCurve
            // whose EnclosesArea is true.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(BSplineCurveClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            propertyList.Add(RangeClass.CreateInstance(mstnElement));
            // The as-cast yields null for elements that are not BSplineCurve, and the null check
            // below then skips the closed-boundary instance.
            MstnElem.BSplineCurve bsCurve = mstnElement as MstnElem.BSplineCurve;
            if (null != bsCurve && bsCurve.EnclosesArea)
            {
                propertyList.Add(ClosedBoundaryClass.CreateInstance(mstnElement));
            }
            // Returns Success in every path, whatever categoryMask holds.
            return PropertyStatus.Success;
        }
        private PropertyStatus GetBSplineSurfaceProperties(ECInstanceList propertyList, MstnElem.Element mstnElement, PropertyCategory categoryMask)
        {
            // Unlike the curve method, the locked instance comes before the surface class here.
            // The volume instance is appended only when the element is a BSplineSurface with
            // EnclosesVolume set.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            propertyList.Add(BSplineSurfaceClass.CreateInstance(mstnElement));
            propertyList.Add(RangeClass.CreateInstance(mstnElement));
            MstnElem.BSplineSurface bsSurface = mstnElement as MstnElem.BSplineSurface;
            if (null != bsSurface && bsSurface.EnclosesVolume)
            {
                propertyList.Add(EnclosesVolumeClass.CreateInstance(mstnElement));
            }
            return PropertyStatus.Success;
        }
        /*---------------------------------------------------------------------------
                                        Complex
        ---------------------------------------------------------------------------*/
        double GetComplexStringTotalLengthDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            // Getter for the complex string's TotalLength. It converts the element's length from
            // UORs to meters using the element's own model reference.
            MstnElem.ComplexString elem = instanceData as MstnElem.ComplexString;
            if (null != elem)
            {
                return PropertyManager.UORsToMeters(elem.TotalLength, elem.GetModelReference());
            }
            // Any instance that is not a ComplexString reads as 0.0 rather than failing.
            return 0.0;
        }

        /// <summary>
        /// Null callback for NumElems. It decides per instance whether the count is shown as a
        /// value or as a null placeholder.
        /// </summary>
        LWIsNullReturnValue NumElemsDisplayNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            PropertyIndex index = (PropertyIndex)propertyData;
            MstnElem.Cell cell = instanceData as MstnElem.Cell;
            // Note cells are always reported null-but-visible, before any per-property check.
            if (null != cell && cell.IsNoteCell)
            {
                return LWIsNullReturnValue.IsNull_Visible;
            }

            MstnElem.Element elem = instanceData as MstnElem.Element;
            // Non-element instances report not-null. Otherwise the element is asked whether the
            // property named by the access string is null under schema "MstnProp", class
            // "MstnComplex".
            if (null == elem || (false == elem.IsNullProperty("MstnProp", "MstnComplex", propVal.AccessString)))
            {
                return LWIsNullReturnValue.IsNotNull;
            }
            return LWIsNullReturnValue.IsNull_Visible;
        }
        /// <summary>
        /// Base property class for complex elements, cached in m_complexClass. ComplexStringClass
        /// derives from it and ComplexShape instances use it directly.
        /// </summary>
        private LightweightClass ComplexClass
        {
            get
            {
                if (null == m_complexClass)
                {
                    PropertyCategory propertyCategory = PropertyCategory.PropCategory_Compound;

                    m_complexClass = new LightweightClass("MstnComplex");
                    PropertyManager.SetElementReadOnlyDelegate(m_complexClass);
                    ECPropertyPane.SetDontShowNullProperties(m_complexClass);
                    // The integer descriptor gets only GetComplexIntDelegate, so NumElems has no
                    // setter.
                    LightweightInt32Type intType = new LightweightInt32Type(GetComplexIntDelegate);
                    AddProperty(m_complexClass, "NumElems", PropertyExtendedType.Default, SortPriority.Template, propertyCategory, PropertyIndex.NumElements, true, intType);
                    // The null callback is attached to intType after AddProperty has received it,
                    // on the same descriptor object.
                    IsNullDelegate isNull = new IsNullDelegate(NumElemsDisplayNullDelegate);
                    intType.IsNullDelegate = isNull;
                }
                return m_complexClass;
            }
        }
        /// <summary>
        /// Complex-string class, cached in m_complexStringClass. Building it forces ComplexClass to
        /// be built first, since that class is passed into its constructor.
        /// </summary>
        private LightweightClass ComplexStringClass
        {
            get
            {
                if (null == m_complexStringClass)
                {
                    // TotalLength is filed under the B-spline category, not the compound category
                    // used by the base class.
                    PropertyCategory categoryString = PropertyCategory.PropCategory_BSpline;
                    PropertyExtendedType lengthType = PropertyExtendedType.Distance;

                    m_complexStringClass = new LightweightClass("MstnComplexString", ComplexClass);
                    PropertyManager.SetElementReadOnlyDelegate(m_complexStringClass);
                    ECPropertyPane.SetDontShowNullProperties(m_complexStringClass);
                    // PropertyIndex 0 is enough for TotalLength because
                    // GetComplexStringTotalLengthDelegate ignores propertyData.
                    LightweightDoubleType dblType = new LightweightDoubleType(GetComplexStringTotalLengthDelegate);
                    AddProperty(m_complexStringClass, "TotalLength", lengthType, SortPriority.TotalLength, categoryString,
                                (PropertyIndex)0,
                                true, dblType);
                }
                return m_complexStringClass;
            }
        }
        private PropertyStatus GetComplexShapeProperties(ECInstanceList propertyList, MstnElem.Element mstnElement, PropertyCategory categoryMask)
        {
            // Shapes always get the closed-boundary instance with no type check, and no range
            // instance is added, unlike the B-spline methods.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(ComplexClass.CreateInstance(mstnElement));
            propertyList.Add(ClosedBoundaryClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            return PropertyStatus.Success;
        }
        private PropertyStatus GetComplexStringProperties(ECInstanceList propertyList, MstnElem.Element mstnElement, PropertyCategory categoryMask)
        {
            // Only three instances are added for complex strings: header, the complex-string class
            // (which carries the inherited NumElems), and locked.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(ComplexStringClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            return PropertyStatus.Success;
        }
        #endregion
    }
}
