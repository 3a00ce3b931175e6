using System;
using System.Reflection;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// GasPort is the base class for all gas port types. Changing between
	/// gas port types requires an instance change, or a new port object.
	/// 
	/// Without a default instance the end preparation falls back to the HVAC plain end.
	/// </summary>
	public abstract class GasPort : Port
	{
		/// <summary>
		/// Marks a port whose end preparation is fixed.
		/// </summary>
		public bool isFixedEndprep;

		/// <summary>
		/// The base constructor runs first and creates a plain instance of the class. This
		/// constructor may then replace it with one built from the class's default instance.
		/// </summary>
		public GasPort(string className) : base(className)
		{
			isFixedEndprep = false;
		  // The API assembly is reached by name at runtime rather than by a direct reference.
		  Assembly assembly = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
		  if (null != assembly)
		  {
		    Type type1 = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
		    PropertyInfo property = type1.GetProperty("Instance");
		    if (null != property)
		    {
		      MethodInfo getMethod = property.GetGetMethod();

		      Type[] types1 = new Type[1];
		      types1[0] = typeof (string);

		      Object[] args = new Object[1];
		      args[0] = className;
		      // Instance is a static property, so its getter is invoked without a target.
		      Object instance = getMethod.Invoke(null, null);

		      MethodInfo findMethod = type1.GetMethod("FindDefaultInstance", types1, null);
		      Object retInstance = findMethod.Invoke(instance, args);
		      if (retInstance != null)
		      {
		        MethodInfo createMethod = type1.GetMethod("CreateECInstance", new Type[] { retInstance.GetType() }, null); // the overload taking the default instance found
		        Object[] args2 = new Object[1];
		        args2[0] = retInstance;
		        _instance = (IECInstance) createMethod.Invoke(instance, args2);
		      }

		      if (retInstance != null) // the plain-end fallback is for a port without a default instance
		      {
		        IECPropertyValue endPreparation = _instance.GetPropertyValue("END_PREPARATION");
		        if (endPreparation != null)
		        {
		          string endPrepString = endPreparation.StringValue;
		          setStringValue("END_PREPARATION", endPrepString);
		        }
		        IECPropertyValue endPreparationLength = _instance.GetPropertyValue("END_PREPARATION_LENGTH");
		        if (endPreparationLength != null)
		        {
		          double endPrepLength = endPreparationLength.DoubleValue;
		          setDoubleValue("END_PREPARATION_LENGTH", endPrepLength);
		        }
		        IECPropertyValue endPreparationSize = _instance.GetPropertyValue("END_PREPARATION_SIZE");
		        if (endPreparationSize != null)
		        {
		          double endPrepSize = endPreparationSize.DoubleValue;
		          setDoubleValue("END_PREPARATION_SIZE", endPrepSize);
		        }
		      }
		      else
		      {
		        // Without a default instance the port gets a plain HVAC end with zero length and
		        // size. The setters do nothing if the class lacks these properties.
		        setStringValue("END_PREPARATION", "HVAC_PLAIN_END");
		        setDoubleValue("END_PREPARATION_LENGTH", 0);
		        setDoubleValue("END_PREPARATION_SIZE", 0);
		      }
		    }
		  }
		}

		/// <summary>
		/// This value complements the EndPreparation value.
		/// 
		/// In order to get correct end prep geometry, after you set the end prep type, you
		/// should also set this value appropriately based on the specific standards you are following. 
		/// </summary>
		public double EndPreparationLength {
			get { return getDoubleValue("END_PREPARATION_LENGTH"); }
			set { setDoubleValue("END_PREPARATION_LENGTH", value); }
		}

		/// <summary>
		/// This value complements the EndPreparation value.
		/// 
		/// In order to get correct end prep geometry, after you set the end prep type, you
		/// should also set this value appropriately based on the specific standards you are following. 
		/// </summary>
		public double EndPreparationSize {
			get { return getDoubleValue("END_PREPARATION_SIZE"); }
			set { setDoubleValue("END_PREPARATION_SIZE", value); }
		}

		/// <summary>
		/// The end prep type of the gas port.
		/// 
		/// In order to get correct end prep geometry, after you set the end prep type, you
		/// should also set the end prep Size and Length values appropriately based on the specific standards you are following.
		/// </summary>
		public string EndPreparation {
			get { return getStringValue("END_PREPARATION"); }
			set { setStringValue("END_PREPARATION", value); }
		}
	}

	/// <summary>
	/// For non-round gas ports, typically for non-round ductwork.
	/// </summary>
	public abstract class NonRoundGasPort : GasPort
	{
		/// <summary>
		/// This class is abstract, so a concrete non-round class name must be passed down.
		/// </summary>
		public NonRoundGasPort(string className) : base(className) { }

		/// <value>The nonround port's nominal Width</value>
		public double Width
		{
			get { return getDoubleValue("NOMINAL_WIDTH"); }
			set { setDoubleValue("NOMINAL_WIDTH", value); }
		}

		/// <value>The nonround port's nominal Height</value>
		public double Height
		{
			get { return getDoubleValue("NOMINAL_HEIGHT"); }
			set { setDoubleValue("NOMINAL_HEIGHT", value); }
		}
	}

	/// <summary>
	/// For round gas ports, typically for round ductwork.
	/// </summary>
	public class RoundGasPort : GasPort
	{
		/// <summary>
		/// Diameter here reads NOMINAL_DIAMETER, not an outside diameter as on FluidPort.
		/// </summary>
		public RoundGasPort() : base("ROUND_GAS_PORT") {	}

		/// <value>The round port's nominal diameter</value>
		public double Diameter
		{
			get { return getDoubleValue("NOMINAL_DIAMETER"); }
			set { setDoubleValue("NOMINAL_DIAMETER", value); }
		}
	}
} // end MEC namespace
