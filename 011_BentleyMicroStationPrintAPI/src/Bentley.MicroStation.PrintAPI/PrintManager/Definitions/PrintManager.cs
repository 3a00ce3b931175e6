using System; 
using System.Reflection;
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains print manager functionality.
    /// </summary>
    public sealed class PrintManagerProxy
    {
        /// <summary>
        /// Returns a reference to the IPrintManager object.
        /// </summary>
        /// <returns>Returns a reference to the IPrintManager object.</returns>
        /// <seealso href="PrintAPI/Goal.htm">
        /// Goal - Get Print Manager</seealso>
        public static IPrintManager GetLocalPrintManager()
        {
            // Only the simple name is set, so the assembly is resolved by name alone, with no
            // version or key.
            AssemblyName name = new AssemblyName();
            name.Name = "Bentley.MicroStation.PrintManager";


            Assembly assembly = Assembly.Load(name);
            if (assembly == null)
            {
                return null;
            }

            Type type = assembly.GetType("Bentley.MicroStation.Print.PrintManager");
            if (type == null)
            {
                return null;
            }

            // Singleton is looked up as a static property of type IPrintManager. GetValue with a
            // null target and no index arguments reads it.
            PropertyInfo propInfo = type.GetProperty("Singleton", typeof(IPrintManager));
            return (IPrintManager)propInfo.GetValue(null, null);
        }

        /// <summary>
        /// Returns a refernce to the print dialog print set object.
        /// </summary>
        /// <returns>A reference to the print dialog print set object.</returns>
        public static IPrintSet GetPrintDialogPrintSet()
        {
            AssemblyName name = new AssemblyName();
            name.Name = "plotdlg";


            Assembly assembly = Assembly.Load(name);
            if (assembly == null)
            {
                return null;
            }

            Type type = assembly.GetType("Bentley.MicroStation.Print.PrintDialog");
            if (type == null)
            {
                return null;
            }
            // GetType and GetMethod return null when nothing matches, and that null is passed on
            // to the caller. The method is invoked as static with no arguments.
            MethodInfo methodInfo = type.GetMethod ("GetPrintDialogPrintSet");

            if (methodInfo == null)
            {
                return null;
            }
            return (IPrintSet)methodInfo.Invoke(null, null);
        }
    }
}
