// Stand-in host: what MicroStation does for a plug-in, and no more. It holds the active design file, loads part
// assemblies (creating [InstanceOnLoad] classes, AddIn subclasses and their Run, [ECExtension] classes, key-in
// handlers), runs key-ins and prints what each produced. Attributes and base classes are matched by name, so that
// whichever stand-in declares them is honoured.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace HostStandIn
{
    public static class Session
    {
        static readonly Dictionary<string, MethodInfo> keyins = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<MethodInfo, object> targets = new Dictionary<MethodInfo, object>();

        public static TextWriter Out = Console.Out;
        public static DesignFile ActiveFile = DesignFile.Parse("");
        public static ModelRecord ActiveModel => ActiveFile.ActiveModel;
        public static List<ElementRecord> SelectionSet = new List<ElementRecord>();
        public static List<string> Messages = new List<string>();
        public static List<object> Loaded = new List<object>();
        public static List<Assembly> Assemblies = new List<Assembly>();

        /// <summary>Called for each [ECExtension] object created; the EC stand-in registers it with its extension directory.</summary>
        public static event Action<object> ExtensionCreated;

        public static IEnumerable<string> Keyins => keyins.Keys.OrderBy(k => k);

        public static void Reset()
        {
            keyins.Clear();
            targets.Clear();
            ActiveFile = DesignFile.Parse("");
            SelectionSet.Clear();
            Messages.Clear();
            Loaded.Clear();
            Assemblies.Clear();
        }

        /// <summary>Opens the design file as the active file; the add-ins hear it (NewDesignFileEvent) before and after.</summary>
        public static void OpenDesignFile(string path)
        {
            var addIns = Loaded.OfType<Bentley.MicroStation.AddIn>().ToList();
            foreach (var addIn in addIns) addIn.RaiseNewDesignFile(new Bentley.MicroStation.AddIn.NewDesignFileEventArgs(Bentley.MicroStation.AddIn.NewDesignFileEventArgs.When.Before, ActiveFile.Path));
            ActiveFile = DesignFile.Open(path);
            foreach (var addIn in addIns) addIn.RaiseNewDesignFile(new Bentley.MicroStation.AddIn.NewDesignFileEventArgs(Bentley.MicroStation.AddIn.NewDesignFileEventArgs.When.AfterDesignFileOpen, path));
        }

        public static void Message(string text)
        {
            Messages.Add(text);
            Out.WriteLine("message: " + text);
        }

        static bool Has(ICustomAttributeProvider member, string attributeName) =>
            member.GetCustomAttributes(true).Any(a => a.GetType().Name == attributeName || a.GetType().Name == attributeName + "Attribute");

        static bool DerivesFrom(Type type, string baseName)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
                if (t.Name == baseName) return true;
            return false;
        }

        static Type[] TypesOf(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        static object Create(Type type, params object[] args)
        {
            try
            {
                var created = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
                Loaded.Add(created);
                return created;
            }
            catch (Exception e)
            {
                Out.WriteLine($"could not create {type.FullName}: {(e.InnerException ?? e).Message}");
                return null;
            }
        }

        public static void LoadAssembly(Assembly assembly)
        {
            if (Assemblies.Contains(assembly)) return;
            Assemblies.Add(assembly);
            var types = TypesOf(assembly);
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in types)
            {
                if (Has(type, "InstanceOnLoad") && !type.IsAbstract) Create(type);
                foreach (var property in type.GetProperties(statics).Where(p => Has(p, "InstanceOnLoad")))
                    try { Loaded.Add(property.GetValue(null)); }
                    catch (Exception e) { Out.WriteLine($"could not create {type.FullName}.{property.Name}: {(e.InnerException ?? e).Message}"); }
            }
            foreach (var type in types.Where(t => !t.IsAbstract && DerivesFrom(t, "AddIn")))
                LoadAddIn(type);
            foreach (var type in types.Where(t => !t.IsAbstract && Has(t, "ECExtension")))
            {
                var extension = Create(type);
                if (extension != null) ExtensionCreated?.Invoke(extension);
            }
            foreach (var type in types)
                foreach (var method in type.GetMethods(statics | BindingFlags.Instance).Where(m => Has(m, "KeyinExpose") || Has(m, "KeyinCommand")))
                    Register(type.Name + " " + method.Name, method);
            foreach (var type in types)
                foreach (var method in type.GetMethods(statics))
                    foreach (HostKeyinAttribute attribute in method.GetCustomAttributes(typeof(HostKeyinAttribute), false))
                        Register(attribute.Keyin, method);
        }

        static void LoadAddIn(Type type)
        {
            var addIn = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null) != null
                ? Create(type, IntPtr.Zero) : Create(type);
            if (addIn == null) return;
            var attribute = type.GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "AddInAttribute");
            var tree = attribute?.GetType().GetProperty("KeyinTree")?.GetValue(attribute) as string;
            if (!string.IsNullOrEmpty(tree)) LoadKeyinTree(type.Assembly, tree, addIn);
            var run = type.GetMethod("Run", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string[]) }, null);
            // Run always gets an empty argument array here, while MicroStation passes it the words
            // that followed the add-in's name in the MDL LOAD key-in. Run's return value is
            // ignored.
            try { run?.Invoke(addIn, new object[] { new string[0] }); }
            catch (TargetInvocationException e) { Out.WriteLine($"{type.FullName}.Run failed: {e.InnerException.Message}"); }
        }

        /// <summary>Reads an AddIn's key-in table: each KeyinHandler element maps a key-in to a static method.</summary>
        static void LoadKeyinTree(Assembly assembly, string resource, object addIn)
        {
            Stream stream = assembly.GetManifestResourceStream(resource);
            if (stream != null && resource.EndsWith(".Deflate", StringComparison.OrdinalIgnoreCase))
                stream = new DeflateStream(stream, CompressionMode.Decompress);
            stream = stream ?? assembly.GetManifestResourceStream(Path.GetFileNameWithoutExtension(resource));
            if (stream == null) { Out.WriteLine($"key-in table {resource} not found in {assembly.GetName().Name}"); return; }
            using (stream)
                foreach (var handler in XDocument.Load(stream).Descendants().Where(e => e.Name.LocalName == "KeyinHandler"))
                {
                    var function = (string)handler.Attribute("Function");
                    var dot = function.LastIndexOf('.');
                    var method = assembly.GetType(function.Substring(0, dot))?.GetMethod(function.Substring(dot + 1),
                        BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (method == null) { Out.WriteLine($"key-in handler {function} not found"); continue; }
                    Register((string)handler.Attribute("Keyin"), method);
                    if (!method.IsStatic) targets[method] = addIn;
                }
        }

        public static void Register(string keyin, MethodInfo method)
        {
            keyin = string.Join(" ", keyin.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            keyins[keyin] = method;
        }

        /// <summary>Runs one key-in; prints and returns what it produced.</summary>
        public static string RunKeyin(string line)
        {
            var saved = Out;
            var produced = new StringWriter();
            Out = new EchoWriter(produced, saved);
            try
            {
                line = string.Join(" ", line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                var key = keyins.Keys.Where(k => line.Equals(k, StringComparison.OrdinalIgnoreCase)
                        || line.StartsWith(k + " ", StringComparison.OrdinalIgnoreCase)).OrderByDescending(k => k.Length).FirstOrDefault();
                if (key == null) { Out.WriteLine($"unknown key-in: {line}"); return produced.ToString(); }
                var method = keyins[key];
                var unparsed = line.Substring(key.Length).Trim();
                var before = ActiveFile.Models.ToDictionary(m => m, m => m.Elements.Count);
                targets.TryGetValue(method, out var target);
                if (!method.IsStatic && target == null)
                    target = Loaded.FirstOrDefault(o => method.DeclaringType.IsInstanceOfType(o));
                try
                {
                    var args = method.GetParameters().Length == 0 ? new object[0] : new object[] { unparsed };
                    var result = method.Invoke(target, args);
                    if (result != null) Out.WriteLine(result);
                }
                catch (TargetInvocationException e)
                {
                    Out.WriteLine($"key-in failed: {e.InnerException.GetType().Name}: {e.InnerException.Message}");
                }
                foreach (var model in ActiveFile.Models)
                    foreach (var element in model.Elements.Skip(before.TryGetValue(model, out var n) ? n : 0))
                        Out.WriteLine("added " + element);
                return produced.ToString();
            }
            finally { Out = saved; }
        }

        class EchoWriter : TextWriter
        {
            readonly TextWriter a, b;
            public EchoWriter(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override System.Text.Encoding Encoding => a.Encoding;
            public override void Write(char value) { a.Write(value); b.Write(value); }
            public override void Write(string value) { a.Write(value); b.Write(value); }
            public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
        }
    }
}
