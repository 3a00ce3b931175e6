using System;
using System.Linq;
using HostStandIn;

namespace Bentley.MicroStation.Templates.Support
{
    // The vector icons of the active file: one model per icon, named after it, made from the seed icon model.
    public partial class VectorIconHelper
    {
        public static bool ModelExistsInActiveFile (string iconName)
            {
            return HostStandIn.Session.ActiveFile.Models.Any (m => string.Equals (m.Name, iconName, StringComparison.OrdinalIgnoreCase));
            }

        /// <summary>Makes the icon's model, copying the seed icon model's elements when the seed file has it; 0 when made.</summary>
        public static int GenerateIconModelFromSeed (string iconName)
            {
            if (string.IsNullOrEmpty (iconName) || ModelExistsInActiveFile (iconName))
                return 1;
            ModelRecord model = HostStandIn.Session.ActiveFile.AddModel (iconName);
            string seedFile = Bentley.Internal.MicroStation.Interop.MdlConfigVar.ExpandConfigVar (s_seedIconModelFile);
            if (!string.IsNullOrEmpty (seedFile) && System.IO.File.Exists (seedFile))
                {
                ModelRecord seed = DesignFile.Open (seedFile).Models.FirstOrDefault (m => m.Name == s_seedIconModelName);
                if (null != seed)
                    foreach (ElementRecord element in seed.Elements)
                        model.Add (new ElementRecord { Type = element.Type, Level = element.Level, Color = element.Color, Weight = element.Weight, Style = element.Style, Points = element.Points.ToList () });
                }
            return 0;
            }

        /// <summary>Puts the placeholder shape (the icon's square) into the icon's empty model; 0 when done.</summary>
        public static int ImportPlaceHolderIcon (string iconName)
            {
            ModelRecord model = HostStandIn.Session.ActiveFile.Models.FirstOrDefault (m => m.Name == iconName);
            if (null == model)
                return 1;
            if (0 == model.Elements.Count)
                model.Add (new ElementRecord { Type = "Shape", Points = { new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 0 } } });
            return 0;
            }
    }
}
