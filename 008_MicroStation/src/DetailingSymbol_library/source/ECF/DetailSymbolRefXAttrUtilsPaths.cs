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
            HostStandIn.ElementRecord element = Bentley.IElementRef.Element((Bentley.IElementRef*)elemRefPtr.ToPointer());
            HostStandIn.ElementRecord style = element?.Model.File.Models.ConvertAll(m => m.Find((long)styleId)).Find(e => null != e);
            if (null == style)
                return null;
            return TemplateExtensionManager.GetPathUsingElementRef(Bentley.IElementRef.For(style), dataTree.PathSeparator, dataTree.HandlerIdMajor, dataTree.HandlerIdMinor);
        }
    }
}
