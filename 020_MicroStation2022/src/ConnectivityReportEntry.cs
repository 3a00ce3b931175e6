/*
 * Builds readable status text for one connection problem found during connectivity checks. Each
 * entry holds the two ports involved, an optional joint, an error code, and the fasteners and
 * seals gathered for it, which callers fill in after construction. The two methods produce text
 * without changing the entry. One lists the associated joint items a port's component needs
 * against those found. The other checks each fastener the joint type requires against the
 * collected fasteners.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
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
	// Helper class for tracking errors found during the connectivity operations
	public class ConnectivityReportEntry
	{
		public PortData Port1;
		public PortData Port2;
		public IECInstance Joint;
		/// <summary>
		/// Starts empty; the fastener check reads each element as an IECInstance, so only instances
		/// should be added.
		/// </summary>
		public ArrayList FastenersAndSeals = new ArrayList();
		public ConnectivityErrorCodes ErrorCode;

		public ConnectivityReportEntry(PortData port1, PortData port2, IECInstance joint, ConnectivityErrorCodes errorCode)
		{
			Port1 = port1;
			Port2 = port2;
			ErrorCode = errorCode;
			Joint = joint;
		}

		public string GetAssociatedJointItemsStatus(PortData portdata)
		{
			StringBuilder status = new StringBuilder();

			// The required item class names come from the component's schema class; this list is
			// what the found items in the port's AssociateItems are measured against.
			ArrayList associateItems = SchemaUtilities.GetAssociatedJointItems(portdata.Component.ClassDefinition);
			// Only the counts are compared: two required items and two found items count as
			// complete, whatever their classes.
			if (portdata.AssociateItems != null &&
				associateItems.Count == portdata.AssociateItems.Count)
			{
				status.Append(String.Format(LocalizableStrings.AllAssociatedJointItemsFound,
					SchemaUtilities.GetDisplayNameForECInstance(portdata.Component, false)));
				return status.ToString();
			}

			status.Append(String.Format(LocalizableStrings.NotAllAssociatedJointItemsFound,
					SchemaUtilities.GetDisplayNameForECInstance(portdata.Component, false)));
			status.Append("\n");
			status.Append(LocalizableStrings.AssociatedItemsRequired);

			// Required classes are shown by display label, joined with "; ", for example "A; B".
			for (int k = 0; k < associateItems.Count; k++)
			{
				if (k > 0)
					status.Append("; ");
				status.Append(SchemaUtilities.PlantSchema.GetClass(associateItems[k] as string).DisplayLabel);
			}

			status.Append("\n");
			// A null AssociateItems list and an empty one both end in the not-found message, but
			// only a non-null list is walked for names.
			if (portdata.AssociateItems != null)
			{
				if (portdata.AssociateItems.Count == 0)
					status.Append(LocalizableStrings.AssociatedJointItemsNotFound);
				else
					status.Append(LocalizableStrings.AssociatedItemsFound);
				for (int k = 0; k < portdata.AssociateItems.Count; k++)
				{
					if (k > 0)
						status.Append(", ");
					status.Append(SchemaUtilities.GetDisplayNameForECInstance(portdata.AssociateItems[k], false));
				}
			}
			else
			{
				status.Append(LocalizableStrings.AssociatedJointItemsNotFound);
			}

			return status.ToString();
		}


		public string GetFastenersAndSealsStatus()
		{
			bool ignoreFasteners = false;
			// If either port sets IGNORE_FASTENERS to true, the result is an empty string and
			// nothing is checked; a null or missing value counts as false.
			IECPropertyValue propValue = Port1.Port.GetPropertyValue("IGNORE_FASTENERS");
			if (propValue != null && propValue.IsNull == false)
				ignoreFasteners = (bool)propValue.NativeValue;
			if (ignoreFasteners)
				return "";

			propValue = Port2.Port.GetPropertyValue("IGNORE_FASTENERS");
			if (propValue != null && propValue.IsNull == false)
				ignoreFasteners = (bool)propValue.NativeValue;
			if (ignoreFasteners)
				return "";

			StringBuilder status = new StringBuilder();
			// With no joint, an empty joint type is passed, and the header shows empty quotes.
			string jointType = Joint != null ? Joint["TYPE"].StringValue : "";
			ArrayList requiredFasteners = JointValidation.GetFastenerListForJoint(jointType);

			status.Append(LocalizableStrings.FastenerFound + "'");
			if (Joint != null)
			{
				status.Append(Joint["TYPE"].StringValue);
			}
			status.Append("' :\n");

			for (int j = 0; j < requiredFasteners.Count; j++)
			{
				string requiredFastener = requiredFasteners[j] as string;
				bool found = false;
				for (int k = 0; k < FastenersAndSeals.Count; k++)
				{
					IECInstance fastener = FastenersAndSeals[k] as IECInstance;

					// Each required entry may name alternatives separated by ';'. It matches when
					// the fastener's class name appears anywhere in the entry, so one entry can
					// match several fasteners and print a line for each.
					if (requiredFastener.Contains((fastener.ClassDefinition as IECClass).Name))
					{
						status.Append(requiredFastener.Replace(";", LocalizableStrings.OR));
						string nameToDisplay = SchemaUtilities.GetDisplayNameForECInstance(fastener, false);
						if (nameToDisplay != "")
						{
							status.Append(" : ");
							status.Append(nameToDisplay);
						}
						status.Append(".\n");
						found = true;
					}
				}

				if (found == false)
				{
					// For an unmatched entry "A; ;B", the parts are trimmed, the blank one is
					// skipped, and the rest are shown by display label joined with the OR text.
					// Names that are not in the schema are shown with the invalid-class marker.
					string[] splitRequiredFastener = requiredFastener.Split(';');
					StringBuilder requiredFastenerName = new StringBuilder();
					for (int k = 0; k < splitRequiredFastener.Length; k++)
					{
						// Remove spaces from input line.
						splitRequiredFastener[k] = splitRequiredFastener[k].Trim();

						// Do not do anything for empty strings
						if (splitRequiredFastener[k].Length == 0)
						{
							continue;
						}
						if (requiredFastenerName.Length > 0)
							requiredFastenerName.Append(LocalizableStrings.OR);
						IECClass requiredClass = SchemaUtilities.PlantSchema.GetClass(splitRequiredFastener[k]);
						if (requiredClass != null)
							requiredFastenerName.Append(requiredClass.DisplayLabel);
						else
							requiredFastenerName.Append(splitRequiredFastener[k] + LocalizableStrings.InvalidClass);
					}

					status.Append(String.Format(LocalizableStrings.FastenerNotFound, requiredFastenerName.ToString()) + "\n");
				}
			}

			return status.ToString();
		}
	}
}
