/*
 * Holds one port of a component during connectivity work and turns the port's local LOCATION and
 * DIRECTION properties into model coordinates. It does this with the TRANSFORMATION_MATRIX
 * properties of the owning component, or of the tap connection when one is set. The flags, the
 * linked port, the network number and the associated items are plain fields that other code sets
 * as ports are visited. GetDescription combines the transformed location with display names for
 * report text.
 */
using System;
using System.Windows.Forms;
using Bentley.EC;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Geometry;
using Bentley.Windowing;
using Bentley.Interop.MicroStationDGN;


namespace Bentley.Plant.Utilities
{
	// Helper class for keeping track of port information during the connectivity operations
	public class PortData
	{
		public IECInstance Component;
		public IECInstance Port;
		/// <summary>
		/// When this is set, it replaces Component as the source of the transformation matrix in
		/// GetPoint and GetVector.
		/// </summary>
		public IECInstance TapConnection;  // only pertains to tape connections
		public bool Processed;
		public bool AddedToNetwork;
		public PortData ConnectedPort;
		public bool NewNetwork;
		public bool Continuation;
		/// <summary>
		/// Compared by count with the schema's required associated items when the report text is
		/// built; null means none were recorded.
		/// </summary>
		public ECInstanceList AssociateItems;
		public bool IsInvalidTransformationMatrix;
		public int NetworkNumber;

		public PortData(IECInstance component, IECInstance port)
		{
			Component = component;
			Port = port;
		}


		public double[] LocationPoint
		{
			get
			{
				return GetPoint("LOCATION");
			}
		}

		public double[] DirectionVector
		{
			get
			{
				return GetVector("DIRECTION");
			}
		}

		/// <summary>
		/// Reads pointName_X, _Y and _Z from the port, scales each by the value from
		/// GetUORPerSubForCurrentDgn, and applies the 3x4 matrix M00..M11 row by row. Each row adds
		/// a translation: x' = M00*x + M01*y + M02*z + M03. Null or missing coordinates stay 0. If
		/// reading the matrix throws, the coordinates not yet filled remain 0.
		/// </summary>
		public double[] GetPoint(string pointName)
		{
			double[] point = new double[3];
			double[] globalPoint = new double[3];
			DgnUtilities dgnUtil = DgnUtilities.GetInstance();
			double uorPerMaster = dgnUtil.GetUORPerSubForCurrentDgn();
			IECInstance component = Component;

			if (TapConnection != null)
				component = TapConnection;

			// Returns the local zero point, not a transformed origin.
			if (Port == null)
				return point;

			IECPropertyValue propVal = Port.GetPropertyValue(pointName + "_X");
			if (propVal != null && propVal.IsNull == false)
				point[0] = propVal.DoubleValue * uorPerMaster;
			propVal = Port.GetPropertyValue(pointName + "_Y");
			if (propVal != null && propVal.IsNull == false)
				point[1] = propVal.DoubleValue * uorPerMaster;
			propVal = Port.GetPropertyValue(pointName + "_Z");
			if (propVal != null && propVal.IsNull == false)
				point[2] = propVal.DoubleValue * uorPerMaster;

			try
			{
				globalPoint[0] = component["TRANSFORMATION_MATRIX.M00"].DoubleValue * (point[0]) +
								 component["TRANSFORMATION_MATRIX.M01"].DoubleValue * (point[1]) +
								 component["TRANSFORMATION_MATRIX.M02"].DoubleValue * (point[2]) +
								 component["TRANSFORMATION_MATRIX.M03"].DoubleValue;

				globalPoint[1] = component["TRANSFORMATION_MATRIX.M04"].DoubleValue * (point[0]) +
								 component["TRANSFORMATION_MATRIX.M05"].DoubleValue * (point[1]) +
								 component["TRANSFORMATION_MATRIX.M06"].DoubleValue * (point[2]) +
								 component["TRANSFORMATION_MATRIX.M07"].DoubleValue;

				globalPoint[2] = component["TRANSFORMATION_MATRIX.M08"].DoubleValue * (point[0]) +
								 component["TRANSFORMATION_MATRIX.M09"].DoubleValue * (point[1]) +
								 component["TRANSFORMATION_MATRIX.M10"].DoubleValue * (point[2]) +
								 component["TRANSFORMATION_MATRIX.M11"].DoubleValue;
			}
			catch (System.Exception ex)
			{
				string error = ex.Message;
			}
			return globalPoint;
		}

		/// <summary>
		/// Uses only the rotation part of the matrix (M00-M02, M04-M06, M08-M10) and no M03, M07 or
		/// M11 translation, because this is a direction. The values are also not scaled by units.
		/// Unlike GetPoint, the components are read through the indexer with no null check.
		/// </summary>
		public double[] GetVector(string vectorName)
		{
			double[] vector = new double[3];
			double[] globalVector = new double[3];
			IECInstance component = Component;

			if (TapConnection != null)
				component = TapConnection;

			if (Port == null)
				return globalVector;
			vector[0] = Port[vectorName + "_X"].DoubleValue;
			vector[1] = Port[vectorName + "_Y"].DoubleValue;
			vector[2] = Port[vectorName + "_Z"].DoubleValue;

			try
			{
				globalVector[0] = component["TRANSFORMATION_MATRIX.M00"].DoubleValue * (vector[0]) +
								  component["TRANSFORMATION_MATRIX.M01"].DoubleValue * (vector[1]) +
								  component["TRANSFORMATION_MATRIX.M02"].DoubleValue * (vector[2]);

				globalVector[1] = component["TRANSFORMATION_MATRIX.M04"].DoubleValue * (vector[0]) +
								  component["TRANSFORMATION_MATRIX.M05"].DoubleValue * (vector[1]) +
								  component["TRANSFORMATION_MATRIX.M06"].DoubleValue * (vector[2]);

				globalVector[2] = component["TRANSFORMATION_MATRIX.M08"].DoubleValue * (vector[0]) +
								  component["TRANSFORMATION_MATRIX.M09"].DoubleValue * (vector[1]) +
								  component["TRANSFORMATION_MATRIX.M10"].DoubleValue * (vector[2]);
			}
			catch (System.Exception ex)
			{
				string error = ex.Message;
			}

			return globalVector;
		}

		public string GetDescription()
		{
			// The location is computed before the null check. A null Port gives (0,0,0) here, and
			// the method then returns an empty string.
			double[] loc = LocationPoint;

			DgnUtilities dgnUtil = DgnUtilities.GetInstance();
			string x = dgnUtil.GetUORString(loc[0]);
			string y = dgnUtil.GetUORString(loc[1]);
			string z = dgnUtil.GetUORString(loc[2]);
			string description = "";

			if (Port == null || Component == null)
				return description;
			// The tap format takes one more argument, the tap's display name, between the port and
			// the component.
			if (TapConnection != null)
			{
				description = string.Format(LocalizableStrings.PortOfComponentTap,
					 SchemaUtilities.GetDisplayNameForECInstance(Port, true),
					 SchemaUtilities.GetDisplayNameForECInstance(TapConnection, true),
					 SchemaUtilities.GetDisplayNameForECInstance(Component, true),
					 string.Format("({0}, {1}, {2})", x, y, z));
			}
			else
			{
				description = string.Format(LocalizableStrings.PortOfComponent,
					SchemaUtilities.GetDisplayNameForECInstance(Port, true),
					SchemaUtilities.GetDisplayNameForECInstance(Component, true),
					string.Format("({0}, {1}, {2})", x, y, z));
			}
			return description;

		}
	}
}
