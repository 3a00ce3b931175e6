using BMECH = Bentley.Building.Mechanical.Components;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;
using System.Reflection;

using System.Windows.Forms;

using Bentley.Ustn;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects;

using Bentley.EC.Persistence;
using Bentley.ECSystem.Repository;
using Bentley.ApplicationFramework.Interfaces;
using Bentley.Plant.Utilities;


namespace Bentley.Building.Mechanical.Api
    {
    public partial class BMECApi : IDisposable
        {
        // stdmdlbltin.dll's functions, forwarded to the host stand-in
        private static unsafe double mdlModelRef_getSubPerMaster(DgnModelRef* modelRef) => Mdl.mdlModelRef_getSubPerMaster(modelRef);

        private static unsafe double mdlModelRef_getUorPerSub(DgnModelRef* modelRef) => Mdl.mdlModelRef_getUorPerSub(modelRef);

        /// <summary>
        /// BMECApi function that checks if the given instance is defined as a specified class
        /// </summary>
        /// <param name="instanceClass">instance of a class</param>
        /// <param name="className">the name of the class to check</param>
        /// <param name="checkBaseClasses">true to recurse the base classes to check</param>
        /// <returns> true if the given class is a match; otherwise false</returns>
        public bool InstanceDefinedAsClass(IECClass instanceClass, string className, bool checkBaseClasses)
            {
            // The result stays false when the class is null or the name is empty, so the hierarchy
            // is never searched.
            bool result = false;

            // check if there is a match
            if ((null != instanceClass) && !string.IsNullOrEmpty(className))
                {
                // checkBaseClasses decides whether base classes are searched as well.
                result = ClassDefinedInParentHierarchy(instanceClass, className, checkBaseClasses);
                }

            return result;
            }

        /// <summary>
        /// BMECApi function that checks if the given instance is defined as a specified class
        /// </summary>
        /// <param name="instance">instance of a class</param>
        /// <param name="className">the name of the class to check</param>
        /// <param name="checkBaseClasses">true to recurse the base classes to check</param>
        /// <returns> true if the given class is a match; otherwise false</returns>
        public bool InstanceDefinedAsClass(IECInstance instance, string className, bool checkBaseClasses)
            {
            // instance must not be null, because only a null class is filtered by the overload
            // called here.
            return InstanceDefinedAsClass(instance.ClassDefinition, className, checkBaseClasses);
            }

        /// <summary>Checks the class of the instance and its base classes.</summary>
        public bool InstanceDefinedAsClass(IECInstance instance, string className)
            {
            // checkBaseClasses defaults to true, so derived classes match too.
            return InstanceDefinedAsClass(instance, className, true);
            }

        /// <summary>
        /// Checks if the given instance is a graphical area instance.
        /// </summary>
        /// <param name="instance">instance to check</param>
        /// <returns>true if the instance is a graphical area; otherwise false</returns>
        public bool IsGraphicalAreaInstance(IECInstance instance)
        {
            // make sure an instance is specified
            if (null == instance)
            {
                return false;
            }

            // check the class of the instance
            return IsGraphicalAreaClass(instance.ClassDefinition);
        }

        /// <summary>
        /// Checks if the given class is a graphical area class.
        /// </summary>
        /// <param name="ecClass">class to check</param>
        /// <returns>true if the class is a graphical area; otherwise false</returns>
        public bool IsGraphicalAreaClass(IECClass ecClass)
        {
            BMECInstanceManager instanceManager;
            if (null == ecClass)
            {
                return false;
            }

            // make sure it is derived from the area class
            instanceManager = BMECInstanceManager.Instance;
            // Classes derived from AREA_CLASS qualify as well, not only AREA_CLASS itself.
            if (!ecClass.Is(instanceManager.Schema["AREA_CLASS"]))
            {
                return false;
            }
            
            // pass it on to see if this class is graphical
            return IsGraphical(ecClass);
            }

        /// <summary>
        /// Checks if the given class meets our definition of graphical.
        /// </summary>
        /// <param name="ecClass">class to check</param>
        /// <returns>true if the class is graphical; otherwise false</returns>
        public bool IsGraphical(IECClass ecClass)
        {
            Boolean isGraphical = false;

            if (null == ecClass)
            {
                return false;
            }

            // look for the creation attribute, and any class other than non graphical that is graphical
            IECInstance attribute = ecClass.GetCustomAttributes("CREATION_ATTRIBUTE");
            // Classes with a creation attribute are graphical unless CLASS_NAME is missing, null
            // or "nongraphical". Classes without the attribute are graphical only when named
            // exactly INTELLIGENT_LINE.
            if (null != attribute)
            {
                IECPropertyValue className = attribute.FindPropertyValue("CLASS_NAME", true, false, false);
                // ToLower makes the comparison case-insensitive, so "NonGraphical" also counts as
                // non-graphical.
                if ((null != className) && (!className.IsNull) && ("nongraphical" != className.StringValue.ToLower()))
                {
                    isGraphical = true;
                }
            }
            else
            {
                if (ecClass.Name == "INTELLIGENT_LINE")
                {
                    isGraphical = true;
                }
            }
                
            return isGraphical;
        }

        /// <summary>
        /// Checks if an object is contained in the list.
        /// </summary>
        ///<param name="connObject">object to check for</param>
        ///<param name="objectList">list of objects to check</param>
        /// <returns>true if the object is contained in the list</returns>
        public bool ObjectContained(BMECObject connObject, List<BMECObject> objectList)
            {
            // look for a match
            foreach (var obj in objectList)
            {
                // Objects match by InstanceId, not by reference, so two wrappers of the same
                // instance count as contained. Both arguments must be non-null, and an empty list
                // gives false.
                if (connObject.Instance.InstanceId == obj.Instance.InstanceId)
                {
                    return true;
                }
            }

            // no match found
            return false;
            }

        /// <summary>
        /// Gets the model and element ref for the given instance.
        /// </summary>
        /// <param name="modelRef">output modelRef information</param>
        /// <param name="elementRef">output elementRef information</param>
        /// <param name="localKey">output globalKey information</param>
        /// <param name="instance">instance to get corresponding modelRef/elementRef/localKey info from</param>
        /// <returns>true if the information was found; otherwise false</returns>
        public unsafe bool GetElementRefInfo(out DgnModelRef* modelRef, out IElementRef* elementRef, out string localKey, IECInstance instance)
            {
            bool ret = false;

            // The outputs are cleared first, so a null instance leaves all three null and returns
            // false.
            modelRef = null;
            elementRef = null;
            localKey = null;
             
            if (null != instance)
               {
               // The lookup itself is done by the overload that takes the InstanceId.
               ret = GetElementRefInfo(out modelRef, out elementRef, out localKey, instance.InstanceId);
               }
            
            return ret;
            }
        
        /// <summary>
        /// Checks if equipment is spec driven
        /// </summary>
        /// <param name="instance">instance to check</param>
        /// <returns>true if instance is spec driven</returns>
        public bool IsSpecDrivenEquip(IECInstance instance)
            {
            bool ret = false;
            
            if (null == instance)
                return false;
            
            // loop thru properties checking property name
            foreach (IECProperty prop in instance.ClassDefinition)
                {
                // Only the presence of a property named Read_From_Spec matters, not its value. The
                // name comparison is case-sensitive.
                if ("Read_From_Spec" == prop.Name)
                    {
                    return true;
                    }
                }
              
            return ret;
            }
            
        /// <summary>
        /// Determines if the placement is valid.
        /// </summary>
        /// <param name="existingComp">existing component</param>
        /// <param name="existingCompPort">existing component port</param>
        /// <param name="newComp">new component</param>
        /// <param name="newCompPort">new component port</param>
        /// <param name="showWarningDialog">true to allow showing warning dialog</param>
        /// <returns>true if the position placement is valid, otherwise false</returns>
        public bool ValidatePlacementCriteria(BMECObject existingComp, BMECH.Port existingCompPort, BMECObject newComp, BMECH.Port newCompPort, int showWarningDialog)
        {
            // This overload always generates joint errors.
            return ValidatePlacementCriteria(existingComp, existingCompPort, newComp, newCompPort, showWarningDialog, true);
        }

        /// <summary>
        /// Determines if the placement is valid.
        /// </summary>
        /// <param name="existingComp">existing component</param>
        /// <param name="existingCompPort">existing component port</param>
        /// <param name="newComp">new component</param>
        /// <param name="newCompPort">new component port</param>
        /// <param name="showWarningDialog">true to allow showing warning dialog</param>
        /// <param name="showJointErrors">indicates whether or not validation errors should be generated</param>
        /// <returns>true if the position placement is valid, otherwise false</returns>
        public bool ValidatePlacementCriteria(BMECObject existingComp, BMECH.Port existingCompPort, BMECObject newComp, BMECH.Port newCompPort, int showWarningDialog, bool showJointErrors)
            {
            // If any argument is missing, the placement counts as valid rather than failing.
            if ((null != existingComp) && (null != existingCompPort) && (null != newComp) && (null != newCompPort))
                {
                // skip validation if the variable to check is not set 
                IToolStateInstance enableValidation = _toolStateInstanceContainer["CONNECTION_VALIDATION"];
                // Only the exact string "false" disables validation. A missing state or any other
                // value keeps validation on.
                if ((null != enableValidation) && ("false" == enableValidation.Value))
                    return true;
                    
                // setup things to do validation
                IECInstance existingEquip = existingComp.Instance;
                IECInstance existingPort = existingCompPort._instance;
                IECInstance newEquip = newComp.Instance;
                IECInstance newPort = newCompPort._instance;

                // call U&I shared function
                if ((null != newEquip) && (null != newPort) && (null != existingEquip) && (null != existingPort))
                    {
                    JointValidation.WarningDialogOptions showWarning = JointValidation.WarningDialogOptions.NeverShow;
                    // Only 1 and 2 map to dialog options. 0 and any other value give NeverShow.
                    if (showWarningDialog == 1)
                        {
                        showWarning = JointValidation.WarningDialogOptions.ShowOnAttributeMismatch;
                        }
                    else if (showWarningDialog == 2)
                        {
                        showWarning = JointValidation.WarningDialogOptions.DonotShowOnOptionalAttributeMismatch;
                        }
                    
                    return JointValidation.ValidateComponents(existingEquip, existingPort, newEquip, newPort, showWarning, false, showJointErrors);
                    }
                // A port or component without an instance also passes validation.
                return true;
                }
            return true;
            }
        
        /// <summary>
        /// Get scale factor between subunits and mastterunits
        /// </summary>
        /// <param name="instance">instance to get datafile information for</param>
        /// <returns>scale factor between subunits and mastterunits</returns>
        public unsafe double GetBMechSubUnitsScale(IECInstance instance)
            {    
            DgnModelRef* modelRef;
            IElementRef* elementRef;
            string localKey = null;
            
            elementRef = null;
            modelRef = null;
            
            Instance.GetElementRefInfo(out modelRef, out elementRef, out localKey, instance);
                        
            // Gives sub units per master unit of the model holding the instance. For example, with
            // master units in meters and sub units in millimeters it returns 1000.
            return mdlModelRef_getSubPerMaster(modelRef);
            }
        
        /// <summary>
        /// Get scale factor between uro and subunits
        /// </summary>
        /// <param name="instance">instance to get datafile information for</param>
        /// <returns>scale factor between uro and subunits</returns>
        public unsafe double GetBMechUroUnitsScaleInSunUnits(IECInstance instance)
            {
            DgnModelRef* modelRef;
            IElementRef* elementRef;
            string localKey = null;
            
            elementRef = null;
            modelRef = null;
            
            Instance.GetElementRefInfo(out modelRef, out elementRef, out localKey, instance);

            // Gives UORs per sub unit of the model holding the instance.
            return mdlModelRef_getUorPerSub(modelRef);
            }
                     
        /// <summary>
        /// Updates the instance from spec.
        /// </summary>
        /// <param name="Instance">the instance to update</param>
        /// <returns>the updated instance</returns>
        public IECInstance UpdateInstanceFromSpec(IECInstance Instance)
            {
            return _specProcessor.UpdateInstanceFromSpec(Instance);
            }
                
        /// <summary>
        /// Gets the property value for the element ref.
        /// </summary>
        /// <param name="elementRef">elementRef to get the value for</param>
        /// <param name="modelRef">modelRef to get the value for</param>
        /// <param name="propertyName">name of the property</param>
        /// <returns>value of the desired property</returns>
        public unsafe string GetInstancePropertyValue(IElementRef* elementRef, DgnModelRef* modelRef, string propertyName)
            {
            IECPropertyValue propertyValue;
            IECInstance instance;
            // An empty string is returned when the instance is not found, the name is empty, or
            // the property is missing.
            string result = "";
            
            // get the instance
            instance = FindQueriedInstance(elementRef, modelRef);

            // make sure instance was found, and it has the specified property
            if ((instance != null) && (null != propertyName) && ("" != propertyName))
                {
                propertyValue = instance.GetPropertyValue(propertyName);
                if (null != propertyValue)
                    {
                    result = propertyValue.StringValue;
                    }
                }
            
            // return our last value
            return result;
            }

        /// <summary>
        /// Checks if the changed valuew is one of the setable dimensions 
        /// </summary>
        /// <param name="propValue">property value that changed</param>
        /// <returns>true if the value changed is one of the dimensions</returns>
        public bool dimensionValueChanged(IECPropertyValue propValue)
            {
            string propName;
            
            // see if we are changing height, width, or diameter
            propName = propValue.Property.Name;
            // The names are compared exactly. These four edits let updateHVACComponent query the
            // spec when there is no modify tool.
            return ((propName == "MAIN_DIAMETER") || (propName == "MAIN_WIDTH") || (propName == "MAIN_HEIGHT") || (propName == "NOMINAL_DIAMETER"));
            }
        
        /// <summary>
        /// Updates the instance inside the BMECObject.
        /// </summary>
        /// <param name="changedValue">the IECPropertyValue of the changed property</param>
        /// <param name="object">the BMECObject (component) to update</param>
        /// <param name="modifyTool">true if there is a modify tool to update</param>
        /// <param name="showDialog">true to show the dialog if there are multiple match</param>
        /// <returns>an integer return code</returns>
        public int updateHVACComponent(IECPropertyValue changedValue, BMECObject @object, bool modifyTool, bool showDialog)
            {
            if (null != changedValue)
                {
                // is this our shape/orientation format edit?
                if ((changedValue.Property.Name == "DUCT_WIDTH") || (changedValue.Property.Name == "DUCT_HEIGHT"))
                    {
                    // Duct width and height edits return 32768 without querying the spec.
                    return 32768;
                    }
                // duct shape
                if (null != @object.Instance.GetPropertyValue("DUCT_WIDTH"))
                    {
                    // On instances that have DUCT_WIDTH, MAIN_WIDTH and MAIN_HEIGHT edits also
                    // skip the spec query.
                    if ((changedValue.Property.Name == "MAIN_WIDTH") || (changedValue.Property.Name == "MAIN_HEIGHT"))
                        return 32768;
                    }
                if ((changedValue.Property.Name == "ANGLE") || (changedValue.Property.Name == "BRANCH1_ANGLE") || (changedValue.Property.Name == "TYPE"))
                    {
                    // Angle and type edits force the selection dialog on, even if the caller
                    // passed false.
                    showDialog = true;
                    }
                }
            // Instances with SPEC_FORMULA never go through the spec update. This check runs even
            // when changedValue is null.
            if (null != @object.Instance.GetPropertyValue("SPEC_FORMULA"))
                {
                return 32768;
                }
            
            IECInstance newInstance;
            string saveCompType2 = "", compType, saveType = "";
            double length, origHeight;
            
            // -1 stays when the instance has no LENGTH property.
            length = -1;
            
            string specName = @object.GetStringValue("SPECIFICATION");
                        
            IECPropertyValue readFromSpec;
            // if this is an instance place attribute, change to our current spec name
            readFromSpec = @object.Instance.GetPropertyValue("Read_From_Spec");
            // The current spec name is used only when Read_From_Spec exists and SPECIFICATION is
            // empty.
            if ((null != readFromSpec) && ("" == specName))
                specName = CurrentSpecName;
                
            // With no spec name nothing is queried and 32768 is returned.
            if ("" == specName)
                {
                return 32768;
                }

            compType = @object.GetStringValue("COMPONENT_SHAPE");
                        
            // override the component shape from the spec with the "shape" connection
            // shape is rectangular, round, oval
            IECPropertyValue shapeProp = @object.Instance.GetPropertyValue("CONNECTION_TYPE");
            if ((null != shapeProp) && (!shapeProp.IsNull))
                {
                // The connection type overrides the shape only when the instance has no
                // FRAME_WIDTH. saveType is then also sent in the query as CONNECTION_TYPE.
                if (null == @object.Instance.GetPropertyValue("FRAME_WIDTH"))
                    {
                    saveType = shapeProp.StringValue;
                    compType = saveType;

                    @object.SetStringValue("COMPONENT_SHAPE", saveType);
                    shapeProp.StringValue = saveType;
                    showDialog = true;
                    }
                }
            
            // for a flange, we need to keep it off the spec updating as nermal. but we will need to
            // keep certain input data
            IECPropertyValue type = @object.Instance.GetPropertyValue("COMPONENT_TYPE");
            if (null != type)
                {
                // COMPONENT_TYPE is saved before the spec copy so it can be restored afterwards.
                saveCompType2 = type.StringValue;
                }

            // if there is no modify tool, make we will need to know if there is an attribute that was edited
            // (that would have activated the modify tool)
            if (!modifyTool)
                {
                 // Without a modify tool, only these edits go on to the spec query. Any other
                 // edit, or a null changedValue, returns 32768 here.
                 if (null != changedValue && (changedValue.Property.Name == "CONNECTION_TYPE" || changedValue.Property.Name == "ANGLE" ||
                    changedValue.Property.Name == "TYPE" || changedValue.Property.Name == "BRANCH1_ANGLE" ||
                    changedValue.Property.Name == "BRANCH_TYPE" ||
                    changedValue.Property.Name == "RUN_DIAMETER" || changedValue.Property.Name == "BRANCH_DIAMETER" || changedValue.Property.Name == "BRANCH1_DIAMETER" || changedValue.Property.Name == "BRANCH2_DIAMETER" ||
                    dimensionValueChanged(changedValue)))
                    {
                    // ones to ignore not the ones to watch DIAMETER RADIUS OUTER_DIAMETER NOMAINAL_DIAMETER WIDTH HEIGHT OUTER_WIDTH, OUTER_HEIGHT
                    showDialog = true;
                    }
                else
                    {
                    return 32768;
                    }
                }

            // use this in case there are multiple matches and we are transitioning a fitting to be displayed,
            // we want to match with the length
            IECPropertyValue numProp = @object.Instance.GetPropertyValue("LENGTH");
            if (null != numProp)
                {
                // The length is saved before the copy and restored later for offsets and for
                // results whose length is zero.
                length = numProp.DoubleValue;
                }

            // get our current number
            string number = "";
            IECPropertyValue num = @object.Instance.GetPropertyValue("NUMBER");
            if (null != num)
                {
                // The number is saved so the spec copy leaves the component number unchanged.
                number = num.StringValue;
                }

            // Construct our Query Schema
            Hashtable queryValues = new Hashtable();

            // only send dimensions if there is no spec formula (e.g, for offset)
            if ("ROUND" == compType)
                {
                double diameter = @object.GetDoubleValue("MAIN_DIAMETER");
                queryValues.Add("MAIN_DIAMETER", diameter);
                }
            else if (("OVAL" == compType) || ("RECTANGULAR" == compType))
                {
                queryValues.Add("MAIN_HEIGHT", @object.GetDoubleValue("MAIN_HEIGHT"));
                queryValues.Add("MAIN_WIDTH", @object.GetDoubleValue("MAIN_WIDTH"));
                }
           
            IECPropertyValue angle = @object.Instance.GetPropertyValue("ANGLE");
            if (null != angle)
                {
                queryValues.Add("ANGLE", angle.DoubleValue);
                }
                
            // branch 1, used by imperials only
            IECPropertyValue branch1Angle = @object.Instance.GetPropertyValue("BRANCH1_ANGLE");
            if (null != branch1Angle)
                {
                queryValues.Add("BRANCH1_ANGLE", branch1Angle.DoubleValue);
                }
                                
            IECPropertyValue runAngle = @object.Instance.GetPropertyValue("RUN_DIAMETER");
            if (null != runAngle)
                {
                // for round elbows pass the operational run diameter (changed at the nominal property) to the spec
                if (InstanceDefinedAsClass(@object.Instance, "HVAC_ROUND_ELBOW", true))
                    {
                    // Round elbows send their current MAIN_DIAMETER under the RUN_DIAMETER key
                    // instead of the stored RUN_DIAMETER value.
                    queryValues.Add("RUN_DIAMETER", @object.GetDoubleValue("MAIN_DIAMETER"));
                    }
                else if(null == shapeProp)  // no explicit run diameter for tees and wyes that have a connection type
                    {
                    // This applies only when the CONNECTION_TYPE property does not exist at all. A
                    // property that exists but holds null still suppresses RUN_DIAMETER.
                    queryValues.Add("RUN_DIAMETER", runAngle.DoubleValue);
                    }
                }
                
            IECPropertyValue branchAngle = @object.Instance.GetPropertyValue("BRANCH_DIAMETER");
            if (null != branchAngle)
                {
                queryValues.Add("BRANCH_DIAMETER", branchAngle.DoubleValue);
                }

            // branch 1, used by imperials only
            IECPropertyValue branch1AngleAlt = @object.Instance.GetPropertyValue("BRANCH1_DIAMETER");
            if (null != branch1AngleAlt)
                {
                queryValues.Add("BRANCH1_DIAMETER", branch1AngleAlt.DoubleValue);
                }

            // branch 2 - used by imperials only
            IECPropertyValue branch2AngleAlt = @object.Instance.GetPropertyValue("BRANCH2_DIAMETER");
            if (null != branch2AngleAlt)
                {
                queryValues.Add("BRANCH2_DIAMETER", branch2AngleAlt.DoubleValue);
                }

            // HVAC offsets used to have a type for determining rise/offset, now we pass it for rectangular offsets
            IECPropertyValue riseTypeProp = @object.Instance.GetPropertyValue("RISE_OFFSET");
            if (null != riseTypeProp)
                {
                // RISE_OFFSET only gates the query. Its own value is never sent, only TYPE.
                riseTypeProp = @object.Instance.GetPropertyValue("TYPE");
                if (null != riseTypeProp)
                    {
                    queryValues.Add("TYPE", riseTypeProp.StringValue);
                    }
                }
            
            // pass it as part of the query
            IECPropertyValue branchTypeProp = @object.Instance.GetPropertyValue("BRANCH_TYPE");
            if (null != branchTypeProp)
                {
                queryValues.Add("BRANCH_TYPE", branchTypeProp.StringValue);
                }
                
            if (saveType != "")
                queryValues.Add("CONNECTION_TYPE", saveType);
                
                        
            // run a query
            ECInstanceList results = RunSpecQuery(@object.Instance.ClassDefinition, queryValues, specName, showDialog, "");
            
            if (null != results)
                {
                // With zero matches the identifying properties are blanked and the instance is
                // left otherwise unchanged.
                if (0 == results.Count)
                    {
                    IECPropertyValue manProp;
                    IECPropertyValue dtcProp;
                    IECPropertyValue descProp;
                    IECPropertyValue specProp;
                    manProp = @object.Instance.GetPropertyValue("MANUFACTURER");
                    dtcProp = @object.Instance.GetPropertyValue("DEVICE_TYPE_CODE");
                    descProp = @object.Instance.GetPropertyValue("DESCRIPTION");
                    specProp = @object.Instance.GetPropertyValue("SPECIFICATION");
                    if (null != manProp)
                    {
                        manProp.StringValue = "";
                    }
                    if (null != dtcProp)
                    {
                        dtcProp.StringValue = "";
                    }
                    if (null != descProp)
                    {
                        descProp.StringValue = "";
                    }
                    if (null != specProp)
                    {
                        specProp.StringValue = "";
                    }
                    
                    return 32768;
                    }
                
                newInstance = null;
                // matchHeight starts as the instance's own height, so with a single match the
                // height written back after the copy is the original one, not the spec's.
                double matchHeight = @object.GetDoubleValue("MAIN_HEIGHT");
                
                if (1 == results.Count)
                    {
                    newInstance = results[0];
                    }
                else
                    {
                    // if there are multiple matches we should match on height if the fitting is not round.
                    // loop through list finding the match to our height coming from the attribute
                    double newHeight;
                    double newValue;
                    // For non-round results the one whose MAIN_HEIGHT is closest to the original
                    // wins, and a strict "<" keeps the earlier one on a tie. With an original
                    // height of 12 and results of 10 and then 14, both differ by 2, so the 10
                    // result is kept. Every result must carry MAIN_HEIGHT for this loop.
                    double minValue = 4294967295;
                    origHeight = matchHeight;
                    foreach (IECInstance result in results)
                        {
                        // Round fittings take the first result, because height does not take part
                        // in the match.
                        if ("ROUND" == compType)
                            {
                            newInstance = result;
                            break;
                            }
                            
                        newHeight = result["MAIN_HEIGHT"].DoubleValue;
                        newValue = Math.Abs(newHeight - origHeight);
                        if (newValue < minValue)
                            {
                            newInstance = result;
                            minValue = newValue;
                            matchHeight = newHeight;
                            }
                        }
                    }
                    
                if (null != newInstance)
                    {
                    // transfer the results
                    CopyInstanceData(@object.Instance, newInstance);
                    
                    // get the relationships of the new instance
                    IEnumerable<IECRelationshipInstance> relationships = newInstance.GetRelationshipInstances();
                    
                    // now iterate the HVAC ports and copy the corresonding port
                    int i = 0;
                    // Ports are paired by position: the i-th HVAC_COMPONENT_HAS_PORT relationship
                    // goes to Ports[i], and relationships of other classes do not advance i. The
                    // object needs at least as many ports as the result has port relationships.
                    foreach (IECRelationshipInstance relInst in relationships)
                        {
                        // make sure we have a children relationship
                        string relName = relInst.ClassDefinition.Name;
                        if (relName == "HVAC_COMPONENT_HAS_PORT")
                            {
                            BMECH.Port mergedPort = @object.Ports[i];
                            i++;
                            
                            // copy the port data
                            CopyInstanceData(mergedPort.Instance, relInst.Target);
                            }
                        }
                                       
                    // now that they are copied set the ones we don't want copied over. the query will return
                    // a placed fitting for the orientation we want to keep
                    IECPropertyValue height = @object.Instance.GetPropertyValue("MAIN_HEIGHT");
                    if (null != height)
                        {
                        // This restores the matched height: the closest result's height, or the
                        // original one when there was a single match or a round shape.
                        height.DoubleValue = matchHeight;
                        } 
                    
                    IECPropertyValue shape = @object.Instance.GetPropertyValue("COMPONENT_SHAPE");
                    if (null != shape)
                        {
                        // This restores the shape used for the query, including a CONNECTION_TYPE
                        // override.
                        shape.StringValue = compType;
                        } 
                    
                    // make sure we leave the number as is
                    IECPropertyValue numAttr = @object.Instance.GetPropertyValue("NUMBER");
                    if (null != numAttr)
                        {
                        numAttr.StringValue = number;
                        }
                    
                    if (null != @object.Instance.GetPropertyValue("COMPONENT_TYPE"))
                        @object.Instance["COMPONENT_TYPE"].StringValue = saveCompType2;

                    // handle our offset, we do not want to lose the length
                    if (InstanceDefinedAsClass(@object.Instance, "HVAC_ROUND_OFFSET", true))
                        {
                        // Offsets always get the saved length back, whatever the spec returned.
                        @object.Instance["LENGTH"].DoubleValue = length;
                        }
                    else
                        {
                        // handle the cases where we have the length in some existing HVAC objects somewhere (e.g for reducers we start with length)
                        numProp = @object.Instance.GetPropertyValue("LENGTH");
                        // Other classes keep the spec length unless it is zero, in which case the
                        // saved length is used.
                        if ((null != numProp) && (0 == numProp.DoubleValue))
                            {
                            @object.Instance["LENGTH"].DoubleValue = length;
                            }
                        }
                    } 
                // The list is cleared and disposed only on this branch, where results is not null.
                results.Clear();
                IDisposable disposableResults = results as IDisposable;
                if (null != disposableResults)
                    {
                    disposableResults.Dispose();
                    }
                }
            else
                {
                // A null result means no query result list was produced. The user is warned, and 0
                // is still returned.
                SendToMessageCenter(MessageCenterAction.Message_Warning, GetLocalizedString("ComponentNotFoundInSpec"));
                }
                // 0 is returned after a query attempt, whether or not any data was copied.
                return 0;
            } 

        /// <summary>
        /// Gets a localized string for the provided key.
        /// </summary>
        /// <param name="key">
        /// The key of the string to be localized.
        /// </param>
        /// <returns>
        /// A string for the provided key.
        /// </returns>
        public string GetLocalizedString(string key)
            {
            // make sure the string is valid
            if (null == key)
                return null;
            // An empty key returns "" without loading any resources.
            if (0 == key.Length)
                return "";
                
            // if the resource manager has not been created yet, create it before looking
            if (null == _resourceManager)
                {
                // The manager is created once, on first use, and looks up "LocalizableStrings" in
                // this assembly.
                _resourceManager = new ResourceManager("LocalizableStrings", Assembly.GetExecutingAssembly());
                }
                    
            string localString;
            ResourceManager resMan = _resourceManager;
            if (null == resMan)
                        {
                return string.Format("XX-{0}-XX", key);
                }
            localString = resMan.GetString(key);
            // A missing key yields a marker instead of null. For example, the key "Foo" gives
            // "XX-Foo-XX", which makes an absent entry visible.
            return (null != localString) ? localString : string.Format("XX-{0}-XX", key);
            }
        
        /// <summary>
        /// Deletes all the objects related to another object.
        /// </summary>
        /// <param name="instance">instance of the object, all other objects related to should be deleted</param>
        public void DeleteAllRelatedObjects(IECInstance instance)
            {
            if (null != instance)
                {
                // load related objects
                ECInstanceList relatedInstances = GetAllRelatedInstance(instance, true);

                // now delete related objects
                ChangeSet deleteChanges = new ChangeSet();
                foreach (IECInstance relInstance in relatedInstances)
                    {
                    // skip the instance itself
                    if (instance.InstanceId != relInstance.InstanceId)
                        {
                        deleteChanges.Add(relInstance, ChangeSetElementState.DELETED);
                        }
                    }
                    
                if (deleteChanges.Count > 0)
                    {
                    // The commit happens only when there is something to delete.
                    BMPersistenceService.CommitChangeSet(Connection, deleteChanges);
                    }
                // The change set is disposed whether or not it was committed.
                deleteChanges.Dispose();
                }
            }
        
        /// <summary>
        /// Handler of the change discpline event. Sets the new 
        /// discipline and fires the change discipline event armed
        /// by the application
        /// </summary>
        /// <param name="newDiscipline">new discipline to set</param>
        public void ChangeDiscipline(UInt16 newDiscipline)
            {            
            // With no handler armed the value is set unconditionally, even when it is unchanged.
            if (null == _eventManager.DisciplineChangeEvent)
                {
                // no event armed, just set the new value
                _currentDiscipline = newDiscipline;
                }
            else
                {
                // change the discipline
                UInt16 oldDiscipline = _currentDiscipline;
                // Setting the same discipline again fires no event.
                if (oldDiscipline != newDiscipline)
                    {
                    DisciplineChangeEventArgs changeEventArgs = new DisciplineChangeEventArgs(oldDiscipline, newDiscipline);
                    _eventManager.DisciplineChangeEvent(this, changeEventArgs);                        
                    // Handlers can veto the change by leaving AllowChange false, which keeps the
                    // old discipline.
                    if (changeEventArgs.AllowChange)
                        {
                        _currentDiscipline = newDiscipline;
                        }
                    }
                }
            // This runs on every call, so NetworkSysInfo mirrors the result even after a veto.
            NetworkSysInfo.Discipline = _currentDiscipline;
            }
            
        /// <summary>
        /// Stores a command to start when the root tool is installed.
        /// </summary>
        public void DeferStartDefaultCommand()
            {
            KeyInCommand("BMECH DEFERDEFAULTCMD");
            }

        /// <summary>
        /// Gets a list of our classes that our defined for our place tools
        /// </summary>
        /// <returns>Returns our list of child classes array</returns>
        public ArrayList GetChildClassesForSelectedComponent()
            {
            ArrayList children;
            
            // see if we have our equipment type tool state
            IToolStateInstance type;
            type = _toolStateInstanceContainer["COMPONENT_TYPE"];
            if (null != type)
                {
                BMECInstanceManager instanceManager;
                instanceManager = BMECInstanceManager.Instance;
                // The result is null when there is no COMPONENT_TYPE tool state.
                children = instanceManager.GetChildClasses(type.Value);
                }
            else
                {
                children = null;
                }
            
            return children;
            }

        /// <summary>
        /// Triggered when the place tool name changes. This function stores the last place choice of the
        /// user to be used in the future. The current place tool names are reused to make sure they are valid.
        /// </summary>
        /// <param name="className">the class name of the currently active command </param>
        public void SetCurrentChildClass(string className)
            {
            BMECInstanceManager instanceManager;
            IToolStateInstance type;
            type = _toolStateInstanceContainer["COMPONENT_TYPE"];
            instanceManager = BMECInstanceManager.Instance;
            // The config variable name is "OPM_" plus the current type; for example, the type
            // ELBOW gives OPM_ELBOW. A COMPONENT_TYPE tool state must exist.
            BMECInstanceManager.SetConfigVariable("OPM_" + type.Value, className);
            }
            
        /// <summary>
        /// Gets the current equipment type for the selected component.
        /// </summary>
        /// <returns>the current equipment type</returns>
        public string GetCurrentClassSelected()
            {
            return _toolStateInstanceContainer["COMPONENT_TYPE"].Value;
            }
            
        /// <summary>
        /// Sets the current equipment type for the selected component.
        /// </summary>
        /// <param name="className">the type of equipment to set as the current class selected. The type is
        /// used as a tool state instance.</param>
        public void SetCurrentClassSelected(string className)
            {
            IToolStateInstance stateInstance = new BMToolStateInstance("COMPONENT_TYPE", "Elbow selected", className);
            // Removing first lets Add replace any previous selection under the same key.
            _toolStateInstanceContainer.Remove("COMPONENT_TYPE");
            _toolStateInstanceContainer.Add("COMPONENT_TYPE", stateInstance);    
        }
        
        /// <summary>
        /// Determines if the end summary is a plain end.
        /// </summary>
        /// <param name="endPrep">the end summary to check</param>
        /// <returns>true if the end preparation is plain, otherwise false</returns>
        public bool IsEndPlain(string endPrep)
            {
            int plain;
            
            // a plain/buttweld prep are always plain
            if (string.IsNullOrEmpty(endPrep))
                return false;
            // The built-in names are compared case-sensitively. Anything else falls back to the
            // configured list, which is case-insensitive.
            if (endPrep.Equals("PLAIN_END") || endPrep.Equals("BUTT_WELD") || endPrep.Equals("BEVELED_END"))
                return true;
                
            // see if the prep is part of the plain end preps array
            plain = CheckUserConfiguration(endPrep, "OPM_CUSTOM_WELD_TYPE_END_PREPS") ? 1 : 0;
            
            return (plain != 0);
            }
        
        /// <summary>
        /// Determines if the end summary is a flanged end.
        /// </summary>
        /// <param name="endPrep">the end summary to check</param>
        /// <returns>true if the end preparation is flanged, otherwise false</returns>
        public bool IsEndFlanged(string endPrep)
            {
            int flanged;
            
            // a flanged/lap joint prep are always flanged
            if (string.IsNullOrEmpty(endPrep))
                return false;
            // The built-in flanged names are compared case-sensitively before the configured list
            // is checked.
            if (endPrep.Equals("FLANGED") || endPrep.Equals("LAP_JOINT_END"))
                return true;
                
            // see if the prep is part of the flanged end preps array
            flanged = CheckUserConfiguration(endPrep, "OPM_CUSTOM_FLANGE_TYPE_END_PREPS") ? 1 : 0;
            
            return (flanged != 0);
            }
        
        /// <summary>
        /// Determines if the end summary is a wafered end.
        /// </summary>
        /// <param name="endPrep">the end summary to check</param>
        /// <returns>true if the end preparation is wafered, otherwise false</returns>
        public bool IsEndWafered(string endPrep)
            {
            int wafered;
            
            // a wafered prep is always a wafer
            if (string.IsNullOrEmpty(endPrep))
                return false;
            // Only the exact string "WAFER" is built in. Other preps depend on the configured
            // list.
            if (endPrep.Equals("WAFER"))
                return true;
  
            // see if the prep is part of the wafer end preps array
            wafered = CheckUserConfiguration(endPrep, "OPM_CUSTOM_WAFER_TYPE_END_PREPS") ? 1 : 0;
            
            return (wafered != 0);
            }

        /// <summary>
        /// Checks the user configuration value of the given variable.
        /// </summary>
        /// <param name="value">value to check against the configuration variable for a match</param>
        /// <param name="configVariable">configuration variable name whose value contains a delimiter separated list</param>
        public bool CheckUserConfiguration(string value, string configVariable)
            {
              BMECInstanceManager  instanceManager = BMECInstanceManager.Instance;
            
            // look for the list from our user configuration
              string list = BMECInstanceManager.FindConfigVariableName(configVariable);
              // An unset or empty variable means there are no custom preps.
              if (string.IsNullOrEmpty(list))
                return false;

            // check against the array insuring it has members
            char[] delimiter = new char[1] { ';' };
            // Empty entries are dropped, then each entry is trimmed and compared
            // case-insensitively; value itself is not trimmed. For example, the list "FOO; BAR;;"
            // gives "FOO" and " BAR", so the value "bar" matches. value must be non-null; the
            // callers above reject null and empty.
            string[] types = list.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            int count = types.Length;
            if (count == 0)
                return false;

            // see if the value is part of the list
            for (int i = 0; i < count; i++)
                {
                if (types[i].Trim().ToUpper().Equals(value.ToUpper()))
                    return true;
                }
            
            return false;
            }

        }
    }
