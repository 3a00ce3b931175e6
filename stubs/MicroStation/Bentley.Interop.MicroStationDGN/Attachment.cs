// Stand-in for Bentley.Interop.MicroStationDGN.Attachment (MicroStation COM automation): a reference attachment of a
// model: the attached design file, by path.
namespace Bentley.Interop.MicroStationDGN
{
    public class Attachment : ModelReference
    {
        readonly string fileName;

        public Attachment(string fileName, string modelName, string logicalName, string description) : base(HostStandIn.Session.ActiveModel)
        {
            this.fileName = fileName;
            AttachModelName = modelName;
            LogicalName = logicalName;
            Description = description;
        }

        public override DesignFile DesignFile => new DesignFile(new HostStandIn.DesignFile { Path = fileName });
        public string AttachModelName { get; }
        public string LogicalName { get; }
        public string Description { get; }
    }
}
