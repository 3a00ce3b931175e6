using System;

namespace Bentley.MicroStation.Templates.Support
{
    // The detail-symbol style reference as the path of the style it names.
    public partial class DetailSymbolRefXAttrUtils
    {
        private static bool HandlerInitialized;

        public static void InitializeHandler()
        {
            HandlerInitialized = true;
        }

        /// <summary>The path of the style the element refers to, or null.</summary>
        unsafe public static string GetReferencedTemplatePath(IntPtr elemRefPtr)
        {
            ulong styleId = GetTemplateReference(elemRefPtr);
            ECXDataTree dataTree = DetailSymbolExtender.DataTree;
            if (0 == styleId || null == dataTree)
                return null;
            Bentley.IElementRef* style = Mdl.dgnFileObj_findElemByID(Mdl.elementRef_getDgnFileObj((Bentley.IElementRef*)elemRefPtr.ToPointer()), styleId);
            if (null == style)
                return null;
            return TemplateExtensionManager.GetPathUsingElementRef((IntPtr)style, dataTree.PathSeparator, dataTree.HandlerIdMajor, dataTree.HandlerIdMinor);
        }
    }
}
