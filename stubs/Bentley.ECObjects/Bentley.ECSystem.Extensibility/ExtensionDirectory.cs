// Stand-in for Bentley.ECSystem.Extensibility.ExtensionDirectory (EC framework): the registry of extension classes.
// Implementations are registered by type (AddInterfaceImplementation) or as the objects the host created for its
// [ECExtension] classes (HostStandIn.Session.ExtensionCreated, joined here by name since this library does not see
// the host); a shared implementation is one object per class, created on first request. The EC framework's own
// configurable navigation provider is registered from the start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECSystem.Extensibility
{
    public static class ExtensionDirectory
    {
        static readonly List<Type> types = new List<Type>();
        static readonly Dictionary<Type, object> shared = new Dictionary<Type, object>();

        static ExtensionDirectory()
        {
            AddInterfaceImplementation(typeof(Bentley.EC.Plugin.NavigationProvider), typeof(Bentley.ConfigurableECPlugin.ConfigurableNavigationProvider));
            var session = Type.GetType("HostStandIn.Session, MicroStation.StandIn");
            if (session == null) return;
            session.GetEvent("ExtensionCreated").AddEventHandler(null, new Action<object>(AddSharedImplementation));
            foreach (var created in ((IEnumerable)session.GetField("Loaded").GetValue(null)).Cast<object>().ToList())
                if (created != null && created.GetType().IsDefined(typeof(ECExtensionAttribute), false))
                    AddSharedImplementation(created);
        }

        public static void AddInterfaceImplementation(Type generalType, Type implementation)
        {
            if (!types.Contains(implementation)) types.Add(implementation);
        }

        /// <summary>Registers an extension object as the shared implementation of its class.</summary>
        public static void AddSharedImplementation(object extension)
        {
            AddInterfaceImplementation(extension.GetType(), extension.GetType());
            if (!shared.ContainsKey(extension.GetType())) shared[extension.GetType()] = extension;
        }

        public static Type[] GetImplementationsOf(Type generalType) =>
            types.Where(t => generalType.IsAssignableFrom(t) && !t.IsAbstract).ToArray();

        /// <summary>An array of generalType holding a new object of each implementation, for the caller's own use.</summary>
        public static Array GetPrivateImplementationsOf(Type generalType)
        {
            var implementations = GetImplementationsOf(generalType);
            var result = Array.CreateInstance(generalType, implementations.Length);
            for (int i = 0; i < implementations.Length; i++)
                result.SetValue(Activator.CreateInstance(implementations[i], true), i);
            return result;
        }

        /// <summary>An array of generalType holding the shared object of each implementation.</summary>
        public static Array GetSharedImplementationsOf(Type generalType)
        {
            var implementations = GetImplementationsOf(generalType);
            var result = Array.CreateInstance(generalType, implementations.Length);
            for (int i = 0; i < implementations.Length; i++)
            {
                if (!shared.TryGetValue(implementations[i], out var instance))
                    shared[implementations[i]] = instance = Activator.CreateInstance(implementations[i], true);
                result.SetValue(instance, i);
            }
            return result;
        }
    }
}
