using System;
using System.Reflection;

using Bentley.ECObjects.Instance;

namespace ObneVik
    {
    /*======================================================================+
    |   Class ECPropertyFieldHandler (second part): the property value of a
    |   target, the DWG format limit, and the host classes the print
    |   handlers reach by reflection.
    +======================================================================*/
	public abstract partial class ECPropertyFieldHandler
		{
        /*------------------------------------------------------------------------------**//**
        * @description Return the value of the field's property (its Enabler, Class and Access
        *   data) among the EC instances of the target, or null.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public IECPropertyValue GetPropertyValue (ECField field, object target)
            {
            string enabler = field.GetData ("Enabler") as string;
            string className = field.GetData ("Class") as string;
            string accessString = field.GetData ("Access") as string;
            if (null == className || null == accessString)
                return null;

            ECInstanceList instances = GetInstanceList (target);
            if (null == instances)
                return null;

            for (int i = 0; i < instances.Count; ++i)
                {
                IECInstance instance = instances[i];
                // The enabler test is skipped when the field has no Enabler data or the instance
                // has no enabler. In either case only the class name and access string have to
                // match.
                if (!string.IsNullOrEmpty (enabler) && null != instance.Enabler && enabler != instance.Enabler.Name)
                    continue;
                if (className != instance.ClassDefinition.Name)
                    continue;
                // The first instance in list order that has the property wins. Later instances of
                // the same class are never searched.
                IECPropertyValue pv = instance.FindPropertyValue (accessString, true, false, false);
                if (null != pv)
                    return pv;
                }

            return null;
            }

        /// <summary>The highest AutoCAD field format version a DWG format string may need (AutoCAD 2006's 16).</summary>
        public virtual int MaximumAllowedDwgFormat ()
            {
            return 16;
            }

        protected static Type MicroStationManaged_GetType ()
            {
            return FindLoadedType ("Bentley.MicroStation.MicroStationManaged");
            }

        protected static Type ManagedDgnCore_GetType ()
            {
            return FindLoadedType ("Bentley.Internal.MicroStation.ManagedDgnCore");
            }

        static Type FindLoadedType (string fullName)
            {
            // Only assemblies already loaded into the domain are searched. Nothing is loaded here,
            // so null comes back until the host assembly is present. If several assemblies define
            // the name, the first one enumerated wins.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ())
                {
                Type type = assembly.GetType (fullName, false);
                if (null != type)
                    return type;
                }
            return null;
            }
        }
    }
