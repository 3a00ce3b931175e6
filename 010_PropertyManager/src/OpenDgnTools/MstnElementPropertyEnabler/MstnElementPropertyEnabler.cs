/*
 * Exposes element data to the property pane for OLE, note and section-clip elements, and reads and
 * edits the endpoints, deltas, lengths and angles of segments in point-string elements. Lazily
 * built lightweight classes bind each property name to a shared getter/setter delegate pair. The
 * public Get*Properties methods wrap an element in instances of those classes and append them to
 * the caller's list. When the pane reads or writes a value, the element arrives as instanceData
 * and a PropertyIndex as propertyData. Distances are converted between UORs and meters through the
 * element's model reference, and segment edits go through SetPointCheckClosed so that shapes stay
 * closed.
 */
using System;
using System.Windows.Forms;

using Bentley.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

using Bentley.ECObjects.Lightweight;
using Bentley.Geometry;

using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;

namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        /// <summary>
        /// Builds the section-clip property class on first use and caches it in m_sectionClipClass,
        /// so every later call returns the same definition.
        /// </summary>
        LightweightClass SectionClipClass
            {
            get
                {
                // The whole definition is built only while the cached field is null, so the setup
                // below runs once per enabler instance.
                if (null == m_sectionClipClass)
                    {
                    m_sectionClipClass = new LightweightClass ("SectionClipProperties");
                    PropertyManager.SetElementReadOnlyDelegate (m_sectionClipClass);
                    ECPropertyPane.SetDontShowNullProperties (m_sectionClipClass);

                    // A single boolean value type backs all six crop flags and PreserveUp; the
                    // PropertyIndex passed with each property is what tells them apart.
                    LightweightBooleanType.ValueDelegate     getBool     = new LightweightBooleanType.ValueDelegate (GetSectionClipBooleanDelegate);
                    LightweightBooleanType.SetDelegate       setBool     = new LightweightBooleanType.SetDelegate (SetSectionClipBooleanDelegate);
                    LightweightBooleanType                   valueBool   = new LightweightBooleanType (getBool, setBool);

                    PropertyCategory                         category    = ECPropertyPane.PropertyCategory.Geometry;
                    string                                   onString    = PropertyManager.GetLocalizedString("On");
                    string                                   offString   = PropertyManager.GetLocalizedString("Off");

                    // Each crop flag is shown with the localized On/Off strings rather than a
                    // plain true/false.
                    AddProperty (m_sectionClipClass, "LeftCrop"     , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.LeftCrop      , category, PropertyIndex.LeftCrop, false, valueBool, onString, offString);
                    AddProperty (m_sectionClipClass, "RightCrop"    , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.RightCrop     , category, PropertyIndex.RightCrop, false, valueBool, onString, offString);

                    AddProperty (m_sectionClipClass, "FrontCrop"    , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.FrontCrop     , category, PropertyIndex.FrontCrop, false, valueBool, onString, offString);
                    AddProperty (m_sectionClipClass, "BackCrop"     , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.BackCrop      , category, PropertyIndex.BackCrop, false, valueBool, onString, offString);

                    AddProperty (m_sectionClipClass, "TopCrop"      , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.TopCrop       , category, PropertyIndex.TopCrop, false, valueBool, onString, offString);
                    AddProperty (m_sectionClipClass, "BottomCrop"   , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.BottomCrop    , category, PropertyIndex.BottomCrop, false, valueBool, onString, offString);

                    AddProperty (m_sectionClipClass, "PreserveUp"   , ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.MeshFaceData  , category, PropertyIndex.PreserveUp, false, valueBool, onString, offString);

                    // Widths, depths and heights share one double delegate pair, and the origin
                    // uses a separate point pair; all of them sit in the Geometry category.
                    LightweightDoubleType.ValueDelegate     getDouble   = new LightweightDoubleType.ValueDelegate (GetSectionClipDoubleDelegate);
                    LightweightDoubleType.SetDelegate       setDouble   = new LightweightDoubleType.SetDelegate (SetSectionClipDoubleDelegate);
                    LightweightDoubleType                   valueDouble = new LightweightDoubleType (getDouble, setDouble);

                    PropertyExtendedType distanceType   = ECPropertyPane.PropertyExtendedType.Distance;
                    PropertyExtendedType pointType      = ECPropertyPane.PropertyExtendedType.Point;

                    LightweightDPoint3dType.ValueDelegate     getPoint    = new LightweightDPoint3dType.ValueDelegate (GetSectionClipPointDelegate);
                    LightweightDPoint3dType.SetDelegate       setPoint    = new LightweightDPoint3dType.SetDelegate (SetSectionClipPointDelegate);
                    LightweightDPoint3dType                   valuePoint  = new LightweightDPoint3dType (getPoint, setPoint);

                    // ClipOrigin is a point property, while the five extents after it use the
                    // Distance extended type.
                    AddProperty (m_sectionClipClass, "ClipOrigin"    , pointType   , SortPriority.ClipOrigin       , category, PropertyIndex.ClipOrigin, false, valuePoint);
                    AddProperty (m_sectionClipClass, "ClipWidth"     , distanceType, SortPriority.ClipWidth        , category, PropertyIndex.ClipWidth, false, valueDouble);
                    AddProperty (m_sectionClipClass, "FrontDepth"    , distanceType, SortPriority.FrontDepth       , category, PropertyIndex.FrontDepth, false, valueDouble);
                    AddProperty (m_sectionClipClass, "BackDepth"     , distanceType, SortPriority.BackDepth        , category, PropertyIndex.BackDepth, false, valueDouble);
                    AddProperty (m_sectionClipClass, "TopHeight"     , distanceType, SortPriority.TopHeight        , category, PropertyIndex.TopHeight, false, valueDouble);
                    AddProperty (m_sectionClipClass, "BottomHeight"  , distanceType, SortPriority.BottomHeight     , category, PropertyIndex.BottomHeight, false, valueDouble);
                    }
                return m_sectionClipClass;
                }
            }

    /// <summary>
    /// Getter for the OLE double properties, selected by the PropertyIndex in propertyData. Scale
    /// factors are returned unitless, and sizes are converted from UORs to meters using the
    /// element's model reference.
    /// </summary>
    double GetOleDoubleDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue	        propVal
    )
        {
        OleElement        oleElement        = instanceData as OleElement;
        PropertyIndex     enabler           = (PropertyIndex) propertyData;
        // Both vectors start at zero and are filled by reference from the element before the
        // switch reads them.
        DPoint3d          scale = new DPoint3d (0.0, 0.0, 0.0), size = new DPoint3d (0.0, 0.0, 0.0);

	    if (oleElement != null)
            {
            oleElement.GetScale (ref scale);
            oleElement.GetSize (ref size);

            switch (enabler)
                {
                case PropertyIndex.ScaleX:
                    {
                    return scale.x;
                    }
                case PropertyIndex.ScaleY:
                    {
                    return scale.y;
                    }
                case PropertyIndex.OleSizeX:
                    {
                    // Size is stored in UORs, so it must be converted before the pane shows it as
                    // a distance.
                    return PropertyManager.UORsToMeters (size.x, oleElement.GetModelReference());
                    }
                case PropertyIndex.OleSizeY:
                    {
                    return PropertyManager.UORsToMeters (size.y, oleElement.GetModelReference());
                    }
                }
            }
	    // Also reached when instanceData is not an OleElement or the index matches none of the
	    // four cases.
	    return 0.0;
        }

    /// <summary>
    /// Setter for the OLE scale properties. It writes the new factor and, when the aspect ratio is
    /// locked, scales the other axis by the same factor. For example, scale (2, 4) with ScaleX set
    /// to 3 gives a ratio of 1.5 and a result of (3, 6).
    /// </summary>
    void SetOleDoubleDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue            propVal,
    double                      value
    )
        {
        OleElement        oleElement        = instanceData as OleElement;
        PropertyIndex     enabler           = (PropertyIndex) propertyData;
        DPoint3d          scale             = new DPoint3d (0.0, 0.0, 0.0);

	    // Zero and negative scales are rejected outright, so the element is left untouched.
	    if (value <= 0.0)
		    {
		    return;
		    }
        if (oleElement == null)
	        {
            return;
	        }

        double    ratio;

        oleElement.GetScale (ref scale);

        // Only ScaleX and ScaleY are written here; any other index, including the two size
        // properties, returns before SetScale.
        switch (enabler)
            {
            case PropertyIndex.ScaleX:
                {
                // The ratio is taken against the old value before it is overwritten, because the
                // locked-aspect branch needs the relative change.
                ratio = value / scale.x;

                scale.x = value;

                if (oleElement.IsAspectRatioLocked)
                    {
                    scale.y  *=  ratio;
                    }

                break;
                }

            case PropertyIndex.ScaleY:
                {
                ratio = value / scale.y;
                scale.y = value;

                if (oleElement.IsAspectRatioLocked)
                    {
                    scale.x *= ratio;
                    }

                break;
                }

            default:
                {
                return;
                }
            }

        // The element is updated in a single SetScale call after both axes have been adjusted.
        oleElement.SetScale (ref scale);
        }

    /// <summary>
    /// Returns the rotation mode as its integer value, matching the 0/1/2 codes listed for the
    /// RotationMode enum property.
    /// </summary>
    int GetOleIntDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue            propVal
    )
        {
        OleElement        oleElement        = (OleElement) instanceData;
        OleElement.OleViewRotationMode  rotmode;

        rotmode = oleElement.RotationMode;

        return (int)rotmode;
        }
    /// <summary>
    /// Casts the integer chosen in the pane straight back to OleViewRotationMode and assigns it to
    /// the element.
    /// </summary>
    void SetOleIntDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue            propVal,
    int                         value
    )
        {
        OleElement                          oleElement        = (OleElement) instanceData;
        OleElement.OleViewRotationMode      rotMode;
        rotMode = (OleElement.OleViewRotationMode)value;

        oleElement.RotationMode = rotMode;
        }
    
    /// <summary>
    /// Getter for the OLE Yes/No properties; it branches on the PropertyIndex to read either
    /// transparency or the aspect-ratio lock.
    /// </summary>
    bool GetOleBooleanDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue            propVal
    )
        {
        PropertyIndex           enabler     = (PropertyIndex) propertyData;
        OleElement              oleElement  = (OleElement) instanceData;

        switch (enabler)
            {
            case PropertyIndex.OleTransparent:
                {
                return oleElement.IsTransparent;
                }
            case PropertyIndex.OleLockedAspectRatio:
                {     
                return oleElement.IsAspectRatioLocked;
                }
            }
        // Returns false for any index other than the two handled above.
        return false;
        }

    
    /// <summary>
    /// Setter paired with GetOleBooleanDelegate; an index it does not recognize writes nothing.
    /// </summary>
    void SetOleBooleanDelegate
    (
    object                      instanceData,
    object                      propertyData,
    int                         arrayIndex,
    IECPropertyValue            propVal,
    bool                        value
    )
        {
        PropertyIndex           enabler     = (PropertyIndex) propertyData;
        OleElement              oleElement  = (OleElement) instanceData;

        switch (enabler)
            {
            case PropertyIndex.OleTransparent:
                {
                oleElement.IsTransparent                = value;
                break;
                }

            case PropertyIndex.OleLockedAspectRatio:
                {       
                oleElement.IsAspectRatioLocked          = value;
                break;
                }
            }
        }
    
    /// <summary>
    /// Returns NoProperties for anything that is not an OleElement. Otherwise it appends three
    /// instances bound to the same element: graphics header, OLE-specific and rotation.
    /// </summary>
    public PropertyStatus GetOleElementProperties (ECInstanceList propertyListOut, Element mstnElement, PropertyCategory categoryMask)
        {
        OleElement oleElm = mstnElement as OleElement;

        if (null == oleElm)
            {
            return PropertyStatus.NoProperties;
            }

        // The order of the Add calls sets the order of the instances in the output list.
        propertyListOut.Add (GraphicsHeaderClass.CreateInstance (oleElm));
        propertyListOut.Add (OleElementClass.CreateInstance (oleElm));
        propertyListOut.Add (HasRotationClass.CreateInstance (oleElm));

        return PropertyStatus.Success;
        }

    /// <summary>
    /// Lazily builds and caches the OLE property class, wiring boolean, integer and double delegate
    /// pairs to their property names.
    /// </summary>
    LightweightClass OleElementClass
        {
        get
            {
            // Setup runs only while m_oleElementClass is null, so the delegates are created once
            // and reused by every instance.
            if (null == m_oleElementClass)
                {
                PropertyCategory      generalCategory = ECPropertyPane.PropertyCategory.General;
                PropertyCategory      geomCategory    = ECPropertyPane.PropertyCategory.Geometry;
                PropertyExtendedType  valueDouble    = ECPropertyPane.PropertyExtendedType.DoubleValue;
                PropertyExtendedType  distanceType   = ECPropertyPane.PropertyExtendedType.Distance;

                LightweightBooleanType.ValueDelegate getBoolean = new LightweightBooleanType.ValueDelegate (GetOleBooleanDelegate);
                LightweightBooleanType.SetDelegate setBoolean = new LightweightBooleanType.SetDelegate (SetOleBooleanDelegate);
                LightweightBooleanType valueBoolean = new LightweightBooleanType (getBoolean, setBoolean);
            
                LightweightInt32Type.ValueDelegate getInteger = new LightweightInt32Type.ValueDelegate (GetOleIntDelegate);
                LightweightInt32Type.SetDelegate setInteger = new LightweightInt32Type.SetDelegate (SetOleIntDelegate);
                LightweightInt32Type valRotMode = new LightweightInt32Type (getInteger, setInteger);

                LightweightDoubleType.ValueDelegate      getDouble       = new LightweightDoubleType.ValueDelegate (GetOleDoubleDelegate);
                LightweightDoubleType.SetDelegate        setDouble       = new LightweightDoubleType.SetDelegate (SetOleDoubleDelegate);
                LightweightDoubleType                    valDouble       = new LightweightDoubleType (getDouble, setDouble);

                m_oleElementClass = new LightweightClass ("OleElementProperties");

                AddYNProperty (m_oleElementClass, "Transparent", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.OleTransparent , generalCategory, PropertyIndex.OleTransparent, false, valueBoolean);

                // These codes line up by position with the three localized names below, so code 0
                // shows the first string, and so on.
                int[] intValues = {0, 1, 2};

                string[] strValues =
                    {
                    PropertyManager.GetLocalizedString("OleViewIndependent"),
                    PropertyManager.GetLocalizedString("OleViewDependent"),
                    PropertyManager.GetLocalizedString("OleViewAutoCAD")
                    };

                // The returned property is kept so that SetRequiresReload can be applied to it
                // once the class is complete.
                LightweightProperty rotPropEnum = AddProperty (m_oleElementClass, "RotationMode", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.OleRotationMode , generalCategory, PropertyIndex.OleRotationMode, false, valRotMode, strValues, intValues);

                AddYNProperty (m_oleElementClass, "LockedAspectRatio", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.ProfileCount , geomCategory, PropertyIndex.OleLockedAspectRatio, false, valueBoolean);

                // Both scale properties share one double delegate pair and are told apart by
                // ScaleX or ScaleY.
                AddProperty (m_oleElementClass, "ScaleX"  , valueDouble, SortPriority.ElementDescr, geomCategory, PropertyIndex.ScaleX, false, valDouble);
                AddProperty (m_oleElementClass, "ScaleY"  , valueDouble, SortPriority.Level       , geomCategory, PropertyIndex.ScaleY, false, valDouble);

                // The size properties pass true where the scale properties pass false, and
                // SetOleDoubleDelegate has no case for them, so a write to them leaves the element
                // unchanged.
                AddProperty (m_oleElementClass, "SizeX"   , distanceType, SortPriority.Color      , geomCategory, PropertyIndex.OleSizeX, true, valDouble);
                AddProperty (m_oleElementClass, "SizeY"   , distanceType, SortPriority.Style      , geomCategory, PropertyIndex.OleSizeY, true, valDouble);

                // The element read-only delegate is attached after all properties have been added
                // to the class.
                PropertyManager.SetElementReadOnlyDelegate (m_oleElementClass);
                ECPropertyPane.SetRequiresReload (rotPropEnum);
                }

            return m_oleElementClass;
            }
        }

    
        
    /// <summary>
    /// Returns NoProperties unless the element is a Note; otherwise it appends a graphics-header
    /// instance and a note instance, both bound to that element.
    /// </summary>
    public PropertyStatus GetNoteProperties (ECInstanceList propertyListOut, Element mstnElement, PropertyCategory categoryMask)
        {
        Note noteElm = mstnElement as Note;

        if (null == noteElm)
            {
            return PropertyStatus.NoProperties;
            }

        propertyListOut.Add (GraphicsHeaderClass.CreateInstance (noteElm));
        propertyListOut.Add (NoteClass.CreateInstance (noteElm));

        return PropertyStatus.Success;
        }

    /// <summary>
    /// Same pattern for SectionClip elements: a header instance followed by the section-clip
    /// instance from the lazily built class.
    /// </summary>
    public PropertyStatus GetSectionClipProperties (ECInstanceList propertyListOut, Element mstnElement, PropertyCategory categoryMask)
        {
        SectionClip clip = mstnElement as SectionClip;

        if (null == clip)
            {
            return PropertyStatus.NoProperties;
            }

        propertyListOut.Add (GraphicsHeaderClass.CreateInstance (clip));
        propertyListOut.Add (SectionClipClass.CreateInstance (clip));

        return PropertyStatus.Success;
        }

    /// <summary>
    /// Returns a segment endpoint in meters, or for Delta, the offset from the previous vertex.
    /// arrayIndex selects the segment; Start reads its first vertex and any other index reads the
    /// next one.
    /// </summary>
    private void GetSegmentPointDelegate (out Geometry.DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
        PointStringBase pointStringBase;

        if (null != (pointStringBase = instanceData as PointStringBase))
            {
            int     pointNum;

            // A Line has a single segment, so its point index is always 0 and arrayIndex is
            // ignored.
            if (Element.ElementType.Line == pointStringBase.Type)
                {
                pointNum = 0;
                }
            else
                {
                pointNum = arrayIndex;
                }

            // Any index other than Start refers to the far end of segment arrayIndex. For example,
            // segment 2 reads point 3.
            if (PropertyIndex.Start != (PropertyIndex) propertyData)
                pointNum++;

            point = pointStringBase.get_Point (pointNum);

            // A disconnect marker is passed back raw, without unit conversion or delta math, so
            // the pane can recognize it.
            if (!PropertyManager.IsDisconnect (point.x))
                {
                PropertyManager.UORsToMeters (ref point, pointStringBase.GetModelReference());

                // Delta is the endpoint minus the vertex before it, with both in meters. With
                // points (1,1,0) and (4,5,0) it yields (3,4,0).
                if (PropertyIndex.Delta == (PropertyIndex) propertyData)
                    {
                    DPoint3d    previousPoint = pointStringBase.get_Point (pointNum - 1);

                    PropertyManager.UORsToMeters (ref previousPoint, pointStringBase.GetModelReference());
                
                    point.x -= previousPoint.x;
                    point.y -= previousPoint.y;
                    point.z -= previousPoint.z;
                    }
                }
            }
        else
            {
            // A non point-string input gets a zero point, because the out parameter has to be
            // assigned.
            point = new DPoint3d (0.0, 0.0, 0.0);
            }
        }

    /// <summary>
    /// Writes one vertex and keeps a Shape closed. Setting the first vertex also overwrites the
    /// last one, and setting the last also overwrites the first, so the two stay identical.
    /// </summary>
    private void SetPointCheckClosed (PointStringBase pointStringBase, int pointNum, ref DPoint3d point)
        {
        pointStringBase.set_Point (pointNum, point);

        if (Element.ElementType.Shape == pointStringBase.Type)
            {
            if (0 == pointNum)
                {
                pointStringBase.set_Point (pointStringBase.PointCount - 1, point);
                }
            else if (pointStringBase.PointCount - 1 == pointNum)
                {
                pointStringBase.set_Point (0, point);
                }
            }
        }        

    /// <summary>
    /// Setter for segment endpoints. It picks the point index the same way as the getter, converts
    /// the incoming meters to UORs and writes through SetPointCheckClosed.
    /// </summary>
    private void SetSegmentPointDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref Geometry.DPoint3d point)
        {
        PointStringBase pointStringBase;

        if (null != (pointStringBase = instanceData as PointStringBase))
            {
            int     pointNum;

            if (Element.ElementType.Line == pointStringBase.Type)
                {
                pointNum = 0;
                }
            else
                {
                pointNum = arrayIndex;
                }

            // Any index other than Start moves the far end of segment arrayIndex, matching how the
            // getter picks the point.
            if (PropertyIndex.Start != (PropertyIndex) propertyData)
                pointNum++;

            // The point is converted in place, so the caller's ref value holds UORs after this
            // call.
            PropertyManager.MetersToUORs (ref point, pointStringBase.GetModelReference());
            SetPointCheckClosed (pointStringBase, pointNum, ref point);
            }
        else
            {
            point = new DPoint3d (0.0, 0.0, 0.0);
            }
        }

    /// <summary>
    /// Computes per-segment values from points arrayIndex and arrayIndex+1. Length and the deltas
    /// are converted to meters, while Direction and ElevationAngle come back in radians without
    /// conversion.
    /// </summary>
    private double GetSegmentDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
        PointStringBase pointStringBase;

        if (null != (pointStringBase = instanceData as PointStringBase))
            {
            int     pointNum;

            if (Element.ElementType.Line == pointStringBase.Type)
                {
                pointNum = 0;
                }
            else
                {
                pointNum = arrayIndex;
                }

            // Segment n runs from vertex n to vertex n+1; a Line always uses its only segment, 0.
            DPoint3d     point0 = pointStringBase.get_Point (pointNum);
            DPoint3d     point1 = pointStringBase.get_Point (pointNum+1);

            // If either end is a disconnect marker, the segment has no measurable geometry, so the
            // disconnect sentinel is returned instead of a number.
            if (PropertyManager.IsDisconnect (point0.x) || PropertyManager.IsDisconnect (point1.x))
                {
                return PropertyManager.DisconnectValue;
                }

            switch ((PropertyIndex) propertyData)
                {
                case PropertyIndex.Length:
                    {
                    return  PropertyManager.UORsToMeters (point0.Distance (ref point1), pointStringBase.GetModelReference());
                    }

                case PropertyIndex.DeltaX:
                    {
                    return  PropertyManager.UORsToMeters (point1.x - point0.x, pointStringBase.GetModelReference());
                    }

                case PropertyIndex.DeltaY:
                    {
                    return  PropertyManager.UORsToMeters (point1.y - point0.y, pointStringBase.GetModelReference());
                    }

                case PropertyIndex.DeltaZ:
                    {
                    return  PropertyManager.UORsToMeters (point1.z - point0.z, pointStringBase.GetModelReference());
                    }

                // Direction is the angle of the point0-to-point1 vector projected onto the XY
                // plane.
                case PropertyIndex.Direction:
                    {
                    DVector3d   vector = new DVector3d (ref point0, ref point1);
                    Geometry.Angle angle = vector.AngleXY;

                    return  angle.Radians;
                    }

                // Elevation is the angle the segment vector makes with the XY plane, measured
                // toward Z.
                case PropertyIndex.ElevationAngle:
                    {
                    DVector3d   vector = new DVector3d (ref point0, ref point1);

                    return  vector.AngleXYPlaneTowardsZ.Radians;
                    }
                }
            }

        // Reached for non point-string input and for any index the switch does not handle.
        return 0.0;
        }

    /// <summary>
    /// Finds a usable direction for a segment whose ends coincide. It walks backward from the start
    /// and forward from the end until it reaches points that differ from them, then uses the chord
    /// between the points it found. If every point coincides, it falls back to the unit X vector.
    /// </summary>
    private DVector3d GetChordSubtendingDegenerateSegment (PointStringBase pointStringBase, int segmentNum, double coincidenceRelativeTolerance)
        {
        DPoint3d p0 = pointStringBase.get_Point (segmentNum);
        DPoint3d p1 = pointStringBase.get_Point (segmentNum + 1);
        DPoint3d pl0 = p0;
        DPoint3d pl1 = p1;
        DVector3d v = new DVector3d (1.0, 0.0);

        // Coincidence is tested relative to the element's size: the relative tolerance is
        // multiplied by the longest edge of its range.
        double tol = coincidenceRelativeTolerance * pointStringBase.Range.MaxAbsEdgeLength();

        bool isClosedType = (Element.ElementType.Shape == pointStringBase.Type);

        // nSeg is both the segment count and the cap on loop steps, so a walk can never visit more
        // than every vertex once.
        int nSeg = pointStringBase.PointCount - 1;

        // pl0 starts equal to p0, so the loop always enters and first reads the vertex before the
        // segment start.
        int segIndex = segmentNum;
        for ( int i = 1; p0.IsEqual (ref pl0, tol) && i < nSeg; i++ )
            {
            segIndex--;
            if (segIndex < 0)
                {
                if (!isClosedType)
                    {
                    break;
                    }

                // A closed shape wraps to its last real segment. Its final point duplicates point
                // 0, so index nSeg-1 is the vertex just before the start.
                segIndex = nSeg - 1;
                }

            pl0 = pointStringBase.get_Point (segIndex);
            }

        // This forward walk mirrors the one above, moving from the segment end until a point
        // differs from p1.
        segIndex = segmentNum;
        for ( int i = 1; p1.IsEqual (ref pl1, tol) && i < nSeg; i++ )
            {
            segIndex++;
            if (segIndex >= nSeg)
                {
                if (!isClosedType)
                    {
                    break;
                    }

                // On a closed shape the walk wraps to segment 0, and its end point, index 1, is
                // read next.
                segIndex = 0;
                }

            pl1 = pointStringBase.get_Point (segIndex + 1);
            }

        // If both walks reached the same point, no chord exists across the segment. Only when that
        // point still differs from p0 is a direction taken from it to p1; otherwise the X-axis
        // default is kept.
        if (pl0.IsEqual (ref pl1, tol))
            {
            if (!pl0.IsEqual (ref p0, tol))
                {
                v.NormalizedDifferenceOf (ref pl0, ref p1);
                }
            }
        else
            {
            // In the normal case the direction is the normalized chord between the two
            // non-coincident points found on either side.
            v.NormalizedDifferenceOf (ref pl1, ref pl0);
            }

        return v;
        }


    /// <summary>
    /// Setter for segment length and deltas. Each change keeps the segment's midpoint fixed and
    /// moves both endpoints symmetrically. Shapes stay closed because every write goes through
    /// SetPointCheckClosed.
    /// </summary>
    private void SetSegmentDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
        PointStringBase pointStringBase;

        if (null != (pointStringBase = instanceData as PointStringBase))
            {
            int     pointNum;

            if (Element.ElementType.Line == pointStringBase.Type)
                {
                pointNum = 0;
                }
            else
                {
                pointNum = arrayIndex;
                }

            // Both endpoints are read in UORs before any change, so the midpoint and current
            // length come from the unmodified segment.
            DPoint3d     point0 = pointStringBase.get_Point (pointNum);
            DPoint3d     point1 = pointStringBase.get_Point (pointNum+1);

            // Angles are not converted to UORs.
            if (PropertyIndex.Direction != (PropertyIndex) propertyData && PropertyIndex.ElevationAngle != (PropertyIndex) propertyData)
                value = PropertyManager.MetersToUORs (value, pointStringBase.GetModelReference());

            switch ((PropertyIndex) propertyData)
                {
                // Length scales the segment about its midpoint. For example, (0,0,0)-(10,0,0) set
                // to 4 has its center at 5 and a ratio of 0.4, which gives endpoints 3 and 7.
                case PropertyIndex.Length:
                    {
                    // This isn't simply done with dot product because of Line_Strings.
                    Geometry.DPoint3d   centerPoint = new DPoint3d (0.0, 0.0, 0.0);
                    Geometry.DPoint3d   newPoint0 = new DPoint3d (point0.x, point0.y, point0.z);
                    Geometry.DPoint3d   newPoint1 = new DPoint3d (point1.x, point1.y, point1.z);

                    double    curLength = point0.Distance (ref point1);

                    // The midpoint stays fixed in both branches below.
                    centerPoint.Interpolate (ref point0, 0.5, ref point1);

                    // allow a really tiny bit of length change on a very short/degenerate segment
                    double tol = 0.00001;
                    // A segment is treated as degenerate when it is no longer than 1e-5 times the
                    // range diagonal. Dividing by a near-zero length would make the ratio
                    // meaningless, so that path is avoided.
                    if ( curLength <= tol * pointStringBase.Range.DiagonalVector.Magnitude )
                        {
                        // A degenerate segment has no direction of its own, so one is taken from
                        // its neighbours via the chord helper.
                        DVector3d degenDir = GetChordSubtendingDegenerateSegment (pointStringBase, pointNum, tol);
      
                        double halflength = value / 2.0;
       
                        newPoint0.SumOf (ref centerPoint, ref degenDir, -halflength);
                        newPoint1.SumOf (ref centerPoint, ref degenDir,  halflength);
                        }
                    else  // deal directly with the current orientation
                        {
                        // Interpolating from the center toward each old endpoint by this ratio
                        // gives each half a length of value/2.
                        double    ratio = value / curLength;

                        newPoint0.Interpolate (ref centerPoint, ratio, ref point0);
                        newPoint1.Interpolate (ref centerPoint, ratio, ref point1);
                        }

                    // Both ends are written through the closure check, so editing the first or
                    // last segment of a shape also moves its duplicated closing point.
                    SetPointCheckClosed (pointStringBase, pointNum, ref newPoint0);
                    SetPointCheckClosed (pointStringBase, pointNum + 1, ref newPoint1);
                    break;
                    }

                // DeltaX sets the signed difference of x while keeping the x midpoint. For
                // example, x values 2 and 8 set to 10 give an average of 5 and new values 0 and
                // 10.
                case PropertyIndex.DeltaX:
                    {
                    double  avg = (point0.x + point1.x) / 2.0;

                    point0.x = avg - (value / 2.0);
                    point1.x = avg + (value / 2.0);

                    // Only x changes here; y and z keep the values read above.
                    SetPointCheckClosed (pointStringBase, pointNum, ref point0);
                    SetPointCheckClosed (pointStringBase, pointNum + 1, ref point1);
                    break;
                    }

                // DeltaY follows the same midpoint rule on the y coordinate.
                case PropertyIndex.DeltaY:
                    {
                    double avg = (point0.y + point1.y) / 2.0;

                    point0.y = avg - (value / 2.0);
                    point1.y = avg + (value / 2.0);

                    SetPointCheckClosed (pointStringBase, pointNum, ref point0);
                    SetPointCheckClosed (pointStringBase, pointNum + 1, ref point1);
                    break;
                    }

                // DeltaZ follows the same midpoint rule on the z coordinate.
                case PropertyIndex.DeltaZ:
                    {
                    double avg = (point0.z + point1.z) / 2.0;

                    point0.z = avg - (value / 2.0);
                    point1.z = avg + (value / 2.0);

                    SetPointCheckClosed (pointStringBase, pointNum, ref point0);
                    SetPointCheckClosed (pointStringBase, pointNum + 1, ref point1);
                    break;
                    }
                }
            }
        }
    }
}
