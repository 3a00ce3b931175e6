using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
	/// <summary>
	/// Base Mechanical Component implementation
	/// </summary>
	public abstract class PipingComponent : BaseComponent
	{

		#region Protected Fields
		protected List<ElementHolder> elements;

		protected double insulationThickness = 0.0;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public PipingComponent()
		{
		}

        //Invokes the BMECApi method to fetch the end prep type information for the specified port
        public EndPrepTypeInfo GetEndPrepTypeInfo(Port port)
        {
            BMECApi bmecApi = BMECApi.Instance;
            return bmecApi.GetEndPrepTypeInfo(port);
        }

        //Shifts the piping elements back along the X axis by the end prep length when the end prep has an engagement length
        public void AdjustGeometryForFemaleEndPreps(Port port)
        {
            EndPrepTypeInfo ei = GetEndPrepTypeInfo(port);
            if (ei != null)
            {
                IEndPrepScript eps = ei.EndPrepScript;
                // Only a positive EngagementLength triggers the shift, but the shift distance is
                // EndPrepLength. For example, EndPrepLength 25 moves geometry starting at x=0 to
                // x=-25.
                if (eps != null && eps.EngagementLength > 0.0)
                {
                    using (BMApplication app = new BMApplication())
                    {
                        elements = app.TranslateElement(elements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(-eps.EndPrepLength, 0, 0));
                    }
                }
            }
        }

		#region Public functions
		/// <summary>
		/// Returns one entry per port, each circular, with Depth equal to Width, which is the port
		/// diameter.
		/// </summary>
		public override List<BMechEndData> EndDataCollection
		{
			get
			{
				List<BMechEndData> data = new List<BMechEndData>();
				BMechEndData eleEndData = new BMechEndData();
				foreach (FluidPort fport in _ports)
				{
					eleEndData.Width = fport.Diameter;
					eleEndData.Depth = eleEndData.Width;
					eleEndData.Shape = BMdEndShape.Circle;
					eleEndData.Discipline = _discipline;
					data.Add(eleEndData);
				}
				return data;
			}

		}
      
		/// <summary>
		/// Populates the port information for this Piping Component
		/// </summary>
		public override void PopulatePorts()
		{
			try
			{
				// This is set once an unnumbered port (ID 0) takes a relationship. All ports are
				// then renumbered 1..n in list order.
				bool RefBool = false; //helps initialize port ids
				foreach (IECRelationshipInstance rel in _bmECObject.Instance.GetRelationshipInstances())
				{
					IECInstance relInst = rel.Target;
					if (rel.ClassDefinition.Name == "PIPING_COMPONENT_HAS_PORT")
					{
						foreach (var singleport in _ports)
						{
							// A port matches when it is unnumbered or has the same
							// PORT_SEQUENCE_NUMBER. The PORT_ASSIGNED marker stops one port from
							// taking two relationships.
							if ((singleport.ID == 0) || (singleport.ID == relInst["PORT_SEQUENCE_NUMBER"].IntValue))
							{
								if (!singleport.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
								{
									singleport.Instance = relInst;
									singleport.Instance.ExtendedDataValueSetter["PORT_ASSIGNED"] = true;
									if (singleport.ID != 0)
										break;//If port ID has already been assigned out of catalogvalues, get out of the loop
									RefBool = true;
									// Breaking here means each relationship binds at most one
									// port.
									break; //out of the loop after handling ported components with no port IDs
								}
							}
						}
					}
				}
				//populating port ids for ported components without ids
				int nextAvlPortId = 1;
				// Three ports are renumbered 1, 2, 3. This pass also clears PORT_ASSIGNED so a
				// later PopulatePorts call starts unmarked.
				foreach (Port aPort in _ports)
				{
					if (RefBool)
						aPort.ID = nextAvlPortId++;

					//Remove the port assigned property
					if (aPort.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
						aPort.Instance.ExtendedData.Remove("PORT_ASSIGNED");
				}
			
			}
			catch (Exception ex)
			{
				// No exception leaves this method. Ports keep whatever binding they had reached.
				string err = ex.Message;
			}
		}

		/// <summary>
		/// Appends one FluidPort per FLUID_PORT relationship. Ports already in the list are kept.
		/// </summary>
		protected void CreatePorts()
		{
			foreach (IECRelationshipInstance rel in _bmECObject.Instance.GetRelationshipInstances())
			{
				IECRelationshipInstance relInst = rel;
				if (relInst.ClassDefinition.Name == "PIPING_COMPONENT_HAS_PORT")
				{
					IECInstance portInst = relInst.Target;
					if (portInst.ClassDefinition.Name.Equals("FLUID_PORT"))
					{
						_ports.Add(new FluidPort());
					}
				}
			}
		}

		/// <summary>
		/// Creates the 3D elements for this piping component
		/// </summary>
		/// <returns></returns>
		public override List<ElementHolder> Create3DElements()
		{

			return null;
		}

		/// <summary>
		/// Creates the key point elements for this piping component
		/// </summary>
		/// <returns>key point elements</returns>
		public override List<ElementHolder> CreateKeyPoints()
		{

			return null;
		}

		/// <summary>
		/// Creates the dimension elements for this piping component
		/// </summary>
		/// <returns>dimension elements</returns>
		public override List<ElementHolder> CreateDimensions()
		{

			return null;
		}
		protected override void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
		{


		}

		protected override void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
		{

		}

		protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
		{


		}

		public override DrawingSymbol CreateDrawingSymbol(Bentley.Building.Mechanical.Components.DrawingSymbolArgs settings)
		{
			return null;

		}

		/// <summary>
		/// Creates 3D line elements that represent the label defined by the given property name.
		/// </summary>
		/// <param name="propertyName">The property name to use as the label text.</param>
		/// <returns>Point and curve elements for the label.</returns>
		public override List<ElementHolder> CreateLabel(string propertyName)
		{

			return null;
		}

		public override void Setup()
		{
			PopulatePorts();

			// A missing, non-numeric or negative value becomes 0, so insulationThickness is never
			// negative after Setup.
			IECPropertyValue insulationThicknessValue = _bmECObject.Instance.GetPropertyValue("INSULATION_THICKNESS");
			if ((insulationThicknessValue == null) ||
				!insulationThicknessValue.TryGetDoubleValue(out insulationThickness) ||
				(insulationThickness < 0.0))
				insulationThickness = 0.0;

			// A new list on every Setup discards placement points from an earlier call.
			_placementPoints = new List<PlacementPoint>();
		}

		protected virtual void CreateEndPreps()
		{
			// With no elements, no end preps are created.
			if (elements != null)
			{
				try
				{
					BMEndPrepHelper endPrepHelper = new BMEndPrepHelper();

                    foreach (Port fluidPort in _ports)
                    {
                        List<ElementHolder> endPrepElements = endPrepHelper.CreateEndPrep(fluidPort, _bmECObject.Instance);
                        if (endPrepElements != null)
                        {
                            elements.AddRange(endPrepElements);
                        }
                    }
                }
				catch (Exception ex)
				{
                    string err = ex.Message;
				}
			}
		}

		/// <summary>
		/// Derives the *_EFFECTIVE lengths by subtracting each port's engagement length. For
		/// example, LENGTH 300 with engagement 20 on port 1 and 15 on port 2 gives LENGTH_EFFECTIVE
		/// 265. Port 1 also reduces the outlet length, port 2 the run length and port 3 the branch
		/// length.
		/// </summary>
		protected void LengthAdjustment()
		{
			double oLen = 0;
			double rdLen = 0;
			double bLen = 0;
			double twoPAngle = 0;
			double engLen = 0;

			IECInstance TwoPNozzle = _bmECObject.Instance;

			IECPropertyValue vall = TwoPNozzle.GetPropertyValue("LENGTH");
			// A missing or null property counts as 0, so an effective length can go negative, such
			// as -20.
			if (vall != null && !vall.IsNull)
			{
				oLen = vall.DoubleValue;
			}

			vall = TwoPNozzle.GetPropertyValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
			if (vall != null && !vall.IsNull)
			{
				bLen = vall.DoubleValue;
			}

			vall = TwoPNozzle.GetPropertyValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
			if (vall != null && !vall.IsNull)
			{
				rdLen = vall.DoubleValue;
			}

			vall = TwoPNozzle.GetPropertyValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
			if (vall != null && !vall.IsNull)
			{
				twoPAngle = vall.DoubleValue;
			}

			foreach (FluidPort fport in _ports)
			{
				// This resets for each port so a port without an end prep script subtracts
				// nothing.
				engLen = 0;
				EndPrepTypeInfo endPrepTypeInfo = GetEndPrepTypeInfo(fport);
				if (endPrepTypeInfo != null)
				{
					IEndPrepScript endPrepScript = endPrepTypeInfo.EndPrepScript;
					if (endPrepScript != null)
					{
						engLen = endPrepScript.EngagementLength;
					}
				}

				// Port IDs other than 1 to 3 change no length.
				switch (fport.ID)
				{
					case 1:
						oLen -= engLen;
						rdLen -= engLen;
						break;
					case 2:
						oLen -= engLen;
						twoPAngle -= engLen;
						break;
					case 3:
						bLen -= engLen;
						break;
				}
			}

			// The read-only flag is lifted for the writes and then restored, including when a
			// write throws, since those exceptions are ignored.
			bool isInstanceReadOnly = _bmECObject.Instance.IsReadOnly;
			try
			{
				_bmECObject.Instance.IsReadOnly = false;
				_bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END_EFFECTIVE", rdLen);
				_bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END_EFFECTIVE", twoPAngle);
				_bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END_EFFECTIVE", bLen);
				_bmECObject.SetDoubleValue("LENGTH_EFFECTIVE", oLen);
			}
			catch { }
			_bmECObject.Instance.IsReadOnly = isInstanceReadOnly;
		}

		protected void AddCenterPoint(DPoint3d centerPoint)
		{
			BMApplication bmApp = new BMApplication();
			ElementHolder eh1 = bmApp.CreateLineElement(centerPoint, centerPoint);
			elements.Add(eh1);
		}
		#endregion

	}
}
