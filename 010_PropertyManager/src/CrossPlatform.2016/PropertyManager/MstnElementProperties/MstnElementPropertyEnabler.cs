/*
 * Exposes MicroStation element geometry to the property pane as lightweight EC classes. Three
 * lazily built point types bind getter and setter delegates that read or write arc, ellipse, text,
 * cone and view points and axis vectors, converting between model units (UORs) and meters. The
 * Arc, Ellipse and Text class builders register their properties against these types with a
 * PropertyIndex that the delegates switch on. The Get*Properties methods then assemble each
 * element's instance list from these classes and shared classes such as the graphics header and
 * lock classes.
 */
using System;
using System.Drawing;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.UI;
using Bentley.Properties.TextProperties;
using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;

namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        /// <summary>
        /// Built on first use and cached in m_elementPointsType, so every Center, StartPoint and
        /// EndPoint property of the arc and ellipse classes shares one type whose reads go to
        /// GetPointsDelegate and writes to SetPointsDelegate.
        /// </summary>
        public LightweightDPoint3dType ElementPointsType
            {
            get
                {
                if (null == m_elementPointsType)
                    m_elementPointsType = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate (GetPointsDelegate), new LightweightDPoint3dType.SetDelegate (SetPointsDelegate));
                    
                return m_elementPointsType;
                }
            }
                    
        /// <summary>
        /// Cached like ElementPointsType but built with a null set delegate, so only
        /// GetVector3DDelegate is wired; ArcClass uses it for the Normal property.
        /// </summary>
        public LightweightDPoint3dType Vector3DType
            {
            get
                {
                if (null == m_vector3DType)
                    m_vector3DType = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate (GetVector3DDelegate), null);

                return m_vector3DType;
                }
            }

        /// <summary>
        /// Binds GetLengthVectorDelegate for the PrimaryVector and SecondaryVector properties of
        /// the arc and ellipse classes; no set delegate is supplied, so SetLengthVectorDelegate is
        /// not reached through this type.
        /// </summary>
        public LightweightDPoint3dType LengthVectorType
            {
            get
                {
                if (null == m_lengthVectorType)
                    m_lengthVectorType = new LightweightDPoint3dType (new LightweightDPoint3dType.ValueDelegate (GetLengthVectorDelegate), null);
                    
                return m_lengthVectorType;
                }
            }

        /*----------------------------------------------------------------------------------
        This method handles the getting of the start and end points of certain Elements.
        ----------------------------------------------------------------------------------*/
        private void GetPointsDelegate (out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Direct casts: instanceData must be an Element and propertyData a PropertyIndex, or
            // an InvalidCastException is thrown.
            Element                     element         = (Element)instanceData;
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;

            // Every branch assigns point for every index, falling back to (0,0,0), so the out
            // parameter is always set; element types not listed also get (0,0,0) before
            // conversion.
            switch (element.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc                         arc             = (Arc)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Center:
                            point = arc.Center;
                            break;
                        case PropertyIndex.StartPoint:
                            // Start and end points are computed by the arc itself, not stored
                            // fields, so they follow any change to center, axes or angles.
                            arc.GetStartPoint (out point);
                            break;
                        case PropertyIndex.EndPoint:
                            arc.GetEndPoint (out point);
                            break;
                        default:
                            point = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                case Element.ElementType.Ellipse:
                    {
                    Ellipse                     ellipse         = (Ellipse)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Center:
                            point = ellipse.Center;
                            break;
                        case PropertyIndex.StartPoint:
                        case PropertyIndex.EndPoint:
                            // An ellipse has no separate end point here: both StartPoint and
                            // EndPoint return ellipse.StartPoint, so the two properties always
                            // show the same value.
                            point = ellipse.StartPoint;
                            break;
                        default:
                            point = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                case Element.ElementType.Text:
                case Element.ElementType.TextNode:
                    {
                    Text                        text        = (Text)element;
                    switch (propIndex)
                        {
                        // For text, the Center index reads Origin, which is a different point from
                        // InsertionPoint.
                        case PropertyIndex.Center:
                            point = text.Origin;
                            break;
                        case PropertyIndex.InsertionPoint:
                            point = text.InsertionPoint;
                            break;
                        default:
                            point = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                case Element.ElementType.Cone:
                    {
                    Cone                    cone = (Cone)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Center1:
                            point = cone.Center1;
                            break;
                        case PropertyIndex.Center2:
                            point = cone.Center2;
                            break;
                        default:
                            point = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                case Element.ElementType.View:
                    {
                    View                        view = (View)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Origin:
                            point = view.Origin;
                            break;
                        case PropertyIndex.UpperOrigin:
                            // UpperOrigin is served from view.Delta, and the setter writes the
                            // same field, so the two stay symmetric.
                            point = view.Delta;
                            break;
                        case PropertyIndex.CameraPosition:
                            point = view.CameraPosition;
                            break;
                        default:
                            point = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    // Views are converted with their RootModelRef and return here, so the general
                    // conversion at the end, which uses GetModelReference, is not applied a second
                    // time.
                    PropertyManager.UORsToMeters (ref point, view.RootModelRef);
                    return;
                    }
                default:
                    point = new DPoint3d (0.0, 0.0, 0.0);
                    break;
                }
                    
            // Every other branch, including the default, is converted with the element's own model
            // reference before it reaches the pane.
            PropertyManager.UORsToMeters (ref point, element.GetModelReference());
            }

        /*----------------------------------------------------------------------------------
        This method handles the setting of the start and end points of certain Elements.
        ----------------------------------------------------------------------------------*/
        private void SetPointsDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d point)
            {
            Element                     element         = (Element)instanceData;
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;
            // The incoming value is in meters and is converted to UORs before any branch, using
            // RootModelRef for views to match the getter. Because point is passed by ref, the
            // caller's variable also holds the converted value afterwards, even when no branch
            // stores it.
            if (Element.ElementType.View == element.Type)
                PropertyManager.MetersToUORs (ref point, ((View)element).RootModelRef);
            else
                PropertyManager.MetersToUORs (ref point, element.GetModelReference());

            switch (element.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc                         arc             = (Arc)element;
                    // Only Center is written for an arc; StartPoint and EndPoint indices fall
                    // through without changing the element.
                    if (PropertyIndex.Center == propIndex)
                        arc.Center = point;
                    break;
                    }
                case Element.ElementType.Ellipse:
                    {
                    Ellipse                     ellipse         = (Ellipse)element;
                    if (PropertyIndex.Center == propIndex)
                        ellipse.Center = point;
                    break;
                    }
                // Both cone centers are writable, mirroring the two cases in the getter.
                case Element.ElementType.Cone:
                    {
                    Cone                    cone = (Cone)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Center1:
                            cone.Center1 = point;
                            break;
                        case PropertyIndex.Center2:
                            cone.Center2 = point;
                            break;
                        }
                    break;
                    }
                case Element.ElementType.View:
                    {
                    View                        view = (View)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.Origin:
                            view.Origin = point;
                            break;
                        case PropertyIndex.UpperOrigin:
                            // UpperOrigin writes view.Delta, the same field the getter reads for
                            // this index.
                            view.Delta = point;
                            break;
                        case PropertyIndex.CameraPosition:
                            view.CameraPosition = point;
                            break;
                        }
                    }
                    break;
                // Text points are listed in the getter but have no setter branch, so writes for
                // them are converted and then dropped.
                case Element.ElementType.Text:
                case Element.ElementType.TextNode:
                    break;
                }
            }

        /*----------------------------------------------------------------------------------
        This method handles the getting of the normal of certain Elements.
        ----------------------------------------------------------------------------------*/
        private void GetVector3DDelegate (out DPoint3d vector, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Direct cast, so the element must implement IElementNormal. The normal is returned
            // without any unit conversion, unlike the point and length getters.
            IElementNormal              element         = (IElementNormal)instanceData;
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;

            // Initialize the output value to indicate a '+Z' axis value for
            // any non-shaped elements which do not have a normal
            vector = DPoint3d.UnitZ;

            // Only the Normal index asks the element; any other index leaves the +Z default in
            // place.
            if (propIndex == PropertyIndex.Normal)
                element.GetNormal (out vector);
            }

        /*----------------------------------------------------------------------------------
        This method handles the getting of the major and minor axes of the Element.
        ----------------------------------------------------------------------------------*/
        private void GetLengthVectorDelegate (out DPoint3d vector, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element                     element         = (Element)instanceData;
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;

            // Only arcs and ellipses supply axis vectors; every other type and index yields
            // (0,0,0) before the origin is added.
            switch (element.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc                 arc             = (Arc)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.PrimaryVector:
                            vector = arc.PrimaryVector;
                            break;
                        case PropertyIndex.SecondaryVector:
                            vector = arc.SecondaryVector;
                            break;
                        default:
                            vector = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                case Element.ElementType.Ellipse:
                    {
                    Ellipse                 ellipse         = (Ellipse)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.PrimaryVector:
                            vector = ellipse.PrimaryVector;
                            break;
                        case PropertyIndex.SecondaryVector:
                            vector = ellipse.SecondaryVector;
                            break;
                        default:
                            vector = new DPoint3d (0.0, 0.0, 0.0);
                            break;
                        }
                    break;
                    }
                default:
                    vector = new DPoint3d (0.0, 0.0, 0.0);
                    break;
                }
            // add the model global origin into the vector we display
            DPoint3d globalOrigin = element.GetModelReference().GlobalOrigin;
            // Example: a primary vector of (3,4,0) UORs in a model whose global origin is
            // (100,200,0) becomes (103,204,0) before the meter conversion below.
            vector.x += globalOrigin.x;
            vector.y += globalOrigin.y;
            vector.z += globalOrigin.z;

            // Conversion runs after the origin is added, so the displayed value reflects both the
            // origin shift and the unit change.
            PropertyManager.UORsToMeters (ref vector, element.GetModelReference());
            }

        /*----------------------------------------------------------------------------------
        This method handles the setting of the major and minor axes of the Element.
        ----------------------------------------------------------------------------------*/
        private void SetLengthVectorDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d vector)
            {
            Element                     element         = (Element)instanceData;
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;

            // Steps run in the reverse order of the getter: convert meters to UORs first, then
            // subtract the global origin. With the example above, (103,204,0) after conversion
            // returns to (3,4,0).
            PropertyManager.MetersToUORs (ref vector, element.GetModelReference());
            // subtract the model global origin from the vector to get back to the real value
            DPoint3d globalOrigin   = element.GetModelReference().GlobalOrigin;
            vector.x -= globalOrigin.x;
            vector.y -= globalOrigin.y;
            vector.z -= globalOrigin.z;

            // Arcs and ellipses are the only types handled; for any other type the converted
            // vector is discarded.
            switch (element.Type)
                {
                case Element.ElementType.Arc:
                    {
                    Arc                 arc             = (Arc)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.PrimaryVector:
                            arc.PrimaryVector = vector;
                            break;
                        case PropertyIndex.SecondaryVector:
                            arc.SecondaryVector = vector;
                            break;
                        }
                    break;
                    }
                case Element.ElementType.Ellipse:
                    {
                    Ellipse             ellipse         = (Ellipse)element;
                    switch (propIndex)
                        {
                        case PropertyIndex.PrimaryVector:
                            ellipse.PrimaryVector = vector;
                            break;
                        case PropertyIndex.SecondaryVector:
                            ellipse.SecondaryVector = vector;
                            break;
                        }
                    break;
                    }
                }
            }

        /// <summary>
        /// Built once and cached in m_arcClass. The read-only delegate and the no-null display
        /// setting are applied to the class before its properties are added. All properties go in
        /// the Geometry category, and each carries the PropertyIndex that the point, vector and
        /// double delegates switch on.
        /// </summary>
        private LightweightClass ArcClass
            {
            get
                {
                if (null == m_arcClass)
                    {
                    PropertyCategory category = PropertyCategory.Geometry;

                    PropertyExtendedType primaryVectorType      = PropertyExtendedType.Point3d;
                    PropertyExtendedType radiusType             = PropertyExtendedType.Length;
                    PropertyExtendedType pointsType             = PropertyExtendedType.Point3d;
                    PropertyExtendedType angleType              = PropertyExtendedType.Angle;
                    PropertyExtendedType areaType               = PropertyExtendedType.Area;
                    PropertyExtendedType normalType             = PropertyExtendedType.Vector;
                    PropertyExtendedType ratioType              = PropertyExtendedType.Ratio;

                    m_arcClass = new LightweightClass("MstnArc");
                    PropertyManager.SetElementReadOnlyDelegate (m_arcClass);
                    ECPropertyPane.SetDontShowNullProperties(m_arcClass);

                    // Properties are added in two groups by their sixth argument: false for the
                    // axes, center, start and end angles, and true for the derived length,
                    // vectors, points, ratio, area and normal.
                    AddProperty (m_arcClass, "PrimaryAxis",      radiusType,       SortPriority.ElementDescr,  category, PropertyIndex.PrimaryAxis,        false,  DoubleParamsType, "MajorRadius");
                    AddProperty (m_arcClass, "SecondaryAxis",    radiusType,       SortPriority.Level,         category, PropertyIndex.SecondaryAxis,      false,  DoubleParamsType, "MinorRadius");
                    AddProperty (m_arcClass, "Center",           pointsType,       SortPriority.Color,         category, PropertyIndex.Center,             false,  ElementPointsType, "Center");
                    AddProperty (m_arcClass, "StartAngle",       angleType,        SortPriority.Style,         category, PropertyIndex.StartAngle,         false,  DoubleParamsType, "StartAngle");
                    AddProperty (m_arcClass, "SweepAngle",       angleType,        SortPriority.Weight,        category, PropertyIndex.SweepAngle,         false,  DoubleParamsType, "TotalAngle");

                    AddProperty (m_arcClass, "Length",           radiusType,       SortPriority.Priority,      category, PropertyIndex.Length,             true,   DoubleParamsType, "ArcLength");
                    AddProperty (m_arcClass, "PrimaryVector",    primaryVectorType,SortPriority.PrimaryVector, category, PropertyIndex.PrimaryVector,      true,   LengthVectorType, "MajorAxis");
                    AddProperty (m_arcClass, "SecondaryVector",  primaryVectorType,SortPriority.FillType,      category, PropertyIndex.SecondaryVector,    true,   LengthVectorType, "MinorAxis");
                    AddProperty (m_arcClass, "StartPoint",       pointsType,       SortPriority.StartPoint,    category, PropertyIndex.StartPoint,         true,   ElementPointsType, "StartPoint");
                    AddProperty (m_arcClass, "EndPoint",         pointsType,       SortPriority.FillColor,     category, PropertyIndex.EndPoint,           true,   ElementPointsType, "EndPoint");

                    AddProperty (m_arcClass, "EndAngle",         angleType,        SortPriority.EndAngle,      category, PropertyIndex.EndAngle,           false,  DoubleParamsType, "EndAngle");
                    AddProperty (m_arcClass, "AxisRatio",        ratioType,        SortPriority.Template,      category, PropertyIndex.AxisRatio,          true,   DoubleParamsType, "RadiusRatio");
                    AddProperty (m_arcClass, "Area",             areaType,         SortPriority.Area,          category, PropertyIndex.Area,               true,   MeasurementType, "Area");
                    AddProperty (m_arcClass, "Normal",           normalType,       SortPriority.Priority,      category, PropertyIndex.Normal,             true,   Vector3DType, "Normal");

                    // Radius is registered so its index and value type exist on the class, then
                    // hidden through the returned ECProperty so it does not appear in the pane.
                    ECProperty radiusPropery   = AddProperty (m_arcClass, "Radius", radiusType, SortPriority.Radius, category, PropertyIndex.Radius, true,  DoubleParamsType, "Radius");
                    ECPropertyPane.HideProperty (radiusPropery);
                    }
                return m_arcClass;
                }
            }

        /// <summary>
        /// Appends four instances, each created for the same element, in the order graphics header,
        /// rotation, arc geometry, lock; the method always reports Success.
        /// </summary>
        private PropertyStatus GetArcProperties (ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add (GraphicsHeaderClass.CreateInstance (mstnElement));
            propertyList.Add (HasRotationClass.CreateInstance (mstnElement));
            propertyList.Add (ArcClass.CreateInstance (mstnElement));
            propertyList.Add (LockedClass.CreateInstance (mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Built once and cached in m_ellipseClass. It keeps the arc's axis, center, vector and
        /// ratio properties but has no angle, length, area or normal properties. Radius, StartPoint
        /// and EndPoint are added and then hidden.
        /// </summary>
        private LightweightClass EllipseClass
            {
            get
                {
                if (null == m_ellipseClass)
                    {
                    PropertyCategory            category                = PropertyCategory.Geometry;

                    PropertyExtendedType        primaryVectorType       = PropertyExtendedType.Point3d;
                    PropertyExtendedType        radiusType              = PropertyExtendedType.Length;
                    PropertyExtendedType        pointsType              = PropertyExtendedType.Point3d;
                    PropertyExtendedType        ratioType               = PropertyExtendedType.Ratio;

                    m_ellipseClass = new LightweightClass("MstnEllipse");
                    PropertyManager.SetElementReadOnlyDelegate (m_ellipseClass);
                    ECPropertyPane.SetDontShowNullProperties(m_ellipseClass);

                    AddProperty (m_ellipseClass, "PrimaryAxis",         radiusType,         SortPriority.ElementDescr,  category, PropertyIndex.PrimaryAxis,            false,  DoubleParamsType, "MajorRadius");
                    AddProperty (m_ellipseClass, "SecondaryAxis",       radiusType,         SortPriority.Level,         category, PropertyIndex.SecondaryAxis,          false,  DoubleParamsType, "MinorRadius");
                    AddProperty (m_ellipseClass, "Center",              pointsType,         SortPriority.Color,         category, PropertyIndex.Center,                 false,  ElementPointsType, "Center");
                    AddProperty (m_ellipseClass, "PrimaryVector",       primaryVectorType,  SortPriority.PrimaryVector, category, PropertyIndex.PrimaryVector,          true,   LengthVectorType, "MajorAxis");
                    AddProperty (m_ellipseClass, "SecondaryVector",     primaryVectorType,  SortPriority.FillType,      category, PropertyIndex.SecondaryVector,        true,   LengthVectorType, "MinorAxis");
                    AddProperty (m_ellipseClass, "AxisRatio",           ratioType,          SortPriority.Template,      category, PropertyIndex.AxisRatio,              true,   DoubleParamsType, "RadiusRatio");

                    ECProperty radiusPropery   = AddProperty (m_ellipseClass, "Radius", radiusType, SortPriority.Radius, category, PropertyIndex.Radius, true,  DoubleParamsType, "Radius");
                    ECProperty startPointProperty  = AddProperty (m_ellipseClass, "StartPoint",    pointsType, SortPriority.StartPoint,    category, PropertyIndex.StartPoint,     true,   ElementPointsType, "StartPoint");
                    ECProperty endPointProperty    = AddProperty (m_ellipseClass, "EndPoint",      pointsType, SortPriority.FillColor,     category, PropertyIndex.EndPoint,       true,   ElementPointsType, "EndPoint");
                    ECPropertyPane.HideProperty (radiusPropery);
                    ECPropertyPane.HideProperty (startPointProperty);
                    ECPropertyPane.HideProperty (endPointProperty);
                    }
                return m_ellipseClass;
                }
            }

        /// <summary>
        /// Same assembly as for arcs plus a ClosedBoundaryClass instance, giving five instances,
        /// and it also always returns Success.
        /// </summary>
        private PropertyStatus GetEllipseProperties (ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add (GraphicsHeaderClass.CreateInstance (mstnElement));
            propertyList.Add (HasRotationClass.CreateInstance (mstnElement));
            propertyList.Add (EllipseClass.CreateInstance (mstnElement));
            propertyList.Add (ClosedBoundaryClass.CreateInstance (mstnElement));
            propertyList.Add (LockedClass.CreateInstance (mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Created once with a label fetched through PropertyManager.GetLocalizedString and cached
        /// in m_contentsCategory; TextClass hands it, along with FormattingCategory, to the text
        /// property enabler.
        /// </summary>
        private IECInstance ContentsCategory
            {
            get
                {
                if (null == m_contentsCategory)
                    {
                    string label = PropertyManager.GetLocalizedString ("Contents");
                    m_contentsCategory = ECPropertyPane.CreateCategory ("ContentsCategory", label, null, 320000, true);
                    }
                
                return m_contentsCategory;
                }
            }

        private IECInstance FormattingCategory
            {
            get
                {
                if (null == m_formattingCategory)
                    {
                    string label = PropertyManager.GetLocalizedString ("Formatting");
                    m_formattingCategory = ECPropertyPane.CreateCategory ("FormattingCategory", label, null, 310000, true);
                    }

                return m_formattingCategory;
                }
            }

        /// <summary>
        /// Built once and cached in m_textClass. Its properties are not added here: m_textClass is
        /// passed by ref to a TextPropertyEnabler together with the two categories and
        /// TextStringEditorET, and the enabler object itself is not kept.
        /// </summary>
        private LightweightClass TextClass
            {
            get
                {
                if (null == m_textClass)
                    {
                    m_textClass = new LightweightClass("MstnText");
                    PropertyManager.SetElementReadOnlyDelegate (m_textClass);
                    ECPropertyPane.SetDontShowNullProperties(m_textClass);

                    new TextPropertyEnabler (ref m_textClass, ContentsCategory, FormattingCategory, TextStringEditorET);
                    }
                return m_textClass;
                }
            }

        /// <summary>
        /// Text instances list the rotation class last, after the lock class, unlike the arc and
        /// ellipse lists, and this method always returns Success.
        /// </summary>
        private PropertyStatus GetTextProperties (ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add (GraphicsHeaderClass.CreateInstance (mstnElement));
            propertyList.Add (TextClass.CreateInstance (mstnElement));
            propertyList.Add (LockedClass.CreateInstance (mstnElement));
            propertyList.Add (HasRotationClass.CreateInstance (mstnElement));

            return PropertyStatus.Success;
            }

        /// <summary>
        /// Returns volume or surface area in meter units for elements that implement
        /// IElementVolume, and 0 for elements that do not.
        /// </summary>
        private double GetEnclosesVolumeDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex               propIndex       = (PropertyIndex)propertyData;
            IElementVolume              element         = instanceData as IElementVolume;
            // The as cast yields null for elements without volume, but this direct cast still
            // requires instanceData to be an Element, or it throws before the null check.
            Element                     mstnElement     = (Element)instanceData;

            if (null != element)
                {
                double                  value;
                switch (propIndex)
                    {
                    case PropertyIndex.Volume:
                        value = element.Volume;
                        // Volume is converted with the cubed factor and surface area with the
                        // squared factor, both from the element's own model reference.
                        value = PropertyManager.UORsCubedToMetersCubed (value, mstnElement.GetModelReference());
                        break;

                    case PropertyIndex.SurfaceArea:
                        value = element.SurfaceArea;
                        value = PropertyManager.UORsSquaredToMetersSquared (value, mstnElement.GetModelReference());
                        break;

                    default:
                        value = 0.0;
                        break;
                    }
                return value;
                }
            // Reached only when instanceData does not implement IElementVolume; unrecognised
            // indices on volume elements already return 0.0 from the switch.
            return 0;
            }
        }
    }
