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

        public static DgnFileObject GetMasterFile() => new DgnFileObject(ModelReference.Active);
    }
}
