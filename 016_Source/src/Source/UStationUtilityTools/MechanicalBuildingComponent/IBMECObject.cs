using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.ECObjects.Instance;

using Bentley.ECObjects.Schema;

using Bentley.ECObjects.XML;
using Bentley.ECObjects;

using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
	/// Provides a standard interface for creating what will become the mechanical
    /// business object.
	/// The ECFramework's requirement for dealing with .NET Common Language Runtime or CLR
	/// is that the battery of methods for accessing the ECInstance members has to 
	/// be fully realized... which is contrary to what I wanted... which was to have the derived
	/// classes utilize a set of base data accessor methods that would funnel down to a single 
	/// method that would actually perform the operation.  Most of the "Get" functions in this
	/// Common Object are pass through methods receiving and firing off existing casting
	/// methods.  The casting methods currently aren't in compliance with utilizing the EC
	/// framework's "GetValue", it is recommended that all methods get overriden in time
	/// with the correct framework methods.
	/// </summary>
    public interface IBMECObject
        {
		/// <summary>
		/// Clears all the current ports being tracked by the mechanical component
		/// </summary>
		void ClearPorts();

		/// <summary>
		/// Adds a port to the mechanical component's existing port collection
		/// </summary>
		/// <param name="port">Port to add</param>
		void AddPort(Port port);

		/// <summary>
		/// Removes a port from the mechanical component's existing port collection
		/// </summary>
		/// <param name="port">Port to remove</param>
		void RemovePort(Port port);

		/// <summary>
		/// Replaces a port within the mechanical component's existing port collection
		/// </summary>
		/// <param name="newPort">Port to add</param>
		/// <param name="oldPort">Port to remove</param>
		void ReplacePort(Port newPort, Port oldPort);

		/// <summary>
		/// Provides the ECInstance that this mechanical component and underlying item is wrapping
		/// </summary>
		IECInstance Instance
            {
            // Read-only through this interface, so callers cannot swap the wrapped ECInstance,
            // only change its property values.
            get;
            }

		/// <summary>
		/// Provides the ECSchema which the underlying ECInstance resides within
		/// </summary>
        IECSchema Schema
            { 
                // Only a getter is declared, so the schema follows from the wrapped instance and
                // cannot be set here.
                get;
            }

		/// <summary>
		/// Provides the Class Name that the mechanical component is derived from
		/// </summary>
		/// <example>
		/// ASD_FITTING
		/// </example>
        string ClassName
            {
            // Declared read-only, so a component cannot be moved to another class through this
            // interface.
            get;
            }
		/// <summary>
		///Provides access to the 3D transformation data that is used in relation
		///to the origin and the culmination of the total 3D drawing of any mechanical component.
		/// </summary>
		DTransform3d Transform3d
			{
			// Both a getter and a setter are declared, so a placed component can be moved by
			// assigning a new transform.
			get;
			set;
			}

		/// <summary>
		/// Provides access to model reference that is utilized when creating 
		/// 3d representation of the mechanical component such as the valve, reducer, 
		/// tap, or rigid equipment created out of the piping catalog
		/// </summary>
        unsafe Bentley.Ustn.DgnModelRef* ModelRef
            {
            // An unmanaged pointer: callers must compile with unsafe code enabled, and the garbage
            // collector does not track what it points to.
            get;
            }

		/// <summary>
		/// Provides access to the collection of ports that the mechanical component 
		/// can override to indicate where to connect to other mechanical components
		/// </summary>
        List<Port> Ports
            {
            // Only a getter, so the collection cannot be replaced; AddPort, RemovePort,
            // ReplacePort and ClearPorts are the declared ways to change its contents.
            get;
            }

		/// <summary>
		/// Provides access to the current error status of the mechanical component 
		/// </summary>
        BMErrorStatus ErrorStatus
            {
            // Holds a BMErrorStatus value, where every failure is negative and None, alias
            // Success, is zero.
            get;
            // Settable, so a failing step can record its code here for callers to check
            // afterwards.
            set;
            }

		/// <summary>
		/// Utility method to handle extracting the integer value from the ECProperty 
		/// contained within the mechanical component's properties
		/// </summary>
		/// <param name="propName">ECProperty name that contains the value</param>
		/// <returns>integer value contained within the ECProperty</returns>
        int GetIntValue(string propName);
            
		/// <summary>
		/// Utility method to handle extracting the double value from the ECProperty 
		/// contained within the mechanical component's properties
		/// </summary>
		/// <param name="propName">ECProperty name that contains the value</param>
		/// <returns>double value contained within the ECProperty</returns>
		double GetDoubleValue(string propName);

		/// <summary>
		/// Units of resolution per sub unit of the active model (BMECObject.GetActiveUorPerSub)
		/// </summary>
		double GetActiveUorPerSub();

		/// <summary>
		/// Utility method to handle extracting the string value from the ECProperty 
		/// contained within the mechanical component's properties
		/// </summary>
		/// <param name="propName">ECProperty name that contains the value</param>
		/// <returns>string value contained within the ECProperty</returns>
		string GetStringValue(string propName);

		/// <summary>
		/// Utility method to handle setting the integer value of an ECProperty.  Doesn't check 
		/// if the ECProperty exists.
		/// </summary>
		/// <param name="propName">ECProperty name*</param>
		/// <param name="val">value to assign*</param>
		/// <returns>* = true if success, false if failure</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetIntValue(string propName, int val);

		/// <summary>
		/// Utility method to handle setting the double value of an ECProperty.  Doesn't check 
		/// if the ECProperty exists.
		/// </summary>
		/// <param name="propName">ECProperty name*</param>
		/// <param name="val">value to assign*</param>
		/// <returns>* = true if success, false if failure</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetDoubleValue(string propName, double val);

		/// <summary>
		/// Utility method to handle setting the String value of an ECProperty.  Doesn't check 
		/// if the ECProperty exists.
		/// </summary>
		/// <param name="propName">ECProperty name*</param>
		/// <param name="val">value to assign*</param>
		/// <returns>* = true if success, false if failure</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetStringValue(string propName, string val);
        }
    }
