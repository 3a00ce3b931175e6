/*
 * Builds cached lightweight EC classes that expose solid, cone, surface, range and mesh geometry
 * as element properties, together with the delegates that compute each value when it is read or
 * written. Each class property creates its LightweightClass on first access, registers its
 * properties through AddProperty and stores it in a field, so later reads reuse that one instance.
 * The Get*Properties methods append instances of these classes, along with graphics header and
 * lock instances, to the caller's list for one element. Each delegate takes the element as
 * instanceData, casts propertyData to a PropertyIndex, switches on it, and converts lengths and
 * areas between UORs and meters of the element's model. The mesh delegates read and write the
 * mesh's current face and current vertex, so their results depend on the FaceIndex and VertexIndex
 * last set.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.Geometry;
using Bentley.Internal.MicroStation.Elements;
using System;

using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;

namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region Solids
        /// <summary>
        /// Class holding Volume and SurfaceArea for elements that enclose a volume; it is built on
        /// the first read and kept in m_enclosesVolumeClass, so both properties are registered once
        /// per enabler.
        /// </summary>
        LightweightClass EnclosesVolumeClass
            {
            get
                {
                if (null == m_enclosesVolumeClass)
                    {
                    m_enclosesVolumeClass = new LightweightClass("MstnVolume");
                    // Hooks the class into the element read-only handling and hides properties
                    // whose value is null, before any property is added.
                    PropertyManager.SetElementReadOnlyDelegate(m_enclosesVolumeClass);
                    ECPropertyPane.SetDontShowNullProperties(m_enclosesVolumeClass);

                    PropertyExtendedType valueType = PropertyExtendedType.LocalizationDoubleSpin;
                    PropertyCategory category = PropertyCategory.Geometry;
                    LightweightDoubleType.ValueDelegate del = new LightweightDoubleType.ValueDelegate(GetEnclosesVolumeDoubleDelegate);
                    // One double type backed by GetEnclosesVolumeDoubleDelegate serves both
                    // properties below, so that delegate has to tell Volume from SurfaceArea by
                    // the PropertyIndex it receives.
                    IECLightweightType lightDoubleType = new LightweightDoubleType(del, null);

                    AddProperty(m_enclosesVolumeClass, "Volume", valueType, (int)SortPriority.TotalLength, category, PropertyIndex.Volume, true, lightDoubleType, null);

                    // Only the extended type, sort priority and index change for SurfaceArea; the
                    // category and the value type are reused from Volume.
                    valueType = PropertyExtendedType.LocalizationSurfaceArea;
                    AddProperty(m_enclosesVolumeClass, "SurfaceArea", valueType, (int)SortPriority.SurfaceArea, category, PropertyIndex.SurfaceArea, true, lightDoubleType, null);
                    }

                return m_enclosesVolumeClass;
                }
            }


        /// <summary>
        /// Appends graphics header, volume and lock instances for a solid element, in that order,
        /// so they appear in that order in propertyList; it returns Success on every path.
        /// </summary>
        PropertyStatus GetSolidProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            // Add any graphics properties.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(EnclosesVolumeClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }
        #endregion
        #region Cones
        /// <summary>
        /// Class with the two end centers and two radii of a cone; the centers read through
        /// ElementPointsType and the radii through DoubleParamsType.
        /// </summary>
        LightweightClass ConeClass
            {
            get
                {
                if (null == m_coneClass)
                    {
                    m_coneClass = new LightweightClass("MstnCone");
                    PropertyManager.SetElementReadOnlyDelegate(m_coneClass);
                    ECPropertyPane.SetDontShowNullProperties(m_coneClass);

                    PropertyExtendedType valueType = PropertyExtendedType.LocalizationX;
                    PropertyCategory category = PropertyCategory.Geometry;
                    AddProperty(m_coneClass, "Center1", valueType, (int)SortPriority.Color, category, PropertyIndex.Center1, false, ElementPointsType, null);
                    AddProperty(m_coneClass, "Center2", valueType, (int)SortPriority.Center2, category, PropertyIndex.Center2, false, ElementPointsType, null);

                    valueType = PropertyExtendedType.LocalizationRadius;
                    AddProperty(m_coneClass, "Radius1", valueType, (int)SortPriority.Radius1, category, PropertyIndex.Radius1, false, DoubleParamsType, null);
                    AddProperty(m_coneClass, "Radius2", valueType, (int)SortPriority.Radius2, category, PropertyIndex.Radius2, false, DoubleParamsType, null);
                    }

                return m_coneClass;
                }
            }


        /// <summary>
        /// Same list as for solids, with the rotation and cone instances placed between the volume
        /// and lock instances.
        /// </summary>
        PropertyStatus GetConeProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            // Add any graphics properties.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(mstnElement));
            propertyList.Add(EnclosesVolumeClass.CreateInstance(mstnElement));
            propertyList.Add(HasRotationClass.CreateInstance(mstnElement));
            propertyList.Add(ConeClass.CreateInstance(mstnElement));
            propertyList.Add(LockedClass.CreateInstance(mstnElement));

            return PropertyStatus.Success;
            }
        #endregion
        #region Surfaces
        /// <summary>
        /// Value delegate for SurfaceClass: returns the surface area converted from square UORs to
        /// square meters of the surface's model, and 0.0 when instanceData is not a Surface or the
        /// index is not SurfaceArea.
        /// </summary>
        private double GetSurfaceDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Surface surface = instanceData as Surface;
            double value = 0.0;
            if (null != surface)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                if (ind == PropertyIndex.SurfaceArea)
                    {
                    value = PropertyManager.UORsSquaredToMetersSquared(surface.SurfaceArea, surface.GetModelReference());
                    }
                }
            return value;
            }

        LightweightClass SurfaceClass
            {
            get
                {
                if (null == m_surfaceClass)
                    {
                    PropertyCategory category = PropertyCategory.Geometry;
                    PropertyExtendedType valueType = PropertyExtendedType.LocalizationSurfaceArea;
                    // Unlike the solid class, area here is read through GetSurfaceDoubleDelegate,
                    // which needs the element to be a Surface.
                    LightweightType areaType = new LightweightDoubleType(GetSurfaceDoubleDelegate, null);

                    m_surfaceClass = new LightweightClass("MstnSurface");
                    PropertyManager.SetElementReadOnlyDelegate(m_surfaceClass);
                    ECPropertyPane.SetDontShowNullProperties(m_surfaceClass);

                    AddProperty(m_surfaceClass, "SurfaceArea", valueType, (int)SortPriority.SurfaceArea, category, PropertyIndex.SurfaceArea, true, areaType, null);
                    }

                return m_surfaceClass;
                }
            }

        /// <summary>
        /// Appends graphics header, surface and lock instances for a surface element; it returns
        /// Success on every path.
        /// </summary>
        PropertyStatus GetSurfaceProperties(ECInstanceList propertyList, Element element, PropertyCategory categoryMask)
            {
            // Add any graphics properties.
            propertyList.Add(GraphicsHeaderClass.CreateInstance(element));
            propertyList.Add(SurfaceClass.CreateInstance(element));
            propertyList.Add(LockedClass.CreateInstance(element));

            return PropertyStatus.Success;
            }
        #endregion
        #region Range;
        /// <summary>
        /// Point delegate for RangeClass: picks the low or high corner of the element range by
        /// index and returns it in meters.
        /// </summary>
        private void GetRangeDelegate(out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element elem = instanceData as Element;
            // An out parameter must be assigned on every path, including a non-Element instance;
            // an index other than RangeLow or RangeHigh keeps this zero point, which still passes
            // through the conversion below.
            point = DPoint3d.Zero;
            if (null != elem)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.RangeLow:
                    point = elem.Range.low;
                    break;

                    case PropertyIndex.RangeHigh:
                    point = elem.Range.high;
                    break;
                    } // INDEX

                // The range is stored in UORs, and converting it in place makes both corners
                // report in meters of the element's model.
                PropertyManager.UORsToMeters(ref point, elem.GetModelReference());
                }
            } // GetRangeDelegate()

        /// <summary>
        /// Bounding-category class with the low and high range corners; both share one DPoint3d
        /// type whose delegate chooses the corner by index.
        /// </summary>
        LightweightClass RangeClass
            {
            get
                {
                if (null == m_rangeClass)
                    {
                    PropertyCategory category = PropertyCategory.Bounding;
                    PropertyExtendedType valueType = PropertyExtendedType.LocalizationX;
                    LightweightDPoint3dType pointType = new LightweightDPoint3dType(GetRangeDelegate, null);
                    m_rangeClass = new LightweightClass("MstnElementRange");

                    AddProperty(m_rangeClass, "RangeLow", valueType, (int)SortPriority.Level, category, PropertyIndex.RangeLow, true, pointType, null);
                    AddProperty(m_rangeClass, "RangeHigh", valueType, (int)SortPriority.RangeHigh, category, PropertyIndex.RangeHigh, true, pointType, null);
                    }
                return m_rangeClass;
                }
            } // RangeClass
        #endregion
        #region Mesh
        /// <summary>
        /// Integer delegate for the mesh: returns counts, the one-based current face and vertex
        /// positions, and polygon mesh row and column counts; 0 for a non-mesh instance or any
        /// other index.
        /// </summary>
        private int GetMeshInt32Delegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            int value = 0;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshVertexCount:
                    value = mesh.VertexCount;
                    break;

                    case PropertyIndex.MeshFaceCount:
                    value = mesh.FaceCount;
                    break;

                    case PropertyIndex.MeshEdgeCount:
                    value = mesh.VisibleEdgeCount;
                    break;

                    case PropertyIndex.MeshHiddenEdgeCount:
                    value = mesh.HiddenEdgeCount;
                    break;

                    case PropertyIndex.MeshBoundaryEdgeCount:
                    value = mesh.BoundaryEdgeCount;
                    break;

                    case PropertyIndex.MeshInteriorEdgeCount:
                    value = mesh.InteriorEdgeCount;
                    break;

                    case PropertyIndex.MeshFaceIndex:
                    // FaceIndex is zero-based in the mesh but shown one-based, so the first face
                    // reads as 1; SetMeshInt32Delegate subtracts the 1 again.
                    value = mesh.FaceIndex + 1;
                    break;

                    case PropertyIndex.MeshFaceSize:
                    value = mesh.CurrentFaceSize;
                    break;

                    case PropertyIndex.MeshVertexIndex:
                    // Same one-based display as the face index, undone in the setter.
                    value = mesh.VertexIndex + 1;
                    break;

                    case PropertyIndex.PolygonMeshRowCount:
                    value = mesh.DwgPolygonMeshRowCount;
                    break;

                    case PropertyIndex.PolygonMeshColCount:
                    value = mesh.DwgPolygonMeshColumnCount;
                    break;
                    }
                }
            return value;
            } // GetMeshInt32Delegate

        /// <summary>
        /// Setter for the two writable integers, the current face and vertex positions; writes to
        /// any other index are ignored.
        /// </summary>
        private void SetMeshInt32Delegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            Mesh mesh = instanceData as Mesh;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshFaceIndex:
                    // Converts the one-based input back and keeps it only in range: for a mesh
                    // with 4 faces, input 4 gives 3 and is stored, while 5 gives 4 and 0 gives -1,
                    // and both are dropped without error.
                    int newValue = value - 1;
                    if (newValue >= 0 && newValue < mesh.FaceCount)
                        mesh.FaceIndex = newValue;
                    break;

                    case PropertyIndex.MeshVertexIndex:
                    // Same rule against VertexCount: with 10 vertices, inputs 1 to 10 are accepted
                    // and others leave VertexIndex unchanged.
                    newValue = value - 1;
                    if (newValue >= 0 && newValue < mesh.VertexCount)
                        mesh.VertexIndex = newValue;
                    break;
                    }
                }
            } // SetMeshInt32Delegate


        /// <summary>
        /// Boolean delegate for planarity, polygon mesh closure, 3D face edge visibility and
        /// estimated volume; false for a non-mesh instance or any other index.
        /// </summary>
        private bool GetMeshBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            bool value = false;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshPlanar:
                    value = mesh.IsPlanar;
                    break;

                    case PropertyIndex.PolygonMeshRowsClosed:
                    value = mesh.DwgPolygonMeshRowsClosed;
                    break;

                    case PropertyIndex.PolygonMeshColsClosed:
                    value = mesh.DwgPolygonMeshColumnsClosed;
                    break;

                    case PropertyIndex.FaceVisibilityEdge1:
                    value = mesh.Dwg3dFaceVisibilityEdge1;
                    break;

                    case PropertyIndex.FaceVisibilityEdge2:
                    value = mesh.Dwg3dFaceVisibilityEdge2;
                    break;

                    case PropertyIndex.FaceVisibilityEdge3:
                    value = mesh.Dwg3dFaceVisibilityEdge3;
                    break;

                    case PropertyIndex.FaceVisibilityEdge4:
                    value = mesh.Dwg3dFaceVisibilityEdge4;
                    break;

                    case PropertyIndex.IsEstimatedVolume:
                    value = mesh.HasEstimatedVolume;
                    break;
                    }
                }
            return value;
            } // GetMeshBooleanDelegate

        /// <summary>
        /// Double delegate for mesh surface area, converted from square UORs to square meters; 0.0
        /// for a non-mesh instance or any other index.
        /// </summary>
        private double GetMeshDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            double value = 0.0;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                if (ind == PropertyIndex.MeshSurfaceArea)
                    {
                    value = PropertyManager.UORsSquaredToMetersSquared(mesh.SurfaceArea, mesh.GetModelReference());
                    }
                }
            return value;
            } // GetMeshDoubleDelegate

        /// <summary>
        /// Point delegate for per-face arrays and the current vertex; arrayIndex selects the
        /// position within the current face.
        /// </summary>
        private void GetMeshDPoint3dDelegate(out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            point = DPoint3d.Zero;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshFaceVertices:
                    // Face vertices are stored in UORs and converted to meters of the mesh's
                    // model.
                    point = mesh.GetVertexInCurrentFace(arrayIndex);
                    PropertyManager.UORsToMeters(ref point, mesh.GetModelReference());
                    break;

                    case PropertyIndex.MeshFaceNormals:
                    // Normals are returned as read, without unit conversion, unlike vertices.
                    point = mesh.GetNormalInCurrentFace(arrayIndex);
		            break;

                    case PropertyIndex.MeshFaceParameters:
                    // The two-dimensional parameter is widened into a point with z set to 0.0 so
                    // it fits the DPoint3d property type.
                    DPoint2d param = mesh.GetParameterInCurrentFace(arrayIndex);
                    point.x = param.x;
                    point.y = param.y;
                    point.z = 0.0;
                    break;

                    case PropertyIndex.MeshVertex:
                    // The current vertex follows VertexIndex and is converted to meters like face
                    // vertices.
                    point = mesh.CurrentVertex;
                    PropertyManager.UORsToMeters(ref point, mesh.GetModelReference());
                    break;
                    } // INDEX
                }
            } // GetMeshDPoint3dDelegate

        /// <summary>
        /// Point setter; only face vertices and the current vertex can be written, so writes to
        /// normals or parameters are ignored.
        /// </summary>
        private void SetMeshDPoint3dDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d point)
            {
            Mesh mesh = instanceData as Mesh;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshFaceVertices:
                    // The incoming point is in meters and is converted to UORs in place through
                    // the ref parameter before the mesh stores it, so the caller's point is left
                    // in UORs.
                    PropertyManager.MetersToUORs(ref point, mesh.GetModelReference());
                    mesh.SetVertexInCurrentFace(point, arrayIndex);
                    break;

                    case PropertyIndex.MeshVertex:
                    PropertyManager.MetersToUORs(ref point, mesh.GetModelReference());
                    mesh.CurrentVertex = point;
                    break;
                    } // INDEX
                }
            } // SetMeshDPoint3dDelegate

        /// <summary>
        /// Color delegate returning the color at arrayIndex of the current face; null for a
        /// non-mesh instance or any other index.
        /// </summary>
        private void GetMeshColorDelegate(out ElementColor color, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            color = null;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshFaceColors:
                    color = mesh.GetColorInCurrentFace(arrayIndex);
                    break;
                    } // INDEX
                }
            } // GetMeshColorDelegate

        /// <summary>
        /// Decides which mesh properties count as null; a non-mesh instance and every index not
        /// listed below report True.
        /// </summary>
        private LWIsNullReturnValue MeshPropNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            LWIsNullReturnValue isNull = LWIsNullReturnValue.True;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshSurfaceArea:
                    // Surface area is null whenever the mesh encloses a volume or has an estimated
                    // volume, so a closed mesh reports no surface area from this class.
                    isNull = (mesh.EnclosesVolume || mesh.HasEstimatedVolume) ? LWIsNullReturnValue.True : LWIsNullReturnValue.False;
                    break;

                    case PropertyIndex.MeshFaceVertices:
                    case PropertyIndex.MeshFaceVertexIndices:
                    // Face vertices and their indices are never null for a mesh.
                    isNull = LWIsNullReturnValue.False;
                    break;

                    case PropertyIndex.MeshFaceNormals:
                    case PropertyIndex.MeshFaceNormalIndices:
                    // Normals, parameters and colors, with their index strings, exist only when
                    // the mesh carries that data.
                    isNull = mesh.HasNormals ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;

                    case PropertyIndex.MeshFaceParameters:
                    case PropertyIndex.MeshFaceParameterIndices:
                    isNull = mesh.HasParameters ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;

                    case PropertyIndex.MeshFaceColors:
                    case PropertyIndex.MeshFaceColorIndices:
                    isNull = mesh.HasColors ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;

                    case PropertyIndex.PolygonMeshRowCount:
                    case PropertyIndex.PolygonMeshColCount:
                    case PropertyIndex.PolygonMeshRowsClosed:
                    case PropertyIndex.PolygonMeshColsClosed:
                    // Row and column data apply only when the mesh could be a DWG polygon mesh.
                    isNull = mesh.IsPossibleDwgPolygonMesh ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;

                    case PropertyIndex.FaceVisibilityEdge1:
                    case PropertyIndex.FaceVisibilityEdge2:
                    case PropertyIndex.FaceVisibilityEdge3:
                    case PropertyIndex.FaceVisibilityEdge4:
                    // The four edge visibility flags apply only when the mesh could be a DWG 3D
                    // face.
                    isNull = mesh.IsPossibleDwg3dFace ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;
                    case PropertyIndex.IsEstimatedVolume:
                    isNull = mesh.HasEstimatedVolume ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                    break;
                    }
                }

            return isNull;
            } // MeshPropNullDelegate

        /// <summary>
        /// Array length delegate for per-face arrays; 0 for a non-mesh instance or any other index.
        /// </summary>
        private int GetMeshArrayCountDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            int count = 0;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                switch (ind)
                    {
                    case PropertyIndex.MeshFaceVertices:
                    // One vertex per corner of the current face, so a quad gives 4.
                    count = mesh.CurrentFaceSize;
                    break;

                    case PropertyIndex.MeshFaceNormals:
                    // A face whose normal indices are constant shows one normal; otherwise one per
                    // corner. For a quad, that is 1 or 4, and 0 if the mesh has no normals;
                    // parameters and colors below follow the same rule.
                    count = mesh.HasNormals ? (mesh.AreFaceNormalIndicesConstant ? 1 : mesh.CurrentFaceSize) : 0;
                    break;

                    case PropertyIndex.MeshFaceParameters:
                    count = mesh.HasParameters ? (mesh.AreFaceParameterIndicesConstant ? 1 : mesh.CurrentFaceSize) : 0;
                    break;

                    case PropertyIndex.MeshFaceColors:
                    count = mesh.HasColors ? (mesh.AreFaceColorIndicesConstant ? 1 : mesh.CurrentFaceSize) : 0;
                    break;
                    } // INDEX
                }
            return count;
            } // GetMeshArrayCountDelegate

        /// <summary>
        /// String delegate that joins the current face's vertex, normal, parameter or color indices
        /// with ", "; empty for a non-mesh instance or any other index.
        /// </summary>
        private string GetMeshStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Mesh mesh = instanceData as Mesh;
            string value = string.Empty;
            if (null != mesh)
                {
                PropertyIndex ind = (PropertyIndex)propertyData;
                int count = mesh.CurrentFaceSize;
                string sep = ", ";
                // The array is sized by CurrentFaceSize for every index; a face of size 0 gives an
                // empty array, and string.Join then returns an empty string.
                string[] strings = new string[count];

                switch (ind)
                    {
                    case PropertyIndex.MeshFaceVertexIndices:
                    for (int i = 0; i < count; i++)
                        strings[i] = mesh.GetVertexIndexInCurrentFace(i).ToString();

                    // For a triangle whose vertex indices are 5, 6 and 7, the result is "5, 6, 7".
                    value = string.Join(sep, strings);
                    break;

                    case PropertyIndex.MeshFaceNormalIndices:
                    // With constant normal indices, only the index at position 0 is read and shown
                    // as a single number, which matches the count of 1 in
                    // GetMeshArrayCountDelegate.
                    if (mesh.AreFaceNormalIndicesConstant)
                        {
                        int inx = mesh.GetNormalIndexInCurrentFace(0);
                        value = inx.ToString();
                        }
                    else
                        {
                        for (int i = 0; i < count; i++)
                            strings[i] = mesh.GetNormalIndexInCurrentFace(i).ToString();

                        value = string.Join(sep, strings);
                        }
                    break;

                    case PropertyIndex.MeshFaceParameterIndices:
                    // Parameter indices follow the same constant or per-corner rule as normal
                    // indices.
                    if (mesh.AreFaceParameterIndicesConstant)
                        {
                        int inx = mesh.GetParameterIndexInCurrentFace(0);
                        value = inx.ToString();
                        }
                    else
                        {
                        for (int i = 0; i < count; i++)
                            strings[i] = mesh.GetParameterIndexInCurrentFace(i).ToString();

                        value = string.Join(sep, strings);
                        }
                    break;

                    case PropertyIndex.MeshFaceColorIndices:
                    // Color indices follow the same constant or per-corner rule as normal indices.
                    if (mesh.AreFaceColorIndicesConstant)
                        {
                        int inx = mesh.GetColorIndexInCurrentFace(0);
                        value = inx.ToString();
                        }
                    else
                        {
                        for (int i = 0; i < count; i++)
                            strings[i] = mesh.GetColorIndexInCurrentFace(i).ToString();

                        value = string.Join(sep, strings);
                        }
                    break;
                    } // INDEX
                }
            return value;
            } // GetMeshStringDelegate
        #endregion
        } // MstnElementPropertyEnabler
    } // Bentley.Properties
