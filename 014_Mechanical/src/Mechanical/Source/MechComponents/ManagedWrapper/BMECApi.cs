/*
 * Implements part of the mechanical API, built on engineering-content instances stored in DGN
 * elements. One group of methods reads data: GetRelatedInstances overloads (all passing
 * AnyStrength), fully loaded instances from the DGN provider, relationship walks, GUID queries,
 * element-handle lookups and area searches. FindAllInformationOnInstance feeds
 * GetAllRelatedInstance and GetRelatedISOSheet, and TransferPortConnection uses GetRelatedISOSheet
 * and GetJointInstance to move a joint's fasteners and seals onto a new connection. Other methods
 * evaluate named expressions into element symbology, map an instance's class to a BMdElementType,
 * reset tracking properties on an instance, and test whether an instance's element is locked or
 * modifiable.
 */
using System;
using System.Collections.Generic;


using Bentley.Plant.Utilities;

using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;

using Bentley.ECSystem;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
// ECSchemaClass & ECSchema extension methods
using Bentley.ECObjects.Instance;


using Bentley.ECObjects.XML;

using Bentley.DGNECPlugin;
using Bentley.Plant.PlantAreaBrowser;
using Bentley.Internal.MicroStation;
using Bentley.Ustn;

using Bentley.Building.Mechanical.Components;


using System.Runtime.InteropServices;
using System.Diagnostics;
using Bentley.OPMS.Client.Common;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// The class used to handle all the API calls.
    /// </summary>
    public partial class BMECApi : IDisposable
    {
        // Strength value used to accept relationships of any strength
        private const StrengthType AnyStrength = (StrengthType)(-1);

        // TransferPortConnection(src, dest)
        public void TransferPortConnection(Port source, Port target)
        {
            // outside check
            if (null != source && null != target)
            {
                // Get the JOINT of source port
                IECInstance sourceJointInstance = GetJointInstance(source);
                // if the source joint exists
                if (null != sourceJointInstance)
                {
                    // Get the Port on the other side of source PORT
                    IECInstance sourcePort2Instance = GetConnectedPortInstance(source);
                    // if there is another component connected to source port
                    if (null != sourcePort2Instance)
                    {
                        // Create a fastener to be added
                        BMECObject fastener1 = null;
                        // Moves a connection from source to target: the joint on source and the
                        // port on its far side are found, the joint's fasteners and seals are
                        // copied, the joint is deleted, target is connected to the far port, and
                        // the copies are recreated on the new joint. Nothing happens if either
                        // port is null, source has no joint, or no port sits on the other side.
                        List<BMECObject> fasteners = new List<BMECObject>();
                        // find all the fastener instances
                        RelatedInstanceArgs reArgsF = new RelatedInstanceArgs(sourceJointInstance, "FASTENER", "JOINT_HAS_FASTENER", RelatedInstanceDirection.Forward);
                        // Forward JOINT_HAS_FASTENER relationships from the source joint give its
                        // fasteners; an empty list just leaves the copy loop below with nothing to
                        // do.
                        List<IECInstance> fastenerInstances = FindRelatedInstances(reArgsF);
                        int countF = fastenerInstances.Count;

                        // Seals are found the same way through forward JOINT_HAS_SEAL
                        // relationships from the same joint.
                        RelatedInstanceArgs reArgsS = new RelatedInstanceArgs(sourceJointInstance, "SEAL", "JOINT_HAS_SEAL", RelatedInstanceDirection.Forward);
                        List<IECInstance> sealInstances = FindRelatedInstances(reArgsS);
                        int countS = sealInstances.Count;

                        BMECObject seal1 = null;
                        List<BMECObject> seals = new List<BMECObject>();

                        // The ISO sheet is taken from the first fastener, or from the first seal
                        // when there are no fasteners; with neither it stays null, and both
                        // recreate loops below are then empty.
                        IECInstance isoInstance = null;
                        // Find parent iso

                        // The first/only seal or Fastener's Parent ISO can be used to find the one of the others
                        if (null != fastenerInstances && fastenerInstances.Count > 0)
                        {
                            isoInstance = GetRelatedISOSheet(fastenerInstances[0]);
                        }
                        else if (null != sealInstances && sealInstances.Count > 0)
                        {
                            isoInstance = GetRelatedISOSheet(sealInstances[0]);
                        }

                        // Copy the fasteners and seals of the source joint
                        foreach (IECInstance instance in fastenerInstances)
                        {
                            // Each component is copied into a fresh BMECObject while the source
                            // joint still exists, so the data needed to recreate it is held in
                            // memory before DeleteJoint runs.
                            fastener1 = new BMECObject();
                            BMECObject tempFastener = CreateBMECObjectForInstance(instance);
                            fastener1.Copy(tempFastener);
                            fasteners.Add(fastener1);
                        }

                        foreach (IECInstance instance in sealInstances)
                        {
                            // Seals get the same copy step as fasteners, one new BMECObject per
                            // seal instance.
                            seal1 = new BMECObject();
                            BMECObject tempSeal = CreateBMECObjectForInstance(instance);
                            seal1.Copy(tempSeal);
                            seals.Add(seal1);
                        }

                        // Delete the source joint
                        DeleteJoint(source);

                        // Make the connections
                        ConnectPortInstances(target.Instance, sourcePort2Instance);

                        // Get the Joint instance
                        IECInstance targetJointInstance = GetJointInstance(target);
                        // if the joint exists
                        if (null != targetJointInstance)
                        {
                            // If connecting did not produce a joint on target, this block is
                            // skipped and the copied fasteners and seals are simply dropped,
                            // leaving the ports connected without them.
                            foreach (BMECObject fastener in fasteners)
                            {
                                // Create runs before the joint and ISO sheet links are made, so
                                // those calls receive the instance of the newly created copy.
                                fastener.Create();
                                AddFastenerToJoint(targetJointInstance, fastener.Instance);
                                // Associate the fastener with the ISO sheet
                                AssociateComponentWithISOSheet(fastener.Instance, isoInstance);
                            }

                            foreach (BMECObject seal in seals)
                            {
                                // Seals follow the same order as fasteners: create, attach to the
                                // target joint, then link to the same ISO sheet found from the
                                // source components.
                                seal.Create();
                                AddSealToJoint(targetJointInstance, seal.Instance);
                                AssociateComponentWithISOSheet(seal.Instance, isoInstance);
                            }
                        }
                    }
                }
            }
        }

        // Forms the whole symbol name and adds it at the end of the list
        public static void SetElementListSymbology(List<ElementHolder> graphics, int startPos, int endPos, string NamedExpressionName,
            object bmECObject)
        {
            // The symbol provider is registered before any argument check, so this runs on every
            // call even when nothing is evaluated.
            OpenPlantSymbolProvider.AddOpenPlantSymbolProvider();
            // An empty expression name or an empty graphics list makes the method return without
            // doing anything; an unknown expression name is ignored the same way.
            if (!String.IsNullOrEmpty(NamedExpressionName) && graphics.Count != 0)
            {
                NamedExpression expression = NamedExpressionManager.GetExpressionByName(NamedExpressionName);
                if (null != expression)
                {
                    try
                    {
                        // The evaluated result is cast to string; a non-string result throws
                        // InvalidCastException, which the catch below logs and rethrows, while a
                        // null result passes the cast and is skipped.
                        string symbol = (string)NamedExpressionManager.EvaluateExpression(expression.Expression, bmECObject,
                                                                            expression.RequiredSymbolSets);
                        if (!String.IsNullOrEmpty(symbol))
                        {
                            // Check the length
                            if (endPos > graphics.Count || -1 == endPos)
                            {
                                // An endPos of -1 or one past the list means "to the end": with 5
                                // graphics, startPos 1 and endPos -1, the loop covers indices 1 to
                                // 4.
                                endPos = graphics.Count;
                            }

                            // The range is half-open, startPos inclusive and endPos exclusive;
                            // startPos is used exactly as given.
                            for (int nIndex = startPos; nIndex < endPos; ++nIndex)
                            {
                                // Every element in the range receives the same symbol, with an
                                // empty string as the second argument.
                                graphics[nIndex].SetElementSymbology(symbol, "");
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The message and stack trace go to debug output only, and the bare throw
                        // rethrows the same exception with its original stack trace to the caller.
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                        System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                        throw;
                    }
                }
            }
        }

        // Forms the whole symbol name and sets the give property
        public static void SetElementSymbology(ElementHolder element, string NamedExpressionName,
            object bmECObject)
        {
            // Single-element form of SetElementListSymbology: it registers the provider, evaluates
            // the named expression the same way, and applies the result to one element.
            OpenPlantSymbolProvider.AddOpenPlantSymbolProvider();
            // A null element or an empty expression name returns without evaluating anything.
            if (!String.IsNullOrEmpty(NamedExpressionName) && null != element)
            {
                NamedExpression expression = NamedExpressionManager.GetExpressionByName(NamedExpressionName);
                if (null != expression)
                {
                    try
                    {
                        string symbol = (string)NamedExpressionManager.EvaluateExpression(expression.Expression, bmECObject,
                                                                            expression.RequiredSymbolSets);
                        if (!String.IsNullOrEmpty(symbol))
                        {
                            // An empty or null evaluation result leaves the element's symbology
                            // unchanged.
                            element.SetElementSymbology(symbol, "");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                        System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                        throw;
                    }
                }
            }
        }

        // Forms the symbol string from given named expression
        public static string GetElementSymbologyString(string NamedExpressionName, object bmECObject)
        {
            // Null is returned when the name is empty, when no expression has that name, or when
            // the expression itself evaluates to null.
            string symbolString = null;

            OpenPlantSymbolProvider.AddOpenPlantSymbolProvider();
            if (String.IsNullOrEmpty(NamedExpressionName))
            {
                return symbolString;
            }

            NamedExpression expression = NamedExpressionManager.GetExpressionByName(NamedExpressionName);
            if (null != expression)
            {
                try
                {
                    // Unlike the two setters, an empty string result is returned as is rather than
                    // skipped.
                    symbolString = (string)NamedExpressionManager.EvaluateExpression(expression.Expression, bmECObject,
                                                                                    expression.RequiredSymbolSets);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                    System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                    throw;
                }
            }

            return symbolString;
        }

        // Can be used as super-set test for deciding which kind of component to create
        public BMdElementType GetElementType(IECInstance instance)
        {
            // Stays BMd_typeInvalid when no branch matches, for example for an instance whose
            // class fits none of the names below.
            BMdElementType elementType = BMdElementType.BMd_typeInvalid;

            if (null == instance)
            {
                return BMdElementType.BMd_typeInvalid;
            }

            // Order is important, since some classes (class definition) are derived from others
            // and will return false if we check for the parent, in that case, check for the derived class
            if (InstanceDefinedAsClass(instance, ("NOTE"), true))
            {
                elementType = BMdElementType.BMd_typeNote;
            }
            else if (InstanceDefinedAsClass(instance, ("HVAC_FLEXIBLE_DUCT"), false))
            {
                // HVAC_FLEXIBLE_DUCT and PIPE_NIPPLE are tested with false as the last argument
                // and ahead of the PIPE and HVAC_DUCT group, so a match here wins over those later
                // tests.
                elementType = BMdElementType.BMd_typeHvacFlexDuct;
            }
            else if (InstanceDefinedAsClass(instance, ("PIPE_NIPPLE"), false))
            {
                // A pipe nipple is classed as a device, not as a pipe.
                elementType = BMdElementType.BMd_typeDevice;
            }
            else if (InstanceDefinedAsClass(instance, ("PIPE"), true) ||
                InstanceDefinedAsClass(instance, ("TRAY_STRAIGHT"), true) ||
                InstanceDefinedAsClass(instance, ("HVAC_DUCT"), true))
            {
                // Straight pipe, straight tray and HVAC duct all share the pipe type, so callers
                // treat them as one kind of component.
                elementType = BMdElementType.BMd_typePipe;
            }
            else if (InstanceDefinedAsClass(instance, ("TAP_CONNECTION"), true))
            {
                elementType = BMdElementType.BMd_typeTap;
            }
            else if (InstanceDefinedAsClass(instance, ("FLUID_REGULATOR"), true) ||
                InstanceDefinedAsClass(instance, ("CONTROL_VALVE"), true))
            {
                // Fluid regulators and control valves are the only classes that map to the valve
                // type in this chain.
                elementType = BMdElementType.BMd_typeValve;
            }
            else if (InstanceDefinedAsClass(instance, ("NOZZLE"), true))
            {
                elementType = BMdElementType.BMd_typeNozzle;
            }
            else if (InstanceDefinedAsClass(instance, ("EQUIPMENT_DATUM"), true))
            {
                // EQUIPMENT_DATUM is tested before EQUIPMENT so a datum gets its own type rather
                // than the general equipment type.
                elementType = BMdElementType.BMd_typeEquipmentDatum;
            }
            else if (InstanceDefinedAsClass(instance, ("EQUIPMENT"), true))
            {
                elementType = BMdElementType.BMd_typeEquipment;
            }
            else if (InstanceDefinedAsClass(instance, ("SEAL"), true))
            {
                elementType = BMdElementType.BMd_typeSeal;
            }
            else if (InstanceDefinedAsClass(instance, ("FASTENER"), true))
            {
                elementType = BMdElementType.BMd_typeFastener;
            }
            else if (InstanceDefinedAsClass(instance, ("VALVE_OPERATING_DEVICE"), true))
            {
                elementType = BMdElementType.BMd_typeOperatingDevice;
            }
            else if (InstanceDefinedAsClass(instance, ("OLET"), true))
            {
                elementType = BMdElementType.BMd_typeOlet;
            }
            else if (InstanceDefinedAsClass(instance, ("SUPPORT"), true))
            {
                elementType = BMdElementType.BMd_typeSupport;
            }
            else if (InstanceDefinedAsClass(instance, ("LAP_JOINT_FLANGE"), true))
            {
                elementType = BMdElementType.BMd_typeLapJointFlange;
            }
            else if (InstanceDefinedAsClass(instance, ("HVAC_GRILLE"), true))
            {
                elementType = BMdElementType.BMd_typeHvacGrille;
            }
            else if (InstanceDefinedAsClass(instance, ("SUPPLY_GRILLE_DIFFUSER"), true))
            {
                elementType = BMdElementType.BMd_typeDiffuser;
            }
            else if (InstanceDefinedAsClass(instance, ("DEVICE"), true))
            {
                // DEVICE comes after all the more specific names above, so any instance matching
                // one of them never reaches this branch.
                elementType = BMdElementType.BMd_typeDevice;
            }
            else if (IsGraphicalAreaInstance(instance))
            {
                // Areas are recognised by IsGraphicalAreaInstance rather than by a class name, and
                // this test runs before the network-level classes.
                elementType = BMdElementType.BMd_typeArea;
            }
            else if (InstanceDefinedAsClass(instance, ("PIPING_NETWORK_SYSTEM"), true) ||
                InstanceDefinedAsClass(instance, ("PIPING_NETWORK_SEGMENT"), true) ||
                InstanceDefinedAsClass(instance, ("ISO_SHEET"), true) ||
                InstanceDefinedAsClass(instance, ("JOINT"), true))
            {
                // Network objects, segments, ISO sheets and joints all share the network type.
                elementType = BMdElementType.BMd_typeNetwork;
            }

            return elementType;
        }

        // Make a type-safe form so it can be called correctly from .Net, as unmanaged C++ cannot handle default values
        public Bentley.ECObjects.Instance.IECInstance FindAllInformationOnInstance(Bentley.ECObjects.Instance.IECInstance instance, int depth, Bentley.ECObjects.XML.IECDeserializationFilter propertyFilter)
        {
            // A null instance gives null; in every other case the caller gets an instance back,
            // the loaded one or the original.
            if (null == instance)
            {
                return null;
            }

            IECInstance instanceToReturn = instance;
            try
            {
                // First check if the component has a persistent id before going ahead
                if (!DGNECPluginUtils.IsPersistentId(instance.InstanceId))
                {
                    // An instance without a persistent id is returned unchanged and no provider
                    // query is made.
                    return instance;
                }

                DgnModelRef modelRef = DgnModelRef.Null;
                IElementRef elemRef = IElementRef.Null;
                string modelType = null;
                // If the element and model references cannot be found, the original instance is
                // returned.
                if (Instance.GetElementRefInfo(out modelRef, out elemRef, out modelType, instance))
                {
                    // Only ask the DGN provider for the instances
                    Bentley.Collections.IExtendedParameters extendedParams = Bentley.Collections.ExtendedParameters.Create();
                    // The provider filter limits the query to the provider named here, so no other
                    // provider contributes instances.
                    List<string> providerNames = new List<string>();
                    providerNames.Add("Bentley.DGNECPlugin");
                    Bentley.Collections.NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParams, new ProviderFilter(true, providerNames));
                    if (null != propertyFilter)
                    {
                        // The property filter is added only when one is given; the overloads below
                        // pass null.
                        extendedParams.Add("PROPERTY_FILTER", propertyFilter);
                    }

                    // get the instances related to the given instance
                    IList<IECInstance> vecInstances = DGNECPluginUtils.GetAllInstancesOnElement(Connection, elemRef.m_value, modelRef.m_value,
                                                                                                LoadModifiers.None, LoadModifiers.None, depth, extendedParams);
                    if (null != vecInstances)
                    {
                        if (vecInstances.Count > 0)
                        {
                            // The first instance on the element is taken as the fully loaded form
                            // of the input; an empty list leaves the input in place.
                            instanceToReturn = vecInstances[0];
                        }

                        // The returned list is disposed when it implements IDisposable, after its
                        // first element has been taken.
                        IDisposable disposableList = vecInstances as IDisposable;
                        if (null != disposableList)
                        {
                            disposableList.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are sent to the message center as information, then
                // the exception is rethrown.
                SendToMessageCenter(MessageCenterAction.Message_Info, ex.Message);
                SendToMessageCenter(MessageCenterAction.Message_Info, ex.StackTrace);
                throw;
            }
            finally
            {
                // When the query's first element is null, the caller still gets the original
                // instance back rather than null.
                if (null == instanceToReturn)
                {
                    instanceToReturn = instance;
                }
            }
            return instanceToReturn;
        }

        /// <summary>
        /// Uses no property filter, so all properties are loaded.
        /// </summary>
        public Bentley.ECObjects.Instance.IECInstance FindAllInformationOnInstance(Bentley.ECObjects.Instance.IECInstance instance, int depth)
        {
            return FindAllInformationOnInstance(instance, depth, null);
        }

        public Bentley.ECObjects.Instance.IECInstance FindAllInformationOnInstance(Bentley.ECObjects.Instance.IECInstance instance)
        {
            // Depth defaults to 1 here.
            return FindAllInformationOnInstance(instance, 1);
        }

        /// <summary>
        /// Gets the instance from the instance id along with the related instances.
        /// </summary>
        /// <param name="instance">The primary instance.</param>
        /// <param name="relationshipName">Name of the relationship.</param>
        /// <param name="onlyForward">if set to <c>true</c> [only forward].</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetAlongWithRelatedInstances(
            Bentley.ECObjects.Instance.IECInstance instance, string relationshipName, bool onlyForward)
        {
            // The main instance is always first, even when the relationship finds nothing; related
            // instances follow in the order GetRelatedInstances returns them.
            Bentley.ECObjects.Instance.ECInstanceList instanceList = new ECInstanceList();
            instanceList.Add(instance); // Add the main instance to the list

            Bentley.ECObjects.Instance.ECInstanceList childInstances = GetRelatedInstances(instance, relationshipName, onlyForward);
            if (null != childInstances && childInstances.Count > 0)
            {
                instanceList.AddRange(childInstances);
            }
            return instanceList;
        }

        /// <summary>
        /// Gets the instance from the instance id along with the related instances.
        /// </summary>
        /// <param name="instance">The primary instance.</param>
        /// <param name="relationshipName">Name of the relationship.</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetAlongWithRelatedInstances(
            Bentley.ECObjects.Instance.IECInstance instance, string relationshipName)
        {
            // Same as the overload above but without the direction flag, so the two-argument
            // GetRelatedInstances decides the direction.
            Bentley.ECObjects.Instance.ECInstanceList instanceList = new ECInstanceList();
            instanceList.Add(instance); // Add the main instance to the list

            Bentley.ECObjects.Instance.ECInstanceList childInstances = GetRelatedInstances(instance, relationshipName);
            if (null != childInstances && childInstances.Count > 0)
            {
                instanceList.AddRange(childInstances);
            }
            return instanceList;
        }

        /// <summary>
        /// Returns the fully loaded instance first, then the other end of each of its
        /// relationships, whatever the relationship class; forward keeps targets where the instance
        /// is the source, otherwise sources where it is the target.
        /// </summary>
        public Bentley.ECObjects.Instance.ECInstanceList GetAllRelatedInstance(Bentley.ECObjects.Instance.IECInstance instance, bool forward)
        {
            // First get the instance with all the information
            IECInstance instanceAllDetalType = FindAllInformationOnInstance(instance);

            Bentley.ECObjects.Instance.ECInstanceList instanceList = new ECInstanceList();

            instanceList.Add(instanceAllDetalType);

            // The checks use == on interface types, which is reference equality, so only
            // relationships holding this exact loaded object on the chosen end count.
            foreach (IECRelationshipInstance relationInstance in instanceAllDetalType.GetRelationshipInstances())
            {
                if (forward)
                {
                    if (relationInstance.Source == instanceAllDetalType)
                    {
                        instanceList.Add(relationInstance.Target);
                    }
                }
                else
                {
                    if (relationInstance.Target == instanceAllDetalType)
                    {
                        instanceList.Add(relationInstance.Source);
                    }
                }
            }

            return instanceList;
        }

        /// <summary>
        /// Gets all instances involved in the forward relationships of the given instance.
        /// </summary>
        /// <param name="instance">The Instance.</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetAllRelatedInstance(Bentley.ECObjects.Instance.IECInstance instance)
        {
            // Defaults to the forward direction, returning the targets of relationships whose
            // source is the loaded instance.
            return GetAllRelatedInstance(instance, true);
        }

        /// <summary>
        /// Gets the joint instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="portIndex">The port index.</param>
        /// <returns></returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetJointInstances(Bentley.ECObjects.Instance.IECInstance instance, int portIndex)
        {
            // An empty list is returned when no port has the requested sequence number.
            ECInstanceList jointInstances = new ECInstanceList();

            using (NetworkSystemInfo netInfo = new NetworkSystemInfo(instance))
            {
                // The component-to-port relationship name comes from NetworkSystemInfo, which is
                // disposed when the using block ends.
                foreach (IECInstance portInstance in GetRelatedInstances(instance, netInfo.ComponentToPortRelation, true))
                {
                    if (portInstance["PORT_SEQUENCE_NUMBER"].IntValue == portIndex)
                    {
                        // If several ports share the sequence number, the joints of the last one
                        // replace any found earlier.
                        jointInstances = GetRelatedInstances(portInstance, "PORT_HAS_JOINT", true);
                    }
                }
            }

            return jointInstances;
        }

        /// <summary>
        /// Gets the related instances along with only the public properties
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="relationshipName">Name of the relationship.</param>
        /// <param name="forward">if set to <c>true</c> [forward].</param>
        /// <param name="bPolymorphicRelationship">if set to <c>true</c> [B polymorphic relationship].</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetRelatedInstances(
            Bentley.ECObjects.Instance.IECInstance instance,
            string relationshipName,
            bool forward,
            bool bPolymorphicRelationship)
        {
            // All three overloads pass AnyStrength, so relationship strength never narrows the
            // results; they differ only in which direction and polymorphism arguments they
            // forward.
            return GetRelatedInstancesByStrength(instance, relationshipName, AnyStrength, forward, bPolymorphicRelationship);
        }

        /// <summary>
        /// Gets the related instances along with only the public properties
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="relationshipName">Name of the relationship.</param>
        /// <param name="forward">if set to <c>true</c> [forward].</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetRelatedInstances(
            Bentley.ECObjects.Instance.IECInstance instance,
            string relationshipName,
            bool forward)
        {
            return GetRelatedInstancesByStrength(instance, relationshipName, AnyStrength, forward);
        }

        /// <summary>
        /// Gets the related instances along with only the public properties
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="relationshipName">Name of the relationship.</param>
        /// <returns>List of instances.</returns>
        public Bentley.ECObjects.Instance.ECInstanceList GetRelatedInstances(Bentley.ECObjects.Instance.IECInstance instance, string relationshipName)
        {
            return GetRelatedInstancesByStrength(instance, relationshipName, AnyStrength);
        }

        /// <summary>
        /// Strips identity, geometry, design status, OPMS tracking and audit values from the
        /// instance, gives it a new GUID, and stamps a fresh creator and creation time. Each
        /// removal is skipped when the instance holds no value for that property.
        /// </summary>
        public void ClearOPMSData(IECInstance instance)
        {
            // Reset GUID
            IECPropertyValue propValue = instance.GetPropertyValue("GUID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // A new GUID is written only when the class defines a GUID property; it is stored as
            // its default string form, 32 hex digits in hyphenated groups.
            if (null != instance.ClassDefinition["GUID"])
            {
                Guid guid = Guid.NewGuid();
                instance["GUID"].StringValue = guid.ToString();
            }

            // Instance ID
            propValue = instance.GetPropertyValue("EC_InstanceID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // Geometry
            propValue = instance.GetPropertyValue("Geometry");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // Design Status
            propValue = instance.GetPropertyValue("DESIGN_STATUS");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Checkout Status
            propValue = instance.GetPropertyValue("OPMS_CHECKOUT_STATUS");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Create Id
            propValue = instance.GetPropertyValue("OPMS_CREATE_ID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Delete Id
            propValue = instance.GetPropertyValue("OPMS_DELETE_ID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Modify Id
            propValue = instance.GetPropertyValue("OPMS_MODIFY_ID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Operation Id
            propValue = instance.GetPropertyValue("OPMS_OPERATION_ID");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // OPMS Referenced Element
            propValue = instance.GetPropertyValue("OPMS_REFERENCED_ELEMENT");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }


            // Modified By
            propValue = instance.GetPropertyValue("ModifiedBy");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // Modified Time
            propValue = instance.GetPropertyValue("ModifyTime");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // Created By
            propValue = instance.GetPropertyValue("CreatedBy");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // set the created by of the instance.
            IECPropertyValue createdBy = instance.FindPropertyValue("CreatedBy", true, false, false);
            if (null != createdBy)
            {
                createdBy.StringValue = System.Environment.GetEnvironmentVariable("USERNAME");
            }

            // Created Time
            propValue = instance.GetPropertyValue("CreateTime");
            if (null != propValue)
            {
                instance.RemoveValue(propValue);
            }

            // set the created time of the instance.
            IECPropertyValue createdTime = instance.FindPropertyValue("CreateTime", true, false, false);
            // CreateTime is refilled the same way, with the current local time rather than UTC.
            if (null != createdTime)
            {
                DateTime localTime = DateTime.Now;
                createdTime.NativeValue = (object)localTime;
            }
        }

        /// <summary>
        /// Loads the component with FindAllInformationOnInstance, then returns the source end of
        /// its first ISO_SHEET_HAS_DEVICE relationship, or null if there is none.
        /// </summary>
        public IECInstance GetRelatedISOSheet(IECInstance ecComp)
        {
            if (null == ecComp)
            {
                return null;
            }

            // Get ISO (parent) instance
            IECInstance ecComp_All = FindAllInformationOnInstance(ecComp);
            IECInstance ecISOObject = null;

            foreach (IECRelationshipInstance ecRelatedInstance in ecComp_All.GetRelationshipInstances())
            {
                // The scan stops at the first matching relationship, so a component with several
                // such relationships yields only the first.
                if (InstanceDefinedAsClass(ecRelatedInstance, ("ISO_SHEET_HAS_DEVICE"), true))
                {
                    ecISOObject = ecRelatedInstance.Source;
                    return ecISOObject;
                }
            }

            return ecISOObject;
        }

        /// <summary>
        /// Looks up an instance by its GUID property in the DGN connection; returns null when the
        /// schema has no PLANT_BASE_OBJECT class or that class has no GUID property.
        /// </summary>
        public IECInstance FindInstanceUsingGuid(string strGuid)
        {
            IECClass baseClass = BMECInstanceManager.Instance.Schema.GetClass("PLANT_BASE_OBJECT");
            if (null == baseClass)
            {
                return null;
            }

            IECProperty guidProp = baseClass["GUID"];
            if (null == guidProp)
            {
                return null;
            }

            // Build ECQuery to get the instance from DGN
            ECQuery ecQuery = new ECQuery();

            // Set the Where clause
            PropertyExpression guidEQUnique = new PropertyExpression(RelationalOperator.EQ, guidProp, strGuid);
            // The only filter is equality on GUID, and all properties are selected so the full
            // instance comes back.
            ecQuery.WhereClause.Add(guidEQUnique);

            // Get the entire instance
            ecQuery.SelectClause.SelectAllProperties = true;

            // Select the related instances
            QueryHelper.SelectAllRelatedInstances(ecQuery, BMECInstanceManager.Instance.Schema, true, 1);

            IECInstance retInstance = null;

            Bentley.Collections.IExtendedParameters extendedParams = Bentley.Collections.ExtendedParameters.Create();

            RepositoryConnection ECPConnection = DgnUtilities.GetInstance().GetDGNConnection();
            // The query results are disposed when the using block ends; the -1 and the empty
            // extended parameters are passed through as given.
            using (QueryResults queryRes = BMPersistenceService.ExecuteQuery(ECPConnection, ecQuery, -1, extendedParams))
            {
                // Get the instance.  There should only be one
                if (queryRes.Count > 0)
                {
                    // When several instances match, the first result is returned.
                    retInstance = queryRes.GetElement(0);
                }
            }

            return retInstance;
        }

        /// <summary>
        /// get the joint instance from the port instance.
        /// </summary>
        /// <param name="port">port.</param>
        /// <returns>Returns the joint instance.</returns>
        public IECInstance GetJointInstance(Port port)
        {
            // The port could be null
            if (null == port)
            {
                return null;
            }
            // Only forward PORT_HAS_JOINT relationships from the port instance are searched, and
            // only the first joint found is returned.
            ECInstanceList jointInstances = GetRelatedInstances(port.Instance, "PORT_HAS_JOINT", true);
            if (jointInstances.Count > 0)
            {
                return jointInstances[0];
            }
            return null;
        }

        /// <summary>
        /// Handles below 1 give null; otherwise the element descriptor must load and be valid, and
        /// both references taken from it must be non-zero before FindInstance resolves the
        /// instance.
        /// </summary>
        public IECInstance IECInstanceFromElemHandle(int intElementHandle)
        {
            if (intElementHandle < 1)
            {
                return null;
            }

            // The && means validity is checked only after the descriptor has loaded.
            if (MicroStationAPI.GetElementDescr(intElementHandle) &&
                MicroStationAPI.ElementDescrIsValid(intElementHandle))
            {
                IElementRef elementRef = MicroStationAPI.GetElementDescrElementRef(intElementHandle);
                DgnModelRef dgnModel = MicroStationAPI.GetElementDescrDgnModelRef(intElementHandle);
                if (elementRef.m_value != IntPtr.Zero && dgnModel.m_value != IntPtr.Zero)
                {
                    return FindInstance(elementRef, dgnModel);
                }
                return null;
            }

            return null;
        }

        // return a bool if the
        // IECInstance and intElementHandle are the actual same thing

        public bool CompareIECInstanceAndIntElemHandle(IECInstance instance, int intElementHandle)
        {
            IECInstance instanceFromElemHandle = IECInstanceFromElemHandle(intElementHandle);
            if (null == instanceFromElemHandle)
            {
                return false;
            }

            // InstanceId values are compared, not object references, so two separately loaded
            // copies of the same element count as equal.
            return instanceFromElemHandle.InstanceId == instance.InstanceId ? true : false;
        }


        public bool CheckInstanceLocked(IECInstance instance)
        {
            DgnModelRef modelRef;
            IElementRef elemRef;
            string modelType = null;
            // The result of the lookup is not checked, so whatever references it leaves are passed
            // to the lock test.
            Instance.GetElementRefInfo(out modelRef, out elemRef, out modelType, instance);

            // True only when the lock test returns exactly 1; any other value counts as unlocked.
            return ((1 == MicroStationAPI.mdlElementRef_isEffectivelyLocked(modelRef, elemRef, 1)) ? true : false);
        }

        // Tests whether the element of the instance can be modified
        public bool IsInstanceModifiable(IECInstance instance)
        {
            DgnModelRef modelRef;
            IElementRef elemRef;
            string modelType = null;
            elemRef = IElementRef.Null;
            modelRef = DgnModelRef.Null;
            // The references start as Null so the three checks below receive defined values even
            // if the lookup finds nothing.
            Instance.GetElementRefInfo(out modelRef, out elemRef, out modelType, instance);

            // The tests run in order: the element's model must be the active model, must not be
            // read-only, and the element must not be effectively locked.
            if (MicroStationAPI.mdlModelRef_isActiveModel(modelRef) == 0)
            {
                return false;
            }

            int readOnly = MicroStationAPI.mdlModelRef_isReadOnly(modelRef);
            if (readOnly != 0)
            {
                return false;
            }

            // Here any non-zero lock result counts as locked, whereas CheckInstanceLocked treats
            // only 1 as locked.
            if (MicroStationAPI.mdlElementRef_isEffectivelyLocked(modelRef, elemRef, 1) == 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Finds all Area instances in the DGN file.
        /// </summary>
        /// <returns>The area instances.</returns>
        public ECInstanceList FindAreaInstances()
        {
            ECInstanceList areaInstances = new ECInstanceList();

            // Get all the area instances.
            PlantAreaUtilities areaUtil = new PlantAreaUtilities();
            IECSchema areaSchema = BMECInstanceManager.GetApplicationSchema();
            IECClass areaClass = areaSchema.GetClass("AREA_CLASS");
            // Instances of AREA_CLASS are read from the DGN through the shared connection, then
            // filtered by their own class definition.
            List<IECInstance> areaInstancesInDgn = DgnUtilities.GetInstance().GetInstancesFromDgn(areaClass, Connection, true);

            foreach (Bentley.ECObjects.Instance.IECInstance instance in areaInstancesInDgn)
            {
                // Only instances whose class PlantAreaUtilities accepts as a plant area are kept;
                // the rest are dropped without error.
                if (areaUtil.IsPlantArea(instance.ClassDefinition))
                {
                    areaInstances.Add(instance);
                }
            }

            return areaInstances;
        }
    }
}
