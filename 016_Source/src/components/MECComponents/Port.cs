/*
 * Wraps a port's IECInstance and reads and writes its properties by name, using defaults when a
 * property is missing or null. A new instance comes from the mechanical API's instance manager,
 * which is reached by reflection through its static Instance property; the copy constructor clones
 * another port's instance instead. Location, Direction and Orientation each store three double
 * properties, and their setters do nothing while the instance is read-only. ConnectedTo asks the
 * API for the connected port only when the instance id is persistent, and it caches the reflected
 * call.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System.Security.Permissions;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// Port object wraps an ECInstance describing a connection point of a component.
	/// Ports on an element are identified by their NAME and PORT_SEQUENCE_NUMBER values.
	/// </summary>
	public abstract class Port
	{
		/// <summary>
		/// Read directly by PortHelper.GetPortByName and by subclasses. Assigning this field skips
		/// the cache reset that the Instance setter performs.
		/// </summary>
		public IECInstance _instance;				// the port instance
		public double angleInRadians;
		public bool inDynamics = false;

		/// <summary>
		/// Holds the target, arguments and method for the reflected FindConnectedPort call. The
		/// arguments hold the instance that was current when the cache was built.
		/// </summary>
		private FindConnectedPort _findConnectedPort;
		private unsafe Bentley.Ustn.DgnModelRef* _parentModelRef; // Temp workaround file level references

		/// <summary>
		/// Dont use, its a cpp workaround.
		/// </summary>
		/// <value></value>
		public unsafe Bentley.Ustn.DgnModelRef* ParentModelRef {
      get { return _parentModelRef; }
      set { _parentModelRef = value; }
    }

    public unsafe Port(Port Source)
    {
      // The cache is not copied because its arguments refer to the source port's instance, not to
      // the clone made below.
      _findConnectedPort = null;
      IECInstance source = Source._instance;
      _instance = (IECInstance) ((ICloneable) source).Clone();
      angleInRadians = Source.angleInRadians;
      inDynamics = Source.inDynamics;
      // Temp workaround to file level references
      _parentModelRef = Source._parentModelRef;
    }

		/// <summary>
		/// Creates a new instance of the named class through the CreateECInstance(string) overload
		/// on the instance manager singleton. It then records the active model as the parent model.
		/// </summary>
		public unsafe Port(string className)
		{
			Assembly assembly = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
			if (null != assembly)
			{
				Type type1 = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
				PropertyInfo property = type1.GetProperty("Instance");
				if (null != property)
				{
					MethodInfo getMethod = property.GetGetMethod();
					Type[] types = new Type[1];
					types[0] = typeof(string);
					Object[] args = new Object[1];
					args[0] = className;
					// Invoking the static getter with a null target returns the instance manager
					// singleton that CreateECInstance is called on.
					Object instance = getMethod.Invoke(null, null);
					MethodInfo createInstance = type1.GetMethod("CreateECInstance", types, null);
					_instance = (IECInstance)createInstance.Invoke(instance, args);
				}
			}
			else
			{
				_instance = null;
			}
			_findConnectedPort = null;
			_parentModelRef = Mdl.mdlModelRef_getActive();
		}
    
    /// <summary>
    /// Setting a new instance clears the cached connected-port lookup, so the next ConnectedTo call
    /// rebuilds it for the new instance.
    /// </summary>
    public IECInstance Instance {
      get { return _instance; }
      set { _instance = value; _findConnectedPort = null; }
    }

		/// <summary>
		/// Returns 0 when the property does not exist. A null integer property is first set to 0 in
		/// the instance, so reading it also fills it in.
		/// </summary>
		public int getIntValue(string propName)
		{
			IECPropertyValue val = _instance.GetPropertyValue(propName);
			if (null != val)
			{
				if (val.IsNull && Bentley.ECObjects.ECObjects.IntegerType == val.Type)
				{
					val.IntValue = 0;
				}
				return val.IntValue;
			}
			return 0;
		}

		/// <summary>
		/// Follows the same pattern for doubles: a missing property gives 0, and a null double
		/// property is written as 0 before it is returned.
		/// </summary>
		public double getDoubleValue(string propName)
		{
			IECPropertyValue val = _instance.GetPropertyValue(propName);
			if (null != val)
			{
				if (val.IsNull && Bentley.ECObjects.ECObjects.DoubleType == val.Type)
				{
					val.DoubleValue = 0;
				}
				return val.DoubleValue;
			}
			return 0;
		}

		/// <summary>
		/// Unlike the numeric getters, a missing property gives null. A null string property is set
		/// to the empty string and returned as such.
		/// </summary>
		public string getStringValue(string propName)
		{
			IECPropertyValue val = _instance.GetPropertyValue(propName);
			if (null != val)
			{
				if (val.IsNull && Bentley.ECObjects.ECObjects.StringType == val.Type)
				{
					val.StringValue = "";
				}
				return val.StringValue;
			}
			return null;
		}

		/// <summary>
		/// The port's sequence number.
		/// </summary>
		public int ID
		{
			get { return getIntValue("PORT_SEQUENCE_NUMBER"); }
			set { _instance["PORT_SEQUENCE_NUMBER"].IntValue = value; }
		}

		public string Name
		{
			get { return getStringValue("NAME"); }
			set { setStringValue("NAME", value); }
		}
		/// <summary>
		/// The direction pointing straight away from this port.
		/// </summary>
		public DVector3d Direction
		{
			// Each missing component reads as 0, so a port without these properties gives the zero
			// vector.
			get { return DVector3d.FromXYZ(getDoubleValue("DIRECTION_X"), getDoubleValue("DIRECTION_Y"), getDoubleValue("DIRECTION_Z")); }
			// While the instance is read-only the assignment is ignored. Otherwise each component
			// is written only if its property exists and has double type.
			set { if (!_instance.IsReadOnly) { setDoubleValue("DIRECTION_X", value.X); setDoubleValue("DIRECTION_Y", value.Y); setDoubleValue("DIRECTION_Z", value.Z); } }
		}
		/// <summary>
		/// The location of this port.
		/// </summary>
		public DPoint3d Location
		{
			get { return DPoint3d.FromXYZ(getDoubleValue("LOCATION_X"), getDoubleValue("LOCATION_Y"), getDoubleValue("LOCATION_Z")); }
			set { if (!_instance.IsReadOnly) { setDoubleValue("LOCATION_X", value.X); setDoubleValue("LOCATION_Y", value.Y); setDoubleValue("LOCATION_Z", value.Z); } }
		}
		/// <summary>
		/// A vector giving the 'up' of this port; used together with 'Direction'.
		/// </summary>
		public DVector3d Orientation
		{
			get { return DVector3d.FromXYZ(getDoubleValue("ORIENTATION_X"), getDoubleValue("ORIENTATION_Y"), getDoubleValue("ORIENTATION_Z"));	}
			set { if (!_instance.IsReadOnly) { setDoubleValue("ORIENTATION_X", value.X); setDoubleValue("ORIENTATION_Y", value.Y); setDoubleValue("ORIENTATION_Z", value.Z); } }
		}

		/// <value>Tells you whether or not the port is connected.</value>
		public bool IsConnected
		{
			// The bool is marshalled as a single byte. A port counts as connected when ConnectedTo
			// returns a non-empty id, and each call repeats the reflected lookup.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return "" != ConnectedTo; }
		}
		/// <value>Gets the instance id of the port connected to this port, or "" if not connected.
		/// The reflected lookup is cached.</value>
		public string ConnectedTo
		{
			get
			{
				string str = "";
				// The plugin utility type is resolved by its assembly-qualified name. If it cannot
				// be loaded, the port reports no connection.
				Type utils = Type.GetType("Bentley.DGNECPlugin.Utils, Bentley.DGNECPlugin"); // 003, reached by name
				// Only instances with a persistent id are looked up; any other instance returns
				// the empty string.
				if (null != utils && (bool)utils.GetMethod("IsPersistentId").Invoke(null, new object[] { _instance.InstanceId }))
				{
					// The singleton, method and argument array are built once and kept until the
					// instance is replaced through Instance.
					if (null == _findConnectedPort)
					{
						Assembly assembly = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
						Type type1 = assembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");
						PropertyInfo property = type1.GetProperty("Instance");
						if (null != property)
						{
							MethodInfo getMethod = property.GetGetMethod();
							Type[] types = new Type[1];
							types[0] = typeof(IECInstance);
							Object[] args = new Object[1];
							args[0] = _instance;
							Object instance = getMethod.Invoke(null, null);
							MethodInfo findMethod = type1.GetMethod("FindConnectedPort", types, null);
							_findConnectedPort = new FindConnectedPort(instance, args, findMethod);
						}
					}

					FindConnectedPort findPort = _findConnectedPort;
					if (null != findPort)
					{
						// A null result from the API means there is no connected port, and the
						// empty string is returned.
						IECInstance retPort = (IECInstance)findPort.Method.Invoke(findPort.Object, findPort.Args);
						if (null != retPort)
						{
							str = retPort.InstanceId;
						}
					}
				}
				return str;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool setStringValue(string propName, string val)
		{
			// Returns false, leaving the instance unchanged, when the property is not found or is
			// not a string property. Returns true only after the value is written.
			IECPropertyValue ecVal = _instance.FindPropertyValue(propName, true, false, false);
			if (null == ecVal)
			{
				return false;
			}
			if (Bentley.ECObjects.ECObjects.StringType == ecVal.Type)
			{
				ecVal.StringValue = val;
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool setDoubleValue(string propName, double val)
		{
			// Has the same contract as setStringValue, for double properties; for example, writing
			// to an integer property returns false.
			IECPropertyValue ecVal = _instance.FindPropertyValue(propName, true, false, false);
			if (null == ecVal)
			{
				return false;
			}
			if (Bentley.ECObjects.ECObjects.DoubleType == ecVal.Type)
			{
				ecVal.DoubleValue = val;
				return true;
			}
			return false;
		}
	}
} // end MEC namespace
