using System;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    // What the native element-template API (global Module1: mdlElementTemplate_*, the detailing-symbol style values)
    // asks of the element-parameters extender: a template's symbology for a remapper, its pattern parameters, and an
    // element colour as native colour data.
    public partial class BaseElementParamsExtender
    {
        /// <summary>Sets the remapper to the template's first level, colour, line style and weight (those it has).</summary>
        public static unsafe int SetupSymbologyRemapper (SymbologyRemapper* symbologyRemapper, ECXDataTreeNode templateNode, Bentley.Ustn.DgnModelRef* modelRef)
            {
            if (null == symbologyRemapper || null == templateNode)
                return ERROR;
            IECInstance instance = templateNode.GetECInstanceByClassName (BaseClassName);
            if (null == instance)
                return ERROR;

            symbologyRemapper->remapMask = 0;
            string level = FirstArrayString (instance, "Levels");
            if (null != level)
                {
                symbologyRemapper->levelName = (char*)Marshal.StringToHGlobalUni (level);
                symbologyRemapper->remapMask |= 1;
                }
            if (int.TryParse (FirstArrayString (instance, "Colors"), out int color))
                {
                symbologyRemapper->color = color;
                symbologyRemapper->remapMask |= 2;
                }
            if (int.TryParse (FirstArrayString (instance, "LineStyles"), out int style))
                {
                symbologyRemapper->style = style;
                symbologyRemapper->remapMask |= 4;
                }
            if (int.TryParse (FirstArrayString (instance, "Weights"), out int weight))
                {
                symbologyRemapper->weight = weight;
                symbologyRemapper->remapMask |= 8;
                }
            return SUCCESS;
            }

        /// <summary>The template's pattern parameters, distances in the model's units.</summary>
        public static unsafe int GetPatternParams (ECXDataTreeNode templateNode, patternParams* patternParams, Bentley.Ustn.DgnModelRef* modelRef)
            {
            IECInstance instance = templateNode.GetECInstanceByClassName (BaseClassName);
            if (null == instance)
                return ERROR;
            if (null == modelRef)
                modelRef = global::Module1.mdlModelRef_getActive ();
            return GetPatternParamsFromInstance (patternParams, instance, global::Module1.mdlModelRef_getUorPerMaster (modelRef), modelRef);
            }

        /// <summary>The colour as native colour data: its kind (1 by level, 2 by cell, 0 the element's own) and index.</summary>
        public static unsafe void PopulateColorData (Bentley.Ustn.Element.elementcolordata* data, ElementColor color)
            {
            data->type = (int)color.Source;
            data->color = color.Index;
            }
    }
}
