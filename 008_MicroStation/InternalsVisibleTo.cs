// Build support: the native customize events (Module1, not built) set the template
// manager's active file; the host's join and the tests do it in their place.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("008_MicroStation.Tests")]
