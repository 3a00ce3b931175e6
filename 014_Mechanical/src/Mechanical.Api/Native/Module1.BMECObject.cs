/*
 * Exposes operations on piping and equipment objects to pointer-based callers. Each caller passes
 * an untyped key that is turned into a BMECObject through mf, and most methods then forward to
 * that object or to the shared BMECApi.Instance. When no object comes back, the getters return a
 * fixed default and the other methods do nothing. Some methods read or change process-wide state:
 * the object cache, the active pipeline and segment, the fastener placement helper and the
 * level-rewrite flag. Strings arrive as UTF-16 pointers, and geometry is written back through
 * caller-supplied point buffers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.Building.Mechanical.Api;

internal partial class Module1
{
	/// <summary>
	/// Reads a numeric property from the object's instance. Returns 0.0 when the object, its
	/// instance or the name pointer is missing, so a caller cannot tell that case apart from a real
	/// zero.
	/// </summary>
	internal static unsafe double mdlBMECObject_getPropertyDoubleValue(void* pKey,char* pProperty)
	{
		BMECObject bMECObject = mf(pKey);
		double result = 0.0;
		if ((null != bMECObject) && (null != (object)bMECObject.Instance) && (IntPtr.Zero != (IntPtr)((void*)pProperty)))
		{
			// PtrToStringUni reads UTF-16 characters up to the first null, which matches the char*
			// parameter.
			string propertyName = Marshal.PtrToStringUni((IntPtr)((void*)pProperty));
			result = bMECObject.GetDoubleValue(propertyName);
		}
		return result;
	}
	/// <summary>
	/// Returns 0.0 unless the lookup for the named relationship gives at least two instances. It
	/// reads the property from the second entry (index 1) and never from the first.
	/// </summary>
	internal static unsafe double mdlBMECObject_getRelatedInstancePropertyDoubleValue(void* pKey,char* pRelationship,char* pProperty)
	{
		BMECApi instance = BMECApi.Instance;
		BMECObject bMECObject = mf(pKey);
		double result = 0.0;
		if (((null != bMECObject) && (IntPtr.Zero != (IntPtr)((void*)pRelationship))) && (IntPtr.Zero != (IntPtr)((void*)pProperty)))
		{
			string text = Marshal.PtrToStringUni((IntPtr)((void*)pRelationship));
			List<Bentley.ECObjects.Instance.IECInstance> alongWithRelatedInstances = instance.GetAlongWithRelatedInstances(bMECObject.Instance, text, true);
			if ((null != alongWithRelatedInstances) && (alongWithRelatedInstances.Count > 1))
			{
				string text2 = Marshal.PtrToStringUni((IntPtr)((void*)pProperty));
				Bentley.ECObjects.Instance.IECPropertyValue propertyValue = alongWithRelatedInstances[1].GetPropertyValue(text2);
				if (null != propertyValue)
				{
					result = propertyValue.DoubleValue;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Does nothing when no object is found for the key, so repeated or unknown keys are harmless
	/// here.
	/// </summary>
	internal static unsafe void mdlBMECObject_clearPersistentData(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			bMECObject.ClearPersistentData();
		}
	}
	/// <summary>
	/// Saving is done by calling Create on the object.
	/// </summary>
	internal static unsafe void mdlBMECObject_save(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			bMECObject.Create();
		}
	}
	/// <summary>
	/// The cache is keyed by the pointer value truncated to Int32. The same conversion must be used
	/// everywhere the cache is touched, or lookups and removals will miss.
	/// </summary>
	internal static unsafe void mdlBMECObject_removeFromCache(void* pKey)
	{
		if (null != mf(pKey))
		{
			IntPtr intPtr = new IntPtr(pKey);
			BMECApi.Instance.ObjectCache.Remove(intPtr.ToInt32());
		}
	}
	/// <summary>
	/// Drops the cache entry before disposing the object, so nothing later can find a disposed
	/// object under this key.
	/// </summary>
	internal static unsafe void mdlBMECObject_free(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			IntPtr intPtr = new IntPtr(pKey);
			BMECApi.Instance.ObjectCache.Remove(intPtr.ToInt32());
			bMECObject.Dispose();
		}
	}
	/// <summary>
	/// These nth-point accessors return 32768 when no object is found; otherwise they return
	/// whatever the object's own method returns. The index is passed through unchanged.
	/// </summary>
	internal static unsafe int mdlBMECObject_getNthPointDiameter(void* pKey,double* pDiameter,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		int result = 32768;
		if (null != bMECObject)
		{
			result = bMECObject.GetNthPointDiameter(pDiameter, nth);
		}
		return result;
	}
	internal static unsafe int mdlBMECObject_getNthPointDirection(void* pKey,_dPoint3d* pVector,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		int result = 32768;
		if (null != bMECObject)
		{
			result = bMECObject.GetNthPointDirection(pVector, nth);
		}
		return result;
	}
	internal static unsafe int mdlBMECObject_getNthPointOrientation(void* pKey,_dPoint3d* pVector,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		int result = 32768;
		if (null != bMECObject)
		{
			result = bMECObject.GetNthPointOrientation(pVector, nth);
		}
		return result;
	}
	internal static unsafe int mdlBMECObject_setNthPoint(void* pKey,_dPoint3d* pPoint,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		int result = 32768;
		if (null != bMECObject)
		{
			result = bMECObject.SetNthPoint(pPoint, nth);
		}
		return result;
	}
	/// <summary>
	/// Skips the write when value is exactly 0.0, which leaves the stored property as it was.
	/// Returns 32768 whether or not anything was written.
	/// </summary>
	internal static unsafe int mdlBMECObject_setNthPointProperty(void* pKey,char* pProperty,double value,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		if ((null != bMECObject) && (IntPtr.Zero != (IntPtr)((void*)pProperty)) && (0.0 != value))
		{
			string propertyName = Marshal.PtrToStringUni((IntPtr)((void*)pProperty));
			bMECObject.SetNthPointProperty(propertyName, value, nth);
		}
		return 32768;
	}
	/// <summary>
	/// Returns 32768 in every case. If the object or name is missing, pDiameter is left untouched,
	/// so callers should initialise it first.
	/// </summary>
	internal static unsafe int mdlBMECObject_getNthPointProperty(void* pKey,char* pProperty,double* pDiameter,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		if ((null != bMECObject) && (IntPtr.Zero != (IntPtr)((void*)pProperty)))
		{
			string propertyName = Marshal.PtrToStringUni((IntPtr)((void*)pProperty));
			bMECObject.GetNthPointProperty(propertyName, pDiameter, nth);
		}
		return 32768;
	}
	/// <summary>
	/// The U1 marshalling makes the bool cross the boundary as a single byte, 1 or 0.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isEndFlanged(void* pKey,int nth)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return bMECObject.IsEndFlanged(nth);
		}
		return false;
	}
	/// <summary>
	/// A component with exactly one port has no second port to define a line. For it, the start
	/// comes from point 0 and the end from getUniPortCompEnd, which runs only when getNthPoint
	/// returned 0. Every other port count, including 0 for an unknown key, takes the two-point
	/// path. In that path an unknown key gives 32768.
	/// </summary>
	internal static unsafe int mdlBMECObject_getLinearCenterline(_dPoint3d* pPnt1,_dPoint3d* pPnt2,void* pKey)
	{
		int result;
		if (1 != mdlBMECObject_getPortCount(pKey))
		{
			BMECObject bMECObject = mf(pKey);
			int linearPoints;
			if (null != bMECObject)
			{
				linearPoints = bMECObject.GetLinearPoints(pPnt1, pPnt2);
			}
			else
			{
				linearPoints = 32768;
			}
			result = linearPoints;
		}
		else
		{
			result = mdlBMECObject_getNthPoint(pKey, pPnt1, 0);
			if (0 == result)
			{
				result = mdlBMECObject_getUniPortCompEnd(pPnt1, pPnt2, pKey);
			}
		}
		return result;
	}
	internal static unsafe int mdlBMECObject_setLinearCenterline(void* pKey,_dPoint3d* pPnt1,_dPoint3d* pPnt2)
	{
		BMECObject bMECObject = mf(pKey);
		int result;
		if (null != bMECObject)
		{
			result = bMECObject.SetLinearPoints(pPnt1, pPnt2);
		}
		else
		{
			result = 32768;
		}
		return result;
	}
	/// <summary>
	/// Casts the element-type enum to int, giving 0 when no object is found.
	/// </summary>
	internal static unsafe int mdlBMECObject_getElementType(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (int)bMECObject.ElementType;
		}
		return 0;
	}
	/// <summary>
	/// The is* checks return 1 or 0 instead of bool and compare ElementType against a single enum
	/// member.
	/// </summary>
	internal static unsafe int mdlBMECObject_isLinear(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (Bentley.Building.Mechanical.Components.BMdElementType.Linear == bMECObject.ElementType ? 1 : 0);
		}
		return 0;
	}
	internal static unsafe int mdlBMECObject_isValve(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (Bentley.Building.Mechanical.Components.BMdElementType.Valve == bMECObject.ElementType ? 1 : 0);
		}
		return 0;
	}
	internal static unsafe int mdlBMECObject_isEquipment(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (Bentley.Building.Mechanical.Components.BMdElementType.Equipment == bMECObject.ElementType ? 1 : 0);
		}
		return 0;
	}
	internal static unsafe int mdlBMECObject_isFitting(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (Bentley.Building.Mechanical.Components.BMdElementType.Fitting == bMECObject.ElementType ? 1 : 0);
		}
		return 0;
	}
	internal static unsafe int mdlBMECObject_isFlexible(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			return (Bentley.Building.Mechanical.Components.BMdElementType.Flexible == bMECObject.ElementType ? 1 : 0);
		}
		return 0;
	}
	/// <summary>
	/// Fittings and valves count as fixed length, so a valve key gives 1 and an unknown key gives
	/// 0.
	/// </summary>
	internal static unsafe int mdlBMECObject_isFixedLength(void* pKey)
	{
		int result;
		if ((mdlBMECObject_isFitting(pKey) == 0) && (mdlBMECObject_isValve(pKey) == 0))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Linear and flexible elements count as variable length. For example, a valve gives 0 here and
	/// 1 from isFixedLength.
	/// </summary>
	internal static unsafe int mdlBMECObject_isVariableLength(void* pKey)
	{
		int result;
		if ((mdlBMECObject_isLinear(pKey) == 0) && (mdlBMECObject_isFlexible(pKey) == 0))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Removes the joint on the port nearest to pPoint. If the object or a nearest port is missing,
	/// nothing changes.
	/// </summary>
	internal static unsafe void mdlBMECObject_disconnectPort(void* pKey,_dPoint3d* pPoint)
	{
		BMECObject bMECObject = mf(pKey);
		if (null != bMECObject)
		{
			Bentley.Building.Mechanical.Components.Port port = bMECObject.FindClosestPort(pPoint);
			if (null != port)
			{
				BMECApi.Instance.DeleteJoint(port);
			}
		}
	}
	/// <summary>
	/// Tries AutoFit on the two objects first. Only when it returns false does it connect them
	/// directly, at the ports of each that lie nearest to pPoint.
	/// </summary>
	internal static unsafe void mdlBMECObject_autoFitOrConnectPorts(void* pKey1,void* pKey2,_dPoint3d* pPoint)
	{
		BMECObject bMECObject = mf(pKey1);
		BMECObject bMECObject2 = mf(pKey2);
		if ((null != bMECObject) && (null != bMECObject2))
		{
			BMECApi instance = BMECApi.Instance;
			List<BMECObject> list = new List<BMECObject>();
			list.Add(bMECObject);
			list.Add(bMECObject2);
			if (!instance.AutoFit(list, pPoint))
			{
				// Resets the shared fastener helper before connecting: it turns on wafered
				// adjustment, clears earlier reference components and the cache, and then
				// registers the first object as the only reference. Without the clearing, state
				// left over from an earlier placement would carry into this connection.
				instance.FastenerPlacementUtil.WaferedAdjustment = true;
				instance.FastenerPlacementUtil.ClearRefComponents();
				instance.FastenerPlacementUtil.Cache.Clear();
				instance.FastenerPlacementUtil.AddRefComponent(bMECObject);
				Bentley.Building.Mechanical.Components.Port fromPort = bMECObject.FindClosestPort(pPoint);
				Bentley.Building.Mechanical.Components.Port toPort = bMECObject2.FindClosestPort(pPoint);
				instance.ConnectObjectsAtPorts(fromPort, bMECObject, toPort, bMECObject2);
			}
		}
	}
	/// <summary>
	/// The three connection methods only forward to the object and do nothing for an unknown key.
	/// </summary>
	internal static unsafe void mdlBMECObject_discoverConnections(void* thisComponent)
	{
		BMECObject bMECObject = mf(thisComponent);
		if (null != bMECObject)
		{
			bMECObject.DiscoverConnections();
		}
	}
	internal static unsafe void mdlBMECObject_updateConnections(void* thisComponent)
	{
		BMECObject bMECObject = mf(thisComponent);
		if (null != bMECObject)
		{
			bMECObject.UpdateConnections();
		}
	}
	internal static unsafe void mdlBMECObject_updateConnectionAtPort(void* thisComponent,int portIndex)
	{
		BMECObject bMECObject = mf(thisComponent);
		if (null != bMECObject)
		{
			bMECObject.UpdateConnectionAtPort(portIndex);
		}
	}
	/// <summary>
	/// Works from an element reference and model rather than a cache key. It is false for a null
	/// reference or when no instance is found.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isReadOnly(Bentley.IElementRef* elementRef,Bentley.Ustn.DgnModelRef* modelRef)
	{
		bool result = false;
		if (IntPtr.Zero != (IntPtr)((void*)elementRef))
		{
			Bentley.ECObjects.Instance.IECInstance iECInstance = BMECApi.Instance.FindInstance(elementRef, modelRef);
			if (null != iECInstance)
			{
				result = iECInstance.IsReadOnly;
			}
			return result;
		}
		return false;
	}
	/// <summary>
	/// Converts the port's ID to a zero-based index (ID 1 becomes 0) and returns 1 on success. It
	/// returns 0, leaving *portIndex unchanged, when there is no object, no port list or no nearest
	/// port.
	/// </summary>
	internal static unsafe int mdlBMECObject_findClosestPort(void* thisComponent,_dPoint3d* pPoint,int* portIndex)
	{
		if (IntPtr.Zero != (IntPtr)thisComponent)
		{
			BMECObject bMECObject = mf(thisComponent);
			if ((null != bMECObject) && (null != bMECObject.Ports))
			{
				Bentley.Building.Mechanical.Components.Port port = bMECObject.FindClosestPort(pPoint);
				if (null != port)
				{
					*portIndex = port.ID - 1;
					return 1;
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Looks both keys up in ObjectCache directly, using the same Int32 conversion as the removal
	/// methods. The new object takes over the old one's backward relationships only when both are
	/// cached.
	/// </summary>
	internal static unsafe void mdlBMECObject_inheritBackwardRelationships(void* newKey,void* oldKey)
	{
		BMECApi bMECApi = BMECApi.Instance;
		IntPtr intPtr = new IntPtr(newKey);
		BMECObject bMECObject = bMECApi.ObjectCache.Find(intPtr.ToInt32());
		intPtr = new IntPtr(oldKey);
		BMECObject bMECObject2 = bMECApi.ObjectCache.Find(intPtr.ToInt32());
		if ((null != bMECObject) && (null != bMECObject2))
		{
			bMECObject.InheritBackwardRelationships(bMECObject2);
		}
	}
	/// <summary>
	/// Deletes every object related to this component's instance. A null key or an unknown object
	/// is ignored.
	/// </summary>
	internal static unsafe void mdlBMECApi_deleteRelatedObjectsFromModel(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECObject bMECObject = mf(pKey);
			if (null != bMECObject)
			{
				BMECApi.Instance.DeleteAllRelatedObjects(bMECObject.Instance);
			}
		}
	}
	/// <summary>
	/// *portIndex is zero-based and is matched against port.ID - 1, the same mapping used by
	/// findClosestPort. The loop visits every port. When a match is found, the buffers get its
	/// direction, its orientation and the location of that nth point. When nothing matches, all
	/// three output buffers are left as they were.
	/// </summary>
	internal static unsafe void mdlBMECObject_getPortDataByIndex(void* thisComponent,int* portIndex,_dPoint3d* pPortDirection,_dPoint3d* pPortOrientation,_dPoint3d* pPortLocation)
	{
		if (IntPtr.Zero != (IntPtr)thisComponent)
		{
			BMECObject bMECObject = mf(thisComponent);
			if ((bMECObject != null) && (bMECObject.Ports != null))
			{
				int num = 0;
				if (0 < bMECObject.Ports.Count)
				{
					while (true)
					{
						Bentley.Building.Mechanical.Components.Port port = bMECObject.Ports[num];
						if (port.ID - 1 == *portIndex)
						{
                            Bentley.Geometry.DVector3d direction = port.Direction;
                            Bentley.Geometry.DVector3d direction2 = port.Direction;
                            Bentley.Geometry.DVector3d direction3 = port.Direction;
                            mdlVec_fromXYZ(pPortDirection,direction3.X,direction2.Y,direction.Z);
                            Bentley.Geometry.DVector3d orientation = port.Orientation;
                            Bentley.Geometry.DVector3d orientation2 = port.Orientation;
                            Bentley.Geometry.DVector3d orientation3 = port.Orientation;
                            mdlVec_fromXYZ(pPortOrientation,orientation3.X,orientation2.Y,orientation.Z);
							mdlBMECObject_getNthPoint(thisComponent, pPortLocation, *portIndex);
						}
						num++;
						if (num >= bMECObject.Ports.Count)
						{
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Finds the first instance related through EQUIPMENT_HAS_NOZZLE that is of class EQUIPMENT.
	/// Among that instance's datums it then picks the first whose name equals this component's
	/// DATUM string, and writes that datum's origin, Z-axis point and Y-axis point. If no equipment
	/// or no matching datum is found, the three outputs are not written.
	/// </summary>
	internal static unsafe void mdlBMECObject_getDatumForNozzle(void* thisComponent,_dPoint3d* pDatumOrigin,_dPoint3d* pDatumZAxis,_dPoint3d* pDatumYAxis)
	{
		if (IntPtr.Zero != (IntPtr)thisComponent)
		{
			BMECApi instance = BMECApi.Instance;
			BMECObject bMECObject = mf(thisComponent);
			if (null != bMECObject)
			{
				Bentley.ECObjects.Instance.IECInstance iECInstance = null;
				string stringValue = bMECObject.Instance.GetPropertyValue("DATUM").StringValue;
				foreach (Bentley.ECObjects.Instance.IECInstance current in instance.GetRelatedInstances(bMECObject.Instance, "EQUIPMENT_HAS_NOZZLE", false))
				{
					if (current.ClassDefinition.Is(instance.InstanceManager.Schema["EQUIPMENT"]))
					{
						iECInstance = current;
						break;
					}
				}
				if (null != iECInstance)
				{
					foreach (OPMCommon.Equipment.DatumStructure current2 in instance.FindDatums(iECInstance))
					{
						if (current2.DatumName == stringValue)
						{
							Bentley.Geometry.DPoint3d origin = current2.Origin;
							Bentley.Geometry.DPoint3d zAxisPt = current2.ZAxisPt;
							Bentley.Geometry.DPoint3d yAxisPt = current2.YAxisPt;
							IntPtr intPtr = (IntPtr)((void*)pDatumOrigin);
							Bentley.Building.Mechanical.Components.ComponentHelper.Instance.ConvertToNativePoint3d(intPtr, origin);
							IntPtr intPtr2 = (IntPtr)((void*)pDatumZAxis);
							Bentley.Building.Mechanical.Components.ComponentHelper.Instance.ConvertToNativePoint3d(intPtr2, zAxisPt);
							IntPtr intPtr3 = (IntPtr)((void*)pDatumYAxis);
							Bentley.Building.Mechanical.Components.ComponentHelper.Instance.ConvertToNativePoint3d(intPtr3, yAxisPt);
							break;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns 0 for a null key, an unknown object or a missing port list. getLinearCenterline
	/// relies on this, since 0 steers it to the two-point path.
	/// </summary>
	internal static unsafe int mdlBMECObject_getPortCount(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECObject bMECObject = mf(pKey);
			if ((null != bMECObject) && (null != bMECObject.Ports))
			{
				return bMECObject.Ports.Count;
			}
		}
		return 0;
	}
	/// <summary>
	/// Makes this component's system and segment the active ones, setting the pipeline before the
	/// segment.
	/// </summary>
	internal static unsafe void mdlBMECObject_setActiveSystemAndSegmentFromComponent(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECApi instance = BMECApi.Instance;
			BMECObject bMECObject = mf(pKey);
			if (null != bMECObject)
			{
				instance.SetActivePipeline(bMECObject.NetworkSystem);
				instance.SetActiveSegment(bMECObject.NetworkSegment);
			}
		}
	}
	/// <summary>
	/// Overloads isEquipment for element references and returns bool rather than 1/0. The class
	/// test is given true for its third argument, as in every other InstanceDefinedAsClass call
	/// here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isEquipment(Bentley.IElementRef* equipElmRef,Bentley.Ustn.DgnModelRef* modelRef)
	{
		BMECApi instance = BMECApi.Instance;
		Bentley.ECObjects.Instance.IECInstance iECInstance = instance.FindInstance(equipElmRef, modelRef);
		if (null == iECInstance)
		{
			return false;
		}
		return instance.InstanceDefinedAsClass(iECInstance, "EQUIPMENT", true);
	}
	/// <summary>
	/// The support, elbow-support and pipe checks all go through InstanceDefinedAsClass with a
	/// class-name string.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isSupport(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECObject bMECObject = mf(pKey);
			if (null != bMECObject)
			{
				return BMECApi.Instance.InstanceDefinedAsClass(bMECObject.Instance, "SUPPORT", true);
			}
		}
		return false;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isElbowSupport(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECObject bMECObject = mf(pKey);
			if (null != bMECObject)
			{
				return BMECApi.Instance.InstanceDefinedAsClass(bMECObject.Instance, "ELBOW_SUPPORT", true);
			}
		}
		return false;
	}
	/// <summary>
	/// Reads the OPENPLANT_PHYSICAL_SUPPORT_MAP custom attribute from the schema class with the
	/// instance's class name. The answer is true only when IS_SUPPORT_TO_SUPPORT is present, not
	/// null, and its string form is exactly "True"; the comparison is case-sensitive. Every other
	/// case gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isSupportToSupport(void* pKey)
	{
		if (IntPtr.Zero != (IntPtr)pKey)
		{
			BMECObject bMECObject = mf(pKey);
			if (null != bMECObject)
			{
				bool result = false;
				BMECApi instance = BMECApi.Instance;
				Bentley.ECObjects.Instance.IECInstance iECInstance = BMECInstanceManager.Instance.Schema[bMECObject.Instance.ClassDefinition.Name].GetCustomAttributes("OPENPLANT_PHYSICAL_SUPPORT_MAP");
				if (null != iECInstance)
				{
					Bentley.ECObjects.Instance.IECPropertyValue iECPropertyValue = iECInstance.FindPropertyValue("IS_SUPPORT_TO_SUPPORT", true, false, false);
					if ((null != iECPropertyValue) && (!iECPropertyValue.IsNull) && (iECPropertyValue.StringValue == "True"))
					{
						result = true;
					}
				}
				return result;
			}
		}
		return false;
	}
	/// <summary>
	/// Sets a flag on the shared ComponentHelper, so it affects all later component work until it
	/// is set again.
	/// </summary>
	internal static void mdlBMECObject_deferLevelTableRewrites([MarshalAs(UnmanagedType.U1)] bool defer)
	{
		Bentley.Building.Mechanical.Components.ComponentHelper.Instance.DeferLevelRewrite = defer;
	}
	/// <summary>
	/// Casts the discipline enum to ushort, giving 0 when no object is found.
	/// </summary>
	internal static unsafe ushort mdlBMECObject_getDiscipline(void* pKey)
	{
		BMECObject bMECObject = mf(pKey);
		if (null == bMECObject)
		{
			return 0;
		}
		return (ushort)bMECObject.NetworkSysInfo.DisciplineEnum;
	}
	/// <summary>
	/// The two Move*Relationships methods move relationships of one fixed name from pCompFrom to
	/// pCompTo, and only when both keys resolve to objects.
	/// </summary>
	internal static unsafe void mdlBMECObject_MoveSupportRelationships(void* pCompFrom,void* pCompTo)
	{
		BMECObject bMECObject = mf(pCompFrom);
		BMECObject bMECObject2 = mf(pCompTo);
		if ((null != bMECObject) && (null != bMECObject2))
		{
			BMECApi.Instance.MoveRelationships("DEVICE_HAS_SUPPORT", bMECObject, bMECObject2);
		}
	}
	internal static unsafe void mdlBMECObject_MoveNoteRelationships(void* pCompFrom,void* pCompTo)
	{
		BMECObject bMECObject = mf(pCompFrom);
		BMECObject bMECObject2 = mf(pCompTo);
		if ((null != bMECObject) && (null != bMECObject2))
		{
			BMECApi.Instance.MoveRelationships("PIPING_COMPONENT_HAS_NOTE", bMECObject, bMECObject2);
		}
	}
	/// <summary>
	/// Acts only when both components are PIPE instances. Each tap connection on the source is
	/// wrapped in a new object and moved to the target.
	/// </summary>
	internal static unsafe void mdlBMECObject_MoveTapConnections(void* pCompFrom,void* pCompTo)
	{
		BMECObject bMECObject = mf(pCompFrom);
		BMECObject bMECObject2 = mf(pCompTo);
		if ((null != bMECObject) && (null != bMECObject2))
		{
			BMECApi instance = BMECApi.Instance;
			if (instance.InstanceDefinedAsClass(bMECObject.Instance, "PIPE", true) && instance.InstanceDefinedAsClass(bMECObject2.Instance, "PIPE", true))
			{
				foreach (Bentley.ECObjects.Instance.IECInstance current in instance.TapConnUtil.GetTapConnections(bMECObject))
				{
					BMECObject toComponent = instance.CreateBMECObjectForInstance(current);
					instance.TapConnUtil.TransferTapConnection(bMECObject, bMECObject2, toComponent);
				}
			}
		}
	}
	/// <summary>
	/// Identical non-null pointers match at once. Otherwise the two keys are compared through the
	/// InstanceId of their objects. A null pointer on either side gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool mdlBMECObject_isSame(void* pObject1,void* pObject2)
	{
		if ((IntPtr.Zero != (IntPtr)pObject1) && (IntPtr.Zero != (IntPtr)pObject2))
		{
			if (pObject1 == pObject2)
			{
				return true;
			}
			BMECObject bMECObject = mf(pObject1);
			string instanceId1;
			if (null != bMECObject)
			{
				instanceId1 = bMECObject.Instance.InstanceId;
			}
			else
			{
				instanceId1 = "";
			}
			BMECObject bMECObject2 = mf(pObject2);
			string instanceId2;
			if (null != bMECObject2)
			{
				instanceId2 = bMECObject2.Instance.InstanceId;
			}
			else
			{
				instanceId2 = "";
			}
			return instanceId1 == instanceId2;
		}
		return false;
	}
	/// <summary>
	/// Copies sixteen named properties from srcNozzle into nozzle. This covers the identity and
	/// datum fields, the shape parameters, length, service, line number, specification, nominal
	/// diameter and insulation thickness. Each value is copied through its string form, so numeric
	/// values round-trip through text. Any other property of nozzle keeps its value.
	/// </summary>
	internal static void MergeNozzleProperties(Bentley.ECObjects.Instance.IECInstance nozzle,Bentley.ECObjects.Instance.IECInstance srcNozzle)
	{
		string name = "NUMBER";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue = srcNozzle.GetPropertyValue(name);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue2 = nozzle.GetPropertyValue(name);
		propertyValue2.StringValue = propertyValue.StringValue;
		string name2 = "TYPE_FOR_DATUM";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue3 = srcNozzle.GetPropertyValue(name2);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue4 = nozzle.GetPropertyValue(name2);
		propertyValue4.StringValue = propertyValue3.StringValue;
		string name3 = "DATUM";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue5 = srcNozzle.GetPropertyValue(name3);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue6 = nozzle.GetPropertyValue(name3);
		propertyValue6.StringValue = propertyValue5.StringValue;
		string name4 = "PARAM_A";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue7 = srcNozzle.GetPropertyValue(name4);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue8 = nozzle.GetPropertyValue(name4);
		propertyValue8.StringValue = propertyValue7.StringValue;
		string name5 = "PARAM_B";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue9 = srcNozzle.GetPropertyValue(name5);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue10 = nozzle.GetPropertyValue(name5);
		propertyValue10.StringValue = propertyValue9.StringValue;
		string name6 = "PARAM_C";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue11 = srcNozzle.GetPropertyValue(name6);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue12 = nozzle.GetPropertyValue(name6);
		propertyValue12.StringValue = propertyValue11.StringValue;
		string name7 = "PARAM_D";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue13 = srcNozzle.GetPropertyValue(name7);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue14 = nozzle.GetPropertyValue(name7);
		propertyValue14.StringValue = propertyValue13.StringValue;
		string name8 = "PARAM_E";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue15 = srcNozzle.GetPropertyValue(name8);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue16 = nozzle.GetPropertyValue(name8);
		propertyValue16.StringValue = propertyValue15.StringValue;
		string name9 = "PARAM_R";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue17 = srcNozzle.GetPropertyValue(name9);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue18 = nozzle.GetPropertyValue(name9);
		propertyValue18.StringValue = propertyValue17.StringValue;
		string name10 = "PARAM_T";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue19 = srcNozzle.GetPropertyValue(name10);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue20 = nozzle.GetPropertyValue(name10);
		propertyValue20.StringValue = propertyValue19.StringValue;
		string name11 = "LENGTH";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue21 = srcNozzle.GetPropertyValue(name11);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue22 = nozzle.GetPropertyValue(name11);
		propertyValue22.StringValue = propertyValue21.StringValue;
		string name12 = "SERVICE";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue23 = srcNozzle.GetPropertyValue(name12);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue24 = nozzle.GetPropertyValue(name12);
		propertyValue24.StringValue = propertyValue23.StringValue;
		string name13 = "LINENUMBER";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue25 = srcNozzle.GetPropertyValue(name13);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue26 = nozzle.GetPropertyValue(name13);
		propertyValue26.StringValue = propertyValue25.StringValue;
		string name14 = "SPECIFICATION";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue27 = srcNozzle.GetPropertyValue(name14);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue28 = nozzle.GetPropertyValue(name14);
		propertyValue28.StringValue = propertyValue27.StringValue;
		string name15 = "NOMINAL_DIAMETER";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue29 = srcNozzle.GetPropertyValue(name15);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue30 = nozzle.GetPropertyValue(name15);
		propertyValue30.StringValue = propertyValue29.StringValue;
		string name16 = "INSULATION_THICKNESS";
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue31 = srcNozzle.GetPropertyValue(name16);
        Bentley.ECObjects.Instance.IECPropertyValue propertyValue32 = nozzle.GetPropertyValue(name16);
		propertyValue32.StringValue = propertyValue31.StringValue;
	}
}
