// Test double for 014's BMECInstanceManager, which the port constructors reach by name through
// Assembly.Load("Bentley.Building.Mechanical.Api") (014 is not built yet): the test assembly answers for that name.
using System;
using System.Collections.Generic;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Holds the instance that the DefaultInstance overload of CreateECInstance clones.
    /// </summary>
    public class DefaultInstance
    {
        public IECInstance Instance;
    }

    public class BMECInstanceManager
    {
        /// <summary>
        /// Created once with the type, so Defaults entries added by any caller are seen by every
        /// other caller.
        /// </summary>
        public static BMECInstanceManager Instance { get; } = new BMECInstanceManager();
        /// <summary>
        /// Keyed by class name. While it is empty, FindDefaultInstance returns null.
        /// </summary>
        public readonly Dictionary<string, DefaultInstance> Defaults = new Dictionary<string, DefaultInstance>();
        /// <summary>
        /// Classes built by CreateECInstance stay here, so a second request for the same name
        /// reuses the class built first.
        /// </summary>
        readonly ECSchema schema = new ECSchema("Ports", 1, 0, "p");

        static BMECInstanceManager()
        {
            // Any load request whose name starts with the API assembly name gets this test
            // assembly, and other names get null. The handler is added the first time the type is
            // used.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                e.Name.StartsWith("Bentley.Building.Mechanical.Api") ? typeof(BMECInstanceManager).Assembly : null;
        }

        public IECInstance CreateECInstance(string className)
        {
            var ecClass = schema.GetClass(className);
            // An unknown name gets a class with the port properties: two strings, the integer
            // sequence number and seventeen doubles.
            if (ecClass == null)
            {
                var created = new ECClass(className);
                foreach (var name in new[] { "NAME", "END_PREPARATION" })
                    created.Add(new ECProperty(name, ECObjects.ECObjects.StringType));
                created.Add(new ECProperty("PORT_SEQUENCE_NUMBER", ECObjects.ECObjects.IntegerType));
                foreach (var name in new[] { "LOCATION_X", "LOCATION_Y", "LOCATION_Z", "DIRECTION_X", "DIRECTION_Y", "DIRECTION_Z",
                    "ORIENTATION_X", "ORIENTATION_Y", "ORIENTATION_Z", "NOMINAL_DIAMETER", "OUTSIDE_DIAMETER", "NOMINAL_WIDTH",
                    "NOMINAL_HEIGHT", "END_PREPARATION_LENGTH", "END_PREPARATION_SIZE", "PIPE_FLANGE_THICKNESS", "SOCKET_DEPTH" })
                    created.Add(new ECProperty(name, ECObjects.ECObjects.DoubleType));
                schema.AddClass(created);
                ecClass = created;
            }
            return ecClass.CreateInstance();
        }

        public DefaultInstance FindDefaultInstance(string className) =>
            Defaults.TryGetValue(className, out var found) ? found : null;

        /// <summary>
        /// Returns the stored instance's Clone result, cast to IECInstance.
        /// </summary>
        public IECInstance CreateECInstance(DefaultInstance defaultInstance) => (IECInstance)defaultInstance.Instance.Clone();
    }
}
