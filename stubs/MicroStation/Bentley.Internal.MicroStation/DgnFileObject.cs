// Stand-in for Bentley.Internal.MicroStation.DgnFileObject (MicroStation host API): a design file, reached through one
// of its models; the master file is the host stand-in's active file.
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class DgnFileObject
    {
        public DgnFileObject(ModelReference modelReference) { ModelReference = modelReference; }

        public ModelReference ModelReference { get; }
        public DesignFile File => ModelReference.Model.File;
        public string FileName => File.Path;

        // The file's summary properties: the design file's variables of the same name.
        string Get(string name) => File.ConfigVariables.TryGetValue(name, out var value) ? value : string.Empty;
        public string Author { get => Get("Author"); set => File.ConfigVariables["Author"] = value; }
        public string Client { get => Get("Client"); set => File.ConfigVariables["Client"] = value; }
        public string Comments { get => Get("Comments"); set => File.ConfigVariables["Comments"] = value; }
        public string Company { get => Get("Company"); set => File.ConfigVariables["Company"] = value; }
        public string Keywords { get => Get("Keywords"); set => File.ConfigVariables["Keywords"] = value; }
        public string LastSavedBy { get => Get("LastSavedBy"); set => File.ConfigVariables["LastSavedBy"] = value; }
        public string Manager { get => Get("Manager"); set => File.ConfigVariables["Manager"] = value; }
        public string Subject { get => Get("Subject"); set => File.ConfigVariables["Subject"] = value; }
        public string Title { get => Get("Title"); set => File.ConfigVariables["Title"] = value; }
        public string Editor => Get("Editor");
        public string RevisionNumber => Get("RevisionNumber");
        public string Filename => System.IO.Path.GetFileName(File.Path);
        public long Filesize => System.IO.File.Exists(File.Path) ? new System.IO.FileInfo(File.Path).Length : 0;
        public System.DateTime CreateDate => System.IO.File.Exists(File.Path) ? System.IO.File.GetCreationTime(File.Path) : default(System.DateTime);
        public System.DateTime SaveDate => System.IO.File.Exists(File.Path) ? System.IO.File.GetLastWriteTime(File.Path) : default(System.DateTime);
        public System.DateTime PlotDate => Get("PlotDate") == string.Empty ? default(System.DateTime)
            : System.DateTime.Parse(Get("PlotDate"), System.Globalization.CultureInfo.InvariantCulture);
        public DesignHistory DesignHistoryObject => new DesignHistory(File);

        /// <summary>The file format by extension (0 current DGN, 3 DWG, 4 DXF, 5 PDF, 6 3DS); the version from the
        /// variables FormatMajorVersion/FormatMinorVersion, else V8.0.</summary>
        public int Format => System.Array.IndexOf(new[] { ".dwg", ".dxf", ".pdf", ".3ds" }, (System.IO.Path.GetExtension(File.Path) ?? "").ToLowerInvariant()) is int i && i >= 0 ? i + 3 : 0;
        public int FormatMajorVersion => Get("FormatMajorVersion") == string.Empty ? 8 : int.Parse(Get("FormatMajorVersion"));
        public int FormatMinorVersion => Get("FormatMinorVersion") == string.Empty ? 0 : int.Parse(Get("FormatMinorVersion"));

        /// <summary>The native file pointer: the stand-in's file APIs work on the open file, as ModelReference.MSDgnFileIntPtr.</summary>
        public System.IntPtr DgnFileIntPtr => ModelReference.MSDgnFileIntPtr;

        public static DgnFileObject GetMasterFile() => new DgnFileObject(ModelReference.Active);

        /// <summary>Adds the names of the named groups of the file's model of that name (all models for null or empty).</summary>
        public void GetNamedGroups(System.Collections.ArrayList names, string modelName)
        {
            foreach (var model in File.Models)
                if (string.IsNullOrEmpty(modelName) || model.Name == modelName)
                    foreach (var element in model.Elements)
                        if (string.Equals(element.Type, "NamedGroup", System.StringComparison.OrdinalIgnoreCase) && element.Properties.TryGetValue("name", out var name))
                            names.Add(name);
        }

        /// <summary>Adds the names of the file's display styles (config DISPLAYSTYLES = A;B).</summary>
        public void GetDisplayStyles(System.Collections.ArrayList names)
        {
            if (File.ConfigVariables.TryGetValue("DISPLAYSTYLES", out var list))
                foreach (var name in list.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)) names.Add(name.Trim());
        }

        /// <summary>Lets go of the file (the stand-in keeps its files open).</summary>
        public void ReleaseFile() { }
    }
}
