// Stand-in for Bentley.Internal.MicroStation.Fields.Field (MicroStation fields): the host's base of a field in text;
// a plug-in's field type derives from it.
namespace Bentley.Internal.MicroStation.Fields
{
    public abstract class Field
    {
    }
}
