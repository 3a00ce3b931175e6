/*
 * Models a joint between two component ports, together with a plain holder for wafered assembly
 * lengths. The port-based constructor looks for the JOINT instance related to port A, then port B.
 * Bolt lookup walks the fastener list for that joint's TYPE and builds at most one bolt instance
 * per entry. It gets each bolt from the joint script's length and a spec query, with a shared
 * fastener cache, or from a blank preference-filled instance. Adding a joint item collects the
 * seals and fasteners already related to the joint and sets the displacement from a seal's LENGTH
 * in model units.
 */
#region Using Directives
using System.Collections;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Plant.Utilities;
#endregion Using Directive

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Holds three double lengths with no resources of its own; Dispose(bool) has an empty body, so
    /// disposing only suppresses finalization.
    /// </summary>
    public class WaferedAssemblyLengths : System.IDisposable
    {
        /// <summary>
        /// assemblyLengths
        /// </summary>
        public double AssemblyLength;
        /// <summary>
        /// opening flange thickness
        /// </summary>
        public double OpeningFlangeThickness;
        /// <summary>
        /// closing flange thickness
        /// </summary>
        public double ClosingFlangeThickness;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="waferedAssemblyLengths">The wafered assembly lengths.</param>
        public WaferedAssemblyLengths(WaferedAssemblyLengths waferedAssemblyLengths)
        {
            // The source must be non-null; all three values are doubles, so the new object is
            // fully independent of the source.
            this.AssemblyLength = waferedAssemblyLengths.AssemblyLength;
            this.OpeningFlangeThickness = waferedAssemblyLengths.OpeningFlangeThickness;
            this.ClosingFlangeThickness = waferedAssemblyLengths.ClosingFlangeThickness;
        }
        /// <summary>
        /// second constructor
        /// </summary>
        /// <param name="assemblyLength">assemblyLength</param>
        /// <param name="openingFlangeThickness">opening flange thickness</param>
        /// <param name="closingFlangeThickness">closing flange thickness</param>
        public WaferedAssemblyLengths(double assemblyLength, double openingFlangeThickness, double closingFlangeThickness)
        {
            AssemblyLength = assemblyLength;
            OpeningFlangeThickness = openingFlangeThickness;
            ClosingFlangeThickness = closingFlangeThickness;
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public WaferedAssemblyLengths()
        {
        }

       
        /// <summary>
        /// The flag is true when reached through Dispose(); a derived class can override this to
        /// release its own resources.
        /// </summary>
        protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool d)
        {
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: release through the virtual hook first, then tell the GC
            // no finalizer run is needed.
            this.Dispose(true);
            System.GC.SuppressFinalize((object)this);
        }
    }

    public partial class JointConnection
    {
        /// <summary>
        /// Components A and B pair with ports A and B; QueryBolts and AddJointItem read
        /// END_PREPARATION from both ports.
        /// </summary>
        public BMECObject _compA;
        public BMECObject _compB;
        public Port _portA;
        public Port _portB;
        /// <summary>
        /// Seals and fasteners gathered by AddJointItem; QueryBolts takes the first SEAL found here
        /// as the joint script's seal.
        /// </summary>
        public ArrayList _fastenerList;
        /// <summary>
        /// Seal length in model units (UORs), set by AddJointItem from a seal that is not a
        /// MECHANICAL_JOINT_GASKET.
        /// </summary>
        public double _displacement;
        /// <summary>
        /// Set when the joint already has more than one related instance, which stops AddJointItem
        /// from adding its new item.
        /// </summary>
        public bool _markedForUpdate;
        public bool _assemblyConnection;
        public Bentley.ECObjects.Instance.IECInstance _assemblyBolt;
        /// <summary>
        /// The JOINT instance found by the port constructor; it stays null if neither port relates
        /// to one or the default constructor was used.
        /// </summary>
        public IECInstance _jointInstance;

        public JointConnection(BMECObject compA, BMECObject compB, Port portA, Port portB)
        {
            _compA = compA;
            _compB = compB;
            _portA = portA;
            _portB = portB;
            _fastenerList = new ArrayList();
            _displacement = 0;
            _markedForUpdate = false;

            BMECApi backstageMecApi = BMECApi.Instance;
            IECInstance joint = null;
            // Port A is searched first, and the first related instance whose class name is exactly
            // "JOINT" wins.
            ECInstanceList ECInstListA = backstageMecApi.GetAllRelatedInstance(_portA.Instance);
            foreach (IECInstance tempInstance in ECInstListA)
            {
                if (tempInstance.ClassDefinition.Name.Equals("JOINT"))
                {
                    joint = tempInstance;
                    break;
                }
            }
            // Port B is searched only when port A has no related JOINT.
            if (joint == null)
            {
                ECInstListA = backstageMecApi.GetAllRelatedInstance(_portB.Instance);
                foreach (IECInstance tempInstance in ECInstListA)
                {
                    if (tempInstance.ClassDefinition.Name.Equals("JOINT"))
                    {
                        joint = tempInstance;
                        break;
                    }
                }
            }
            this._jointInstance = joint;

        }

        /// <summary>
        /// Connection constructor  
        /// </summary>
        public JointConnection()
        {
            // Components and ports stay null here, so they must be assigned before QueryBolts or
            // AddJointItem, which dereference the ports.
            _fastenerList = new ArrayList();
            _displacement = 0;
            _markedForUpdate = false;
        }

        /// <summary>
        /// The queried bolts and seal are returned from the specprocessing for joint item insertion
        /// </summary>
        /// <param name="specName">The spec name.</param>
        /// <param name="boltLength">The bolt length.</param>
        /// <param name="bShowDialog">Whether the spec query may show a dialog.</param>
        /// <returns></returns>
        public unsafe List<IECInstance> QueryBolts(string specName, double boltLength, bool bShowDialog)
        {
            // Result has at most one instance per fastener-list entry; entries that are not bolts,
            // or get no result, add nothing.
            List<IECInstance> fastenerInstances = new List<IECInstance>();
            BMECApi backstageMecApi = BMECApi.Instance;
            IJointScript jointScript = null;
            MODELINFO *pCurModelInfo = Bentley.Plant.Utilities.PlantMicroStationUtilities.mdlModelRef_getActive();
            double uorsPerMasterCurrModel = Bentley.Plant.Utilities.PlantMicroStationUtilities.mdlModelRef_getUorPerSub(pCurModelInfo);
            Hashtable htFasteners = null;
            string sJointType = BMECApi.GetStringProperty(_jointInstance, "TYPE");
            string sPrepA = _portA.Instance["END_PREPARATION"].StringValue;
            string sPrepB = _portB.Instance["END_PREPARATION"].StringValue;
            // Each entry may name several classes separated by ';', for example "X;Y" gives two
            // classes.
            ArrayList sBoltsList = Bentley.Plant.Utilities.JointValidation.GetFastenerListForJoint(sJointType);
            // Passed to the spec query as its description, naming B's component and port before
            // A's.
            string sWaypointDescription = "Joint Item insertion at (" +
                _compB.ClassName + "  ,  " +
                _portB.Name + ")  :  (" + _compA.ClassName +
                "  ,  "
                + _portA.Name + ") ";
            ISpecProcessor specProcessor = backstageMecApi.SpecProcessor;
            bool jsExists = false;
            // The script receives both components and ports, plus the first SEAL already in
            // _fastenerList, so earlier AddJointItem calls affect the seal it sees.
            jointScript = GetJointScriptForPreparations(sPrepA, sPrepB);
            if (null != jointScript)
            {
                jsExists = true;
                jointScript.ComponentA = _compA;
                jointScript.PortA = _portA;
                jointScript.ComponentB = _compB;
                jointScript.PortB = _portB;
                foreach (IECInstance fastener in _fastenerList)
                {
                    if (backstageMecApi.InstanceDefinedAsClass(fastener, "SEAL", true))
                    {
                        jointScript.Seal = fastener;
                        break;
                    }
                }
            }
            foreach (string sBoltenumerator in sBoltsList)
            {
                IECInstance recQuery = null;
                List<Bentley.ECObjects.Schema.IECClass> limitingClasses = new List<Bentley.ECObjects.Schema.IECClass>();
                string[] multiClassSplitter = { ";" };
                // An instance is created per class name; every class limits the spec query, but
                // only the first is type-checked, sized and returned in the non-spec case.
                string[] splitForMultipleBolts = sBoltenumerator.Split(multiClassSplitter, System.StringSplitOptions.RemoveEmptyEntries);
                List<Bentley.ECObjects.Schema.IECClass> boltTypeList = new List<Bentley.ECObjects.Schema.IECClass>();
                List<IECInstance> boltTypeInstances = new List<IECInstance>();
                for (int i = 0; i < splitForMultipleBolts.Length; i++)
                {
                    IECInstance instanceForBolt = backstageMecApi.InstanceManager.CreateECInstance(splitForMultipleBolts[i]);
                    boltTypeList.Add(instanceForBolt.ClassDefinition);
                    boltTypeInstances.Add(instanceForBolt);
                }

                // Only the first class decides whether the entry is a bolt entry.
                if (!backstageMecApi.InstanceDefinedAsClass(boltTypeInstances[0], "BOLT", true))
                {
                    continue;
                }
                limitingClasses.AddRange(boltTypeList);
                // Spec-driven joints use the script's length when a script exists, otherwise the
                // caller's boltLength; a length of zero skips the entry.
                if (JointValidation.IsJointSpecDriven(sPrepA, sPrepB))
                {
                    double computedLength = boltLength;
                    if (jsExists)
                    {
                        computedLength = jointScript.CalculateBoltLength(splitForMultipleBolts[0]);
                    }
                    if (computedLength == 0)
                    {
                        continue;
                    }
                    // The key is the entry text followed by each query key and value in hashtable
                    // enumeration order, e.g. "X" + "NOMINAL_DIAMETER4" + "BOLT_LENGTH3.5".
                    string fastenerCacheKey = sBoltenumerator;
                    // A fresh table per entry is needed because BOLT_LENGTH is added with Add,
                    // which throws on a key already present.
                    htFasteners = new Hashtable();
                    Bentley.Plant.Utilities.JointValidation.GenerateFastenerQuery(_compA.Instance, _portA.Instance, _compB.Instance, _portB.Instance, sJointType, ref htFasteners);
                    if (!(htFasteners.ContainsKey("NOMINAL_DIAMETER")))
                    {
                        // When the generated query has no diameter, port B's NOMINAL_DIAMETER is
                        // used.
                        htFasteners.Add("NOMINAL_DIAMETER", _portB.Instance["NOMINAL_DIAMETER"].StringValue);
                    }
                    htFasteners.Add("BOLT_LENGTH", computedLength);
                    IDictionaryEnumerator hashTableEnumerator = htFasteners.GetEnumerator();
                    while (hashTableEnumerator.MoveNext())
                    {
                        fastenerCacheKey += hashTableEnumerator.Key.ToString() + hashTableEnumerator.Value.ToString();
                    }
                    // A cache hit returns a clone, so callers editing the result leave the cached
                    // copy untouched; with no cache, every entry runs the query.
                    if ((null != BMECApi._fastenerCache) && BMECApi._fastenerCache.ContainsKey(fastenerCacheKey))
                    {
                        recQuery = (IECInstance)((IECInstance)BMECApi._fastenerCache[fastenerCacheKey]).Clone();
                    }
                    else
                    {
                        // Only the first query result is used; preferences are filled before a
                        // clone is cached, so later hits get the filled values.
                        ECInstanceList fastenerList = backstageMecApi.RunSpecQuery(limitingClasses, htFasteners, specName, bShowDialog, sWaypointDescription);
                        if (fastenerList.Count > 0)
                        {
                            IECInstance bolt = fastenerList[0];
                            // Without a spec processor, a found bolt is neither returned nor
                            // cached.
                            if (null != specProcessor)
                            {
                                specProcessor.FillCurrentPreferences(bolt, null);
                                recQuery = bolt;
                                if (null != BMECApi._fastenerCache)
                                {
                                    BMECApi._fastenerCache.Add(fastenerCacheKey, bolt.Clone());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Non-spec-driven joints skip the query and cache and return the created
                    // instance of the first class, filled with current preferences; boltLength is
                    // ignored.
                    if (null != specProcessor)
                    {
                        specProcessor.FillCurrentPreferences(boltTypeInstances[0], null);
                        recQuery = boltTypeInstances[0];
                    }
                }
                if (null != recQuery)
                {
                    fastenerInstances.Add(recQuery);
                }
            }
            return fastenerInstances;
        }

        /// <summary>
        /// Add the joint item to the JointConnections assembly
        /// </summary>
        public unsafe void AddJointItem(IECInstance instance)
        {
            // uorsPerMasterModel converts LENGTH into model units, e.g. LENGTH 0.125 with 1000
            // UORs per master unit gives 125.
            BMECApi backstageMecApi = BMECApi.Instance;
            MODELINFO *activeModelInfo = Bentley.Plant.Utilities.PlantMicroStationUtilities.mdlModelRef_getActive();
            double uorsPerMasterModel = Bentley.Plant.Utilities.PlantMicroStationUtilities.mdlModelRef_getUorPerSub(activeModelInfo);
            string sPrepA = _portA.Instance["END_PREPARATION"].StringValue;
            string sPrepB = _portB.Instance["END_PREPARATION"].StringValue;
            // The joint is looked up again, port A first, then port B.
            IECInstance jObj = GetJointForPort(_portA);
            if (null == jObj)
            {
                jObj = GetJointForPort(_portB);
            }
            ECInstanceList joints = backstageMecApi.GetAllRelatedInstance(jObj);
            // More than one related instance means the joint already carries items, so only the
            // existing ones are collected below.
            if (joints.Count > 1)
            {
                _markedForUpdate = true;
            }

            // Related seals and fasteners are appended; when several non-gasket seals exist, the
            // last one sets _displacement.
            foreach (IECInstance tempInstance in joints)
            {
                if ((backstageMecApi.InstanceDefinedAsClass(tempInstance, "SEAL", true))
                    || (backstageMecApi.InstanceDefinedAsClass(tempInstance, "FASTENER", true)))
                {
                    if ((backstageMecApi.InstanceDefinedAsClass(tempInstance, "SEAL", true)) &&
                        (!(backstageMecApi.InstanceDefinedAsClass(tempInstance, "MECHANICAL_JOINT_GASKET", true))))
                    {
                        _displacement = tempInstance["LENGTH"].DoubleValue * uorsPerMasterModel;
                    }
                    // Nothing here clears _fastenerList, so items accumulate across calls.
                    _fastenerList.Add(tempInstance);
                }
            }

            // The new item is added only for a joint not marked for update; a non-gasket seal
            // overrides any displacement set above.
            if (!_markedForUpdate)
            {
                if ((backstageMecApi.InstanceDefinedAsClass(instance, "SEAL", true)) &&
                    (!(backstageMecApi.InstanceDefinedAsClass(instance, "MECHANICAL_JOINT_GASKET", true))))
                {
                    _displacement = instance["LENGTH"].DoubleValue * uorsPerMasterModel;
                }
                _fastenerList.Add(instance);
            }

        }//Connection.AddJointItem
    }//Connection
}
