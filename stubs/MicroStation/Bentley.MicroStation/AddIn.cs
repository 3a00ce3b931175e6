// Stand-in for Bentley.MicroStation.AddIn (MicroStation host): the base of a managed application. The host
// (HostStandIn.Session) creates each subclass with its MDL descriptor and calls Run; objects that tie their
// lifetime to the add-in register in its Disposables.
using System;
using Bentley.ResourceManagement;

namespace Bentley.MicroStation
{
    public abstract class AddIn : IMatchLifetime
    {
        readonly DisposableList disposables = new DisposableList();

        protected AddIn(IntPtr mdlDesc)
        {
        }

        public DisposableList Disposables => disposables;

        /// <summary>The add-in's message center.</summary>
        public MessageCenter MessageCenter { get; } = new MessageCenter();

        public abstract int Run(string[] commandLine);

        /// <summary>Loads the assemblies named (';'-separated names or paths) by a config variable, as the host loads a part
        /// (creating its [InstanceOnLoad] classes and key-ins); true when the variable named any.</summary>
        public static bool LoadAssemblyListByConfigVar(string configVar, string taskId, System.Type attributeType, bool failOnError, object context)
        {
            var list = Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar(configVar);
            if (string.IsNullOrEmpty(list)) return false;
            foreach (var entry in list.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var name = entry.Trim();
                try
                {
                    var assembly = System.IO.File.Exists(name) ? System.Reflection.Assembly.LoadFrom(name) : System.Reflection.Assembly.Load(name);
                    HostStandIn.Session.LoadAssembly(assembly);
                }
                catch (System.Exception e)
                {
                    if (failOnError) throw;
                    HostStandIn.Session.Message($"could not load {name}: {e.Message}");
                }
            }
            return true;
        }

        /// <summary>Loads one of the host's add-in libraries by name: the stand-in knows "bentley.expressionevaluator",
        /// whose evaluator lives in the EC stand-in.</summary>
        public static bool LoadLibraryAddIn(string libraryName, string taskId, string domainName, string commandLine)
        {
            if (string.Equals(libraryName, "bentley.expressionevaluator", System.StringComparison.OrdinalIgnoreCase))
            {
                if (Bentley.ECObjects.Expressions.NamedExpressionManager.ExpressionEvaluator == null)
                    Bentley.ECObjects.Expressions.NamedExpressionManager.ExpressionEvaluator = new Bentley.ECObjects.Expressions.ExpressionEvaluator();
                return true;
            }
            HostStandIn.Session.Message("add-in library not found: " + libraryName);
            return false;
        }

        /// <summary>What the host tells about opening or closing a design file.</summary>
        public class NewDesignFileEventArgs : EventArgs
        {
            public enum When { Before = 1, AfterDesignFileOpen = 2 }

            public NewDesignFileEventArgs(When whenCode, string name) { WhenCode = whenCode; Name = name; }

            public When WhenCode { get; }
            public string Name { get; }
        }
    }
}
