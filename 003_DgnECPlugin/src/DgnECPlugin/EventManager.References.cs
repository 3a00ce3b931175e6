using System;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
    {
    // The EventManager member it registers: the handler of reference detachment.
    internal partial class EventManager
        {
        //-----------------------------------------------------------------------------------------
        // Called when a reference is detached from the current design file: the connections on it
        // let their extensions react, then refresh their schemas and strategies.
        //-----------------------------------------------------------------------------------------
        private unsafe void ReferenceDetachedEventHandler (Bentley.MicroStation.AddIn addIn, Bentley.MicroStation.AddIn.ReferenceDetachedEventArgs args)
            {
            try
                {
                // The detach notification goes out before the after-detach one, so extensions
                // react before the connections refresh.
                NativeMethods.SyncRepositoryConnections (false, EventType.DetachReferenceEvent, args);
                NativeMethods.SyncRepositoryConnections (true, EventType.AfterDetachReferenceEvent, args);
                }
            catch (Exception ex)
                {
                // Any failure goes to the handling policy instead of propagating out of the host's
                // event callback.
                HandlingPolicy.Apply ("Can not refresh DgnConnection after reference file was detached!", ex);
                }
            }
        }
    }
