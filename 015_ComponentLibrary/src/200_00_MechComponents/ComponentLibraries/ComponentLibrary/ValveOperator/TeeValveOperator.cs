/*
 * Defines the valve operator and actuator shapes that can sit on a valve. Each class has the same
 * two-step contract. Setup copies named numeric properties from the component's EC object into
 * protected fields, and Create3DElements passes those fields to a matching Draw class and returns
 * its elements after graphic symbology is applied. Create3DElements reads only fields, so Setup
 * must run first; otherwise every dimension is still 0. Some Setup overrides call base.Setup(),
 * while others skip it and set the discipline to Mechanical directly.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using ComponentDiscipline = Bentley.Building.Mechanical.Components.BMdDiscipline;

namespace Bentley.Building.Mechanical.ComponentLibrary.ValveOperator
{
    /// <summary>
    /// Draws a T-shaped bar handle from two dimensions placed at the origin.
    /// </summary>
    public class TBarHandle : ValveOperator
    {
        protected   double verticalLength;
        protected   double handleLength;
  
        public override void Setup()
        {
            base.Setup();
            // The property names do not match the fields: LENGTH becomes the vertical length and
            // DIAMETER becomes the handle length.
            verticalLength = _bmECObject.GetDoubleValue("LENGTH");
            handleLength = _bmECObject.GetDoubleValue("DIAMETER");
            
        }

        public override List<Components.ElementHolder> Create3DElements()
        {
            DPoint3d zeroPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // Geometry is built around the local origin (0, 0, 0), so the draw class's coordinates
            // are relative to the operator's own frame.
            TBarHandleDraw drawObj = new TBarHandleDraw(verticalLength, handleLength, zeroPoint);
            List<ElementHolder> elements = drawObj.Create3DElements();
            // Applies spec-driven graphic tag and color to the elements before they are returned
            // to the caller.
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a bar handle from a vertical bar length, a horizontal handle length and a bar
    /// diameter, built at the origin.
    /// </summary>
    public class BarHandle : ValveOperator
    {
        protected double  verticalLength;
        protected double  horrizontalLength;
        protected double  barDiameter;

        /// <summary>
        /// Does not call base.Setup(); it reads its three dimensions and sets the discipline to
        /// Mechanical itself.
        /// </summary>
        public override void Setup()
        {
            verticalLength = _bmECObject.GetDoubleValue("BAR_LENGTH");
            horrizontalLength = _bmECObject.GetDoubleValue("HANDLE_LENGTH");
            barDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            DPoint3d zeroPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            BarHandleDraw drawObj = new BarHandleDraw(verticalLength, horrizontalLength, barDiameter, zeroPoint);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a cube with a cylinder, using three cube dimensions, two cylinder dimensions and an
    /// X/Y offset, built at the origin.
    /// </summary>
    public class CubeOperator : ValveOperator
    {
        protected double lengthOfCube;
        protected double thicknessOfCube;
        protected double widthOfCube;
        protected double lengthOfCylinder;
        protected double diameterOfCylinder;
        protected double offsetInX;
        protected double offsetInY;
        
        public override void Setup()
        {
            base.Setup();
            lengthOfCube = _bmECObject.GetDoubleValue("CUBE_LENGTH");
            thicknessOfCube = _bmECObject.GetDoubleValue("CUBE_THICKNESS");
            widthOfCube = _bmECObject.GetDoubleValue("CUBE_WIDTH");
            lengthOfCylinder = _bmECObject.GetDoubleValue("LENGTH");
            diameterOfCylinder = _bmECObject.GetDoubleValue("DIAMETER");
            offsetInX = _bmECObject.GetDoubleValue("OFFSET_X");
            offsetInY = _bmECObject.GetDoubleValue("OFFSET_Y");
        }

        public override List<ElementHolder> Create3DElements()
        {
            DPoint3d zeroPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // The arguments go in a different order from the reads in Setup: width comes before
            // thickness, and cylinder diameter before cylinder length. Keep this order if the
            // fields change.
            CubeOperatorDraw drawObj = new CubeOperatorDraw(
                                                lengthOfCube, widthOfCube,
                                                thicknessOfCube, diameterOfCylinder,
                                                lengthOfCylinder, offsetInX,
                                                offsetInY, zeroPoint);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a cone from a height and a diameter; unlike the handle classes, no origin point is
    /// passed to the draw class.
    /// </summary>
    public class ConeOperatorScript : ValveOperator
    {
        protected double ConeHeight;
        protected double DiameterOfCone;

        public override void Setup()
        {
            // HEIGHT and DIAMETER are the only inputs; the discipline is set to Mechanical here
            // rather than through base.Setup().
            ConeHeight = _bmECObject.GetDoubleValue("HEIGHT");
            DiameterOfCone = _bmECObject.GetDoubleValue("DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            ConeOperatorDraw drawObj = new ConeOperatorDraw(ConeHeight, DiameterOfCone);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a seal cap as a cylinder from two values, with HEIGHT used as the cylinder length.
    /// </summary>
    public class SealCapOperatorScript : ValveOperator
    {   
        protected double LenOfCylinder;
        protected double DiaOfCylinder;
		
        public override void Setup()
        {
            LenOfCylinder = _bmECObject.GetDoubleValue("HEIGHT");
            DiaOfCylinder = _bmECObject.GetDoubleValue("DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            SealCapOperatorDraw drawObj = new SealCapOperatorDraw(LenOfCylinder, DiaOfCylinder);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }		

    /// <summary>
    /// Draws a gear box operator from a base height, handle wheel and horizontal cylinder
    /// dimensions, box size, and an optional handle offset.
    /// </summary>
    public class GearBoxOperatorScript : ValveOperator
    {   
        protected double BaseHeight;
        protected double LenToHandle;
        protected double WheelDiameter;
        protected double HorCylinderLen;
        protected double HorCylinderDia;
        protected double BoxLength;
        protected double BoxHeight;
        protected double BoxThickness;
        protected double HandleOffset;
        public override void Setup()
        {
            // The base height is what remains below the box. For example, TOTAL_HEIGHT 300 and
            // GEAR_BOX_HEIGHT 100 give BaseHeight 200. If the box height exceeds the total height,
            // the result is negative.
            BaseHeight = _bmECObject.GetDoubleValue("TOTAL_HEIGHT") - _bmECObject.GetDoubleValue("GEAR_BOX_HEIGHT");
            LenToHandle = _bmECObject.GetDoubleValue("HANDLE_HEIGHT");
            // HANDLE_WIDTH is used as the wheel diameter, and HANDLE_LENGTH and HANDLE_THICKNESS
            // set the horizontal cylinder's length and diameter.
            WheelDiameter = _bmECObject.GetDoubleValue("HANDLE_WIDTH");
            HorCylinderLen = _bmECObject.GetDoubleValue("HANDLE_LENGTH");
            HorCylinderDia = _bmECObject.GetDoubleValue("HANDLE_THICKNESS");
            BoxLength = _bmECObject.GetDoubleValue("GEAR_BOX_WIDTH");
            BoxHeight = _bmECObject.GetDoubleValue("GEAR_BOX_HEIGHT");
            BoxThickness = _bmECObject.GetDoubleValue("GEAR_BOX_THICKNESS");
            // HANDLE_OFFSET is optional. It is read only when the instance has the property and
            // its value is not null; otherwise the offset falls back to 0.0.
            IECPropertyValue prop = _bmECObject.Instance.FindPropertyValue("HANDLE_OFFSET", false, false, false);
            if ((prop != null) && (!prop.IsNull))
            {
                HandleOffset  = _bmECObject.GetDoubleValue("HANDLE_OFFSET");
            }
            else
            {
                HandleOffset = 0.0;
            }            
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Nine values are passed positionally, with BoxHeight passed separately even though it
            // was already subtracted into BaseHeight.
            GearBoxOperatorDraw drawObj = new GearBoxOperatorDraw(BaseHeight,LenToHandle,WheelDiameter,
                                                                    HorCylinderLen,HorCylinderDia,BoxLength,BoxHeight,BoxThickness, HandleOffset);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }	
/// <summary>
/// Draws a gear operator whose EC property names map one-to-one onto its eight fields, then passes
/// them to GearOperatorDraw in the same order they are read.
/// </summary>
public class GearOperatorScript : ValveOperator
    {   
        protected double BaseCylinderLen;
        protected double HeightFromCenter;
        protected double WheelDiameter;
        protected double HorCylinderLen;
        protected double HorCylinderDia;
        protected double BoxLength;
        protected double BoxHeight;
        protected double BoxThickness;

        public override void Setup()
        {
            BaseCylinderLen = _bmECObject.GetDoubleValue("BASE_CYLINDER_LEN");
            HeightFromCenter = _bmECObject.GetDoubleValue("HEIGHT_FROM_CENTER");
            WheelDiameter = _bmECObject.GetDoubleValue("WHEEL_DIAMETER");
            HorCylinderLen = _bmECObject.GetDoubleValue("HOR_CYLINDER_LEN");
            HorCylinderDia = _bmECObject.GetDoubleValue("HOR_CYLINDER_DIA");
            BoxLength = _bmECObject.GetDoubleValue("BOX_LENGTH");
            BoxHeight = _bmECObject.GetDoubleValue("BOX_HEIGHT");
            BoxThickness = _bmECObject.GetDoubleValue("BOX_THICKNESS");           
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            GearOperatorDraw drawObj = new GearOperatorDraw(BaseCylinderLen, HeightFromCenter, WheelDiameter, HorCylinderLen, HorCylinderDia, BoxLength, BoxHeight, BoxThickness);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    /// <summary>
    /// Draws a diaphragm operator from bottom and top cylinder diameters, the top cylinder height,
    /// and the overall height.
    /// </summary>
    public class DiaphramOperatorScript : ValveOperator
    {
        protected double DiaOfBottomCylinder;
        protected double DiaOfTopCylinder;
        protected double LenOfTopCylinder;
        protected double TotalHeight;
        public override void Setup()
        {
            DiaOfBottomCylinder = _bmECObject.GetDoubleValue("BASE_CYLINDER_DIAMETER");
            DiaOfTopCylinder = _bmECObject.GetDoubleValue("TOP_CYLINDER_DIAMETER");
            LenOfTopCylinder = _bmECObject.GetDoubleValue("TOP_CYLINDER_HEIGHT");
            TotalHeight = _bmECObject.GetDoubleValue("TOTAL_HEIGHT");           
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            // TotalHeight is passed as-is; any split between the top and bottom cylinders happens
            // inside the draw class from LenOfTopCylinder and TotalHeight.
            DiaphramOperatorDraw drawObj = new DiaphramOperatorDraw(DiaOfBottomCylinder, DiaOfTopCylinder, LenOfTopCylinder, TotalHeight);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    /// <summary>
    /// Draws a pneumatic actuator from an overall height and two cylinder diameters.
    /// </summary>
    public class PnematicActuatorScript : ValveOperator
    {
        protected double TotalLen;
        protected double TopCylinderDia;
        protected double BaseCylinderDia;
        public override void Setup()
        {
            TotalLen = _bmECObject.GetDoubleValue("TOTAL_HEIGHT");
            TopCylinderDia = _bmECObject.GetDoubleValue("TOP_CYLINDER_DIAMETER");
            BaseCylinderDia = _bmECObject.GetDoubleValue("BASE_CYLINDER_DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            PnematicActuatorDraw drawObj = new PnematicActuatorDraw(TotalLen, TopCylinderDia, BaseCylinderDia);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    /// <summary>
    /// Draws an electric actuator from an overall height, a top box length and a base cylinder
    /// diameter.
    /// </summary>
    public class ElectricActuatorScript : ValveOperator
    {
        protected double TotalLen;
        protected double TopBoxLen;
        protected double BaseCylinderDia;
        public override void Setup()
        {
            TotalLen = _bmECObject.GetDoubleValue("TOTAL_HEIGHT");
            TopBoxLen = _bmECObject.GetDoubleValue("TOP_BOX_LENGTH");
            BaseCylinderDia = _bmECObject.GetDoubleValue("BASE_CYLINDER_DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            ElectricActuatorDraw drawObj = new ElectricActuatorDraw(TotalLen, TopBoxLen, BaseCylinderDia);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a relief operator as a base cylinder whose length is taken from TOTAL_HEIGHT.
    /// </summary>
    public class ReliefOperatorScript : ValveOperator
    {
        protected double BaseCylinderLen;
        protected double BaseCylinderDia;
        public override void Setup()
        {
            BaseCylinderLen = _bmECObject.GetDoubleValue("TOTAL_HEIGHT");
            BaseCylinderDia = _bmECObject.GetDoubleValue("BASE_CYLINDER_DIAMETER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            ReliefOperatorDraw drawObj = new ReliefOperatorDraw(BaseCylinderLen, BaseCylinderDia);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    /// <summary>
    /// Uses the same eight inputs as GearOperatorScript but reads them from different property
    /// names.
    /// </summary>
    public class DiaphragmGearOperatorScript : ValveOperator
    {   
        protected double BaseCylinderLen;
        protected double HeightFromCenter;
        protected double WheelDiameter;
        protected double HorCylinderLen;
        protected double HorCylinderDia;
        protected double BoxLength;
        protected double BoxHeight;
        protected double BoxThickness;

        public override void Setup()
        {
            BaseCylinderLen = _bmECObject.GetDoubleValue("BASE_CYLINDER_LENGTH");
            // Several fields are filled from general property names: TOTAL_HEIGHT becomes
            // HeightFromCenter, DIAMETER becomes the wheel diameter, LENGTH the horizontal
            // cylinder length, and BASE_CYLINDER_DIAMETER the horizontal cylinder diameter.
            HeightFromCenter = _bmECObject.GetDoubleValue("TOTAL_HEIGHT");
            WheelDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            HorCylinderLen = _bmECObject.GetDoubleValue("LENGTH");
            HorCylinderDia = _bmECObject.GetDoubleValue("BASE_CYLINDER_DIAMETER");
            BoxLength = _bmECObject.GetDoubleValue("GEAR_BOX_WIDTH");
            BoxHeight = _bmECObject.GetDoubleValue("GEAR_BOX_HEIGHT");
            BoxThickness = _bmECObject.GetDoubleValue("GEAR_BOX_THICKNESS");           
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            DiaphragmGearOperatorDraw drawObj = new DiaphragmGearOperatorDraw(BaseCylinderLen, HeightFromCenter, WheelDiameter, HorCylinderLen, HorCylinderDia, BoxLength, BoxHeight, BoxThickness);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    
	/// <summary>
	/// Draws a diaphragm actuator from a plate position and half-length, an actuator position and
	/// diameter, and two distances measured from a cylinder.
	/// </summary>
	public class DiaphragmActuatorScript : ValveOperator
    {
        protected double DistanceToPlate;
        protected double HalfLenOfPlate;
        protected double DistanceToActuator;
        protected double ActuatorDiameter;
        protected double Distance1FromCylinder;
        protected double Distance2FromCylinder;
        public override void Setup()
        {
            DistanceToPlate = _bmECObject.GetDoubleValue("DISTANCE_TO_PLATE");
            // The plate size is stored as a half length, so the full plate spans twice this value.
            HalfLenOfPlate = _bmECObject.GetDoubleValue("HALF_LEN_OF_PLATE");
            DistanceToActuator = _bmECObject.GetDoubleValue("DISTANCE_TO_ACTUATOR");
            ActuatorDiameter = _bmECObject.GetDoubleValue("ACTUATOR_DIAMETER");
            Distance1FromCylinder = _bmECObject.GetDoubleValue("DISTANCE1_FROM_CYLINDER");
            Distance2FromCylinder = _bmECObject.GetDoubleValue("DISTANCE2_FROM_CYLINDER");
            _discipline = (int)ComponentDiscipline.Mechanical;
        }

        public override List<ElementHolder> Create3DElements()
        {
            DiaphragmActuatorDraw drawObj = new DiaphragmActuatorDraw(DistanceToPlate, HalfLenOfPlate, DistanceToActuator,
                                                                       ActuatorDiameter, Distance1FromCylinder, Distance2FromCylinder);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }
    
    /// <summary>
    /// Draws a chain operator from a diameter and a length; Setup calls base.Setup() before reading
    /// them.
    /// </summary>
    public class ChainOperator : ValveOperator
    {
        protected double operatorDiameter;
        protected double operatorLength;

        public override void Setup()
        {
            base.Setup();
            operatorDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            operatorLength = _bmECObject.GetDoubleValue("LENGTH");
        }

        public override List<ElementHolder> Create3DElements()
        {
            ChainOperatorDraw drawObj = new ChainOperatorDraw(operatorDiameter, operatorLength);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject);  
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a cylinder operator from DIAMETER and LENGTH, reading them after base.Setup().
    /// </summary>
    public class CylinderOperator : ValveOperator
    {
        protected double operatorDiameter;
        protected double operatorLength;
        public override void Setup()
        {
            base.Setup();
            operatorDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            operatorLength = _bmECObject.GetDoubleValue("LENGTH");
        }

        public override List<ElementHolder> Create3DElements()
        {
            CylinderOperatorDraw drawObj = new CylinderOperatorDraw(operatorDiameter, operatorLength);
            List<ElementHolder> elements = drawObj.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject); 
            return elements;
        }																																	  
    }

    /// <summary>
    /// Draws a motor-operated valve actuator from a width, a length and a valve attachment rod
    /// diameter.
    /// </summary>
    public class MotorOperatedValveActuator : ValveOperator
    {
        protected double operatorWidth;
        protected double operatorLength;
        protected double rodDiameter;
        public override void Setup()
        {
            base.Setup();
            // DIAMETER is stored as the operator width, and VALVE_ATTACHMENT_DIAMETER as the rod
            // diameter.
            operatorWidth = _bmECObject.GetDoubleValue("DIAMETER");
            operatorLength = _bmECObject.GetDoubleValue("LENGTH");
            rodDiameter = _bmECObject.GetDoubleValue("VALVE_ATTACHMENT_DIAMETER");
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Unlike the other operators, this one copies the draw output into a new list it
            // creates, and symbology is applied to that list.
            List<ElementHolder> elements = new List<ElementHolder>();
            MotorOperatedValveActuatorDraw drawObject = new MotorOperatedValveActuatorDraw(operatorWidth, operatorLength, rodDiameter);
            elements.AddRange(drawObject.Create3DElements());
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Graphic, _bmECObject); 
            return elements;
        }
    }
}
