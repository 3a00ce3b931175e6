/*
 * Declares two event delegate types, each taking a sender and its own argument type.
 */
namespace Bentley.Plant.Utilities
{
    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
