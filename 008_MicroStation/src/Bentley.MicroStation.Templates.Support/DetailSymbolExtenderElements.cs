using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
    // The detailing-symbol elements of the host's design file: a detailing symbol says its kind in its "symbolType"
    // property (a SymbolType number) and keeps its style's values as "style:<access string>" properties; it refers to
    // its style by the detail-symbol XAttribute.
    public partial class DetailSymbolExtender
    {
        private static bool s_nativeSupportInitialized;
        private static int s_toolSettingsSynchCount;

        private static void InitializeNativeSupport ()
            {
            s_nativeSupportInitialized = true;
            }

        /// <summary>The tool settings show the active styles again.</summary>
        public static void SynchToolSettingsDialog ()
            {
            s_toolSettingsSynchCount++;
            }

        private static unsafe SymbolType GetSymbolType (ElemHandle* ehandle)
            {
            // A null handle reaches the dictionary overload as null and so reads as a plain
            // detailSymbol.
            return GetSymbolType ((null == ehandle) ? null : Mdl.elementRef_getProperties (ehandle->ElementRef));
            }

        private static SymbolType GetSymbolType (IDictionary<string, string> element)
            {
            // Any integer is cast as it stands, so a number with no SymbolType member passes
            // through; a missing, null or non-numeric "symbolType" falls back below.
            if (null != element && element.TryGetValue ("symbolType", out string value) && int.TryParse (value, out int symbolType))
                return (SymbolType)symbolType;
            return SymbolType.detailSymbol;
            }

        private static DetailSymbolStyleTypes GetAddonSymbolTypeFromElementType (SymbolType symbolType)
            {
            // Relies on the two enums sharing their numbers; the cast maps by value and checks
            // nothing.
            return (DetailSymbolStyleTypes)(int)symbolType;
            }

        /// <summary>The property name of the style kind of the element (element ref and model ref given as pointers).</summary>
        public static unsafe string GetSymbolTypePropertyName (IntPtr elementRef, IntPtr modelRef)
            {
            // The handle lives in this frame, so its address is only good for the call below.
            ElemHandle ehandle = new ElemHandle ((Bentley.IElementRef*)elementRef.ToPointer (), (Bentley.Ustn.DgnModelRef*)modelRef.ToPointer ());
            return GetSymbolTypePropertyName (&ehandle);
            }

        // Writes the style's values into the detailing symbol.
        private unsafe bool ApplyInstancePropertiesToHandle (EditElemHandle* ehandle, IECInstance detailInstance)
            {
            return ApplyInstanceProperties ((null == ehandle) ? null : Mdl.elementRef_getProperties (ehandle->ElementRef), detailInstance);
            }

        private static bool ApplyInstanceProperties (IDictionary<string, string> element, IECInstance detailInstance)
            {
            if (null == element || null == detailInstance)
                return false;
            // Only the instance's primitive values are written; each becomes a "style:"-prefixed
            // string property.
            List<IECPropertyValue> values = new List<IECPropertyValue> ();
            ECInstanceHelper.GetPrimitiveValues (detailInstance, values);
            bool changed = false;
            foreach (IECPropertyValue value in values)
                {
                string key = "style:" + value.AccessString;
                // An equal stored value is skipped, so the result is true only when at least one
                // property was added or altered.
                if (element.TryGetValue (key, out string old) && old == value.StringValue)
                    continue;
                element[key] = value.StringValue;
                changed = true;
                }
            return changed;
            }

        private static unsafe IEnumerable<IDictionary<string, string>> ElementsReferring (ECXDataTreeNode styleNode)
            {
            List<IDictionary<string, string>> elements = new List<IDictionary<string, string>> ();
            // A zero ElementID is treated as no element, so such a style has no referrers.
            if (null == styleNode || 0 == styleNode.ElementID)
                return elements;
            // Scans every element of the active model's file, so only that file counts and the
            // cost grows with its size.
            foreach (IntPtr element in Mdl.dgnFileObj_getElementRefs (Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ())))
                if (styleNode.ElementID == DetailSymbolRefXAttrUtils.GetTemplateReference (element))
                    elements.Add (Mdl.elementRef_getProperties ((Bentley.IElementRef*)element));
            return elements;
            }

        /// <summary>Whether a detailing symbol of the active file refers to the style.</summary>
        public static bool IsStyleTemplateInUse (ECXDataTreeNode styleNode)
            {
            // The whole file is already scanned into the list before the first hit returns.
            foreach (IDictionary<string, string> element in ElementsReferring (styleNode))
                return true;
            return false;
            }

        /// <summary>Writes the style's values into every detailing symbol that refers to it; the number changed.</summary>
        public static int UpdateElementsAssociatedWithTemplate (ECXDataTreeNode styleNode, ECInstanceList originalInstanceList)
            {
            int updated = 0;
            foreach (IDictionary<string, string> element in ElementsReferring (styleNode))
                {
                // A missing instance makes ApplyInstanceProperties return false, so nothing is
                // counted.
                IECInstance styleInstance = styleNode.GetECInstanceByClassName (s_className);
                if (ApplyInstanceProperties (element, styleInstance))
                    updated++;
                }
            return updated;
            }

        // Updates the symbols of every style below the nodes.
        private static void SetElemHandleParamsForNodes (ECXDataTreeNodeCollection nodes)
            {
            foreach (IECXDataTreeNodeCollectionOwner owner in nodes)
                {
                ECXDataTreeNode node = owner as ECXDataTreeNode;
                if (null == node)
                    continue;
                // Each node is updated before its children; the recursion goes as deep as the
                // tree.
                UpdateElementsAssociatedWithTemplate (node, null);
                if (node.GetNodeCount (false) > 0)
                    SetElemHandleParamsForNodes (node.Nodes);
                }
            }
    }
}
