//--------------------------------------------------------------------------------------------------------------
// This is an 'unmanaged' AddIn called DGNCommonGeometryApp. The code below provides the
// wrapper for an 'unmanaged' Addin so that it can be loaded and run from MicroStation.
//--------------------------------------------------------------------------------------------------------------

using System;
using Bentley.MicroStation;

using System.Windows.Forms;
using Bentley.Ustn;

namespace Bentley.DGNCommonGeometry
{
    /// <summary>
    /// The key-in table resource name and the MDL task id tie this add-in to its commands; both
    /// strings have to stay in step with the key-in table that is shipped with it.
    /// </summary>
    [AddIn(KeyinTree = "DGNCommonGeometry.commands.xml.Deflate", MdlTaskID = "DGNCommonGeometry")]
    public sealed class DGNCommonGeometryApp : AddIn
    {
        //----------------------------------------------------------------------------------------------------------
        // Constructor for MicroStation to create and instance of our class. The mdlDesc brings in a
        // value that is need if you intend to call certain MicroStation functions.
        //----------------------------------------------------------------------------------------------------------
        public DGNCommonGeometryApp (IntPtr mdlDescIn) : base (mdlDescIn)
        {
         }

        /// <summary>
        /// Key-in handlers are public static with one string argument, which holds the key-in text
        /// that follows the command word.
        /// </summary>
        public static void Test2(string unparsed)
        {
        }

        public static void Test1(string unparsed)
        {
        }

        //-----------------------------------------------------------------------------------------------------------
        // The Run method is declared in the AddIn class that is an abstract class. MicroStation will call your
        // implmentation of this AddIn after you have been loaded and the MdlState function has been run.
        //-----------------------------------------------------------------------------------------------------------
        public override int Run(string[] commandLine)
        {
            // Zero is the status handed back to MicroStation after loading; no setup happens here,
            // so work only starts when a key-in calls a handler.
            return 0;
        }
    }
}
