/*
 * Builds lazily cached lightweight EC class definitions that show MicroStation multiline and point
 * string elements in a property pane, and fills property lists with their instances. Each class is
 * created on its first property access and kept in an m_ field. Its typed property slots are wired
 * to get, set and is-null delegates, which receive the element as instanceData and a PropertyIndex
 * as propertyData. The multiline class reuses one cap struct for the start cap, end cap and
 * joints, and MultilineCapNullDelegate decides per cap which fields are hidden. Point string
 * coordinates are converted between UORs and meters on every read and write.
 */
using System;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects;
using Bentley.MicroStation.Templates.Support;
using Bentley.Geometry;

using elt = Bentley.Interop.MicroStationDGN;
using schema = Bentley.ECObjects.Schema;
using PropertyCategory = Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory;
using PropertyExtendedType = Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Schema;

namespace Bentley.Properties
    {
	public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
	{
		#region Initialize MicroStation Elements Classes

		#region Multiline

		/// <summary>
		/// Is-null callback shared by every cap property; returning True marks the value null so
		/// the pane hides it. WhichMultilineCap(propVal) picks the cap, so one struct serves all
		/// three caps. Non-Multiline data falls through to False.
		/// </summary>
		private LWIsNullReturnValue MultilineCapNullDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) {
			if (instanceData is Multiline){
				Multiline.MultilineCap whichCap = WhichMultilineCap(propVal);
				switch((MstnElementPropertyEnabler.PropertyIndex)propertyData){
					case MstnElementPropertyEnabler.PropertyIndex.CapOuterArc:
					case MstnElementPropertyEnabler.PropertyIndex.CapInnerArcs: // are cap arcs
						// Joints have no arcs, so both arc toggles are hidden there; for the start
						// and end caps they are always shown.
						if (Multiline.MultilineCap.Joints == whichCap) // hide arc properties for joints
							return LWIsNullReturnValue.True;
					return LWIsNullReturnValue.False;
					case MstnElementPropertyEnabler.PropertyIndex.Level:
					case MstnElementPropertyEnabler.PropertyIndex.Color:
					case MstnElementPropertyEnabler.PropertyIndex.Weight:
					case MstnElementPropertyEnabler.PropertyIndex.Style:
					case MstnElementPropertyEnabler.PropertyIndex.LSScale:
					case MstnElementPropertyEnabler.PropertyIndex.LSStartWidth:
					case MstnElementPropertyEnabler.PropertyIndex.CapAngle:
						// for any of the cap attribute properties
						LWIsNullReturnValue isNull;
						// Cap attributes only make sense when the cap draws something. For
						// example, a start cap with StartCapLine, StartCapInnerArcs and
						// StartCapOuterArc all false yields True and hides Level, Color and the
						// rest; any one of them true shows them. When the cap is neither Start nor
						// End, Angle is always hidden and the other attributes follow JointsLine.
						if (Multiline.MultilineCap.Start == whichCap)
							isNull = (((Multiline)instanceData).StartCapLine || ((Multiline)instanceData).StartCapInnerArcs || ((Multiline)instanceData).StartCapOuterArc) ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
						else if (Multiline.MultilineCap.End == whichCap)
							isNull = (((Multiline)instanceData).EndCapLine || ((Multiline)instanceData).EndCapInnerArcs || ((Multiline)instanceData).EndCapOuterArc) ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;
                        else if (MstnElementPropertyEnabler.PropertyIndex.CapAngle == (PropertyIndex)propertyData)
                        	isNull = LWIsNullReturnValue.True;   // MicroStation does not have a Cap Angle lineComponent...auto hide
						else
							isNull = ((Multiline)instanceData).JointsLine ? LWIsNullReturnValue.False : LWIsNullReturnValue.True;

						// Only a visible attribute needs the further check, which can hide the
						// line style scale and width.
						if (LWIsNullReturnValue.False == isNull){
							if(MstnElementPropertyEnabler.PropertyIndex.LSStartWidth == (PropertyIndex)propertyData || MstnElementPropertyEnabler.PropertyIndex.LSScale == (PropertyIndex)propertyData) {
								// The component style is looked up by the cap cast to int. For
								// example, style 3 gives True and hides scale and width, while 8
								// or -1 leaves them shown.
								int lineComponent = ((Multiline)instanceData).GetComponentStyle((int)whichCap);
                                // turn on or off depending on line style converted at index 0-7 (not a custom line style)
								if (lineComponent >= 0 && lineComponent <= 7)
									isNull = LWIsNullReturnValue.True;
                            }
						}
						return isNull;
					// Any other property index of a multiline is never hidden by this callback.
					default:
						return LWIsNullReturnValue.False;
				}
			}
			return LWIsNullReturnValue.False;
		}

		/// <summary>
		/// Struct definition built once and shared by the StartCap, EndCap and Joints properties of
		/// MultilineClass. Property values are read and written through component delegates that
		/// tell the fields apart by PropertyIndex.
		/// </summary>
		private LightweightClass MultilineCapStruct
			{get{
				if (m_multilineCapStruct == null){
					const PropertyCategory Main = PropertyCategory.Line;
					const PropertyExtendedType Intenum = PropertyExtendedType.LineStyle;
					const PropertyExtendedType Double = PropertyExtendedType.Distance;
					const PropertyExtendedType Int = PropertyExtendedType.LevelNumber;
					const PropertyExtendedType Bytes = PropertyExtendedType.ColorIndex;
                    const PropertyExtendedType Angle = PropertyExtendedType.Angle;
                    const PropertyExtendedType WeightIntNewScheme = PropertyExtendedType.LineWidth;
                    // One is-null delegate instance is attached to every value type below, so each
                    // cap field, whatever its type, goes through MultilineCapNullDelegate.
                    IsNullDelegate multilineCapNull = new IsNullDelegate(MultilineCapNullDelegate);
                    LightweightElementColorType.ValueDelegate colorDelegate = new LightweightElementColorType.ValueDelegate(GetComponentColorDelegate);
                    LightweightElementColorType.SetDelegate colorSetDelegate = new LightweightElementColorType.SetDelegate(SetComponentColorDelegate);
                    LightweightElementColorType fgColorType = new LightweightElementColorType(colorDelegate, colorSetDelegate);

					LightweightInt32Type.ValueDelegate intValueDelegate = new LightweightInt32Type.ValueDelegate(GetComponentIntDelegate);
					LightweightInt32Type.SetDelegate intSetDelegate = new LightweightInt32Type.SetDelegate(SetComponentIntDelegate);
					LightweightInt32Type intType = new LightweightInt32Type(intValueDelegate, intSetDelegate);

					// The three cap toggles read and write through the MLineCap bool delegates
					// rather than the generic component ones.
					LightweightBooleanType.ValueDelegate boolValueDelegate = new LightweightBooleanType.ValueDelegate(GetMLineCapBoolDelegate);
					LightweightBooleanType.SetDelegate boolSetDelegate = new LightweightBooleanType.SetDelegate(SetMLineCapBoolDelegate);
					LightweightBooleanType boolType = new LightweightBooleanType(boolValueDelegate,boolSetDelegate);


                    LightweightDoubleType.ValueDelegate valueDelegateDouble = new LightweightDoubleType.ValueDelegate(GetComponentDoubleDelegate);
					LightweightDoubleType.SetDelegate setDelegateDouble =new LightweightDoubleType.SetDelegate(SetComponentDoubleDelegate);
					LightweightDoubleType doubleType = new LightweightDoubleType(valueDelegateDouble,setDelegateDouble);
                    // These must be set before the types are used in AddProperty below, or the cap
                    // fields would never be hidden.
                    fgColorType.IsNullDelegate = multilineCapNull;
                    intType.IsNullDelegate  = multilineCapNull;
                    boolType.IsNullDelegate = multilineCapNull;
                    doubleType.IsNullDelegate = multilineCapNull;

                    m_multilineCapStruct = new LightweightClass("MlineCap", true);
					// The Line, InnerArcs and OuterArc toggles decide whether the other cap
					// attributes are null, which is why they are marked for reload further down.
					IECProperty capBoolProp = AddYNProperty(m_multilineCapStruct,"Line", PropertyExtendedType.Default, SortPriority.ProfileCount,     
					                                        Main, PropertyIndex.CapLine, false, boolType);                    
					IECProperty arc1Prop = AddYNProperty(m_multilineCapStruct,"InnerArcs", PropertyExtendedType.Default, SortPriority.Profiles,Main,
					                                     PropertyIndex.CapInnerArcs, false, boolType);	// field not supported by m_mline
                    IECProperty arc2Prop = AddYNProperty(m_multilineCapStruct,"OuterArc", PropertyExtendedType.Default ,SortPriority.StartCap,Main, 
					                                    PropertyIndex.CapOuterArc, false, boolType);	// field not supported by m_mline
																									
					// Angle, LineStyleScale and LineStyleWidth share doubleType; the PropertyIndex
					// passed here is what reaches the double delegates as propertyData.
					AddProperty (m_multilineCapStruct, "Angle", Angle, SortPriority.EndCap, Main,
						PropertyIndex.CapAngle, false, doubleType);		// field not supported by m_mline
					AddProperty (m_multilineCapStruct, "Level", Int, SortPriority.Level, Main, 
						PropertyIndex.Level, false, intType);
					AddProperty (m_multilineCapStruct, "Color",Bytes, SortPriority.Color, Main, 
						PropertyIndex.Color, false, fgColorType);
					AddProperty (m_multilineCapStruct, "Weight", WeightIntNewScheme, SortPriority.Weight, Main, 
						PropertyIndex.Weight, false, intType);
					IECProperty styleProp =AddProperty (m_multilineCapStruct, "Style", Intenum, SortPriority.Style, Main, 
						PropertyIndex.Style, false, intType);
					IECProperty lScaleProp = AddProperty (m_multilineCapStruct, "LineStyleScale", PropertyExtendedType.Default, SortPriority.LSScale, Main,
						PropertyIndex.LSScale, false, doubleType);
					IECProperty lSWidthProp = AddProperty (m_multilineCapStruct, "LineStyleWidth", Double, SortPriority.LSStartWidth, 
						Main, PropertyIndex.LSStartWidth, false, doubleType);
                    
                    // the following hack is a work around solution so that those strings are picked up and translated by the MatchUnresolvedStrings tool
                    if(-1 != lScaleProp.DisplayLabel.IndexOf("LineStyleScale"))
                    	lScaleProp.DisplayLabel = string.Format("{0} {1}", PropertyManager.GetLocalizedString("Style"), PropertyManager.GetLocalizedString("Scale"));
                    // The same rule applies to width: a label still holding the raw
                    // "LineStyleWidth" becomes the localized "Style" and "Width" joined by a
                    // space, and an already localized label is left alone.
                    if(-1 != lSWidthProp.DisplayLabel.IndexOf("LineStyleWidth"))
                    	lSWidthProp.DisplayLabel = string.Format("{0} {1}", PropertyManager.GetLocalizedString("Style"), PropertyManager.GetLocalizedString("Width"));
                    

                    // Changing a cap toggle or the style alters what MultilineCapNullDelegate
                    // returns for sibling fields, so the pane has to reload to show or hide them.
                    ECPropertyPane.SetRequiresReload(capBoolProp);
                    ECPropertyPane.SetRequiresReload(arc1Prop);
                    ECPropertyPane.SetRequiresReload(arc2Prop);
                    ECPropertyPane.SetRequiresReload(styleProp);

                    // Without this the True results from the is-null delegate would only blank
                    // values and leave their rows visible.
                    ECPropertyPane.SetDontShowNullProperties(m_multilineCapStruct);
				}
				return m_multilineCapStruct;
			}}

		/// <summary>
		/// The value comes only from the element's StyleName. The unchecked cast throws
		/// InvalidCastException if the instance is not a Multiline.
		/// </summary>
		private string GetMultilineStringDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) {
			PropertyIndex idx = (PropertyIndex)propertyData;
			Multiline mline = (Multiline)instanceData;

			return mline.StyleName; 
		}
		
		/// <summary>
		/// Top-level multiline class, built once. It groups style name, line count, the profile
		/// array and the three cap structs.
		/// </summary>
		private LightweightClass MultilineClass
			{get{
				if (m_multilineClass == null){
					const PropertyCategory Main = PropertyCategory.Line;
					// The profile array length and NumLines both come from
					// GetProfileCountDelegate, so the count shown always matches the number of
					// array entries.
					LightweightArrayType profileCountArray =
						new LightweightArrayType(MultilineProfileStruct, new LightweightArrayType.CountDelegate(GetProfileCountDelegate));
					
					// A null setter gives no write path, so NumLines and StyleName can only be
					// read through these types.
					LightweightInt32Type profileCountType = new LightweightInt32Type(GetProfileCountDelegate, null);
					LightweightStringType profileStringType = new LightweightStringType(GetMultilineStringDelegate, null);

					m_multilineClass = new LightweightClass("MstnMultiline");
					// elements are complex with subelements and need to have the properties refresh when inner data changes
					PropertyManager.SetElementReadOnlyDelegate(m_multilineClass);

					ECPropertyPane.SetDontShowNullProperties(m_multilineClass);
					AddProperty (m_multilineClass, "StyleName",PropertyExtendedType.Default, SortPriority.MultilineStyle, Main, 
					             PropertyIndex.Ignore, true, profileStringType);	
					AddProperty (m_multilineClass, "NumLines",PropertyExtendedType.Default, SortPriority.ProfileCount, Main, 
					             PropertyIndex.Ignore, true, profileCountType);	
					AddProperty (m_multilineClass, "Profiles",PropertyExtendedType.Default, SortPriority.Profiles, Main, 
						PropertyIndex.Ignore, false, profileCountArray);
					// The same struct instance appears three times; at run time the cap is told
					// apart from the property value by WhichMultilineCap.
					AddProperty (m_multilineClass, "StartCap",PropertyExtendedType.Default, SortPriority.StartCap, Main,
						PropertyIndex.Ignore, false, MultilineCapStruct);
					AddProperty (m_multilineClass, "EndCap",PropertyExtendedType.Default, SortPriority.EndCap, Main,
						PropertyIndex.Ignore, false, MultilineCapStruct);
					AddProperty (m_multilineClass, "Joints",PropertyExtendedType.Default, SortPriority.Joints, Main,
						PropertyIndex.Ignore, false, MultilineCapStruct);

				}
				return m_multilineClass;
			}}

		/// <summary>
		/// Appends four instances in a fixed order: header, line segments, multiline data, then
		/// lock. It does so whatever categoryMask holds and always reports Success.
		/// </summary>
		private PropertyStatus GetMultilineProperties (ECInstanceList propertyList,Element mstnElement, PropertyCategory categoryMask)
		{
			propertyList.Add (GraphicsHeaderClass.CreateInstance(mstnElement));
			propertyList.Add (LineSegmentsClass.CreateInstance(mstnElement));
			propertyList.Add (MultilineClass.CreateInstance(mstnElement));
			propertyList.Add (LockedClass.CreateInstance(mstnElement));
			return PropertyStatus.Success;
		}
		#endregion
		#region Refactored point string
		
		/// <summary>
		/// Reads the point at arrayIndex and converts it from UORs to meters for the element's
		/// model, so the pane shows master units.
		/// </summary>
		private void GetPointStringPointDelegate (out DPoint3d point, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) { 
			if(instanceData is PointStringBase){
				PointStringBase pointStr = (PointStringBase) instanceData;
				point = pointStr.get_Point (arrayIndex);
				PropertyManager.UORsToMeters (ref point, pointStr.GetModelReference());
			}
			else{
				// An out parameter must be assigned on every path, so non point string data reads
				// as the origin.
				point = new DPoint3d(0,0,0);
			}
		}
		/// <summary>
		/// Reverses the read conversion. The value is turned from meters back into UORs before
		/// set_Point, so a round trip through the pane keeps the stored coordinates. Other instance
		/// types are ignored.
		/// </summary>
		private void SetPointStringPointDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ref DPoint3d point) { 
			if(instanceData is PointStringBase){
				PointStringBase pointStr = (PointStringBase) instanceData;
				PropertyManager.MetersToUORs (ref point, pointStr.GetModelReference());
				pointStr.set_Point (arrayIndex, point);
			}
		}

		/// <summary>
		/// Supplies both the Points array length and the Count value. Returning 0 for other data
		/// gives an empty array.
		/// </summary>
		private int GetPointCountDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) {
			if(instanceData is PointStringBase){
				PointStringBase pointStr = (PointStringBase)instanceData;
				return pointStr.PointCount ;
			}
			return 0;
		}

		/// <summary>
		/// Only the BSplineKnots index yields a count, the number of unique knots; any other index
		/// or instance type gives 0.
		/// </summary>
		private int GetUniqueKnotCountDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) {
			BSplineCurve instance = instanceData as BSplineCurve;
			if ( instance != null)
			{
				int count = 0;
				switch ((PropertyIndex)propertyData)
				{
					case PropertyIndex.BSplineKnots:
						count = instance.UniqueKnotsCount; // unique knot count
						break;
				}
				return count;
			}
			return 0;
		}
		/// <summary>
		/// Chooses the count by index: BSplineBoundaryData gives BoundariesCount and
		/// BSplineSurfacePreciseTrimCurve gives PreciseTrimCount. Other indexes and non-surface
		/// data give 0.
		/// </summary>
		private int GetBoundaryCountDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal) {
			BSplineSurface instance = instanceData as BSplineSurface;
			if (instance != null)
			{
				int count= 0;
				switch ((PropertyIndex)propertyData)
				{
					case PropertyIndex.BSplineBoundaryData:
						count = instance.BoundariesCount;
						break;
                    case PropertyIndex.BSplineSurfacePreciseTrimCurve:
                        count = ((BSplineSurface)instanceData).PreciseTrimCount;
                        break;
                }
				return count;
			}
			return 0;
		}

		/// <summary>
		/// Point string class, built once. It shows a read-only count and an editable array of 3D
		/// points.
		/// </summary>
		private LightweightClass PointStringClass
		{get{
				if (m_pointStringClass == null)  {
					const PropertyCategory Main = PropertyCategory.Ignore;
					m_pointStringClass = new LightweightClass("MstnPointString");
					// elements are complex with subelements and need to have the properties refresh when inner data changes
					PropertyManager.SetElementReadOnlyDelegate(m_pointStringClass);

					ECPropertyPane.SetDontShowNullProperties(m_pointStringClass);
					LightweightDPoint3dType.ValueDelegate valueDelegate = new LightweightDPoint3dType.ValueDelegate(GetPointStringPointDelegate);
					LightweightDPoint3dType.SetDelegate setDelegate =new LightweightDPoint3dType.SetDelegate(SetPointStringPointDelegate);
					LightweightDPoint3dType pointType = new LightweightDPoint3dType(valueDelegate,setDelegate);				
					// The array asks GetPointCountDelegate for its length, then reads each entry
					// through the point delegates with that entry's arrayIndex.
					LightweightArrayType arrayType = new LightweightArrayType(pointType,new LightweightArrayType.CountDelegate(GetPointCountDelegate));

					// Count reuses the array's count delegate and has no setter, so it always
					// matches the number of points and cannot be edited.
					LightweightInt32Type tornType = new LightweightInt32Type(GetPointCountDelegate, null);
					AddProperty (m_pointStringClass, "Count",PropertyExtendedType.Default, SortPriority.PointCount, Main, 
						PropertyIndex.Ignore, true, tornType);
					IECProperty valuesProp = AddProperty (m_pointStringClass, "Points",PropertyExtendedType.Default, SortPriority.Thickness, Main, 
						PropertyIndex.Ignore, false, arrayType,false /* readonly */, false /* hidden */);
					// Each point is shown as X, Y and Z members, and the array opens in an
					// expanded dialog instead of inline.
					ECPropertyPane.SetMemberExtendedType(valuesProp,PropertyExtendedType.DPoint3dXYZ);
					ECPropertyPane.SetExtendedType(valuesProp,PropertyExtendedType.ExpandedDialog);
					
				}
				return m_pointStringClass;
			}}

		/// <summary>
		/// Appends header, point string data and lock instances in that order, and always reports
		/// Success.
		/// </summary>
		private PropertyStatus GetPointStringProperties (ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
		{
			propertyList.Add (GraphicsHeaderClass.CreateInstance(mstnElement));
			propertyList.Add (PointStringClass.CreateInstance(mstnElement));

			propertyList.Add (LockedClass.CreateInstance(mstnElement));
			return PropertyStatus.Success;
		}
		#endregion
		#endregion
	}
}
