/*
 * Supplies MicroStation element properties to the property manager as EC instances built from
 * lightweight class descriptions. Constructing the enabler registers it with the PropertyManager
 * singleton, and the Schema getter builds one schema from the per-element class properties on
 * first use and reuses it afterwards. The AddProperty family of helpers creates a property,
 * localizes its label, sets category, sort priority, DWG name and read-only state, and adds it to
 * a target class. Variants add an integer value list, boolean display strings, or a shared yes/no
 * or on/off attribute. GetProperties routes an element by type to a type-specific gatherer, then
 * appends named group and material instances when the category mask and element allow.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Geometry;
using Bentley.MicroStation;

namespace Bentley.Properties
{
	[InstanceOnLoad]
	public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
	{
        /// <summary>
        /// Together with the next constant this bounds the top 65,536 id values, 0xFFFFFFFFFFFF0000
        /// through 0xFFFFFFFFFFFFFFFF inclusive.
        /// </summary>
        const UInt64 SpecialElementIdSpaceEnd = 0xFFFFFFFFFFFFFFFF;
        const UInt64 SpecialElementIdSpaceStart = 0xFFFFFFFFFFFF0000;

        /// <summary>
        /// Marks the start of the top 2^32 id values, a range that contains the special range
        /// above.
        /// </summary>
        const UInt64 TentativeElementIdSpaceStart = 0xFFFFFFFF00000000;
		
        /// <summary>
        /// All 32 bits set, the same value as uint.MaxValue.
        /// </summary>
        const uint InvalidXAttributeId = 0xffffffff;

		/// <summary>
		/// Midnight on 1 January 1970; the seven-argument DateTime constructor gives it
		/// DateTimeKind.Unspecified.
		/// </summary>
		DateTime m_1Jan1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		LightweightDoubleType  m_doubleParamsType;
		LightweightDPoint3dType m_elementPointsType;
		LightweightDoubleType m_measurementType;
		LightweightElementColorType m_elementColorType;
		LightweightElementColorType m_detailingSymbolColorType;
		LightweightDPoint3dType m_vector3DType;
		LightweightDPoint3dType m_lengthVectorType;
        private LightweightClass m_segmentStruct;
		private LightweightClass m_lineStyleParamsStruct;
        private LightweightClass m_multilineProfileStruct;
        private LightweightClass m_multilineCapStruct;

		private LightweightClass m_meshFaceDataStruct;
		private LightweightClass m_meshVertexDataStruct;
		private LightweightClass m_bsplineUVDataStruct;
		private LightweightClass m_bsplineControlPointDataStruct;
		private LightweightClass m_bsplineControlPointStruct;
		private LightweightClass m_bsplineFitPointDataStruct;
		private LightweightClass m_bsplineKnotDataStruct;
		private LightweightClass m_bsplineStartEndPointDataStruct;
		private LightweightClass m_bsplineBoundaryDataStruct;
		private LightweightClass m_bsplineBoundaryData;
		private LightweightClass m_bsplineBoundaryCurveData;

		private LightweightClass m_lockedClass;
		private LightweightClass m_graphicsHeaderClass;
		private LightweightClass m_nonGraphicsHeaderClass;
		private LightweightClass m_lineSegmentsClass;
		private LightweightClass m_rangeClass;
		private LightweightClass m_closedBoundaryClass;
		private LightweightClass m_complexClass;
		private LightweightClass m_complexStringClass;
		private LightweightClass m_hasRotationClass;
		private LightweightClass m_hasScaleClass;
		private LightweightClass m_enclosesVolumeClass;
		private LightweightClass m_renderingMaterialClass;
		private LightweightClass m_assignedMaterialClass;
		private LightweightClass m_faceAttachedMaterialClass;
        private LightweightClass m_materialProjectionOriginClass;
        private LightweightClass m_materialProjectionSizeClass;
        private LightweightClass m_materialProjectionAngleClass;
        private LightweightClass m_materialProjectionGroupClass;
        private LightweightClass m_materialProjectionMappingClass;
        private LightweightClass m_cellClass;
		private LightweightClass m_sharedCellDefinitionClass;
		private LightweightClass m_sharedCellInstanceClass;
		private LightweightClass m_ellipseClass;
		private LightweightClass m_arcClass;		
		private LightweightClass m_textClass;
		private LightweightClass m_coneClass;
		private LightweightClass m_surfaceClass;
		private LightweightClass m_multilineClass;
		private LightweightClass m_pointStringClass;
		private LightweightClass m_bsplineCurveClass;		
		private LightweightClass m_bsplineSurfaceClass;
		private LightweightClass m_viewClass;
		private LightweightClass m_meshClass;
		private LightweightClass m_hatchRegionClass;
		private LightweightClass m_namedGroupInfoClass;
		private LightweightClass m_tagClass;
		private LightweightClass m_dimensionClass;
		private LightweightClass m_noteClass;
		private LightweightClass m_oleElementClass;
        private LightweightClass m_refAttachClass;
		private LightweightClass m_sectionClipClass;
        private LightweightClass m_dynamicViewSettingsClass;
		private IECInstance m_contentsCategory;
		private IECInstance m_formattingCategory;
		private IECInstance m_yesNoAttribute;
		private IECInstance m_onOffAttribute;
		/// <summary>
		/// Null until the Schema getter first runs, then holds the one schema that every later call
		/// returns.
		/// </summary>
		private ECSchema m_schema;

		private IECInstance m_textStringEditorET;		

		/// <summary>
		/// Every instance registers itself with the PropertyManager singleton while it is being
		/// constructed, so no separate registration call is needed.
		/// </summary>
		public MstnElementPropertyEnabler()
			: base("MstnProp", "MicroStation Properties")
		{
			PropertyManager.Instance.AddElementPropertyEnabler(this);
		}

        public override IECSchema Schema
        {
            get
            {
                // Only the first call builds the schema; each class getter below is therefore read
                // once for schema construction.
                if (null == m_schema)
                {
                    // The schema is named BaseElementSchema, version 1.0, with the prefix
                    // baseElem.
                    m_schema = new ECSchema("BaseElementSchema", 1, 0, "baseElem");
                    m_schema.AddClass(GraphicsHeaderClass);
                    m_schema.AddClass(NonGraphicsHeaderClass);
                    m_schema.AddClass(LockedClass);
                    m_schema.AddClass(ClosedBoundaryClass);
                    m_schema.AddClass(RenderingMaterialClass);
                    m_schema.AddClass(AssignedMaterialClass);
                    m_schema.AddClass(FaceAttachedMaterialClass);
                    m_schema.AddClass(LineSegmentsClass);
                    m_schema.AddClass(ComplexClass);
                    m_schema.AddClass(ComplexStringClass);
                    m_schema.AddClass(HasRotationClass);
                    m_schema.AddClass(HasScaleClass);
                    m_schema.AddClass(EnclosesVolumeClass);
                    m_schema.AddClass(RangeClass);
                    m_schema.AddClass(MaterialProjectionOriginClass);
                    m_schema.AddClass(MaterialProjectionSizeClass);
                    m_schema.AddClass(MaterialProjectionAngleClass);
                    m_schema.AddClass(MaterialProjectionGroupClass);
                    m_schema.AddClass(MaterialProjectionMappingClass);
                    m_schema.AddClass(CellClass);
                    m_schema.AddClass(ArcClass);
                    m_schema.AddClass(EllipseClass);
                    m_schema.AddClass(BSplineCurveClass);
                    m_schema.AddClass(BSplineSurfaceClass);
                    m_schema.AddClass(TextClass);
                    m_schema.AddClass(ConeClass);
                    m_schema.AddClass(SurfaceClass);
                    m_schema.AddClass(MultilineClass);
                    m_schema.AddClass(PointStringClass);
                    m_schema.AddClass(ViewClass);
                    m_schema.AddClass(SharedCellDefinitionClass);
                    m_schema.AddClass(SharedCellInstanceClass);
                    m_schema.AddClass(MeshClass);
                    m_schema.AddClass(TagClass);
                    m_schema.AddClass(DimensionClass);
                    m_schema.AddClass(HatchRegionClass);
                    m_schema.AddClass(NoteClass);
                    m_schema.AddClass(OleElementClass);
                    m_schema.AddClass(ReferenceAttachmentClass);
                    m_schema.AddClass(NamedGroupInfoClass);
                    m_schema.AddClass(DynamicViewSettingsClass);
                    m_schema.AddClass(SectionClipClass);
                    // TrimToSize runs only after every class has been added.
                    m_schema.TrimToSize();
                }
                return m_schema;
            }
        }

		/// <summary>
		/// The core builder that the other helpers route through. The property is fully configured
		/// before being added to the class, and it is returned so callers can attach attributes or
		/// override the category afterwards.
		/// </summary>
		private static LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
		{
			LightweightProperty p = new LightweightProperty(name, lwType, index);
			// An extended type of 0 means none, so SetExtendedType is not called in that case.
			if( extendedType != 0 )
				p.SetExtendedType(extendedType);

			// A localized label replaces the display label only when the lookup returns non-null;
			// otherwise the property's own default label is kept.
			string label = PropertyManager.GetLocalizedString(name);
			if (null != label)
				p.DisplayLabel = label;

			p.SetCategory( category );
			p.SetPriority((int)sortPriority);
			p.SetDWGPropertyName(dwgName);
			p.IsReadOnly = readOnly;

			// Adding the same name twice to one class depends on LightweightClass.Add behaviour,
			// which this helper does not check.
			targetClass.Add( p );

			return p;
		}

		/// <summary>
		/// Passes 0 as the enum category, then applies the category given as an IECInstance on the
		/// returned property.
		/// </summary>
		LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
		{
			LightweightProperty p = AddProperty(targetClass, name, extendedType, sortPriority, 0, index, readOnly, lwType, dwgName);
			p.SetCategory(category);
			return p;
		}

		/// <summary>
		/// Built lazily from the localized "On" and "Off" strings. The single instance is shared by
		/// every property that uses the on/off display.
		/// </summary>
		IECInstance OnOffAttribute
		{
			get
			{
				if (null == m_onOffAttribute)
				{
					m_onOffAttribute = ECPropertyPane.CreateBooleanDisplayStringsAttribute(PropertyManager.GetLocalizedString("On"), PropertyManager.GetLocalizedString("Off"));
				}

				return m_onOffAttribute;
			}
		}

		/// <summary>
		/// Same as AddPropertyNSCategory, but it also attaches the shared on/off attribute, so a
		/// boolean shows On or Off instead of its raw value.
		/// </summary>
		LightweightProperty AddOnOffPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
		{
			LightweightProperty p = AddProperty( targetClass, name, extendedType, sortPriority, 0, index, readOnly, lwType, dwgName );
			p.SetCustomAttribute(OnOffAttribute);
			p.SetCategory(category);
			return p;
		}

		/// <summary>
		/// Takes the extended type as an IECInstance instead of the enum. It passes 0 for the enum
		/// so the core helper skips SetExtendedType, and then applies the instance form.
		/// </summary>
		LightweightProperty AddPropertyNSCategoryExtendedType(LightweightClass targetClass, string name, IECInstance extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string dwgName)
		{
			LightweightProperty p = AddProperty( targetClass, name, 0, sortPriority, 0, index, readOnly, lwType, dwgName);
			p.SetCategory(category);
			p.SetExtendedType(extendedType);
			return p;
		}

		/// <summary>
		/// Enumerated-integer form of the core helper; it matches it step by step apart from the
		/// value list.
		/// </summary>
		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string[] enumStringArray, int[] enumArray, string dwgName)
		{
			LightweightProperty p = new LightweightProperty(name, lwType, index);
			if( extendedType != 0 )
				p.SetExtendedType( extendedType );

			// The value list is set only when both arrays are non-null; if either is null, the
			// property has no standard values. The helper does not compare the two array lengths.
			if( enumArray != null && enumStringArray != null )
				p.SetStandardIntValues(true, enumStringArray, enumArray);

			string label = PropertyManager.GetLocalizedString(name);
			if (null != label)
				p.DisplayLabel = label;

			p.SetCategory( category );
			p.SetPriority((int)sortPriority);
			p.SetDWGPropertyName(dwgName);			
			p.IsReadOnly = readOnly;

			targetClass.Add( p );

			return p;
		}

		/// <summary>
		/// Enum-list counterpart of AddPropertyNSCategory: the enum category 0 is passed through,
		/// and the IECInstance category is applied on the returned property.
		/// </summary>
		LightweightProperty AddPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, IECLightweightType lwType, string[] enumStringArray, int[] enumArray, string dwgName)
		{
			LightweightProperty p = AddProperty(targetClass, name, extendedType, sortPriority, 0, index, readOnly, lwType, enumStringArray, enumArray, dwgName);
			p.SetCategory(category);
			return p;
		}

		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, IECLightweightType lwType, bool alwaysExpand, bool expandArrayMembers, string dwgName)
		{  

			return AddProperty( targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, dwgName );
		}

		/// <summary>
		/// Looks up both display-string keys on every call and stores the strings on this one
		/// property, unlike the cached yes/no and on/off attributes.
		/// </summary>
		LightweightProperty AddProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType, string trueStringKey, string falseStringKey, string dwgName)
		{
			LightweightProperty p = AddProperty( targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, dwgName );

			p.SetBooleanDisplayStrings( PropertyManager.GetLocalizedString(trueStringKey), PropertyManager.GetLocalizedString(falseStringKey) );

			return p;
		}

		/// <summary>
		/// Created on first use from the localized "Yes" and "No" strings, then shared by every
		/// property added through AddYNProperty.
		/// </summary>
		IECInstance YesNoAttribute
		{
			get
			{
				if (null == m_yesNoAttribute)
				{
					m_yesNoAttribute = ECPropertyPane.CreateBooleanDisplayStringsAttribute(PropertyManager.GetLocalizedString("Yes"), PropertyManager.GetLocalizedString("No"));
				}

				return m_yesNoAttribute;
			}
		}

		/// <summary>
		/// Adds a boolean property and attaches the shared yes/no attribute, so the value displays
		/// as Yes or No.
		/// </summary>
		LightweightProperty AddYNProperty(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, PropertyCategory category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType, string dwgName)
		{
			LightweightProperty p = AddProperty(targetClass, name, extendedType, sortPriority, category, index, readOnly, lwType, dwgName);

			p.SetCustomAttribute(YesNoAttribute);

			return p;
		}

		/// <summary>
		/// Builds through AddYNProperty with enum category 0, then applies the IECInstance
		/// category.
		/// </summary>
		LightweightProperty AddYNPropertyNSCategory(LightweightClass targetClass, string name, PropertyExtendedType extendedType, SortPriority sortPriority, IECInstance category, PropertyIndex index, bool readOnly, LightweightBooleanType lwType, string dwgName)
		{
			LightweightProperty p = AddYNProperty(targetClass, name, extendedType, sortPriority, 0, index, readOnly, lwType, dwgName);
			p.SetCategory(category);
			return p;
		}

		/// <summary>
		/// Appends instances to propertyList and never clears it, so callers receive whatever was
		/// already in the list plus the new entries. The element type chooses one gatherer; named
		/// group and material instances are then added independently of that choice.
		/// </summary>
		public override PropertyStatus GetProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
		{
			switch (mstnElement.Type)
			{
				case Element.ElementType.Cell:
                    // Cell-type elements are checked against Brep, HatchRegion, Note and
                    // OleElement in that order, and the first match wins. Anything else falls
                    // through to the generic cell gatherer.
                    if( mstnElement is Brep )
                        GetBrepProperties( propertyList, mstnElement, categoryMask );
                    else if( mstnElement is HatchRegion )
                        GetHatchRegionProperties( propertyList, mstnElement, categoryMask );
                    else if( mstnElement is Note )
                        GetNoteProperties( propertyList, mstnElement, categoryMask );
                    else if ( mstnElement is OleElement )
                        GetOleElementProperties( propertyList, mstnElement, categoryMask );
                    else
					    GetCellProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.SharedCell:
					GetSharedCellDefProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.SharedCellRef:
					GetSharedCellInstanceProperties(propertyList, mstnElement, categoryMask);
					break;
				// Lines and line strings share one gatherer, just as Text and TextNode share
				// GetTextProperties below.
				case Element.ElementType.Line:
				case Element.ElementType.LineString:
					GetLinearElementProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.PointString:
					GetPointStringProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Shape:
					GetShapeProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Ellipse:
					GetEllipseProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Arc:
					GetArcProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Text:
				case Element.ElementType.TextNode:
					GetTextProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Surface:
					GetSurfaceProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Solid:
					GetSolidProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Cone:
					GetConeProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Multiline:
					GetMultilineProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.View:
					GetViewProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.ComplexShape:
					GetComplexShapeProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.ComplexString:
					GetComplexStringProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.BsplineCurve:
					GetBSplineCurveProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.BsplineSurface:
					GetBSplineSurfaceProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Mesh:
					GetMeshProperties(propertyList, mstnElement, categoryMask);
					break;
				// RasterComponent elements are handled by GetReferenceProperties.
				case Element.ElementType.RasterComponent:
					GetReferenceProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Tag:
					GetTagProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.Dimension:
					GetDimensionProperties(propertyList, mstnElement, categoryMask);
					break;
				case Element.ElementType.ClipPlane:
					// Only a ClipPlane that is a SectionClip gets section clip properties; every
					// other ClipPlane gets the default set, the same as unlisted types.
					if( mstnElement is SectionClip )
                        GetSectionClipProperties( propertyList, mstnElement, categoryMask );
                    else				
					    GetDefaultProperties(propertyList, mstnElement, categoryMask);
                    break;
				default:
					GetDefaultProperties(propertyList, mstnElement, categoryMask);
					break;
			}

            // Named group information is added only for graphics elements, and only when the mask
            // includes the NamedGroup bit. For example, a non-graphics element gets none even with
            // that bit set.
            if ( mstnElement.IsGraphics && ( 0 != ( categoryMask & PropertyCategory.NamedGroup ) ) )
                AddNamedGroupInformation(propertyList, mstnElement, categoryMask);

            string shaderName = null, paletteName = null;

            // Because of the short-circuit, GetMaterialInfo is called only for non-renderable
            // elements, and a return of 0 lets them still get material properties. The two name
            // outputs are not read afterwards.
            if (mstnElement.IsRenderable || (0 == mstnElement.GetMaterialInfo(ref shaderName, ref paletteName)))
                GetMaterialProperties(propertyList, mstnElement, categoryMask);

			// Success is returned on every path that returns. The results of the per-type
			// gatherers are not inspected.
			return PropertyStatus.Success;
		}

        /// <summary>
        /// Every addition here depends on the Appearance bit; without it the method adds nothing,
        /// whatever the element supports.
        /// </summary>
        void GetMaterialProperties(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
        {
            if (0 != (categoryMask & PropertyCategory.Appearance))
            {
                // Attachment and assignment are checked separately, so an element can contribute
                // neither, either or both instances.
                if (mstnElement.CanHaveMaterialAttachment )
                    propertyList.Add(this.RenderingMaterialClass.CreateInstance(mstnElement));

                if (mstnElement.CanHaveMaterialAssignment )
                    propertyList.Add(this.AssignedMaterialClass.CreateInstance(mstnElement));

                // These locals only receive GetMaterialProjectionInfo's outputs. Only mode is read
                // afterwards, and each projection class builds its own instance from the element.
                int mode = 0, flags = 0, attachment = 0;
                DMatrix3d matrix = new DMatrix3d();
                DPoint3d projectionOrigin = new DPoint3d(), projectionSize = new DPoint3d();
                
                // All five projection instances are added together, and only when the call returns
                // 0 and mode is positive. For example, a 0 return with mode 0 adds none of them,
                // and so does a nonzero return with mode 2.
                if ((0 == mstnElement.GetMaterialProjectionInfo(ref mode, ref projectionOrigin, ref projectionSize, ref matrix, ref flags, ref attachment)) && (0 < mode))
                {
                    propertyList.Add(this.MaterialProjectionOriginClass.CreateInstance(mstnElement));
                    propertyList.Add(this.MaterialProjectionSizeClass.CreateInstance(mstnElement));
                    propertyList.Add(this.MaterialProjectionAngleClass.CreateInstance(mstnElement));
                    propertyList.Add(this.MaterialProjectionGroupClass.CreateInstance(mstnElement));
                    propertyList.Add(this.MaterialProjectionMappingClass.CreateInstance(mstnElement));
                }
            }
        }
    }
}
