/*
 * Abstract base for pipe support components that handles everything except the geometry. A
 * subclass's Setup calls SetPipeDiameter, which resolves the host piping instance, its main and
 * run ports and the pipe's outside diameter into shared protected fields. The subclass's
 * Create3DElements then draws with those values. After drawing, subclasses call SetSupportPoint,
 * SetSupportLength and SetTypeAndSymbology to write results back to the support's EC object and to
 * style the elements. IsSupportPtAtMainPrt and the CheckFor* value guards depend on state those
 * lookups fill, so they must run after SetPipeDiameter or SetRelatedSupportInstance has assigned
 * api and the ports. The IBMechComponent members return fixed answers or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.ComponentLibrary.Common;


namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    /// <summary>
    /// BMECObject must be set before drawing. Every lookup below goes through it and several cast
    /// it to BMECObject, so any other IBMECObject implementation fails that cast.
    /// </summary>
    public abstract class Supports : IBMechComponent
    {
        protected IBMECObject _bmECObject = null;
        protected List<Port> _fluidPorts;
        protected ushort _discipline = 0;
        protected BMApplication _app = null;
        protected List<PlacementPoint> _placementPoints = null;
        protected double currentDirX = 0;
        protected double currentDirY = 0;
        protected double currentDirZ = 0;
        protected DVector3d currentDir = new DVector3d();
        protected DPoint3d currentLocation = new DPoint3d();
        /// <summary>
        /// Pipe outside diameter. SetPipeDiameter overwrites it, as does each port visited in
        /// SetPortInstance, and it keeps its value between calls when neither finds one.
        /// </summary>
        protected double pipeDiameter;
        protected double supportLength = 0;
        /// <summary>
        /// The host piping instance and its main port (PORT_SEQUENCE_NUMBER "1") and run port (any
        /// other number). SetPipeDiameter and SetPortInstance fill all three;
        /// SetRelatedSupportInstance fills only relatedInst.
        /// </summary>
        protected IECInstance relatedInst = null;
        protected IECInstance mainPortInstance = null;
        protected IECInstance runPortInstance = null;
        /// <summary>
        /// Assigned only in SetPipeDiameter and SetRelatedSupportInstance; CheckForZeroValue and
        /// CheckForInvalidValue use it without assigning it.
        /// </summary>
        protected BMECApi api = null;

        /// <summary>
        /// The port list starts empty and stays empty here; _app and _placementPoints are left for
        /// subclasses to create.
        /// </summary>
        public Supports()
        {
            this._fluidPorts = new List<Port>();
        }

        public abstract List<ElementHolder> Create3DElements();

        public abstract void Setup();

        /// <summary>
        /// Function used to set default pipe properties.
        /// </summary>
        public bool SetPipeDiameter()
        {
            // First tries the instance already linked to the support, and returns true there only
            // when its OUTSIDE_DIAMETER is positive. The port lookup runs on that path, but its
            // result does not affect that answer.
            api = BMECApi.Instance;
            relatedInst = ((BMECObject)this._bmECObject).RelatedInstance;
            IECPropertyValue pipeDiameterPropValue = null;
            //if someone places a pipe support without specifying the host element link, or if the related instance does not have the out side diameter.
            if (relatedInst != null)
            {
                pipeDiameterPropValue = relatedInst.FindPropertyValue("OUTSIDE_DIAMETER", true, false);
                if (pipeDiameterPropValue != null)
                {
                    pipeDiameter = pipeDiameterPropValue.DoubleValue;
                    SetPortInstance(relatedInst);
                    if (pipeDiameter > 0.0)
                        return true;
                }
            }
            // Fallback for when there is no link or the diameter is not positive. The first
            // related PIPING_COMPONENT becomes the host, is stored back on the object, and the
            // result is whether it has at least two ports. If a linked instance lacks
            // OUTSIDE_DIAMETER, pipeDiameter keeps its earlier value, so a positive leftover value
            // skips this search and the method returns false.
            if (relatedInst == null || pipeDiameter <= 0.0)
            {
                IECInstance instance = this._bmECObject.Instance;
                ECInstanceList list = api.GetAllRelatedInstance(instance);
                foreach (IECInstance inst in list)
                {
                    if (api.InstanceDefinedAsClass(inst, "PIPING_COMPONENT"))
                    {
                        relatedInst = inst;
                        ((BMECObject)_bmECObject).RelatedInstance = relatedInst;
                        return SetPortInstance(inst);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reports through isNear whether the support point is nearer the main port than the run
        /// port. isNear is only ever set to true, so the caller must start it as false. Returns
        /// true only when the host has a TRANSFORMATION_MATRIX property. relatedInst,
        /// mainPortInstance and runPortInstance must already be set.
        /// </summary>
        public bool IsSupportPtAtMainPrt(ref bool isNear)
        {
            bool isValid = false;
            double x, y, z = 0;
            // The support point coordinates are used as stored, while the port locations below are
            // multiplied by GetActiveUorPerSub().
            x = _bmECObject.GetDoubleValue(Constants.SUPPORT_POINT_X);
            y = _bmECObject.GetDoubleValue(Constants.SUPPORT_POINT_Y);
            z = _bmECObject.GetDoubleValue(Constants.SUPPORT_POINT_Z);
            DPoint3d supptPt = DPoint3d.FromXYZ(x, y, z);
            double mainPrtLocX = 0, mainPrtLocY = 0, mainPrtLocZ = 0;

            IECPropertyValue ecProp;
            // A missing or null location component counts as 0.
            ecProp = mainPortInstance.GetPropertyValue("LOCATION_X");
            if (ecProp != null && !ecProp.IsNull)
            {
                mainPrtLocX = (double)ecProp.DoubleValue;
            }
            ecProp = mainPortInstance.GetPropertyValue("LOCATION_Y");
            if (ecProp != null && !ecProp.IsNull)
            {
                mainPrtLocY = (double)ecProp.DoubleValue;
            }
            ecProp = mainPortInstance.GetPropertyValue("LOCATION_Z");
            if (ecProp != null && !ecProp.IsNull)
            {
                mainPrtLocZ = (double)ecProp.DoubleValue;
            }            

            double uorPerSub = ((BMECObject)_bmECObject).GetActiveUorPerSub();
            DPoint3d mainPrt = DPoint3d.FromXYZ(mainPrtLocX * uorPerSub, mainPrtLocY * uorPerSub, mainPrtLocZ * uorPerSub);

            double runPrtLocX = 0, runPrtLocY = 0, runPrtLocZ = 0;
            
            ecProp = runPortInstance.GetPropertyValue("LOCATION_X");
            if (ecProp != null && !ecProp.IsNull)
            {
                runPrtLocX = (double)ecProp.DoubleValue * uorPerSub;
            }
            ecProp = runPortInstance.GetPropertyValue("LOCATION_Y");
            if (ecProp != null && !ecProp.IsNull)
            {
                runPrtLocY = (double)ecProp.DoubleValue * uorPerSub;
            }
            ecProp = runPortInstance.GetPropertyValue("LOCATION_Z");
            if (ecProp != null && !ecProp.IsNull)
            {
                runPrtLocZ = (double)ecProp.DoubleValue * uorPerSub;
            }
            DPoint3d runPrt = DPoint3d.FromXYZ(runPrtLocX, runPrtLocY, runPrtLocZ);
            
            ecProp = relatedInst.GetPropertyValue("TRANSFORMATION_MATRIX");

            //transformation from LCS to WCS
            if (ecProp != null)
            {
                // The twelve entries M00 to M11 are passed in order to the DTransform3d
                // constructor and applied to both port points.
                IECStructValue matrix = (IECStructValue)ecProp;
                DTransform3d dMatrix = new DTransform3d(matrix["M00"].DoubleValue,
                matrix["M01"].DoubleValue,
                matrix["M02"].DoubleValue,
                matrix["M03"].DoubleValue,
                matrix["M04"].DoubleValue,
                matrix["M05"].DoubleValue,
                matrix["M06"].DoubleValue,
                matrix["M07"].DoubleValue,
                matrix["M08"].DoubleValue,
                matrix["M09"].DoubleValue,
                matrix["M10"].DoubleValue,
                matrix["M11"].DoubleValue);
                dMatrix.MultiplyInPlace(ref mainPrt);
                dMatrix.MultiplyInPlace(ref runPrt);
                // Example: with the support at the origin, the main port at (10,0,0) and the run
                // port at (50,0,0) after transforming, 10 < 50, so isNear becomes true. Equal
                // distances leave it unchanged.
                if (supptPt.Distance(ref mainPrt) < supptPt.Distance(ref runPrt))
                {
                    isNear = true;
                }
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Resolves a host for a support placed on another support. Returns true at once if a
        /// related instance is already linked. Otherwise it proceeds only when the support's schema
        /// class has OPENPLANT_PHYSICAL_SUPPORT_MAP with IS_SUPPORT_TO_SUPPORT equal to the string
        /// "True"; then the first related instance other than the support itself becomes
        /// relatedInst. Unlike SetPipeDiameter, this choice is kept only in the field and is not
        /// written back to the object.
        /// </summary>
        public bool SetRelatedSupportInstance()
        {
            api = BMECApi.Instance;
            relatedInst = ((BMECObject)this._bmECObject).RelatedInstance;
            if (relatedInst != null)
                return true;
            IECPropertyValue supportToSupport;
            if (relatedInst == null)
            {
                IECInstance supportInst = this._bmECObject.Instance;
                IECInstance customAttributeInstance = null;
                IECClass iecClass = api.InstanceManager.Schema[supportInst.ClassDefinition.Name];
                customAttributeInstance = iecClass.GetCustomAttributes("OPENPLANT_PHYSICAL_SUPPORT_MAP");
                supportToSupport = customAttributeInstance.FindPropertyValue("IS_SUPPORT_TO_SUPPORT", true, false);
                if (supportToSupport != null)
                {
                    if (!supportToSupport.IsNull)
                    {
                        if (supportToSupport.StringValue == "True")
                        {
                            ECInstanceList list = api.GetAllRelatedInstance(supportInst);
                            foreach (IECInstance inst in list)
                            {
                                if (supportInst.InstanceId != inst.InstanceId)
                                {
                                    relatedInst = inst;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool SetPortInstance(IECInstance pipeInstance)
        {
            // Related instances are fetched before the read-only check. A read-only pipe instance
            // returns false and leaves the port fields untouched.
            ECInstanceList portList = api.GetAllRelatedInstance(pipeInstance, true);
            if (pipeInstance.IsReadOnly)
                return false;
            int portCount = 0;
            foreach (IECInstance inst in portList)
            {
                // Only instances whose class name contains "_PORT", excluding the pipe itself, are
                // counted. Sequence number "1" marks the main port and any other number the run
                // port, so when there are several run ports the last one visited wins.
                if (inst.ClassDefinition.Name.Contains("_PORT") && inst.InstanceId != pipeInstance.InstanceId)
                {
                    if (inst["PORT_SEQUENCE_NUMBER"].StringValue == "1")
                    {
                        mainPortInstance = inst;
                    }
                    else
                    {
                        runPortInstance = inst;
                    }
                    portCount++;
                    // Each port overwrites pipeDiameter with its own OUTSIDE_DIAMETER, so the last
                    // port's value is kept. That value is copied onto the linked instance's
                    // OUTSIDE_DIAMETER when that property exists.
                    pipeDiameter = inst.GetPropertyValue("OUTSIDE_DIAMETER").DoubleValue;
                    IECPropertyValue unparameterizedRefPipeProp = ((BMECObject)this._bmECObject).RelatedInstance.FindPropertyValue("OUTSIDE_DIAMETER", true, false);
                    if (unparameterizedRefPipeProp != null)
                        unparameterizedRefPipeProp.DoubleValue = pipeDiameter;
                }
            }
            // At least two ports are needed: a pipe with ports numbered 1 and 2 returns true,
            // while one port or none returns false.
            if (portCount <= 1)
                return false;
            return true;
        }

        /// <summary>
        /// Asks the API to refresh the support points stored on this support's object.
        /// </summary>
        public void SetSupportPoint(Bentley.Geometry.DPoint3d currentLocation)
        {
            BMECApi.Instance.UpdateSupportPointsOnSupport((BMECObject)this._bmECObject);
        }
        /// <summary>
        /// Writes the LENGTH property, and does nothing if the class has no such property.
        /// </summary>
        public void SetSupportLength(double length)
        {
            IECPropertyValue lengthPropValue = this._bmECObject.Instance.GetPropertyValue(Constants.Length);
            if (lengthPropValue != null)
                lengthPropValue.DoubleValue = length;
        }

        /// <summary>
        /// propValue is the replacement, not the value tested. The stored property is checked, and
        /// if it is zero or negative a warning is shown and propValue is written. Example: a stored
        /// 0 with propValue 25 becomes 25.
        /// </summary>
        public void CheckForZeroValue(String propName, double propValue)
        {
            IECPropertyValue ecPropValue = this._bmECObject.Instance.GetPropertyValue(propName);

            if (ecPropValue != null)
            {
                if (ecPropValue.DoubleValue <= 0.0)
                {
                    api.ShowWarningMessage(propName + CommonLocalized.VALUE_SET_IS_INVALID + propName + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, propName + CommonLocalized.VALUE_SET_IS_INVALID);
                    ecPropValue.DoubleValue = propValue;
                }
            }
        }

        /// <summary>
        /// Works like CheckForZeroValue but with a threshold: a stored value at or below baseValue
        /// is replaced. Example: with baseValue 10, a stored 10 or 8 becomes propValue while 12
        /// stays.
        /// </summary>
        public void CheckForInvalidValue(String propName, double baseValue, double propValue)
        {
            IECPropertyValue ecPropValue = this._bmECObject.Instance.GetPropertyValue(propName);

            if (ecPropValue != null)
            {
                if (ecPropValue.DoubleValue <= baseValue)
                {
                    api.ShowWarningMessage(propName + CommonLocalized.VALUE_SET_IS_INVALID + propName + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, propName + CommonLocalized.VALUE_SET_IS_INVALID);
                    ecPropValue.DoubleValue = propValue;
                }
            }
        }

        public void SetTypeAndSymbology(ref List<ElementHolder> graphics)
        {
            //As the original catalog part elements are also gathered, we are setting the symbology only for the gathered elements.
            foreach (ElementHolder graphicElement in graphics)
            {
                // Null entries are skipped here, but the whole list, nulls included, is passed to
                // the symbology call.
                if (graphicElement != null)
                    graphicElement.SetGraphicsType(BMdGraphicsType.Physical, false);

            }

            // Symbology is applied with the Servicing basis from this support's object, after
            // every non-null element has been typed as physical.
            Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(graphics, 0, -1, BMSymbolBasisType.Servicing, this._bmECObject);
        }

        #region IBMechComponent Members

        /// <summary>
        /// Must be set before Setup or any lookup runs, because those read it without checking for
        /// null.
        /// </summary>
        public IBMECObject BMECObject
        {
            get { return _bmECObject; }
            set { this._bmECObject = value; }
        }

        /// <summary>
        /// Dimensions, drawing symbols, key points and labels are not supported; these four members
        /// throw with the Exception_Unimplemented message.
        /// </summary>
        public List<ElementHolder> CreateDimensions()
        {
            throw new Exception(Constants.Exception_Unimplemented);
        }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            throw new Exception(Constants.Exception_Unimplemented);
        }

        public List<ElementHolder> CreateKeyPoints()
        {
            throw new Exception(Constants.Exception_Unimplemented);
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            throw new Exception(Constants.Exception_Unimplemented);
        }

        public ushort Discipline
        {
            get { return _discipline; }
            set { _discipline = value; }
        }

        /// <summary>
        /// Returns a new empty list on each get, so entries a caller adds are not kept.
        /// </summary>
        public List<BMechEndData> EndDataCollection
        {
            get
            {
                return new List<BMechEndData>();
            }
        }

        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        public bool IsFlowBreak()
        {
            return false;
        }

        /// <summary>
        /// Returns the live list, so callers see and can change the same list the constructor made.
        /// </summary>
        public List<Port> Ports
        {
            get { return _fluidPorts; }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own list. Otherwise it returns whatever the
        /// subclass constructor assigned, which may be null.
        /// </summary>
        public virtual List<PlacementPoint> PlacementPoints
        {
            get { return _placementPoints; }
        }

        /// <summary>
        /// Default answers are no conversion and no centreline traversal; subclasses may override
        /// both.
        /// </summary>
        public virtual bool Convert()
        {
            return false;
        }

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }

        #endregion

    }
}
