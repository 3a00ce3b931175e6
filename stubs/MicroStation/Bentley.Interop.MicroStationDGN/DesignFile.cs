// Stand-in for Bentley.Interop.MicroStationDGN.DesignFile (MicroStation COM automation): a design file of the host
// stand-in (HostStandIn.DesignFile), with its user text styles.
using System.Runtime.CompilerServices;

namespace Bentley.Interop.MicroStationDGN
{
    public class DesignFile
    {
        static readonly ConditionalWeakTable<HostStandIn.DesignFile, TextStyles> textStyles = new ConditionalWeakTable<HostStandIn.DesignFile, TextStyles>();

        public DesignFile(HostStandIn.DesignFile file) { File = file; }

        public HostStandIn.DesignFile File { get; }
        public string FullName => File.Path;
        public TextStyles UserTextStyles => textStyles.GetValue(File, f => new TextStyles());
    }
}
