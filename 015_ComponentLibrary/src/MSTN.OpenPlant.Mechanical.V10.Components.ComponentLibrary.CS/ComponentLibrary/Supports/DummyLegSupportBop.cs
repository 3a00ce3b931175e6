/*
 * Builds a vertical dummy leg at the origin. When the support already exists, it also moves the
 * support object to follow changes in its diameter and offsets. Setup reads the diameter and
 * height, adds the related instance's DESIGN_LENGTH_CENTER_TO_OUTLET_END to the height when
 * present, and turns on modify mode when the GUID has a value. In modify mode, Create3DElements
 * finds the stored copy of this instance among the related instances, clamps OFFSET_X and
 * OFFSET_Y, writes clamped values back with a warning, and shifts the object's transform by the
 * change. It then draws the marker circle, leg and point symbol. Exceptions in both methods are
 * swallowed.
 */
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DummyLegSupportBop : Supports
    {
        protected double supportDiameter;
        protected double supportHeight;

        protected double offsetX;
        protected double offsetY;
        /// <summary>
        /// Only ever set to true, by Setup when the GUID has a value. It stays true for later calls
        /// on the same object.
        /// </summary>
        protected bool isForModify;

        public DummyLegSupportBop()
            : base()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> comp = new List<ElementHolder>();
            try
            {
                Setup(); //To setup the ECProperty Values

                _app.CreateGatheredElement();              

                double x_Coord = 0, y_Coord = 0, z_Coord = 0;                

                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);
               
                // The originals stay 0 if no matching stored instance is found. DtoO and the
                // offset deltas are then measured against zero.
                if (isForModify)
                {
                    double diameterOriginal = 0.0,
                            offsetXOriginal = 0.0,
                            offsetYOriginal = 0.0;
                    ECInstanceList instList = api.GetAllRelatedInstance(relatedInst, true);
                    foreach (IECInstance inst in instList)
                    {
                        // The related instance itself is skipped. A match must be of class
                        // DUMMY_LEG_SUPPORT_BOP with the same InstanceId as this object's
                        // instance, and the first match ends the search.
                        if (relatedInst.InstanceId == inst.InstanceId)
                        {
                            continue;
                        }
                        if (inst.ClassDefinition.Name == "DUMMY_LEG_SUPPORT_BOP"
                            && inst.InstanceId == _bmECObject.Instance.InstanceId)
                        {
                            diameterOriginal = inst.GetPropertyValue("SUPPORT_DIAMETER").DoubleValue;
                            offsetXOriginal = inst.GetPropertyValue("OFFSET_X").DoubleValue;
                            offsetYOriginal = inst.GetPropertyValue("OFFSET_Y").DoubleValue;
                            break;
                        }
                    }
                    //Adjust offset from point of origin
                    bool isSet = false;
                    double moveFactor = _bmECObject.GetActiveUorPerSub();
                    // Half the diameter change: a support shrinking from 100 to 80 gives 10.
                    double DtoO = (diameterOriginal - supportDiameter) / 2;
                    //Limit the absolute values of offset_X and offset_Y to the difference between pipe diameter and support diameter
                    double originOffset = Math.Abs((pipeDiameter - supportDiameter) * 0.5);
                    // The allowed range is ±2·originOffset, that is ±|pipeDiameter -
                    // supportDiameter|. With pipe 200 and support 100, an OFFSET_X of 150 becomes
                    // 100 and -150 becomes -100. The clamped value is written back to the instance
                    // before the warning is shown.
                    if (Math.Abs(offsetX) > 2 * originOffset)
                    {
                        if (offsetX < 0)
                        {
                            offsetX = -2 * originOffset;
                        }
                        else
                        {
                            offsetX = 2 * originOffset;
                        }
                        _bmECObject.Instance.GetPropertyValue("OFFSET_X").DoubleValue = offsetX;
                        api.ShowWarningMessage("OFFSET_X" + CommonLocalized.VALUE_SET_IS_GREATER_THAN + "OFFSET_X " 
                            + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, "OFFSET_X" + CommonLocalized.VALUE_SET_IS_INVALID);
                    }
                    // OFFSET_Y is clamped to the same range and written back the same way.
                    if (Math.Abs(offsetY) > 2 * originOffset)
                    {
                        if (offsetY < 0)
                        {
                            offsetY = -2 * originOffset;
                        }
                        else
                        {
                            offsetY = 2 * originOffset;
                        }
                        _bmECObject.Instance.GetPropertyValue("OFFSET_Y").DoubleValue = offsetY;
                        api.ShowWarningMessage("OFFSET_Y" + CommonLocalized.VALUE_SET_IS_GREATER_THAN + "OFFSET_Y "
                            + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, "OFFSET_Y" + CommonLocalized.VALUE_SET_IS_INVALID);
                    }
                    // Old minus new offset: OFFSET_X going from 20 to 5 gives 15.
                    double offsetXCurr = offsetXOriginal - offsetX;
                    double offsetYCurr = offsetYOriginal - offsetY;
                    DPoint3d bmECObjectTranslation = DPoint3d.FromXYZ(0, 0, 0);
                    // The translation stays zero unless IsSupportPtAtMainPrt returns true. The
                    // isSet value filled by that call then picks the sign of x. With DtoO 10 and
                    // offsetXCurr 15, x is 25 or -25, and y is -offsetYCurr.
                    if (IsSupportPtAtMainPrt(ref isSet))
                    {
                        if (isSet)
                        {
                            bmECObjectTranslation = DPoint3d.FromXYZ(DtoO + offsetXCurr, y_Coord - offsetYCurr, z_Coord);
                        }
                        else
                        {
                            bmECObjectTranslation = DPoint3d.FromXYZ(-(DtoO + offsetXCurr), y_Coord - offsetYCurr, z_Coord);
                        }
                    }

                    DTransform3d transform = _bmECObject.Transform3d;
                    // The local shift is scaled by the factor from GetActiveUorPerSub before it is
                    // applied.
                    bmECObjectTranslation.x *= moveFactor;
                    bmECObjectTranslation.y *= moveFactor;
                    bmECObjectTranslation.z *= moveFactor;
                    // Mapping the shift through the current transform gives the new origin.
                    // Setting that as the translation moves the whole object by the shift measured
                    // along its own axes.
                    transform.MultiplyInPlace(ref bmECObjectTranslation);
                    transform.Translation = bmECObjectTranslation - DPoint3d.Zero;
                    _bmECObject.Transform3d = transform;

                }

                // Geometry is always built at the origin. Any repositioning happens through the
                // transform above, so the support point and leg move with the object.
                currentLocation = DPoint3d.FromXYZ(x_Coord, y_Coord, z_Coord);
                SetSupportPoint(currentLocation);

                Ellipse circle = new Ellipse(supportDiameter / 30, supportDiameter / 30, currentLocation, zAxis);
                comp.AddRange(circle.Create3DElements());
            
                SolidCylinder DLSBOP = new SolidCylinder(supportDiameter,
                                                                supportDiameter,
                                                                supportHeight,
                                                                0,
                                                                currentLocation,
                                                                zAxis);
                comp.AddRange(DLSBOP.Create3DElements());

                ElementHolder pointSymbol = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                comp.Add(pointSymbol);

                // This uses the height after Setup added the design length, for example 50 + (200
                // + 100) = 350.
                supportLength = (pipeDiameter / 2) + supportHeight;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref comp);
            }
            catch (Exception ex)
            {
            }
            return comp;
        }

        /// <summary>
        /// To setup the ECProperty values from the instance after modification
        /// </summary>
        public override void Setup()
        {
            string aKey = "";
            try
            {
                if (SetPipeDiameter())
                {
                    aKey = "SUPPORT_DIAMETER";
                    supportDiameter = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;

                    aKey = "SUPPORT_HEIGHT";
                    supportHeight = _bmECObject.Instance.GetPropertyValue(aKey).DoubleValue;
                    // When the related instance has no DESIGN_LENGTH_CENTER_TO_OUTLET_END, the
                    // height is SUPPORT_HEIGHT alone.
                    IECPropertyValue designProp = relatedInst.FindPropertyValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
                    if (designProp != null)
                    {                        
                        supportHeight += designProp.DoubleValue;
                    }

                    // A GUID with a value turns on modify mode and loads both offsets. A null GUID
                    // leaves isForModify and the offsets unchanged.
                    IECPropertyValue guid = _bmECObject.Instance.FindPropertyValue("GUID");
                    if (!guid.IsNull)
                    {
                        isForModify = true;
                        offsetY = _bmECObject.Instance.GetPropertyValue("OFFSET_Y").DoubleValue;
                        offsetX = _bmECObject.Instance.GetPropertyValue("OFFSET_X").DoubleValue;
                    }
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
