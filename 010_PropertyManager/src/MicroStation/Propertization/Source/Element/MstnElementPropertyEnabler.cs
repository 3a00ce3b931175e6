/*
 * These are accessor callbacks for an element's header properties, probably called by the
 * lightweight EC property layer. Each callback gets the element as instanceData and a
 * PropertyIndex as propertyData, casts both, and switches on the index; arrayIndex and propVal are
 * never read. Getters and setters come in pairs by value type (long, DateTime, int, bool, double,
 * string, ElementColor). HeaderPropertyNullDelegate and HeaderPropertyReadOnlyDelegate decide,
 * from element type, ancestry, dimensionality and session capabilities, which properties carry a
 * value and which can be edited. Thickness is converted between UORs and meters through
 * PropertyManager in both directions. The template string setters attach or detach template
 * references on the element.
 */
using System;
using Bentley.Windowing;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Geometry;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.Lightweight;
using Bentley.Units;
using Bentley.MicroStation.Templates.Support;
using ECObjectsException = Bentley.ECObjects.ECObjectsException.ECObjectsException;

namespace Bentley.Properties
    {
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {

        // Element General accessor delegates

        private long GetElementIDDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // The cast assumes instanceData is an Element; any other object throws
            // InvalidCastException, and every delegate below has the same precondition.
            Element element = (Element)instanceData;
            return element.ElementID;
            }

        /// <summary>
        /// LastModified is treated as a millisecond count added to the m_1Jan1970 base. For
        /// example, 86400000 gives the base plus one day, which is then shifted to local time.
        /// </summary>
        private void GetModifiedTimeDelegate(out DateTime dateTime, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Element element = (Element)instanceData;

            //we'll convert to localtime to reflect the Locale options of workstation.
            dateTime = m_1Jan1970.AddMilliseconds(element.LastModified).ToLocalTime();
            }

        /// <summary>
        /// Setter for integer header properties, paired with GetHeaderIntDelegate. Indexes that
        /// this getter can report but this setter does not handle (ElementSize, FilePos) fall to
        /// the default and throw.
        /// </summary>
        private void SetHeaderIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Level:
                    // The int is reinterpreted as uint before the LevelID cast. In an unchecked
                    // context a negative input such as -1 becomes 4294967295 rather than failing.
                    element.LevelID = (LevelID)(uint)value;
                    break;
                case PropertyIndex.Color:
                    element.Color = (uint)value;
                    break;
                case PropertyIndex.Weight:
                    element.Weight = (uint)value;
                    break;
                case PropertyIndex.Style:
                    element.Style = value;
                    break;
                case PropertyIndex.ElementClass:
                    element.ElementClass = value;
                    break;
                case PropertyIndex.GraphicGroup:
                    element.GraphicGroup = value;
                    break;
                case PropertyIndex.Priority:
                    element.Priority = value;
                    break;
                // Linkages and XAttributes are counts computed from the element, so a write to
                // either is accepted and discarded instead of throwing.
                case PropertyIndex.Linkages:
                case PropertyIndex.XAttributes:
                    break;
                default:
                    // Any other index is refused with ECObjectsException, which callers see as a
                    // failed set.
                    throw new ECObjectsException("property cannot be set");
                }
            }

        /// <summary>
        /// Returns 0 for any index without a case, for example Transparency or Thickness, which are
        /// served by GetHeaderDoubleDelegate.
        /// </summary>
        private int GetHeaderIntDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Level:
                    LevelID levelID = element.LevelID;
                    return (int)levelID;
                case PropertyIndex.Color:
                    return (int)element.Color;
                case PropertyIndex.Weight:
                    return (int)element.Weight;
                case PropertyIndex.Style:
                    return (int)element.Style;
                case PropertyIndex.ElementClass:
                    return (int)element.ElementClass;
                case PropertyIndex.GraphicGroup:
                    return (int)element.GraphicGroup;
                case PropertyIndex.Priority:
                    {
                    // Priority is read as uint so the high-bit pattern can be compared with the
                    // unsigned constant; any other value is cast back to int unchanged.
                    uint priority = (uint)element.Priority;

                    // If the priority is the undefined priority use '0' as a value see DGX-6189659 on ProjectWise
                    if (0x80000000 == priority)
                        priority = 0;

                    return (int)priority;
                    }
                case PropertyIndex.ElementSize:
                    // The int cast happens before the division, and integer division truncates.
                    // For example, a Size of 121 reports 60.
                    return (int)element.Size / 2;
                case PropertyIndex.FilePos:
                    return element.FilePosition;
                case PropertyIndex.Linkages:
                    // The same count decides nullness in HeaderPropertyNullDelegate, so an element
                    // with no linkages reports 0 here and IS_NULL there. XAttributes follows the
                    // same pattern below.
                    return element.GetLinkagesCount(-1);
                case PropertyIndex.XAttributes:
                    return element.GetXAttributesCount(-1, 0);
                }
            return 0;
            }

        /// <summary>
        /// Walks every ancestor, not only the immediate parent. For example, a line inside a cell
        /// that sits inside a complex shape returns true. A top-level element has a null Parent and
        /// returns false at once.
        /// </summary>
        private bool ParentIsComplexShapeOrString(Element element)
            {
            for (Element parent = element.Parent; parent != null; parent = parent.Parent)
                {
                if (Element.ElementType.ComplexString == parent.Type || Element.ElementType.ComplexShape == parent.Type)
                    return true;
                }
            return false;
            }

        /// <summary>
        /// Only the listed symbology and template properties can become read-only; every other
        /// index, and every listed one that passes both checks, returns false.
        /// </summary>
        private bool HeaderPropertyReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Level:
                case PropertyIndex.Color:
                case PropertyIndex.Weight:
                case PropertyIndex.Style:
                case PropertyIndex.ElementClass:
                case PropertyIndex.Priority:
                case PropertyIndex.Transparency:
                case PropertyIndex.ElementTemplate:
                case PropertyIndex.DetailSymbolTemplate:
                    {
                    // Any complex string or shape ancestor locks all listed properties at once,
                    // including ElementClass whatever its value.
                    if (ParentIsComplexShapeOrString(element))
                        return true;

                    // make the class read-only ONLY if its value is not zero or two
                    if (propertyIndex == PropertyIndex.ElementClass && 0 != element.ElementClass && 2 != element.ElementClass)
                        return true;
                    break;
                    }
                }

            return false;
            }

        /// <summary>
        /// Chooses IS_NULL or NOT_NULL per property. Indexes without a case, and cases whose
        /// conditions set nothing, keep the NOT_NULL default from retVal's initializer.
        /// </summary>
        private LWIsNullReturnValue HeaderPropertyNullDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;
            Element.ElementType elemType = element.Type;
            LWIsNullReturnValue retVal = LWIsNullReturnValue.NOT_NULL;

            // A CellHeader-typed element that is a Brep instance is excluded, so Brep keeps Level,
            // Color, Weight and Style. Other cell headers get IS_NULL for those properties.
            bool isCEGeometry = (Element.ElementType.CellHeader == elemType && !(element is Brep));
            bool elementIsGraphics = element.IsGraphics;

            switch (propertyIndex)
                {
                case PropertyIndex.ViewDependent:
                    {
                    // Only shared cells, text and text nodes are unconditionally NOT_NULL. Raster
                    // frames depend on a session capability, and every other type is IS_NULL.
                    if ((Element.ElementType.SharedCell == elemType)
                        || (Element.ElementType.Text == elemType)
                        || (Element.ElementType.TextNode == elemType))
                        {
                        retVal = LWIsNullReturnValue.NOT_NULL;
                        }
                    else if (Element.ElementType.RasterFrame == elemType)
                        {
                        // TR# 280385 - Dynamic-Draping property should not be read-only when Terrain Modeling capability is enabled.
                        retVal = Session.Instance.IsCapabilityEnabled(361)
                                                            ? LWIsNullReturnValue.NOT_NULL : LWIsNullReturnValue.IS_NULL;
                        }
                    else
                        {
                        retVal = LWIsNullReturnValue.IS_NULL;
                        }
                    break;
                    }
                case PropertyIndex.Snappable:
                    {
                    // Requires a graphic element and excludes cells, surfaces, solids and the
                    // complex chain types; all five exclusions must hold for NOT_NULL.
                    retVal = (elementIsGraphics && Element.ElementType.CellHeader != elemType &&
                              Element.ElementType.Surface != elemType &&
                              Element.ElementType.Solid != elemType &&
                              Element.ElementType.ComplexString != elemType && Element.ElementType.ComplexShape != elemType)
                                 ? LWIsNullReturnValue.NOT_NULL
                                 : LWIsNullReturnValue.IS_NULL;
                    break;
                    }
                case PropertyIndex.Transparency:
                    {
                    // The capability check comes first, so with it disabled even graphic elements
                    // get IS_NULL. Cell headers pass only when PropertyManager recognises them as
                    // smart or feature solids.
                    if (!Session.Instance.IsCapabilityEnabled(173))
                        retVal = LWIsNullReturnValue.IS_NULL;
                    else
                        {
                        retVal = (elementIsGraphics && (Element.ElementType.CellHeader != elemType || PropertyManager.IsSmartSolidOrFeatureSolid(element)))
                                ? LWIsNullReturnValue.NOT_NULL
                                : LWIsNullReturnValue.IS_NULL;
                        }
                    break;
                    }
                case PropertyIndex.Priority:
                    {
                    // Priority applies only to 2D elements: a disabled capability or a 3D element
                    // gives IS_NULL before the type test runs.
                    if (!Session.Instance.IsCapabilityEnabled(174))
                        retVal = LWIsNullReturnValue.IS_NULL;
                    else if (element.Is3d)
                        retVal = LWIsNullReturnValue.IS_NULL;
                    else
                        {
                        retVal = (Element.ElementType.CellHeader != elemType && elementIsGraphics)
                                ? LWIsNullReturnValue.NOT_NULL
                                : LWIsNullReturnValue.IS_NULL;
                        }
                    break;
                    }
                case PropertyIndex.Level:
                    {
                    // Non-graphic elements are IS_NULL except reference attachments when a
                    // capability is on. Graphic elements are IS_NULL only for the listed types;
                    // otherwise they keep the default.
                    if (!elementIsGraphics)
                        {
                        if (Element.ElementType.ReferenceAttachment == elemType && Session.Instance.IsCapabilityEnabled(48))
                            retVal = LWIsNullReturnValue.NOT_NULL;
                        else
                            retVal = LWIsNullReturnValue.IS_NULL;
                        }
                    else if (isCEGeometry || Element.ElementType.SharedCellDefinition == elemType || Element.ElementType.View == elemType || Element.ElementType.TableEntry == elemType)
                        retVal = LWIsNullReturnValue.IS_NULL;
                    break;
                    }
                case PropertyIndex.Color:
                    {
                    // Text and text nodes lose Color here even though they are graphic; all other
                    // graphic elements follow the isCEGeometry rule.
                    if (Element.ElementType.Text == elemType || Element.ElementType.TextNode == elemType || !elementIsGraphics)
                        retVal = LWIsNullReturnValue.IS_NULL;
                    else
                        retVal = (isCEGeometry) ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.Weight:
                    {
                    retVal = (isCEGeometry || !elementIsGraphics) ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.SolidHole:
                    {
                    // NOT_NULL only for shapes, complex shapes, ellipses and B-spline curves;
                    // every other type, including complex strings, is IS_NULL.
                    retVal = !(Element.ElementType.Shape == elemType || Element.ElementType.ComplexShape == elemType || Element.ElementType.Ellipse == elemType || Element.ElementType.BsplineCurve == elemType) ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.Thickness:
                    {
                    // Both conditions must hold: a 3D element and one of the listed types. A 2D
                    // line, for example, gets IS_NULL.
                    retVal = (element.Is3d &&
                              (Element.ElementType.Line == elemType ||
                               Element.ElementType.LineString == elemType ||
                               Element.ElementType.Shape == elemType ||
                               Element.ElementType.ComplexShape == elemType ||
                               Element.ElementType.Text == elemType ||
                               Element.ElementType.ComplexString == elemType ||
                               Element.ElementType.Arc == elemType ||
                               Element.ElementType.Ellipse == elemType ||
                               Element.ElementType.MultiLine == elemType ||
                               Element.ElementType.BsplineCurve == elemType))
                                 ? LWIsNullReturnValue.NOT_NULL
                                 : LWIsNullReturnValue.IS_NULL;
                    break;
                    }
                case PropertyIndex.Style:
                    {
                    retVal = elementIsGraphics == false ||
                             isCEGeometry ||
                             (Element.ElementType.Text == elemType) ||
                             (Element.ElementType.TextNode == elemType)
                                 ? LWIsNullReturnValue.IS_NULL
                                 : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.DetailSymbolTemplate:
                    {
                    bool canGenerateCallout = false;
                        
                    // Non-View elements give null from the as-cast, so canGenerateCallout stays
                    // false and the property is IS_NULL.
                    Bentley.Internal.MicroStation.Elements.View viewElem = element as Bentley.Internal.MicroStation.Elements.View;
                    if (viewElem != null)
                        canGenerateCallout = viewElem.CanGenerateCallout;

                    retVal = canGenerateCallout ? LWIsNullReturnValue.NOT_NULL : LWIsNullReturnValue.IS_NULL;
                    break;
                    }
                case PropertyIndex.GraphicGroup:
                    {
                    // A graphic group of 0 counts as having none.
                    retVal = (element.GraphicGroup == 0) ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.Linkages:
                    {
                    retVal = (element.GetLinkagesCount(-1) < 1) ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.XAttributes:
                    {
                    retVal = element.GetXAttributesCount(-1, 0) < 1 ? LWIsNullReturnValue.IS_NULL : LWIsNullReturnValue.NOT_NULL;
                    break;
                    }
                case PropertyIndex.ElementClass:
                    {
                    // Only the capability gates ElementClass; element type is not checked.
                    if (!Session.Instance.IsCapabilityEnabled(40))
                        retVal = LWIsNullReturnValue.IS_NULL;
                    break;
                    }
                case PropertyIndex.ElementDescr:
                    {
                    // Shared cell definitions and table entries never have a description; views
                    // have one only when the capability is enabled.
                    if ((Element.ElementType.SharedCellDefinition == elemType) ||
                        ((Element.ElementType.View == elemType) && (!Session.Instance.IsCapabilityEnabled(29))))
                        {
                        retVal = LWIsNullReturnValue.IS_NULL;
                        }
                    else if (Element.ElementType.TableEntry == elemType)
                        {
                        retVal = LWIsNullReturnValue.IS_NULL;
                        }
                    break;
                    }
                }
            return retVal;
            }

        /// <summary>
        /// Unhandled indexes return false rather than throwing.
        /// </summary>
        private bool GetHeaderBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.New:
                    return element.IsNew;
                case PropertyIndex.Modified:
                    return element.IsModified;
                case PropertyIndex.Hidden:
                    return element.IsHidden;
                case PropertyIndex.Locked:
                    {
                    // Views always report unlocked, whatever element.IsLocked holds.
                    if (Element.ElementType.View == element.Type)
                        return false;
                    return element.IsLocked;
                    }
                case PropertyIndex.Snappable:
                    return element.IsSnappable;
                case PropertyIndex.SolidHole:
                    return element.IsSolid;
                case PropertyIndex.ViewDependent:
                    return element.IsViewDependent;
                case PropertyIndex.Dimensionality:
                    return element.Is3d;
                }

            return false;
            }

        /// <summary>
        /// Unlike the int and double setters, an unknown index is ignored silently. This includes
        /// Dimensionality, which GetHeaderBooleanDelegate reports but this setter never writes.
        /// </summary>
        private void SetHeaderBooleanDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, bool value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.New:
                    element.IsNew = value;
                    break;
                case PropertyIndex.Modified:
                    element.IsModified = value;
                    break;
                case PropertyIndex.Hidden:
                    element.IsHidden = value;
                    break;
                case PropertyIndex.Locked:
                    element.IsLocked = value;
                    break;
                case PropertyIndex.Snappable:
                    element.IsSnappable = value;
                    break;
                case PropertyIndex.SolidHole:
                    element.IsSolid = value;
                    break;
                case PropertyIndex.ViewDependent:
                    element.IsViewDependent = value;
                    break;
                default:
                    break;
                }
            }

        private double GetHeaderDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Transparency:
                    // Transparency is returned as stored; no conversion is applied.
                    return element.Transparency;
                case PropertyIndex.Thickness:
                    // Thickness is stored in UORs of the element's model, and
                    // SetHeaderDoubleDelegate converts back with the same model reference, so a
                    // read-then-write round trip keeps the value.
                    return PropertyManager.UORsToMeters(element.Thickness, element.GetModelReference());
                }
            return 0;
            }

        private void SetHeaderDoubleDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Transparency:
                    element.Transparency = value;
                    break;
                case PropertyIndex.Thickness:
                    element.Thickness = PropertyManager.MetersToUORs(value, element.GetModelReference());
                    break;
                default:
                    {
                    // Any index other than Transparency and Thickness throws, matching
                    // SetHeaderIntDelegate's behaviour.
                    throw new ECObjectsException("property cannot be set");
                    }
                }
            }

        /// <summary>
        /// For unhandled indexes the out parameter is set to null, since C# requires it to be
        /// assigned on every path.
        /// </summary>
        private void GetElementColorDelegate(out ElementColor elementColor, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Color:
                    elementColor = element.ElementColor;
                    break;
                case PropertyIndex.FillColor:
                    elementColor = element.FillColor;
                    break;
                case PropertyIndex.BGColor:
                    // A hard cast: if an element that is not a View reaches this case,
                    // InvalidCastException is thrown.
                    Bentley.Internal.MicroStation.Elements.View nViewElement = (Bentley.Internal.MicroStation.Elements.View)element;
                    elementColor = nViewElement.Backgroundcolor;
                    break;
                default:
                    elementColor = null;
                    break;
                }
            }

        private void SetElementColorDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, ElementColor elementColor)
            {
            PropertyIndex propertyIndex = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (propertyIndex)
                {
                case PropertyIndex.Color:
                    // The color is assigned only when Equals reports a difference, so writing back
                    // an equal value leaves the element untouched.
                    if (!element.ElementColor.Equals(elementColor))
                        {
                        element.ElementColor = elementColor;
                        }
                    break;
                case PropertyIndex.FillColor:
                    // The fill color must be an ElementFillColor; a plain ElementColor passed for
                    // FillColor is silently dropped.
                    ElementFillColor fillColor = elementColor as ElementFillColor;
                    if (null != fillColor)
                        element.FillColor = fillColor;
                    break;
                case PropertyIndex.BGColor:
                    // Same hard cast as in the getter: a non-View element throws here.
                    Bentley.Internal.MicroStation.Elements.View nViewElement = (Bentley.Internal.MicroStation.Elements.View)element;
                    nViewElement.Backgroundcolor = elementColor;
                    break;
                }
            }

        /// <summary>
        /// Returns null for indexes without a case.
        /// </summary>
        private string GetHeaderStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            PropertyIndex prop = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;
            string ret = null;
            switch (prop)
                {
                case PropertyIndex.ElementDescr:
                    ret = element.Description;
                    break;
                case PropertyIndex.Model:
                    {
                    // Both a missing model reference and a model with a null name collapse to an
                    // empty string, so Model never yields null.
                    ModelReference model = element.GetModelReference();
                    ret = (null != model) ? model.Name : null;
                    if (null == ret)
                        ret = String.Empty;
                    break;
                    }
                case PropertyIndex.ElementTemplate:
                    // A null or empty template reference is shown as the localized "None" text. If
                    // that text comes back to SetHeaderStringDelegate and no node matches it, the
                    // reference is removed.
                    ret = element.ReferencedTemplate;
                    if (String.IsNullOrEmpty(ret))
                        ret = PropertyManager.GetLocalizedString("None");
                    break;
                case PropertyIndex.DetailSymbolTemplate:
                    ret = DetailSymbolRefXAttrUtils.GetReferencedTemplatePath(element.ElementRef);
                    if (String.IsNullOrEmpty(ret))
                        ret = PropertyManager.GetLocalizedString("None");
                    break;
                }

            return ret;
            }

        private void SetHeaderStringDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
            {
            PropertyIndex prop = (PropertyIndex)propertyData;
            Element element = (Element)instanceData;

            switch (prop)
                {
                case PropertyIndex.ElementTemplate:
                    {
                    // Elements outside the active file, or effectively locked, ignore the write
                    // and return without error.
                    if (!element.IsInActiveFile || element.IsEffectivelyLocked)
                        return;

                    // If no node matches the path, the else branch removes any existing template
                    // reference instead of failing.
                    ECXDataTreeNode newTemplate = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath(value, null);
                    if (null != newTemplate)
                        {
                        bool refreshPublishedTemplates = false;
                        // A template from another file is first copied into the current file, so
                        // the stored ElementID refers to the local copy. That copy is also why
                        // published templates are refreshed afterwards.
                        if (!newTemplate.IsInActiveFile)
                            {
                            newTemplate = newTemplate.AddToCurrentFile();
                            refreshPublishedTemplates = true;
                            }

                        // The reference is stored before the parameters are applied.
                        // ApplyElementParams takes element by ref, so the local variable may be
                        // replaced by the call.
                        TemplateReferenceAttributes.Set(element.ElementRef, newTemplate.ElementID);
                        TemplateExtensionManager.ApplyElementParams(ref element, newTemplate, null, true);
                        
                        // The refresh runs only when a template was copied in; a template already
                        // in the file needs no refresh.
                        if (refreshPublishedTemplates)
                            TemplateExtensionManager.RefreshPublishedTemplates(null);
                        }
                    else
                        {
                        TemplateReferenceAttributes.Remove(element.ElementRef);
                        }
                    
                    break;
                    }
                case PropertyIndex.DetailSymbolTemplate:
                    {
                    if (!element.IsInActiveFile || element.IsEffectivelyLocked)
                        return;

                    ECXDataTreeNode newTemplate = null;
                    // A null or empty value skips the lookup, leaving newTemplate null, so the
                    // reference is removed.
                    if (!String.IsNullOrEmpty(value))
                        newTemplate = DetailSymbolExtender.DataTree.FindNodeByPath(value, null);

                    if (null != newTemplate)
                        {
                        // Like the element template branch, a template from another file is copied
                        // in first. Unlike that branch, no published-template refresh follows.
                        if (!newTemplate.IsInActiveFile)
                            newTemplate = newTemplate.AddToCurrentFile();

                        // The reference is stored before the detail symbol parameters are applied
                        // to the element.
                        DetailSymbolRefXAttrUtils.Set(element.ElementRef, newTemplate.ElementID);
                        DetailSymbolExtender.Instance.ApplyElementParams(ref element, newTemplate, null, true);
                        }
                    else
                        {
                        DetailSymbolRefXAttrUtils.Remove(element.ElementRef);
                        }
                    
                    break;
                    }
                }
            }
        }
    }
