// Stand-in for Bentley.Interop.MicroStationDGN.ApplicationClass (MicroStation COM automation): the host's automation
// object over the host stand-in (HostStandIn.Session): active file and model, configuration, prompts, the current
// command, element creation. Every instance speaks for the one running host.
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class ApplicationClass : Application
    {
        static readonly CommandState commandState = new CommandState();

        class MdlLibraryObject : MdlLibrary { }

        public MdlLibrary MdlLib { get; } = new MdlLibraryObject();
        public Workspace ActiveWorkspace { get; } = new Workspace();
        public DesignFile ActiveDesignFile => new DesignFile(Session.ActiveFile);
        public ModelReference ActiveModelReference => new ModelReference(Session.ActiveModel);
        public CommandState CommandState => commandState;

        public DesignFile OpenDesignFile(string fileName, bool readOnly, MsdV7Action v7Action)
        {
            Session.OpenDesignFile(fileName);
            return ActiveDesignFile;
        }

        public void ShowPrompt(string prompt) => Session.Out.WriteLine("prompt: " + prompt);

        /// <summary>A text element (not yet in a model) at the origin.</summary>
        public TextElement CreateTextElement1(Element template, string text, ref Point3d origin, ref Matrix3d rotation)
        {
            var record = new ElementRecord { Type = "text" };
            record.Properties["text"] = text;
            record.Points.Add(new[] { origin.X, origin.Y, origin.Z });
            return new TextElement(record);
        }

        /// <summary>A named cell (not yet in a model) of the given elements, at the origin.</summary>
        public CellElement CreateCellElement1(string name, ref Element[] elements, ref Point3d origin, bool isPointCell)
        {
            var record = new ElementRecord { Type = "cell" };
            record.Properties["name"] = name;
            var components = new string[elements.Length];
            for (int i = 0; i < elements.Length; i++)
                components[i] = elements[i].ID != 0 ? elements[i].ID.ToString() : elements[i].Record.Type;
            record.Properties["components"] = string.Join(",", components);
            record.Points.Add(new[] { origin.X, origin.Y, origin.Z });
            return new CellElement(record, elements);
        }
    }
}
