/*
 * Builds, on first request, the lightweight EC classes that describe B-spline data to the property
 * pane: curve and surface knot data, surface U/V data, start and end point and tangent settings,
 * and surface boundary and trim-curve data. Each getter checks its cached field and, only when
 * that field is null, creates the class, builds lightweight value types wired to the shared
 * BSpline get, set, null and read-only delegates, and adds each property with its category, sort
 * priority and property index. The classes nest. The U/V class embeds the knot class and the
 * control point class, and the boundary class holds an array of boundary-curve classes, so reading
 * an outer getter builds any inner class that does not yet exist. Once a field is set, its getter
 * returns that same instance without rebuilding it.
 */
using System.Windows.Forms;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Schema;
using Bentley.MicroStation;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Lightweight;
using Bentley.Windowing;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;

namespace Bentley.Properties
{
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {
        /// <summary>
        /// b-spline knot data
        /// </summary>
        private LightweightClass BSplineKnotDataStruct
        {
            get
            {
                // The field is assigned as soon as the class is created, so every property below
                // is added straight onto the cached instance that later calls return.
                if (null == m_bsplineKnotDataStruct)
                {
                    PropertyCategory bsplinePropCat = PropertyCategory.BsplineInformation;

                    //build the Bspline knot data structure
                    m_bsplineKnotDataStruct = new LightweightClass("BsplineKnotData", true);
                    // This is applied before any property is added. BSplinePropNullDelegate is
                    // attached to each scalar value type below, so that one delegate decides
                    // whether a property here counts as null.
                    SetDontShowNullProperties(m_bsplineKnotDataStruct);

                    // The PropertyValue's.LightweightType to use for KnotCount, UKnotCount, VKnotCount, Multiplicity.
                    LightweightInt32Type intLwType = new LightweightInt32Type(this.GetBSplineInt32Delegate, null);

                    // The PropertyValue's.LightweightType to use for Uniform, UUniform, VUniform.
                    LightweightBooleanType boolLwType = new LightweightBooleanType(this.GetBSplineBooleanDelegate, null);

                    //double type used in knot values, UKnots and VKnots
                    LightweightDoubleType doubleLwType = new LightweightDoubleType(this.GetBSplineDoubleDelegate, null);

                    //array of double lw type
                    LightweightArrayType doubleArrayLwType = new LightweightArrayType(doubleLwType,
                                                             GetBSplineArrayCountDelegate);

                    //set the property null or not delegate
                    IsNullDelegate isNullDelegate = this.BSplinePropNullDelegate;
                    // The same delegate instance goes on all three scalar types, so one method
                    // answers the null question for every scalar property in this class.
                    intLwType.IsNullDelegate = isNullDelegate;
                    boolLwType.IsNullDelegate = isNullDelegate;
                    doubleLwType.IsNullDelegate = isNullDelegate;

                    // The plain-curve fields come first: Uniform, KnotCount and Knots. The
                    // UUniform/UKnotCount/UKnots and VUniform/VKnotCount/VKnots groups below reuse
                    // the same three sort priorities, each with its own property index.
                    AddYNProperty(m_bsplineKnotDataStruct, "Uniform", PropertyExtendedType.None, SortPriority.ContinuousLS,
                        bsplinePropCat, PropertyIndex.BSplineUniform, true, boolLwType, null);
                    AddProperty(m_bsplineKnotDataStruct, "KnotCount", PropertyExtendedType.None, SortPriority.MeshFaceNormals, bsplinePropCat, PropertyIndex.BSplineKnotCount, true, intLwType, null);

                    // Each entry of Knots is this small class, which pairs a knot Value with its
                    // Multiplicity. Multiplicity reuses intLwType, so it is read through
                    // GetBSplineInt32Delegate just like the counts.
                    LightweightClass knotDetailDataClass = new LightweightClass("BSplineKnotDetailData", true);
                    AddProperty(knotDetailDataClass, "Value", PropertyExtendedType.None, SortPriority.BSplineKnotValue, bsplinePropCat, PropertyIndex.BSplineKnotValue, true, doubleLwType, null);
                    AddProperty(knotDetailDataClass, "Multiplicity", PropertyExtendedType.None, SortPriority.BSplineKnotMultiplicity, bsplinePropCat, PropertyIndex.BSplineKnotMultiplicity, true, intLwType, null);

                    // The length of this array comes from GetUniqueKnotCountDelegate, not from
                    // GetBSplineArrayCountDelegate, which sizes UKnots and VKnots.
                    LightweightArrayType knotLwType = new LightweightArrayType(knotDetailDataClass, GetUniqueKnotCountDelegate);

                    IECProperty knotsProperty = AddProperty(m_bsplineKnotDataStruct, "Knots", PropertyExtendedType.None, SortPriority.MeshFaceParameterIndices, bsplinePropCat, PropertyIndex.BSplineKnots, true, knotLwType, null);
                    // The KnotDetail extended type is created here and set as the member type of
                    // Knots. KnotStructTypeConverter is then attached to that extended type rather
                    // than to the property itself.
                    IECInstance knotDetailExtType = CreateExtendedType("KnotDetail");
                    SetMemberExtendedType(knotsProperty, knotDetailExtType);
                    SetExtendedTypeTypeConverter(knotDetailExtType, typeof(KnotStructTypeConverter));


                    // These are the surface-direction counterparts of the three properties above.
                    // They share the same bool, int and array value types and the same null
                    // delegate.
                    AddYNProperty(m_bsplineKnotDataStruct, "UUniform", PropertyExtendedType.None, SortPriority.ContinuousLS, bsplinePropCat, PropertyIndex.BSplineUUniform, true, boolLwType, null);
                    AddProperty(m_bsplineKnotDataStruct, "UKnotCount", PropertyExtendedType.None, SortPriority.MeshFaceNormals, bsplinePropCat, PropertyIndex.BSplineUKnotCount, true, intLwType, null);
                    IECProperty uKnotsProperty = AddProperty(m_bsplineKnotDataStruct, "UKnots", PropertyExtendedType.None, SortPriority.MeshFaceParameterIndices, bsplinePropCat, PropertyIndex.BSplineUKnots, true, doubleArrayLwType, null);
                    AddYNProperty(m_bsplineKnotDataStruct, "VUniform", PropertyExtendedType.None, SortPriority.ContinuousLS, bsplinePropCat, PropertyIndex.BSplineVUniform, true, boolLwType, null);
                    AddProperty(m_bsplineKnotDataStruct, "VKnotCount", PropertyExtendedType.None, SortPriority.MeshFaceNormals, bsplinePropCat, PropertyIndex.BSplineVKnotCount, true, intLwType, null);
                    IECProperty vKnotsProperty = AddProperty(m_bsplineKnotDataStruct, "VKnots", PropertyExtendedType.None, SortPriority.MeshFaceParameterIndices, bsplinePropCat, PropertyIndex.BSplineVKnots, true, doubleArrayLwType, null);
                    // UKnots and VKnots use the predefined KnotData extended type for their
                    // members, which are plain doubles, not the KnotDetail type built for the
                    // KnotDetailData entries of Knots.
                    SetMemberExtendedType(uKnotsProperty, PropertyExtendedType.KnotData);
                    SetMemberExtendedType(vKnotsProperty, PropertyExtendedType.KnotData);
                }
                // On later calls the null check fails and this cached class is returned unchanged.
                return m_bsplineKnotDataStruct;
            }
        }

        /// <summary>
        /// Surface data for each of the U and V directions: order, closure, rule count, control
        /// point data and knot data, added as parallel U and V groups.
        /// </summary>
        private LightweightClass BSplineUVDataStruct
        {
            get
            {
                if (null == m_bsplineUVDataStruct)
                {
                    PropertyCategory bsplinePropCat = PropertyCategory.BsplineInformation;

                    //build the Bspline surface UV data structure
                    m_bsplineUVDataStruct = new LightweightClass("BsplineUVData", true);
                    SetDontShowNullProperties(m_bsplineUVDataStruct);

                    // The PropertyValue's.LightweightType to use for uOrder, uRuleCount, vOrder, vRuleCount.
                    LightweightInt32Type intLwType = new LightweightInt32Type(this.GetBSplineInt32Delegate, this.SetBSplineInt32Delegate);

                    // The PropertyValue's.LightweightType to use for uClosed, vClosed.
                    LightweightBooleanType boolLwType = new LightweightBooleanType(this.GetBSplineBooleanDelegate, null);

                    //set the property null or not delegate
                    IsNullDelegate isNullDelegate = this.BSplinePropNullDelegate;
                    intLwType.IsNullDelegate = isNullDelegate;
                    boolLwType.IsNullDelegate = isNullDelegate;

                    // Each U property is matched by a V property with the same sort priority,
                    // differing only in name and property index.
                    AddProperty(m_bsplineUVDataStruct, "UOrder", PropertyExtendedType.None, SortPriority.ElementDescr, bsplinePropCat, PropertyIndex.BSplineUOrder, true, intLwType, null);
                    AddYNProperty(m_bsplineUVDataStruct, "UClosed", PropertyExtendedType.None, SortPriority.Level, bsplinePropCat, PropertyIndex.BSplineUClosed, true, boolLwType, null);
                    AddProperty(m_bsplineUVDataStruct, "URuleCount", PropertyExtendedType.None, SortPriority.Weight, bsplinePropCat, PropertyIndex.BSplineURuleCount, false, intLwType, null);
                    // Passing BSplineControlPointDataStruct and BSplineKnotDataStruct here runs
                    // those getters, building them if their fields are null. The U and V entries
                    // therefore embed the same cached class instances.
                    AddProperty(m_bsplineUVDataStruct, "UControlPointData", PropertyExtendedType.None, SortPriority.Justification, bsplinePropCat, PropertyIndex.BSplineUControlPointData, false, BSplineControlPointDataStruct, null);
                    AddProperty(m_bsplineUVDataStruct, "UKnotData", PropertyExtendedType.None, SortPriority.MeshFaceVertices, bsplinePropCat, PropertyIndex.BSplineUKnotData, true, BSplineKnotDataStruct, null);
                    AddProperty(m_bsplineUVDataStruct, "VOrder", PropertyExtendedType.None, SortPriority.ElementDescr, bsplinePropCat, PropertyIndex.BSplineVOrder, true, intLwType, null);
                    AddYNProperty(m_bsplineUVDataStruct, "VClosed", PropertyExtendedType.None, SortPriority.Level, bsplinePropCat, PropertyIndex.BSplineVClosed, true, boolLwType, null);
                    AddProperty(m_bsplineUVDataStruct, "VRuleCount", PropertyExtendedType.None, SortPriority.Weight, bsplinePropCat, PropertyIndex.BSplineVRuleCount, false, intLwType, null);
                    AddProperty(m_bsplineUVDataStruct, "VControlPointData", PropertyExtendedType.None, SortPriority.Justification, bsplinePropCat, PropertyIndex.BSplineVControlPointData, false, BSplineControlPointDataStruct, null);
                    AddProperty(m_bsplineUVDataStruct, "VKnotData", PropertyExtendedType.None, SortPriority.MeshFaceVertices, bsplinePropCat, PropertyIndex.BSplineVKnotData, true, BSplineKnotDataStruct, null);
                }
                return m_bsplineUVDataStruct;
            }
        }
        /// <summary>
        /// Start and end points of a B-spline, the tangent method, the source of each end tangent,
        /// and the end tangent vectors.
        /// </summary>
        private LightweightClass BSplineStartEndPointDataStruct
        {
            get
            {
                if (null == m_bsplineStartEndPointDataStruct)
                {
                    PropertyCategory bsplinePropCat = PropertyCategory.BsplineInformation;
                    PropertyExtendedType pointPropExtType = PropertyExtendedType.Point;
                    PropertyExtendedType tangentPropExtType = PropertyExtendedType.Tangent;

                    //build the Bspline start/end point data structure
                    m_bsplineStartEndPointDataStruct = new LightweightClass("BsplineStartEndPointData", true);
                    SetDontShowNullProperties(m_bsplineStartEndPointDataStruct);

                    // The PropertyValue's.LightweightType for points
                    LightweightBooleanType boolLwType = new LightweightBooleanType(this.GetBSplineBooleanDelegate, this.SetBSplineBooleanDelegate);
                    LightweightDPoint3dType dpoint3dLwType = new LightweightDPoint3dType(this.GetBSplineDPoint3dDelegate, this.SetBSplineDPoint3dDelegate);

                    //set the property null or not delegate
                    IsNullDelegate isNullDelegate = this.BSplinePropNullDelegate;
                    boolLwType.IsNullDelegate = isNullDelegate;
                    dpoint3dLwType.IsNullDelegate = isNullDelegate;
                    // Only the DPoint3d type receives BSplinePropReadOnlyDelegate, so it covers
                    // StartPoint2, EndPoint2, StartTangent and EndTangent but not the three
                    // boolean properties.
                    ReadOnlyDelegate readOnlyDelegate = this.BSplinePropReadOnlyDelegate;
                    dpoint3dLwType.IsReadOnlyDelegate = readOnlyDelegate;

                    // Both point properties share one sort priority and use the Point extended
                    // type. The tangents below use the Tangent extended type.
                    IECProperty startPointProperty = AddProperty(m_bsplineStartEndPointDataStruct, "StartPoint2", pointPropExtType, SortPriority.BSplineStartEndPoint, bsplinePropCat, PropertyIndex.BSplineStartPoint, false, dpoint3dLwType, null);
                    IECProperty endPointProperty = AddProperty(m_bsplineStartEndPointDataStruct, "EndPoint2", pointPropExtType, SortPriority.BSplineStartEndPoint, bsplinePropCat, PropertyIndex.BSplineEndPoint, false, dpoint3dLwType, null);
                    
                    // Passes two extra strings, Bessel and Natural, ahead of the last argument.
                    // The two tangent source properties below pass Element and Automatic in the
                    // same position.
                    AddProperty(m_bsplineStartEndPointDataStruct, "TangentMethod", PropertyExtendedType.None, SortPriority.BSplineTangentMethod, bsplinePropCat, PropertyIndex.BSplineTangentMethod, false, boolLwType, "Bessel", "Natural", null);
                    IECProperty startTangentSourceProperty = AddProperty(m_bsplineStartEndPointDataStruct, "StartTangentSource", PropertyExtendedType.None, SortPriority.BSplineTangentSource, bsplinePropCat, PropertyIndex.BSplineStartTangentSource, false, boolLwType, "Element", "Automatic", null);
                    IECProperty endTangentSourceProperty = AddProperty(m_bsplineStartEndPointDataStruct, "EndTangentSource", PropertyExtendedType.None, SortPriority.BSplineTangentSource, bsplinePropCat, PropertyIndex.BSplineEndTangentSource, false, boolLwType, "Element", "Automatic", null);
                    IECProperty startTangentProperty = AddProperty(m_bsplineStartEndPointDataStruct, "StartTangent", tangentPropExtType, SortPriority.BSplineTangent, bsplinePropCat, PropertyIndex.BSplineStartTangent, false, dpoint3dLwType, "StartTangent");
                    IECProperty endTangentProperty = AddProperty(m_bsplineStartEndPointDataStruct, "EndTangent", tangentPropExtType, SortPriority.BSplineTangent, bsplinePropCat, PropertyIndex.BSplineEndTangent, false, dpoint3dLwType, null);

                    // Reload is requested only for the tangent sources and the tangents, not for
                    // the points or TangentMethod.
                    SetRequiresReload(startTangentSourceProperty);
                    SetRequiresReload(endTangentSourceProperty);
                    SetRequiresReload(startTangentProperty);
                    SetRequiresReload(endTangentProperty);

                    // Always-expand is set on the four properties typed as DPoint3d, which all use
                    // dpoint3dLwType.
                    SetAlwaysExpand(startPointProperty, true);
                    SetAlwaysExpand(endPointProperty, true);
                    SetAlwaysExpand(startTangentProperty, true);
                    SetAlwaysExpand(endTangentProperty, true);
                }
                return m_bsplineStartEndPointDataStruct;
            }
        }
        /// <summary>
        /// Surface boundary data: the boundary point count and points, the trim count, and an array
        /// of trim curves, each described by BSplineBoundaryCurveData.
        /// </summary>
        private LightweightClass BSplineBoundaryData
        {
            get
            {
                if (null == m_bsplineBoundaryData)
                {
                    PropertyCategory bsplinePropCat = PropertyCategory.BsplineInformation;

                    //build the Bspline surface boundary data structure
                    m_bsplineBoundaryData = new LightweightClass("BsplineBoundaryPointData", true);
                    SetDontShowNullProperties(m_bsplineBoundaryData);

                    // The PropertyValue's.LightweightType for points and int structure.
                    LightweightInt32Type int32LwType = new LightweightInt32Type(this.GetBSplineInt32Delegate, null);
                    // Both value types here have getters only, since null is passed as the set
                    // delegate.
                    LightweightDPoint3dType dpoint3dLwType = new LightweightDPoint3dType(this.GetBSplineDPoint3dDelegate, null);
                    // This array type wraps the DPoint3d type, and its length comes from
                    // GetBSplineArrayCountDelegate.
                    LightweightArrayType doubleArrayLwType = new LightweightArrayType(dpoint3dLwType, GetBSplineArrayCountDelegate);

                    //set the property null or not delegate
                    IsNullDelegate isNullDelegate = this.BSplinePropNullDelegate;
                    // The array type gets no IsNullDelegate of its own; the null delegate is set
                    // on its DPoint3d member type and on the int type.
                    int32LwType.IsNullDelegate = isNullDelegate;
                    dpoint3dLwType.IsNullDelegate = isNullDelegate;

                    AddProperty(m_bsplineBoundaryData, "BoundaryPointCount", PropertyExtendedType.None, SortPriority.MeshVertexIndex, bsplinePropCat, PropertyIndex.BSplineBoundaryPointCount, true, int32LwType, null);

                    IECProperty boundaryPointsProperty = AddProperty(m_bsplineBoundaryData, "BoundaryPoints", PropertyExtendedType.None, SortPriority.MeshVertex, bsplinePropCat, PropertyIndex.BSplineBoundaryPoints, true, doubleArrayLwType, null);
                    // The BoundaryPoints members use the Tangent extended type, and SetIgnoreZ is
                    // applied to the property.
                    SetMemberExtendedType(boundaryPointsProperty, PropertyExtendedType.Tangent);
                    SetIgnoreZ(boundaryPointsProperty);

                    AddProperty(m_bsplineBoundaryData, "TrimCount", PropertyExtendedType.None, SortPriority.BSplineSurfacePreciseTrimCount, bsplinePropCat, PropertyIndex.BSplineSurfacePreciseTrimCount, true, int32LwType, null);

                    //trim curves array
                    LightweightArrayType bsplineBoundaryCurveLwArray = new LightweightArrayType(BSplineBoundaryCurveData,
                                                                        GetBoundaryCountDelegate);

                   AddProperty(m_bsplineBoundaryData, "BoundaryCurve", PropertyExtendedType.None, SortPriority.BSplineSurfacePreciseTrimCurve, bsplinePropCat, PropertyIndex.BSplineSurfacePreciseTrimCurve, true, bsplineBoundaryCurveLwArray, null);
                }
                return m_bsplineBoundaryData;

            }
        }

        /// <summary>
        /// A single trim curve: its order, closure, control point count and points, the weights,
        /// the knot count and the knots.
        /// </summary>
        private LightweightClass BSplineBoundaryCurveData
        {
            get
            {
                if (null == m_bsplineBoundaryCurveData)
                {
                    PropertyCategory bsplinePropCat = PropertyCategory.BsplineInformation;

                    //build the Bspline surface boundary curve data structure
                    m_bsplineBoundaryCurveData = new LightweightClass("BSplineBoundaryCurveData", true);
                    SetDontShowNullProperties(m_bsplineBoundaryCurveData);

                    // The PropertyValue's.LightweightType for points and int structure.
                    LightweightInt32Type int32LwType = new LightweightInt32Type(this.GetBSplineInt32Delegate, null);
                    // Only the Closed boolean gets a set delegate in this class. The int, point
                    // and double types pass null.
                    LightweightBooleanType boolLwType = new LightweightBooleanType(this.GetBSplineBooleanDelegate, this.SetBSplineBooleanDelegate);
                    LightweightDPoint3dType dpoint3dLwType = new LightweightDPoint3dType(this.GetBSplineDPoint3dDelegate, null);
                    // The point array and the double array are both sized by
                    // GetBSplineArrayCountDelegate.
                    LightweightArrayType dpoint3dArrayLwType = new LightweightArrayType(dpoint3dLwType, GetBSplineArrayCountDelegate);
                    LightweightDoubleType doubleLwType = new LightweightDoubleType(this.GetBSplineDoubleDelegate, null);
                    LightweightArrayType doubleArrayLwType = new LightweightArrayType(doubleLwType, GetBSplineArrayCountDelegate);

                    //set the property null or not delegate
                    IsNullDelegate isNullDelegate = this.BSplinePropNullDelegate;
                    int32LwType.IsNullDelegate = isNullDelegate;
                    boolLwType.IsNullDelegate = isNullDelegate;
                    dpoint3dLwType.IsNullDelegate = isNullDelegate;
                    // The null delegate goes on each scalar type that the properties and arrays
                    // use, so one method answers for every value in this class.
                    doubleLwType.IsNullDelegate = isNullDelegate;

                    AddProperty(m_bsplineBoundaryCurveData, "Order", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimOrder, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimOrder, true, int32LwType, null);
                    AddYNProperty(m_bsplineBoundaryCurveData, "Closed", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimClosed, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimClosed, true, boolLwType, null);
                    // This property passes the string NumberOfControlPoints as its last argument,
                    // where the other properties in this class pass null.
                    AddProperty(m_bsplineBoundaryCurveData, "ControlPointCount", PropertyExtendedType.None, 
                        SortPriority.BSplineSurfacePreciseTrimPoleCount, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimPoleCount, true, int32LwType, "NumberOfControlPoints");

                    IECProperty polesProperty = AddProperty(m_bsplineBoundaryCurveData, "ControlPoints", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimPole, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimPole, true, dpoint3dArrayLwType, null);

                    // ControlPointsWeights and Knots share doubleArrayLwType, so both arrays read
                    // their values through GetBSplineDoubleDelegate.
                    AddProperty(m_bsplineBoundaryCurveData, "ControlPointsWeights", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimWeight, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimWeight, true, doubleArrayLwType, null);

                    AddProperty(m_bsplineBoundaryCurveData, "KnotCount", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimKnotCount, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimKnotCount, true, int32LwType, null);
                    AddProperty(m_bsplineBoundaryCurveData, "Knots", PropertyExtendedType.None,
                        SortPriority.BSplineSurfacePreciseTrimKnot, bsplinePropCat,
                        PropertyIndex.BSplineSurfacePreciseTrimKnot, true, doubleArrayLwType, null);

                    // These settings use the IECProperty returned for ControlPoints: SetIgnoreZ is
                    // applied, and Point becomes the extended type of its members.
                    SetIgnoreZ(polesProperty);
                    SetMemberExtendedType(polesProperty, PropertyExtendedType.Point);
                }
                // The trim-curve class is cached here, and BSplineBoundaryData wraps it in its
                // BoundaryCurve array.
                return m_bsplineBoundaryCurveData;
            }
        }

    }
}
