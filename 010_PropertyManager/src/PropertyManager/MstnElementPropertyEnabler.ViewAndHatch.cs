/*
 * Builds the lightweight property class for MicroStation view elements, and supplies the typed
 * get, set and null-check delegates that read and write hatch region properties. The view class is
 * created lazily through ViewClass, which runs AddViewProperties once and caches the result.
 * GetViewProperties then turns a view element into a list of instances: header, view and locked
 * instances, dynamic view settings when the element hosts them, and clip instances chosen by the
 * clip element's type. Each hatch delegate casts the instance data to HatchRegion and switches on
 * the PropertyIndex passed as property data. Lengths and points are converted between UORs and
 * meters using the hatch's model reference.
 */
using System;
using System.Windows.Forms;
using Bentley.Internal;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;

using WindowsForms = System.Windows.Forms;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using static Bentley.ECObjects.UI.ECPropertyPane;

using Bentley.Geometry;
using Bentley.Internal.MicroStation.Elements;
using View = Bentley.Internal.MicroStation.Elements.View;

namespace Bentley.Properties
    {
    /// <summary>
    /// Enables ECProperties on MicroStation elements
    /// </summary>
    /// <remarks>
    /// This is an instance-on-load AddIn. It is loaded by MicroStation at startup time.
    /// </remarks>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        /// <summary>
        /// Fills viewClass with the view's Basic and Primary properties. Each property is tied to a
        /// PropertyIndex and to one of a few shared lightweight types, so a single delegate pair
        /// serves several properties. Discipline, ViewPurpose and Type get an extended type. It is
        /// created first, given its converter or editor, and attached to the IECProperty that
        /// AddProperty returns.
        /// </summary>
        void
        AddViewProperties (LightweightClass viewClass)
            {
            const PropertyCategory  basicCategory    = PropertyCategory.Basic;
            const PropertyCategory  primaryCategory  = PropertyCategory.Primary;

            // Applies the element-level read-only delegate to the class before any properties are
            // added to it.
            PropertyManager.SetElementReadOnlyDelegate  (viewClass);
            ECPropertyPane.SetDontShowNullProperties (viewClass);

            // The string type is shared by Name, Description, Discipline, ViewPurpose and Type, so
            // its get and set delegates must tell those properties apart by their per-property
            // data.
            LightweightStringType viewStringType = new LightweightStringType (GetViewStringDelegate, SetViewStringDelegate);
            LightweightBooleanType viewBooleanType = new LightweightBooleanType (GetViewBooleanDelegate, SetViewBooleanDelegate);
            LightweightDoubleType  doubleType = new LightweightDoubleType(GetDoubleParamsDelegate, SetDoubleParamsDelegate);
            // Read-only is decided per property by these delegates rather than fixed here, so the
            // same type can be editable for one property and read-only for another.
            viewStringType.IsReadOnlyDelegate = ViewStringPropertyReadonly;
            doubleType.IsReadOnlyDelegate = ViewDoubleReadonlyDelegate;


            const PropertyExtendedType viewAngleType    = PropertyExtendedType.ViewAngle;
            const PropertyExtendedType pointType     = PropertyExtendedType.Point3d;
            const PropertyExtendedType ratioType = PropertyExtendedType.Ratio;
            const PropertyExtendedType laSetType        = PropertyExtendedType.ColorByte;
            AddProperty(viewClass, "Name", 0, SortPriority.ElementDescr, basicCategory, PropertyIndex.Name, false, viewStringType, "Name");
            AddProperty(viewClass, "Description", 0, SortPriority.Level, basicCategory, PropertyIndex.Description, false, viewStringType, null);
            // Discipline values are displayed and parsed through ViewDisciplineTypeConverter, by
            // way of a named extended type that is attached after the property exists.
            IECInstance discExtendedType = ECPropertyPane.CreateExtendedType("Discipline");
            ECPropertyPane.SetExtendedTypeTypeConverter(discExtendedType, typeof(ViewDisciplineTypeConverter));
            IECProperty viewDiscipline = AddProperty(viewClass, "Discipline", 0, SortPriority.Weight, basicCategory, PropertyIndex.Discipline, false, viewStringType, null);
            ECPropertyPane.SetExtendedType(viewDiscipline, discExtendedType);
            IECInstance viewPurposeExtendedType = ECPropertyPane.CreateExtendedType("ViewPurpose");
            ECPropertyPane.SetExtendedTypeTypeConverter(viewPurposeExtendedType, typeof(ViewPurposeTypeConverter));
            IECProperty viewPurpose = AddProperty(viewClass, "ViewPurpose", 0, SortPriority.ElementClass, basicCategory, PropertyIndex.ViewPurpose, false, viewStringType, null);
            ECPropertyPane.SetExtendedType(viewPurpose, viewPurposeExtendedType);
            // Type uses a WinForms UI editor (ViewTypeEditor) instead of a type converter, so it
            // is edited through a custom editor rather than by converting text.
            IECInstance viewTypeExtendedType = ECPropertyPane.CreateExtendedType("ViewType");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(viewTypeExtendedType, typeof(ViewTypeEditor));
            IECProperty viewType = AddProperty(viewClass, "Type", 0, SortPriority.Style, basicCategory, PropertyIndex.ViewType, false, viewStringType, null);
            ECPropertyPane.SetExtendedType(viewType, viewTypeExtendedType);
            // Origin, Extents and CameraPosition use ElementPointsType rather than a view-specific
            // type, with the Point3d extended type for display.
            AddProperty(viewClass,"Origin",pointType, SortPriority.ViewOrigin, primaryCategory, PropertyIndex.Origin, false, ElementPointsType, null);
            AddProperty(viewClass, "Extents", pointType, SortPriority.UpperOrigin, primaryCategory, PropertyIndex.UpperOrigin, false, ElementPointsType, null);
            AddProperty(viewClass, "ActiveZ", viewAngleType, SortPriority.ActiveZ, primaryCategory,PropertyIndex.ActiveZ, false, doubleType, null);
            AddProperty(viewClass, "AspectRatio", ratioType, SortPriority.AspectRatio, primaryCategory,PropertyIndex.AspectRatio, false, doubleType, null);
            AddProperty(viewClass, "CameraPosition", pointType, SortPriority.CameraPosition, primaryCategory,PropertyIndex.CameraPosition, false, ElementPointsType, null);
            // The background colour uses the ColorByte extended type (held in laSetType) together
            // with ElementColorType.
            AddProperty(viewClass, "Backgroundcolor", laSetType, SortPriority.BGColor, primaryCategory,PropertyIndex.BGColor, false, ElementColorType, null);

            // Presentation properties are appended after the view-specific ones, so they share the
            // same class and null-display setting.
            AddPresentationProperties(viewClass);

            ECPropertyPane.SetDontShowNullProperties (viewClass);
            }

        /// <summary>
        /// Lazily built view class named "MstnView". The first access creates it and runs
        /// AddViewProperties, and every later access returns the cached m_viewClass without
        /// rebuilding it.
        /// </summary>
        LightweightClass ViewClass
            {
            get
                {
                if (null == m_viewClass)
                    {
                    m_viewClass = new LightweightClass ("MstnView");
                    AddViewProperties(m_viewClass);
                    }
                return m_viewClass;
                }
            }

        /// <summary>
        /// Appends instances describing a view element to propertyList and returns Success on every
        /// path. categoryMask is used only when dynamic view settings are added. mstnElement must
        /// be a View, because the direct cast below throws InvalidCastException for any other
        /// non-null element type.
        /// </summary>
        PropertyStatus
        GetViewProperties
            (
            ECInstanceList    propertyList,
            Element           mstnElement,
            PropertyCategory  categoryMask
            )
            {
            // Instances are appended in this order: non-graphics header, view, locked, then the
            // optional dynamic settings and clip instances.
            propertyList.Add (NonGraphicsHeaderClass.CreateInstance(mstnElement));

            propertyList.Add (ViewClass.CreateInstance(mstnElement));
            propertyList.Add (LockedClass.CreateInstance(mstnElement));

            // The as-cast yields null when the element does not implement
            // IDynamicViewSettingsHost, so such elements skip the dynamic settings block.
            IDynamicViewSettingsHost hostView = mstnElement as IDynamicViewSettingsHost;
            if (null != hostView && hostView.UsesDynamicViewSettings())
                {
                AddDynamicViewSettingsInfo(propertyList, mstnElement, categoryMask);
                }

            // Query for the section clip element.
            View mstnView = (View)mstnElement;
            // The clip element, when there is one, is described by its own instances. These are
            // created from the clip element rather than from the view.
            Element clipElement;
            clipElement = mstnView.GetClipElement ();

            // If there is no section clip, we are done.
            if (null == clipElement)
                return PropertyStatus.Success;

            // A Shape clip adds line segment and closed boundary instances. A Section_Clip adds a
            // section clip instance only if it casts to SectionClip. Any other clip type adds
            // nothing.
            switch (clipElement.Type)
                {
                case (Element.ElementType.Shape):
                    propertyList.Add (LineSegmentsClass.CreateInstance(clipElement));
                    propertyList.Add (ClosedBoundaryClass.CreateInstance(clipElement));
                    break;
                case (Element.ElementType.Section_Clip):
                    SectionClip mstnSectionClip = clipElement as SectionClip;
                    if (null != mstnSectionClip)
                        propertyList.Add (SectionClipClass.CreateInstance(mstnSectionClip));
                    break;
                default:
                    break;
                }
            return PropertyStatus.Success;
            }


        /// <summary>
        /// Returns string hatch properties. For HatchName, a filled region whose name is empty
        /// reports "SOLID". For example, a filled region with name "" gives "SOLID", and an
        /// unfilled one gives "". HatchCell returns the pattern cell name. A null instance or any
        /// other index yields null.
        /// </summary>
        string
        GetHatchStringDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchName):
                        {
                        string name = mstnHatch.HatchName;
                        if (0 >= name.Length && mstnHatch.IsFilled)
                            name = Convert.ToString ("SOLID");
                        return name;
                        }
                    case (PropertyIndex.HatchCell):
                        return mstnHatch.PatternCellName;
                    }
               }

            return null;
            }

        /// <summary>
        /// Writes string hatch properties. For HatchName only the text before the first comma is
        /// used, so "ANSI31,extra" is treated as "ANSI31". Nothing is written when that token
        /// already equals the current name, ignoring case. An exact "SOLID" sets IsFilled instead
        /// of changing the name.
        /// </summary>
        void
        SetHatchStringDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal,
            string              value
            )
            {
            HatchRegion mstnHatch = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;
                switch (propIndex)
                    {
                    case (PropertyIndex.HatchName):
                        string[] possibleNames = value.Split(',');
                        if (0 != string.Compare(mstnHatch.HatchName, possibleNames[0], true))
                            {
                            if (possibleNames[0].Equals ("SOLID"))
                                mstnHatch.IsFilled = true;
                            else
                                mstnHatch.HatchName = possibleNames[0];
                            }
                        break;
                    // The case-insensitive compare means a value that differs from the current
                    // cell name only in letter case leaves the hatch unchanged.
                    case (PropertyIndex.HatchCell):
                        if (0 != string.Compare(mstnHatch.PatternCellName, value, true))
                            mstnHatch.PatternCellName = value;
                        break;
                    }
                }
            }

        /// <summary>
        /// Returns numeric hatch properties. Scale and Angle come back unchanged, while Space is
        /// converted from UORs to meters through the hatch's model reference. Other indices, or a
        /// null instance, give 0.0.
        /// </summary>
        double
        GetHatchDoubleDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch   = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchScale):
                        return mstnHatch.Scale;
                    case (PropertyIndex.HatchSpace):
                        return PropertyManager.UORsToMeters (mstnHatch.Space, mstnHatch.GetModelReference());
                    case (PropertyIndex.HatchAngle):
                        return mstnHatch.Angle;
                    }
                }

            return 0.0;
            }

        /// <summary>
        /// Inverse of GetHatchDoubleDelegate. Space is converted from meters back to UORs before it
        /// is stored, while Scale and Angle are assigned as given. Unlisted indices fall to default
        /// and change nothing.
        /// </summary>
        void
        SetHatchDoubleDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal,
            double              value
            )
            {
            HatchRegion mstnHatch = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    default:
                        break;
                    case (PropertyIndex.HatchScale):
                        mstnHatch.Scale = (value);
                        break;
                    case (PropertyIndex.HatchSpace):
                        mstnHatch.Space = (PropertyManager.MetersToUORs (value, mstnHatch.GetModelReference()));
                        break;
                    case (PropertyIndex.HatchAngle):
                        mstnHatch.Angle = (value);
                        break;
                    }
                }
            }

        /// <summary>
        /// The out point is set to the zero point first, so callers receive (0,0,0) for a null
        /// instance or an unlisted index. HatchOrigin and HatchEcsOrigin are read from the hatch
        /// and then converted in place from UORs to meters.
        /// </summary>
        void
        GetHatchPointDelegate
            (
            out DPoint3d        point,
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch = (HatchRegion)instanceData;
            point = new DPoint3d (0.0, 0.0, 0.0);

            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchOrigin):
                        point = mstnHatch.PatternOrigin;
                        PropertyManager.UORsToMeters (ref point, mstnHatch.GetModelReference());
                        break;
                    case (PropertyIndex.HatchEcsOrigin):
                        point = mstnHatch.PatternOriginOnEcs;
                        PropertyManager.UORsToMeters (ref point, mstnHatch.GetModelReference());
                        break;
                    }
                }
            }

        /// <summary>
        /// The ref point is converted from meters to UORs in place before the switch, so the
        /// caller's point is changed for any index whenever the hatch is non-null. Only HatchOrigin
        /// is written back, and there is no setter case for HatchEcsOrigin.
        /// </summary>
        void
        SetHatchPointDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal,
            ref DPoint3d        point
            )
            {
            HatchRegion mstnHatch   = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyManager.MetersToUORs (ref point, mstnHatch.GetModelReference());
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchOrigin):
                        mstnHatch.PatternOrigin = point;
                        break;
                    }
                }
            }

        /// <summary>
        /// Returns the pattern source (DefinitionType) and the island detection style as Int32
        /// values. Other indices, or a null instance, give 0.
        /// </summary>
        Int32
        GetHatchInt32Delegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch   = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchSource):
                        return (Int32)mstnHatch.DefinitionType;
                    case (PropertyIndex.HatchStyle):
                        return (Int32)mstnHatch.IslandDetectionStyle;
                    }
                }

            return 0;
            }

        /// <summary>
        /// HatchSource casts the integer straight to HatchRegion.PatternSource, and C# does not
        /// check that the value names a defined member. HatchStyle assigns the integer to
        /// IslandDetectionStyle unchanged.
        /// </summary>
        void
        SetHatchInt32Delegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal,
            Int32               value
            )
            {
            HatchRegion mstnHatch = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    default:
                        break;
                    case (PropertyIndex.HatchSource):
                        mstnHatch.DefinitionType  = (HatchRegion.PatternSource)value;
                        break;
                    case (PropertyIndex.HatchStyle):
                        mstnHatch.IslandDetectionStyle  = value;
                        break;
                    }
                }
            }

        /// <summary>
        /// Returns IsCross for HatchCross and IsAssociative for HatchAssoc. A null instance or any
        /// other index gives false.
        /// </summary>
        bool
        GetHatchBooleanDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch   = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchCross):
                        return mstnHatch.IsCross;
                    case (PropertyIndex.HatchAssoc):
                        return mstnHatch.IsAssociative;
                    }
                }

            return false;
            }

        /// <summary>
        /// Only HatchCross is writable here. A value sent for HatchAssoc or any other index is
        /// ignored.
        /// </summary>
        void
        SetHatchBooleanDelegate
            (
            object              instanceData,
            object              propertyData,
            int                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal,
            bool                value
            )
            {
            HatchRegion mstnHatch   = (HatchRegion)instanceData;
            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;

                switch (propIndex)
                    {
                    case (PropertyIndex.HatchCross):
                        mstnHatch.IsCross = (value);
                        break;
                    }
                }
            }

        /// <summary>
        /// Decides null reporting for hatch properties from the fill state and pattern source. The
        /// as-cast means a non-HatchRegion instance gets ReturnIdle instead of an exception.
        /// </summary>
        LWIsNullReturnValue
        HatchNullDelegate
            (
            object                              instanceData,
            object                              propertyData,
            int                                 arrayIndex,
            Bentley.ECObjects.Instance.IECPropertyValue    propVal
            )
            {
            HatchRegion mstnHatch   = instanceData as HatchRegion;

            if (null != mstnHatch)
                {
                PropertyIndex propIndex = (PropertyIndex)propertyData;
                switch (propIndex)
                    {
                    // For a filled region these five properties all get ReturnFalse. Otherwise the
                    // checks depend on the source: Space and Cross get ReturnFalse unless the
                    // source is Hatch, and Scale gets ReturnFalse when it is Hatch. For example,
                    // an unfilled region with source Hatch gives ReturnFalse for Scale, while
                    // Space, Cross, Angle and Origin reach the break and return ReturnIdle.
                    case (PropertyIndex.HatchCross):
                    case (PropertyIndex.HatchAngle):
                    case (PropertyIndex.HatchOrigin):
                    case (PropertyIndex.HatchScale):
                    case (PropertyIndex.HatchSpace):
                        if (mstnHatch.IsFilled)
                            return LWIsNullReturnValue.ReturnFalse;
                        if (PropertyIndex.HatchSpace == propIndex && HatchRegion.PatternSource.Hatch != mstnHatch.DefinitionType)
                            return LWIsNullReturnValue.ReturnFalse;
                        if (PropertyIndex.HatchScale == propIndex && HatchRegion.PatternSource.Hatch == mstnHatch.DefinitionType)
                            return LWIsNullReturnValue.ReturnFalse;
                        if (PropertyIndex.HatchCross== propIndex && HatchRegion.PatternSource.Hatch != mstnHatch.DefinitionType)
                            return LWIsNullReturnValue.ReturnFalse;
                        break;
                    // The cell name gets ReturnFalse for every source except Cell.
                    case (PropertyIndex.HatchCell):
                        if (HatchRegion.PatternSource.Cell != mstnHatch.DefinitionType)
                            return LWIsNullReturnValue.ReturnFalse;
                        break;
                    // Name and style share one rule: both get ReturnFalse unless the source is
                    // DwgHatch.
                    case (PropertyIndex.HatchName):
                    case (PropertyIndex.HatchStyle):
                        if (HatchRegion.PatternSource.DwgHatch != mstnHatch.DefinitionType)
                            return LWIsNullReturnValue.ReturnFalse;
                        break;
                    }
                }
            // Reached by unlisted indices, by a null or non-hatch instance, and by listed
            // properties that pass every check above.
            return LWIsNullReturnValue.ReturnIdle;
            }
        }
    }
