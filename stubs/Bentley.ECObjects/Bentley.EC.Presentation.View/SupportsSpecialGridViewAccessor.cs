// Stand-in for Bentley.EC.Presentation.View.SupportsSpecialGridViewAccessor (EC framework): names the extended
// parameter (read through NamedValueAccessor) telling a view provider that the caller shows special (flexible) grids.
namespace Bentley.EC.Presentation.View
{
    public class SupportsSpecialGridViewAccessor
    {
    }
}
