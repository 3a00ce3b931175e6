using System;

namespace Bentley.MicroStation.Templates.Support
{
    // The vector icons of the active file: one model per icon, named after it, made from the seed icon model.
    public partial class VectorIconHelper
    {
        private static unsafe Bentley.DgnFile* ActiveFile ()
            {
            return Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ());
            }

        public static unsafe bool ModelExistsInActiveFile (string iconName)
            {
            return null != Mdl.dgnFileObj_findModelByName (ActiveFile (), iconName);
            }

        /// <summary>Makes the icon's model, copying the seed icon model's elements when the seed file has it; 0 when made.</summary>
        public static unsafe int GenerateIconModelFromSeed (string iconName)
            {
            if (string.IsNullOrEmpty (iconName) || ModelExistsInActiveFile (iconName))
                return 1;
            Bentley.DgnFile* seedFile = Mdl.mdlDgnFileObj_open (Bentley.Internal.MicroStation.Interop.MdlConfigVar.ExpandConfigVar (s_seedIconModelFile));
            Bentley.Ustn.DgnModelRef* seed = null == seedFile ? null : Mdl.dgnFileObj_findModelByName (seedFile, s_seedIconModelName);
            Mdl.mdlModel_create (ActiveFile (), iconName, seed);
            return 0;
            }

        /// <summary>Puts the placeholder shape (the icon's square) into the icon's empty model; 0 when done.</summary>
        public static unsafe int ImportPlaceHolderIcon (string iconName)
            {
            Bentley.Ustn.DgnModelRef* model = Mdl.dgnFileObj_findModelByName (ActiveFile (), iconName);
            if (null == model)
                return 1;
            if (0 == Mdl.mdlModelRef_getElementCount (model))
                Mdl.mdlModel_addElement (model, "Shape", new double[][] { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 0 } });
            return 0;
            }
    }
}
