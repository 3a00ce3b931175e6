/*
 * Exposes detail-symbol style operations as static entry points that take native pointers and
 * return integer status codes, with 0 for success. Most of them resolve a style to an
 * ECXDataTreeNode, either from an ElementTemplate pointer through GetElementTemplateNode or from a
 * path string through DetailSymbolExtender.DataTree.FindNodeByPath, and then pass that node to
 * DetailSymbolExtender. Active styles are tracked per style type in seven slots, indices 0 through
 * 6, both in SetActiveTemplate calls and in s_ActiveTemplatePaths. A template reference is written
 * to an element by first adding the style node to the element's file and then storing that copy's
 * ElementID in an XAttribute.
 */
using System.Runtime.CompilerServices;
using Bentley.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.Templates.Support;
using Bentley.ECObjects.Instance;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
unsafe partial class Module1
	{
	/// <summary>
	/// Sets the active template for one style type. A null pointer clears that type and returns 0,
	/// while a pointer that resolves to no tree node returns StatusError and changes nothing.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_applyStyle (ElementTemplate* pStyle, int detailSymbolType)
		{
		if (null == pStyle)
			{
			Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SetActiveTemplate(null, (DetailSymbolStyleTypes)detailSymbolType);
			return 0;
			}
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle = Module1.GetElementTemplateNode(pStyle);
		if (null != xStyle)
			{
			Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SetActiveTemplate(xStyle, (DetailSymbolStyleTypes)detailSymbolType);
			return 0;
			}
		return StatusError;
		}
	/// <summary>
	/// Applies one style to all seven style types, 0 through 6. A non-null pointer is resolved once
	/// before the loop, so a style that cannot be resolved fails before any type is touched. A null
	/// pointer clears every type.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_applyStyleGlobally (ElementTemplate* style)
		{
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle = null;
		if (null != style)
			{
			xStyle = Module1.GetElementTemplateNode(style);
			if (null == xStyle)
				{
				return StatusError;
				}
			}
		int styleType = 0;
		do
			{
			if (null == xStyle)
				{
				Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SetActiveTemplate(null, (DetailSymbolStyleTypes)styleType);
				}
			else
				{
				Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SetActiveTemplate(xStyle, (DetailSymbolStyleTypes)styleType);
				}
			styleType = checked(styleType + 1);
			}
		while (styleType <= 6);
		return 0;
		}
	/// <summary>
	/// Writes the same path into all seven active path slots, because the type argument does not
	/// pick a slot. A null or empty string blanks every slot. Unlike
	/// mdlDetailSymbolTemplate_setStylePath, this does not check the path against the data tree and
	/// does not resynchronize the tool settings dialog.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setStylePathStrings (char* wPath, DetailSymbolStyleTypes detailSymbolType)
		{
		if (null != wPath && 0 != *wPath)
			{
			int pathIndex = 0;
			do
				{
				Bentley.MicroStation.Templates.Support.DetailSymbolExtender.s_ActiveTemplatePaths[pathIndex] = new string(wPath);
				pathIndex = checked(pathIndex + 1);
				}
			while (pathIndex < 7);
			return 0;
			}
		int emptyIndex = 0;
		do
			{
			Bentley.MicroStation.Templates.Support.DetailSymbolExtender.s_ActiveTemplatePaths[emptyIndex] = string.Empty;
			emptyIndex = checked(emptyIndex + 1);
			}
		while (emptyIndex < 7);
		return 0;
		}
	/// <summary>
	/// Converts the WString to a character pointer and forwards it with type 2. The callee fills
	/// every slot, so that type value does not change the outcome.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setAllStylePathStrings (Bentley.WString* path)
		{
		return Module1.mdlDetailSymbolTemplate_setStylePathStrings(Module1.GetStdWStringChars((std.aq*)path), (DetailSymbolStyleTypes)2);
		}
	/// <summary>
	/// A non-empty path must name an existing node in DataTree. Otherwise the call returns
	/// StatusError and the slots keep their old values. On success, and also when an empty path
	/// clears all slots, SynchToolSettingsDialog runs so the dialog shows the new paths.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setStylePath (char* wPath, DetailSymbolStyleTypes detailSymbolType)
		{
		if (null != wPath && 0 != *wPath)
			{
			string text2 = new string(wPath);
			if (null == Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.FindNodeByPath(text2, null))
				{
				return StatusError;
				}
			int pathIndex = 0;
			do
				{
				Bentley.MicroStation.Templates.Support.DetailSymbolExtender.s_ActiveTemplatePaths[pathIndex] = text2;
				pathIndex = checked(pathIndex + 1);
				}
			while (pathIndex < 7);
			Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SynchToolSettingsDialog();
			return 0;
			}
		int emptyIndex = 0;
		do
			{
			Bentley.MicroStation.Templates.Support.DetailSymbolExtender.s_ActiveTemplatePaths[emptyIndex] = string.Empty;
			emptyIndex = checked(emptyIndex + 1);
			}
		while (emptyIndex < 7);
		Bentley.MicroStation.Templates.Support.DetailSymbolExtender.SynchToolSettingsDialog();
		return 0;
		}
	internal static unsafe int mdlDetailSymbolTemplate_setAllStylePath (Bentley.WString* path)
		{
		return Module1.mdlDetailSymbolTemplate_setStylePath(Module1.GetStdWStringChars((std.aq*)path), (DetailSymbolStyleTypes)2);
		}
	/// <summary>
	/// Fills the list model with style entries, turning storeFullPath into 1 or 0 and passing style
	/// type 2.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_createListModelItems (listModel* pListModel, int nameColIndex, [MarshalAs (UnmanagedType.U1)]bool storeFullPath)
		{
		return Module1.AddDetailSymbolStylesToListModel(pListModel, nameColIndex, storeFullPath ? 1 : 0, 2);
		}
	/// <summary>
	/// Returns StatusError both when the template cannot be resolved and when
	/// ApplySymbologyToSymbolDef returns false. A true result becomes 0 through the BentleyStatus
	/// cast.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_applySymbologyForModel (ElementTemplate* dsStyleDataNode, Bentley.Ustn.IDetailingSymbol* symbolDef, Bentley.Ustn.DgnModelRef* modelRef)
		{
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle = null;
		if (null != dsStyleDataNode)
			{
			xStyle = Module1.GetElementTemplateNode(dsStyleDataNode);
			}
		int result;
		if (null == xStyle)
			{
			result = StatusError;
			}
		else
			{
			int num;
			if (!Bentley.MicroStation.Templates.Support.DetailSymbolExtender.Instance.ApplySymbologyToSymbolDef(symbolDef, modelRef, xStyle))
				{
				num = StatusError;
				}
			else
				{
				num = 0;
				}
			BentleyStatus bentleyStatus = (BentleyStatus)num;
			result = (int)bentleyStatus;
			}
		return result;
		}
	/// <summary>
	/// Behaves like the ForModel variant, except that it always applies against the active model
	/// reference from mdlModelRef_getActive.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_applySymbology (ElementTemplate* ElementTemplate, Bentley.Ustn.IDetailingSymbol* symbolDef)
		{
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle = null;
		if (null != ElementTemplate)
			{
			xStyle = Module1.GetElementTemplateNode(ElementTemplate);
			}
		int result;
		if (null == xStyle)
			{
			result = StatusError;
			}
		else
			{
			int num;
			if (!Bentley.MicroStation.Templates.Support.DetailSymbolExtender.Instance.ApplySymbologyToSymbolDef(symbolDef, Module1.mdlModelRef_getActive(), xStyle))
				{
				num = StatusError;
				}
			else
				{
				num = 0;
				}
			BentleyStatus bentleyStatus = (BentleyStatus)num;
			result = (int)bentleyStatus;
			}
		return result;
		}
	/// <summary>
	/// Looks up a style by path and wraps its node in a newly allocated ElementTemplate, which is
	/// written to *pElementStyle. The function does not free that object. If the allocation returns
	/// null, *pElementStyle is set to null, yet the call still returns 0.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_find (ElementTemplate** pElementStyle, char* wPath)
		{
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode dataNode = Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.FindNodeByPath(new string(wPath), null);
		if (null == dataNode)
			{
			return StatusError;
			}
		ElementTemplate* newTemplate = (ElementTemplate*)Module1.@new(8u);
		ElementTemplate* elementStyle;
		// If InitializeElementTemplate throws, constructed stays false and the finally block frees
		// the raw allocation before the exception propagates.
		bool constructed = false;
		try
			{
			elementStyle = (null != newTemplate) ? Module1.InitializeElementTemplate(newTemplate, dataNode) : null;
			constructed = true;
			}
		finally
			{
			if (!constructed)
				{
				Module1.delete((void*)newTemplate);
				}
			}
		*pElementStyle = elementStyle;
		return 0;
		}
	/// <summary>
	/// The checks come first: a null node or null element gives StatusBadArgument, and a locked
	/// element gives StatusError, all before anything is added to a file. After that the style node
	/// is added to the element's DgnFile and the tree's external data is refreshed. Finally the
	/// XAttribute is set to the ElementID of the added node, not of the node that was passed in.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setTemplateReference (Bentley.MicroStation.Templates.Support.ECXDataTreeNode detailSymbolStyleTemplateDataNode, Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef)
		{
		int result;
		Bentley.MicroStation.Templates.Support.ECXDataTree tree;
		Bentley.MicroStation.Templates.Support.DgnFileEntry entry;
		if (null == detailSymbolStyleTemplateDataNode)
			{
			result = StatusBadArgument;
			}
		else if (null == elemRef)
			{
			result = StatusBadArgument;
			}
		else if (Bentley.MicroStation.Templates.Support.TemplateExtensionManager.ElementRefIsEffectivelyLocked(modelRef, elemRef, 0))
			{
			result = StatusError;
			}
		else
			{
			tree = detailSymbolStyleTemplateDataNode.ParentTree;
			// The target file entry comes from the DgnFile that owns the element, not from the
			// active file.
			entry = tree.GetFileEntryByDgnFileP(new IntPtr((void *)Module1.elementRef_getDgnFileObj(elemRef)));
			Bentley.MicroStation.Templates.Support.ECXDataTreeNode addedNode = detailSymbolStyleTemplateDataNode.AddToFile(entry);
			if (null == addedNode)
				{
				result = StatusError;
				}
			else
				{
				Bentley.MicroStation.Templates.Support.TemplateExtensionManager.RefreshExternalData(tree);
				result = Bentley.MicroStation.Templates.Support.DetailSymbolRefXAttrUtils.Set(new IntPtr((void *)elemRef), addedNode.ElementID);
				}
			}
		return result;
		}
	/// <summary>
	/// Resolves the style to its tree node and delegates. If the node does not resolve, it is
	/// passed on as null, and the callee reports that as StatusBadArgument.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setTemplateReferenceForStyle (ElementTemplate* elementStyle, Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef)
		{
		int result;
		if (null == elementStyle)
			{
			result = StatusBadArgument;
			}
		else
			{
			result = Module1.mdlDetailSymbolTemplate_setTemplateReference(Module1.GetElementTemplateNode(elementStyle), elemRef, modelRef);
			}
		return result;
		}
	/// <summary>
	/// Does not write the reference right away. It asks DetailSymbolExtender to schedule the
	/// attachment for the element handle. The call returns StatusError if the style cannot be
	/// resolved or if scheduling is refused.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_attachTemplateReferenceToGraphicElement (ElementTemplate* elementStyle, Bentley.Ustn.Element.EditElemHandle* graphicElemHandle)
		{
		int result;
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle;
		int num;
		if (null == elementStyle)
			{
			result = StatusBadArgument;
			}
		else
			{
			xStyle = Module1.GetElementTemplateNode(elementStyle);
			if (null == xStyle)
				{
				result = StatusError;
				}
			else
				{
				if (!Bentley.MicroStation.Templates.Support.DetailSymbolExtender.Instance.ScheduleTemplateReferenceAttachment(graphicElemHandle, xStyle))
					{
					num = StatusError;
					}
				else
					{
					num = 0;
					}
				result = num;
				}
			}
		return result;
		}
	/// <summary>
	/// Externalizes a named style in the form it has inside a given DgnFile. The node found by path
	/// is added to that file, and the copy is then found in the file's non-model cache by its
	/// ElementID. That element is written to the sink. A missing node, file entry, added node or
	/// cache element gives BentleyStatus.ERROR.
	/// </summary>
	internal static unsafe BentleyStatus mdlDetailSymbolTemplate_persistToFile (ExpandingDataExternalizer* sink, char* styleName, Bentley.DgnFile* dgnFileP)
		{
		BentleyStatus result;
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode dataNode = Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.FindNodeByPath(new string(styleName), null);
		if (null == dataNode)
			{
			result = BentleyStatus.ERROR;
			}
		else
			{
			Bentley.MicroStation.Templates.Support.DgnFileEntry entry = Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.GetFileEntryByDgnFileP(new IntPtr((void *)dgnFileP));
			if (null == entry)
				{
				result = BentleyStatus.ERROR;
				}
			else
				{
				Bentley.MicroStation.Templates.Support.ECXDataTreeNode addNode = dataNode.AddToFile(entry);
				if (null == addNode)
					{
					result = BentleyStatus.ERROR;
					}
				else
					{
					Bentley.IElementRef* styleRef = Module1.dgnCache_findElemByID(Module1.dgnFileObj_getNonModelCache(dgnFileP), addNode.ElementID);
					if (null == styleRef)
						{
						result = BentleyStatus.ERROR;
						}
					else
						{
						result = Module1.ExternalizeStyle(sink, styleRef);
						}
					}
				}
			}
		return result;
		}
	internal static unsafe BentleyStatus mdlDetailSymbolTemplate_getETDLFile (Bentley.WString* styleName, void* data, int size, Bentley.DgnFile* dgnFileP)
		{
		return Module1.CopyPersistedStyleData(styleName, data, size, dgnFileP);
		}
	/// <summary>
	/// Refreshes the local detailing symbol styles and always returns 0.
	/// </summary>
	internal static int mdlDetailSymbolTemplate_load ()
		{
		Bentley.MicroStation.Templates.Support.DetailSymbolExtender.UpdateLocalDetailingSymbolStyles();
		return 0;
		}
	/// <summary>
	/// Resolves the style by path and takes the element's model, falling back to the active model
	/// when the handle has none. Symbology is applied to the element even when setting the
	/// reference fails. The returned status comes from setTemplateReference alone.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_setTemplateReferenceByName (Bentley.Ustn.Element.EditElemHandle* ehandle, char* detailSymbolStylePath)
		{
		int result;
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode node;
		Bentley.IElementRef* elemRef;
		Bentley.Ustn.DgnModelRef* modelRef;
		if (!Module1.elemHandle_isValid((Bentley.Ustn.Element.ElemHandle*)ehandle))
			{
			result = StatusError;
			}
		else
			{
			node = Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.FindNodeByPath(new string(detailSymbolStylePath), null);
			if (null == node)
				{
				result = StatusError;
				}
			else
				{
				elemRef = Module1.elemHandle_getElementRef((Bentley.Ustn.Element.ElemHandle*)ehandle);
				if (null == Module1.elemHandle_getModelRef((Bentley.Ustn.Element.ElemHandle*)ehandle))
					{
					modelRef = Module1.mdlModelRef_getActive();
					}
				else
					{
					modelRef = Module1.elemHandle_getModelRef((Bentley.Ustn.Element.ElemHandle*)ehandle);
					}
				int num = Module1.mdlDetailSymbolTemplate_setTemplateReference(node, elemRef, modelRef);
				Bentley.MicroStation.Templates.Support.DetailSymbolExtender.Instance.ApplySymbologyToElement(ehandle, node);
				result = num;
				}
			}
		return result;
		}
	/// <summary>
	/// Returns 1 when ValidateProperty accepts the property and 0 otherwise. An empty type, part or
	/// property name gives 0 without calling ValidateProperty.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_canLocalizePropertyTypeToElement (ElementTemplate* pElementTemplate, sbyte* propType, sbyte* partName, sbyte* propName)
		{
		string instanceName = new string(propType);
		string partName2 = new string(partName);
		string propName2 = new string(propName);
		if (!string.IsNullOrEmpty(instanceName) && !string.IsNullOrEmpty(partName2) && !string.IsNullOrEmpty(propName2))
			{
			int num;
			if (!Bentley.MicroStation.Templates.Support.DetailSymbolExtender.ValidateProperty(pElementTemplate, instanceName, partName2, propName2))
				{
				num = 0;
				}
			else
				{
				num = 1;
				}
			return num;
			}
		return 0;
		}
	/// <summary>
	/// Copies the text between the first '(' and the next ')' into strOut and null-terminates it.
	/// For example, "Style(Arrow)" gives "Arrow": nameStart points at 'A' and closeParen is 5
	/// characters further on, so 5 bytes are copied and strOut[5] is set to 0. A null or empty
	/// input, or a missing parenthesis, gives StatusError. strOut must be large enough for the name
	/// plus its terminator.
	/// </summary>
	internal static unsafe int mdlDetailSymbolTemplate_extractStyleNameFromSQLStyleString (sbyte* strOut, sbyte* unparsed)
		{
		if (null != unparsed && 0 != *unparsed)
			{
			sbyte* openParen = Module1.strchr(unparsed, '(');
			if (null == openParen)
				{
				return StatusError;
				}
			sbyte* nameStart = openParen + 1;
			sbyte* closeParen = Module1.strchr(nameStart, ')');
			if (null == closeParen)
				{
				return StatusError;
				}
			// closeParen - openParen - 1 equals closeParen - nameStart, which is the name length.
			// The next line uses that same value as the terminator index.
			Module1.strncpy(strOut, nameStart, (uint)(closeParen - openParen - 1));
			strOut[closeParen - nameStart] = 0;
			return 0;
			}
		return StatusError;
		}
	/// <summary>
	/// Both icon-size queries return fixed values: the count is 0 and the all-sizes value is 6.
	/// </summary>
	internal static int getIconSizeCount ()
		{
		return 0;
		}
	internal static int getIconSizesAll ()
		{
		return 6;
		}
	/// <summary>
	/// Translates an EC property value into a valuedescr according to its EC type. A type code is
	/// written at offset 0 and the value at offset 8. Color values are copied into newly allocated
	/// color data, and a pointer to that data is stored. String values go through
	/// SetValueDescriptorString. A null color value, or one that is not an ElementColor, returns
	/// StatusError. Any other type returns 0 and leaves valDesc unchanged.
	/// </summary>
	internal static unsafe int getPropvalues(valuedescr* valDesc, IECPropertyValue propvalue)
		{
		Bentley.ECObjects.Schema.IECType valType = propvalue.Type;
		// Types are compared by reference against the shared type instances, not by name.
		if((object)valType == (object)Bentley.MicroStation.Templates.Support.ECElementColorType.Instance)
			{
			Bentley.Internal.MicroStation.Elements.ElementColor ecData = propvalue.NativeValue as Bentley.Internal.MicroStation.Elements.ElementColor;
			if(null != (object)ecData && !propvalue.IsNull)
				{
				// The function keeps no other reference to this buffer and does not free it. Only
				// the buffer's pointer is stored in valDesc.
				Bentley.Ustn.Element.elementcolordata* data = (Bentley.Ustn.Element.elementcolordata*)Module1.dlmSystem_mdlCalloc(2072, 1);

				Bentley.MicroStation.Templates.Support.BaseElementParamsExtender.PopulateColorData(data, ecData);
				*(int*)valDesc = 18;
				*(IntPtr*)((byte*)valDesc + 8) = new IntPtr((void *)data);
				}
			else
				{
				return StatusError;
				}
			}
		else if((object)valType == (object)Bentley.ECObjects.ECObjects.StringType)
			{
			Module1.SetValueDescriptorString(valDesc, propvalue.StringValue);
			}
		else if((object)valType == (object)Bentley.ECObjects.ECObjects.IntegerType)
			{
			*(int*)valDesc = 3;
			*(int*)((byte*)valDesc + 8) = propvalue.IntValue;
			}
		else if((object)valType == (object)Bentley.ECObjects.ECObjects.DoubleType)
			{
			*(int*)valDesc = 4;
			*(double*)((byte*)valDesc + 8) = propvalue.DoubleValue;
			}

		return 0;
		}
	/// <summary>
	/// Reads one property. It resolves the style node, takes the ECInstance of the named class,
	/// indexes it by property name and converts the value with getPropvalues. A null style, an
	/// unresolved node or a missing class instance gives StatusError.
	/// </summary>
	internal static unsafe int getTemplatePropertyValue (valuedescr* valDesc, ElementTemplate* pDetailSymbolStyle, char* baseClass, char* propertyName)
		{
		int result;
		if (null == pDetailSymbolStyle)
			{
			result = StatusError;
			}
		else
			{
			ECXDataTreeNode xStyle = Module1.GetElementTemplateNode(pDetailSymbolStyle);
			if (null == xStyle)
				{
				result = StatusError;
				}
			else
				{
				IECInstance ecInstance = xStyle.GetECInstanceByClassName(new string(baseClass));
				if (null == (object)ecInstance)
					{
					result = StatusError;
					}
				else
					{
					IECPropertyValue propValue = ((IECValueContainer)ecInstance)[new string(propertyName)];
					result = getPropvalues(valDesc, propValue);
					}
				}
			}
		return result;
		}
	/// <summary>
	/// Works like getTemplatePropertyValue in reverse, writing valDesc into the property through
	/// setPropValues. Once the instance is found, it returns 0 whatever setPropValues does.
	/// </summary>
	internal static unsafe int setTemplatePropertyValue (ElementTemplate* pDetailSymbolStyle, char* baseClass, char* propertyName, valuedescr* valDesc)
		{
		int result;
		if (null == pDetailSymbolStyle)
			{
			result = StatusError;
			}
		else
			{
			ECXDataTreeNode xStyle = Module1.GetElementTemplateNode(pDetailSymbolStyle);
			if (null == xStyle)
				{
				result = StatusError;
				}
			else
				{
				IECInstance ecInstance = xStyle.GetECInstanceByClassName(new string(baseClass));
				if (null == (object)ecInstance)
					{
					result = StatusError;
					}
				else
					{
					setPropValues(((IECValueContainer)ecInstance)[new string(propertyName)], valDesc);
					result = 0;
					}
				}
			}
		return result;
		}
	/// <summary>
	/// Merges the property masks of the registered style handlers into pPropMaskOut. The style must
	/// resolve and must carry an instance of DetailSymbolExtender.BaseClassName. A scratch mask is
	/// built, set all and then cleared, and passed to the handler of each type from 0 through 6;
	/// detailSymbolType does not narrow this loop. Types with no handler are skipped. A handler
	/// that does not return 1 makes the result StatusError, but the loop continues, so later
	/// handlers still contribute to the mask.
	/// </summary>
	internal static unsafe int getStylePropMaskCombinedEx (Bentley.Ustn.DetailingSymbolStylePropMask* pPropMaskOut, ElementTemplate* pElementTemplate, int detailSymbolType)
		{
		Bentley.MicroStation.Templates.Support.ECXDataTreeNode xStyle = Module1.GetElementTemplateNode(pElementTemplate);
		if (null == xStyle)
			{
			return StatusError;
			}
		IECInstance ecInstance = xStyle.GetECInstanceByClassName(Bentley.MicroStation.Templates.Support.DetailSymbolExtender.BaseClassName);
		if (null == (object)ecInstance)
			{
			return StatusError;
			}
		bool flag = true;
		Bentley.Ustn.DetailingSymbolStylePropMask* newMask = (Bentley.Ustn.DetailingSymbolStylePropMask*)Module1.@new(8u);
		Bentley.Ustn.DetailingSymbolStylePropMask* ptr2;
		bool constructed = false;
		try
			{
			ptr2 = (null != newMask) ? Module1.ConstructDetailingSymbolStylePropMask(newMask) : null;
			constructed = true;
			}
		finally
			{
			if (!constructed)
				{
				Module1.delete((void*)newMask);
				}
			}
		Module1.PropMaskSetAll((Bentley.Ustn.IPropMask*)ptr2);
		Module1.ClearDetailingSymbolStylePropMask(ptr2);
		for (int i = 0; i <= 6; i++)
			{
			Bentley.Ustn.IDetailingSymbolStyleHandler* handler = Module1.detailingSymbol_getStyleHandler((DetailSymbolStyleTypes)i);
			if (null != handler && 1 != Module1.styleHandler_getPropMaskCombined(handler, pPropMaskOut, ptr2, pElementTemplate))
				{
				flag = false;
				}
			}
		int result2;
		if (!flag)
			{
			result2 = StatusError;
			}
		else
			{
			result2 = 0;
			}
		return result2;
		}
	/// <summary>
	/// Passes style type 2, which does not change the merged mask, because every type is visited
	/// anyway.
	/// </summary>
	internal static unsafe int getStylePropMaskCombined (Bentley.Ustn.DetailingSymbolStylePropMask* pPropMaskOut, ElementTemplate* style)
		{
		return Module1.getStylePropMaskCombinedEx(pPropMaskOut, style, 2);
		}
	/// <summary>
	/// Returns 1 only when the file has an entry in DataTree's file list and that entry holds at
	/// least one node. A file with no entry gives 0.
	/// </summary>
	internal static unsafe int hasDetailingSymbolStyles (Bentley.DgnFile* dgnFileP)
		{
		int result;
		Bentley.MicroStation.Templates.Support.DgnFileEntry entry = Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.FileList.GetEntryByDgnFileP(new IntPtr((void *)dgnFileP));
		if (null == entry)
			{
			result = 0;
			}
		else if (0 != entry.Nodes.Count)
			{
			result = 1;
			}
		else
			{
			result = 0;
			}
		return result;
		}
	/// <summary>
	/// Removes the style reference XAttribute from the element. This call does not remove a style
	/// node that setTemplateReference added to the file.
	/// </summary>
	internal static unsafe void clearTemplateReference (Bentley.IElementRef* elementRef)
		{
		Bentley.MicroStation.Templates.Support.DetailSymbolRefXAttrUtils.Remove(new IntPtr((void *)elementRef));
		}
	/// <summary>
	/// Builds the style path for an element from its reference, using DataTree's path separator and
	/// handler ids. A null reference returns an empty string.
	/// </summary>
	internal static unsafe string getPathStringUsingElementRef (Bentley.IElementRef* elementRef)
		{
		string result;
		if (null == elementRef)
			{
			result = string.Empty;
			}
		else
			{
			result = Bentley.MicroStation.Templates.Support.TemplateExtensionManager.GetPathUsingElementRef(new IntPtr((void *)elementRef), Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.PathSeparator, Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.HandlerIdMajor, Bentley.MicroStation.Templates.Support.DetailSymbolExtender.DataTree.HandlerIdMinor);
			}
		return result;
		}
}
