/*
 * Defines valve operators that are drawn as standalone piping components, a handwheel and a
 * wrench. The abstract base's Setup sets the discipline to 3, and its Convert always succeeds.
 * Each subclass's Setup reads DIAMETER, LENGTH and ANGLE from the property object. Its
 * Create3DElements draws the operator at the origin and applies component symbology.
 * Create3DElements does not call Setup, so Setup must run first; otherwise the sizes keep their
 * default of 0.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.ValveOperator
{
	public abstract class ValveOperator : PipingComponent
	{
		/// <summary>
		/// Sets only the discipline; PipingComponent.Setup is not called. Both subclasses call this
		/// before reading their sizes.
		/// </summary>
		public override void Setup()
		{
			this._discipline = 3;
		}
		public override bool Convert()
		{
			return true;
		}
	}
	public class Handwheel : ValveOperator
	{
		protected double operatorDiameter;
		protected double operatorLength;
		protected double operatorAngle;

		public override void Setup()
		{
			base.Setup();

			this.operatorDiameter = this._bmECObject.GetDoubleValue("DIAMETER");
			this.operatorLength = this._bmECObject.GetDoubleValue("LENGTH");
			this.operatorAngle = this._bmECObject.GetDoubleValue("ANGLE");
		}

		public override List<ElementHolder> Create3DElements()
		{
			DPoint3d pos = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
			// Drawn at the origin with the diameter, length and angle read in Setup.
			ValveOperatorDraw obj = new HandWheelDraw(this.operatorDiameter, this.operatorLength, this.operatorAngle, pos);
			List<ElementHolder> retval = obj.Create3DElements();
			BaseGeometry.SetSymbologyForElementTypes(retval, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			return retval;
		}
	}

	public class ValveWrench : ValveOperator
	{
		protected double operatorDiameter;
		protected double operatorLength;
		protected double operatorAngle;

		public override void Setup()
		{
			base.Setup();

			this.operatorDiameter = this._bmECObject.GetDoubleValue("DIAMETER");
			this.operatorLength = this._bmECObject.GetDoubleValue("LENGTH");
			this.operatorAngle = this._bmECObject.GetDoubleValue("ANGLE");
		}

		public override List<ElementHolder> Create3DElements()
		{
			DPoint3d pos = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
			// The wrench helper is built from diameter and length, positioned at the origin.
			ValveOperatorDraw obj = new ValveWrenchDraw(this.operatorDiameter, this.operatorLength, pos);
			List<ElementHolder> retval = obj.Create3DElements();
			BaseGeometry.SetSymbologyForElementTypes(retval, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			return retval;
		}
	}
}
