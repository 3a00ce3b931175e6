/*
 * Two data-free EventArgs types signal a schema change or an instance change.
 */
using System;

namespace Bentley.ApplicationFramework.Events
{
    public class ECSchemaChangedEventArgs : System.EventArgs
    {
        public ECSchemaChangedEventArgs()
        {
        }
    }
    public class ECInstanceChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// No fields, so handlers cannot tell which instance changed.
        /// </summary>
        public ECInstanceChangedEventArgs()
        {
        }
    }
}
