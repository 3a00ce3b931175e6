/*
 * Exposes MicroStation element data to the EC property pane as lazily built lightweight classes
 * whose properties read and write the element through delegates. Each delegate receives the
 * element as instanceData and, where several properties share one type, the PropertyIndex given to
 * AddProperty as propertyData, which it switches on. Lengths and areas are converted from UORs to
 * meters using the element's model reference, and written values are converted back. IsNull
 * delegates, together with SetDontShowNullProperties, decide which properties appear for a given
 * element. The cached class fields are built on first access and reused afterwards.
 */
using System;
using System.Windows.Forms;
using Bentley.Properties;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.MicroStation.WinForms;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.ECSystem;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Geometry;
using Bentley.Internal.MicroStation;
using Bentley.PowerPlatform;

namespace Bentley.Properties
{
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
    {
        #region Line Strings Segments Class
        /// <summary>
        /// Struct class for one line-string segment, built once and cached in m_segmentStruct. All
        /// point properties share segmentPointType and all numeric properties share
        /// segmentDoubleType. The shared get and set delegates can only tell the properties apart
        /// by the PropertyIndex argument, so each AddProperty call here must keep its own index.
        /// </summary>
        LightweightClass SegmentStruct
        {
            get
            {
                if (null == m_segmentStruct)
                {
                    PropertyCategory segmentCategory = PropertyCategory.Element;
                    PropertyExtendedType pointType = PropertyExtendedType.Coordinates;
                    PropertyExtendedType distanceType = PropertyExtendedType.DistanceLong;
                    PropertyExtendedType angleType = PropertyExtendedType.Angle;

                    LightweightDPoint3dType.ValueDelegate getPoint =
                        new LightweightDPoint3dType.ValueDelegate(GetSegmentPointDelegate);
                    LightweightDPoint3dType.SetDelegate setPoint =
                        new LightweightDPoint3dType.SetDelegate(SetSegmentPointDelegate);
                    LightweightDoubleType.ValueDelegate getDouble =
                        new LightweightDoubleType.ValueDelegate(GetSegmentDoubleDelegate);
                    LightweightDoubleType.SetDelegate setDouble =
                        new LightweightDoubleType.SetDelegate(SetSegmentDoubleDelegate);

                    // Built before the property types so that every AddProperty call below has a
                    // class to attach to.
                    m_segmentStruct = new LightweightClass("Segment", true);

                    LightweightDPoint3dType segmentPointType = new LightweightDPoint3dType(getPoint, setPoint);
                    LightweightDoubleType segmentDoubleType = new LightweightDoubleType(getDouble, setDouble);

                    AddProperty(
                        m_segmentStruct,
                        "Start",
                        pointType,
                        SortPriority.ElementDescr,
                        segmentCategory,
                        PropertyIndex.Start,
                        false,
                        segmentPointType,
                        true,
                        false,
                        "StartPoint");

                    AddProperty(
                        m_segmentStruct,
                        "End",
                        pointType,
                        SortPriority.ElementClass,
                        segmentCategory,
                        PropertyIndex.End,
                        false,
                        segmentPointType,
                        true,
                        false,
                        "EndPoint");

                    AddProperty(
                        m_segmentStruct,
                        "Length",
                        distanceType,
                        SortPriority.Priority,
                        segmentCategory,
                        PropertyIndex.Length,
                        false,
                        segmentDoubleType,
                        null);

                    AddProperty(
                        m_segmentStruct,
                        "Direction",
                        angleType,
                        SortPriority.OleTransparent,
                        segmentCategory,
                        PropertyIndex.Direction,
                        true,
                        segmentDoubleType,
                        "Angle");

                    IECProperty elevationAngleProperty =
                        AddProperty(
                            m_segmentStruct,
                            "ElevationAngle",
                            angleType,
                            SortPriority.ElevationAngle,
                            segmentCategory,
                            PropertyIndex.ElevationAngle,
                            true,
                            segmentDoubleType,
                            "Angle");

                    AddProperty(
                        m_segmentStruct,
                        "DeltaX",
                        distanceType,
                        SortPriority.OleRotationMode,
                        segmentCategory,
                        PropertyIndex.DeltaX,
                        false,
                        segmentDoubleType,
                        null);

                    AddProperty(
                        m_segmentStruct,
                        "DeltaY",
                        distanceType,
                        SortPriority.NamedGroups,
                        segmentCategory,
                        PropertyIndex.DeltaY,
                        false,
                        segmentDoubleType,
                        null);

                    IECProperty deltaZProperty =
                        AddProperty(
                            m_segmentStruct,
                            "DeltaZ",
                            distanceType,
                            SortPriority.DeltaZ,
                            segmentCategory,
                            PropertyIndex.DeltaZ,
                            false,
                            segmentDoubleType,
                            null);

                    // DeltaZ and ElevationAngle stay defined on the struct but are hidden from the
                    // pane.
                    ECPropertyPane.HideProperty(deltaZProperty, true, false);
                    ECPropertyPane.HideProperty(elevationAngleProperty, true, false);

                    IECProperty deltaProperty =
                        AddProperty(
                            m_segmentStruct,
                            "Delta",
                            pointType,
                            SortPriority.Delta,
                            segmentCategory,
                            PropertyIndex.Delta,
                            true,
                            segmentPointType,
                            "Delta");

                    ECPropertyPane.HideProperty(deltaProperty, true, true);
                }
                return m_segmentStruct;
            }
        }

        /// <summary>
        /// Serves both the Count property and the length of the Segments array. Consecutive points
        /// form one segment each, so 5 points give 4 segments. Anything that is not a
        /// PointStringBase reports no segments.
        /// </summary>
        private int GetSegmentCountDelegate(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            const int COUNT_NO_PTS = 1;
            const int COUNT_NO_SEGMENTS = 0;
            PointStringBase mstnElem = instanceData as PointStringBase;
            if (mstnElem != null)
            {
                return mstnElem.PointCount - COUNT_NO_PTS;  // n points - 1 = segments
            }
            return COUNT_NO_SEGMENTS;
        }

        /// <summary>
        /// Sums the straight distances between consecutive points, in UORs, then converts the total
        /// to meters. For example, points (0,0,0), (3,4,0) and (3,4,12) give 5 + 12 = 17 UORs
        /// before conversion.
        /// </summary>
        private double GetLineSegmentsTotalLengthDelegate(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            double distance = 0.0;
            PointStringBase mstnElem = instanceData as PointStringBase;
            if (mstnElem != null)
            {
                int nPts = mstnElem.PointCount;
                for (int curPt = 1; curPt < nPts; ++curPt)
                {
                    DPoint3d pnt0 = mstnElem.get_Point(curPt - 1);

                    DPoint3d pnt1 = mstnElem.get_Point(curPt);

                    //  Ignore disconnects
                    if (!PropertyManager.IsDisconnect(pnt0.x) && !PropertyManager.IsDisconnect(pnt1.x))
                    {
                        DVector3d vector = new DVector3d(
                                (pnt1.x - pnt0.x),
                                (pnt1.y - pnt0.y),
                                (pnt1.z - pnt0.z));

                        distance = distance + vector.Magnitude;
                    }
                }
                return PropertyManager.UORsToMeters(distance, mstnElem.GetModelReference());
            }
            return 0.0;
        }


        /// <summary>
        /// Getter for both Area and ZDepth. The PropertyIndex passed as propertyData picks the
        /// value, and any other index returns 0.0.
        /// </summary>
        private double GetLineSegmentsDoubleDelegate(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            PointStringBase mstnElem = instanceData as PointStringBase;
            double ret = 0.0;

            if (null != mstnElem)
            {
                PropertyIndex index = (PropertyIndex)propertyData;

                switch (index)
                {
                    case PropertyIndex.Area:
                        // Shapes use their own Area member. Other point strings use the base-class
                        // Area.
                        if (instanceData is Shape)
                        {
                            ret = ((Shape)instanceData).Area;
                        }
                        else
                        {
                            ret = mstnElem.Area;
                        }
                        // An area scales with the square of the unit, so the squared conversion is
                        // used here instead of UORsToMeters.
                        ret = PropertyManager.UORsSquaredToMetersSquared(ret, mstnElem.GetModelReference());
                        break;
                    case PropertyIndex.ZDepth:
                        ret = mstnElem.ZDepth;
                        ret = PropertyManager.UORsToMeters(ret, mstnElem.GetModelReference());
                        break;
                    default:
                        return 0.0;
                }
            }

            return ret;
        }

        /// <summary>
        /// Only ZDepth is writable. The incoming value is in meters and is converted to UORs before
        /// it is stored. Other indexes and non-point-string elements are ignored.
        /// </summary>
        private void SetLineSegmentsDoubleDelegate(Object instanceData,
           Object propertyData,
           int arrayIndex,
           IECPropertyValue propVal,
           double value)
        {
            PointStringBase mstnElem = instanceData as PointStringBase;
            if (null != mstnElem)
            {
                PropertyIndex index = (PropertyIndex)propertyData;
                switch (index)
                {
                    case PropertyIndex.ZDepth:
                        {
                            mstnElem.ZDepth = PropertyManager.MetersToUORs(value, mstnElem.GetModelReference());
                            break;
                        }
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Controls the Count property. A point count above 2, meaning 3 or more points and so 2 or
        /// more segments, makes it non-null. A single-segment line therefore shows no Count.
        /// </summary>
        LWIsNullReturnValue HasMoreThanOneSegmentDelegate(
            Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            const int MORE_THAN_ONE_SEGMENT = 2;

            if (instanceData as PointStringBase != null && (instanceData as PointStringBase).PointCount > MORE_THAN_ONE_SEGMENT)
            {
                return LWIsNullReturnValue.IsNotNull;
            }
            return LWIsNullReturnValue.IsNull;
        }

        /// <summary>
        /// Controls TotalLength. Shapes and complex shapes report null, so the pane, which hides
        /// nulls for this class, does not show a total length for them. Non-elements are null too.
        /// </summary>
        LWIsNullReturnValue TotalLengthNullDelegate(
            Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Element mstnElem = instanceData as Element;
            if (null == mstnElem)
            {
                return LWIsNullReturnValue.IsNull;
            }
            
            if (Element.ElementType.Shape == mstnElem.Type)
            {
                return LWIsNullReturnValue.IsNull;
            }
            if (Element.ElementType.ComplexShape == mstnElem.Type)
            {
                return LWIsNullReturnValue.IsNull;
            }
            return LWIsNullReturnValue.IsNotNull;
        }

        /// <summary>
        /// Controls ZDepth. It needs a 3D point string with at least 3 points. Shapes and complex
        /// shapes pass without a planarity test, and other point strings must be planar with a
        /// tolerance of 0.0.
        /// </summary>
        LWIsNullReturnValue IsPlanarDelegate(
            Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            PointStringBase mstnElem = instanceData as PointStringBase;
            if ((null != mstnElem) && (3 <= mstnElem.PointCount) && (mstnElem.Is3d))
            {
                if (Element.ElementType.Shape == mstnElem.Type || 
                    Element.ElementType.ComplexShape == mstnElem.Type)
                {
                    return LWIsNullReturnValue.IsNotNull;
                }

                if (!mstnElem.IsPlanar(0.0))
                {
                    return LWIsNullReturnValue.IsNull;
                }
                return LWIsNullReturnValue.IsNotNull;
            }
            return LWIsNullReturnValue.IsNull;
        }

        // Common test, used for two elements
        LWIsNullReturnValue IsOpenLineStringDelegate(
            Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            // Used as the IsNull test for Area. Shapes, line strings and CurveElm elements report
            // non-null, and every other element reports null.
            PointStringBase mstnElem = instanceData as PointStringBase;
            if (null != mstnElem && Element.ElementType.Shape == mstnElem.Type)
            {
                return LWIsNullReturnValue.IsNotNull;
            }
            if (null != mstnElem)
            {
                if (Element.ElementType.LineString == mstnElem.Type ||
                    Element.ElementType.CurveElm == mstnElem.Type)
                {
                    return LWIsNullReturnValue.IsNotNull;
                }
            }
            return LWIsNullReturnValue.IsNull;
        }

        /// <summary>
        /// Measurement class for line strings and shapes, built once and cached in
        /// m_lineSegmentsClass. Its null-testing delegates are attached to the property types
        /// before the properties are added. Because null properties are not shown, each delegate
        /// decides whether its property appears for the current element.
        /// </summary>
        LightweightClass LineSegmentsClass
        {
            get
            {
                if (null == m_lineSegmentsClass)
                {
                    m_lineSegmentsClass = new LightweightClass("MstnLineSegments");
                    PropertyManager.SetElementReadOnlyDelegate(m_lineSegmentsClass);

                    // Virtual instance are set to never display nulls by default
                    ECPropertyPane.SetDontShowNullProperties(m_lineSegmentsClass);

                    PropertyCategory oldCategory = PropertyCategory.Element;
                    PropertyExtendedType defaultDouble = PropertyExtendedType.Double;

                    // The array's element count comes from the same delegate as Count, so the
                    // number of Segments entries always equals the displayed count.
                    LightweightArrayType segmentReadPropertiesList =
                        new LightweightArrayType(SegmentStruct, GetSegmentCountDelegate);

                    LightweightInt32Type measurementCountType = new LightweightInt32Type(
                        GetSegmentCountDelegate, null);

                    LightweightDoubleType measurementTotalLength = new LightweightDoubleType(
                        GetLineSegmentsTotalLengthDelegate, null);

                    LightweightDoubleType measurementArea = new LightweightDoubleType(
                        GetLineSegmentsDoubleDelegate, null);

                    // The only type here with a setter, which makes ZDepth the one editable
                    // measurement in this class.
                    LightweightDoubleType measurementWriteZDepth = new LightweightDoubleType(
                        GetLineSegmentsDoubleDelegate, SetLineSegmentsDoubleDelegate);

                    IsNullDelegate hasMoreThanOneSegment = 
                        new IsNullDelegate(HasMoreThanOneSegmentDelegate); 

                    IsNullDelegate totalLengthNull = 
                        new IsNullDelegate(TotalLengthNullDelegate);

                    IsNullDelegate isPlanar = 
                        new IsNullDelegate(IsPlanarDelegate);

                    IsNullDelegate isOpenLineString = 
                        new IsNullDelegate(IsOpenLineStringDelegate);

                    measurementCountType.IsNullDelegate = hasMoreThanOneSegment;
                    measurementTotalLength.IsNullDelegate = totalLengthNull;
                    measurementArea.IsNullDelegate = isOpenLineString;
                    measurementWriteZDepth.IsNullDelegate = isPlanar;
                    
                    AddProperty(
                        m_lineSegmentsClass,
                        "Count",
                        0,
                        SortPriority.PointCount,
                        oldCategory,
                        0,
                        true,
                        measurementCountType,
                        null);

                    IECProperty read_write_segments =
                        AddProperty(
                            m_lineSegmentsClass,
                            "Segments",
                            0,
                            SortPriority.Thickness,
                            oldCategory,
                            0,
                            false,
                            segmentReadPropertiesList,
                            false,
                            false,
                            null);

                    AddProperty(
                        m_lineSegmentsClass,
                        "TotalLength",
                        PropertyExtendedType.DistanceLong,
                        SortPriority.TotalLength,
                        oldCategory,
                        0,
                        true,
                        measurementTotalLength,
                        "Length");

                    IECProperty lpArea = 
                        AddProperty(
                            m_lineSegmentsClass,
                            "Area",
                            defaultDouble,
                            SortPriority.Area,
                            oldCategory,
                            PropertyIndex.Area,
                            true,
                            measurementArea,
                            "Area");

                    AddProperty(
                        m_lineSegmentsClass,
                        "ZDepth",
                        PropertyExtendedType.DistanceLong,
                        SortPriority.ZDepth,
                        oldCategory,
                        PropertyIndex.ZDepth,
                        false,
                        measurementWriteZDepth,
                        "Elevation");

                    
                    // Each segment entry in the array is treated on its own and is given an
                    // incremental integer extended type.
                    ECPropertyPane.SetMembersIndependent(read_write_segments);
                    ECPropertyPane.SetExtendedType(read_write_segments, PropertyExtendedType.IntegerIncremental);
                    
                    // hide NULL property
                    ECPropertyPane.HideProperty(lpArea, true, true);
                }
                return m_lineSegmentsClass;
            }
        }

        /// <summary>
        /// Adds three instances, each built over the same element: graphics header, line segments
        /// and locked. It always reports success.
        /// </summary>
        private PropertyStatus GetLinearElementProperties(ECInstanceList propertyList,
             Element mstnElement,
             PropertyCategory categoryMask)
        {
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(LineSegmentsClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));
            return PropertyStatus.Success;
        }
        #endregion

        #region Shape with closed complex properties
        //  Combined delegate, has its own switch statement
        private double GetMeasurementDelegate(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Element mstnElem = (Element)instanceData;

            double ret = 0.0;
            PropertyIndex index = (PropertyIndex)propertyData;

            if (index == PropertyIndex.Area)
            {
                switch (mstnElem.Type)
                {
                    case Element.ElementType.Ellipse:
                        Ellipse ellipse = (Ellipse)mstnElem;
                        // Ellipse area is computed as pi times the primary axis times the
                        // secondary axis. For example, axes of 2 and 3 give 6π, about 18.85 UORs
                        // squared, before conversion.
                        ret = Math.PI * ellipse.Primary * ellipse.Secondary;
                        break;
                    case Element.ElementType.Arc:
                        Arc arc = (Arc)mstnElem;
                        ret = arc.Area;
                        break;
                    case Element.ElementType.Shape:
                        Shape shape = (Shape)mstnElem;
                        ret = shape.Area;
                        break;
                    case Element.ElementType.ComplexShape:
                        ComplexShape complexShape = (ComplexShape)mstnElem;
                        ret = complexShape.Area;
                        break;
                    case Element.ElementType.BSplineCurve:
                        BSplineCurve bSplineCurve = (BSplineCurve)mstnElem;
                        ret = bSplineCurve.Area;
                        break;
                    case Element.ElementType.Cell:
                        Cell cell = (Cell)mstnElem;
                        ret = cell.Area;
                        break;
                    default:
                        break;
                }
                ret = PropertyManager.UORsSquaredToMetersSquared(ret, mstnElem.GetModelReference());
            }
            else if (index == PropertyIndex.Perimeter)
            {
                switch (mstnElem.Type)
                {
                    case Element.ElementType.Ellipse:
                        Ellipse ellipse = (Ellipse)mstnElem;
                        ret = ellipse.Length;
                        break;
                    case Element.ElementType.Shape:
                        Shape shape = (Shape)mstnElem;
                        ret = shape.Perimeter;
                        break;
                    case Element.ElementType.ComplexShape:
                        ComplexShape complexShape = (ComplexShape)mstnElem;
                        ret = complexShape.Perimeter;
                        break;
                    case Element.ElementType.BSplineCurve:
                        BSplineCurve bSplineCurve = (BSplineCurve)mstnElem;
                        ret = bSplineCurve.Length;
                        break;
                    case Element.ElementType.Cell:
                        Cell cell = (Cell)mstnElem;
                        ret = cell.Perimeter;
                        break;
                    default:
                        break;
                }
                // A perimeter is a length, so the linear conversion applies here, unlike the
                // squared conversion used for area.
                ret = PropertyManager.UORsToMeters(ret, mstnElem.GetModelReference());
            }
            return ret;
        }

        /// <summary>
        /// Get MeasurementType.
        /// </summary>
        /// <value>A LightweightType instance.</value>
        public LightweightDoubleType MeasurementType
        {
            get
            {
                if (m_measurementType == null)
                {
                    m_measurementType = new LightweightDoubleType(GetMeasurementDelegate, null);
                }
                return m_measurementType;
            }
        }

        /// <summary>
        /// Class for closed boundaries, built once and cached in m_closedBoundaryClass. It holds
        /// Fill, Area and Perimeter. Fill reuses ElementColorType under the Fill category with the
        /// FillColor index.
        /// </summary>
        LightweightClass ClosedBoundaryClass
        {
            get
            {
                if (null == m_closedBoundaryClass)
                {
                    m_closedBoundaryClass = new LightweightClass("MstnClosedBoundary");
                    PropertyManager.SetElementReadOnlyDelegate(m_closedBoundaryClass);

                    // Virtual instance are set to never display nulls by default
                    ECPropertyPane.SetDontShowNullProperties(m_closedBoundaryClass);

                    PropertyCategory oldCategory = PropertyCategory.Element;
                    PropertyCategory oldFillCategory = PropertyCategory.Fill;

                    PropertyExtendedType defaultCategory = PropertyExtendedType.Boolean;
                    PropertyExtendedType defaultDouble = PropertyExtendedType.Double;
                    PropertyExtendedType defaultDistance = PropertyExtendedType.DistanceLong;

                    AddProperty(
                        m_closedBoundaryClass,
                        "Fill",
                        defaultCategory,
                        SortPriority.FillColor,
                        oldFillCategory,
                        PropertyIndex.FillColor,
                        false,
                        ElementColorType,
                        null);

                    AddProperty(
                        m_closedBoundaryClass,
                        "Area",
                        defaultDouble,
                        SortPriority.Area,
                        oldCategory,
                        PropertyIndex.Area,
                        true,
                        MeasurementType,
                        "Area");

                    AddProperty(
                        m_closedBoundaryClass,
                        "Perimeter",
                        defaultDistance,
                        SortPriority.TotalLength,
                        oldCategory,
                        PropertyIndex.Perimeter,
                        true,
                        MeasurementType,
                        "Perimeter");
                }
                return m_closedBoundaryClass;
            }
        }
        #endregion

        #region Material Properties
        /// <summary>
        /// Joins palette and resource as "palette;resource", the same format that
        /// SetAttachedMaterialName splits. If either part is missing, it returns the localized
        /// ParensNone text.
        /// </summary>
        private string GetAttachedMaterialName(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Element mstnElem = instanceData as Element;
            string palette = null;
            string resource = null;
            if (null != mstnElem)
            {
                // GetMaterialInfo takes the resource first and the palette second, which is the
                // reverse of the joined display order.
                mstnElem.GetMaterialInfo(ref resource, ref palette);
                if (null != palette && null != resource)
                {
                    return palette + ";" + resource;
                }
            }
            return PropertyManager.GetLocalizedString("ParensNone");
        }

        /// <summary>
        /// Reads the assignment at arrayIndex and shows only its palette. It falls back to the
        /// localized ParensNone text when no palette is returned.
        /// </summary>
        private string GetAssignedMaterialName(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Element mstnElem = instanceData as Element;
            string palette = null;
            string resource = null;
            if (null != mstnElem)
            {
                mstnElem.GetMaterialAssignment(ref palette, ref resource, arrayIndex);
                if (null != palette)
                {
                    return palette;
                }
            }
            return PropertyManager.GetLocalizedString("ParensNone");
        }

        /// <summary>
        /// For the Brep face attachment at arrayIndex, appends a count to the palette name. A count
        /// of 1 uses the FaceCount2 format and any other count uses FacesCount.
        /// </summary>
        private string GetFaceAttachedMaterialName(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Brep mstnElem = instanceData as Brep;
            if (null != mstnElem)
            {
                string palette = mstnElem.GetFaceAttachment(arrayIndex);
                int count = mstnElem.GetFaceAttachmentCountAtIndex(arrayIndex);
                if (null != palette)
                {
                    return palette + String.Format((1 == count) ? PropertyManager.GetLocalizedString("FaceCount2") : PropertyManager.GetLocalizedString("FacesCount"), count);
                }
            }

            return PropertyManager.GetLocalizedString("ParensNone");
        }

        /// <summary>
        /// Returns at least 1 for a Brep, even with no attachments, so the array keeps one entry.
        /// Non-Brep data gives 0.
        /// </summary>
        private int GetFaceAttachmentsCount(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Brep mstnElem = instanceData as Brep;
            if (null != mstnElem)
            {
                int count = mstnElem.GetFaceAttachmentCount();
                if (0 == count)
                {
                    return 1;
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Same rule as the face count: an element with no assignments still reports 1 entry, and
        /// non-elements report 0.
        /// </summary>
        private int GetAssignmentsCount(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal)
        {
            Element mstnElem = instanceData as Element;
            if (null != mstnElem)
            {
                int count = mstnElem.GetAssignmentsCount();
                if (0 == count)
                {
                    return 1;
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Expects the "palette;resource" form produced by the getter. For example, "A;B" calls
        /// SetMaterial("B", "A"). Input that does not split into exactly two parts is ignored.
        /// </summary>
        private void SetAttachedMaterialName(Object instanceData,
            Object propertyData,
            int arrayIndex,
            IECPropertyValue propVal,
            String valueIn)
        {
            Element mstnElem = instanceData as Element;
            if (null != mstnElem)
            {
                string[] valsIn = valueIn.Split(';');
                if (2 == valsIn.Length)
                {
                    mstnElem.SetMaterial(valsIn[1], valsIn[0]);
                }
            }
        }

        /// <summary>
        /// Material class holding one AttachedMaterial string property, built once and cached in
        /// m_renderingMaterialClass.
        /// </summary>
        LightweightClass RenderingMaterialClass
        {
            get
            {
                if (null == m_renderingMaterialClass)
                {
                    PropertyCategory oldCategory = PropertyCategory.Material;
                    PropertyExtendedType defaultCategory = PropertyExtendedType.Material;
                    LightweightStringType lightweightMaterial = 
                        new LightweightStringType(GetAttachedMaterialName, 
                            SetAttachedMaterialName);
                    
                    m_renderingMaterialClass = new LightweightClass("MstnRenderingMaterial");

                    bool readOnly = false;
                    // When the feature aspect is not allowed, the property is added as read-only.
                    // Otherwise it is writable, and the element read-only delegate is attached to
                    // the class instead.
                    if (!FeatureAspects.IsAllowed(unchecked((AspectID)(-1801984692))))
                    {
                        readOnly = true;
                    }
                    else
                    {
                        PropertyManager.SetElementReadOnlyDelegate(m_renderingMaterialClass);
                    }
                    
                    AddProperty(
                        m_renderingMaterialClass,
                        "AttachedMaterial",
                        defaultCategory,
                        SortPriority.ZDepth,
                        oldCategory,
                        0,
                        readOnly,
                        lightweightMaterial,
                        null);
                }
                return m_renderingMaterialClass;
            }
        }
        #endregion
    }
}
