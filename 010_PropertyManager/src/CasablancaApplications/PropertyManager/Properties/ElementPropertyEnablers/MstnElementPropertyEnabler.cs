/*
 * Reads and writes the integer, boolean, point and double properties of B-spline curves and
 * surfaces for the property enabler. Each delegate receives an untyped instance, tries it as a
 * BSplineCurve and then as a BSplineSurface, and switches on the PropertyIndex passed in
 * propertyData. Values nested inside arrays are found by walking up the IECPropertyValue.Container
 * chain and reading each parent's ArrayIndex. The surface keeps a current pole row, pole column,
 * boundary and trim as state, so many reads depend on that selection, made either earlier by a
 * setter or inside the same getter. Positions, lengths and areas are converted between UORs and
 * meters through PropertyManager; tangents, weights, knots and 2D boundary or trim points are
 * passed through unconverted.
 */
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
  {
  public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {
    #region GetBSpline methods

    /// <summary>
    /// Curves are tested before surfaces, so an instance that is a curve never reaches the surface
    /// cases. The result stays 0 when instanceData is neither type or when the index has no case
    /// here.
    /// </summary>
    private int GetBSplineInt32Delegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
      {
      // The as casts yield null instead of throwing on a type mismatch, so both types can be tried
      // against the same instance.
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;

      int value = 0;

      if (null != curve)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineDegree:
            value = curve.Degree;
            break;
          case PropertyIndex.BSplineOrder:
            value = curve.Order;
            break;
          case PropertyIndex.BSplineControlPointCount:
            value = curve.PolesCount;
            break;
          case PropertyIndex.BSplineFitPointCount:
            value = curve.FitPointsCount;
            break;
          case PropertyIndex.BSplineKnotCount:
            // The curve knot count reports unique knot values, while the surface U and V knot
            // counts below report full knot counts.
            value = curve.UniqueKnotsCount;
            break;
          case PropertyIndex.BSplineKnotMultiplicity:
            // Multiplicity is a member inside a knot array entry, so the knot is picked by the
            // ArrayIndex of the containing property value, not by arrayIndex. For example, an
            // entry whose container has ArrayIndex 2 passes 2 to GetKnotMultiplicity.
            IECPropertyValue curveKnotMultiplicityContainerPropVal = (IECPropertyValue) propVal.Container;
            int curveKnotMultiplicityContainerArrayIndex = curveKnotMultiplicityContainerPropVal.ArrayIndex;
            value = curve.GetKnotMultiplicity (curveKnotMultiplicityContainerArrayIndex);
            break;
          default:
            break;
          }
        }
      else if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineUOrder:
            value = surface.UOrder;
            break;
          case PropertyIndex.BSplineVOrder:
            value = surface.VOrder;
            break;
          case PropertyIndex.BSplineURuleCount:
            value = surface.URulesCount;
            break;
          case PropertyIndex.BSplineVRuleCount:
            value = surface.VRulesCount;
            break;
          case PropertyIndex.BSplineUControlPointRowCount:
            value = surface.PoleRowsCount;
            break;
          case PropertyIndex.BSplineUControlPointRowIndex:
            // The surface stores the row index zero-based but exposes it one-based: a stored 0 is
            // shown as 1. SetBSplineInt32Delegate subtracts 1 again on write.
            value = surface.PoleRowIndex + 1;
            break;
          case PropertyIndex.BSplineVControlPointColumnCount:
            value = surface.PoleColumnsCount;
            break;
          case PropertyIndex.BSplineVControlPointColumnIndex:
            value = surface.PoleColumnIndex + 1;
            break;
          case PropertyIndex.BSplineUControlPointCount:
            value = surface.UPolesCount;
            break;
          case PropertyIndex.BSplineVControlPointCount:
            value = surface.VPolesCount;
            break;
          case PropertyIndex.BSplineUKnotCount:
            value = surface.UFullKnotsCount;
            break;
          case PropertyIndex.BSplineVKnotCount:
            value = surface.VFullKnotsCount;
            break;
          case PropertyIndex.BSplineBoundaryCount:
            value = surface.BoundariesCount;
            break;
          case PropertyIndex.BSplineBoundaryPointCount:
            // Setting BoundaryIndex changes the surface's current boundary, and
            // CurrentBoundaryPointCount reads that boundary. The selection persists after the
            // call.
            surface.BoundaryIndex = arrayIndex;
            value = surface.CurrentBoundaryPointCount;
            break;
          case PropertyIndex.PolygridMeshType:
            value = surface.DwgPolygridMeshType;
            break;
          case PropertyIndex.PolygridMeshRowCount:
            value = surface.DwgPolygridMeshRowCount;
            break;
          case PropertyIndex.PolygridMeshColCount:
            value = surface.DwgPolygridMeshColumnCount;
            break;
          case PropertyIndex.PolygridMeshRowDensity:
            value = surface.DwgPolygridMeshRowDensity;
            break;
          case PropertyIndex.PolygridMeshColDensity:
            value = surface.DwgPolygridMeshColumnDensity;
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimCount:
            // The boundary is selected from arrayIndex in the same way, so PreciseTrimCount is the
            // number of trims on that boundary.
            surface.BoundaryIndex = arrayIndex;
            value = surface.PreciseTrimCount;
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimOrder:
            // The trim array entry is the direct container, and the boundary entry sits two
            // Container steps above it. Both indices are selected before CurrentTrimOrder is read.
            IECPropertyValue trimOrderContainerPropVal = (IECPropertyValue) propVal.Container;
            IECPropertyValue boundaryContainerPropVal = (IECPropertyValue) ((IECPropertyValue) trimOrderContainerPropVal.Container).Container;
            surface.setBoundaryTrimIndex (boundaryContainerPropVal.ArrayIndex, trimOrderContainerPropVal.ArrayIndex);
            value = surface.CurrentTrimOrder;
            break;
          // TrimPoleCount and TrimKnotCount do not select a boundary or trim here. They report on
          // whatever selection an earlier call left on the surface.
          case PropertyIndex.BSplineSurfacePreciseTrimPoleCount:
            value = surface.TrimPoleCount;
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimKnotCount:
            value = surface.TrimKnotCount;
            break;
          default:
            break;
          }
        }
      return value;
      }

    /// <summary>
    /// Only surfaces are writable through this setter, and only four properties; curve instances
    /// and other indices are ignored. A value out of range is dropped silently and leaves the
    /// surface unchanged.
    /// </summary>
    private void SetBSplineInt32Delegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
      {
      BSplineSurface surface = instanceData as BSplineSurface;

      if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineUControlPointRowIndex:
            {
            // The displayed value is turned back to zero-based. With PoleRowsCount 4, inputs 1 to
            // 4 store 0 to 3, while inputs 0 or 5 are ignored.
            int row = value - 1;
            if ((0 <= row) && (row < surface.PoleRowsCount))
              {
              surface.PoleRowIndex = row;
              }
            break;
            }
          case PropertyIndex.BSplineVControlPointColumnIndex:
            {
            int column = value - 1;
            if ((0 <= column) && (column < surface.PoleColumnsCount))
              {
              surface.PoleColumnIndex = column;
              }
            break;
            }
          case PropertyIndex.BSplineURuleCount:
            {
            // The rule count is accepted only within MinRulesCount to MaxRulesCount inclusive, and
            // the same limits apply to the U and V counts.
            if ((surface.MinRulesCount <= value) && (value <= surface.MaxRulesCount))
              {
              surface.URulesCount = value;
              }
            break;
            }
          case PropertyIndex.BSplineVRuleCount:
            {
            if ((surface.MinRulesCount <= value) && (value <= surface.MaxRulesCount))
              {
              surface.VRulesCount = value;
              }
            break;
            }
          default:
            break;
          }
        }
      }
    
    /// <summary>
    /// Works like the integer getter and returns false for an unmatched type or index.
    /// </summary>
    private bool GetBSplineBooleanDelegate  (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
      {
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;
      bool value = false;

      if (null != curve)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineClosed:
            value = curve.IsClosed;
            break;
          case PropertyIndex.BSplineRational:
            value = curve.IsRational;
            break;
          case PropertyIndex.BSplinePlanar:
            value = curve.IsPlanar;
            break;
          case PropertyIndex.BSplineControlPolygon:
            value = curve.IsControlPolygonDisplayed;
            break;
          // Both the physically closed and the DWG closed properties read the same homogeneous
          // closure test.
          case PropertyIndex.BSplinePhysicallyClosed:
          case PropertyIndex.BSplineDwgClosed:
            value = curve.IsPhysicallyClosedHomogeneous;
            break;
          case PropertyIndex.BSplineUniform:
            value = curve.KnotsAreUniform;
            break;
          // The tangent method property is true exactly when the curve uses Bessel tangents.
          case PropertyIndex.BSplineTangentMethod:
            value = curve.HasBesselTangents;
            break;
          case PropertyIndex.BSplineStartTangentSource:
            value = curve.IsStoredStartTangentRelevant;
            break;
          case PropertyIndex.BSplineEndTangentSource:
            value = curve.IsStoredEndTangentRelevant;
            break;
          default:
            break;
          }
        }
      else if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineUClosed:
            value = surface.UIsClosed;
            break;
          case PropertyIndex.BSplineVClosed:
            value = surface.VIsClosed;
            break;
          case PropertyIndex.BSplineRational:
            value = surface.IsRational;
            break;
          case PropertyIndex.BSplinePlanar:
            value = surface.IsPlanar;
            break;
          case PropertyIndex.BSplineControlPolygon:
            value = surface.IsControlNetDisplayed;
            break;
          case PropertyIndex.BSplineUPhysicallyClosed:
            value = surface.UIsPhysicallyClosedHomogeneous;
            break;
          case PropertyIndex.BSplineVPhysicallyClosed:
            value = surface.VIsPhysicallyClosedHomogeneous;
            break;
          case PropertyIndex.BSplineUUniform:
            value = surface.UKnotsAreUniform;
            break;
          case PropertyIndex.BSplineVUniform:
            value = surface.VKnotsAreUniform;
            break;
          case PropertyIndex.BSplineBoundaryClockwiseSense:
            value = surface.ClockwiseBoundariesAreHoles;
            break;
          case PropertyIndex.PolygridMeshRowsClosed:
            value = surface.DwgPolygridMeshRowsClosed;
            break;
          case PropertyIndex.PolygridMeshColsClosed:
            value = surface.DwgPolygridMeshColumnsClosed;
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimClosed:
            // Same container walk as for the trim order: the trim entry is one level up and its
            // boundary two more levels above. Both are selected before CurrentTrimIsClosed is
            // read.
            IECPropertyValue trimContainerPropVal = (IECPropertyValue) propVal.Container;
            IECPropertyValue boundaryContainerPropVal = (IECPropertyValue) ((IECPropertyValue) trimContainerPropVal.Container).Container;
            surface.setBoundaryTrimIndex (boundaryContainerPropVal.ArrayIndex, trimContainerPropVal.ArrayIndex);
            value = surface.CurrentTrimIsClosed;
            break;
          default:
            break;
          }
        }
      return value;
      }

    /// <summary>
    /// Only display flags, tangent flags and the boundary sense are writable here. Every other
    /// index, and any instance that is neither type, is ignored.
    /// </summary>
    private void SetBSplineBooleanDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
      {
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;

      if (null != curve)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineControlPolygon:
            curve.IsControlPolygonDisplayed = value;
            break;
          case PropertyIndex.BSplineTangentMethod:
            curve.HasBesselTangents = value;
            break;
          case PropertyIndex.BSplineStartTangentSource:
            // These flags decide whether GetBSplineDPoint3dDelegate returns the stored or the
            // computed tangent for that end.
            curve.IsStoredStartTangentRelevant = value;
            break;
          case PropertyIndex.BSplineEndTangentSource:
            curve.IsStoredEndTangentRelevant = value;
            break;
          default:
            break;
          }
        }
      else if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineControlPolygon:
            surface.IsControlNetDisplayed = value;
            break;
          case PropertyIndex.BSplineBoundaryClockwiseSense:
            surface.ClockwiseBoundariesAreHoles = value;
            break;
          default:
            break;
          }
        }
      }
    /// <summary>
    /// The point starts at the origin, so unmatched cases and the surface BSplinePoint case yield
    /// (0,0,0). Curve and pole positions are returned in meters. Tangent vectors are copied into
    /// the point unconverted.
    /// </summary>
    private void GetBSplineDPoint3dDelegate (out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
      {
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;

      point = DPoint3d.Zero;
      DVector3d v = DVector3d.Zero;

      if (null != curve)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplinePoint:
          case PropertyIndex.BSplineControlPoints:
            point = curve.GetPole (arrayIndex);
            PropertyManager.UORsToMeters (ref point, curve.GetModelReference());
            break;
          case PropertyIndex.BSplineFitPoints:
            point = curve.GetFitPoint (arrayIndex);
            PropertyManager.UORsToMeters (ref point, curve.GetModelReference());
            break;
          case PropertyIndex.BSplineStartPoint:
            point = curve.StartPoint;
            PropertyManager.UORsToMeters (ref point, curve.GetModelReference());
            break;
          case PropertyIndex.BSplineEndPoint:
            point = curve.EndPoint;
            PropertyManager.UORsToMeters (ref point, curve.GetModelReference());
            break;
          case PropertyIndex.BSplineStartTangent:
            {
            // The stored tangent is used only when the curve marks it relevant; otherwise the
            // computed tangent is returned.
            v = curve.IsStoredStartTangentRelevant ? curve.StoredStartTangent : curve.ComputedStartTangent;
            point.Init (ref v);
            break;
            }
          case PropertyIndex.BSplineEndTangent:
            {
            v = curve.IsStoredEndTangentRelevant ? curve.StoredEndTangent : curve.ComputedEndTangent;
            point.Init (ref v);
            break;
            }
          case PropertyIndex.BSplineDwgEndTangent:
            {
            v = curve.IsStoredEndTangentRelevant ? curve.StoredEndTangent : curve.ComputedEndTangent;
            point.Init (ref v);
            // The DWG end tangent is the end tangent reversed, so a tangent (1,2,0) is reported as
            // (-1,-2,0).
            point.ScaleInPlace (-1.0);
            break;
            }
          default:
            break;
          }
        }
      else if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineUControlPoints:
          case PropertyIndex.BSplineUPoint:
              // The arrayIndex addresses a pole within the current pole row, which is chosen
              // through the BSplineUControlPointRowIndex setter. The column case below likewise
              // depends on the current pole column.
              point = surface.GetPointInCurrentPoleRow(arrayIndex);
              PropertyManager.UORsToMeters(ref point, surface.GetModelReference());
              break;
          case PropertyIndex.BSplineVControlPoints:
          case PropertyIndex.BSplineVPoint:
              point = surface.GetPointInCurrentPoleColumn(arrayIndex);
              PropertyManager.UORsToMeters(ref point, surface.GetModelReference());
              break;
          case PropertyIndex.BSplinePoint:
            break;
          case PropertyIndex.BSplineBoundaryPoints:
            // The boundary index sits two Container steps above the point. The boundary is
            // selected first, and its 2D point is then widened with z set to 0 and no unit
            // conversion.
            IECPropertyValue boundaryPointContainerPropVal = (IECPropertyValue) ((IECPropertyValue) propVal.Container).Container;
            surface.BoundaryIndex = boundaryPointContainerPropVal.ArrayIndex;
            DPoint2d _v = surface.GetPointInCurrentBoundary(arrayIndex);
            point.x = _v.x;
            point.y = _v.y;
            point.z = 0.0;
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimPole:
            // The trim entry is two Container steps above the pole and the boundary two more above
            // that. Selecting both inside this getter makes the read independent of any earlier
            // selection.
            IECPropertyValue trimPoleContainerPropVal = (IECPropertyValue) ((IECPropertyValue) propVal.Container).Container;
            IECPropertyValue boundaryPoleContainerPropVal = (IECPropertyValue) ((IECPropertyValue) trimPoleContainerPropVal.Container).Container;
            surface.setBoundaryTrimIndex (boundaryPoleContainerPropVal.ArrayIndex, trimPoleContainerPropVal.ArrayIndex);
            DPoint2d _p = surface.GetPoleInCurrentTrimCurve(arrayIndex);
            point.x = _p.x;
            point.y = _p.y;
            point.z = 0.0;
            break;
          default:
            break;
          }
        }
      }


    /// <summary>
    /// Positions are converted from meters to UORs in place through the ref parameter, so the
    /// caller's point also holds UORs after the call.
    /// </summary>
    private void SetBSplineDPoint3dDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d point)
      {
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;

      if (null != curve)
        {
        DVector3d v = DVector3d.Zero;

        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplinePoint:
          case PropertyIndex.BSplineControlPoints:
            PropertyManager.MetersToUORs (ref point, curve.GetModelReference());
            curve.SetPole (point, arrayIndex);
            break;
          case PropertyIndex.BSplineFitPoints:
            PropertyManager.MetersToUORs (ref point, curve.GetModelReference());
            curve.SetFitPoint (point, arrayIndex);
            break;
          case PropertyIndex.BSplineStartPoint:
            PropertyManager.MetersToUORs (ref point, curve.GetModelReference());
            curve.StartPoint = point;
            break;
          case PropertyIndex.BSplineEndPoint:
            PropertyManager.MetersToUORs (ref point, curve.GetModelReference());
            curve.EndPoint = point;
            break;
          case PropertyIndex.BSplineStartTangent:
            // Tangents are stored unconverted, matching the getter. Whether a stored tangent is
            // later returned depends on the corresponding IsStored...TangentRelevant flag.
            v.Init (ref point);
            curve.StoredStartTangent = v;
            break;
          case PropertyIndex.BSplineEndTangent:
            v.Init (ref point);
            curve.StoredEndTangent = v;
            break;
          default:
            break;
          }
        }
        else if (null != surface)
        {
        switch((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineUControlPoints:
          case PropertyIndex.BSplineUPoint:
              PropertyManager.MetersToUORs(ref point, surface.GetModelReference());
              // Writes into the surface's current pole row, and the V case writes into the current
              // pole column. A different row or column must be selected first through the index
              // setters.
              surface.SetPointInCurrentPoleRow(point, arrayIndex);
              break;
          case PropertyIndex.BSplineVControlPoints:
          case PropertyIndex.BSplineVPoint:
              PropertyManager.MetersToUORs(ref point, surface.GetModelReference());
              surface.SetPointInCurrentPoleColumn(point, arrayIndex);
              break;
          // BSplinePoint is recognised for surfaces but writes nothing, which matches the getter
          // returning the origin for it.
          case PropertyIndex.BSplinePoint:
          default:
            break;
          }
        }
      }

    /// <summary>
    /// Returns 0.0 for an unmatched type or index. Only length and area are converted to meters;
    /// weights and knots keep their stored values.
    /// </summary>
    private double GetBSplineDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
      {
      BSplineCurve curve = instanceData as BSplineCurve;
      BSplineSurface surface = instanceData as BSplineSurface;

      double value = 0.0;

      if (null != curve)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineLength:
            value = PropertyManager.UORsToMeters(curve.Length, curve.GetModelReference());
            break;
          case PropertyIndex.BSplineWeight:
            value = curve.GetWeight (arrayIndex);
            break;
          case PropertyIndex.BSplineKnotValue:
            // As with knot multiplicity, the knot is picked by the parent entry's ArrayIndex, so
            // each knot array entry reads its own value.
            IECPropertyValue knotValueContainerPropVal = (IECPropertyValue) propVal.Container;
            int knotValueContainerArrayIndex = knotValueContainerPropVal.ArrayIndex;
            value = curve.GetKnotValue (knotValueContainerArrayIndex);
            break;
          default:
            break;
          }
        }
      else if (null != surface)
        {
        switch ((PropertyIndex) propertyData)
          {
          case PropertyIndex.BSplineSurfaceArea:
            value = PropertyManager.UORsSquaredToMetersSquared(surface.SurfaceArea, surface.GetModelReference());
            break;
          case PropertyIndex.BSplineUWeight:
            // Weights are indexed within the current pole row or column, the same selection the
            // control point getters use.
            value = surface.GetWeightInCurrentPoleRow (arrayIndex);
            break;
          case PropertyIndex.BSplineVWeight:
            value = surface.GetWeightInCurrentPoleColumn (arrayIndex);
            break;
          case PropertyIndex.BSplineUKnots:
            // Surface knots are indexed directly by arrayIndex, unlike curve knots, which use the
            // container's index.
            value = surface.GetUKnot (arrayIndex);
            break;
          case PropertyIndex.BSplineVKnots:
            value = surface.GetVKnot (arrayIndex);
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimKnot:
            // Same four-level walk as for the trim poles. The boundary and trim are selected
            // before each knot or weight is read, so the value comes from the trim this entry
            // belongs to.
            IECPropertyValue trimKnotContainerPropVal = (IECPropertyValue) ((IECPropertyValue) propVal.Container).Container;
            IECPropertyValue boundaryKnotContainerPropVal = (IECPropertyValue) ((IECPropertyValue) trimKnotContainerPropVal.Container).Container;
            surface.setBoundaryTrimIndex (boundaryKnotContainerPropVal.ArrayIndex, trimKnotContainerPropVal.ArrayIndex);
            value = surface.GetKnotInCurrentTrimCurve (arrayIndex);
            break;
          case PropertyIndex.BSplineSurfacePreciseTrimWeight:
            IECPropertyValue trimWeightContainerPropVal = (IECPropertyValue) ((IECPropertyValue) propVal.Container).Container;
            IECPropertyValue boundaryWeightContainerPropVal = (IECPropertyValue) ((IECPropertyValue) trimWeightContainerPropVal.Container).Container;
            surface.setBoundaryTrimIndex (boundaryWeightContainerPropVal.ArrayIndex, trimWeightContainerPropVal.ArrayIndex);
            value = surface.GetWeightInCurrentTrimCurve (arrayIndex);
            break;
          default:
            break;
          }
        }
      // Any case that did not assign a value falls through to here and returns 0.0.
      return value;
      }
    #endregion
    }
  }
