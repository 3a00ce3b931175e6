/*
 * Builds cached lightweight EC class descriptions for indexed mesh elements and supplies the read
 * and null-check callbacks for tag elements, as one part of a partial property enabler. The mesh
 * summary class embeds a face-data struct and a vertex-data struct as properties. Every property
 * is bound to a lightweight type built from get and, for some, set delegates. GetMeshProperties
 * turns the cached classes into instances for one element and appends them to a list. The tag
 * delegates cast propertyData to a PropertyIndex, switch on it, and fall back to a zero, empty or
 * null default for unknown indexes or non-tag instances.
 */
using System;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.UI;

using Bentley.ECObjects.Lightweight;

using Bentley.General;
using Bentley.Geometry;

using BM = Bentley.MicroStation;

using BMI = Bentley.Interop.MicroStationDGN;


using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;

namespace Bentley.Properties
    {
    /// <summary>
    /// An ElementPropertyEnabler subclass that provides access to the properties of MicroStation elements
    /// </summary>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        // Mesh requires more complicated lightweight classes because they contain nested arrays, strings and non scalar

        #region Mesh Property and classes

        #region Classes
        private LightweightClass MeshFaceDataStruct
            {
            get
                {
                // The struct is built only on the first access and cached in m_meshFaceDataStruct,
                // so later calls return that same object. Any change to the types or delegates
                // below therefore takes effect only when the cache is empty.
                if (null == m_meshFaceDataStruct)
                    {
                    PropertyCategory    meshCategory = PropertyCategory.IndexedMesh;
                    // One count delegate is shared by both array types, so the point arrays and
                    // the color array get their lengths through the same callback.
                    LightweightArrayType.CountDelegate countDelegate = new LightweightArrayType.CountDelegate (GetMeshArrayCountDelegate);
                    LightweightInt32Type            meshInt32 = new LightweightInt32Type (GetMeshInt32Delegate, SetMeshInt32Delegate);
                    LightweightStringType           meshNativeString = new LightweightStringType (GetMeshStringDelegate, null);
                    LightweightDPoint3dType         meshDPoint3 = new LightweightDPoint3dType (GetMeshDPoint3dDelegate, SetMeshDPoint3dDelegate);
                    LightweightElementColorType     meshColorData = new LightweightElementColorType (GetMeshColorDelegate, null);
                    // This single point array type backs Vertices, Normals and Parameters, and the
                    // color array backs Colors. Changing either type changes every property built
                    // on it.
                    LightweightArrayType            meshPointArray = new LightweightArrayType (meshDPoint3, countDelegate);
                    LightweightArrayType            meshColorArray = new LightweightArrayType (meshColorData, countDelegate);

                    // We pass a null as a set delegate here because this lightweight type is for display only.  
                    // All setting is handled by the lightweight type that creates this one
                    meshDPoint3.IsNullDelegate = MeshPropNullDelegate;
                    meshColorData.IsNullDelegate = MeshPropNullDelegate;
                    // Points, colors and index strings share MeshPropNullDelegate. Together with
                    // SetDontShowNullProperties on the struct, this lets the pane skip any member
                    // that the delegate reports as null.
                    meshNativeString.IsNullDelegate = MeshPropNullDelegate;

                    m_meshFaceDataStruct = new LightweightClass ("MeshFaceData", true);
                    ECPropertyPane.SetDontShowNullProperties (m_meshFaceDataStruct);

                    // Only FaceIndex and Vertices pass false for the boolean argument. Every other
                    // face member passes true.
                    IECProperty faceIndexProp = AddProperty (m_meshFaceDataStruct, "FaceIndex", PropertyExtendedType.None, SortPriority.MeshFaceIndex, meshCategory, PropertyIndex.MeshFaceIndex, false, meshInt32);
                    AddProperty (m_meshFaceDataStruct, "FaceSize", PropertyExtendedType.None, SortPriority.MeshFaceSize, meshCategory, PropertyIndex.MeshFaceSize, true, meshInt32);
                    AddProperty (m_meshFaceDataStruct, "VertexIndices", PropertyExtendedType.None, SortPriority.MeshFaceVertexIndices, meshCategory, PropertyIndex.MeshFaceVertexIndices, true, meshNativeString);
                    IECProperty vertsProp = AddProperty (m_meshFaceDataStruct, "Vertices", PropertyExtendedType.None, SortPriority.MeshFaceVertices, meshCategory, PropertyIndex.MeshFaceVertices, false, meshPointArray);
                    AddProperty (m_meshFaceDataStruct, "NormalIndices", PropertyExtendedType.None, SortPriority.ContinuousLS, meshCategory, PropertyIndex.MeshFaceNormalIndices, true, meshNativeString);
                    IECProperty normalsProp = AddProperty (m_meshFaceDataStruct, "Normals", PropertyExtendedType.None, SortPriority.MeshFaceNormals, meshCategory, PropertyIndex.MeshFaceNormals, true, meshPointArray);
                    AddProperty (m_meshFaceDataStruct, "ParameterIndices", PropertyExtendedType.None, SortPriority.MeshFaceParameterIndices, meshCategory, PropertyIndex.MeshFaceParameterIndices, true, meshNativeString);
                    IECProperty paramsProp = AddProperty (m_meshFaceDataStruct, "Parameters", PropertyExtendedType.None, SortPriority.MeshFaceParameters, meshCategory, PropertyIndex.MeshFaceParameters, true, meshPointArray);
                    AddProperty (m_meshFaceDataStruct, "ColorIndices", PropertyExtendedType.None, SortPriority.MeshFaceColorIndices, meshCategory, PropertyIndex.MeshFaceColorIndices, true, meshNativeString);
                    IECProperty colorsProp = AddProperty (m_meshFaceDataStruct, "Colors", PropertyExtendedType.None, SortPriority.MeshFaceColors, meshCategory, PropertyIndex.MeshFaceColors, true, meshColorArray);

                    // Why do we need to flag the face index property to reload?  This tells the grid to reload the info if the count 
                    // of the array changes.  When this count changes, the entire set of data that can be shown is different, but
                    // the grid doesn't know this, so we need to flag it.  This won't cause the information to be refreshed, just the
                    // grid rows so we don't end up with edits happening to the wrong row

                    ECPropertyPane.SetRequiresReload (faceIndexProp);
                    // Vertices is flagged twice: its members get HasTrackPoints here, and the
                    // property itself gets HasSirefTracking below.
                    ECPropertyPane.SetMemberExtendedType (vertsProp, PropertyExtendedType.HasTrackPoints);
                    // Normals and Parameters share the ReadOnlyIfNotPolygon member type, so both
                    // follow one rule in the pane.
                    ECPropertyPane.SetMemberExtendedType (normalsProp, PropertyExtendedType.ReadOnlyIfNotPolygon);
                    ECPropertyPane.SetMemberExtendedType (paramsProp, PropertyExtendedType.ReadOnlyIfNotPolygon);
                    // Parameters reuse the DPoint3d array type, so the pane is told to ignore the
                    // Z component of each parameter point.
                    ECPropertyPane.SetIgnoreZ (paramsProp);
                    ECPropertyPane.SetMemberExtendedType (colorsProp, PropertyExtendedType.ColorOrNull);
                    ECPropertyPane.SetExtendedType (vertsProp, PropertyExtendedType.HasSirefTracking);
                    }
                return m_meshFaceDataStruct;
                }
            }

        private LightweightClass MeshVertexDataStruct
            {
            get
                {
                // Like the face struct, the vertex struct is built once and cached in
                // m_meshVertexDataStruct.
                if (null == m_meshVertexDataStruct)
                    {
                    PropertyCategory        meshCategory = PropertyCategory.IndexedMesh;
                    PropertyExtendedType    xyzPropType = PropertyExtendedType.HasTrackPoints;

                    // Unlike the summary class below, these int and point types have set
                    // delegates, so vertex index and position go through SetMeshInt32Delegate and
                    // SetMeshDPoint3dDelegate.
                    LightweightInt32Type    meshInt32 = new LightweightInt32Type (GetMeshInt32Delegate, SetMeshInt32Delegate);
                    LightweightDPoint3dType meshDPoint3 = new LightweightDPoint3dType (GetMeshDPoint3dDelegate, SetMeshDPoint3dDelegate);
                    
                    m_meshVertexDataStruct = new LightweightClass ("MeshVertexData", true);

                    IECProperty vertexProp = AddProperty (m_meshVertexDataStruct, "VertexIndex", PropertyExtendedType.None, SortPriority.MeshVertexIndex, meshCategory, PropertyIndex.MeshVertexIndex, false, meshInt32);
                    IECProperty vertexXyzProp = AddProperty (m_meshVertexDataStruct, "Vertex", xyzPropType, SortPriority.MeshVertex, meshCategory, PropertyIndex.MeshVertex, false, meshDPoint3);

                    // VertexIndex gets the same reload flag as FaceIndex, so the grid rebuilds its
                    // rows when the selected vertex changes.
                    ECPropertyPane.SetRequiresReload (vertexProp);
                    ECPropertyPane.SetAlwaysExpand (vertexXyzProp, true);
                    }
                return m_meshVertexDataStruct;
                }
            }

        private LightweightClass MeshClass
            {
            get
                {
                // Built once and cached in m_meshClass. Reading MeshFaceDataStruct and
                // MeshVertexDataStruct below forces both nested structs to be built on that first
                // call.
                if (null == m_meshClass)
                    {
                    PropertyCategory meshCategory = PropertyCategory.IndexedMesh;
                    PropertyExtendedType areaType = PropertyExtendedType.Area;
                    // All three summary types take null as the set delegate, so counts, area,
                    // planarity and the volume flag come only from the get delegates.
                    LightweightInt32Type meshInt32 = new LightweightInt32Type (GetMeshInt32Delegate, null);
                    LightweightBooleanType meshBool = new LightweightBooleanType (GetMeshBooleanDelegate, null);
                    LightweightDoubleType meshDouble = new LightweightDoubleType (GetMeshDoubleDelegate, null);

                    // meshBool backs both Planar and the volume warning.
                    // MeshVolumePropNullDelegate can return Null only for IsEstimatedVolume, so
                    // Planar is always reported as not null.
                    meshBool.IsNullDelegate = new IsNullDelegate (MeshVolumePropNullDelegate);
                    meshDouble.IsNullDelegate = MeshPropNullDelegate;

                    m_meshClass = new LightweightClass ("MstnMesh");
                    PropertyManager.SetElementReadOnlyDelegate (m_meshClass);
                    ECPropertyPane.SetDontShowNullProperties (m_meshClass);

                    // Some calls pass an extra trailing string after the lightweight type, while
                    // EdgeCount and the other edge counts do not.
                    AddProperty (m_meshClass, "VertexCount", PropertyExtendedType.None, SortPriority.ElementDescr, meshCategory, PropertyIndex.MeshVertexCount, true, meshInt32, "NumberOfVertices");
                    AddProperty (m_meshClass, "FaceCount", PropertyExtendedType.None, SortPriority.Level, meshCategory, PropertyIndex.MeshFaceCount, true, meshInt32, "NumberOfFaces");
                    AddProperty (m_meshClass, "EdgeCount", PropertyExtendedType.None, SortPriority.Color, meshCategory, PropertyIndex.MeshEdgeCount, true, meshInt32);
                    AddProperty (m_meshClass, "HiddenEdgeCount", PropertyExtendedType.None, SortPriority.Style, meshCategory, PropertyIndex.MeshHiddenEdgeCount, true, meshInt32);
                    AddProperty (m_meshClass, "BoundaryEdgeCount", PropertyExtendedType.None, SortPriority.Weight, meshCategory, PropertyIndex.MeshBoundaryEdgeCount, true, meshInt32);
                    AddProperty (m_meshClass, "InteriorEdgeCount", PropertyExtendedType.None, SortPriority.ElementClass, meshCategory, PropertyIndex.MeshInteriorEdgeCount, true, meshInt32);
                    AddProperty (m_meshClass, "SurfaceArea", areaType, SortPriority.SurfaceArea, meshCategory, PropertyIndex.MeshSurfaceArea, true, meshDouble);
                    AddYNProperty (m_meshClass, "Planar", PropertyExtendedType.None, SortPriority.Area, meshCategory, PropertyIndex.MeshPlanar, true, meshBool);

                    // The nested struct classes are passed as the property type, so each mesh
                    // instance exposes face and vertex data as structured members.
                    AddProperty (m_meshClass, "FaceData", PropertyExtendedType.None, SortPriority.MeshFaceData, meshCategory, PropertyIndex.MeshFaceData, false, MeshFaceDataStruct);
                    AddProperty (m_meshClass, "VertexData", PropertyExtendedType.None, SortPriority.MeshVertexData, meshCategory, PropertyIndex.MeshVertexData, false, MeshVertexDataStruct);

                    AddProperty (m_meshClass, "VolumeMayBeWrongDueToMissingOrDuplicateFacets", PropertyExtendedType.None, SortPriority.MeshIsEstimatedVolume, meshCategory,
                                PropertyIndex.IsEstimatedVolume, true, meshBool);
                    // Adds the grid and edge-visibility properties last, after all visible
                    // properties are registered.
                    meshClass_setPotentialDwgFieldProperties (m_meshClass);
                    }
                return m_meshClass;
                }
            }

        /// <summary>
        /// Appends eight properties for grid dimensions, closure and face edge visibility, each
        /// with default sort priority, and then hides all of them. It makes its own int and bool
        /// types with no set delegate. Both types use MeshPropNullDelegate, unlike the summary
        /// bool, which uses the volume delegate.
        /// </summary>
        private void meshClass_setPotentialDwgFieldProperties (LightweightClass meshClass)
            {
            PropertyCategory meshCategory = PropertyCategory.IndexedMesh;

            LightweightInt32Type meshInt32 = new LightweightInt32Type (GetMeshInt32Delegate, null);
            LightweightBooleanType meshBool = new LightweightBooleanType (GetMeshBooleanDelegate, null);
            // Need to set this delegates to handle the DWG exposures
            meshInt32.IsNullDelegate = MeshPropNullDelegate;
            meshBool.IsNullDelegate = MeshPropNullDelegate;

            IECProperty meshRowCountProp = AddProperty (meshClass, "GridRowCount", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.PolygonMeshRowCount, true, meshInt32, "MVertexCount");
            IECProperty meshColCountProp = AddProperty (meshClass, "GridColCount", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.PolygonMeshColCount, true, meshInt32, "NVertexCount");
            IECProperty meshRowClosedProp = AddYNProperty (meshClass, "GridRowsClosed", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.PolygonMeshRowsClosed, true, meshBool, "MClose");
            IECProperty meshColClosedProp = AddYNProperty (meshClass, "GridColsClosed", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.PolygonMeshColsClosed, true, meshBool, "NClose");
            // The four FaceVisEdge properties pass two more strings before the trailing name,
            // unlike the grid properties.
            IECProperty faceVisFlags1Prop = AddProperty (meshClass, "FaceVisEdge1", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.FaceVisibilityEdge1, true, meshBool, "Visible", "Hidden", "VisibilityEdge1");
            IECProperty faceVisFlags2Prop = AddProperty (meshClass, "FaceVisEdge2", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.FaceVisibilityEdge2, true, meshBool, "Visible", "Hidden", "VisibilityEdge2");
            IECProperty faceVisFlags3Prop = AddProperty (meshClass, "FaceVisEdge3", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.FaceVisibilityEdge3, true, meshBool, "Visible", "Hidden", "VisibilityEdge3");
            IECProperty faceVisFlags4Prop = AddProperty (meshClass, "FaceVisEdge4", PropertyExtendedType.None, default (SortPriority), meshCategory, PropertyIndex.FaceVisibilityEdge4, true, meshBool, "Visible", "Hidden", "VisibilityEdge4");

            // HideProperty is called with the same two true arguments for each of the eight
            // properties just added.
            ECPropertyPane.HideProperty (meshRowCountProp, true, true);
            ECPropertyPane.HideProperty (meshColCountProp, true, true);
            ECPropertyPane.HideProperty (meshRowClosedProp, true, true);
            ECPropertyPane.HideProperty (meshColClosedProp, true, true);
            ECPropertyPane.HideProperty (faceVisFlags1Prop, true, true);
            ECPropertyPane.HideProperty (faceVisFlags2Prop, true, true);
            ECPropertyPane.HideProperty (faceVisFlags3Prop, true, true);
            ECPropertyPane.HideProperty (faceVisFlags4Prop, true, true);
            }

        /// <summary>
        /// Decides whether the volume warning is shown. Every index other than IsEstimatedVolume
        /// returns NotNull at once. For that index, the flag is read through GetMeshBooleanDelegate
        /// and reported as Null when false. Example: a mesh whose flag is false yields Null, so
        /// with SetDontShowNullProperties the row is hidden; a flag of true shows the row.
        /// </summary>
        private LWIsNullReturnValue MeshVolumePropNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex index = (PropertyIndex) propertyData;
            if (index != PropertyIndex.IsEstimatedVolume)
                return LWIsNullReturnValue.NotNull;

            bool isVolume = GetMeshBooleanDelegate (instanceData, propertyData, arrayIndex, propVal);

            if (!isVolume)
                return LWIsNullReturnValue.Null;

            return LWIsNullReturnValue.NotNull;
            }

        #endregion

        /// <summary>
        /// Appends graphics header, locked, mesh and range instances in that order, each created
        /// from the same element, and always returns Success.
        /// </summary>
        private PropertyStatus GetMeshProperties (Bentley.ECObjects.Instance.ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
            {
            propertyList.Add (GraphicsHeaderClass.CreateInstance (mstnElement));
            propertyList.Add (LockedClass.CreateInstance (mstnElement));
            propertyList.Add (MeshClass.CreateInstance (mstnElement));
            propertyList.Add (RangeClass.CreateInstance (mstnElement));

            // If the element is not a Mesh, the list keeps only the four instances added above.
            Mesh mesh = mstnElement as Mesh;
            if (null != mesh)
                {
                bool hasEstimatedVolume = mesh.HasEstimatedVolume;

                // The encloses-volume instance is added when either the volume is estimated or the
                // mesh encloses a volume. HasEstimatedVolume is checked first, so EnclosesVolume
                // is read only when it is false.
                if (hasEstimatedVolume || mesh.EnclosesVolume)
                    propertyList.Add (EnclosesVolumeClass.CreateInstance (mstnElement));
                }
            return PropertyStatus.Success;
            }
        #endregion

        #region Tag related

        /// <summary>
        /// Every path assigns the out point, as C# requires. Origin and TagUserOrigin are read from
        /// the tag. Any other index, or an instance that is not a Tag, gives (0, 0, 0).
        /// </summary>
        private void GetTagPointDelegate (out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;
            if (null != tag)
                {
                switch ((PropertyIndex) propertyData)
                    {
                    case PropertyIndex.Origin:
                        point = tag.Origin;
                        // The conversion works on the point in place through ref, using the tag's
                        // own model reference. The same tag point can therefore give different
                        // meter values in models with different unit setups.
                        PropertyManager.UORsToMeters (ref point, tag.GetModelReference());
                        break;

                    case PropertyIndex.TagUserOrigin:
                        point = tag.UserOrigin;
                        PropertyManager.UORsToMeters (ref point, tag.GetModelReference());
                        break;

                    default:
                        point = new DPoint3d (0, 0, 0);
                        break;
                    }
                }
            else
                point = new DPoint3d (0, 0, 0);
            return;
            }

        /// <summary>
        /// Returns the tag set name, definition name or string value for the matching index. Any
        /// other index, or a non-tag instance, falls through to an empty string.
        /// </summary>
        private string GetTagStringDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;

            if (null != tag)
                {
                try
                    {
                    switch ((PropertyIndex) propertyData)
                        {
                        case PropertyIndex.TagSetName:
                            return tag.TagSetName;

                        case PropertyIndex.TagName:
                            return tag.TagDefinitionName;

                        case PropertyIndex.TagValue:
                            return tag.StringValue;
                        }
                    }
                catch (Exception ex)
                    {
                    // A failure while reading the tag is not rethrown. The exception message is
                    // returned as if it were the property value, so it appears in the string
                    // field.
                    return ex.Message;
                    }
                }
            return string.Empty;
            }

        /// <summary>
        /// Type, font and justification are returned as read from the tag, with no unit conversion.
        /// An unknown index or a non-tag gives 0.
        /// </summary>
        private int GetTagInt32Delegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;

            if (null != tag)
                {
                switch ((PropertyIndex) propertyData)
                    {
                    case PropertyIndex.TagType:
                        return tag.TagType;

                    case PropertyIndex.Font:
                        return tag.Font;

                    case PropertyIndex.Justification:
                        return tag.Justification;
                    }
                }
            return 0;
            }

        /// <summary>
        /// Width and Height are converted from UORs to meters with the tag's model reference. Any
        /// other index gives 0, which the caller cannot tell apart from a real zero size.
        /// </summary>
        private double GetTagDoubleDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;

            if (null != tag)
                {
                switch ((PropertyIndex) propertyData)
                    {
                    case PropertyIndex.Width:
                        return PropertyManager.UORsToMeters (tag.Width, tag.GetModelReference());

                    case PropertyIndex.Height:
                        return PropertyManager.UORsToMeters (tag.Height, tag.GetModelReference());
                    }
                }
            return 0;
            }

        /// <summary>
        /// Only IsAnnotation is handled. Every other index, and any non-tag instance, reads as
        /// false.
        /// </summary>
        private bool GetTagBooleanDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;

            if (null != tag)
                {
                switch ((PropertyIndex) propertyData)
                    {
                    case PropertyIndex.IsAnnotation:
                        return tag.IsAnnotation;
                    }
                }
            return false;
            }

        /// <summary>
        /// scale starts as null and is replaced only for AnnotationScale on a Tag. In that case
        /// Scale.FindByFactor looks up a scale object from the tag's AnnotationScale factor.
        /// </summary>
        private void GetTagScaleDelegate (out object scale, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            scale = null;

            Tag tag = instanceData as Tag;

            if (null != tag)
                {
                switch ((PropertyIndex) propertyData)
                    {
                    case PropertyIndex.AnnotationScale:
                        scale = Scale.FindByFactor (tag.AnnotationScale);
                        break;
                    }
                }

            return;
            }

        /// <summary>
        /// Controls whether the annotation scale is shown. It returns Null only for AnnotationScale
        /// on a Tag that is either not an annotation or sits in a model with
        /// IsPropagateAnnotationScale on. Example: an annotation tag in a model without propagation
        /// returns NotNull, so its scale is shown.
        /// </summary>
        private LWIsNullReturnValue TagScaleNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex index = (PropertyIndex) propertyData;
            if (index != PropertyIndex.AnnotationScale)
                return LWIsNullReturnValue.NotNull;

            // A non-tag instance is reported as NotNull rather than Null. GetTagScaleDelegate
            // would then return a null scale for it.
            if (!(instanceData is Tag))
                return LWIsNullReturnValue.NotNull;

            Tag tag = (Tag) instanceData;

            // If the tag is not an annotation, there is no annotation scale
            if (!tag.IsAnnotation)
                return LWIsNullReturnValue.Null;

            ModelReference model = tag.GetModelReference ();

            // If the model has propagate annotation scale on, the scale is not displayed
            if (model.IsPropagateAnnotationScale)
                return LWIsNullReturnValue.Null;

            return LWIsNullReturnValue.NotNull;
            }

        /// <summary>
        /// Returns NotNull for every property and instance, whatever the index.
        /// </summary>
        private LWIsNullReturnValue TagDisplayNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Tag tag = instanceData as Tag;
            PropertyIndex index = (PropertyIndex) propertyData;

            return LWIsNullReturnValue.NotNull;
            }
        #endregion
        }
    }
