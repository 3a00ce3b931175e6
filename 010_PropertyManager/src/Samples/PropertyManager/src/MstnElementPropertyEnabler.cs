/*
 * Describes hatch regions and named-group membership as lightweight EC classes for a property
 * pane, and supplies the callbacks that read and write dynamic view settings. `HatchRegionClass`
 * and `NamedGroupInfoClass` are built on first access, cached in `m_hatchRegionClass` and
 * `m_namedGroupInfoClass`, and reused after that. `GetHatchRegionProperties` turns a hatch region
 * element into a list of property instances drawn from several of these classes. Each get, set or
 * read-only callback casts its instance data to the backing object and its property data to a
 * `PropertyIndex`, then switches on that index to pick the field. A dynamic view setting becomes
 * read-only when its model is read-only or when its section's display flag is off.
 */
namespace Bentley.Properties
{
	using System.Windows.Forms;
	using Bentley.ECObjects;
	using Bentley.ECObjects.Schema;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.UI;
	using Bentley.ECObjects.Lightweight;
	using Bentley.Geometry;
	using Bentley.Internal.MicroStation;
	using Bentley.Internal.MicroStation.Elements;
	using Bentley.MicroStation.WinForms.ECPropertyPane;
	using MstnElement = Bentley.Internal.MicroStation.Elements.Element;
	using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;
	using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;

	public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
		{
		/// <summary>
		/// Built only on the first read, when `m_hatchRegionClass` is still null. Later reads
		/// return the cached class, so the extended types, type converters and properties below are
		/// registered once per enabler rather than once per element.
		/// </summary>
		LightweightClass HatchRegionClass
			{
			get
				{
				if (m_hatchRegionClass == null)
					{
					// Every hatch property added below is placed in this single "PatternParams"
					// category.
					IECInstance contentCategory = ECPropertyPane.CreateCategory ("PatternParams", PropertyManager.GetLocalizedString ("PatternParams"), null, 100000);
					PropertyExtendedType doubleType = PropertyExtendedType.Angle;
					PropertyExtendedType vertexType = PropertyExtendedType.Distance;
					PropertyExtendedType pointType = PropertyExtendedType.Location;
					// Values and names pair by position, so a stored style of 0 displays as
					// "Normal", 1 as "Outer" and 2 as "Ignore". Both arrays are passed together
					// for `HatchStyle`.
					int [] noIrregularityValues = { 0, 1, 2 };
					string [] noIrregularityNames = { PropertyManager.GetLocalizedString ("Normal"),
															PropertyManager.GetLocalizedString ("Outer"),
															PropertyManager.GetLocalizedString ("Ignore")};
					// Same pairing for `HatchSource`: 0 shows "FromCell" and 3 shows
					// "UserDefined".
					int [] hatchSourceValues = { 0, 1, 2, 3 };
					string [] hatchSourceNames = { PropertyManager.GetLocalizedString ("FromCell"),
														PropertyManager.GetLocalizedString ("FromFile"),
														PropertyManager.GetLocalizedString ("Filled"),
														PropertyManager.GetLocalizedString ("UserDefined") };
					// Each extended type name gets a type converter here, and is attached to the
					// `HatchName` and `HatchCell` properties once those properties exist.
					const string HATCH_NAME_TYPE_NAME = "HatchName";
					const string HATCH_CELL_TYPE_NAME = "HatchCell";
					IECInstance extendedTypeHatchName = ECPropertyPane.CreateExtendedType (HATCH_NAME_TYPE_NAME);
					ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeHatchName, typeof (HatchNameTypeConverter));
					IECInstance extendedTypeHatchCell = ECPropertyPane.CreateExtendedType (HATCH_CELL_TYPE_NAME);
					ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeHatchCell, typeof (HatchCellTypeConverter));

					m_hatchRegionClass = new LightweightClass ("MstnHatchRegion");
					PropertyManager.SetElementReadOnlyDelegate(m_hatchRegionClass);

                    ECPropertyPane.SetDontShowNullProperties(m_hatchRegionClass);

					// One wrapper per value kind, each shared by every hatch property of that
					// kind. The get and set callbacks therefore receive the property data given to
					// `AddPropertyNSCategory`, a `PropertyIndex`, to tell the properties apart.
					LightweightStringType hatchStringType = new LightweightStringType (GetHatchStringDelegate, SetHatchStringDelegate);
					LightweightDoubleType hatchDoubleType = new LightweightDoubleType (GetHatchDoubleDelegate, SetHatchDoubleDelegate);
					LightweightDPoint3dType hatchPointType = new LightweightDPoint3dType (GetHatchPointDelegate, SetHatchPointDelegate);
					LightweightInt32Type hatchInt32Type = new LightweightInt32Type (GetHatchInt32Delegate, SetHatchInt32Delegate);
					LightweightBooleanType hatchBooleanType = new LightweightBooleanType (GetHatchBooleanDelegate, SetHatchBooleanDelegate);

                    // All five value types share this one null check. Together with
                    // `SetDontShowNullProperties` above, it decides which hatch properties are
                    // left out of the pane.
                    IsNullDelegate HatchistNotNullDelegate = new IsNullDelegate(HatchNullDelegate);
					hatchStringType.IsNullDelegate = HatchistNotNullDelegate;
					hatchDoubleType.IsNullDelegate = HatchistNotNullDelegate;
					hatchPointType.IsNullDelegate = HatchistNotNullDelegate;
					hatchBooleanType.IsNullDelegate = HatchistNotNullDelegate;
					hatchInt32Type.IsNullDelegate = HatchistNotNullDelegate;

					// The result is kept so that `HatchSource` can be marked as needing a reload
					// at the end of the setup.
					IECProperty propHatchSource = AddPropertyNSCategory (m_hatchRegionClass, "HatchSource", PropertyExtendedType.Value, SortPriority.HatchSource, contentCategory, PropertyIndex.HatchSource, false, hatchInt32Type, hatchSourceNames, hatchSourceValues, null);

					// `propHatchName` and `propHatchCell` are kept because their extended types
					// can be attached only after the properties have been created.
					IECProperty propHatchName = AddPropertyNSCategory (m_hatchRegionClass, "HatchName", PropertyExtendedType.Value, SortPriority.Level, contentCategory, PropertyIndex.HatchName, false, hatchStringType, "PatternName");

					IECProperty propHatchCell = AddPropertyNSCategory (m_hatchRegionClass, "HatchCell", PropertyExtendedType.Value, SortPriority.Level, contentCategory, PropertyIndex.HatchCell, false, hatchStringType, null);

					AddPropertyNSCategory (m_hatchRegionClass, "HatchScale", PropertyExtendedType.Value, SortPriority.Color, contentCategory, PropertyIndex.HatchScale, false, hatchDoubleType, "PatternScale");

					AddPropertyNSCategory (m_hatchRegionClass, "HatchSpace", vertexType, SortPriority.Style, contentCategory, PropertyIndex.HatchSpace, false, hatchDoubleType, "PatternSpace");

					AddPropertyNSCategory (m_hatchRegionClass, "HatchCross", PropertyExtendedType.Value, SortPriority.Weight, contentCategory, PropertyIndex.HatchCross, false, hatchBooleanType, "PatternDouble");

					AddPropertyNSCategory (m_hatchRegionClass, "HatchAngle", doubleType, SortPriority.ElementClass, contentCategory, PropertyIndex.HatchAngle, false, hatchDoubleType, "PatternAngle");

					AddPropertyNSCategory (m_hatchRegionClass, "HatchAssoc", PropertyExtendedType.Value, SortPriority.Template, contentCategory, PropertyIndex.HatchAssoc, true, hatchBooleanType, "AssociativeHatch");

					AddPropertyNSCategory (m_hatchRegionClass, "HatchOrigin", pointType, SortPriority.FillType, contentCategory, PropertyIndex.HatchOrigin, false, hatchPointType, null);

					AddPropertyNSCategory (m_hatchRegionClass, "HatchStyle", PropertyExtendedType.Value, SortPriority.Transparency, contentCategory, PropertyIndex.HatchStyle, true, hatchInt32Type, noIrregularityNames, noIrregularityValues, "HatchStyle");

					// Kept in `prop` so that the Z component can be ignored and the row hidden
					// below. The property still exists in the class, but the pane does not list
					// it.
					IECProperty prop = AddPropertyNSCategory (m_hatchRegionClass, "HatchEcsOrigin", pointType, SortPriority.Radius, contentCategory, PropertyIndex.HatchEcsOrigin, true, hatchPointType, "Origin");

					////////////////////////////////////////
					// specifying extended types
					////////////////////////////////////////

					/////////////// HatchName
					ECPropertyPane.SetExtendedType (propHatchName, extendedTypeHatchName);

					/////////////// HatchCell
					ECPropertyPane.SetExtendedType (propHatchCell, extendedTypeHatchCell);

					/////////////// HatchEcsOrigin
					ECPropertyPane.SetIgnoreZ (prop);
					// Hiding comes after `SetIgnoreZ`, so the property carries both settings even
					// though it never appears as a row.
					ECPropertyPane.HideProperty (prop);

					// HatchName and HatchCellName properties need to be reloaded when the hatch source is changed
					ECPropertyPane.SetRequiresReload (propHatchSource);
					}
				// Returns the same class object on every call after the first.
				return m_hatchRegionClass;
				}
			}


			/// <summary>
			/// Gets the hatch region properties from an MstnElement.
			/// </summary>
			/// <param name="propertyList">list to fill with properties</param>
			/// <param name="mstnElement">element to use in gathering properties</param>
			/// <param name="categoryMask">mask of categories to use in gathering properties</param>
			/// <returns>success if any properties were added, NoProperties if none were returned</returns>
			public PropertyStatus GetHatchRegionProperties (ECInstanceList propertyList, MstnElement mstnElement, ECPropertyPane.PropertyCategory categoryMask)
			{
			// The `as` cast yields null for any element that is not a `HatchRegion`. That case
			// returns `NoProperties` without touching `propertyList`.
			HatchRegion hatchRegion = mstnElement as HatchRegion;
			if (null != hatchRegion)
				{
				// Instances are added in this order: graphics header, locked, complex, hatch.
				// Closed boundary is added after them only when the region encloses an area, so a
				// hatch region adds either four or five instances.
				propertyList.Add (GraphicsHeaderClass.CreateInstance (hatchRegion));
                propertyList.Add(LockedClass.CreateInstance(hatchRegion));
                propertyList.Add (ComplexClass.CreateInstance (hatchRegion));
				propertyList.Add (HatchRegionClass.CreateInstance (hatchRegion));
				if (hatchRegion.EnclosesArea)
					propertyList.Add (ClosedBoundaryClass.CreateInstance (mstnElement));
				return PropertyStatus.Success;
				}
			return PropertyStatus.NoProperties;
			}	

		/// <summary>
		/// Reads one propagation setting for one group. `arrayIndex` selects the group within the
		/// `Groups` array, and the `PropertyIndex` selects forward, backward or group propagation.
		/// </summary>
		private int GetNamedGroupIntDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			NamedGroupInfoCache namedGroupInfo = (NamedGroupInfoCache) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.NamedGroupForwardProp:
					{
					return namedGroupInfo.GetForwardPropagation (arrayIndex);
					}
				case PropertyIndex.NamedGroupBackwardProp:
					{
					return namedGroupInfo.GetBackwardPropagation (arrayIndex);
					}
				case PropertyIndex.NamedGroupGroupProp:
					{
					return namedGroupInfo.GetGroupPropagation (arrayIndex);
					}

				// An unrecognised index returns 0, which `propagateNames` in `NamedGroupInfoClass`
				// displays as "GroupLock".
				default:
					break;
				}

			return 0;
			}

		/// <summary>
		/// Writes a propagation value into the `NamedGroupInfoCache` for the group at `arrayIndex`.
		/// Any other index is ignored, and nothing is written.
		/// </summary>
		private void SetNamedGroupIntDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			NamedGroupInfoCache namedGroupInfo = (NamedGroupInfoCache) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.NamedGroupForwardProp:
					{
					namedGroupInfo.SetForwardPropagation (arrayIndex, value);
					break;
					}
				case PropertyIndex.NamedGroupBackwardProp:
					{
					namedGroupInfo.SetBackwardPropagation (arrayIndex, value);
					break;
					}
				case PropertyIndex.NamedGroupGroupProp:
					{
					namedGroupInfo.SetGroupPropagation (arrayIndex, value);
					break;
					}

				default:
					break;
				}
			}

		/// <summary>
		/// Supplies the name and description of the group at `arrayIndex`, and null for any other
		/// index. `stringType` is built with a null setter, so these strings are read but never
		/// written through it.
		/// </summary>
		private string GetNamedGroupStringDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			NamedGroupInfoCache namedGroupInfo = (NamedGroupInfoCache) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.NamedGroupName:
					{
					return namedGroupInfo.GetName (arrayIndex);
					}
				case PropertyIndex.NamedGroupDescription:
					{
					return namedGroupInfo.GetDescription (arrayIndex);
					}

				default:
					break;
				}

			return null;
			}

		/// <summary>
		/// Sizes the `Groups` array from the number of named groups that contain the element. The
		/// array length therefore follows the cache, not the property or index passed in.
		/// </summary>
		private int GetNamedGroupCountDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			NamedGroupInfoCache namedGroupInfo = (NamedGroupInfoCache) instanceData;
			return namedGroupInfo.GetNamedGroupsContainingCount();
			}

        /// <summary>
        /// Attached to `int32Propagate`, so all three propagation values of the group at
        /// `arrayIndex` become read-only together whenever the cache reports that group as
        /// read-only.
        /// </summary>
        private bool GroupIsReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            NamedGroupInfoCache namedGroupInfo = (NamedGroupInfoCache) instanceData;
            return namedGroupInfo.GetGroupReadOnly(arrayIndex);
            }

		/// <summary>
		/// Built lazily like `HatchRegionClass`. `NamedGroupMember` describes one group with five
		/// properties, and `NamedGroupInfo` holds a `Groups` array of those members. The array's
		/// length comes from `GetNamedGroupCountDelegate`.
		/// </summary>
		private LightweightClass NamedGroupInfoClass
			{
			get
				{
				if (m_namedGroupInfoClass == null)
					{
					PropertyCategory NamedGroupCategoryID = CategoryId.NamedGroups;
					LightweightStringType stringType = new LightweightStringType (GetNamedGroupStringDelegate, null);
					LightweightInt32Type.ValueDelegate getPropertyValueDelegate = new LightweightInt32Type.ValueDelegate (GetNamedGroupIntDelegate); ;
					LightweightInt32Type.SetDelegate setPropertyValueDelegate = new LightweightInt32Type.SetDelegate (SetNamedGroupIntDelegate);
					LightweightInt32Type int32Propagate = new LightweightInt32Type (getPropertyValueDelegate, setPropertyValueDelegate);

					// Stored propagation 0 displays "GroupLock", 1 "Never" and 2 "Always". All
					// three propagation properties share this one mapping.
					int[] propagateValues = { 0, 1, 2 };
					string[] propagateNames = { PropertyManager.GetLocalizedString ("GroupLock"),
                        PropertyManager.GetLocalizedString ("Never"),
                        PropertyManager.GetLocalizedString ("Always") };

					// Create and fill the NamedGroupMember sub class
					LightweightClass namedGroupMember = new LightweightClass ("NamedGroupMember", true);
                    // Set before the three propagation properties are added, so each of them uses
                    // the per-group read-only check.
                    int32Propagate.IsReadOnlyDelegate = new ReadOnlyDelegate(GroupIsReadOnlyDelegate);

					// The `Name` property is kept in `prop` and then hidden further down. It stays
					// part of the member structure but is not shown as its own row.
					IECProperty prop = AddProperty (namedGroupMember, "Name", PropertyExtendedType.Value, SortPriority.Level, NamedGroupCategoryID, PropertyIndex.NamedGroupName, true, stringType);
					AddProperty (namedGroupMember, "Description", PropertyExtendedType.Value, SortPriority.Color, NamedGroupCategoryID, PropertyIndex.NamedGroupDescription, true, stringType);
                    AddProperty(namedGroupMember, "ForwardProp", PropertyExtendedType.Value, SortPriority.Style, NamedGroupCategoryID, PropertyIndex.NamedGroupForwardProp, false, int32Propagate, propagateNames, propagateValues);
                    AddProperty(namedGroupMember, "BackwardProp", PropertyExtendedType.Value, SortPriority.Weight, NamedGroupCategoryID, PropertyIndex.NamedGroupBackwardProp, false, int32Propagate, propagateNames, propagateValues);
                    AddProperty(namedGroupMember, "GroupProp", PropertyExtendedType.Value, SortPriority.ElementClass, NamedGroupCategoryID, PropertyIndex.NamedGroupGroupProp, false, int32Propagate, propagateNames, propagateValues);
                    ECPropertyPane.HideProperty(prop);

					// Create and fill the NamedGroupsContainingElement class
					LightweightArrayType groupArray = new LightweightArrayType (namedGroupMember, GetNamedGroupCountDelegate);
					m_namedGroupInfoClass = new LightweightClass ("NamedGroupInfo");
					// Property data 0 is passed because the array count delegate does not switch
					// on an index.
					IECProperty propContainingElment = AddProperty (m_namedGroupInfoClass, "Groups", PropertyExtendedType.Value, SortPriority.NamedGroups, NamedGroupCategoryID, 0, false, groupArray);
					// fix up the extended types to both use special structure and array editors
					IECInstance extTypeArray = ECPropertyPane.CreateExtendedType ("NamedGroupArray");
					IECInstance extTypeStruct = ECPropertyPane.CreateExtendedType ("NamedGroupStruct");
					ECPropertyPane.SetExtendedType (propContainingElment, extTypeArray);
					ECPropertyPane.SetMemberExtendedType (propContainingElment, extTypeStruct);
					ECPropertyPane.SetExtendedTypeTypeConverter (extTypeStruct, typeof (NamedGroupStructTypeConverter));
					ECPropertyPane.SetExtendedTypeTypeConverter (extTypeArray, typeof (NamedGroupArrayTypeConverter));
					ECPropertyPane.SetExtendedTypeWinFormUIEditor (extTypeArray, typeof (PopupArrayEditor));
					}
				return m_namedGroupInfoClass;
				}
			}

		/// <summary>
		/// Copies a boolean onto the `DynamicViewSettingsProvider` flag chosen by the index. The
		/// twelve flags cover display, snap and locate for the forward, backward, cut and outside
		/// sections; an index outside these cases is ignored.
		/// </summary>
		private void SetDynamicViewSettingsBoolDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			DynamicViewSettingsProvider dvsProvider = (DynamicViewSettingsProvider) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.ForwardDisplay:
					{
					dvsProvider.ForwardDisplay = value;
					break;
					}
				case PropertyIndex.ForwardSnap:
					{
					dvsProvider.ForwardSnap = value;
					break;
					}
				case PropertyIndex.ForwardLocate:
					{
					dvsProvider.ForwardLocate = value;
					break;
					}
				case PropertyIndex.BackwardDisplay:
					{
					dvsProvider.BackwardDisplay = value;
					break;
					}
				case PropertyIndex.BackwardSnap:
					{
					dvsProvider.BackwardSnap = value;
					break;
					}
				case PropertyIndex.BackwardLocate:
					{
					dvsProvider.BackwardLocate = value;
					break;
					}
				case PropertyIndex.CutDisplay:
					{
					dvsProvider.CutDisplay = value;
					break;
					}
				case PropertyIndex.CutSnap:
					{
					dvsProvider.CutSnap = value;
					break;
					}
				case PropertyIndex.CutLocate:
					{
					dvsProvider.CutLocate = value;
					break;
					}
				case PropertyIndex.OutsideDisplay:
					{
					dvsProvider.OutsideDisplay = value;
					break;
					}
				case PropertyIndex.OutsideSnap:
					{
					dvsProvider.OutsideSnap = value;
					break;
					}
				case PropertyIndex.OutsideLocate:
					{
					dvsProvider.OutsideLocate = value;
					break;
					}
				}
			}

		/// <summary>
		/// Reads the flag matching the index. Any index not listed, including the display style
		/// indices, returns false.
		/// </summary>
		private bool GetDynamicViewSettingsBoolDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			DynamicViewSettingsProvider dvsProvider = (DynamicViewSettingsProvider) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.ForwardDisplay:
					return dvsProvider.ForwardDisplay;
				case PropertyIndex.ForwardSnap:
					return dvsProvider.ForwardSnap;
				case PropertyIndex.ForwardLocate:
					return dvsProvider.ForwardLocate;
				case PropertyIndex.BackwardDisplay:
					return dvsProvider.BackwardDisplay;
				case PropertyIndex.BackwardSnap:
					return dvsProvider.BackwardSnap;
				case PropertyIndex.BackwardLocate:
					return dvsProvider.BackwardLocate;
				case PropertyIndex.CutDisplay:
					return dvsProvider.CutDisplay;
				case PropertyIndex.CutSnap:
					return dvsProvider.CutSnap;
				case PropertyIndex.CutLocate:
					return dvsProvider.CutLocate;
				case PropertyIndex.OutsideDisplay:
					return dvsProvider.OutsideDisplay;
				case PropertyIndex.OutsideSnap:
					return dvsProvider.OutsideSnap;
				case PropertyIndex.OutsideLocate:
					return dvsProvider.OutsideLocate;
				}
			return false;
			}

		/// <summary>
		/// Returns true for every property while the element's model reference is read-only.
		/// Otherwise a section's display style, snap and locate are read-only while that section's
		/// display flag is off. Example: with `ForwardDisplay` false, `ForwardSnap` is read-only,
		/// while `ForwardDisplay` itself stays editable because the display flags are not in the
		/// switch.
		/// </summary>
		private bool DynamicViewSettingsReadonlyDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			DynamicViewSettingsProvider dvsProvider = (DynamicViewSettingsProvider) instanceData;
			MstnElement el = dvsProvider.Element;
            // A null model reference skips the model check and falls through to the per-section
            // rules.
            ModelReference modelRef = el.GetModelReference();
            if (modelRef != null && modelRef.IsReadOnly)
                return true;

			switch (propIndex)
				{
				case PropertyIndex.ForwardDisplayStyle:
				case PropertyIndex.ForwardSnap:
				case PropertyIndex.ForwardLocate:
				if (!dvsProvider.ForwardDisplay)
					return true;
				break;
				case PropertyIndex.BackwardDisplayStyle:
				case PropertyIndex.BackwardSnap:
				case PropertyIndex.BackwardLocate:
				if (!dvsProvider.BackwardDisplay)
					return true;
				break;
				case PropertyIndex.CutDisplayStyle:
				case PropertyIndex.CutSnap:
				case PropertyIndex.CutLocate:
				if (!dvsProvider.CutDisplay)
					return true;
				break;
				case PropertyIndex.OutsideDisplayStyle:
				case PropertyIndex.OutsideSnap:
				case PropertyIndex.OutsideLocate:
				if (!dvsProvider.OutsideDisplay)
					return true;
				break;
				}

			return false;
			}

		/// <summary>
		/// Stores the display style string for one of the four sections. Any other index leaves the
		/// provider unchanged.
		/// </summary>
		private void SetDisplayStyleStringDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			DynamicViewSettingsProvider dvsProvider = (DynamicViewSettingsProvider) instanceData;
			switch (propIndex)
				{
				case PropertyIndex.ForwardDisplayStyle:
					{
					dvsProvider.ForwardDisplayStyle = value;
					break;
					}
				case PropertyIndex.BackwardDisplayStyle:
					{
					dvsProvider.BackwardDisplayStyle = value;
					break;
					}
				case PropertyIndex.CutDisplayStyle:
					{
					dvsProvider.CutDisplayStyle = value;
					break;
					}
				case PropertyIndex.OutsideDisplayStyle:
					{
					dvsProvider.OutsideDisplayStyle = value;
					break;
					}
				}
			}

		/// <summary>
		/// `retval` stays null for any index other than the four display style indices.
		/// </summary>
		private string GetDisplayStyleStringDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
			{
			PropertyIndex propIndex = (PropertyIndex) propertyData;
			DynamicViewSettingsProvider dvsProvider = (DynamicViewSettingsProvider) instanceData;
			string retval = null;
			switch (propIndex)
				{
				case PropertyIndex.ForwardDisplayStyle:
					retval = dvsProvider.ForwardDisplayStyle;
					break;
				case PropertyIndex.BackwardDisplayStyle:
					retval = dvsProvider.BackwardDisplayStyle;
					break;
				case PropertyIndex.CutDisplayStyle:
					retval = dvsProvider.CutDisplayStyle;
					break;
				case PropertyIndex.OutsideDisplayStyle:
					retval = dvsProvider.OutsideDisplayStyle;
					break;
				}
			return retval;
			}
		}
	}
