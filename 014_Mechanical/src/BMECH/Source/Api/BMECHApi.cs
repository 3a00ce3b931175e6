using System;
using System.Collections.Generic;
using System.Diagnostics;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using System.IO;
using Bentley.ECSystem.Repository;
using Bentley.Collections;
using Bentley.Plant.Utilities;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Geometry;
using Bentley.ECSystem;
using System.Runtime.InteropServices;
using Bentley.Plant.TypeConverters;
using Bentley.DGNECPlugin;
using Bentley.OPMS.Client;
using Bentley.OPMS.Client.Common;
using Bentley.Ustn;
using Bentley.OPMS.Common;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.Units;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;
using Bentley.ECUISupport;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation;

//---------------pinvoke signatures----------------
namespace Bentley.Building.Mechanical.Api
    {
    using Bentley.Building.Mechanical.Components;
    using Bentley.EC.Persistence;
    using Bentley.EC.Persistence.Query;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.ECSystem.Repository;
    using Bentley.ECUISupport;
    using Bentley.Geometry;
    using Bentley.MicroStation;
    using Bentley.Plant.TypeConverters;
    using Bentley.Units;
#pragma warning disable 0067, 1591, 0419, 1570
    unsafe partial class Module1 {
        // ustation.dll's mdlView_* functions, forwarded to the host stand-in
        internal  static int mdlView_promote(DynamicViewSettings* dvs) => Mdl.mdlView_promote(dvs);
        internal  static int mdlView_demote(DynamicViewSettings* dvs) => Mdl.mdlView_demote(dvs);
        internal  static int mdlView_getShowCenterlines(DynamicViewSettings* dvs, int* showCenterlines) => Mdl.mdlView_getShowCenterlines(dvs, showCenterlines);
        }
#pragma warning restore 0067, 1591, 0419, 1570
    }
//-----------------------------------------------
namespace Bentley.Building.Mechanical.Api
    {
    using Bentley.Building.Mechanical.Components;
    using Bentley.EC.Persistence;
    using Bentley.EC.Persistence.Query;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.Geometry;

    public partial class BMECApi : IDisposable
        {
        /// <param name="bPolymorphicRel">Pass false by default</param>
        public ECInstanceList GetRelatedInstancesByStrength(IECInstance instance, string relationshipName, StrengthType relationStrength, bool forward, bool bPolymorphicRel)
        {
            ECInstanceList relatedInstances = new ECInstanceList();
            if (null == instance)
                {
                return relatedInstances;
                }

            IECInstance instanceWithRelData = instance;
            if (instance.GetRelationshipInstances().Count == 0)
                {
                instanceWithRelData = FindAllInformationOnInstance(instance);
                }

            foreach (IECRelationshipInstance relationshipInstance in instanceWithRelData.GetRelationshipInstances())
                {
                IECRelationshipClass relClassdef = relationshipInstance.ClassDefinition as IECRelationshipClass;

                if ((int)relationStrength >= 0 && relClassdef.Strength != relationStrength)
                    {
                    continue;
                    }

                bool relFound = false;                  // omit relationships with different names
                if (bPolymorphicRel)
                    {
                    relFound = string.IsNullOrEmpty(relationshipName) || InstanceDefinedAsClass(relationshipInstance, relationshipName, true);
                    }
                else
                    {
                    relFound = string.IsNullOrEmpty(relationshipName) || relClassdef.Name.Equals(relationshipName);
                    }

                if (relFound == true)
                    {
                    if (forward)
                        {
                        if (relationshipInstance.Source == instanceWithRelData)
                            {
                            relatedInstances.Add(relationshipInstance.Target);
                            }
                        }
                    else
                        {
                        if (relationshipInstance.Target == instanceWithRelData)
                            {
                            relatedInstances.Add(relationshipInstance.Source);
                            }
                        }
                    }
                }
            return relatedInstances;
            }

        public ECInstanceList GetRelatedInstancesByStrength(IECInstance instance, string relationshipName, StrengthType relationStrength, bool forward)
        {
            return GetRelatedInstancesByStrength(instance, relationshipName, relationStrength, forward, false);
            }

        public ECInstanceList GetRelatedInstancesByStrength(IECInstance instance, string relationshipName, StrengthType relationStrength)
        {
            ECInstanceList relatedInstances = new ECInstanceList();
            if (null == instance)
                {
                return relatedInstances;
                }

            IECInstance instanceWithRelData = instance;
            if (instance.GetRelationshipInstances().Count == 0)
                {
                instanceWithRelData = FindAllInformationOnInstance(instance);
                }

            foreach (IECRelationshipInstance relationshipInstance in instanceWithRelData.GetRelationshipInstances())
                {
                IECRelationshipClass relClassdef = relationshipInstance.ClassDefinition as IECRelationshipClass;

                if ((int)relationStrength >= 0 && relClassdef.Strength != relationStrength)
                    {
                    continue;
                    }

                bool relFound = false;                  // omit relationships with different names
                relFound = null == relationshipName || relClassdef.Name.Equals(relationshipName) ? true : false;

                if (relFound == true)
                    {
                    if (relationshipInstance.Source == instanceWithRelData)
                        {
                        relatedInstances.Add(relationshipInstance.Target);
                        }
                    else if (relationshipInstance.Target == instanceWithRelData)
                        {
                        relatedInstances.Add(relationshipInstance.Source);
                        }
                    }

                }
            return relatedInstances;
            }

        /// <summary>
        /// Returns the source component, target component, and the name of the relationship.
        /// </summary>
        /// <param name="forward">Only applicable when the parameter relationshipName is not null, if true it searches for component where the source component equals the instance ID and vice versa</param>
        public List<RelationArgs> GetRelationships(IECInstance instance, string relationshipName, bool forward)
        {
            IECInstance instanceWithRelData = instance;
            if (instance.GetRelationshipInstances().Count == 0)
                {
                instanceWithRelData = FindAllInformationOnInstance(instance);
                }

            IECRelationshipInstanceCollection relInstances = instanceWithRelData.GetRelationshipInstances();
            List<RelationArgs> tupleListOfRelationships = new List<RelationArgs>();

            foreach (IECRelationshipInstance relationshipInstance in relInstances)
                {
                // omit relationships with different names
                if (null != relationshipName && !relationshipInstance.ClassDefinition.Name.Equals(relationshipName))
                    {
                    continue;
                    }

                if (forward)
                    {
                    if (relationshipInstance.Source.InstanceId.Equals(instance.InstanceId))
                        {
                        tupleListOfRelationships.Add(new RelationArgs(relationshipInstance.Target, relationshipInstance.ClassDefinition.Name, RelatedInstanceDirection.Forward));
                        }
                    }
                else
                    {
                    if (relationshipInstance.Target.InstanceId.Equals(instance.InstanceId))
                        {
                        tupleListOfRelationships.Add(new RelationArgs(relationshipInstance.Source, relationshipInstance.ClassDefinition.Name, RelatedInstanceDirection.Backward));
                        }
                    }
                }

            return tupleListOfRelationships;
            }

        /// <summary>
        /// Returns the source component, target component, and the name of the relationship for either direction.
        /// </summary>
        public List<RelationArgs> GetRelationships(IECInstance instance, string relationshipName)
        {
            IECInstance instanceWithRelData = instance;
            if (instance.GetRelationshipInstances().Count == 0)
                {
                instanceWithRelData = FindAllInformationOnInstance(instance);
                }

            IECRelationshipInstanceCollection relInstances = instanceWithRelData.GetRelationshipInstances();
            List<RelationArgs> tupleListOfRelationships = new List<RelationArgs>();

            foreach (IECRelationshipInstance relationshipInstance in relInstances)
                {
                // omit relationships with different names
                if (null != relationshipName && !relationshipInstance.ClassDefinition.Name.Equals(relationshipName))
                    {
                    continue;
                    }

                if (relationshipInstance.Source.InstanceId.Equals(instance.InstanceId))
                    {
                    tupleListOfRelationships.Add(new RelationArgs(relationshipInstance.Target, relationshipInstance.ClassDefinition.Name, RelatedInstanceDirection.Forward));
                    }
                else if (relationshipInstance.Target.InstanceId.Equals(instance.InstanceId))
                    {
                    tupleListOfRelationships.Add(new RelationArgs(relationshipInstance.Source, relationshipInstance.ClassDefinition.Name, RelatedInstanceDirection.Backward));
                    }
                }

            return tupleListOfRelationships;
            }

        public void MoveRelationships(string relName, BMECObject objFrom, BMECObject objTo)
        {
            ChangeSet cs = new ChangeSet();
            List<IECInstance> listTargets = new List<IECInstance>();
            IECRelationshipClass ecRelationshipClass = null;

            try
                {
                // Searching the POLYMORPHIC relationship "relationname" starting from the FROM object.
                foreach (IECRelationshipInstance instance in objFrom.Instance.GetRelationshipInstances())
                    {
                    if (InstanceDefinedAsClass(instance, relName, true) && instance.Source.InstanceId.Equals(objFrom.Instance.InstanceId))
                        {
                        cs.Add(instance, ChangeSetElementState.Deleted);
                        listTargets.Add(instance.Target);

                        if (null == ecRelationshipClass)        // keep the relationship definition to create the relationship instances
                            {
                            ecRelationshipClass = (IECRelationshipClass)instance.ClassDefinition;
                            }
                        }
                    }

                if (cs.Count > 0)       // commit changes ... delete the existing POLYMORPHIC relationship instances
                    {
                    BMPersistenceService.CommitChangeSet(this.Connection, cs);
                    }

                cs.Clear();
                // create all corresponding relationship instances between the TO object and the existing targets
                for (int i = 0; i < listTargets.Count; i++)
                    {
                    IECRelationshipInstance toRelationshipInstance = (IECRelationshipInstance)ecRelationshipClass.CreateInstance();
                    toRelationshipInstance.Source = objTo.Instance;
                    toRelationshipInstance.Target = listTargets[i];

                    cs.Add(toRelationshipInstance, ChangeSetElementState.Added);    // add relationship instance to save
                    }

                if (cs.Count > 0)       // commit changes  ... create the new POLYMORPHIC relationship instances
                    {
                    BMPersistenceService.CommitChangeSet(this.Connection, cs);
                    }
                 }
            catch (System.Exception ex)
                {
                System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                throw;
                }

            cs.Dispose();
            }

        public void GetOneDirectionalBackwardRelationships(string className)
            {
            // Build the query to get all the relationship cakculations for specified component, filter by end node
            ECInstanceIdExpression iidExpression = new ECInstanceIdExpression(new string[] { "123" });       // current id is an optional parameter for user defined queries
            IECClass[] classes = new IECClass[] { BMECInstanceManager.Instance.Schema.GetClass(className) };
            ECQuery query = new ECQuery(classes);
            query.SelectClause.SelectAllProperties = false;
            query.WhereClause.Add(iidExpression);

            IExtendedParameters parameters = Bentley.Collections.ExtendedParameters.Create();
            List<String> listOfProviders = new List<string>();
            listOfProviders.Add("Bentley.DGNECPlugin");
            parameters.SetIn(new ProviderFilter(true, listOfProviders));

            using (IDisposable cursor = BMPersistenceService.ExecuteQuery(Connection, query, -1, parameters))
                {
                }
            }
        
        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="fillPreferences">If true the spec query result instance(s) are assumed to be persisted and are filled with the current BMECPreferences values of the current end port. This is to ensure that the selected instance is 100% inline with the current preferences.</param>
        public ECInstanceList RunSpecQuery(IECClass ecClass, double nominalDiameter, string specName, bool displayDialog, bool fillPreferences, string selectionTitle, IECInstance oldInstance)
        {
            if (null == ecClass)
                {
                return null;
                }

            ECInstanceList instances = this._specProcessor.SelectSpec(ecClass, nominalDiameter, specName, displayDialog, selectionTitle);
            if (null == instances)
                {
                return instances;
                }

            if (fillPreferences) // fill instances with the current preferences (if available)
                {
                foreach (IECInstance instance in instances)
                    {
                    this._specProcessor.FillCurrentPreferences(instance, oldInstance);
                    if ((null != specName) && !specName.Equals(String.Empty)) // set specified specification for filled preferences too!
                        {
                        instance["SPECIFICATION"].StringValue = specName;
                        }
                    }
                }

            return instances;
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the types of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="fillPreferences">If true the spec query result instance(s) are assumed to be persisted and are filled with the current BMECPreferences values of the current end port. This is to ensure that the selected instance is 100% inline with the current preferences.</param>
        public ECInstanceList RunSpecQuery(List<IECClass> ecClass, double nominalDiameter, String specName, bool displayDialog, bool fillPreferences, IECInstance oldInstance)
            {
            if (null == ecClass)
                {
                return null;
                }

            ECInstanceList instances = this._specProcessor.SelectSpec(ecClass, nominalDiameter, specName, displayDialog, oldInstance);
            if (null == instances)
                {
                return instances;
                }

            if (fillPreferences) // fill instances with the current preferences (if available)
                {
                foreach (IECInstance instance in instances)
                    {
                    this._specProcessor.FillCurrentPreferences(instance, oldInstance);
                    if ((null != specName) && !specName.Equals(String.Empty)) // set specified specification for filled preferences too!
                        {
                        instance["SPECIFICATION"].StringValue = specName;
                        }
                    }
                }

            return instances;
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="fillPreferences">If true the spec query result instance(s) are assumed to be persisted and are filled with the current BMECPreferences values of the current end port. This is to ensure that the selected instance is 100% inline with the current preferences.</param>
        public ECInstanceList RunSpecQuery(IECClass ecClass, double nominalDiameter, String specName, bool displayDialog, bool fillPreferences, IECInstance oldInstance)
            {
            return this.RunSpecQuery(ecClass, nominalDiameter, specName, displayDialog, fillPreferences, "", oldInstance);
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the types of class instance you are looking for.</param>
        /// <param name="whereClauseList">Specifies the sql where clause entities to apply when filtering the spec query.</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="dialogTitle">Allow to setup a new title for the dialog.</param>
        /// <param name="customSpecSettings">Specifies additional spec properties to be used in the spec query's where clause (e.g. NOMINAL_DIAMETER), can be null.</param>
        public ECInstanceList RunSpecQuery(List<IECClass> ecClass, Hashtable whereClauseList, String specName, bool displayDialog, String dialogTitle, Hashtable customSpecSettings)
        {
            if (null == ecClass || null == whereClauseList)
                {
                return null;
                }

            ECInstanceList instances = this._specProcessor.SelectSpec(ecClass, whereClauseList, specName, displayDialog, dialogTitle, customSpecSettings);
            if (null == instances)
                {
                return instances;
                }

            foreach (IECInstance instance in instances)
                {
                this._specProcessor.FillCurrentPreferences(instance, null);
                if ((null != specName) && !specName.Equals(String.Empty)) // set specified specification for filled preferences too!
                    {
                    instance["SPECIFICATION"].StringValue = specName;
                    }
                }

            return instances;
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="whereClauseList">Specifies the sql where clause entities to apply when filtering the spec query.</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="dialogTitle">Allow to setup a new title for the dialog.</param>
        public ECInstanceList RunSpecQuery(List<IECClass> ecClass, Hashtable whereClauseList, String specName, bool displayDialog, String dialogTitle)
            {
            if (null != ecClass && null != whereClauseList)
                {
                ECInstanceList instances = this._specProcessor.SelectSpec(ecClass, whereClauseList, specName, displayDialog, dialogTitle);
                if (null == instances)
                    {
                    return instances;
                    }

                foreach (IECInstance instance in instances)
                    {
                    this._specProcessor.FillCurrentPreferences(instance, null);
                    if ((null != specName) && !specName.Equals(String.Empty)) // set specified specification for filled preferences too!
                        {
                        instance["SPECIFICATION"].StringValue = specName;
                        }
                    }

                return instances;
                }

            return null;
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="whereClauseList">Specifies the sql where clause entities to apply when filtering the spec query.</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="dialogTitle">Allow to setup a new title for the dialog.</param>
        public ECInstanceList RunSpecQuery(IECClass ecClass, Hashtable whereClauseList, String specName, bool displayDialog, String dialogTitle)
            {
            if (null != ecClass && null != whereClauseList)
                {
                ECInstanceList instances = this._specProcessor.SelectSpec(ecClass, whereClauseList, specName, displayDialog, dialogTitle);
                if (null == instances)
                    {
                    return instances;
                    }

                foreach (IECInstance instance in instances)
                    {
                    this._specProcessor.FillCurrentPreferences(instance, null);
                    if ((null != specName) && !specName.Equals(String.Empty)) // set specified specification for filled preferences too!
                        {
                        instance["SPECIFICATION"].StringValue = specName;
                        }
                    }

                return instances;
                }

            return null;
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClassList">Specifies the types of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="oldInstance">Allow to select a class node and filtered the spec gruop items.</param>
        public ECInstanceList RunSpecQuery(List<IECClass> ecClassList, double nominalDiameter, String specName, bool displayDialog, IECInstance oldInstance)
            {
            return RunSpecQuery(ecClassList, nominalDiameter, specName, displayDialog, true, oldInstance);
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="oldInstance">Allow to select a class node and filtered the spec gruop items.</param>
        public ECInstanceList RunSpecQuery(IECClass ecClass, double nominalDiameter, String specName, bool displayDialog, IECInstance oldInstance)
            {
            return RunSpecQuery(ecClass, nominalDiameter, specName, displayDialog, true, oldInstance);
            }

        /// <summary>
        /// Executes a prefiltered spec query based on the parameters given. The returned class instance may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="ecClass">Specifies the type of class instance you are looking for.</param>
        /// <param name="nominalDiameter">Specifies the nominal diameter to be used for the spec query's where clause. Don't include NOMINAL_DIAMETER in the whereClauseList if you have this parameter (set to MAXDOUBLE if not needed!).</param>
        /// <param name="displayDialog">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="oldInstance">Allow to select a class node and filtered the spec gruop items.</param>
        public ECInstanceList RunSpecQuery(IECClass ecClass, double nominalDiameter, bool displayDialog, IECInstance oldInstance)
            {
            return RunSpecQuery(ecClass, nominalDiameter, string.Empty, displayDialog, oldInstance);
            }

        public ECInstanceList RunSpecQuery(IECInstance ecInstance, bool displayDialog)
            {
            return this._specProcessor.SelectSpec(ecInstance, displayDialog);
            }

        /// <summary>
        /// The returned class instances may be null, or hold zero instances if no matching spec items can be found.
        /// </summary>
        /// <param name="mainSize">Specifies the main diameter to be used for the spec query's where clause.</param>
        /// <param name="specName">Default spec name to use for where clause. Don't include SPECIFICATION in the whereClauseList if you have this parameter.</param>
        /// <param name="showDialogForFlangeType">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        /// <param name="showDialogForFlangeRecords">True if you want the TValve dialog displayed, false if you just want the first found item to be returned.</param>
        public ECInstanceList SpecQueryFlangesByAutoFlangeTable(double mainSize, String specName, bool showDialogForFlangeType, bool showDialogForFlangeRecords)
            {
            Hashtable flangePropValList = new Hashtable();
            flangePropValList.Add("NOMINAL_DIAMETER", mainSize);
            
            IECInstance flangeInstance = BMECInstanceManager.Instance.CreateECInstance("AUTO_FLANGE");
            BMECApi.Instance.SetCurrentClassSelected("AUTO_FLANGE");

            ECInstanceList autoFstInstances = BMECApi.Instance.RunSpecQuery(flangeInstance.ClassDefinition, flangePropValList, specName, showDialogForFlangeType, "AUTO_FLANGE");
            ECInstanceList resultingFlanges = null;

            if ((null != autoFstInstances) && (autoFstInstances as List<IECInstance>).Count > 0)
                {
                IECPropertyValue propVal = (autoFstInstances as List<IECInstance>)[0].GetPropertyValue("EC_CLASS_NAME");
                String ecClassName = "";

                if (null != propVal && !propVal.IsNull)
                    {
                    ecClassName = propVal.StringValue;
                    }

                // specify parameters to retrieve a valid flange pace part
                IECInstance tmpInstance;
                tmpInstance = BMECInstanceManager.Instance.CreateECInstance(ecClassName);
                if (null != tmpInstance)
                    {
                    BMECApi.Instance._specProcessor.FillCurrentPreferences(tmpInstance, null);
                    flangePropValList = new Hashtable();
                    flangePropValList.Add("NOMINAL_DIAMETER", mainSize);

                    // start query ... specify class as value of EC_CLASS_NAME field (TValveClass)
                    resultingFlanges = BMECApi.Instance.RunSpecQuery(tmpInstance.ClassDefinition, flangePropValList, specName, showDialogForFlangeRecords, tmpInstance.ClassDefinition.Name);
                    }
                }
            return resultingFlanges;
            }

        public unsafe int PromoteView(DynamicViewSettings* dvs)
            {
            return Module1.mdlView_promote(dvs);
            }

        public unsafe int DemoteView(DynamicViewSettings* dvs)
            {
            return Module1.mdlView_demote(dvs);
            }

        public unsafe int GetShowCenterlines(DynamicViewSettings* dvs, bool* showCenterlines)
            {
            int showValue = *showCenterlines ? 1 : 0;
            int status = Module1.mdlView_getShowCenterlines(dvs, &showValue);
            *showCenterlines = (0 != showValue);
            return status;
        }

        public void DeferHiliteDatum()
        {
            List<DPoint3d> datumPts = _deferredDatumPts;
            if (null != datumPts)
            {
                Module1.HiliteDatumPoints(datumPts);
                _deferredDatumPts = null;
            }
        }

        public unsafe void HiliteDatum(List<DPoint3d> datumPts, bool justClearAll, bool deferHilite)
            {
            if ((true == justClearAll) || (null == datumPts))
                {
                if (0 != *(int*)Module1.msTransientElmPP)            // check if still an element being displayed - otherwise calling ms_tranfree will crash MicroStation
                    {
                    Bentley.MicroStation.Mdltransient.mdlTransient_free(Module1.msTransientElmPP, 1);        // delete transient element immediately
                    }
                }
            else if (true == deferHilite)
            {
                _deferredDatumPts = datumPts;
                KeyInCommand("BMECH DEFERHILITEDATUM");
            }
            else
                {
                Module1.HiliteDatumPoints(datumPts);
                }
            }

        /// <summary>
        /// Tries to find attached component to the pipe bend depending on the given point.
        /// Again, only for wrapping it is necessary.
        /// </summary>
        /// <param name="object">Until now the pipe bend.</param>
        /// <param name="location">The point from where to search for another component, here the point in front of cusor location.</param>
        /// <returns>The attached component.</returns>
        public unsafe BMECObject GetConnectedComponent(BMECObject @object, _dPoint3d* location)
            {
            if ((null != @object) && (null != location))
                {
                Port port = @object.FindClosestPort(location);

                return GetConnectedComponent(@object, port);
                }

            return null;
            }

        /// <summary>
        /// Replaces component - but the part remained on the model
        /// </summary>
        /// <param name="newBMECComponent">Component to replace with.</param>
        /// <param name="oldBMECComponent">Component that is getting replaced.</param>
        /// <param name="pivotPt">1 = Keep the location of the supplier port, 2 = Keep the center of the components connected together.</param>
        /// <returns>True if the component was replaced.</returns>
        public bool ReplaceComponentEx(BMECObject newBMECComponent, BMECObject oldBMECComponent, int pivotPt)
            {
            if ("PIPE_BEND" == oldBMECComponent.ClassName)
                {
                if (null != oldBMECComponent.Instance["LENGTH_TO_BEND"])
                    {
                    newBMECComponent.Instance["LENGTH_TO_BEND"].DoubleValue = oldBMECComponent.Instance["LENGTH_TO_BEND"].DoubleValue;
                    }
                if (null != oldBMECComponent.Instance["LENGTH_AFTER_BEND"])
                    {
                    newBMECComponent.Instance["LENGTH_AFTER_BEND"].DoubleValue = oldBMECComponent.Instance["LENGTH_AFTER_BEND"].DoubleValue;
                    }
                pivotPt = 2;     // use "center of components that are connected together" for pivot point
                }

            return ReplaceComponentEx(newBMECComponent, oldBMECComponent, pivotPt, true) != null;
            }

        public bool AddTapConnectionToComponent(IECInstance component, IECInstance tapConnection)
            {
            ChangeSet cs = new ChangeSet();
            bool createSuccessful = Module1.createSourcetHasTargetRelationship(cs, component, tapConnection, "PIPING_COMPONENT_HAS_TAP_CONNECTION");

            if (createSuccessful)
                {
                tapConnection["SPECIFICATION"].StringValue = component["SPECIFICATION"].StringValue;
                cs.Add(tapConnection);
                cs.MarkModified(tapConnection);
                BMPersistenceService.CommitChangeSet(this.Connection, cs);
                }

            cs.Dispose();

            return createSuccessful;
            }

        public bool AddNoteToComponent(IECInstance component, IECInstance attachment)
            {
            ChangeSet cs = new ChangeSet();
            bool createSuccessfull = false;

            if ((attachment.ClassDefinition.Name == "SUPPORT_LOCATION") || (BMECApi.Instance.InstanceDefinedAsClass(attachment, "SUPPORT", true)))
                {
                createSuccessfull = Module1.createSourcetHasTargetRelationship(cs, component, attachment, "DEVICE_HAS_SUPPORT");
                }
            else
                {
                if (BMECApi.Instance.InstanceDefinedAsClass(component, "EQUIPMENT", true))
                    {
                    createSuccessfull = Module1.createSourcetHasTargetRelationship(cs, component, attachment, "DEVICE_HAS_NOTE");
                    }
                else
                    {
                    createSuccessfull = Module1.createSourcetHasTargetRelationship(cs, component, attachment, "PIPING_COMPONENT_HAS_NOTE");
                    }
                }

            if (createSuccessfull)
                {
                BMPersistenceService.CommitChangeSet(_connection, cs);
                }

            cs.Dispose();

            return createSuccessfull;
            }
        }
    }
