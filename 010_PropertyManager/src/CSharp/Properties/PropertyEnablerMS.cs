/*
 * Exposes material projection settings and material names of an element as lazily built
 * lightweight property classes, and supplies one shared double-valued getter/setter pair for arc,
 * ellipse, cone and view parameters. Each projection getter reads the element's full projection
 * record through GetMaterialProjectionInfo and passes on one part of it. Each projection setter
 * rereads that record, replaces one part and writes all of it back through
 * SetMaterialProjectionInfo. Each property class is built on first access and cached in a member
 * field, so its delegates and read-only registration are set up only once. The double-valued pair
 * chooses a value by element type and by the PropertyIndex passed as property data, converting
 * lengths between UORs and meters.
 */
using System;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using Bentley.Windowing;
using Bentley.Geometry;
using Bentley.PowerPlatform;
using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;

namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region Material related

        #region Material Projection

        /// <summary>
        /// Getter for the projection origin. The projection type, size, matrix, mapping and units
        /// come back into locals and are dropped. Only the origin reaches the caller.
        /// </summary>
        void GetMaterialProjectionOriginDelegate(out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            // Data that is not an Element reports the origin as (0,0,0) instead of failing.
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d size = new DPoint3d ();
                point = new DPoint3d (0, 0, 0);
                // Any nonzero status counts as a failed read, and the reported origin falls back
                // to (0,0,0).
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref point, ref size, ref matrix, ref projectionMappingType, ref units))
                    point = new DPoint3d (0, 0, 0);
                }
            else
                point = new DPoint3d (0, 0, 0);
            }

        /// <summary>
        /// Setter for the projection origin. It reads the current record first so that the type,
        /// size, matrix, mapping and units are written back as they were, and only the origin
        /// changes. Data that is not an Element is ignored.
        /// </summary>
        void SetMaterialProjectionOriginDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d size = new DPoint3d (), origin = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    valueIn = DPoint3d.Zero;

                // The origin read above is not used; valueIn is written in its place.
                elem.SetMaterialProjectionInfo (projectionType, ref valueIn, ref size, ref matrix, projectionMappingType, units);
                }
            }

        /// <summary>
        /// Built on first access and cached in m_materialProjectionOriginClass, so later calls
        /// return the same class with its delegates already attached.
        /// </summary>
        LightweightClass MaterialProjectionOriginClass
            {
            get
                {
                if (null == m_materialProjectionOriginClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    PropertyExtendedType et = PropertyExtendedType.LWPointer;

                    m_materialProjectionOriginClass = new LightweightClass ("MaterialProjectionOriginClass");

                    // When the ReadOnly aspect is not allowed, the property is fixed as read-only.
                    // Otherwise the element read-only delegate is registered on the class, so the
                    // read-only state is decided per element.
                    bool readOnly = false;
                    if (!FeatureAspects.IsAllowed (AspectID.ReadOnly))
                        readOnly = true;
                    else
                        PropertyManager.SetElementReadOnlyDelegate (m_materialProjectionOriginClass);

                    // Binds the getter and setter so that reads and edits in the pane go straight
                    // to the element's projection record.
                    LightweightDPoint3dType vt = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate(GetMaterialProjectionOriginDelegate), new LightweightDPoint3dType.SetDelegate (SetMaterialProjectionOriginDelegate));
                    
                    // Shown as "Offset" in the Material category, with the LWPointer extended type
                    // and ordered by SortPriority.MeshFaceSize.
                    AddProperty (m_materialProjectionOriginClass, "Offset", et, SortPriority.MeshFaceSize, pcat, 0, readOnly, vt, null);
                    }

                return m_materialProjectionOriginClass;
                }
            }

        /// <summary>
        /// Getter for the projection size. It follows the origin getter: the full record is read,
        /// and only the size is passed on. Zero is reported for data that is not an Element or when
        /// the read fails.
        /// </summary>
        void GetMaterialProjectionSizeDelegate(out DPoint3d size, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d ();
                size = DPoint3d.Zero;
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    size = DPoint3d.Zero;
                }
            else
                size = DPoint3d.Zero;
            }

        /// <summary>
        /// Setter for the projection size. The current record is reread so that the origin, type,
        /// matrix, mapping and units are kept, and only the size changes.
        /// </summary>
        void SetMaterialProjectionSizeDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d (), size = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    valueIn = DPoint3d.Zero;

                // The origin read above goes back unchanged, and valueIn takes the place of the
                // size.
                elem.SetMaterialProjectionInfo (projectionType, ref origin, ref valueIn, ref matrix, projectionMappingType, units);
                }
            }

        /// <summary>
        /// Same lazy, cached pattern as the origin class. The property is shown as "Scale" and
        /// ordered by SortPriority.MeshFaceVertices.
        /// </summary>
        LightweightClass MaterialProjectionSizeClass
            {
            get
                {
                if (null == m_materialProjectionSizeClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    PropertyExtendedType et = PropertyExtendedType.LWPointer;

                    m_materialProjectionSizeClass = new LightweightClass ("MaterialProjectionSizeClass");

                    bool readOnly = false;
                    if (!FeatureAspects.IsAllowed (AspectID.ReadOnly))
                        readOnly = true;
                    else
                        PropertyManager.SetElementReadOnlyDelegate (m_materialProjectionSizeClass);

                    LightweightDPoint3dType vt = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate(GetMaterialProjectionSizeDelegate), new LightweightDPoint3dType.SetDelegate (SetMaterialProjectionSizeDelegate));
                    AddProperty (m_materialProjectionSizeClass, "Scale", et, SortPriority.MeshFaceVertices, pcat, 0, readOnly, vt, null);
                    }

                return m_materialProjectionSizeClass;
                }
            }


        /// <summary>
        /// Getter for the projection orientation. It splits the stored matrix into X, Y and Z
        /// rotations and reports them in degrees as the x, y and z of a point. The scale from that
        /// split is discarded.
        /// </summary>
        void GetMaterialProjectionAngleDelegate(out DPoint3d angle, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                angle = DPoint3d.Zero;
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d (), size = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    angle = DPoint3d.Zero;
                Angle angleX, angleY, angleZ;
                double scale;
                // The rotations go into Angle values, and their Degrees are read below. A quarter
                // turn about Z, π/2 radians, shows up as angle.z = 90.
                matrix.IsXRotationYRotationZRotationScale (out angleX, out angleY, out angleZ, out scale);

                angle.x = angleX.Degrees;
                angle.y = angleY.Degrees;
                angle.z = angleZ.Degrees;
                }
            else
                angle = DPoint3d.Zero;
            }

        /// <summary>
        /// Setter for the projection orientation. It takes degrees in valueIn.x, y and z, rebuilds
        /// the projection matrix from them, and writes the record back with the origin, size, type,
        /// mapping and units as read.
        /// </summary>
        void SetMaterialProjectionAngleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d valueIn)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d (), size = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    valueIn = DPoint3d.Zero;

                Angle angleX = Angle.Zero;
                Angle angleY = Angle.Zero;
                Angle angleZ = Angle.Zero;

                // Degrees become radians here. For example, 90 becomes 90 × π / 180 ≈ 1.5708.
                angleX.Radians = valueIn.x * Math.PI / 180.0;
                angleY.Radians = valueIn.y * Math.PI / 180.0;
                angleZ.Radians = valueIn.z * Math.PI / 180.0;
                // The scale is fixed at 1, so the new matrix holds only the three rotations and
                // replaces the stored one in full.
                matrix.InitXRotationYRotationZRotationScale (angleX, angleY, angleZ, 1);

                elem.SetMaterialProjectionInfo (projectionType, ref origin, ref size, ref matrix, projectionMappingType, units);
                }
            }

        /// <summary>
        /// Same lazy, cached pattern. The property is shown as "Orientation" with the LWAngle
        /// extended type, so the pane treats the three values as angles.
        /// </summary>
        LightweightClass MaterialProjectionAngleClass
            {
            get
                {
                if (null == m_materialProjectionAngleClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    PropertyExtendedType et = PropertyExtendedType.LWAngle;

                    m_materialProjectionAngleClass = new LightweightClass ("MaterialProjectionAngleClass");

                    bool readOnly = false;
                    if (!FeatureAspects.IsAllowed (AspectID.ReadOnly))
                        readOnly = true;
                    else
                        PropertyManager.SetElementReadOnlyDelegate (m_materialProjectionAngleClass);

                    LightweightDPoint3dType vt = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate(GetMaterialProjectionAngleDelegate), new LightweightDPoint3dType.SetDelegate (SetMaterialProjectionAngleDelegate));
                    AddProperty (m_materialProjectionAngleClass, "Orientation", et, SortPriority.ContinuousLS, pcat, 0, readOnly, vt, null);
                    }

                return m_materialProjectionAngleClass;
                }
            }

        #region Named projection groups

        /// <summary>
        /// Getter for the projection group name. An empty name, or data that is not an Element, is
        /// shown as the localized "ParensNone" text rather than a blank.
        /// </summary>
        string GetMaterialProjectionNamedGroupDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                string buildingName = null;
                elem.GetMaterialProjectionGroupName (ref buildingName);

                // The comparison is with string.Empty only. Any other value that comes back from
                // GetMaterialProjectionGroupName is returned as is.
                if (buildingName == string.Empty)
                    return PropertyManager.GetLocalizedString ("ParensNone");

                return buildingName;
                }
            return PropertyManager.GetLocalizedString ("ParensNone");
            }

        /// <summary>
        /// Passes the edited text straight to the element, without checking it. Data that is not an
        /// Element is ignored.
        /// </summary>
        void SetMaterialProjectionNamedGroupDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string valueIn)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                elem.SetMaterialProjectionGroupName (valueIn);
                }
            }

        /// <summary>
        /// Same lazy, cached pattern. The property is shown as "ProjectionGroup" with the LWString
        /// extended type and ordered by SortPriority.MeshFaceData.
        /// </summary>
        LightweightClass MaterialProjectionGroupClass
            {
            get
                {
                if (null == m_materialProjectionGroupClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    PropertyExtendedType et = PropertyExtendedType.LWString;

                    m_materialProjectionGroupClass = new LightweightClass ("MaterialProjectionGroupClass");
                    bool readOnly = false;
                    if (!FeatureAspects.IsAllowed (AspectID.ReadOnly))
                        readOnly = true;
                    else
                        PropertyManager.SetElementReadOnlyDelegate (m_materialProjectionGroupClass);

                    LightweightStringType vtProjectionGroup = new LightweightStringType (new LightweightStringType.ValueDelegate (GetMaterialProjectionNamedGroupDelegate), new LightweightStringType.SetDelegate (SetMaterialProjectionNamedGroupDelegate));
                    AddProperty (m_materialProjectionGroupClass, "ProjectionGroup", et, SortPriority.MeshFaceData, pcat, 0, readOnly, vtProjectionGroup, null);
                    }

                return m_materialProjectionGroupClass;
                }
            }
  #endregion
        
        #region Projection mapping
        /// <summary>
        /// Getter for the projection mapping type as an integer. A failed read and data that is not
        /// an Element both report 0, so 0 alone does not tell a real mapping from a failure.
        /// </summary>
        int GetMaterialProjectionMappingDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d (), size = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    return 0;
                else
                    return projectionMappingType;
                }
            return 0;
            }

        /// <summary>
        /// Setter for the mapping type. Unlike the origin, size and orientation setters, it returns
        /// without writing anything when the read fails. On success, only the mapping changes.
        /// </summary>
        void SetMaterialProjectionMappingDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int valueIn)
            {
            Element elem = instanceData as Element;
            if (null != elem)
                {
                int projectionType = 0, units = 0, projectionMappingType = 0;
                DMatrix3d matrix = new DMatrix3d ();
                DPoint3d origin = new DPoint3d (), size = new DPoint3d ();
                if (0 != elem.GetMaterialProjectionInfo (ref projectionType, ref origin, ref size, ref matrix, ref projectionMappingType, ref units))
                    return;
                projectionMappingType = valueIn;

                elem.SetMaterialProjectionInfo (projectionType, ref origin, ref size, ref matrix, projectionMappingType, units);
                }
            }

        /// <summary>
        /// Same lazy, cached pattern. The property is shown as "ProjectionMapping" with the
        /// LWInteger extended type and ordered by SortPriority.MeshFaceIndex.
        /// </summary>
        LightweightClass MaterialProjectionMappingClass
            {
            get
                {
                if (null == m_materialProjectionMappingClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    PropertyExtendedType et = PropertyExtendedType.LWInteger;

                    m_materialProjectionMappingClass = new LightweightClass ("MaterialProjectionMappingClass");

                    bool readOnly = false;
                    if (!FeatureAspects.IsAllowed (AspectID.ReadOnly))
                        readOnly = true;
                    else
                        PropertyManager.SetElementReadOnlyDelegate (m_materialProjectionMappingClass);

                    LightweightInt32Type vtProjectionMapping = new LightweightInt32Type (new LightweightInt32Type.ValueDelegate (GetMaterialProjectionMappingDelegate), new LightweightInt32Type.SetDelegate (SetMaterialProjectionMappingDelegate));
                    AddProperty (m_materialProjectionMappingClass, "ProjectionMapping", et, SortPriority.MeshFaceIndex, pcat, 0, readOnly, vtProjectionMapping, null);
                    }

                return m_materialProjectionMappingClass;
                }
            }

        #endregion

        #endregion // Material Projection section

        /// <summary>
        /// Read-only array of material names, built once and cached. GetAssignmentsCount gives its
        /// length, and GetAssignedMaterialName gives each entry. The string type has no setter, and
        /// the property is always added with readOnly true.
        /// </summary>
        LightweightClass AssignedMaterialClass
            {
            get
                {
                if (null == m_assignedMaterialClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    LightweightStringType vtAssignedMaterial = new LightweightStringType (GetAssignedMaterialName, null);
                    // The array type asks for the count first and then for each name by index.
                    LightweightArrayType vtAssignedMaterialArray = new LightweightArrayType (vtAssignedMaterial, GetAssignmentsCount);

                    m_assignedMaterialClass = new LightweightClass ("MstnAssignedMaterial");
                    AddProperty (m_assignedMaterialClass, "AssignedMaterial", 0, SortPriority.Justification, pcat, 0, true, vtAssignedMaterialArray, null);
                    }

                return m_assignedMaterialClass;
                }
            }

        /// <summary>
        /// Read-only array of face-attached material names, built the same way as the
        /// assigned-material array. It also registers the element read-only delegate and tells the
        /// pane to hide null properties.
        /// </summary>
        LightweightClass FaceAttachedMaterialClass
            {
            get
                {
                if (null == m_faceAttachedMaterialClass)
                    {
                    PropertyCategory pcat = PropertyCategory.Material;
                    LightweightStringType vtFaceAttachedMaterial = new LightweightStringType (GetFaceAttachedMaterialName, null);
                    LightweightArrayType vtFaceAttachedMaterialArray = new LightweightArrayType (vtFaceAttachedMaterial, GetFaceAttachmentsCount);

                    m_faceAttachedMaterialClass = new LightweightClass ("MstnFaceAttachedMaterial");
                    PropertyManager.SetElementReadOnlyDelegate (m_faceAttachedMaterialClass);
                    // Null entries are left out of the pane rather than shown empty.
                    ECPropertyPane.SetDontShowNullProperties (m_faceAttachedMaterialClass);
                    AddProperty (m_faceAttachedMaterialClass, "FaceAttachedMaterial", 0, SortPriority.LineSpacing, pcat, 0, true, vtFaceAttachedMaterialArray, null);
                    }

                return m_faceAttachedMaterialClass;
                }
            }

        #endregion

        /// <summary>
        /// Appends property instances for one shape element, in this order: graphics header, line
        /// segments, closed boundary, lock state. Each instance is built from the same element. The
        /// method always returns Success.
        /// </summary>
        PropertyStatus GetShapeProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
                propertyList.Add (GraphicsHeaderClass.CreateInstance (mstnElement));

                propertyList.Add (LineSegmentsClass.CreateInstance (mstnElement));
                propertyList.Add (ClosedBoundaryClass.CreateInstance (mstnElement));

            propertyList.Add (LockedClass.CreateInstance (mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Shared getter for many double-valued properties. The element type picks the branch, and
        /// the boxed PropertyIndex in propertyData picks the value. Length values are collected and
        /// converted from UORs to meters once at the end. Angles and ratios are returned as stored.
        /// Any pair of element type and index not handled below returns 0.
        /// </summary>
        double GetDoubleParamsDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // These are hard casts, so data that is not an Element, or property data that is not a
            // PropertyIndex, throws InvalidCastException.
            Element elem = (Element)instanceData;
            MstnElementPropertyEnabler.PropertyIndex val = (MstnElementPropertyEnabler.PropertyIndex)propertyData;
            double value = 0.0;
            // Set only by the length cases, so the one conversion after the switch applies to them
            // and to nothing else.
            bool convertUORToMeters = false;

            switch (elem.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc arc = (Arc)elem;
                    switch (val)
                        {
                        // On an arc, Radius and PrimaryAxis report the same value.
                        case PropertyIndex.PrimaryAxis:
                        case PropertyIndex.Radius:
                            value = arc.Primary;
                            convertUORToMeters = true;
                            break;

                        case PropertyIndex.SecondaryAxis:
                            value = arc.Secondary;
                            convertUORToMeters = true;
                            break;

                        // Angle cases return at once, so they never go through the UOR conversion.
                        case PropertyIndex.StartAngle:
                            return arc.StartAngle;

                        case PropertyIndex.SweepAngle:
                            return arc.SweepAngle;

                        case PropertyIndex.EndAngle:
                            return arc.EndAngle;

                        // The ratio is Primary divided by Secondary. For example, 4 / 2 = 2. A
                        // zero secondary axis returns 0 instead of an infinite or NaN result.
                        case PropertyIndex.AxisRatio:
                            double secondary = arc.Secondary;
                            if (0 == secondary)
                                return 0;
                            return (double)(arc.Primary / secondary);

                        case PropertyIndex.Length:
                            value = arc.Length;
                            convertUORToMeters = true;
                            break;

                        default:
                            return 0;
                        }
                    break;
                    }

                case Element.ElementType.Ellipse:
                    {
                    Ellipse el = (Ellipse)elem;
                    switch (val)
                        {
                        // On an ellipse, Radius and PrimaryAxis report the same value, as on an
                        // arc.
                        case PropertyIndex.PrimaryAxis:
                        case PropertyIndex.Radius:
                            convertUORToMeters = true;
                            value = el.Primary;
                            break;

                        case PropertyIndex.SecondaryAxis:
                            value = el.Secondary;
                            convertUORToMeters = true;
                            break;

                        case PropertyIndex.AxisRatio:
                            double secondary = el.Secondary;
                            if (0 == secondary)
                                return 0;
                            return el.Primary / secondary;

                        case PropertyIndex.Length:
                            value = el.Length;
                            convertUORToMeters = true;
                            break;

                        default:
                            return 0;
                        }
                    break;
                    }

                // A cone gives only its two radii. Any other index returns 0.
                case Element.ElementType.Cone:
                    {
                    Cone cn = (Cone)elem;
                    switch (val)
                        {
                        case PropertyIndex.Radius1:
                            value = cn.Radius1;
                            convertUORToMeters = true;
                            break;

                        case PropertyIndex.Radius2:
                            value = cn.Radius2;
                            convertUORToMeters = true;
                            break;

                        default:
                            return 0;
                        }
                    break;
                    }

                // Every View case returns directly and never reaches the shared conversion.
                // ActiveZ is converted here, using a ModelReference built from the view's ModelRef
                // rather than from GetModelReference.
                case Element.ElementType.View:
                    {
                    View vw = (View)elem;

                    switch (val)
                        {
                        case PropertyIndex.ActiveZ:
                            return PropertyManager.UORsToMeters (vw.ActiveZ, new ModelReference (vw.ModelRef));

                        case PropertyIndex.AspectRatio:
                            return vw.AspectRatio;

                        default:
                            return 0;
                        }
                    }

                // Shared cells give 0 for every index.
                case Element.ElementType.SharedCell:
                    SharedCellInstance sci = (SharedCellInstance)elem;
                return 0;
                default:
                    return 0;
                }

            // Only the lengths flagged above are converted, using the element's model reference.
            // For example, if a model has 1000 UORs per meter, 2500 UORs are returned as 2.5.
            if (convertUORToMeters)
                return PropertyManager.UORsToMeters (value, elem.GetModelReference ());
            return value;
            }
        /// <summary>
        /// Shared setter, the inverse of the getter. Lengths are converted from meters to UORs
        /// before they are assigned, and angles are assigned as given. Any index not handled for
        /// the element type changes nothing, including the derived AxisRatio and Length.
        /// </summary>
        void SetDoubleParamsDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            Element elem = (Element)instanceData;
            MstnElementPropertyEnabler.PropertyIndex val = (MstnElementPropertyEnabler.PropertyIndex)propertyData;
            switch (elem.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc arc = (Arc)elem;
                    switch (val)
                        {
                        case PropertyIndex.PrimaryAxis:
                            // The value arrives in meters and must be in UORs before it is stored
                            // on the arc.
                            value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                            arc.Primary = value;
                            return;
                        case PropertyIndex.SecondaryAxis:
                            value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                            arc.Secondary = value;
                            return;
                        // Angles are stored as passed, matching the getter, which returns them
                        // unconverted.
                        case PropertyIndex.StartAngle:
                            arc.StartAngle = value;
                            return;
                        case PropertyIndex.SweepAngle:
                            arc.SweepAngle = value;
                            return;
                        case PropertyIndex.EndAngle:
                            arc.EndAngle = value;
                            return;
                        }
                    return;
                    }

                case Element.ElementType.Ellipse:
                    {
                    Ellipse el = (Ellipse)elem;
                    switch (val)
                        {
                        case PropertyIndex.PrimaryAxis:
                            value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                            el.Primary = value;
                            return;
                        case PropertyIndex.SecondaryAxis:
                            value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                            el.Secondary = value;
                            return;
                        }
                    return;
                    }

                case Element.ElementType.Cone:
                    {
                    Cone cn = (Cone)elem;
                    // A cone converts before the index switch, because both of the indices it
                    // handles are lengths.
                    value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                    switch (val)
                        {
                        case PropertyIndex.Radius1:
                            cn.Radius1 = value;
                            return;

                        case PropertyIndex.Radius2:
                            cn.Radius2 = value;
                            return;
                        }
                    return;
                    }

                case Element.ElementType.View:
                    {
                    View vw = (View)elem;
                    switch (val)
                        {
                        case PropertyIndex.ActiveZ:
                            // ActiveZ converts with elem.GetModelReference, while the getter
                            // builds its ModelReference from the view's ModelRef.
                            value = PropertyManager.MetersToUORs (value, elem.GetModelReference ());
                            vw.ActiveZ = value;
                            return;
                        }
                    return;
                    }
                // Shared cells accept no edits. Element types not listed fall out of the switch
                // unchanged.
                case Element.ElementType.SharedCell:
                    return;
                }
            }

        /// <summary>
        /// Created on first use and cached in m_doubleParamsType. One instance serves every
        /// property it is attached to, and the PropertyIndex in propertyData tells those properties
        /// apart.
        /// </summary>
        public LightweightDoubleType DoubleParamsType
            {
            get
                {
                if (m_doubleParamsType == null)
                    {
                    m_doubleParamsType = new LightweightDoubleType (GetDoubleParamsDelegate, SetDoubleParamsDelegate);
                    }

                return m_doubleParamsType;
                }
            }
        }
    }
