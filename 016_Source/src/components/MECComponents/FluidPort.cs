using System;
using System.Reflection;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// FluidPorts are typical for piping systems that move a liquid fluid, and represent
	/// a 'join' in the fluid.
	/// </summary>
	public class FluidPort : Port
	{
		/// <summary>
		/// Copies through the base constructor, which clones the source port's instance.
		/// </summary>
		public FluidPort(FluidPort fluidPort) : base(fluidPort)
		{
		}
		public FluidPort() : base("FLUID_PORT")
		{
		}

		/// <summary>
		/// Gets the length value specific to the EndPreparation type. EndPreparation has to be one of the expected values or it'll
		/// return 0.
		/// </summary>
		public double GetEndPrepLength()
		{
			// Matching is exact and case sensitive. Any other end preparation, including an empty
			// one, leaves the length at 0.
			double endPrepLength = 0.0;
			string endPreparation = EndPreparation;

			if (endPreparation.Equals("SOCKET_WELD_FEMALE"))
			{
				endPrepLength = SocketDepth;
			}
			else if (endPreparation.Equals("FLANGED"))
			{
				endPrepLength = FlangeThickness;
			}
			else if (endPreparation.Equals("THREADED_FEMALE"))
			{
				endPrepLength = ThreadedLength;
			}
			else if (endPreparation.Equals("THREADED_MALE"))
			{
				// Male and female threaded ends share the same THREADED_LENGTH value.
				endPrepLength = ThreadedLength;
			}
			return endPrepLength;
		}
		
    /// <summary>
    /// The nominal diameter of the port.
    /// </summary>
    public double NominalDiameter
    {
      // Reads give 0 when the property is missing or null, as with every getDoubleValue read here.
      get { return getDoubleValue("NOMINAL_DIAMETER"); }
      set { setDoubleValue("NOMINAL_DIAMETER", value); }
    }
		
    /// <summary>
    /// The outside diameter of the port.
    /// </summary>
    public double Diameter
    {
      get { return getDoubleValue("OUTSIDE_DIAMETER"); }
      set { setDoubleValue("OUTSIDE_DIAMETER", value); }
    }
    public double DiameterFlangeEnd
    {
      get { return getDoubleValue("OUTSIDE_DIAMETER_OF_FLANGED_END"); }
      set { setDoubleValue("OUTSIDE_DIAMETER_OF_FLANGED_END", value); }
    }
    public double DiameterSocketEnd
    {
      get { return getDoubleValue("OUTSIDE_DIAMETER_OF_SOCKET_END"); }
      set { setDoubleValue("OUTSIDE_DIAMETER_OF_SOCKET_END", value); }
    }
    public double DiameterThreadedSocketEnd
    {
      get { return getDoubleValue("OUTSIDE_DIAMETER_OF_THREADED_SOCKET_END"); }
      set { setDoubleValue("OUTSIDE_DIAMETER_OF_THREADED_SOCKET_END", value); }
    }
    public double DiameterThreadedMaleEnd
    {
      get { return getDoubleValue("EXTERNAL_THREAD_MAJOR_DIAMETER"); }
      set { setDoubleValue("EXTERNAL_THREAD_MAJOR_DIAMETER", value); }
    }
    public double SocketDepth
    {
      get { return getDoubleValue("SOCKET_DEPTH"); }
      set { setDoubleValue("SOCKET_DEPTH", value); }
    }

		/// <summary>
		/// 'ThreadedLength' is the length of threading used by both threaded_male and threaded_female port ends.
		/// </summary>
    public double ThreadedLength
    {
      get { return getDoubleValue("THREADED_LENGTH"); }
      set { setDoubleValue("THREADED_LENGTH", value); }
    }
    public double FlangeThickness
    {
      get { return getDoubleValue("PIPE_FLANGE_THICKNESS"); }
      set { setDoubleValue("PIPE_FLANGE_THICKNESS", value); }
    }
    public string EndPreparation
    {
      get { return getStringValue("END_PREPARATION"); }
      set { setStringValue("END_PREPARATION", value); }
    }
		  
		/// <summary>
		/// Width of a clamped end.
		/// </summary>
    public double ClampEndWidth
    {
      get { return getDoubleValue("CLAMPED_END_WIDTH"); }
      set { setDoubleValue("CLAMPED_END_WIDTH", value); }
    }
    public double DiameterClampEnd
    {
      get { return getDoubleValue("CLAMPED_END_DIAMETER"); }
      set { setDoubleValue("CLAMPED_END_DIAMETER", value); }
    }

    /// <summary>
    /// Maps an end preparation value to the name of the matching property of its value map class
    /// (WELD_VALUE_MAP when none is named), or returns null.
    /// </summary>
    public static string ConvertEndPreparation(IECPropertyValue endPreparation)
    {
      // Returns null when the value is null or not a string, when the value map class is not in
      // the schema, or when nothing matches.
      string valueName = null;
      string endPreparationString = null;
      if (endPreparation != null && endPreparation.TryGetStringValue(out endPreparationString))
      {
        valueName = null;
        IECInstance[] customAttributes1 = endPreparation.Property.GetCustomAttributes();
        if (customAttributes1 != null)
        {
          // The first custom attribute with a string ValueMapName decides the map, and later ones
          // are not read.
          for (int index = 0; index < customAttributes1.Length; ++index)
          {
            IECPropertyValue propertyValue = customAttributes1[index].GetPropertyValue("ValueMapName");
            if (propertyValue != null && propertyValue.TryGetStringValue(out valueName))
              break;
          }
        }
        if (string.IsNullOrEmpty(valueName))
          valueName = "WELD_VALUE_MAP";
        // The value map class is looked up in the same schema as the class of the instance holding
        // the end preparation.
        IECClass ecClass = endPreparation.Instance.ClassDefinition.Schema.GetClass(valueName);
        if (ecClass == null)
          return null;
        foreach (IECProperty property in ecClass)
        {
          IECInstance[] customAttributes2 = property.GetCustomAttributes();
          if (customAttributes2 != null && customAttributes2.Length != 0)
          {
            foreach (IECInstance customAttribute in customAttributes2)
            {
              IECArrayValue iecArrayValue = null;
              int valueCount = 0;
              // Only an attribute with exactly one value is used, and that value must be an array.
              // A second value clears the candidate and skips the attribute.
              foreach (IECPropertyValue attributeValue in customAttribute)
              {
                ++valueCount;
                if (valueCount > 1)
                {
                  iecArrayValue = null;
                  break;
                }
                else if (attributeValue is IECArrayValue arrayValue)
                  iecArrayValue = arrayValue;
              }
              if (iecArrayValue != null)
              {
                for (int index2 = 0; index2 < iecArrayValue.Count; ++index2)
                {
	                // Elements are compared ignoring case, so "flanged" matches an element
	                // "FLANGED". The first matching property in class order wins.
	                if (iecArrayValue[index2].TryGetStringValue(out string arrayValueElementString) && endPreparationString.Equals(arrayValueElementString, StringComparison.OrdinalIgnoreCase))
                    return property.Name;
                }
              }
            }
          }
        }
        return null;
      }
      return null;
    }
	}
} // end MEC namespace
