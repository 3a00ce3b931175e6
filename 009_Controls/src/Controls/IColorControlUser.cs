/*
 * Declares one callback, Finished, taking an update flag and returning a Boolean.
 */
using System;

namespace Bentley.MicroStation.WinForms.Controls
{
    public interface IColorControlUser
    {
        Boolean Finished(Boolean bUpdate);
    }
}
