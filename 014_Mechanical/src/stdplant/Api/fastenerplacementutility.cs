/*
 * Gathers the fastener items (for example gaskets and bolts) for the joint between two piping
 * components meeting at a pair of ports, and works out bolt lengths and the pipeline a placed
 * fastener belongs to. One of the two Init overloads must run first: it stores the component pair
 * and their ports, starts a new fastener list and clears the joint connections, and the other
 * members read that stored state. The QueryFromSpec overloads add or return spec query results,
 * and PlaceFasteners then places each collected instance. _enable gates the queries and the
 * placement, and _showDialog is passed to every spec query. Component lists live across Init calls
 * until ClearAll empties them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.EC.Persistence.Query;
using Bentley.Geometry;
using Bentley.Plant.Utilities;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    public partial class FastenerPlacementUtility
    {
        /// <summary>
        /// Instances collected by the QueryFromSpec overloads and read by GetGasketInstance and
        /// PlaceFasteners. It is null until the first Init, and each Init replaces it with a new
        /// empty list.
        /// </summary>
        ECInstanceList _fastenerInstances;
        DTransform3d _transform;
        /// <summary>
        /// Set only by the pointer-based Init and returned by GetPortMatingLocation; the port-based
        /// Init leaves the earlier value in place.
        /// </summary>
        DPoint3d _locationPoint;
        /// <summary>
        /// The two components of the joint and their mating ports, set by Init, read by the queries
        /// and the length and wafer checks, and set to null by ClearAll.
        /// </summary>
        BMECObject _toConnectComp;
        BMECObject _connectingComp;
        Port _toConnectPort;
        Port _connectingPort;
        List<BMECObject> _referenceComponents;
        /// <summary>
        /// Whenever Init runs while ReferenceComponents is empty, it copies these entries into
        /// ReferenceComponents.
        /// </summary>
        List<BMECObject> _cachedComponents;
        bool _waferedAdjustment;
        bool _refComponentMatch;
        /// <summary>
        /// True from construction. When false, QueryFromSpec(string) adds nothing, the single-class
        /// queries return null and PlaceFasteners places nothing.
        /// </summary>
        bool _enable;
        /// <summary>
        /// Set to true by both Init overloads and passed to every RunSpecQuery call in this class.
        /// </summary>
        bool _showDialog;
        public string _specName;
        /// <summary>
        /// Null until the first Init, which creates the list; later Init calls clear the same list
        /// object, so code holding a reference to this public field sees it emptied.
        /// </summary>
        public List<JointConnection> _jointConnections;

        /// <summary>
        /// The fastener list and _jointConnections stay null here, so Init must run before
        /// PlaceFasteners or GetGasketInstance, which read the fastener list without a null check.
        /// </summary>
        public FastenerPlacementUtility()
        {
            _referenceComponents = new List<BMECObject>();
            _cachedComponents = new List<BMECObject>();
            _enable = true;
        }

        /// <summary>
        /// Returns the live list, so callers that add to it change what Init and ClearRefComponents
        /// see.
        /// </summary>
        public List<BMECObject> ReferenceComponents { get { return _referenceComponents; } }

        public List<BMECObject> Cache { get { return _cachedComponents; } }

        public bool Enable { get { return _enable; } set { _enable = value; } }

        public bool WaferedAdjustment { get { return _waferedAdjustment; } set { _waferedAdjustment = value; } }

        /// <summary>
        /// Binds the component pair to ports the caller has already chosen. Unlike the pointer
        /// overload, it leaves _locationPoint unchanged.
        /// </summary>
        public void Init(BMECObject toConnectComp, BMECObject connectingComp, Port toConnectPort, Port connectingPort)
        {
            _toConnectComp = toConnectComp;
            _connectingComp = connectingComp;
            _fastenerInstances = new ECInstanceList();
            _transform = DTransform3d.Identity;
            _toConnectPort = toConnectPort;
            _connectingPort = connectingPort;
            _showDialog = true;
            _fastenerInstances = new ECInstanceList();
            _transform = DTransform3d.Identity;
            // The cache only seeds an empty reference list. If references already exist the cache
            // is ignored, and no duplicate check is made when copying.
            if (this._referenceComponents.Count <= 0)
                foreach (BMECObject comp in _cachedComponents)
                    _referenceComponents.Add(comp);
            if (null != _jointConnections)
                _jointConnections.Clear();
            else
                _jointConnections = new List<JointConnection>();
            _refComponentMatch = false;
            BMECApi.Instance.SetCurrentClassSelected("");
        }

        /// <summary>
        /// Takes a native point and stores a managed copy as the mating location. Each component's
        /// port is whichever port its FindClosestPort picks for that point, so a point near the
        /// wrong end picks the wrong ports.
        /// </summary>
        public unsafe void Init(_dPoint3d* locationPoint, BMECObject toConnectComp, BMECObject connectingComp)
        {
            _toConnectComp = toConnectComp;
            _connectingComp = connectingComp;

            _locationPoint = ComponentHelper.Instance.ConvertToManagedPoint3d((IntPtr)locationPoint);
            _fastenerInstances = new ECInstanceList();
            _transform = DTransform3d.Identity;
            // FindClosestPort receives the raw native pointer rather than the converted
            // _locationPoint.
            _toConnectPort = _toConnectComp.FindClosestPort(locationPoint);
            _connectingPort = _connectingComp.FindClosestPort(locationPoint);
            _showDialog = true;            
            _fastenerInstances = new ECInstanceList();
            _transform = DTransform3d.Identity;
            if (_referenceComponents.Count <= 0)
                foreach (BMECObject comp in _cachedComponents)
                    _referenceComponents.Add(comp);
            if (null != _jointConnections)
                _jointConnections.Clear();
            else
                _jointConnections = new List<JointConnection>();
            _refComponentMatch = false;
            BMECApi.Instance.SetCurrentClassSelected("");
        }

        /// <summary>
        /// Queries every fastener class that JointValidation lists for the joint type and appends
        /// the results to the fastener list. If either component is null, nothing happens. A JOINT
        /// instance must be related to the passed toConnectPort or to the stored _connectingPort
        /// (not the connectingPort argument); otherwise reading its TYPE fails. Spec-driven joints
        /// use BMECApi._fastenerCache so that repeated joints with the same query skip
        /// RunSpecQuery.
        /// </summary>
        public void QueryFromSpec(BMECObject toConnectComp, BMECObject connectingComp, Port toConnectPort, Port connectingPort)
        {
            Hashtable hstblClassAndACPartDiscriminators = null;

            BMECApi component = BMECApi.Instance;

            hstblClassAndACPartDiscriminators = new Hashtable();
            if (null != connectingComp && null != toConnectComp)
            {
                String _classSpec = connectingComp.Instance["SPECIFICATION"].StringValue;

                String connectingPortEndPrep = connectingPort.Instance["END_PREPARATION"].StringValue;
                String toConnectPortEndPrep = toConnectPort.Instance["END_PREPARATION"].StringValue;
                IECInstance jointIn = GetJoint(toConnectPort);
                if (null == jointIn)
                {
                    jointIn = GetJoint(this._connectingPort);
                }
                // The joint's TYPE drives both the list of fastener classes and the discriminators
                // that GenerateFastenerQuery fills.
                String jointType = jointIn["TYPE"].StringValue;
                ArrayList fasteners = JointValidation.GetFastenerListForJoint(jointType);
                JointValidation.GenerateFastenerQuery(toConnectComp.Instance, toConnectPort.Instance, connectingComp.Instance, connectingPort.Instance,
                                                      jointType, ref hstblClassAndACPartDiscriminators);
                
                // NOMINAL_DIAMETER is added from the stored _connectingComp only when
                // GenerateFastenerQuery did not supply it.
                if (!hstblClassAndACPartDiscriminators.ContainsKey("NOMINAL_DIAMETER"))
                {
                    hstblClassAndACPartDiscriminators.Add("NOMINAL_DIAMETER", _connectingComp.Instance["NOMINAL_DIAMETER"].StringValue);
                }
                int count = fasteners.Count;
                foreach(string classname in fasteners)
                {
                    IECInstance fastenerInstance = component.InstanceManager.CreateECInstance(classname);
                    // Each blank instance gets the connecting component's diameter. This is all a
                    // non-spec-driven fastener receives before being added.
                    fastenerInstance["NOMINAL_DIAMETER"].StringValue = connectingComp.Instance["NOMINAL_DIAMETER"].StringValue;

                    // JointValidation decides from the two END_PREPARATION values whether this
                    // fastener comes from the spec or is added as the blank instance.
                    if (JointValidation.IsJointSpecDriven(connectingPortEndPrep, toConnectPortEndPrep))
                    {
                        // The cache key is the class name followed by every discriminator key and
                        // value, in the order the Hashtable enumerates them. For example, class
                        // GASKET with NOMINAL_DIAMETER=6 and RATING=150 gives
                        // GASKETNOMINAL_DIAMETER6RATING150 or GASKETRATING150NOMINAL_DIAMETER6.
                        string upperKey = fastenerInstance.ClassDefinition.Name;
                        foreach (DictionaryEntry de in hstblClassAndACPartDiscriminators)
                            upperKey = upperKey + de.Key.ToString() + de.Value.ToString();
                        if (null != BMECApi._fastenerCache && BMECApi._fastenerCache.ContainsKey(upperKey))
                        {
                            IECInstance inst = (IECInstance)BMECApi._fastenerCache[upperKey];
                            // A clone of the cached entry is added to the list, not the cached
                            // object itself.
                            _fastenerInstances.Add((IECInstance)((ICloneable)inst).Clone());
                        }
                        else
                        {
                            // Only the first hit is used. When the query returns nothing, this
                            // class adds no fastener and nothing is cached, so the next joint with
                            // the same key queries again.
                            ECInstanceList fastInstances = component.RunSpecQuery(fastenerInstance.ClassDefinition, hstblClassAndACPartDiscriminators, _classSpec, _showDialog, "");
                            if (fastInstances.Count > 0)
                            {
                                _fastenerInstances.Add(fastInstances[0]);
                                // The cache receives a clone of the hit, while the hit itself goes
                                // into the fastener list.
                                if (null != BMECApi._fastenerCache)
                                    BMECApi._fastenerCache.Add(upperKey, ((ICloneable)fastInstances[0]).Clone());
                            }
                        }
                    }
                    else
                    {
                        _fastenerInstances.Add(fastenerInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one fastener class for the stored joint and returns the first spec hit after
        /// filling in current preferences. It returns null when disabled or when nothing matches,
        /// and it does not add to the fastener list. Init must have run, since the stored ports and
        /// components are read directly.
        /// </summary>
        public IECInstance QueryFromSpec(String specName, String className)
        {
            Hashtable hstblClassAndACPartDiscriminators = null;
            IECInstance vanStoneInstance = null;
            BMECApi component = BMECApi.Instance;
            hstblClassAndACPartDiscriminators = new Hashtable();
            try
            {
                if (_enable == false)
                    return null;

                // Discriminators pair the two sides as connecting|toConnect; for example facings
                // RF and FF give RF|FF, and ratings 150 and 300 give 150|300.
                string tmpQuery = _connectingPort.Instance["FACING"].StringValue + "|" + _toConnectPort.Instance["FACING"].StringValue;
                hstblClassAndACPartDiscriminators.Add("FACING", tmpQuery);
                tmpQuery = _connectingComp.Instance["RATING"].StringValue + "|" + _toConnectComp.Instance["RATING"].StringValue;
                hstblClassAndACPartDiscriminators.Add("RATING", tmpQuery);
                if (!hstblClassAndACPartDiscriminators.ContainsKey("NOMINAL_DIAMETER"))
                {
                    hstblClassAndACPartDiscriminators.Add("NOMINAL_DIAMETER", _connectingComp.Instance["NOMINAL_DIAMETER"].StringValue);
                }
                IECInstance fastenerInstance = BMECInstanceManager.Instance.CreateECInstance(className);
                string tmpcname = className;
                // The class name doubles as the prompt text that RunSpecQuery receives.
                ECInstanceList fastInstances = component.RunSpecQuery(fastenerInstance.ClassDefinition, hstblClassAndACPartDiscriminators, specName, _showDialog, className);

                if (fastInstances.Count > 0)
                {
                    vanStoneInstance = fastInstances[0];
                    ISpecProcessor spec = component.SpecProcessor;
                    if (null != spec)
                    {
                        // Preferences are filled only on the returned hit, and only when BMECApi
                        // has a SpecProcessor.
                        spec.FillCurrentPreferences(vanStoneInstance, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                String strMessage = ex.Message;
                // The bare throw rethrows with the original stack, so callers see the exception as
                // first raised.
                throw;
            }
            return vanStoneInstance;
        }

        /// <summary>
        /// Runs the same per-class spec query as the four-argument overload, but on the ports and
        /// components stored by Init, with a prompt for each fastener and no fastener cache.
        /// Results are appended; only Init and ClearAll reset the list, so a second call without
        /// Init adds a second set. It requires a JOINT related to one of the stored ports.
        /// </summary>
        public void QueryFromSpec(String specName)
        {
            IECInstance instance = null;
            Hashtable hstblClassAndACPartDiscriminators = null;
            if (this._enable == true)
            {
                BMECApi component = BMECApi.Instance;
                hstblClassAndACPartDiscriminators = new Hashtable();

                Port connectingPort = this._connectingPort;
                Port toConnectPort = this._toConnectPort;
                string connectingPortEndPrep = connectingPort.Instance["END_PREPARATION"].StringValue;
                string toConnectPortEndPrep = toConnectPort.Instance["END_PREPARATION"].StringValue;
                IECInstance jointIn = GetJoint(toConnectPort);
                if (null == jointIn)
                {
                    jointIn = GetJoint(this._connectingPort);
                }
                String jointType = jointIn["TYPE"].StringValue;

                ArrayList fasteners = JointValidation.GetFastenerListForJoint(jointType);
                JointValidation.GenerateFastenerQuery(_toConnectComp.Instance, toConnectPort.Instance, _connectingComp.Instance, connectingPort.Instance,
                                                      jointType, ref hstblClassAndACPartDiscriminators);

                if (!hstblClassAndACPartDiscriminators.ContainsKey("NOMINAL_DIAMETER"))
                {
                    hstblClassAndACPartDiscriminators.Add("NOMINAL_DIAMETER", _connectingComp.Instance["NOMINAL_DIAMETER"].StringValue);
                }
                int count = fasteners.Count;
                foreach (string classname in fasteners)
                {
                    instance = component.InstanceManager.CreateECInstance(classname);
                    instance["NOMINAL_DIAMETER"].StringValue = _connectingComp.Instance["NOMINAL_DIAMETER"].StringValue;
                    string promptstr = instance.ClassDefinition.Name;
                    // Builds the prompt for the spec query; for example, a GASKET between FLANGE
                    // port P1 and VALVE port P2 reads "GASKET insertion at (FLANGE  ,  P1)  :
                    // (VALVE  ,  P2) ".
                    promptstr += " insertion at (" + _connectingComp.ClassName + "  ,  " + connectingPort.Name + ")  :  ";
                    promptstr += "(" + _toConnectComp.ClassName + "  ,  " + toConnectPort.Name + ") ";
                    ISpecProcessor spec = component.SpecProcessor;
                    if (JointValidation.IsJointSpecDriven(connectingPortEndPrep, toConnectPortEndPrep))
                    {
                        // Only the first spec hit is kept, and when there is none this class adds
                        // nothing.
                        ECInstanceList fastInstances = component.RunSpecQuery(instance.ClassDefinition, hstblClassAndACPartDiscriminators, specName,_showDialog,promptstr);
                        if (fastInstances.Count > 0)
                        {
                             instance = (IECInstance)(fastInstances)[0];
                             if (null != spec)
                             {
                                 spec.FillCurrentPreferences(instance, null);
                             }
                            _fastenerInstances.Add(instance);
                        }
                    }
                    else
                    {
                        // A non-spec-driven fastener is still given current preferences when a
                        // SpecProcessor exists, and it is always added.
                        if (null != spec)
                        {
                            spec.FillCurrentPreferences(instance, null);
                        }
                        _fastenerInstances.Add(instance);
                    }
                }
            }
        }

        public void PlaceUpdateFasteners(String specName)
        {
            // Delegates to the two-argument overload with false as its second argument.
            PlaceUpdateFasteners(specName, false);
        }

        /// <summary>
        /// Returns the first instance related to the port whose class name is exactly JOINT
        /// (case-sensitive), or null when none is related. The queries and
        /// CalculateNonWaferMatingBoltLength try the to-connect port first and then the connecting
        /// port.
        /// </summary>
        public IECInstance GetJoint(Port toConnectPort)
        {
            ECInstanceList  instList = BMECApi.Instance.GetAllRelatedInstance( toConnectPort.Instance );
            foreach ( IECInstance inst in instList )
            {
                if ( inst.ClassDefinition.Name.Equals( "JOINT" ) )
                    return inst;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as QueryFromSpec(specName, className), plus a BOLT_LENGTH discriminator, so
        /// that a bolt of the computed length can be selected. It returns null when disabled or
        /// when nothing matches.
        /// </summary>
        public IECInstance QueryFastenerFromSpec(String specName, String fastenerClass, double dLen)
        {
            Hashtable hstblClassAndACPartDiscriminators = null;
            IECInstance vanStoneInstance = null;
            BMECApi component = BMECApi.Instance;
            hstblClassAndACPartDiscriminators = new Hashtable();
            try
            {
                if (_enable == false)
                    return null;

                string tmpQuery = _connectingPort.Instance["FACING"].StringValue + "|" + _toConnectPort.Instance["FACING"].StringValue;
                hstblClassAndACPartDiscriminators.Add("FACING", tmpQuery);
                tmpQuery = _connectingComp.Instance["RATING"].StringValue + "|" + _toConnectComp.Instance["RATING"].StringValue;
                hstblClassAndACPartDiscriminators.Add("RATING", tmpQuery);
                if (!hstblClassAndACPartDiscriminators.ContainsKey("NOMINAL_DIAMETER"))
                {
                    hstblClassAndACPartDiscriminators.Add("NOMINAL_DIAMETER", _connectingComp.Instance["NOMINAL_DIAMETER"].StringValue);
                }
                double boltLength = dLen;
                // double.ToString uses the current culture, so a length of 120.5 becomes "120.5"
                // or "120,5" depending on the culture's decimal separator, and the spec match
                // depends on that text.
                hstblClassAndACPartDiscriminators.Add("BOLT_LENGTH", boltLength.ToString());
                IECInstance fastenerInstance = BMECInstanceManager.Instance.CreateECInstance(fastenerClass);
                string tmpcname = fastenerClass;
                ECInstanceList fastInstances = component.RunSpecQuery(fastenerInstance.ClassDefinition, hstblClassAndACPartDiscriminators, specName, _showDialog, fastenerClass);

                if (fastInstances.Count > 0)
                {
                    vanStoneInstance = fastInstances[0];
                    ISpecProcessor spec = component.SpecProcessor;
                    if (null != spec)
                    {
                        spec.FillCurrentPreferences(vanStoneInstance, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                String strMessage = ex.Message;
                throw;
            }
            return vanStoneInstance;
        }

        void AddBoltToWaferAssembly(IECInstance instance)
        {
            // Uses the pair and ports stored by Init, so it must not run after ClearAll without a
            // fresh Init.
            AddBoltToWaferAssembly(instance, _toConnectComp, _connectingComp, _toConnectPort, _connectingPort);
        }

        /// <summary>
        /// Bolt length for a wafered assembly is the sum of the two flange thicknesses and the
        /// assembly length given by CalculateWaferAssemblyLength. For example, 20 + 20 + 50 gives
        /// 90. Exceptions are rethrown unchanged.
        /// </summary>
        double CalculateBoltLength(BMECObject compA, BMECObject compB, Port portA, Port portB)
        {
            WaferedAssemblyLengths lengths;
            double boltLength = 0.0;
            try
            {
                lengths = CalculateWaferAssemblyLength(compA, compB, portA, portB);
                boltLength = (lengths.ClosingFlangeThickness) + (lengths.OpeningFlangeThickness) + (lengths.AssemblyLength);
            }
            catch (System.Exception ex)
            {
                String strMessage = ex.Message;
                throw;
            }
            return boltLength;
        }

        /// <summary>
        /// For bonded flange of wafered connection, needs 2x Flange thick when mating wafered flange assembly
        /// </summary>
        double CalculateBoltLength()
        { 
            // Passes the stored pair in the order to-connect first, connecting second, which sets
            // which side is A and which is B.
            return CalculateBoltLength(this._toConnectComp, this._connectingComp, this._toConnectPort,this._connectingPort);
        }

        /// <summary>
        /// Bolt length for a non-wafered mating, chosen by the two END_PREPARATION values. Two
        /// flanged ends add both PIPE_FLANGE_THICKNESS values. Two lap joint ends add each
        /// component's STUB_THICKNESS and its related LAP_JOINT_FLANGE
        /// DESIGN_THICKNESS_OF_FLANGED_END. A flanged end and a lap joint end add the flanged
        /// port's thickness, the stub and the lap joint flange thickness. A seal length is added in
        /// every case. Any other combination returns 0.
        /// </summary>
        double CalculateNonWaferMatingBoltLength()
        {
            BMECApi api = BMECApi.Instance;

            IECInstance lapJointFlange;

            double outLength = 0.0, pipeThickness = 0.0, sealLength = 0.0;

            Port p1 = this._toConnectPort, p2 = this._connectingPort;
            BMECObject c1 = this._toConnectComp, c2 = this._connectingComp;
            
            String portEnd_p1 = p1.Instance["END_PREPARATION"].StringValue;
            String portEnd_p2 = p2.Instance["END_PREPARATION"].StringValue;

            String relationName , CLASS_NAME, lapJointFlangeThicknessPropertyName;


            IECInstance  c1InnerFlange, c2InnerFlange;  //parent flange for lap joint flange
            double thickness1 = 0.0, thickness2 = 0.0;
            
            relationName = "PIPING_COMPONENT_HAS_PIPING_COMPONENT";
            CLASS_NAME = "LAP_JOINT_FLANGE";
            lapJointFlangeThicknessPropertyName = "DESIGN_THICKNESS_OF_FLANGED_END";

            // GetAllRelatedInstance receives whichever joint was found, so a JOINT must be related
            // to one of the two stored ports.
            IECInstance joint = GetJoint(p1);
            if (null == joint)
                joint = GetJoint(p2);
            ECInstanceList _joints = api.GetAllRelatedInstance(joint);
            
            //seal
            outLength = 0.0;
            sealLength = 0.0;

            // Takes LENGTH from the seal among the joint's related instances; if several match,
            // the last one wins, and it stays 0 when there is no seal.
            foreach (IECInstance inst in _joints)
            {
                if (api.InstanceDefinedAsClass(inst, "SEAL", true))
                {
                    sealLength = inst["LENGTH"].DoubleValue;
                }
            }

            // Null PIPE_FLANGE_THICKNESS values on both ports are passed to
            // InitializePropertyValue before any branch reads them as doubles.
            IECPropertyValue flangeThicknessValue = p1.Instance.FindPropertyValue("PIPE_FLANGE_THICKNESS", true, false, false);
            if (flangeThicknessValue.IsNull)
            {
                api.InstanceManager.InitializePropertyValue(flangeThicknessValue);
            }
            flangeThicknessValue = p2.Instance.FindPropertyValue("PIPE_FLANGE_THICKNESS", true, false, false);
            if (flangeThicknessValue.IsNull)
            {
                api.InstanceManager.InitializePropertyValue(flangeThicknessValue);
            }

            // When neither end is a lap joint and the two ends are not both flanged, outLength
            // stays 0.
            if (!portEnd_p1.Equals("LAP_JOINT_END") && !portEnd_p2.Equals("LAP_JOINT_END"))
            {
                if (api.IsEndFlanged(portEnd_p1) && api.IsEndFlanged(portEnd_p2))
                {
                    pipeThickness = p1.Instance["PIPE_FLANGE_THICKNESS"].DoubleValue;
                    // Example: flange thicknesses of 25 and 25 with a 3 seal give 53.
                    outLength = p2.Instance["PIPE_FLANGE_THICKNESS"].DoubleValue + pipeThickness + sealLength;
                }
            }
            //Lap joint cases
            else if(portEnd_p1.Equals("LAP_JOINT_END")&&portEnd_p2.Equals("LAP_JOINT_END"))
            {
                // Null STUB_THICKNESS values on both components are initialized before they are
                // read as doubles.
                IECPropertyValue stubThicknessValue = c1.Instance.FindPropertyValue("STUB_THICKNESS", true, false, false);
                if (stubThicknessValue.IsNull)
                {
                    BMECInstanceManager.Instance.InitializePropertyValue(stubThicknessValue);
                }
                stubThicknessValue = c2.Instance.FindPropertyValue("STUB_THICKNESS", true, false, false);
                if (stubThicknessValue.IsNull)
                {
                    BMECInstanceManager.Instance.InitializePropertyValue(stubThicknessValue);
                }
                //stub thickness
                c1InnerFlange = c2InnerFlange = null;

                thickness1 = c1.Instance["STUB_THICKNESS"].DoubleValue;
                thickness2 = c2.Instance["STUB_THICKNESS"].DoubleValue;

                // The first LAP_JOINT_FLANGE found through a forward
                // PIPING_COMPONENT_HAS_PIPING_COMPONENT relationship is taken as that side's
                // flange; any further ones are ignored.
                RelatedInstanceArgs rargs = new RelatedInstanceArgs(c1.Instance, CLASS_NAME, relationName, RelatedInstanceDirection.Forward);
                
                List<IECInstance> list = api.FindRelatedInstances(rargs);
                if (list.Count > 0)
                    c1InnerFlange = list[0];

                RelatedInstanceArgs ar = new RelatedInstanceArgs(c2.Instance, CLASS_NAME, relationName, RelatedInstanceDirection.Forward);
                List<IECInstance> mlist = api.FindRelatedInstances(ar);
                if (mlist.Count > 0)
                    c2InnerFlange = mlist[0];

                double lnth1 = 0.0, lnth2 = 0.0;
                
                // A side with no related flange, or with a null design thickness, adds 0 for its
                // flange.
                if (null != c1InnerFlange)
                {
                    IECPropertyValue designThicknessValue = c1InnerFlange.FindPropertyValue("DESIGN_THICKNESS_OF_FLANGED_END", true, false, false);
                    if (designThicknessValue.IsNull)
                    {
                        BMECInstanceManager.Instance.InitializePropertyValue(designThicknessValue);
                    }
                    designThicknessValue = c1InnerFlange.GetPropertyValue(lapJointFlangeThicknessPropertyName);
                    if (null != designThicknessValue && !designThicknessValue.IsNull)
                    {
                        lnth1 = c1InnerFlange[lapJointFlangeThicknessPropertyName].DoubleValue;                        
                    }                    
                }
                if (null != c2InnerFlange)
                {
                    IECPropertyValue designThicknessValue = c2InnerFlange.FindPropertyValue("DESIGN_THICKNESS_OF_FLANGED_END", true, false, false);
                    if (designThicknessValue.IsNull)
                    {
                        BMECInstanceManager.Instance.InitializePropertyValue(designThicknessValue);
                    }
                    designThicknessValue = c2InnerFlange.GetPropertyValue(lapJointFlangeThicknessPropertyName);
                    if (null != designThicknessValue && !designThicknessValue.IsNull)
                    {
                        lnth2 = c2InnerFlange[lapJointFlangeThicknessPropertyName].DoubleValue; 
                    }
                }
                
                // Example: flange thicknesses of 20 and 20, stubs of 5 and 5, and a 3 seal give
                // 53.
                outLength = lnth2 + lnth1 + thickness1 + thickness2+ sealLength;
            }
            else if (api.IsEndFlanged(portEnd_p1) && portEnd_p2.Equals("LAP_JOINT_END"))
            {
                pipeThickness = p1.Instance["PIPE_FLANGE_THICKNESS"].DoubleValue;
                thickness1 = c2.Instance["STUB_THICKNESS"].DoubleValue;

                double lnth1 = 0.0;

                RelatedInstanceArgs largs = new RelatedInstanceArgs(c2.Instance, CLASS_NAME, relationName, RelatedInstanceDirection.Forward);

                List<IECInstance> lst = api.FindRelatedInstances(largs);
                lapJointFlange = null;
                if (lst.Count > 0)
                    lapJointFlange = lst[0];
                if (null != lapJointFlange)
                {
                    lnth1 = lapJointFlange[lapJointFlangeThicknessPropertyName].DoubleValue;
                }

                outLength = lnth1 + thickness1 + pipeThickness + sealLength;            
            }
            else if (portEnd_p1.Equals("LAP_JOINT_END") && api.IsEndFlanged(portEnd_p2))
            {
                pipeThickness = p2.Instance["PIPE_FLANGE_THICKNESS"].DoubleValue;
                thickness1 = c1.Instance["STUB_THICKNESS"].DoubleValue;

                double lnth1 = 0.0;

                RelatedInstanceArgs largs = new RelatedInstanceArgs(c1.Instance, CLASS_NAME, relationName, RelatedInstanceDirection.Forward);

                List<IECInstance> lst = api.FindRelatedInstances(largs);
                lapJointFlange = null;
                if (lst.Count > 0)
                    lapJointFlange = lst[0];
                if (null != lapJointFlange)
                {
                    lnth1 = lapJointFlange[lapJointFlangeThicknessPropertyName].DoubleValue;
                }

                outLength = lnth1 + thickness1 + pipeThickness + sealLength;            
            }


            return outLength;
        }

        /// <summary>
        /// Returns the parent flange's DESIGN_THICKNESS_OF_FLANGED_END plus this component's
        /// STUB_THICKNESS, for example 20 + 5 = 25. The parent is the target of the first
        /// PIPING_COMPONENT_HAS_PIPING_COMPONENT relationship on the instance. With no such
        /// relationship it returns 0.
        /// </summary>
        double CalculateFlangeThicknessForLJStubEnd(BMECObject flange)
        {
            //outer flange
            IECInstance _parentFlange = null;

            double flangeThickness = 0.0;
            IECRelationshipInstanceCollection col = flange.Instance.GetRelationshipInstances();
            
            foreach (IECRelationshipInstance _foundRelatedInstance in col) 
            {
                if (BMECApi.Instance.InstanceDefinedAsClass(_foundRelatedInstance, "PIPING_COMPONENT_HAS_PIPING_COMPONENT", true))
                {
                    _parentFlange = _foundRelatedInstance.Target;
                    break;
                }
            }
            if (null == _parentFlange)
                return flangeThickness;

            double stbflaneThick = flange.GetDoubleValue("STUB_THICKNESS");
            flangeThickness = _parentFlange["DESIGN_THICKNESS_OF_FLANGED_END"].DoubleValue + stbflaneThick;
            return flangeThickness;
        }

        /// <summary>
        /// Chooses which of the two joined components the fastener takes its pipeline, segment and
        /// LINENUMBER from. When both are spec-driven, the fastener is left unchanged. Otherwise a
        /// component whose pipeline GUID matches the standard preference pipeline wins, with the
        /// main object checked first. Failing that, a configuration variable sets which side is
        /// preferred.
        /// </summary>
        public static void SelectPipelineForFastener(BMECObject mainObject, BMECObject runObject,
                                                     BMECObject fastenerObject)
        {
            BMECObject referenceObject = null;
            string stdPrefPipelineID = null;
            string mainObjectPipelineID = null;
            string secondaryObjectPipelineID = null;
            BMECApi api = BMECApi.Instance;
            IECInstance stdPrefPipeline = api.StandardPreferencePipeline;

            #region Special case for new spec driven items
            if ( mainObject.ElementType == BMdElementType.SpecDrivenComponent &&
                 runObject.ElementType == BMdElementType.SpecDrivenComponent )
            {
                return;
            }
            #endregion

            IECInstance mainObjectPipeline = mainObject.NetworkSystem;
            IECInstance runObjectPipeline = runObject.NetworkSystem;

            #region Pipeline GUIDs
            if (stdPrefPipeline != null)
            {
                IECPropertyValue guidValue = stdPrefPipeline.FindPropertyValue("GUID", false, false, false);
                // A missing GUID on the standard preference pipeline becomes an empty ID, which
                // the later IsNullOrEmpty test treats as absent, so no GUID match is attempted.
                if (null != guidValue && !guidValue.IsNull && !string.IsNullOrEmpty(guidValue.StringValue))
                    stdPrefPipelineID = guidValue.StringValue;
                else
                    stdPrefPipelineID = string.Empty;
            }
            if (mainObjectPipeline != null)
            {
                IECPropertyValue guidValue = mainObjectPipeline.FindPropertyValue("GUID", false, false, false);
                if (null != guidValue && !guidValue.IsNull && !string.IsNullOrEmpty(guidValue.StringValue))
                    mainObjectPipelineID = guidValue.StringValue;
            }
            if (runObjectPipeline != null)
            {
                IECPropertyValue guidValue = runObjectPipeline.FindPropertyValue("GUID", false, false, false);
                if (null != guidValue && !guidValue.IsNull && !string.IsNullOrEmpty(guidValue.StringValue))
                    secondaryObjectPipelineID = guidValue.StringValue;
            }
            #endregion

            if (!string.IsNullOrEmpty(stdPrefPipelineID))
            {
                // GUIDs are compared case-insensitively.
                if (!string.IsNullOrEmpty(mainObjectPipelineID) &&
                    string.Compare(stdPrefPipelineID, mainObjectPipelineID, true) == 0)
                {
                    // If the the standard preference pipeline is the same as the "mainObject"
                    // then the fastener should go in that pipeline.
                    referenceObject = mainObject;
                }
                else if (!string.IsNullOrEmpty(secondaryObjectPipelineID) &&
                         string.Compare(stdPrefPipelineID, secondaryObjectPipelineID, true) == 0)
                {
                    // If the the standard preference pipeline is the same as the "runObject"
                    // then the fastener should go in that pipeline.
                    referenceObject = runObject;
                }
            }

            if (referenceObject == null)
            {
                // If we haven't determined which is the "referenceObject" yet
                System.Object obj = BMECInstanceManager.Instance;
                // Only the values "false" (in any case) or "0" prefer the run object. An unset
                // variable or any other value prefers the main object.
                string tmpVarValue = BMECInstanceManager.FindConfigVariableName("OPM_JOINT_ITEMS_USE_FIXED_COMP_PIPELINE");
                if (!string.IsNullOrEmpty(tmpVarValue) &&
                    (string.Compare(tmpVarValue, "false", true) == 0 || tmpVarValue == "0"))
                {
                    ComponentStatus runObjectStatus = api.GetComponentStatus(runObject);
                    // The preferred side is used only if it has a network system and is not in a
                    // reference file; otherwise the other side is used with no further check.
                    if (( runObject.NetworkSystem != null ) && ComponentStatus.InReferenceFile !=
                        runObjectStatus)
                    {
                        referenceObject = runObject;
                    }
                    else
                    {
                        referenceObject = mainObject;
                    }
                }
                else
                {
                    ComponentStatus mainObjectStatus = api.GetComponentStatus(mainObject);
                    if ((mainObject.NetworkSystem != null) &&
                        ComponentStatus.InReferenceFile != mainObjectStatus)
                    {
                        referenceObject = mainObject;
                    }
                    else
                    {
                        referenceObject = runObject;
                    }
                }
 
            }
            // The early return rules out both sides being spec-driven, so here the reference is
            // switched to the non-spec-driven side. For example, if the main object is
            // spec-driven, the run object is used. If that side is in a reference file, nothing is
            // copied.
            if (referenceObject.ElementType == BMdElementType.SpecDrivenComponent)
            {
                // A spec driven item takes its pipeline from the other component, unless that one is referenced
                referenceObject = mainObject.ElementType == BMdElementType.SpecDrivenComponent ? runObject : mainObject;
                if (ComponentStatus.InReferenceFile == api.GetComponentStatus(referenceObject))
                    return;
            }
            // Pipeline, segment and line number are all taken from the same reference object, so
            // they stay consistent with one another.
            fastenerObject.NetworkSystem = referenceObject.NetworkSystem;
            fastenerObject.NetworkSegment = referenceObject.NetworkSegment;
            fastenerObject.SetStringValue("LINENUMBER", referenceObject.GetStringValue("LINENUMBER"));
            Module1.CopyPipelineValues(referenceObject, fastenerObject.Instance);
            Module1.CopyNetworkSystemAndSegment(referenceObject, fastenerObject);
        }

        /// <summary>
        /// Returns the first collected instance whose class name is exactly GASKET, or null when
        /// there is none. Init must have run first.
        /// </summary>
        public IECInstance GetGasketInstance()
        {
            foreach (IECInstance instance in _fastenerInstances)
            {
                if (instance.ClassDefinition.Name == "GASKET")
                {
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// Places each collected instance with the same transform and the port passed in, not the
        /// stored one. Nothing happens when placement is disabled or the list is empty.
        /// </summary>
        public unsafe void PlaceFasteners(transform* tMatrix, Bentley.Building.Mechanical.Components.Port toConnectPort)
        {
            if (_enable && _fastenerInstances.Count > 0)
            {
                    foreach (IECInstance instance in _fastenerInstances)
                        {
                             PlaceFastener(instance, tMatrix, toConnectPort);
                        }
            }
        }

        /// <summary>
        /// Only the pointer-based Init sets this value. Otherwise it returns the last location set,
        /// or the default point.
        /// </summary>
        public DPoint3d GetPortMatingLocation()
        {
            return (this._locationPoint);
        }

        public void AddRefComponent(BMECObject component)
        {
            // No duplicate check is made, so adding the same component twice lists it twice.
            if (null != _referenceComponents)
                _referenceComponents.Add(component);
        }

        public void ClearRefComponents()
        {
            if (null != _referenceComponents)
                _referenceComponents.Clear();
        }


        /// <summary>
        /// Resets the pair, ports and lists, but keeps _enable, _waferedAdjustment, _specName and
        /// _locationPoint. Members that read the stored ports need a new Init after this.
        /// </summary>
        public void ClearAll()
        {
            if (null != _fastenerInstances)
                _fastenerInstances.Clear();
            _toConnectComp = null;
            _connectingComp = null;
            _toConnectPort = null;
            _connectingPort = null;
            ClearRefComponents();
            if (null != _cachedComponents)
                _cachedComponents.Clear();
            if (null != _jointConnections)
                _jointConnections.Clear();
        }

        /// <summary>
        /// True only when both stored ports have wafered end preparations.
        /// </summary>
        public bool IsWaferToWaferConnection()
        {
            BMECApi component = BMECApi.Instance;
            if (component.IsEndWafered(_toConnectPort.Instance["END_PREPARATION"].StringValue) &&
                component.IsEndWafered(_connectingPort.Instance["END_PREPARATION"].StringValue))
                return true;
            return false;
        }

        /// <summary>
        /// True when one port is wafered and the other flanged, in either order; wafer-to-wafer
        /// returns false.
        /// </summary>
        public bool IsWaferToFlangeConnection()
        {
            BMECApi component = BMECApi.Instance;
            string str1 = _toConnectPort.Instance["END_PREPARATION"].StringValue;
            string str2 = _connectingPort.Instance["END_PREPARATION"].StringValue;
            if ((component.IsEndWafered(str1) && component.IsEndFlanged(str2)) || (component.IsEndWafered(str2) && component.IsEndFlanged(str1)))
                return true;
            return false;
        }
    }
}
