using System;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using static Bentley.ECObjects.UI.ECPropertyPane;
using View = Bentley.Internal.MicroStation.Elements.View;

namespace Bentley.Properties
{
	// The members of MstnElementPropertyEnabler that the other fragments call and none holds: the view element's string,
	// boolean and read-only delegates and its presentation (view flags, display style) properties, the null rule of the
	// B-spline properties, the display-style delegates of an element, the dynamic view settings of a view, and the
	// editors, converters and the view-type list the fragments name.
	public partial class MstnElementPropertyEnabler
	{
		// The view flags shown as the view's presentation properties (their PropertyIndex and SortPriority share the name).
		static readonly PropertyIndex[] s_viewFlags =
		{
			PropertyIndex.ACSTriad, PropertyIndex.Background, PropertyIndex.BoundaryDisplay, PropertyIndex.Camera, PropertyIndex.ClipVolume,
			PropertyIndex.ClipBack, PropertyIndex.ClipFront, PropertyIndex.Constructions, PropertyIndex.Dimensions, PropertyIndex.DataFields,
			PropertyIndex.Displayset, PropertyIndex.FastCells, PropertyIndex.FastCurves, PropertyIndex.Fill, PropertyIndex.Grid,
			PropertyIndex.LevelOverrides, PropertyIndex.LineStyles, PropertyIndex.LineWeights, PropertyIndex.PatternAndBump, PropertyIndex.Patterns,
			PropertyIndex.DefaultLighting, PropertyIndex.ViewTags, PropertyIndex.ViewText, PropertyIndex.ViewTextNodes, PropertyIndex.ViewTransparency,
			PropertyIndex.Markers,
		};

		/// <summary>Adds the view's presentation properties: its display style and one on/off property per view flag.</summary>
		void AddPresentationProperties(LightweightClass viewClass)
		{
			// All of the view's presentation properties, the display style and every view flag, go
			// into this one category.
			IECInstance presentationCategory = ECPropertyPane.CreateCategory("Presentation", PropertyManager.GetLocalizedString("Presentation"), null, 100000, true);

			// Reads and writes the element's DisplayStyle; the setter accepts only "" or a name
			// from the active file's display styles.
			LightweightStringType displayStyleType = new LightweightStringType(GetBaseDisplayStyleStringDelegate, SetBaseDisplayStyleStringDelegate);
			// Read-only for anything that is not an Element, and in a read-only model.
			displayStyleType.IsReadOnlyDelegate = ViewStringPropertyReadonly;
			IECInstance extTypeDisplayStyle = ECPropertyPane.CreateExtendedType("DisplayStyle");
			// The converter offers the file's display styles as standard values, and the editor
			// shows them as a drop-down with a none entry.
			ECPropertyPane.SetExtendedTypeTypeConverter(extTypeDisplayStyle, typeof(DisplayStyleTypeConverter));
			ECPropertyPane.SetExtendedTypeWinFormUIEditor(extTypeDisplayStyle, typeof(DisplayStyleEditorForElement));
			AddPropertyNSCategoryExtendedType(viewClass, "BaseDisplayStyle", extTypeDisplayStyle, SortPriority.BaseDisplayStyle, presentationCategory,
				PropertyIndex.BaseDisplayStyle, false, displayStyleType, null);

			// One boolean type serves every flag: the PropertyIndex passed as property data picks
			// the flag, by its enum name, in GetFlag and SetFlag.
			LightweightBooleanType flagType = new LightweightBooleanType(GetViewBooleanDelegate, SetViewBooleanDelegate);
			foreach (PropertyIndex flag in s_viewFlags)
			{
				SortPriority priority;
				// Each flag takes the SortPriority of the same name, so PropertyIndex.Grid gives
				// SortPriority.Grid; a flag with no such member sorts with the display style.
				if (!Enum.TryParse(flag.ToString(), out priority))
					priority = SortPriority.BaseDisplayStyle;
				AddOnOffPropertyNSCategory(viewClass, flag.ToString(), 0, priority, presentationCategory, flag, false, flagType, null);
			}
		}

		/// <summary>
		/// Indices other than the five view strings read as null.
		/// </summary>
		string GetViewStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			View view = (View)instanceData;
			switch ((PropertyIndex)propertyData)
			{
				case PropertyIndex.Name:
					return view.Name;
				case PropertyIndex.Description:
					return view.Description;
				case PropertyIndex.Discipline:
					return view.Discipline;
				case PropertyIndex.ViewPurpose:
					return view.ViewPurpose;
				case PropertyIndex.ViewType:
					return view.ViewType;
			}
			return null;
		}

		void SetViewStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
		{
			View view = (View)instanceData;
			switch ((PropertyIndex)propertyData)
			{
				case PropertyIndex.Name:
					// A view must keep a name, so null or empty is rejected; the other strings
					// accept empty.
					if (String.IsNullOrEmpty(value))
						throw new ArgumentException(PropertyManager.GetLocalizedString("Name"));
					view.Name = value;
					break;
				case PropertyIndex.Description:
					view.Description = value;
					break;
				case PropertyIndex.Discipline:
					view.Discipline = value;
					break;
				case PropertyIndex.ViewPurpose:
					view.ViewPurpose = value;
					break;
				case PropertyIndex.ViewType:
					view.ViewType = value;
					break;
			}
		}

		bool GetViewBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			// The flag is looked up by the PropertyIndex name, so renaming a member of s_viewFlags
			// changes which flag of the view is read or written.
			return ((View)instanceData).GetFlag(((PropertyIndex)propertyData).ToString());
		}

		void SetViewBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
		{
			((View)instanceData).SetFlag(((PropertyIndex)propertyData).ToString(), value);
		}

		/// <summary>A view's strings are read-only in a read-only model.</summary>
		bool ViewStringPropertyReadonly(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			Element element = instanceData as Element;
			// Anything not an Element, null included, counts as read-only.
			return null == element || element.GetModelReference().IsReadOnly;
		}

		/// <summary>The aspect ratio follows the view's extents; the active depth is read-only in a read-only model.</summary>
		bool ViewDoubleReadonlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			// The aspect ratio is read-only whatever the model.
			if (PropertyIndex.AspectRatio == (PropertyIndex)propertyData)
				return true;
			return ViewStringPropertyReadonly(instanceData, propertyData, arrayIndex, propVal);
		}

		/// <summary>The display style of an element or view ("" for none).</summary>
		string GetBaseDisplayStyleStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			Element element = instanceData as Element;
			// Null for anything that is not an Element.
			return null == element ? null : element.DisplayStyle;
		}

		/// <summary>Sets the display style of an element or view; it must be one of the file's display styles (or "").</summary>
		void SetBaseDisplayStyleStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
		{
			Element element = (Element)instanceData;
			// Null means no display style and is stored as "".
			value = value ?? String.Empty;
			// Names are checked against a list built anew from the active model's file on each
			// set, and the comparison is exact, so case matters.
			if (0 != value.Length && !DisplayStyleTypeConverter.DisplayStyleNames().Contains(value))
				throw new ArgumentException(value);
			element.DisplayStyle = value;
		}

		/// <summary>The dynamic view settings (clip volume display) of a view that uses them.</summary>
		void AddDynamicViewSettingsInfo(ECInstanceList propertyList, Element mstnElement, PropertyCategory categoryMask)
		{
			// Added only when the Presentation category is requested.
			if (0 != (categoryMask & PropertyCategory.Presentation))
				propertyList.Add(DynamicViewSettingsClass.CreateInstance(new DynamicViewSettingsProvider(mstnElement)));
		}

		/// <summary>Which B-spline values are null: the surface values (U/V, boundaries, trims) of a curve and the curve values
		/// of a surface; the weights of a non-rational spline; the fit points and tangents of a curve not defined by fit
		/// points; the boundary values of a surface without boundaries and the trim values of one without precise trims.</summary>
		LWIsNullReturnValue BSplinePropNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
		{
			PropertyIndex index = (PropertyIndex)propertyData;
			string name = index.ToString();
			// "BSpline" is seven letters, so index 7 is the first letter after it:
			// "BSplineUWeight" is a surface value (U, then upper-case W), while "BSplineUniform"
			// is not (U, then lower-case n).
			bool surfaceValue = (name.Length > 8 && (name[7] == 'U' || name[7] == 'V') && Char.IsUpper(name[8]))
				|| name.StartsWith("BSplineBoundary") || name.StartsWith("BSplineSurface");
			// Matched by prefix, so "BSplineControlPoint" also covers
			// "BSplineControlPointsWeights". A new property starting with one of
			// s_curveOnlyPrefixes is null on every surface unless it ends in "Data" or is a
			// surface value.
			bool curveValue = !surfaceValue && !name.EndsWith("Data") && s_curveOnlyPrefixes.Any(prefix => name.StartsWith(prefix));

			BSplineCurve curve = instanceData as BSplineCurve;
			if (null != curve)
			{
				// Surface values, boundaries and trims included, are always null on a curve.
				if (surfaceValue)
					return LWIsNullReturnValue.IsNull;
				switch (index)
				{
					case PropertyIndex.BSplineWeight:
					case PropertyIndex.BSplineControlPointsWeights:
						return curve.IsRational ? LWIsNullReturnValue.NotNull : LWIsNullReturnValue.IsNull;
					case PropertyIndex.BSplineFitPoints:
					case PropertyIndex.BSplineFitPointCount:
					case PropertyIndex.BSplineStartTangent:
					case PropertyIndex.BSplineEndTangent:
					case PropertyIndex.BSplineStartTangentSource:
					case PropertyIndex.BSplineEndTangentSource:
					case PropertyIndex.BSplineTangentMethod:
						// The fit-point values exist only for a curve with at least one fit point.
						return 0 < curve.FitPointsCount ? LWIsNullReturnValue.NotNull : LWIsNullReturnValue.IsNull;
				}
				return LWIsNullReturnValue.NotNull;
			}

			BSplineSurface surface = instanceData as BSplineSurface;
			if (null != surface)
			{
				// Curve-only values are always null on a surface.
				if (curveValue)
					return LWIsNullReturnValue.IsNull;
				switch (index)
				{
					case PropertyIndex.BSplineUWeight:
					case PropertyIndex.BSplineVWeight:
					case PropertyIndex.BSplineUControlPointsWeights:
					case PropertyIndex.BSplineVControlPointsWeights:
						return surface.IsRational ? LWIsNullReturnValue.NotNull : LWIsNullReturnValue.IsNull;
				}
				// Boundary values need at least one boundary and precise-trim values at least one
				// precise trim; both are surface values, so a curve has already returned null for
				// them.
				if (name.StartsWith("BSplineBoundary"))
					return 0 < surface.BoundariesCount ? LWIsNullReturnValue.NotNull : LWIsNullReturnValue.IsNull;
				if (name.StartsWith("BSplineSurfacePreciseTrim"))
					return 0 < surface.PreciseTrimCount ? LWIsNullReturnValue.NotNull : LWIsNullReturnValue.IsNull;
				return LWIsNullReturnValue.NotNull;
			}

			// An instance that is neither a curve nor a surface shows every B-spline value as
			// null.
			return LWIsNullReturnValue.IsNull;
		}

		// The values only a curve has (the surface has them per direction, U and V).
		static readonly string[] s_curveOnlyPrefixes =
		{
			"BSplineControlPoint", "BSplineWeight", "BSplinePoint", "BSplineFitPoint", "BSplineStartTangent", "BSplineEndTangent",
			"BSplineTangentMethod", "BSplineStartPoint", "BSplineEndPoint", "BSplineKnot", "BSplinePhysicallyClosed", "BSplineDwg",
			"BSplineLength", "BSplineDegree", "BSplineClosed", "BSplineOrder", "BSplineUniform",
		};

		/// <summary>The display styles of the active file, as the standard values of a display-style property.</summary>
		internal class DisplayStyleTypeConverter : ECSimpleStringListTypeConverter
		{
			public DisplayStyleTypeConverter()
				: base(true)
			{
			}

			internal static ArrayList DisplayStyleNames()
			{
				ArrayList names = new ArrayList();
				// The active model's file is opened for each call and released after it, so the
				// list reflects the file's current display styles.
				Bentley.Internal.MicroStation.DgnFileObject fileInfo = new Bentley.Internal.MicroStation.DgnFileObject(ModelReference.Active);
				fileInfo.GetDisplayStyles(names);
				fileInfo.ReleaseFile();
				return names;
			}

			protected override ICollection GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
				return DisplayStyleNames();
			}
		}

		/// <summary>A drop-down list of the file's display styles (with "" for none) for a display-style property.</summary>
		public class DisplayStyleEditorForElement : ECPropertyUITypeEditor
		{
			IWindowsFormsEditorService m_edSvc;
			string m_selected;

			protected virtual string NoneLabel { get { return PropertyManager.GetLocalizedString("None") ?? "None"; } }

			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.DropDown;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
			{
				// Without the editor service the value is returned unchanged.
				m_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (null == m_edSvc)
					return value;

				m_selected = value as string;
				ListBox listBox = new ListBox();
				// Index 0 is the none entry and maps to ""; the file's names follow in order.
				listBox.Items.Add(NoneLabel);
				foreach (string name in DisplayStyleTypeConverter.DisplayStyleNames())
					listBox.Items.Add(name);
				// An empty or null value selects the none entry.
				listBox.SelectedItem = String.IsNullOrEmpty(m_selected) ? NoneLabel : m_selected;
				listBox.Click += delegate
				{
					// A click on no item keeps the value but still closes the drop-down.
					if (null != listBox.SelectedItem)
						m_selected = 0 == listBox.SelectedIndex ? String.Empty : (string)listBox.SelectedItem;
					m_edSvc.CloseDropDown();
				};
				// Blocks until the drop-down closes; if it closes without a click, the original
				// value is returned.
				m_edSvc.DropDownControl(listBox);
				return m_selected;
			}
		}

		/// <summary>The display-style drop-down of the clip volume settings (forward, backward, cut, outside).</summary>
		public class DisplayStyleEditorForClip : DisplayStyleEditorForElement
		{
			/// <summary>
			/// Here an empty value is shown as using the view's display style.
			/// </summary>
			protected override string NoneLabel { get { return PropertyManager.GetLocalizedString("UseViewDisplayStyle") ?? "(view display style)"; } }
		}

		/// <summary>A type of view element: its name and the name of its icon.</summary>
		internal class ViewTypeData
		{
			public ViewTypeData(string type, string icon)
			{
				Type = type;
				Icon = icon;
			}

			public string Type { get; private set; }
			public string Icon { get; private set; }
		}

		/// <summary>Collects the types of view element the host's view handlers make (config VIEW_TYPES = Type|icon;...,
		/// else the standard ones) into the list as ViewTypeData.</summary>
		internal class CollectViewElementHandlerTypes
		{
			public CollectViewElementHandlerTypes(ArrayList list)
			{
				string types = ConfigurationManager.GetVariable("VIEW_TYPES");
				// An unset or empty variable gives the seven standard types.
				if (String.IsNullOrEmpty(types))
					types = "Normal;Plan;Section;Elevation;Detail;Drawing;Sheet";
				// Empty entries are dropped, so "Plan;;Detail;" gives two types.
				foreach (string entry in types.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = entry.Split('|');
					// "Section|SecIcon" gives type Section with icon SecIcon, and a bare "Plan"
					// gets icon "ViewTypePlan". Both parts are trimmed and parts after a second
					// '|' are ignored.
					list.Add(new ViewTypeData(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : "ViewType" + parts[0].Trim()));
				}
			}
		}
	}
}
