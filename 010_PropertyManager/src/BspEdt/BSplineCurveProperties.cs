/*
 * Builds the B-spline curve and surface property structures that the property pane shows, and
 * handles edits to them. Each struct is built on first access from lightweight typed members and
 * cached in a field. Every member calls back into delegates that cast the instance data to
 * BSplineCurve or BSplineSurface and switch on the PropertyIndex passed as property data.
 * Read-only state, array lengths and weight edits are decided separately for curves and surfaces.
 * For surface boundary and trim arrays, the count delegate first stores the selected boundary and
 * trim index on the surface and then reads the count, so later reads depend on that stored
 * selection.
 */
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Properties
    {
    //#######################################################
    // MstnElementPropertyEnabler
    //#######################################################      
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region BSpline Curve handlers

        //*********************************************************
        //*     ELEMENT PROPERTIES
        //*
        //*   BSPLINECURVE
        //*      DISPLAYATTRIBUTES
        //*         COLOR
        //*     BSPLINECURVEDATA
        //*         DISPLAYORDER
        //*         FLAGS
        //*         NUMBER POINTS
        //*         ORDER
        //*         PXXXX
        //*         UXXXXX
        //*         VXXXXX
        //*
        //*********************************************************

        private void SetBSplineDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            // Which branch runs below depends on which cast succeeds, and the curve is checked
            // first. If neither cast succeeds, the method does nothing.
            BSplineCurve splineCurve = instanceData as BSplineCurve;
            BSplineSurface splineSurface = instanceData as BSplineSurface;

            if (null != splineCurve)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    case PropertyIndex.BSplineWeight:
                        // Only weights in the half-open range (0, 1] are applied. For example, 0.5
                        // is written to pole arrayIndex, while 0.0 or 1.5 are dropped without any
                        // error and the stored weight is left as it was.
                        if (0.0 < value && 1.0 >= value)
                            splineCurve.SetWeight (value, arrayIndex);
                        break;
                    }
                }
            else if (null != splineSurface)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    // On a surface, UWeight writes into the pole row the surface currently holds
                    // as current, and VWeight writes into the current pole column. In both cases
                    // arrayIndex picks the position inside that row or column.
                    case PropertyIndex.BSplineUWeight:
                        if (0.0 < value && 1.0 >= value)
                            splineSurface.SetWeightInCurrentPoleRow (value, arrayIndex);
                        break;
                    case PropertyIndex.BSplineVWeight:
                        if (0.0 < value && 1.0 >= value)
                            splineSurface.SetWeightInCurrentPoleColumn (value, arrayIndex);
                        break;
                    }
                }
            }

        /// <summary>
        /// Starts from read-only and unlocks only the indices listed below, so any other index
        /// stays read-only, as does instance data that is neither a curve nor a surface.
        /// </summary>
        private bool BSplinePropReadOnlyDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            BSplineCurve    splineCurve = instanceData as BSplineCurve;
            BSplineSurface  splineSurface = instanceData as BSplineSurface;
            bool            readOnly = true;

            if (null != splineCurve)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    case PropertyIndex.BSplineStartPoint:
                        // The start and end points can be edited only when the curve interpolates
                        // them. The stored tangents can be edited only when they are relevant.
                        readOnly = !splineCurve.IsStartPointInterpolated;
                        break;
                    case PropertyIndex.BSplineEndPoint:
                        readOnly = !splineCurve.IsEndPointInterpolated;
                        break;
                    case PropertyIndex.BSplineStartTangent:
                        readOnly = !splineCurve.IsStoredStartTangentRelevant;
                        break;
                    case PropertyIndex.BSplineEndTangent:
                        readOnly = !splineCurve.IsStoredEndTangentRelevant;
                        break;
                    case PropertyIndex.BSplineControlPolygon:
                        // The sense is reversed compared with the cases above: the control polygon
                        // stays editable unless the curve reports it as frozen.
                        readOnly = splineCurve.IsControlPolygonFrozen;
                        break;
                    }
                }
            // This is a separate if rather than else-if, so the surface check runs even after the
            // curve switch. Only ControlPolygon is handled for surfaces.
            if (null != splineSurface)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    case PropertyIndex.BSplineControlPolygon:
                        readOnly = splineSurface.IsControlNetFrozen;
                        break;
                    }
                }
            return readOnly;
            }

        /// <summary>
        /// A single count delegate serves every array member in the control-point and fit-point
        /// structs. It returns 0 for any index it does not handle, or for instance data of another
        /// type.
        /// </summary>
        private int GetBSplineArrayCountDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            BSplineCurve   splineCurve = instanceData as BSplineCurve;
            BSplineSurface splineSurface = instanceData as BSplineSurface;
            int            arrayCount = 0;

            if (null != splineCurve)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    case PropertyIndex.BSplineControlPoints:
                        // ControlPoints and ControlPointsWeights both take their length from
                        // PolesCount. This keeps the plain point array and the point/weight struct
                        // array aligned index by index.
                        arrayCount = splineCurve.PolesCount;
                        break;

                    case PropertyIndex.BSplineControlPointsWeights:
                        arrayCount = splineCurve.PolesCount;
                        break;

                    case PropertyIndex.BSplineFitPoints:
                        arrayCount = splineCurve.FitPointsCount;
                        break;

                    case PropertyIndex.BSplineKnots:
                        // Curves report only their unique knots here, while the surface cases
                        // further down report full knot counts.
                        arrayCount = splineCurve.UniqueKnotsCount;
                        break;

                    // These are surface-only arrays. On a curve their length is 0, so they list no
                    // entries.
                    case PropertyIndex.BSplineUControlPoints:
                    case PropertyIndex.BSplineUControlPointsWeights:
                    case PropertyIndex.BSplineVControlPoints:
                    case PropertyIndex.BSplineVControlPointsWeights:
                    case PropertyIndex.BSplineUKnots:
                    case PropertyIndex.BSplineVKnots:
                        // no need to implement - handled by ECObjects Checksemantics
                        arrayCount = (0);
                        break;
                    }
                }
            else if (null != splineSurface)
                {
                switch ((PropertyIndex)propertyData)
                    {
                    // This mirrors the curve case: the single-list control point arrays report a
                    // length of 0 on a surface.
                    case PropertyIndex.BSplineControlPointsWeights: //fall through
                    case PropertyIndex.BSplineControlPoints:
                        // no need to implement - handled by ECObjects Checksemantics
                        arrayCount = 0;
                        break;

                    case PropertyIndex.BSplineUControlPoints:
                    case PropertyIndex.BSplineUControlPointsWeights:
                        // U arrays are as long as a pole row and V arrays as long as a pole
                        // column. For example, a surface with PoleRowSize 5 and PoleColumnSize 3
                        // gives U arrays of 5 entries and V arrays of 3.
                        arrayCount = splineSurface.PoleRowSize;
                        break;

                    case PropertyIndex.BSplineVControlPoints:
                    case PropertyIndex.BSplineVControlPointsWeights:
                        arrayCount = splineSurface.PoleColumnSize;
                        break;

                    case PropertyIndex.BSplineUKnots:
                        arrayCount = splineSurface.UFullKnotsCount;
                        break;

                    case PropertyIndex.BSplineVKnots:
                        arrayCount = splineSurface.VFullKnotsCount;
                        break;
                    case PropertyIndex.BSplineBoundaryPoints:
                        {
                        // The boundary points array sits inside an array of boundaries, so the
                        // container's ArrayIndex identifies the boundary. For example, the third
                        // boundary has index 2, BoundaryIndex becomes 2, and the count returned is
                        // that boundary's point count. The assignment must come before the count
                        // is read, because the count comes from the surface's current boundary.
                        IECPropertyValue boundaryValue = (IECPropertyValue)propVal.Container;
                        splineSurface.BoundaryIndex = boundaryValue.ArrayIndex;
                        arrayCount = splineSurface.CurrentBoundaryPointCount;
                        break;
                        }
                    case PropertyIndex.BSplineSurfacePreciseTrimPole:
                    case PropertyIndex.BSplineSurfacePreciseTrimWeight:
                    {
                        // Pole and weight arrays sit two levels down: the direct container is the
                        // trim entry and its container is the boundary. Both indices are passed to
                        // the surface before TrimPoleCount is read.
                        IECPropertyValue poleValue = (IECPropertyValue)propVal.Container;
                        IECPropertyValue boundaryValue = (IECPropertyValue)poleValue.Container;

                        //Construct Proper Trim Pole using boundry firs then trim indicies
                        splineSurface.setBoundaryTrimIndex (boundaryValue.ArrayIndex, poleValue.ArrayIndex);
                        arrayCount = splineSurface.TrimPoleCount;
                        break;
                    }
                    case PropertyIndex.BSplineSurfacePreciseTrimKnot:
                        {
                        // No index is set in this case, so the knot count reflects the boundary
                        // and trim selection the surface currently holds, as last stored by the
                        // pole/weight case above.
                        arrayCount = splineSurface.TrimKnotCount;
                        break;
                        }
                    case PropertyIndex.BSplineSurfacePreciseTrimKnotCount:
                        {
                        // The trim knot count array always has a length of 0.
                        arrayCount = 0;
                        break;
                        }
                    }
                }
            return arrayCount;
            }

        /// <summary>
        /// This point/weight pair struct is built once and cached in m_bsplineControlPointStruct.
        /// It serves as the element type of the ControlPointsWeights, UControlPointsWeights and
        /// VControlPointsWeights arrays.
        /// </summary>
        LightweightClass BSplineControlPointStruct
            {
            get
                {
                if (null == m_bsplineControlPointStruct)
                    {
                    PropertyCategory    bsplineCurveCategory = PropertyCategory.BSplineElement;
                    PropertyExtendedType pointType = PropertyExtendedType.Point;
                    PropertyExtendedType weightType = PropertyExtendedType.Weight;
                    m_bsplineControlPointStruct = new LightweightClass ("BsplineControlPoint", /* canAppendProps */ true);
                    // Null members are hidden, so any of the Point, UPoint or VPoint pairs for
                    // which BSplinePropNullDelegate reports null do not appear.
                    ECPropertyPane.SetDontShowNullProperties (m_bsplineControlPointStruct);

                    // One double type and one point type are shared by all three pairs. Their
                    // delegates tell the pairs apart only through the PropertyIndex given to each
                    // AddProperty call.
                    LightweightDoubleType   doubleWeightType = new LightweightDoubleType (GetBSplineDoubleDelegate, SetBSplineDoubleDelegate);
                    LightweightDPoint3dType dpoint3dType     = new LightweightDPoint3dType (GetBSplineDPoint3dDelegate, SetBSplineDPoint3dDelegate);

                    doubleWeightType.IsNullDelegate = BSplinePropNullDelegate;
                    dpoint3dType.IsNullDelegate = BSplinePropNullDelegate;

                    // The same two sort priorities are reused for every pair, so each point and
                    // its weight are ordered the same way in all three pairs.
                    IECProperty pointProperty   = AddProperty (m_bsplineControlPointStruct, "Point", pointType, SortPriority.MeshFaceSize, bsplineCurveCategory, PropertyIndex.BSplinePoint, /* readOnly */ false, dpoint3dType);
                    AddProperty (m_bsplineControlPointStruct, "Weight", weightType, SortPriority.MeshFaceVertexIndices, bsplineCurveCategory, PropertyIndex.BSplineWeight, /* readOnly */ false, doubleWeightType);
                    IECProperty uPointProperty  = AddProperty (m_bsplineControlPointStruct, "UPoint", pointType, SortPriority.MeshFaceSize, bsplineCurveCategory, PropertyIndex.BSplineUPoint, /* readOnly */ false, dpoint3dType);
                    AddProperty (m_bsplineControlPointStruct, "UWeight", weightType, SortPriority.MeshFaceVertexIndices, bsplineCurveCategory, PropertyIndex.BSplineUWeight, /* readOnly */ false, doubleWeightType);
                    IECProperty vPointProperty  = AddProperty (m_bsplineControlPointStruct, "VPoint", pointType, SortPriority.MeshFaceSize, bsplineCurveCategory, PropertyIndex.BSplineVPoint, /* readOnly */ false, dpoint3dType);
                    AddProperty (m_bsplineControlPointStruct, "VWeight", weightType, SortPriority.MeshFaceVertexIndices, bsplineCurveCategory, PropertyIndex.BSplineVWeight, /* readOnly */ false, doubleWeightType);
                    // Keeps the three point members expanded in the pane.
                    pointProperty.SetAlwaysExpand (true);
                    uPointProperty.SetAlwaysExpand (true);
                    vPointProperty.SetAlwaysExpand (true);
                    }
                return m_bsplineControlPointStruct;
                }
            }

        /// <summary>
        /// This is the main control-point struct. It holds the curve members (closure, count,
        /// points and weighted points) and the matching U and V groups for surfaces. It is built
        /// once and cached in m_bsplineControlPointDataStruct.
        /// </summary>
        LightweightClass BSplineControlPointDataStruct
            {
            get
                {
                if (null == m_bsplineControlPointDataStruct)
                    {
                    PropertyCategory    splineCurveCategory    = PropertyCategory.BSplineElement;
                    m_bsplineControlPointDataStruct            = new LightweightClass ("BsplineControlPointData", /* canAppendProps */ true);
                    ECPropertyPane.SetDontShowNullProperties (m_bsplineControlPointDataStruct);

                    LightweightArrayType.CountDelegate  countDelegate  = GetBSplineArrayCountDelegate;
                    // Unlike the fit-point struct, this int32 type has a setter, which is what
                    // lets the row and column index members below be edited.
                    LightweightInt32Type                int32Type      = new LightweightInt32Type (GetBSplineInt32Delegate, SetBSplineInt32Delegate);
                    LightweightBooleanType              boolType       = new LightweightBooleanType (GetBSplineBooleanDelegate);
                    LightweightDPoint3dType             dpoint3dType   = new LightweightDPoint3dType (GetBSplineDPoint3dDelegate, SetBSplineDPoint3dDelegate);
                    LightweightArrayType                pointArray     = new LightweightArrayType (dpoint3dType, countDelegate);
                    // Reading BSplineControlPointStruct here builds that struct if it does not
                    // exist yet. Both array types share the same count delegate, so their lengths
                    // follow the PropertyIndex of each member.
                    LightweightArrayType                pointStructArray= new LightweightArrayType (BSplineControlPointStruct, countDelegate);

                    // The three scalar and point types share one null delegate. Together with
                    // SetDontShowNullProperties, this decides which of the curve, U and V members
                    // are shown for a given element.
                    int32Type.IsNullDelegate = BSplinePropNullDelegate;
                    boolType.IsNullDelegate = BSplinePropNullDelegate;
                    dpoint3dType.IsNullDelegate = BSplinePropNullDelegate;
                    AddYNProperty (m_bsplineControlPointDataStruct, "PhysicallyClosed", PropertyExtendedType.None, SortPriority.LineSpacing, splineCurveCategory, PropertyIndex.BSplinePhysicallyClosed, /* readOnly */ true, boolType);
                    AddProperty (m_bsplineControlPointDataStruct, "ControlPointCount", PropertyExtendedType.None, SortPriority.MeshFaceData, splineCurveCategory, PropertyIndex.BSplineControlPointCount, /* readOnly */ true, int32Type, "NumberOfControlPoints");
                    IECProperty contPoints = AddProperty (m_bsplineControlPointDataStruct, "ControlPoints", PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineControlPoints, /* readOnly */ false, pointArray);
                    IECProperty modPoints = AddProperty (m_bsplineControlPointDataStruct, "ControlPointsWeights", PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineControlPointsWeights, /* readOnly */ false, pointStructArray);

                    AddYNProperty (m_bsplineControlPointDataStruct, "UPhysicallyClosed", PropertyExtendedType.None, SortPriority.LineSpacing, splineCurveCategory, PropertyIndex.BSplineUPhysicallyClosed, /* readOnly */ true, boolType);
                    AddProperty (m_bsplineControlPointDataStruct, "UControlPointRowCount", PropertyExtendedType.None, SortPriority.BSplineControlPointRowColCount, splineCurveCategory, PropertyIndex.BSplineUControlPointRowCount, /* readOnly */ true, int32Type);
                    // The row index, and the column index added further down, are the only
                    // writable scalars in this struct.
                    IECProperty controlPointRowIndex = AddProperty (m_bsplineControlPointDataStruct, "UControlPointRowIndex", PropertyExtendedType.None, SortPriority.BSplineControlPointRowColIndex, splineCurveCategory, PropertyIndex.BSplineUControlPointRowIndex, /* readOnly */ false, int32Type);
                    AddProperty (m_bsplineControlPointDataStruct, "UControlPointCount", PropertyExtendedType.None, SortPriority.MeshFaceData, splineCurveCategory, PropertyIndex.BSplineUControlPointCount, /* readOnly */ true, int32Type);
                    IECProperty uPoints = AddProperty (m_bsplineControlPointDataStruct, "UControlPoints", PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineUControlPoints, /* readOnly */ false, pointArray);
                    IECProperty uModPoints = AddProperty (m_bsplineControlPointDataStruct, "UControlPointsWeights",  PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineUControlPointsWeights, /* readOnly */ false, pointStructArray);

                    AddYNProperty (m_bsplineControlPointDataStruct, "VPhysicallyClosed", PropertyExtendedType.None, SortPriority.LineSpacing, splineCurveCategory, PropertyIndex.BSplineVPhysicallyClosed, /* readOnly */ true, boolType);
                    AddProperty (m_bsplineControlPointDataStruct, "VControlPointColumnCount",  PropertyExtendedType.None, SortPriority.BSplineControlPointRowColCount, splineCurveCategory, PropertyIndex.BSplineVControlPointColumnCount, /* readOnly */ true, int32Type);
                    IECProperty colPointsRows =    AddProperty (m_bsplineControlPointDataStruct, "VControlPointColumnIndex",  PropertyExtendedType.None, SortPriority.BSplineControlPointRowColIndex, splineCurveCategory, PropertyIndex.BSplineVControlPointColumnIndex, /* readOnly */ false, int32Type);
                    AddProperty (m_bsplineControlPointDataStruct, "VControlPointCount",  PropertyExtendedType.None, SortPriority.MeshFaceData, splineCurveCategory, PropertyIndex.BSplineVControlPointCount, /* readOnly */ true, int32Type);
                    IECProperty vPoints = AddProperty (m_bsplineControlPointDataStruct, "VControlPoints", PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineVControlPoints, /* readOnly */ false, pointArray);
                    IECProperty vModPoints = AddProperty (m_bsplineControlPointDataStruct, "VControlPointsWeights",  PropertyExtendedType.None, SortPriority.MeshFaceIndex, splineCurveCategory, PropertyIndex.BSplineVControlPointsWeights, /* readOnly */ false, pointStructArray);


                    // Changing the row or column index triggers a reload. The U and V weight
                    // setters write into the surface's current pole row and column, so the shown
                    // values must be refreshed.
                    controlPointRowIndex.SetRequiresReload();
                    colPointsRows.SetRequiresReload();
                    // Each array element is typed as a point, while the arrays themselves,
                    // including the weighted struct arrays, take the ModelWeighted extended type.
                    contPoints.SetMemberExtendedType (PropertyExtendedType.Point);
                    uPoints.SetMemberExtendedType (PropertyExtendedType.Point);
                    vPoints.SetMemberExtendedType (PropertyExtendedType.Point);
                    contPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    uPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    vPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    modPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    uModPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    vModPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    }
                return m_bsplineControlPointDataStruct;
                }
            }

        /// <summary>
        /// This fit-point struct is built once and cached in m_bsplineFitPointDataStruct. The count
        /// delegate sizes FitPoints from FitPointsCount for curves and returns 0 for surfaces,
        /// since it has no fit-point case for them.
        /// </summary>
        LightweightClass BSplineFitPointDataStruct
            {
            get
                {
                if (null == m_bsplineFitPointDataStruct)
                    {
                    PropertyCategory    splineCurveCategory    = PropertyCategory.BSplineElement;
                    m_bsplineFitPointDataStruct            = new LightweightClass ("BsplineFitPointData", /* canAppendProps */ true);
                    ECPropertyPane.SetDontShowNullProperties (m_bsplineFitPointDataStruct);

                    // Only a getter is given for int32 here, which matches FitPointCount being
                    // added as read-only.
                    LightweightInt32Type                int32Type      = new LightweightInt32Type (GetBSplineInt32Delegate);
                    LightweightBooleanType              boolType       = new LightweightBooleanType (GetBSplineBooleanDelegate);
                    LightweightDPoint3dType             dpoint3dType   = new LightweightDPoint3dType (GetBSplineDPoint3dDelegate, SetBSplineDPoint3dDelegate);
                    // The count delegate is passed as a method group rather than through a local
                    // delegate variable. Either way, it decides the length by checking the
                    // PropertyIndex.
                    LightweightArrayType                pointArray     = new LightweightArrayType (dpoint3dType, GetBSplineArrayCountDelegate);

                    int32Type.IsNullDelegate = BSplinePropNullDelegate;
                    boolType.IsNullDelegate = BSplinePropNullDelegate;
                    dpoint3dType.IsNullDelegate = BSplinePropNullDelegate;
                    AddYNProperty (m_bsplineFitPointDataStruct, "PhysicallyClosed", PropertyExtendedType.None, SortPriority.LineSpacing, splineCurveCategory, PropertyIndex.BSplinePhysicallyClosed, /* readOnly */ true, boolType);
                    AddProperty (m_bsplineFitPointDataStruct, "FitPointCount", PropertyExtendedType.None, SortPriority.BSplineFitPointCount, splineCurveCategory, PropertyIndex.BSplineFitPointCount, /* readOnly */ true, int32Type, "NumberOfFitPoints");
                    IECProperty fitPoints = AddProperty (m_bsplineFitPointDataStruct, "FitPoints", PropertyExtendedType.None, SortPriority.BSplineFitPoints, splineCurveCategory, PropertyIndex.BSplineFitPoints, /* readOnly */ false, pointArray);
                    // The fit point array is typed the same way as the control point arrays: point
                    // elements inside a ModelWeighted array.
                    fitPoints.SetMemberExtendedType (PropertyExtendedType.Point);
                    fitPoints.SetExtendedType (PropertyExtendedType.ModelWeighted);
                    }
                return m_bsplineFitPointDataStruct;
                }
            }

        #endregion BSpline Curve handlers
        }
    }
