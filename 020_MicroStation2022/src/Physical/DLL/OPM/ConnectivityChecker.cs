using System;
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using System.Windows.Forms;
using Bentley.Plant.SpecReader;

namespace Bentley.Plant.Utilities
{
   /// <summary>
   /// One instance carries state from construction through Execute to the network builders; each
   /// builder clears at least AddedToNetwork first, so the same checker can build several networks
   /// in turn, and nothing here synchronizes access to the shared tables and flags.
   /// </summary>
   public class ConnectivityChecker
    {
        /// <summary>
        /// Components handed in by the caller; Initialize reads it once, and only instances passing
        /// its type filter become entries in ComponentDataList.
        /// </summary>
        private ECInstanceList ComponentList;
        /// <summary>
        /// Component-to-port relationships; GetPorts treats each entry as an
        /// IECRelationshipInstance with the component as Source and the port as Target.
        /// </summary>
        private ECInstanceList ComponentHasPortsList;
        /// <summary>
        /// Port-to-joint relationships; entries of class PORT_HAS_JOINT have a port as Source and
        /// the joint as Target, and two ports pointing at the same joint are treated as joined.
        /// </summary>
        private ECInstanceList PortHasJointsList;
        /// <summary>
        /// Joint-to-fastener relationships with the joint as Source; JOINT_HAS_SEAL and
        /// JOINT_HAS_FASTENER entries supply the seals, welds and fasteners used by the joint
        /// checks and the spool fastener updates.
        /// </summary>
        private ECInstanceList JointHasFastenersList;
        /// <summary>
        /// Keyed by component InstanceId; each ComponentData lists the component's own ports
        /// followed by any ports of its tap connections, and later lookups assume every port's
        /// component is present here.
        /// </summary>
        public Hashtable ComponentDataList = new Hashtable();
        /// <summary>
        /// Keyed by port InstanceId; when Initialize meets the same port twice the first PortData
        /// is kept. All traversal flags and ConnectedPort links live on these objects, and
        /// Hashtable enumeration order decides which port is visited first.
        /// </summary>
        public Hashtable PortDataList = new Hashtable();
        /// <summary>
        /// Set only after Execute finishes both checks; the builders and GetOpenEndedTapPortsCount
        /// call Execute themselves while it is false.
        /// </summary>
        private bool ConnectivityCheckerExecuted = false;
        /// <summary>
        /// Outcome of the last Execute; the network builders copy it into their foundErrors
        /// argument and return an empty list when it is true.
        /// </summary>
        private bool FoundErrorInConnectivity = false;
        /// <summary>
        /// Copied from the ignoreFasteners argument of CreateNetworkForSpool and left set
        /// afterwards; while true, PortHasShopFasteners rewrites fastener shop/field values instead
        /// of only reading them, and always returns true.
        /// </summary>
        private bool IgnoreFastenersForSpools = false;
        /// <summary>
        /// Created by the first ShowWaitDailog call and released by CloseWaitDailog, which Execute
        /// and each builder run in a finally block.
        /// </summary>
        private WaitDialog waitDialog;
        /// <summary>
        /// Ports still to visit after a walk reaches a dead end; each builder replaces it with a
        /// new Stack, so GetOtherPort and the other stack users only work once a builder has
        /// started.
        /// </summary>
        private Stack BranchStack;
        /// <summary>
        /// Ports on the far side of an isometric break point, pushed by MarkForNewNetwork and
        /// drained after BranchStack, so each becomes the start of a later ISO network.
        /// </summary>
        private Stack NewISOStack;
        /// <summary>
        /// Spool counterpart of NewISOStack, filled by MarkForNewSpool when a spool must break
        /// across a joint.
        /// </summary>
        private Stack NewSpoolStack;
        /// <summary>
        /// Ports marked by PIPELINE_START_POINT notes; GetOpenEndedPort takes the first one not yet
        /// added before considering any other open end.
        /// </summary>
        private List<PortData> _PipelineStartPoints = new List<PortData>();
        /// <summary>
        /// Empty unless the base-class constructor set it; a non-empty name replaces the default
        /// piping/nozzle/tray filter in Initialize.
        /// </summary>
        private string _baseClassName = string.Empty;
		/// <summary>
		/// Read only by the default filter in Initialize, where true also admits tray components.
		/// </summary>
		private bool CheckTrays = false;

        /// <summary>
        /// ConnectivityReportEntry objects in the order found: Initialize adds InvalidComponent
        /// entries, then Execute appends joint and proximity results. Some entries are added before
        /// their ErrorCode is final and changed afterwards through the same reference.
        /// </summary>
        public ArrayList ConnectivityReport = new ArrayList();

        /// <summary>
        /// Set to false before calling Execute or a builder to run without the progress dialog;
        /// CloseWaitDailog still runs but finds no dialog to close.
        /// </summary>
        public bool ShowWaitDialog = true;

        #region Constructors

        /// <summary>
        /// Constructor to be used when checking element that belong to specific base class.
        /// If there is no baseclass name specified, the default check would be performed.
        /// </summary>
        /// <param name="components"></param>
        /// <param name="componentHasPortsList"></param>
        /// <param name="portHasJointsList"></param>
        /// <param name="jointHasFastenersList"></param>
        public ConnectivityChecker(ECInstanceList components, ECInstanceList componentHasPortsList, ECInstanceList portHasJointsList, ECInstanceList jointHasFastenersList, string baseClass)
        {
            // The lists are stored before Initialize runs because Initialize and GetPorts read
            // them; a non-empty baseClass restricts every later check to components that
            // IsComponentOfType matches against that name.
            this.ComponentList = components;
            this.ComponentHasPortsList = componentHasPortsList;
            this.PortHasJointsList = portHasJointsList;
            this.JointHasFastenersList = jointHasFastenersList;
            this._baseClassName = baseClass;
            Initialize();
        }

        public ConnectivityChecker(ECInstanceList components, ECInstanceList componentHasPortsList, ECInstanceList portHasJointsList, ECInstanceList jointHasFastenersList, bool checkTrays)
        {
            // Same as the base-class constructor except that _baseClassName stays empty, and
            // checkTrays decides whether tray components join the piping components and nozzles of
            // the default filter.
            this.ComponentList = components;
            this.ComponentHasPortsList = componentHasPortsList;
            this.PortHasJointsList = portHasJointsList;
            this.JointHasFastenersList = jointHasFastenersList;
            this.CheckTrays = checkTrays;
            Initialize();
        }

        /// <summary>
        /// Default constructure will use piping components as the basis to do the check.
        /// </summary>
        /// <param name="components"></param>
        /// <param name="componentHasPortsList"></param>
        /// <param name="portHasJointsList"></param>
        /// <param name="jointHasFastenersList"></param>
        public ConnectivityChecker(ECInstanceList components, ECInstanceList componentHasPortsList, ECInstanceList portHasJointsList, ECInstanceList jointHasFastenersList)
        {
            this.ComponentList = components;
            this.ComponentHasPortsList = componentHasPortsList;
            this.PortHasJointsList = portHasJointsList;
            this.JointHasFastenersList = jointHasFastenersList;
            // Initialize runs last so all four lists are in place; with CheckTrays left false,
            // only piping components and nozzles are taken.
            Initialize();
        }
        #endregion



        #region "Private Functions"


        /// <summary>
        /// Creates and shows the dialog on first use and afterwards only replaces its text, so
        /// repeated calls during a long walk reuse one window; does nothing when ShowWaitDialog is
        /// false.
        /// </summary>
        private void ShowWaitDailog(string updatedStatusInfo)
        {
            if (ShowWaitDialog == false)
            {
                return;
            }
            if (waitDialog == null)
            {
                waitDialog = new WaitDialog();
                waitDialog.Show();
            }
            waitDialog.SetInformationSting(updatedStatusInfo);
        }

        private void CloseWaitDailog()
        {
            if (waitDialog == null)
            {
                return;
            }
            // Clearing the field makes the next ShowWaitDailog call create a new dialog instead of
            // updating the closed one.
            waitDialog.Close();
            waitDialog = null;
        }

        /// <summary>
        /// Collects the Target of every ComponentHasPortsList relationship whose Source has the
        /// component's InstanceId, in list order, scanning the whole list for each component. An
        /// empty list comes back when PortHasJointsList is null.
        /// </summary>
        private ArrayList GetPorts(IECInstance component)
        {
            ArrayList tempList = new ArrayList();
            if (PortHasJointsList == null)
            {
                return tempList;
            }

            foreach (IECInstance instance in ComponentHasPortsList)
            {
                IECRelationshipInstance relInst = instance as IECRelationshipInstance;
                if (relInst.Source.InstanceId != component.InstanceId)
                {
                    continue;
                }
                tempList.Add(relInst.Target);
            }

            return tempList;

        }

        /// <summary>
        /// Builds the two lookup tables. A component is left out if it fails the type filter, is
        /// itself a TAP_CONNECTION, or has no ports; components with a foreign PDX_STATE or a
        /// missing transformation gets an InvalidComponent report entry and are left out too, so
        /// Execute never visits their ports.
        /// </summary>
        private void Initialize()
        {
            foreach (IECInstance instance in ComponentList)
            {
                if (instance == null)
                {
                    continue;
                }

                if (_baseClassName.Length > 0)
                {
                    //specific baseClass is specified, perform all checks only on the classes that inherit from the specified baseclass.
                    if (SchemaUtilities.IsComponentOfType(instance, _baseClassName) == false)
                    {
                        continue;
                    }
                }
                else
                {
                    //no base class is specified, proceed with performing the default checks.
                    if (!SchemaUtilities.IsPipingComponent(instance) && !SchemaUtilities.IsNozzle(instance) && (!CheckTrays || !SchemaUtilities.IsTrayComponent(instance)))
                    {
                        continue;
                    }
                }

                // Tap connections are not entries of their own; their ports are attached further
                // down to the parent component and stored under the parent's InstanceId.
                if (SchemaUtilities.IsComponentOfType(instance, "TAP_CONNECTION"))
                {
                    continue;
                }

                //first port is validated against M00 of tranformation matrix.
                //these properties are required for all ports.
                // If this is null, then no port under this component are created.
                IECPropertyValue pvxxx = instance.GetPropertyValue("TRANSFORMATION_MATRIX.M00");
                // Any non-empty PDX_STATE other than PDX_CONVERTED marks the component invalid; a
                // null or empty state passes on to the matrix check.
                IECPropertyValue pvState = instance.GetPropertyValue("PDX_STATE");
                if (pvState != null && (pvState.IsNull == false) && string.IsNullOrEmpty(pvState.StringValue) == false && pvState.StringValue != "PDX_CONVERTED")
                {
                    //a cloned piping component that has not been deep-cloned or 
                    //deep-cloned but has never been in a PDX session
                    PortData pData = new PortData(instance, null);
                    // The PortData with a null port only carries the component into the report; it
                    // is never stored in PortDataList.
                    ConnectivityReportEntry reportEntry = new ConnectivityReportEntry(pData, null,
                        null, ConnectivityErrorCodes.InvalidComponent);
                    ConnectivityReport.Add(reportEntry);
                    continue;
                }
                else if (pvxxx == null || pvxxx.IsNull)
                {
                    //this would generally never happen as the M00 is always saved.
                    PortData pData = new PortData(instance, null);
                    // A missing or null M00 is reported with the same InvalidComponent code, and
                    // the component is skipped.
                    ConnectivityReportEntry reportEntry = new ConnectivityReportEntry(pData, null,
                        null, ConnectivityErrorCodes.InvalidComponent);
                    ConnectivityReport.Add(reportEntry);
                    continue;
                }

                ArrayList portList = GetPorts(instance);
                // A component without ports is skipped before any ComponentData is made, so it
                // never appears in ComponentDataList.
                if (portList.Count == 0)
                {
                    //no ports to get physically close.
                    continue;
                }
                for (int i = 0; i < portList.Count; i++)
                {
                    IECInstance port = portList[i] as IECInstance;
                    if (port == null)
                    {
                        continue;
                    }
                    PortData pData = new PortData(instance, port);
                    // A duplicate port id keeps the first PortData, so a port listed under two
                    // components stays attached to the first one met.
                    if (!PortDataList.ContainsKey(port.InstanceId))
                    {
                        PortDataList.Add(port.InstanceId, pData);
                    }
                }
                //get the tap connection list
                ECInstanceList tapConnectionList = GetTapConnectionForComponent(instance);

                // The tap connections come from a design-file query made for every accepted
                // component, with or without taps, and each returned instance is type-checked
                // again before use.
                for (int i = 0; i < tapConnectionList.Count; i++)
                {
                    IECInstance tapConnection = tapConnectionList[i];
                    if (SchemaUtilities.IsComponentOfType(tapConnection, "TAP_CONNECTION"))
                    {
                        ArrayList tapConnectionPorts = GetPorts(tapConnection);
                        for (int j = 0; j < tapConnectionPorts.Count; j++)
                        {
                            IECInstance port = tapConnectionPorts[j] as IECInstance;
                            // Appending the tap port to the parent's list puts it in
                            // ComponentData.Ports, so the network walks treat it as one more port
                            // of the parent.
                            portList.Add(port);
                            PortData pData1 = new PortData(instance, port);

                            if (port.IsReadOnly == false)
                            {
                                // A writable tap port gets its position in the combined list as
                                // PORT_SEQUENCE_NUMBER: a two-port pipe with one tap port numbers
                                // that port 3, which keeps it out of the sequence-number-2-or-less
                                // pass of GetOpenEndedPort. No SaveModifiedInstance call follows.
                                IECPropertyValue P_SEQ_NUMBER = port["PORT_SEQUENCE_NUMBER"];
                                P_SEQ_NUMBER.IntValue = portList.Count;
                            }
                            // TapConnection is what makes ValidateViaPhyicalApproximation report
                            // OpenTap instead of OpenEnd for this port.
                            pData1.TapConnection = tapConnection;
                            if (!PortDataList.ContainsKey(port.InstanceId))
                            {
                                PortDataList.Add(port.InstanceId, pData1);
                            }
                        }
                    }

                }


                ComponentData compData = new ComponentData(instance, portList);
                // Only the first component with a given InstanceId is stored.
                if (!ComponentDataList.ContainsKey(instance.InstanceId))
                {
                    ComponentDataList.Add(instance.InstanceId, compData);
                }
            }

            // Records use of the connectivity check through OPMCommon.FeaturesID once per checker
            // constructed.
            OPMCommon.FeaturesID.MarkFeature(OPMCommon.FeaturesID.OPM_PLM_CONN_CHECK);
        }

        /// <summary>
        ///  Get the total number of open tpa ports.
        /// </summary>
        /// <returns></returns>
        public int GetOpenEndedTapPortsCount()
        {
            // Runs Execute on first use and counts OpenTap entries across the whole report, i.e.
            // tap ports with neither a joint nor a port within the scan range. The foundErrors
            // result of that run is not passed back.
            if (this.ConnectivityCheckerExecuted == false)
            {
                bool foundErrors = true;
                Execute(true,ref foundErrors);
            }

            int count = 0;
            for (int i = 0; i < this.ConnectivityReport.Count; i++)
            {
                ConnectivityReportEntry reportEntry = this.ConnectivityReport[i] as ConnectivityReportEntry;
                if (reportEntry.ErrorCode == ConnectivityErrorCodes.OpenTap)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// From all the ports get which ones are joined with others
        /// </summary>
        /// <param name="port1"></param>
        /// <returns></returns>
        private IECInstance GetOtherPortViaJoint(IECInstance port1, ref IECInstance theJoint)
        {
            // Two passes over PortHasJointsList: the first takes the joint of the first
            // PORT_HAS_JOINT entry whose Source is port1, the second takes the first other port
            // targeting that same joint. Outcomes: no joint (both null), a joint with no second
            // port (theJoint set, null returned, which the caller reports as a continuation), or
            // the partner port.
            IECInstance port2 = null;
            theJoint = null;
            foreach (IECInstance instance in PortHasJointsList)
            {
                IECRelationshipInstance relInst = instance as IECRelationshipInstance;
                if (relInst.ClassDefinition.Name != "PORT_HAS_JOINT")
                {
                    continue;
                }

                if (relInst.Source.InstanceId == port1.InstanceId)
                {
                    theJoint = relInst.Target;
                    break;
                }
            }

            if (theJoint == null)
            {
                return null;
            }


            foreach (IECInstance instance in PortHasJointsList)
            {
                IECRelationshipInstance relInst = instance as IECRelationshipInstance;
                if (relInst.ClassDefinition.Name != "PORT_HAS_JOINT")
                {
                    continue;
                }

                // Skipping port1's own relationships keeps it from being returned as its own
                // partner.
                if (relInst.Source.InstanceId == port1.InstanceId)
                {
                    continue;
                }

                if (relInst.Target.InstanceId == theJoint.InstanceId)
                {
                    port2 = relInst.Source;
                    break;
                }
            }
            return port2;
        }

        /// <summary>
        /// Looks for another port of the same component within OPM_CONNECTIVITY_TOLERANCE (0.05
        /// when unset) of port1; no joint is passed, so no seal length widens the tolerance.
        /// Returns the first such port in Hashtable order, or null.
        /// </summary>
        private PortData GetOtherSameLocationPort(PortData port1)
        {
            IEnumerator iter = PortDataList.Values.GetEnumerator();
            PortData port = null;
            while (iter.MoveNext())
            {
                PortData port2 = iter.Current as PortData;
                if (port1.Port.InstanceId == port2.Port.InstanceId)
                {
                    continue;
                }

                if (port1.Component.InstanceId != port2.Component.InstanceId)
                {
                    continue;
                }

                if (ArePhysicallyClose(port1, port2, null, string.Empty))
                {
                    port = port2;
                    break;
                }
            }
            return port;
        }


        /// <summary>
        /// Measures the angle between the two port direction vectors in degrees and returns 1 when
        /// the ports face each other (about 180), 0 when they point the same way (about 0), and -1
        /// otherwise. With tolerance 0.05, (1,0,0) and (-1,0,0) give a dot product of -1, an angle
        /// of 180 and result 1; (1,0,0) and (0,1,0) give 90 and -1.
        /// </summary>
        public int AreComponentsAligned(PortData port1, PortData port2)
        {
            double[] directionVector1 = port1.DirectionVector;
            double[] directionVector2 = port2.DirectionVector;

            double dotProduct = (directionVector1[0] * directionVector2[0])
                + (directionVector1[1] * directionVector2[1])
                + (directionVector1[2] * directionVector2[2]);


            double magnitude1 = Math.Sqrt(Math.Pow(directionVector1[0], 2) + Math.Pow(directionVector1[1], 2) + Math.Pow(directionVector1[2], 2));
            double magnitude2 = Math.Sqrt(Math.Pow(directionVector2[0], 2) + Math.Pow(directionVector2[1], 2) + Math.Pow(directionVector2[2], 2));

            // Rounding can push the cosine slightly past plus or minus one, where Math.Acos
            // returns NaN; clamping keeps parallel vectors at exactly 0 or 180 degrees. A
            // zero-length vector still produces NaN, which fails both tolerance tests and ends as
            // -1.
            double product = dotProduct / (magnitude1 * magnitude2);
            if (product >= 1)
            {
                product = 1;
            }
            else if (product <= -1)
            {
                product = -1;
            }

            double angle = Math.Acos(product) * 180 / Math.PI;


            string tolerance = WorkspaceUtilities.GetConfigVar("OPM_ALIGNMENT_TOLERANCE");
            if (tolerance == "")
            {
                tolerance = WorkspaceUtilities.GetConfigVar("OPM_CONNECTIVITY_TOLERANCE");
            }
            if (tolerance == "")
            {
                tolerance = "0.05";
            }

            if (Math.Abs(angle - 180) <= Convert.ToDouble(tolerance, System.Globalization.NumberFormatInfo.InvariantInfo))
            {
                return 1;
            }
            if (Math.Abs(angle) <= Convert.ToDouble(tolerance, System.Globalization.NumberFormatInfo.InvariantInfo))
            {
                return 0;
            }
            else
            {
                return -1;

            }
        }

        /// <summary>
        /// Check of one component has already ported another component.
        /// </summary>
        /// <param name="component1"></param>
        /// <param name="component2"></param>
        /// <returns></returns>
        private bool IsComponentAleardyConnectedToOtherComponent(IECInstance component1, IECInstance component2)
        {

            // Scans component2's ports for a ConnectedPort that belongs to component1, so
            // GetPhysicallyClosePort does not pair two already-joined components again through
            // another port. component2 must be present in ComponentDataList.
            ComponentData compData = this.ComponentDataList[component2.InstanceId] as ComponentData;
            for (int i = 0; i < compData.Ports.Count; i++)
            {
                IECInstance port = compData.Ports[i] as IECInstance;

                PortData pData = this.PortDataList[port.InstanceId] as PortData;

                if ((pData.ConnectedPort != null) && (pData.ConnectedPort.Component.InstanceId == component1.InstanceId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// find the port that is closest to this port as along with a flag to search for ports that are equi-distant from the center point.
        /// If the flag is on, the port with the closest match is retured as a valid port.
        /// </summary>
        /// <param name="port1"></param>
        /// <param name="searchInRange"></param>
        /// <returns></returns>
        private IECInstance GetPhysicallyClosePort(PortData port1, bool searchInRange)
        {
            // Returns the first other port in Hashtable order that is within range, sits on
            // another component, is not yet Processed, belongs to a component not already
            // connected to port1's component, and passes JointValidation.ValidateComponents
            // without a dialog. Candidates are not ranked by distance, and null means none
            // qualified.
            IEnumerator iter = PortDataList.Values.GetEnumerator();
            IECInstance tempPort = null;
            string scanRange = "";
            // Without searchInRange the tolerance string stays empty and ArePhysicallyClose falls
            // back to OPM_CONNECTIVITY_TOLERANCE. With it, the range grows with the port size:
            // NOMINAL_DIAMETER, else NOMINAL_HEIGHT, else 1.0, times OPM_OPENEND_SEARCH_FACTOR or
            // times 0.5 when unset, so a size-6 port with no factor is searched within 3.
            if (searchInRange)
            {
                scanRange = WorkspaceUtilities.GetConfigVar("OPM_OPENEND_SEARCH_FACTOR");
                double nominalDiameter = 1.0;
                IECPropertyValue nominalDiameterPropVal = port1.Port.FindPropertyValue("NOMINAL_DIAMETER", false, false, false);
                if (nominalDiameterPropVal == null)
                {
                    //this might be a rectangular duct, look for the nominal height
                    nominalDiameterPropVal = port1.Port.FindPropertyValue("NOMINAL_HEIGHT", false, false, false);
                }

                if (nominalDiameterPropVal != null)
                {
                    nominalDiameter = nominalDiameterPropVal.DoubleValue;
                }

                if (scanRange != "")
                {
                    double calculatedScan = nominalDiameter * Convert.ToDouble(scanRange, System.Globalization.NumberFormatInfo.InvariantInfo);
                    scanRange = calculatedScan.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    scanRange = (nominalDiameter * 0.5).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                }
            }


            //find out if there is a port at the same location as this port. We do not want to report this
            //as  a potential location for a port to be connected.
            PortData portAtSameLocation = GetOtherSameLocationPort(port1);

            while (iter.MoveNext())
            {
                PortData port2 = iter.Current as PortData;

                //same port no need to match me.
                if (port1.Port.InstanceId == port2.Port.InstanceId)
                {
                    continue;
                }

                //same component no need to match.
                if (port1.Component.InstanceId == port2.Component.InstanceId)
                {
                    continue;
                }
                if (portAtSameLocation != null)
                {
                    //same location and on the same component, we wont consider this option as one as the port that must be ported.
                    if (portAtSameLocation.Component.InstanceId == port2.Component.InstanceId)
                    {
                        continue;
                    }
                }

                // Processed ports are those already paired through a joint or already handled by
                // ValidateViaPhyicalApproximation, so each proximity match is reported once.
                if (port2.Processed == true)
                {
                    continue;
                }

                //the comp data to whcih port does not belong to, is aleardy connected to the comp to which this comp belongs to.
                if (this.IsComponentAleardyConnectedToOtherComponent(port1.Component, port2.Component))
                {
                    continue;
                }

                if (ArePhysicallyClose(port1, port2, null, scanRange))
                {
                    // A nearby port that JointValidation rejects is passed over and the search
                    // continues with the next candidate.
                    if (JointValidation.ValidateComponents(port1.Component, port1.Port, port2.Component, port2.Port, JointValidation.WarningDialogOptions.NeverShow, false))
                    {
                        tempPort = port2.Port;
                        break;
                    }
                }
            }

            return tempPort;
        }

        /// <summary>
        /// Get the scan range that is used to smart connect the ports.
        /// The tolerance also includes the length of the seal on the port.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public double GetScanRangeAtPort(PortData port)
        {

            // Returns the same open-end scan range GetPhysicallyClosePort builds, as a number:
            // port size (NOMINAL_DIAMETER, else NOMINAL_HEIGHT, else 1.0) times
            // OPM_OPENEND_SEARCH_FACTOR, or times 0.5 when unset. An exception while reading a
            // size property is swallowed and the next fallback is used.
            double scanRange = 0.5;
            double nominalDiameter = 1.0;
            try
            {
                nominalDiameter = port.Port["NOMINAL_DIAMETER"].DoubleValue;
            }
            catch
            {
                try
                {
                    nominalDiameter = port.Port["NOMINAL_HEIGHT"].DoubleValue;
                }
                catch
                {
                }
            }
            string searchFactor = WorkspaceUtilities.GetConfigVar("OPM_OPENEND_SEARCH_FACTOR");
            if (searchFactor != "")
            {
                // A factor of 2 with NOMINAL_DIAMETER 4 gives 8; a non-numeric factor throws
                // FormatException.
                scanRange = nominalDiameter * Convert.ToDouble(searchFactor, System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            else
            {
                scanRange = nominalDiameter * 0.5;
            }


            return scanRange;

        }

        /// <summary>
        /// Return length of the gasket in units
        /// </summary>
        /// <param name="Joint"></param>
        /// <returns></returns>
        private double GetSealLength(IECInstance Joint, ref bool SealFound)
        {
            // Takes the first JOINT_HAS_SEAL relationship whose Source is the joint and returns
            // the seal's LENGTH; SealFound turns true only when both the seal and its LENGTH
            // exist. A null joint, an empty fastener list, no seal or a seal without LENGTH give 0
            // and false.
            double sealLength = 0.0;
            SealFound = false;
            if (Joint == null)
            {
                return sealLength;
            }

            if (this.JointHasFastenersList.Count == 0)
            {
                return sealLength;
            }
            IECInstance seal = null;
            foreach (IECInstance instance in JointHasFastenersList)
            {
                IECRelationshipInstance relInst = instance as IECRelationshipInstance;
                if (relInst.ClassDefinition.Name != "JOINT_HAS_SEAL")
                {
                    continue;
                }

                if (relInst.Source.InstanceId == Joint.InstanceId)
                {
                    seal = relInst.Target;
                    break;
                }
            }

            if (seal == null)
            {
                return sealLength;
            }

            IECPropertyValue pvLength = seal.GetPropertyValue("LENGTH");
            if (pvLength == null)
            {
                return sealLength;
            }

            SealFound = true;

            return pvLength.DoubleValue;
        }

        /// <summary>
        /// Returns the fastener, seal or weld, whatever the joint is connect to
        /// </summary>
        /// <param name="Joint"></param>
        /// <returns></returns>
        private ArrayList GetFastenersAndSeals(IECInstance Joint)
        {
            // Gathers every seal and fastener target linked to the joint, in list order, ignoring
            // other relationship classes; VerifyFasteners compares its count with the mandatory
            // list, and report entries carry it.
            ArrayList fastenerList = new ArrayList();
            if (Joint == null)
            {
                return fastenerList;
            }

            if (this.JointHasFastenersList.Count == 0)
            {
                return fastenerList;
            }

            foreach (IECInstance instance in JointHasFastenersList)
            {
                IECRelationshipInstance relInst = instance as IECRelationshipInstance;
                if ((relInst.ClassDefinition.Name != "JOINT_HAS_SEAL") && (relInst.ClassDefinition.Name != "JOINT_HAS_FASTENER"))
                {
                    continue;
                }

                if (relInst.Source.InstanceId == Joint.InstanceId)
                {
                    fastenerList.Add(relInst.Target);
                }
            }
            return fastenerList;
        }

        /// <summary>
        /// Returns the 3D point as measured on world
        /// </summary>
        /// <param name="ecInstance"></param>
        /// <param name="pointName"></param>
        /// <returns></returns>
        public double[] GetPoint(IECInstance ecInstance, string pointName)
        {
            // Converts a named local point to world coordinates: pointName_X, _Y and _Z are scaled
            // by GetUORPerSubForCurrentDgn and multiplied by the row-major 3x4
            // TRANSFORMATION_MATRIX, with M03, M07 and M11 added unscaled as translation. With
            // scale 1, identity rotation and M03 = 10, local (1,2,3) becomes (11,2,3). A null
            // instance returns the origin.
            double[] localPoint = new double[3];
            double[] geomPoint = new double[3];
            if (ecInstance == null)
            {
                return localPoint;
            }

            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            double uor_per_sub = dgnUtilities.GetUORPerSubForCurrentDgn();

            localPoint[0] = ecInstance[pointName + "_X"].DoubleValue * uor_per_sub;
            localPoint[1] = ecInstance[pointName + "_Y"].DoubleValue * uor_per_sub;
            localPoint[2] = ecInstance[pointName + "_Z"].DoubleValue * uor_per_sub;
            try
            {
                geomPoint[0] = ((ecInstance["TRANSFORMATION_MATRIX.M00"].DoubleValue
                    * localPoint[0])
                + (ecInstance["TRANSFORMATION_MATRIX.M01"].DoubleValue * localPoint[1])
                + (ecInstance["TRANSFORMATION_MATRIX.M02"].DoubleValue * localPoint[2])
                + ecInstance["TRANSFORMATION_MATRIX.M03"].DoubleValue);
                geomPoint[1] = ((ecInstance["TRANSFORMATION_MATRIX.M04"].DoubleValue
                    * localPoint[0])
                + (ecInstance["TRANSFORMATION_MATRIX.M05"].DoubleValue * localPoint[1])
                + (ecInstance["TRANSFORMATION_MATRIX.M06"].DoubleValue * localPoint[2])
                + ecInstance["TRANSFORMATION_MATRIX.M07"].DoubleValue);
                geomPoint[2] = ((ecInstance["TRANSFORMATION_MATRIX.M08"].DoubleValue
                    * localPoint[0])
                + (ecInstance["TRANSFORMATION_MATRIX.M09"].DoubleValue * localPoint[1])
                + (ecInstance["TRANSFORMATION_MATRIX.M10"].DoubleValue * localPoint[2])
                + ecInstance["TRANSFORMATION_MATRIX.M11"].DoubleValue);
            }
            catch (Exception ex)
            {
                // An exception in the matrix step is swallowed, leaving coordinates not yet
                // computed at zero, so a partly defined matrix gives a partial point instead of an
                // error.
                string message = ex.Message;
            }
            return geomPoint;
        }

        /// <summary>
        /// Fastners can exist between a joint and can either be a seal or a weld.
        /// If the seal/weld is end port to port, the port location will match that of the seal location.
        /// This may not be true if the seal/weld exists in the middle of the unseated piping components.
        /// This function validates the location of the fasteners and the port between the two components by
        /// comparing the locations with the ports. Note if the location of the fasteneris in the middle of the joint.
        /// it will return false.
        /// </summary>
        /// <param name="fastenersAndSeals"></param>
        /// <param name="port1"></param>
        /// <param name="port2"></param>
        /// <returns></returns>
        private bool ValidateFastenersAndSealsLocation(ArrayList fastenersAndSeals, PortData port1, PortData port2)
        {
            // Each fastener or seal having both P1_X and P2_X must have both points near one of
            // the two port locations under the default connectivity tolerance; a single stray
            // point fails the whole joint. Items without those properties are not checked, and an
            // empty list passes.
            for (int i = 0; i < fastenersAndSeals.Count; i++)
            {
                IECInstance fastenerOrSeal = fastenersAndSeals[i] as IECInstance;
                //welds do not have locations. Only validate if the points are valid and exist.
                if (fastenerOrSeal.GetPropertyValue("P1_X") != null && fastenerOrSeal.GetPropertyValue("P2_X") != null)
                {
                    double[] Point1 = GetPoint(fastenerOrSeal, "P1");
                    double[] Point2 = GetPoint(fastenerOrSeal, "P2");
                    if (!ArePhysicallyClose(Point1, port1.LocationPoint) && !ArePhysicallyClose(Point1, port2.LocationPoint))
                    {
                        return false;
                    }
                    if (!ArePhysicallyClose(Point2, port1.LocationPoint) && !ArePhysicallyClose(Point2, port2.LocationPoint))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overload with default tolerance
        /// </summary>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <returns></returns>
        public bool ArePhysicallyClose(double[] P1, double[] P2)
        {
            // Uses OPM_CONNECTIVITY_TOLERANCE, falling back to 0.05.
            return ArePhysicallyClose(P1, P2, "OPM_CONNECTIVITY_TOLERANCE", 0.05);
        }

        public bool ArePhysicallyClose(double[] P1, double[] P2, string toleranceConfigVar, double defaultTolerance)
        {
            // An empty config value selects the supplied default; a non-numeric value throws
            // FormatException.
            string tolerance = WorkspaceUtilities.GetConfigVar(toleranceConfigVar);
            if (tolerance == "")
            {
                return ArePhysicallyClose(P1, P2, defaultTolerance);
            }
            else
            {
                return ArePhysicallyClose(P1, P2,
                    Convert.ToDouble(tolerance, System.Globalization.NumberFormatInfo.InvariantInfo));
            }
        }

        /// <summary>
        /// The straight-line distance is divided by GetUORPerSubForCurrentDgn before the inclusive
        /// comparison: with 10000 per unit, points 300 apart measure 0.03 and pass a 0.05
        /// tolerance.
        /// </summary>
        public bool ArePhysicallyClose(double[] P1, double[] P2, double tolerance)
        {
            // Distance in database units measured between the two ports
            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            double uor_per_sub = dgnUtilities.GetUORPerSubForCurrentDgn();

            double distanceBetweenPortsInDBU = Math.Sqrt(Math.Pow(P1[0] - P2[0], 2) + Math.Pow(P1[1] - P2[1], 2) + Math.Pow(P1[2] - P2[2], 2));

            distanceBetweenPortsInDBU = distanceBetweenPortsInDBU / uor_per_sub;

            if (distanceBetweenPortsInDBU <= tolerance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validate if two ports are physically close together
        /// </summary>
        /// <param name="Port1"></param>
        /// <param name="Port2"></param>
        /// <returns></returns>
        private bool ArePhysicallyClose(PortData Port1, PortData Port2, IECInstance Joint, string tol)
        {
            // Distance in database units measured between the two ports
            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            // Like the point overload, but the tolerance is tol when given, else
            // OPM_CONNECTIVITY_TOLERANCE, else 0.05, plus the length of the joint's seal: with
            // 0.05 and a seal of length 0.125, ports up to 0.175 apart count as close.
            double uor_per_sub = dgnUtilities.GetUORPerSubForCurrentDgn();

            double distanceBetweenPortsInDBU = Math.Sqrt(Math.Pow(Port1.LocationPoint[0] - Port2.LocationPoint[0], 2) + Math.Pow(Port1.LocationPoint[1] - Port2.LocationPoint[1], 2) + Math.Pow(Port1.LocationPoint[2] - Port2.LocationPoint[2], 2));

            distanceBetweenPortsInDBU = distanceBetweenPortsInDBU / uor_per_sub;


            string tolerance = "";
            if (tol == "")
            {
                tolerance = WorkspaceUtilities.GetConfigVar("OPM_CONNECTIVITY_TOLERANCE");
            }
            else
            {
                tolerance = tol;
            }
            if (tolerance == "")
            {
                tolerance = "0.05";
            }


            /// get the seal length if present and adjust it in teh tolerance.
            bool sealFound = false;
            double sealLength = GetSealLength(Joint, ref sealFound);
            if (distanceBetweenPortsInDBU <= Convert.ToDouble(tolerance, System.Globalization.NumberFormatInfo.InvariantInfo) + sealLength)
            {
                return true;
            }
            else
            {
                //search in range failed, check if the joint type has in a seal in its joint type listing. 
                //if yes then search again, this time add the length of seal submitted by the specs to be on a safe side.
                if (sealFound == false && Joint != null)
                {
                    // When the distance test fails and the joint has no seal instance, a joint
                    // whose TYPE lists any class deriving from SEAL in
                    // JointValidation.GetFastenerListForJoint counts as close whatever the
                    // distance. The proximity searches pass a null joint, so they never take this
                    // path.
                    string jointType = Joint["TYPE"].StringValue;
                    ArrayList jointSealList = JointValidation.GetFastenerListForJoint(jointType);
                    for (int i = 0; i < jointSealList.Count; i++)
                    {
                        IECClass sealClass = SchemaUtilities.PlantSchema.GetClass(jointSealList[i] as string);
                        if (SchemaUtilities.IsClassOfType(sealClass, "SEAL") == false)
                        {
                            continue;
                        }
                        return true;
                    }
                }

            }

            return false;

        }



        #endregion


        #region Public Functions

        /// <summary>
        /// Start doing connectivity check. This populates the information that is useful during 
        /// creation of spools and isometrics.
        /// </summary>
        public ArrayList Execute(bool checkForContinuation, ref bool foundErrors)
        {
            // With no accepted components the report returns at once, foundErrors is untouched and
            // ConnectivityCheckerExecuted stays false. Exceptions from either check reach the
            // caller after the finally block closes the dialog.
            try
            {
                if (this.ComponentDataList.Count == 0)
                {
                    return this.ConnectivityReport;
                }

                string info = string.Format(LocalizableStrings.CheckingConnectivity, this.ComponentDataList.Count.ToString());

                // Joints are checked before proximity because that pass sets Processed and
                // ConnectedPort on every jointed port, leaving only ports without a joint partner
                // for the proximity pass.
                ShowWaitDailog(info + " " + LocalizableStrings.ValidatingJoint);


                //validate joints first and get a report on ports that are not connected via joints.

                bool joints = CheckConnectivityForJoints(checkForContinuation);

                ShowWaitDailog(info + " " + LocalizableStrings.ValidatingPhisicalConn);


                // if all the ports that have joints are validated and calculated, report on the ports the open ended ones
                //for the ports that are not connected.
                bool phyConnValidation = this.ValidateViaPhyicalApproximation();


                //generate the final report

                this.FoundErrorInConnectivity = foundErrors = !joints || !phyConnValidation;
                // Only real failures reach foundErrors: open ends, open taps, continuations,
                // OpenEndInVicinity and the InvalidComponent entries from Initialize leave both
                // results true, so a model whose only issue is one open end reports no errors.
                this.ConnectivityCheckerExecuted = true;
            }
            finally
            {
                CloseWaitDailog();
            }

            return this.ConnectivityReport;
        }

        /// <summary>
        /// Get all port data that is available. Then return the 
        /// first open ended port from the list which has not been
        /// added to the resultList.
        /// </summary>
        /// <returns></returns>
        private PortData GetOpenEndedPort()
        {
            // Picks the port that starts the next walk in three passes: an unused pipeline start
            // point, then an unused port with no ConnectedPort and a PORT_SEQUENCE_NUMBER of 2 or
            // less, then any unused port. NewNetwork is set only by the first two passes; null
            // means every port has been added.
            PortData port = GetPipelineStartPoint();
            if (port != null && !port.AddedToNetwork)
            {
                port.NewNetwork = true;
                return port;
            }
            port = null;
            IEnumerator propDataEnum = PortDataList.Keys.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                port = PortDataList[propDataEnum.Current] as PortData;
                /// Port is added into network list, ignore here.
                /// 
                if (port.AddedToNetwork)
                {
                    port = null;
                    continue;
                }

                // The sequence-number limit prefers unconnected ports numbered 1 or 2 over
                // higher-numbered ones such as renumbered tap ports.
                if ((port.ConnectedPort == null) &&
                    (port.Port["PORT_SEQUENCE_NUMBER"].IntValue <= 2))
                {
                    port.NewNetwork = true;
                    break;
                }

                port = null;
            }
            if (port == null)
            {
                // The key enumerator restarts over all ports to catch unused ones that are
                // connected or numbered above 2.
                propDataEnum.Reset();
                while (propDataEnum.MoveNext())
                {
                    port = PortDataList[propDataEnum.Current] as PortData;

                    /// Port is aleady added into network list, 
                    /// don't include it.
                    /// 
                    if (!port.AddedToNetwork)
                    {
                        return port;
                    }

                    port = null;
                }
            }

            return port;
        }

        /// <summary>
        /// For every port, reads the PIPELINE_START_POINT notes attached to its component through
        /// PIPING_COMPONENT_HAS_NOTE and marks the port whose PORT_SEQUENCE_NUMBER equals a note's
        /// PORT_ID. Marked ports get NewNetwork and Processed and go into _PipelineStartPoints,
        /// which is rebuilt on every call.
        /// </summary>
        private void FindPipelineStartPoints()
        {
            _PipelineStartPoints.Clear();
            IEnumerator propDataEnum = PortDataList.Keys.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                bool pipelineStartPoint = false;
                PortData port = PortDataList[propDataEnum.Current] as PortData;
                // The schema lookups and the related-instance query run inside the loop, so every
                // port costs one design-file query, repeated for each port of the same component.
                DgnUtilities dgnUtilities = DgnUtilities.GetInstance();

                IECRelationshipClass piping_component_has_note =
                    SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT_HAS_NOTE") as IECRelationshipClass;
                IECClass pipeline_start_point =
                    SchemaUtilities.PlantSchema.GetClass("PIPELINE_START_POINT");

                ECInstanceList relatedInstances = dgnUtilities.GetRelatedInstances(
                    port.Component, piping_component_has_note, pipeline_start_point,
                    dgnUtilities.GetDGNConnection());

                IECPropertyValue portSeqNumber = port.Port.FindPropertyValue(
                    "PORT_SEQUENCE_NUMBER", false, false, false);
                for (int i = 0; i < relatedInstances.Count; i++)
                {
                    IECInstance instance = relatedInstances[i];
                    if (instance.ClassDefinition.Name != pipeline_start_point.Name)
                    {
                        continue;
                    }
                    IECPropertyValue portSeqID = instance.FindPropertyValue("PORT_ID", false, false, false);
                    // A missing, null or zero PORT_ID is set to 1 on the note, so a note without a
                    // port number marks the component's first port: PORT_ID 0 becomes 1 and
                    // matches sequence number 1.
                    if (portSeqID == null || portSeqID.IsNull || portSeqID.IntValue == 0)
                    {
                        if (portSeqID == null)
                        {
                            portSeqID = instance.FindPropertyValue("PORT_ID", true, false, false);
                        }
                        portSeqID.IntValue = 1;
                    }
                    if (portSeqID.IntValue == portSeqNumber.IntValue)
                    {
                        pipelineStartPoint = true;
                        break;
                    }

                }

                if (pipelineStartPoint)
                {
                    // Processed stops the builders from stepping into a start point from its
                    // neighbour, and NewNetwork makes the network count rise when the start point
                    // is reached.
                    port.NewNetwork = true;
                    port.Processed = true;
                    _PipelineStartPoints.Add(port);
                }	
            }
        }

        /// <summary>
        /// Returns the first start point, in discovery order, not yet AddedToNetwork, or null.
        /// </summary>
        private PortData GetPipelineStartPoint()
        {
            if(_PipelineStartPoints.Count == 0)
            {
                return null;
            }
            PortData port = null;
            foreach(PortData portData in _PipelineStartPoints)
            {
                if(!portData.AddedToNetwork)
                {
                    port =  portData;
                    break;
                }
            }
            return port;
        }

        /// <summary>
        /// If all the ports are added within the component, return true.
        /// </summary>
        /// <param name="compData"></param>
        /// <returns></returns>
        private bool IsComponentProcessed(ComponentData compData)
        {
            // A missing ComponentData counts as done; otherwise true only when every port, tap
            // ports included, is AddedToNetwork.
            if (compData == null)
            {
                return true;
            }
            for (int i = 0; i < compData.Ports.Count; i++)
            {
                IECInstance port = compData.Ports[i] as IECInstance;
                PortData portData = PortDataList[port.InstanceId] as PortData;

                if (!portData.AddedToNetwork)
                    return false;
            }

            return true;
        }

        public ECInstanceList GetTapConnectionForComponent(IECInstance component)
        {
            // Queries the design file for TAP_CONNECTION instances related to the component
            // through PIPING_COMPONENT_HAS_TAP_CONNECTION.
            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            IECRelationshipClass piping_component_has_tap_connection = SchemaUtilities.PlantSchema.GetClass(
                "PIPING_COMPONENT_HAS_TAP_CONNECTION") as IECRelationshipClass;
            IECClass tap_connection = SchemaUtilities.PlantSchema.GetClass("TAP_CONNECTION");
            ECInstanceList instanceList = dgnUtilities.GetRelatedInstances(component,
                                piping_component_has_tap_connection,
                                tap_connection,
                                DgnUtilities.GetInstance().GetDGNConnection());
            return instanceList;
        }

        /// <summary>
        /// For the port selected, find out the other port that has not been added to the result
        /// list in the same component. When found return it.
        /// </summary>
        /// <param name="portData"></param>
        /// <returns></returns>
        private PortData GetOtherPort(PortData portData)
        {
            // Pushes every other unused port of the component onto BranchStack, then pops the last
            // one pushed: a three-port component entered at its first port returns the third port,
            // and the second waits for GetBranchingPortFromProcessedComponents. When nothing is
            // pushed, the pop may return a port left by an earlier call, or null on an empty
            // stack.
            PortData otherPortData = null;
            ComponentData compData = ComponentDataList[portData.Component.InstanceId] as ComponentData;

            for (int i = 0; i < compData.Ports.Count; i++)
            {
                IECInstance testPort = compData.Ports[i] as IECInstance;
                PortData testPortData = PortDataList[testPort.InstanceId] as PortData;

                /// This port is already added to the list, but not same to port here
                /// 
                if (testPortData.AddedToNetwork || testPortData.Port.InstanceId == portData.Port.InstanceId)
                {
                    //already added or is this port, ignore.
                    continue;
                }
                BranchStack.Push(testPortData);
            }

            if (BranchStack.Count > 0)
            {
                otherPortData = BranchStack.Pop() as PortData;
            }
            return otherPortData;
        }

        private PortData GetBranchingPortFromProcessedComponents()
        {
            // Pops until it finds a port not yet added, discarding stale entries; null means the
            // stack ran empty.
            if (BranchStack.Count == 0)
            {
                return null;
            }
            PortData otherPortData = BranchStack.Pop() as PortData;

            while (otherPortData.AddedToNetwork)
            {
                //element is already added into the network, remove it and find another one from the stack.
                otherPortData = null;
                if (BranchStack.Count == 0)
                {
                    break;
                }
                otherPortData = BranchStack.Pop() as PortData;
            }


            return otherPortData;
        }

        /// <summary>
        /// This fucntion returns a component data for all the ports that are connected to it.
        /// This component data does not include ports that are part of the component data passed in.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public ECInstanceList GetConnectedComponents(IECInstance component)
        {
            // Collects the component at the far end of each connected port; a component joined
            // through two ports appears twice. Only pairs joined in CheckConnectivityForJoints
            // have a ConnectedPort here, and the component must be in ComponentDataList.
            ECInstanceList connectedComponents = new ECInstanceList();
            if (component == null)
            {
                return connectedComponents;
            }
            ComponentData componentData = this.ComponentDataList[component.InstanceId] as ComponentData;
            for (int i = 0; i < componentData.Ports.Count; i++)
            {
                IECInstance port = componentData.Ports[i] as IECInstance;
                PortData portData = PortDataList[port.InstanceId] as PortData;
                if (portData.ConnectedPort == null)
                {
                    continue;
                }
                connectedComponents.Add(portData.ConnectedPort.Component);
            }

            return connectedComponents;
        }

        private void MarkAllPortsAsNotAdded()
        {
            // Clears AddedToNetwork on every port so a builder can run again on the same checker;
            // DoEvents keeps the host window responsive during the loop.
            IEnumerator propDataEnum = PortDataList.Values.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                Application.DoEvents();
                PortData port = propDataEnum.Current as PortData;
                port.AddedToNetwork = false;
            }
        }

        private void MarkAllPortsAsNotProcessed()
        {
            // Clearing Processed also discards the marks Execute left; only the ISO and spool
            // builders call it, because they reuse Processed for their own walk, while
            // CreateNetwork keeps those marks.
            IEnumerator propDataEnum = PortDataList.Values.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                Application.DoEvents();
                PortData port = propDataEnum.Current as PortData;
                port.Processed = false;
            }
        }

        private void MarkAllComponentsAsNotProcessed()
        {
            // ComponentData.Processed records that a component's other ports were expanded by
            // GetNextPortOfSameComponent or GetNextComponentPort; clearing it lets each component
            // be expanded once per build.
            IEnumerator propDataEnum = ComponentDataList.Values.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                Application.DoEvents();
                ComponentData compData = propDataEnum.Current as ComponentData;
                compData.Processed = false;
            }
        }

        /// <summary>
        /// Traverse the ComponentDataList and find open ended ports in it and build
        /// a final List of Ports ( that is used to create network)
        /// </summary>
        /// <returns></returns>
        public ArrayList CreateNetwork(ref bool foundErrors, ref int networkCount)
        {
            // Walks outward from each open end: add the port, hop through GetOtherPort to another
            // port of the same component, add that, cross its ConnectedPort, and repeat until a
            // component has no unused port; then drain BranchStack the same way before choosing
            // the next open end. Pipes A and B joined at a2-b1, started at a1, give [a1, a2, b1,
            // b2] in network 1.
            ArrayList resultList = new ArrayList();
            BranchStack = new Stack();

            try
            {
                if (!this.ConnectivityCheckerExecuted)
                {
                    bool localFoundErrors = true;
                    Execute(true, ref localFoundErrors);
                }

                /// Assign all the Ports that are not assigned into network earlier,
                /// 
                MarkAllPortsAsNotAdded();

                string info = LocalizableStrings.GeneratingNetwork;

                ShowWaitDailog(info + " " + string.Format(LocalizableStrings.ProcessingComps, this.ComponentDataList.Count.ToString()));

                // On errors the empty list returns before networkCount is reset, so the caller's
                // networkCount keeps its incoming value.
                foundErrors = this.FoundErrorInConnectivity;
                if (this.FoundErrorInConnectivity)
                {
                    return resultList;
                }

                networkCount = 0;
                PortData portData = GetOpenEndedPort();
                while (portData != null)
                {
                    // A port from the fallback pass of GetOpenEndedPort raises the count only if
                    // its NewNetwork was set earlier, since this builder never clears that flag.
                    if (portData.NewNetwork)
                    {
                        networkCount++;
                    }
                    portData.NetworkNumber = networkCount;
                    ShowWaitDailog(info + " " + string.Format(LocalizableStrings.NetworksFound
                        , networkCount.ToString()));

                    while (portData != null)
                    {
                        Application.DoEvents();

                        portData.NetworkNumber = networkCount;
                        resultList.Add(portData);
                        portData.AddedToNetwork = true;

                        portData = GetOtherPort(portData);

                        // A null port makes the continue re-test the loop condition and leave the
                        // loop, ending this run.
                        if (portData == null)
                        {
                            continue;
                        }
                        portData.NetworkNumber = networkCount;
                        resultList.Add(portData);
                        portData.AddedToNetwork = true;
                        // Crossing to ConnectedPort moves to the next component; an unconnected
                        // port ends the run at the next loop test.
                        portData = portData.ConnectedPort;
                    }

                    /// Get Port In the same component and process it
                    while (true)
                    {
                        // Each stacked port is a branch of a component already walked; it is added
                        // and the walk follows its ConnectedPort exactly like the main run.
                        portData = GetBranchingPortFromProcessedComponents();

                        if (portData == null)
                        {
                            break;
                        }

                        portData.NetworkNumber = networkCount;
                        resultList.Add(portData);
                        portData.AddedToNetwork = true;

                        portData = portData.ConnectedPort;

                        if (portData == null)
                            continue;


                        /// One more level of depth,  for right extenstion for the left component
                        /// 
                        while (portData != null)
                        {
                            portData.NetworkNumber = networkCount;
                            portData.AddedToNetwork = true;
                            resultList.Add(portData);

                            portData = GetOtherPort(portData);
                            if (portData == null)
                            {
                                continue;
                            }
                            portData.NetworkNumber = networkCount;
                            resultList.Add(portData);
                            portData.AddedToNetwork = true;
                            portData = portData.ConnectedPort;
                        }
                    }

                    portData = GetOpenEndedPort();
                }
            }
            finally
            {
                CloseWaitDailog();
            }

            return resultList;
        }

        public ArrayList CreateNetworkForISO(ref bool foundErrors, ref int networkCount)
        {
            // Builds isometric networks as a depth-first walk: GetOpenEndedPortForISO picks a
            // start, GetNextPortForISO supplies each following port, and a port with NewNetwork
            // set, such as an open end, a pipeline start point or a port beyond an isometric
            // break, begins a new network.
            ArrayList resultList = new ArrayList();
            BranchStack = new Stack();
            NewISOStack = new Stack();

            try
            {
                if (!this.ConnectivityCheckerExecuted)
                {
                    bool localFoundErrors = true;
                    Execute(true, ref localFoundErrors);
                }

                /// Assign all the Ports that are not assigned into network earlier,
                /// 
                MarkAllPortsAsNotAdded();
                // FindPipelineStartPoints runs after these resets so its Processed and NewNetwork
                // marks survive into the walk.
                MarkAllPortsAsNotProcessed();
                MarkAllComponentsAsNotProcessed();

                string info = LocalizableStrings.GeneratingNetwork;

                ShowWaitDailog(info + " " + string.Format(LocalizableStrings.ProcessingComps, this.ComponentDataList.Count.ToString()));

                foundErrors = this.FoundErrorInConnectivity;
                if (this.FoundErrorInConnectivity)
                {
                    return resultList;
                }

                networkCount = 0;
                FindPipelineStartPoints();
                // The loop ends when GetNextPortForISO finds nothing on the same component, across
                // the joint, on either stack, or as a new open end.
                for (PortData portData = GetOpenEndedPortForISO();
                    portData != null; portData = GetNextPortForISO(portData))
                {

                    if(portData.NewNetwork)
                    {
                        networkCount++;
                        ShowWaitDailog(info + " " + string.Format(LocalizableStrings.NetworksFound, networkCount.ToString()));
                    }
                    Application.DoEvents();

                    resultList.Add(portData);
                    portData.NetworkNumber = networkCount;
                    portData.AddedToNetwork = true;
                }
            }
            finally
            {
                CloseWaitDailog();
            }

            return resultList;
        }

        public ArrayList CreateNetworkForSpool(ref bool foundErrors, ref int networkCount)
        {
            // Spool building without rewriting fastener shop/field values.
            return CreateNetworkForSpool(ref foundErrors, ref networkCount, false);
        }

        public ArrayList CreateNetworkForSpool(ref bool foundErrors, ref int networkCount, bool ignoreFasteners)
        {
            // Walks like the ISO builder, but spool breaks come from MarkForNewSpool,
            // one-component spools that fail the size or shop tests are dropped, and only ports
            // whose NOMINAL_DIAMETER exceeds OPM_MIN_SPOOL_ND enter the result.
            ArrayList resultList = new ArrayList();
            BranchStack = new Stack();
            NewSpoolStack = new Stack();

            try
            {
                if (!this.ConnectivityCheckerExecuted)
                {
                    bool localFoundErrors = true;
                    Execute(true, ref localFoundErrors);
                }

                /// Assign all the Ports that are not assigned into network earlier,
                /// 
                MarkAllPortsAsNotAdded();
                MarkAllPortsAsNotProcessed();
                MarkAllComponentsAsNotProcessed();

                // Set before the walk so PortHasShopFasteners, reached through MarkForNewSpool,
                // already runs in the chosen mode; it is not reset afterwards.
                IgnoreFastenersForSpools = ignoreFasteners;

                string info = LocalizableStrings.GeneratingNetwork;

                ShowWaitDailog(info + " " + string.Format(LocalizableStrings.ProcessingComps, this.ComponentDataList.Count.ToString()));

                foundErrors = this.FoundErrorInConnectivity;
                if (this.FoundErrorInConnectivity)
                {
                    return resultList;
                }

                networkCount = 0;
                FindPipelineStartPoints();
                // No increment clause: the body chooses the next port itself, sometimes skipping
                // one after a rejected spool.
                for (PortData portData = GetOpenEndedPortForSpool();
                    portData != null; )
                {

                    if(portData.NewNetwork)
                    {
                        networkCount++;
                        ShowWaitDailog(info + " " + string.Format(LocalizableStrings.NetworksFound, networkCount.ToString()));
                    }


                    Application.DoEvents();

                    portData.NetworkNumber = networkCount;
                    portData.AddedToNetwork = true;
                    // The next port is found before this port is judged, and that step may already
                    // flag neighbours as new spools, so the NewNetwork tests below see those
                    // flags.
                    PortData nextPort = GetNextPortForSpool(portData);

                    if (ignoreFasteners && portData != null && portData.ConnectedPort == null)
                    {
                        // Called only for its side effect: in ignore mode an unconnected port's
                        // fasteners get FIELD written and saved; the return value is dropped.
                        PortHasShopFasteners(portData);
                    }

                    bool isSpoolValid = true;

                    if (portData.NewNetwork)
                    {
                        // A spool start whose next port does not continue the spool (no next port,
                        // an unconnected next port, or a new start on either side) forms a
                        // one-component spool, kept only when the port passes PortHasValidShopND
                        // and the component's SHOP_FIELD is missing, null or exactly SHOP.
                        if (nextPort == null ||
                            nextPort.ConnectedPort == null ||
                            nextPort.NewNetwork ||
                            nextPort.ConnectedPort.NewNetwork)
                        {
                            if (!PortHasValidShopND(portData.Port))
                            {
                                isSpoolValid = false;
                            }
                            else
                            {
                                IECPropertyValue shopFieldProp = portData.Component.FindPropertyValue("SHOP_FIELD", true, false, false);
                                if (shopFieldProp != null)
                                {
                                    if (shopFieldProp.IsNull == false)
                                    {
                                        if (shopFieldProp.StringValue != "SHOP")
                                        {
                                            isSpoolValid = false;
                                        }
                                    }
                                }
                                // Clearing SPOOL_ID and SPOOL_NUMBER and saving removes an earlier
                                // spool assignment from a component rejected for its shop/field
                                // value; a too-small component is rejected without this clean-up.
                                if (!isSpoolValid)
                                {
                                    IECPropertyValue spoolID = portData.Component.FindPropertyValue("SPOOL_ID", true, false, false);
                                    if (spoolID != null)
                                    {
                                        spoolID.SetToNull();
                                    }
                                    IECPropertyValue spoolNumber = portData.Component.FindPropertyValue("SPOOL_NUMBER", true, false, false);
                                    if (spoolNumber != null)
                                    {
                                        spoolNumber.SetToNull();
                                    }
                                    DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                                    dgnUtilities.SaveModifiedInstance(portData.Component,
                                                           dgnUtilities.GetDGNConnection());
                                }
                            }
                        }
                    }

                    if (isSpoolValid)
                    {
                        // The size test applies to every port: one at or below OPM_MIN_SPOOL_ND
                        // stays out of resultList with network number 0, but the walk still
                        // continues through it.
                        if (PortHasValidShopND(portData.Port))
                        {
                            resultList.Add(portData);
                        }
                        else
                        {
                            portData.NetworkNumber = 0;
                        }
                        portData = nextPort;
                    }
                    else
                    {
                        // Undoes the increment made when this spool started, so numbering has no
                        // gaps: if this would have been spool 3, the next valid spool becomes 3.
                        // Unless the following port starts a new spool, it is passed over too by
                        // advancing once more, without being added or numbered.
                        networkCount--;
                        portData.NetworkNumber = 0;
                        portData = nextPort;
                        if (portData != null && portData.NewNetwork == false)
                        {
                            portData = GetNextPortForSpool(portData);
                        }
                    }
                }
            }
            finally
            {
                CloseWaitDailog();
            }

            return resultList;
        }

        private PortData GetOpenEndedPortForISO()
        {
            // Turns an open end into a network start; its jointed partner goes onto BranchStack
            // unless MarkForNewNetwork already moved it to NewISOStack for an isometric break, so
            // either way the walk comes back to it.
            PortData port = GetOpenEndedPort();

            if (port != null)
            {
                if (port.ConnectedPort != null && !MarkForNewNetwork(port.ConnectedPort))
                {
                    BranchStack.Push(port.ConnectedPort);
                }
                port.Processed = true;
                port.NewNetwork = true;
            }

            return port;
        }


        private PortData GetOpenEndedPortForSpool()
        {
            // Spool version of GetOpenEndedPortForISO, with MarkForNewSpool deciding whether the
            // partner waits on BranchStack or starts a new spool.
            PortData port = GetOpenEndedPort();

            if (port != null)
            {
                if (port.ConnectedPort != null && !MarkForNewSpool(port.ConnectedPort))
                {
                    BranchStack.Push(port.ConnectedPort);
                }
                port.Processed = true;
                port.NewNetwork = true;
            }

            return port;
        }

        private PortData GetNextPortForISO(PortData portData)
        {
            // Order of preference: another port of the same component, the unprocessed partner
            // across the joint, BranchStack, NewISOStack, and finally a fresh open end.
            PortData nextPort = GetNextPortOfSameComponent(portData);
            if (nextPort != null)
            {
                return nextPort;
            }

            // Crossing is allowed only into an unprocessed partner that is not a new-network
            // start; partners beyond a break point were already flagged by MarkForNewNetwork and
            // wait on NewISOStack.
            if (portData.ConnectedPort != null && portData.ConnectedPort.Processed == false && !portData.ConnectedPort.NewNetwork)
            {
                portData.ConnectedPort.Processed = true;
                return portData.ConnectedPort;
            }

            nextPort = PopValidPortFromStack(this.BranchStack);
            if (nextPort != null)
            {
                return nextPort;
            }
            // NewISOStack is drained only after BranchStack is empty, so a network is finished
            // before the next one beyond a break begins.
            nextPort = PopValidPortFromStack(this.NewISOStack);
            if (nextPort != null)
            {
                return nextPort;
            }

            // GetOpenEndedPort returns null once every port is added, which ends the builder's
            // loop.
            return GetOpenEndedPortForISO();
        }

        private PortData PopValidPortFromStack(Stack portStack)
        {
            // Pops until a port not yet added turns up; null for a missing or empty stack. A port
            // can be reached by another route while it sits on a stack, so added ports are
            // discarded.
            PortData outPort = null;
            if (portStack == null || portStack.Count <= 0)
            {
                return outPort;
            }
            do
            {
                outPort = portStack.Pop() as PortData;
                if (outPort.AddedToNetwork)
                {
                    outPort = null;
                }
            } while (outPort == null && portStack.Count > 0);

            return outPort;
        }

        private PortData GetNextPortForSpool(PortData portData)
        {
            // Same order as GetNextPortForISO, using GetNextComponentPort, BranchStack,
            // NewSpoolStack and then a fresh open end.
            PortData nextPort = GetNextComponentPort(portData);
            if (nextPort != null)
            {
                return nextPort;
            }

            if (portData.ConnectedPort != null && portData.ConnectedPort.Processed == false && !portData.ConnectedPort.NewNetwork)
            {
                portData.ConnectedPort.Processed = true;
                return portData.ConnectedPort;
            }

            nextPort = PopValidPortFromStack(BranchStack);
            if (nextPort != null)
            {
                return nextPort;
            }
            nextPort = PopValidPortFromStack(NewSpoolStack);
            if (nextPort != null)
            {
                return nextPort;
            }
           
            return GetOpenEndedPortForSpool();
        }

        private PortData GetNextComponentPort(PortData currPort)
        {
            // Expands a component once: the first call marks it Processed, marks each other
            // unprocessed port Processed, lets MarkForNewSpool flag that port's partner when the
            // spool breaks across the joint, returns the first such port and stacks the rest. A
            // tee entered at port 1 returns port 2 and stacks port 3; a second call for that
            // component returns null.
            ComponentData compData = ComponentDataList[currPort.Component.InstanceId] as ComponentData;
            if (compData.Processed)
            {
                return null;
            }

            compData.Processed = true;
            PortData outPort = null;
            foreach (IECInstance port in compData.Ports)
            {
                if (port.InstanceId == currPort.Port.InstanceId)
                {
                    continue;
                }

                PortData nextPort = PortDataList[port.InstanceId] as PortData;
                if (nextPort.Processed)
                {
                    continue;
                }
                nextPort.Processed = true;
                MarkForNewSpool(nextPort);
                if (outPort == null)
                {
                    outPort = nextPort;
                    continue;
                }
                BranchStack.Push(nextPort);
            }

            return outPort;
        }

        private bool MarkForNewSpool(PortData portData)
        {
            // The spool breaks across this port's joint when either port has a SPOOL_BREAK_POINT
            // note, either component is a field component, the joint has no shop fastener, either
            // port has a field end preparation, or the partner is too small for OPM_MIN_SPOOL_ND.
            // The partner is then marked Processed and NewNetwork, pushed onto NewSpoolStack, and
            // true is returned; a missing or processed partner changes nothing.
            bool portMarked = false;
            if (portData.ConnectedPort != null && !portData.ConnectedPort.Processed)
            {
                bool hasBreak = PortHasBreak(portData, "SPOOL_BREAK_POINT") || PortHasBreak(portData.ConnectedPort, "SPOOL_BREAK_POINT");
                // The conditions short-circuit left to right, so PortHasShopFasteners, which
                // writes fasteners in ignore mode, runs only when no break note or field component
                // was found first.
                if (hasBreak || IsFieldComponent(portData.Component) || IsFieldComponent(portData.ConnectedPort.Component) || !PortHasShopFasteners(portData) || PortHasFieldEndPrep(portData) || PortHasFieldEndPrep(portData.ConnectedPort) || !PortHasValidShopND(portData.ConnectedPort.Port))
                {
                    portData.ConnectedPort.Processed = true;
                    portData.ConnectedPort.NewNetwork = true;
                    NewSpoolStack.Push(portData.ConnectedPort);
                    portMarked = true;
                }
            }

            return portMarked;
        }

        private bool PortHasValidShopND(IECInstance port)
        {
            // True when OPM_MIN_SPOOL_ND is unset or not a number, otherwise only when
            // NOMINAL_DIAMETER is strictly greater: with a limit of 2, a size-2 port fails and a
            // size-3 port passes. double.TryParse uses the current culture, unlike the invariant
            // parsing of the tolerances.
            string shopRoundupLimit = WorkspaceUtilities.GetConfigVar("OPM_MIN_SPOOL_ND");
            if (shopRoundupLimit == "")
            {
                return true;
            }
            double shopRoundup = 0.0;
            if (!double.TryParse(shopRoundupLimit, out shopRoundup))
            {
                return true;
            }
            if (shopRoundup < port.GetPropertyValue("NOMINAL_DIAMETER").DoubleValue)
            {
                return true;
            }
            return false;
        }

        private bool IsField(string value)
        {
            // An empty value counts as field, and so does every value while
            // OPM_SPOOL_FIELD_FASTENER_TYPES is unset. Otherwise the value must equal one of the
            // semicolon-separated entries exactly, case and spaces included: with
            // "FIELD;ERECTION", FIELD is field and SHOP is not.
            if (value == string.Empty)
            {
                return true;
            }

            string fieldFasteners = WorkspaceUtilities.GetConfigVar("OPM_SPOOL_FIELD_FASTENER_TYPES");
            if (fieldFasteners == "")
            {
                return true;
            }

            string[] fieldFastenTypes = fieldFasteners.Split(';');

            foreach (string type in fieldFastenTypes)
            {
                if (type == value)
                {
                    return true;
                }
            }
            return false;
        }

        private bool PortHasFieldEndPrep(PortData port)
        {
            // With OPM_SPOOL_FIELD_END_PREPS unset no port has a field end preparation; otherwise
            // the port's END_PREPARATION must exactly match one of the semicolon-separated
            // entries.
            string fieldEndPrepTypes = WorkspaceUtilities.GetConfigVar("OPM_SPOOL_FIELD_END_PREPS");
            if (fieldEndPrepTypes == "")
            {
                return false;
            }

            string[] fieldEndPrepTypesList = fieldEndPrepTypes.Split(';');

            foreach (string type in fieldEndPrepTypesList)
            {
                if (type == port.Port.GetPropertyValue("END_PREPARATION").StringValue)
                {
                    return true;
                }
            }
            return false;
        }

        private bool PortHasShopFasteners(PortData port)
        {
            // Visits every fastener on every joint of the port. Normally it returns true when some
            // fastener has a non-null SHOP_FIELD (TYPE for a WELD) that IsField does not treat as
            // field, or when no fastener is linked at all, so it is false only when fasteners
            // exist and none is shop; MarkForNewSpool breaks the spool on false.
            bool canBreakSpool = false;

            //when breaking at merge check fasteners configuration file if fasteners are to be reclassified when breaking.
            bool foundJoint = false;
            for (int i = 0; i < PortHasJointsList.Count; i++)
            {
                Application.DoEvents();
                IECRelationshipInstance relInst = PortHasJointsList[i] as IECRelationshipInstance;
                if (relInst.Source.InstanceId != port.Port.InstanceId)
                {
                    continue;
                }
                IECInstance joint = relInst.Target;
                for (int j = 0; j < JointHasFastenersList.Count; j++)
                {
                    IECRelationshipInstance relInst1 = JointHasFastenersList[j] as IECRelationshipInstance;
                    if (relInst1.Source.InstanceId != joint.InstanceId)
                    {
                        continue;
                    }

                    foundJoint = true;
                    IECInstance fastener = relInst1.Target;

                    string propName = "SHOP_FIELD";
                    if (fastener.ClassDefinition.Name == "WELD")
                    {
                        //if WELD is an instance of Piping_Weld, it does not have a SHOP_FIELD property, but TYPE property.  
                        propName = "TYPE";
                    }
                    IECPropertyValue pvFastenerSFInterface = fastener.FindPropertyValue(propName, true, false, false);

                    // In ignore mode the first fastener having the property is overwritten and
                    // saved: FIELD when the port is unconnected or both ports have a field end
                    // preparation, otherwise SHOP; the method then returns true regardless.
                    if (IgnoreFastenersForSpools)
                    {
                        if (pvFastenerSFInterface == null)
                        {
                            continue;
                        }

                        //validate is fileds are channel to a no field element
                        //if the fastener is channel to element that does not require field fitting, 
                        //do not have to break the spool for the shop field interface.
                        if (port.ConnectedPort != null)
                        {
                            if (PortHasFieldEndPrep(port.ConnectedPort) && PortHasFieldEndPrep(port))
                            {
                                pvFastenerSFInterface.StringValue = "FIELD";
                                DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                                dgnUtilities.SaveModifiedInstance(fastener,
                                                       dgnUtilities.GetDGNConnection());
                                canBreakSpool = true;
                                break;
                            }
                            else
                            {
                                pvFastenerSFInterface.StringValue = "SHOP";
                                DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                                dgnUtilities.SaveModifiedInstance(fastener,
                                                       dgnUtilities.GetDGNConnection());
                                canBreakSpool = true;
                                break;
                            }
                        }
                        else
                        {
                            pvFastenerSFInterface.StringValue = "FIELD";
                            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                            dgnUtilities.SaveModifiedInstance(fastener,
                                                   dgnUtilities.GetDGNConnection());
                            canBreakSpool = true;
                            break;
                        }
                    }
                    else
                    {
                        if (pvFastenerSFInterface != null)
                        {
                            // A null value is skipped, while an empty string counts as field
                            // through IsField and does not make the joint shop.
                            if (pvFastenerSFInterface.IsNull == false && (IsField(pvFastenerSFInterface.StringValue) == false))
                            {
                                canBreakSpool = true;
                                break;
                            }
                        }

                    }
                }
                // Once one fastener has decided the result the joint loop stops too.
                if (canBreakSpool)
                {
                    break;
                }


            }

            if (IgnoreFastenersForSpools)
            {
                return true;
            }

            return canBreakSpool || (foundJoint == false);
        }

        /// <summary>
        /// True when SHOP_FIELD holds a non-empty value that IsField accepts; while
        /// OPM_SPOOL_FIELD_FASTENER_TYPES is unset, every non-empty value, SHOP included, counts as
        /// field.
        /// </summary>
        private bool IsFieldComponent(IECInstance component)
        {
            //if component is marked field, break in between this one
            bool canBreakSpool = false;
            string propName = "SHOP_FIELD";

            IECPropertyValue propValueField = component.FindPropertyValue(propName, true, false, false);
            if (propValueField != null)
            {
                if ((propValueField.IsNull == false) && (string.IsNullOrEmpty(propValueField.StringValue) == false) && (IsField(propValueField.StringValue)))
                {
                    canBreakSpool = true;
                }
            }
            return canBreakSpool;
        }

        /// <summary>
        /// update the spool id and spool number on all the fasteners between this port
        /// and the next.
        /// </summary>
        /// <param name="port"></param>
        public void AssignSpoolIDToFasteners(PortData port)
        {
            // Copies the component's SPOOL_ID and SPOOL_NUMBER onto each fastener on this port's
            // joints and saves it. An unconnected port, or a component without a SPOOL_ID value,
            // leaves the ID empty and the number 0, so the fasteners' values are cleared instead;
            // fasteners without a SPOOL_ID property are skipped.
            string spoolID = "";
            int spoolNumber = 0;

            if (port.ConnectedPort != null)
            {
                string propName = "SPOOL_ID";
                IECPropertyValue pv1 = port.Component.GetPropertyValue(propName);
                IECPropertyValue pv2 = port.Component.GetPropertyValue(propName);
                if (pv1 != null && pv1.IsNull == false && pv2 != null && pv2.IsNull == false)
                {
                    spoolID = pv1.StringValue;
                    propName = "SPOOL_NUMBER";
                    pv1 = port.Component.GetPropertyValue(propName);
                    spoolNumber = pv1.IntValue;
                }
            }

            for (int i = 0; i < PortHasJointsList.Count; i++)
            {
                Application.DoEvents();
                IECRelationshipInstance relInst = PortHasJointsList[i] as IECRelationshipInstance;
                if (relInst.Source.InstanceId != port.Port.InstanceId)
                {
                    continue;
                }
                IECInstance joint = relInst.Target;
                for (int j = 0; j < JointHasFastenersList.Count; j++)
                {
                    IECRelationshipInstance relInst1 = JointHasFastenersList[j] as IECRelationshipInstance;
                    if (relInst1.Source.InstanceId != joint.InstanceId)
                    {
                        continue;
                    }

                    IECInstance fastener = relInst1.Target;

                    string propName = "SPOOL_ID";

                    IECPropertyValue pvFastenerSFInterface = fastener.FindPropertyValue(propName, true, false, false);
                    if (pvFastenerSFInterface == null)
                    {
                        continue;
                    }

                    // An empty ID clears the fastener's SPOOL_ID, and a spool number of 0 likewise
                    // clears SPOOL_NUMBER below.
                    if (spoolID == "")
                    {
                        pvFastenerSFInterface.SetToNull();
                    }
                    else
                    {
                        pvFastenerSFInterface.StringValue = spoolID;
                    }

                    propName = "SPOOL_NUMBER";
                    pvFastenerSFInterface = fastener.FindPropertyValue(propName, true, false, false);
                    if (spoolNumber == 0)
                    {
                        pvFastenerSFInterface.SetToNull();
                    }
                    else
                    {
                        pvFastenerSFInterface.IntValue = spoolNumber;
                    }


                    DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                    dgnUtilities.SaveModifiedInstance(fastener,
                                           dgnUtilities.GetDGNConnection());

                }
            }
        }

        public void ClearFastenerSpoolID()
        {
            // Every fastener target in JointHasFastenersList is cleared and saved on each pass of
            // the outer loop, since the inner loop does not compare against the joint; fasteners
            // without a SPOOL_ID property are left alone.
            for (int i = 0; i < PortHasJointsList.Count; i++)
            {
                Application.DoEvents();
                IECRelationshipInstance relInst = PortHasJointsList[i] as IECRelationshipInstance;
                IECInstance joint = relInst.Target;
                for (int j = 0; j < JointHasFastenersList.Count; j++)
                {
                    IECRelationshipInstance relInst1 = JointHasFastenersList[j] as IECRelationshipInstance;
                    IECInstance fastener = relInst1.Target;

                    string propName = "SPOOL_ID";

                    IECPropertyValue pvFastenerSFInterface = fastener.FindPropertyValue(propName, true, false, false);
                    if (pvFastenerSFInterface != null)
                    {
                        pvFastenerSFInterface.SetToNull();
                        propName = "SPOOL_NUMBER";
                        pvFastenerSFInterface = fastener.FindPropertyValue(propName, true, false, false);
                        if (pvFastenerSFInterface != null)
                        {
                            pvFastenerSFInterface.SetToNull();
                        }
                        DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
                        dgnUtilities.SaveModifiedInstance(fastener,
                                               dgnUtilities.GetDGNConnection());
                    }

                }
            }
        }

        private bool MarkForNewNetwork(PortData portData)
        {
            // An ISOMETRIC_BREAK_POINT note on either side of the joint makes an unprocessed
            // partner a new-network start: it is marked Processed and NewNetwork, pushed onto
            // NewISOStack, and true is returned. No other condition splits an isometric.
            bool portMarked = false;
            if (portData.ConnectedPort != null)
            {

                if (PortHasBreak(portData, "ISOMETRIC_BREAK_POINT") || PortHasBreak(portData.ConnectedPort, "ISOMETRIC_BREAK_POINT"))
                {
                    if (portData.ConnectedPort.Processed == false)
                    {
                        portData.ConnectedPort.Processed = true;
                        portData.ConnectedPort.NewNetwork = true;
                        NewISOStack.Push(portData.ConnectedPort);
                        portMarked = true;
                    }
                }
            }
            return portMarked;
        }


        private PortData GetNextPortOfSameComponent(PortData currPort)
        {
            // ISO counterpart of GetNextComponentPort: the component is expanded once, its first
            // other unprocessed port is returned, the rest go onto BranchStack, and
            // MarkForNewNetwork checks each for an isometric break across its joint.
            ComponentData compData = ComponentDataList[currPort.Component.InstanceId] as ComponentData;
            if (compData.Processed)
            {
                return null;
            }

            compData.Processed = true;
            PortData outPort = null;
            foreach (IECInstance port in compData.Ports)
            {
                if (port.InstanceId == currPort.Port.InstanceId)
                {
                    continue;
                }

                PortData nextPort = PortDataList[port.InstanceId] as PortData;
                if (nextPort.Processed)
                {
                    continue;
                }
                nextPort.Processed = true;
                MarkForNewNetwork(nextPort);
                if (outPort == null)
                {
                    outPort = nextPort;
                    continue;
                }
                BranchStack.Push(nextPort);
            }

            return outPort;
        }

        public bool PortHasBreak(PortData portData, string breakType)
        {
            //if a component has both spoolbreaks and isometricbreaks - this function is passed with the intended break type to be checked.
            //a port CANNOT have mutliple breaks of the same type.
            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            // Reads the notes of the given class attached to the port's component and reports a
            // break when a note's PORT_ID equals the port's PORT_SEQUENCE_NUMBER. As in
            // FindPipelineStartPoints, a missing, null or zero PORT_ID is set to 1, so an
            // unnumbered note applies to the first port. Every call queries the design file.
            IECRelationshipClass piping_component_has_note = SchemaUtilities.PlantSchema.GetClass(
                "PIPING_COMPONENT_HAS_NOTE") as IECRelationshipClass;
            IECClass breakPointClass = SchemaUtilities.PlantSchema.GetClass(breakType);

            ECInstanceList relatedInstances = dgnUtilities.GetRelatedInstances(portData.Component, piping_component_has_note, breakPointClass, dgnUtilities.GetDGNConnection());

            IECPropertyValue portSeqNumber = portData.Port.FindPropertyValue(
                "PORT_SEQUENCE_NUMBER", false, false, false);
            bool breakPointFound = false;
            for (int k = 0; k < relatedInstances.Count; k++)
            {
                IECInstance instance = relatedInstances[k];
                if (instance.ClassDefinition.Name != breakType)
                {
                    continue;
                }
                IECPropertyValue portSeqID = instance.FindPropertyValue("PORT_ID", false, false, false);
                if (portSeqID == null || portSeqID.IsNull || portSeqID.IntValue == 0)
                {
                    if (portSeqID == null)
                    {
                        portSeqID = instance.FindPropertyValue("PORT_ID", true, false, false);
                    }
                    portSeqID.IntValue = 1;
                }
                if (portSeqID.IntValue == portSeqNumber.IntValue)
                {
                    breakPointFound = true;
                    break;
                }

            }

            return breakPointFound;
        }



        /// <summary>
        /// Checks to make sure that the tap conneciton is on the pipe and not to the side or off the pipe.
        /// </summary>
        /// <param name="mainPortpoint"></param>
        /// <param name="runPortpoint"></param>
        /// <param name="tapPortpoint"></param>
        /// <returns></returns>
        private bool CheckTapPortLocationOnPipe(double[] mainPortpoint, double[] runPortpoint, double[] tapPortpoint)
        {

            // Forms vectors from the tap point to the main and run points and sums the three
            // components of their cross product; collinear points give 0 and pass. The sum is
            // signed rather than a length, and it is compared with the connectivity tolerance
            // (0.05 when unset) without unit scaling.
            double a = (mainPortpoint[0] - tapPortpoint[0]);
            double b = (mainPortpoint[1] - tapPortpoint[1]);
            double c = (mainPortpoint[2] - tapPortpoint[2]);

            double d = (runPortpoint[0] - tapPortpoint[0]);
            double e = (runPortpoint[1] - tapPortpoint[1]);
            double f = (runPortpoint[2] - tapPortpoint[2]);

            string tol = WorkspaceUtilities.GetConfigVar("OPM_CONNECTIVITY_TOLERANCE");
            if (tol == "")
            {
                tol = "0.05";
            }
            double dtol = Convert.ToDouble(tol, System.Globalization.NumberFormatInfo.InvariantInfo);
            double val = (b * f) - (c * e) + (c * d) - (a * f) + (a * e) - (b * d);
            if (val <= dtol)
            {
                return true;
            }
            return false;
        }

        private IECInstance GetParentForTapConnection(IECInstance tapConnection)
        {
            // Returns the first PIPING_COMPONENT owning the tap through
            // PIPING_COMPONENT_HAS_TAP_CONNECTION, or the tap itself when none is found, so
            // callers always get an instance.
            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            IECRelationshipClass piping_component_has_tap_connection = SchemaUtilities.PlantSchema.GetClass(
                "PIPING_COMPONENT_HAS_TAP_CONNECTION") as IECRelationshipClass;
            IECClass part_class = SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT");
            ECInstanceList instanceList = dgnUtilities.GetParentInstances(tapConnection,
                                piping_component_has_tap_connection,
                                part_class,
                                DgnUtilities.GetInstance().GetDGNConnection());

            if (instanceList.Count == 0)
            {
                return tapConnection;
            }
            return instanceList[0];
        }

        /// <summary>
        /// Verify if the fasteners (welds, seals etc) are within specification of what is
        /// defined in the specs for the joint connectivity.
        /// </summary>
        /// <param name="Joint"></param>
        /// <returns></returns>
        private ConnectivityErrorCodes VerifyFasteners(PortData portData1, PortData portData2, IECInstance theJoint)
        {

            // Checks one jointed pair: a joint without a TYPE gives InvalidJoint, fewer present
            // fasteners and seals than JointValidation lists as mandatory gives MissingFasteners,
            // a fastener whose points are away from both ports gives FastenersNotInPlace,
            // otherwise NoError. Only counts are compared, not fastener classes.
            string type;
            if (!theJoint["TYPE"].TryGetStringValue(out type) || type.Length < 1)
            {
                return ConnectivityErrorCodes.InvalidJoint;
            }
            //get the list of mandatory fastener tht must be ina joint connection
            ArrayList mandatoryFastenerList = JointValidation.GetFastenerListForJoint(type);

            //get the list of fastener that are already present at the joint.
            ArrayList fastenersAndSeals = GetFastenersAndSeals(theJoint);

            // Starting at true means that when either component is a PIPE_BEND the checks are
            // skipped unless port1 sets IGNORE_FASTENERS to false and port2 does not set it true;
            // an unset port2 keeps port1's false. Port1 false with port2 unset runs the checks;
            // port1 unset returns NoError.
            bool ignoreFastenerProp = true;

            //if the component is an elbow, do not check for fasteners if thevalue is to be ignored.
            if ((portData1.Component.ClassDefinition.Name == "PIPE_BEND") || (portData2.Component.ClassDefinition.Name == "PIPE_BEND"))
            {
                IECPropertyValue pv = portData1.Port.GetPropertyValue("IGNORE_FASTENERS");
                if (pv != null && pv.IsNull == false)
                {
                    // NativeValue is unboxed straight to bool.
                    ignoreFastenerProp = (bool)pv.NativeValue;
                }
                if (ignoreFastenerProp)
                {
                    return ConnectivityErrorCodes.NoError;
                }

                pv = portData2.Port.GetPropertyValue("IGNORE_FASTENERS");
                if (pv != null && pv.IsNull == false)
                {
                    ignoreFastenerProp = (bool)pv.NativeValue;
                }
                if (ignoreFastenerProp == true)
                {
                    return ConnectivityErrorCodes.NoError;
                }
            }


            //the number of fasteners that are present should  not be less than the number of mandatory fasteners
            //this could mean that someone manually deleted the fastener.
            if (mandatoryFastenerList.Count > fastenersAndSeals.Count)
            {
                return ConnectivityErrorCodes.MissingFasteners;
            }


            //validate locations and make sure that the fasteners are located at end ports with components on both sides.
            if (!ValidateFastenersAndSealsLocation(fastenersAndSeals, portData1, portData2))
            {
                return ConnectivityErrorCodes.FastenersNotInPlace;
            }

            return ConnectivityErrorCodes.NoError;
        }

        private bool VerifyAssociatedItems(ref PortData portData)
        {
            // Collects the piping components related to the port's component through
            // PIPING_COMPONENT_HAS_PIPING_COMPONENT, excluding tap connections, stores them in
            // portData.AssociateItems, and passes only when their number equals the associated
            // joint items the schema requires for the class; one extra or one missing both fail.
            // AssociateItems is replaced on every call.
            ArrayList mandatoryAssociatedJointItemList = SchemaUtilities.GetAssociatedJointItems(portData.Component.ClassDefinition);

            DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
            ECInstanceList connectedComponentList = dgnUtilities.GetRelatedInstances(portData.Component,
                SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT_HAS_PIPING_COMPONENT") as IECRelationshipClass,
                SchemaUtilities.PlantSchema.GetClass("PIPING_COMPONENT"),
                dgnUtilities.GetDGNConnection());

            portData.AssociateItems = new ECInstanceList();

            for (int i = 0; i < connectedComponentList.Count; i++)
            {
                if (SchemaUtilities.IsComponentOfType(connectedComponentList[i], "TAP_CONNECTION"))
                {
                    continue;
                }
                if (SchemaUtilities.IsPipingComponent(connectedComponentList[i]))
                {
                    portData.AssociateItems.Add(connectedComponentList[i]);
                }
            }


            if (portData.AssociateItems.Count != mandatoryAssociatedJointItemList.Count)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Make sure that the connectivity between two components is made through valid
        /// types of joint
        /// </summary>
        /// <returns></returns>
        private bool CheckConnectivityForJoints(bool checkForContinuation)
        {

            // For each unprocessed port, finds its joint partner. Ports with no joint are left for
            // ValidateViaPhyicalApproximation. A partner yields one report entry for the pair, and
            // both ports are linked through ConnectedPort and marked Processed so the partner is
            // not checked again.
            bool isSuccess = true;
            IEnumerator propDataEnum = PortDataList.Values.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                Application.DoEvents();

                PortData portData = propDataEnum.Current as PortData;

                if (portData.Processed)
                {
                    continue;
                }
                IECInstance theJoint = null;
                IECInstance port2 = GetOtherPortViaJoint(portData.Port, ref theJoint);
                string otherPort = "";
                if (port2 != null)
                {
                    otherPort = port2.InstanceId;
                }

                //pot joined by a continuation joint
                if ((port2 == null && theJoint != null) || !PortDataList.ContainsKey(otherPort) && otherPort != "")
                {
                    // The && binds tighter, so this reads: a joint with no other port, or a
                    // partner id missing from PortDataList, such as a port on a component
                    // Initialize filtered out. Either is reported as ContinuationDetected without
                    // failing the check.
                    ConnectivityReportEntry errorInfo =
                        new ConnectivityReportEntry(portData, null,
                        theJoint, ConnectivityErrorCodes.ContinuationDetected);
                    errorInfo.FastenersAndSeals = GetFastenersAndSeals(theJoint);
                    ConnectivityReport.Add(errorInfo);
                    portData.Continuation = true;
                    portData.Processed = true;
                    continue;
                }

                if (port2 != null)
                {
                    //port found through continuously of a phsical joint
                    PortData Port2 = PortDataList[port2.InstanceId] as PortData;

                    if (this.ArePhysicallyClose(portData, Port2, theJoint, ""))
                    {
                        //joint found and ports are physically close.

                        ConnectivityReportEntry validationReportEntry = new ConnectivityReportEntry(portData,
                            Port2, theJoint, ConnectivityErrorCodes.NoError);

                        validationReportEntry.FastenersAndSeals = GetFastenersAndSeals(theJoint);

                        // The entry enters the report with NoError and its ErrorCode is
                        // overwritten below; being the same object, the report shows the final
                        // code.
                        ConnectivityReport.Add(validationReportEntry);

                        //validate if associated items are alright.
                        bool associateValidationForPortData = this.VerifyAssociatedItems(ref portData);

                        bool associateValidationForPort2 = this.VerifyAssociatedItems(ref Port2);

                        // Checks stop at the first failure, in order: associated items, component
                        // compatibility through JointValidation, then VerifyFasteners.
                        if (!associateValidationForPortData || !associateValidationForPort2)
                        {
                            //report fault with missing associated items.
                            validationReportEntry.ErrorCode = ConnectivityErrorCodes.MissingAssociatedJointItems;
                            isSuccess = false;
                        }
                        //the joint connection is through two components, validate if the components can be joined together.
                        else if (!JointValidation.ValidateComponents(portData.Component, portData.Port, Port2.Component, Port2.Port, JointValidation.WarningDialogOptions.NeverShow, false))
                        {
                            validationReportEntry.ErrorCode = ConnectivityErrorCodes.InvalidJoint;
                            isSuccess = false;
                        }
                        else
                        {
                            //verify the location and presence of welds, seals and fasteners at the joint.
                            validationReportEntry.ErrorCode = this.VerifyFasteners(portData, Port2, theJoint);

                            if (validationReportEntry.ErrorCode != ConnectivityErrorCodes.NoError)
                            {
                                isSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        ConnectivityReportEntry validationReportEntry = new ConnectivityReportEntry(portData,
                        Port2, theJoint, ConnectivityErrorCodes.JointFoundNotPhysicallyClose);
                        ConnectivityReport.Add(validationReportEntry);
                        isSuccess = false;

                    }

                    // The ports are linked whatever the outcome, so the pair is finished here and
                    // GetConnectedComponents sees it even when the ports are too far apart.
                    portData.ConnectedPort = Port2;
                    Port2.ConnectedPort = portData;

                    portData.Processed = Port2.Processed = true;
                    continue;

                }



            }

            return isSuccess;
        }

        /// <summary>
        /// For the ports that are not connected validate physical approximation to make sure that
        /// they are open ended.
        /// </summary>
        /// <returns></returns>
        private bool ValidateViaPhyicalApproximation()
        {
            // For each port left unpaired, first looks for a port within the connectivity
            // tolerance, then within the wider open-end scan range. A close port is checked for
            // alignment; one found only in the wider range gives OpenEndInVicinity; nothing gives
            // OpenTap for tap ports and OpenEnd otherwise. Only KinkInTheConnection and
            // PhysicallyCloseNoJointFound fail the check, and ConnectedPort is never set here.
            bool isSuccess = true;
            IEnumerator propDataEnum = PortDataList.Values.GetEnumerator();
            while (propDataEnum.MoveNext())
            {
                Application.DoEvents();
                PortData portData = propDataEnum.Current as PortData;

                if (portData.Processed)
                {
                    continue;
                }

                //find a port that is physically close to it.
                IECInstance theOtherPort = GetPhysicallyClosePort(portData, false);
                PortData Port2 = null;
                if (theOtherPort == null)
                {
                    //validate if a port is not found, search in the range of scan and find an open ended port 
                    //that is physically close to this port.
                    theOtherPort = GetPhysicallyClosePort(portData, true);
                    if (theOtherPort != null)
                    {
                        // The vicinity partner is not marked Processed, so it gets its own pass
                        // later and may report the same pair from its side.
                        Port2 = PortDataList[theOtherPort.InstanceId] as PortData;
                        ConnectivityReportEntry errorInfo = new ConnectivityReportEntry(portData,
                            Port2, null,
                            ConnectivityErrorCodes.OpenEndInVicinity);
                        ConnectivityReport.Add(errorInfo);
                    }
                    else
                    {
                        if (portData.TapConnection != null)
                        {
                            ConnectivityReport.Add(new ConnectivityReportEntry(portData, null,
                            null,
                            ConnectivityErrorCodes.OpenTap));
                        }
                        else
                        {
                            ConnectivityReport.Add(new ConnectivityReportEntry(portData,
                            null,
                            null,
                            ConnectivityErrorCodes.OpenEnd));
                        }
                    }
                }
                else
                {
                    Port2 = PortDataList[theOtherPort.InstanceId] as PortData;
                    ConnectivityReportEntry errorInfo = new ConnectivityReportEntry(portData, Port2, null,
                        ConnectivityErrorCodes.PhysicallyCloseNoJointFound);
                    ConnectivityReport.Add(errorInfo);
                    // Alignment 1 means the ports face each other, so the missing joint is the
                    // error and PhysicallyCloseNoJointFound stands; -1 becomes a kink; 0 means
                    // they point the same way, so they are not a connection and the port is
                    // reported as an open end with Port2 cleared.
                    int alignment = this.AreComponentsAligned(portData, Port2);
                    if (alignment == -1)
                    {
                        errorInfo.ErrorCode = ConnectivityErrorCodes.KinkInTheConnection;
                        isSuccess = false;

                    }
                    else if (alignment == 0)
                    {

                        errorInfo.ErrorCode = ConnectivityErrorCodes.OpenEnd;
                        errorInfo.Port2 = null;

                    }
                    else
                    {
                        isSuccess = false;
                    }
                    // Marking the partner keeps a faulty pair to a single entry, while a
                    // same-direction neighbour, reported as an open end, still gets its own pass.
                    if (errorInfo.ErrorCode != ConnectivityErrorCodes.OpenEnd)
                    {
                        Port2.Processed = true;
                    }
                }
                // Marking the current port stops later searches from matching it again.
                portData.Processed = true;
            }
            return isSuccess;
        }

        #endregion


    }
}
