/*
 * Provides shared behavior for nozzle components: end data built from fluid ports, linking ports
 * to related instances, end prep graphics and a placement transform. PopulatePorts fills the
 * inherited _ports list from NOZZLE_HAS_PORT relationships. EndDataCollection, CreateEndPreps and
 * ComputeTransform then read that list, and ComputeTransform needs at least one port.
 * AdjustGeometryForFemaleEndPreps and CreateEndPreps both change the shared elements list.
 * SetTransform builds a transform from port points in the instance's reference object dictionary,
 * optionally flips it, and writes it to TRANSFORMATION_MATRIX and to the object's Transform3d.
 */
using System;
using System.Collections.Generic;
using ECO = Bentley.ECObjects.Instance;
using Bentley.ECObjects.Instance;
using System.Reflection;

namespace Bentley.Building.Mechanical.ComponentLibrary.Nozzles
{
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
	using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.Building.Mechanical.Api;
	using Bentley.Building.Mechanical.Components;
	using Bentley.Geometry;
	using Bentley.MicroStation.Application;

    public class BaseNozzle : BaseComponent
    {
        protected BMApplication bmApp;
        protected List<ElementHolder> elements;
        /// <summary>
        /// When true, SetTransform negates the X and Y columns and keeps Z, a half turn about the
        /// local Z axis, while leaving the translation unchanged.
        /// </summary>
        protected bool flipNozzle;

        public BaseNozzle()
        {
            bmApp = new BMApplication();
            elements = new List<ElementHolder>();
        }

        /// <summary>
        /// Adds one entry per port in _ports, with width and depth both set to the port diameter;
        /// foreach casts each port, so every element must be a FluidPort.
        /// </summary>
        public override List<BMechEndData> EndDataCollection
        {
            get
            {
                List<BMechEndData> dataCollection = new List<BMechEndData>();
                BMechEndData localData = new BMechEndData();
                foreach (FluidPort port in _ports)
                {
                    localData.Width = port.Diameter;
                    localData.Depth = localData.Width;
                    localData.Shape = BMdEndShape.Round;
                    localData.Discipline = this._discipline;
                    dataCollection.Add(localData);
                }
                return dataCollection;
            }
        }
        
        /// <summary>
        /// Looks up end prep information for a port through the BMECApi singleton; both
        /// ComputeTransform and AdjustGeometryForFemaleEndPreps rely on it.
        /// </summary>
        public EndPrepTypeInfo GetEndPrepTypeInfo(Port port)
        {
            BMECApi api = BMECApi.Instance;
            return api.GetEndPrepTypeInfo(port);
        }

        /// <summary>
        /// When the port's end prep script has a positive EngagementLength, the shared list is
        /// replaced by the result of TranslateElement with direction (1,0,0) and offset
        /// (-EndPrepLength, 0, 0); an EndPrepLength of 3 gives an offset of (-3, 0, 0).
        /// </summary>
        public void AdjustGeometryForFemaleEndPreps(Port port)
        {
            EndPrepTypeInfo info = GetEndPrepTypeInfo(port);
            if (info != null)
            {
                IEndPrepScript script = info.EndPrepScript;
                if (script != null && script.EngagementLength > 0)
                {
                    // shorten nozzle geometry by length of end prep
                    using (BMApplication app = new BMApplication())
                    {
                        elements =
                            app.TranslateElement(elements, DVector3d.FromXYZ(1, 0, 0),
                                DPoint3d.FromXYZ(-script.EndPrepLength, 0, 0));
                    }
                }
            }
        }
        /// <summary>
        /// Assigns the target of each NOZZLE_HAS_PORT relationship to the next port in _ports, in
        /// enumeration order. More such relationships than ports raise an index error that is
        /// swallowed, leaving the earlier assignments in place.
        /// </summary>
        public override void PopulatePorts()
        {
            int i = 0;
            try
            {
                foreach (Bentley.ECObjects.Instance.IECRelationshipInstance relInstance in
                _bmECObject.Instance.GetRelationshipInstances())
                {
                    if (relInstance.ClassDefinition.Name == "NOZZLE_HAS_PORT")
                        _ports[i++].Instance = relInstance.Target;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        public void MarkAsInsulation(List<ElementHolder> graphics)
        {
            foreach (ElementHolder element in graphics)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false); // no symbology overrides
                element.Color = 4;
            }
        }

        /// <summary>
        /// startPos defaults to 0, which marks the whole list; a startPos at or past Count changes
        /// nothing.
        /// </summary>
        public void MarkAsModel(List<ElementHolder> graphics, int startPos = 0)
        {
            for (int pos = startPos; pos < graphics.Count; pos++)
            {
                graphics[pos].SetGraphicsType(BMdGraphicsType.Model, false); // no symbology overrides
            }
        }

        /// <summary>
        /// Appends end prep line work for each port to the shared list and skips null results; an
        /// exception stops the loop but keeps what was already appended.
        /// </summary>
        protected void CreateEndPreps()
        {
            if (this.elements != null)
            {
                try
                {
                    BMEndPrepHelper bmEndPrepHelper = new BMEndPrepHelper();
                    foreach (Port port in _ports)
                    {
                        // create endPrep line work
                        List<ElementHolder> endPrepLineWorkElements =
                            bmEndPrepHelper.CreateEndPrep(port, this._bmECObject.Instance);
                        if (endPrepLineWorkElements != null)
                            this.elements.AddRange(endPrepLineWorkElements);
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// xAxis is the negated portDirection, yAxis the negated nonPortDirection, and zAxis their
        /// normalized cross product; the transform's columns are xAxis, zAxis, yAxis in that order.
        /// With neither key present, xAxis is (-1,0,0), yAxis becomes (0,0,-1) and zAxis is
        /// (0,1,0), giving columns (-1,0,0), (0,1,0) and (0,0,-1).
        /// </summary>
        private DTransform3d ComputeTransform()
        {
            DPoint3d translation = DPoint3d.Zero;
            DVector3d xAxis, yAxis, zAxis;
            double uorPerStorage;

            // Reflection fetches BMECInstanceManager.Instance.GetUORPerSub(); the unboxing cast
            // below requires it to return a double.
            Assembly assem = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
            Type type = assem.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
            PropertyInfo prop = type.GetProperty("Instance");
            object instance = prop.GetValue(null, null);
            MethodInfo method = type.GetMethod("GetUORPerSub");
            object retVal = method.Invoke(instance, null);
            uorPerStorage = (double)retVal;

            xAxis = DVector3d.UnitX;
            zAxis = DVector3d.UnitY;

            yAxis = DVector3d.UnitZ;
            object shapeParts = _bmECObject.Instance.ReferenceObject;

            // This cast throws unless the reference object is this dictionary type; SetTransform
            // checks the type before calling.
            Dictionary<string, DPoint3d> values = (Dictionary<string, DPoint3d>)shapeParts;
            string keyString = "portDirection";
            if (values.ContainsKey(keyString))
            {
                DPoint3d xaxis = values[keyString];
                xAxis = DVector3d.FromXYZ(xaxis.X, values[keyString].Y, values[keyString].Z);
            }
            xAxis.NegateInPlace();

            keyString = "nonPortDirection";
            if (values.ContainsKey(keyString))
            {
                DPoint3d zaxis = values[keyString];
                yAxis = DVector3d.FromXYZ(zaxis.X, values[keyString].Y, values[keyString].Z);
            }
            // A nonPortDirection parallel or opposite to X would give a zero cross product, so
            // UnitY is used instead, before the negation.
            if (yAxis.IsParallelOrOppositeTo(ref xAxis))
                yAxis = DVector3d.UnitY;
            yAxis.NegateInPlace();
            zAxis = DVector3d.FromNormalizedCrossProduct(ref yAxis, ref xAxis);

            DTransform3d transform = new DTransform3d();
            transform = DTransform3d.Identity;
            transform.InitColumns(ref xAxis, ref zAxis, ref yAxis);

            // Only the translation is scaled by the GetUORPerSub factor; the axes are not scaled.
            keyString = "portLocation";
            if (values.ContainsKey(keyString))
            {
                DPoint3d tr = values[keyString];
                translation = DPoint3d.FromXYZ(tr.X * uorPerStorage, values[keyString].Y * uorPerStorage, values[keyString].Z * uorPerStorage);
            }
            // offset in the opposite direction of engagement length
            EndPrepTypeInfo info = GetEndPrepTypeInfo(this._ports[0]);
            if (info != null)
            {
                IEndPrepScript script = info.EndPrepScript;
                if (script != null && script.EngagementLength > 0)
                {
                    DPoint3d[] nozzleAxis = new DPoint3d[2];
                    nozzleAxis[0] = values["portLocation"];
                    nozzleAxis[1] = values["nonPortLocation"];
                    // Direction from nonPortLocation to portLocation, normalized, negated and
                    // scaled by EngagementLength times the factor. Port (0,0,10), non-port
                    // (0,0,0), engagement 2 and factor 1000 give an offset of (0,0,-2000), moving
                    // a translation of (0,0,10000) to (0,0,8000). Unscaled points suffice here
                    // because normalizing removes their scale.
                    DVector3d xOffset = DVector3d.FromXYZ(nozzleAxis[0].X - nozzleAxis[1].X,
                        values["portLocation"].Y - values["nonPortLocation"].Y,
                        values["portLocation"].Z - values["nonPortLocation"].Z);
                    xOffset.NormalizeInPlace();
                    xOffset.NegateInPlace();
                    xOffset.ScaleInPlace(script.EngagementLength * uorPerStorage);
                    translation.AddInPlace(ref xOffset);
                }
            }
            transform.Translation = translation - DPoint3d.Zero;
            return transform;
        }

        /// <summary>
        /// The matrix struct is written row by row as a 3 by 4 transform: M00–M02 hold the X
        /// components of the three columns and M03 the X translation, and likewise for Y and Z.
        /// </summary>
        protected void SetTransform()
        {
            object shapeParts = _bmECObject.Instance.ReferenceObject;

            if (shapeParts != null && shapeParts.GetType() == typeof(Dictionary<string, DPoint3d>))
            {
                DTransform3d transform = ComputeTransform();
               
               // The translation is saved and reassigned after InitColumns, so the flip changes
               // only the rotation.
               if (flipNozzle)
                {
                    DPoint3d translation = transform.Translation;
                    DVector3d colx = transform.ColumnX;
                    DVector3d cols = DVector3d.FromXYZ(colx.X * -1, transform.ColumnX.Y * -1, transform.ColumnX.Z * -1);
                    DVector3d coly = transform.ColumnY;
                    DVector3d colz = DVector3d.FromXYZ(coly.X * -1, transform.ColumnY.Y * -1, transform.ColumnY.Z * -1);
                    DVector3d rowz = transform.ColumnZ;
                    DVector3d rowx = DVector3d.FromXYZ(rowz.X, transform.ColumnZ.Y, transform.ColumnZ.Z);
                    transform.InitColumns(ref cols, ref colz, ref rowx);
                    transform.Translation = translation - DPoint3d.Zero;

                }

                ECO.IECPropertyValue matrix = _bmECObject.Instance.FindPropertyValue("TRANSFORMATION_MATRIX", true, true, true);

                if (matrix != null)
                {
                    ECO.IECStructValue structVal = matrix as ECO.IECStructValue;
                    structVal["M00"].DoubleValue = transform.ColumnX.X;
                    structVal["M04"].DoubleValue = transform.ColumnX.Y;
                    structVal["M08"].DoubleValue = transform.ColumnX.Z;
                    
                    structVal["M03"].DoubleValue = transform.Translation.X;

                    structVal["M01"].DoubleValue = transform.ColumnY.X;
                    structVal["M05"].DoubleValue = transform.ColumnY.Y;
                    structVal["M09"].DoubleValue = transform.ColumnY.Z;
                    
                    structVal["M07"].DoubleValue = transform.Translation.Y;
                    
                    structVal["M02"].DoubleValue = transform.ColumnZ.X;
                    structVal["M06"].DoubleValue = transform.ColumnZ.Y;
                    structVal["M10"].DoubleValue = transform.ColumnZ.Z;

                    structVal["M11"].DoubleValue = transform.Translation.Z;

                }
                // The transform is stored on the object even when TRANSFORMATION_MATRIX is not
                // found.
                _bmECObject.Transform3d = transform;
            }
        }	
        /// <summary>
        /// This override and those below throw, including Setup and Create3DElements.
        /// </summary>
        public override List<ElementHolder> CreateKeyPoints()
        {
            throw new Exception("The method or operation is not implemented.");
        }


        public override List<ElementHolder> CreateDimensions()
        {
            throw new Exception("The method or operation is not implemented.");
        }


        protected override void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override List<ElementHolder> CreateLabel(string propertyName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Setup()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override List<ElementHolder> Create3DElements()
        {
            throw new Exception("The method or operation is not implemented.");
        }

    }

}
