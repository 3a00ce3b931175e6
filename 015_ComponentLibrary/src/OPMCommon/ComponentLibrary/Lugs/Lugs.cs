/*
 * Builds the 3D graphics for a ring of identical plates spaced evenly around a center and records
 * the ring's placement transform. Create3DElements first calls Setup to load plate size and count
 * from the instance. It then takes the ring radius from the itemLocation and itemRadialCenter
 * points in the instance's reference object dictionary, and CreateGeometry places one plate per
 * lug. The plates are marked as model graphics and given line symbology, and SetTransform writes a
 * matrix that ComputeTransform builds from the same dictionary into TRANSFORMATION_MATRIX. Setup
 * and the radius step fill fields that CreateGeometry reads, so they must run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Bentley.Building.Mechanical.ComponentLibrary.Lugs
{
	using Bentley.Building.Mechanical.ComponentLibrary.Common;
	using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
	using Bentley.Building.Mechanical.Components;
	using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
	using Bentley.ECObjects.Instance;
	using Bentley.Geometry;
	using Bentley.Building.Mechanical.Api;
	using Bentley.MicroStation.Application;
    
    public class Lugs : BaseComponent
	{
        protected BMApplication bmApp;
        /// <summary>
        /// Shared result list: Create3DElements clears it, fills it and returns this same list
        /// object; CreateGeometry builds a separate local list of the same name.
        /// </summary>
        protected List<ElementHolder> elements;
        protected double _lugLength;
        protected double _lugHeight;
        protected double _lugWidth;
        protected int _numLugs;
        /// <summary>
        /// Set only when the reference object is a point dictionary; otherwise it keeps its
        /// previous value, initially 0.
        /// </summary>
        protected double _radius; // distance center of equipment to lug base
        
        public Lugs()
		{
            bmApp = new BMApplication();
            elements = new List<ElementHolder>();
		}

        /// <summary>
        /// Returns null rather than an empty list, since lugs expose no ends.
        /// </summary>
        public override List<BMechEndData> EndDataCollection
        {
            get { return null;}
        }

        public override void PopulatePorts()
        {
            // Do nothing - no ports present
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
        /// Marks from startPos to the end; a startPos at or past Count changes nothing.
        /// </summary>
        public void MarkAsModel(List<ElementHolder> graphics, int startPos)
        {
            for (int pos = startPos; pos < graphics.Count; pos++)
            {
                graphics[pos].SetGraphicsType(BMdGraphicsType.Model, false); // no symbology overrides
            }
        }
        
        /// <summary>
        /// Builds the rotation from itemDirection and itemDirection2 and the translation from
        /// itemRadialCenter, scaling only the translation by the factor read through reflection.
        /// </summary>
        private DTransform3d ComputeTransform()
        {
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

            yAxis = DVector3d.UnitX;
            xAxis = DVector3d.UnitY;
            zAxis = DVector3d.UnitZ;
            object shapeParts = _bmECObject.Instance.ReferenceObject;
       
            // This cast throws unless the reference object is this dictionary type; SetTransform
            // checks the type before calling.
            Dictionary<string, DPoint3d> values = (Dictionary<string, DPoint3d>)shapeParts;
            string keyString = "itemDirection";
            if (values.ContainsKey(keyString))
            {
                DPoint3d yaxis = values[keyString];
                xAxis = DVector3d.FromXYZ(yaxis.X, values[keyString].Y, values[keyString].Z);
            }

            keyString = "itemDirection2";
            if (values.ContainsKey(keyString))
            {
                DPoint3d zaxis = values[keyString];
                zAxis = DVector3d.FromXYZ(zaxis.X, values[keyString].Y, values[keyString].Z);
            }
            // Y is always recomputed as the normalized cross product of X and Z.
            yAxis = DVector3d.FromNormalizedCrossProduct(ref xAxis, ref zAxis);

            DTransform3d transform = new DTransform3d();
            transform = DTransform3d.Identity;
            // Rows are Y, X, Z in that order; for angle 0, itemDirection is (0,1,0) and
            // itemDirection2 is (0,0,1), so Y is (1,0,0) and the rows form the identity.
            transform.InitRows(ref yAxis, ref xAxis, ref zAxis);

            DPoint3d translation = DPoint3d.Zero;
            keyString = "itemRadialCenter";
            if (values.ContainsKey(keyString))
            {
                DPoint3d tr = values[keyString];
                // Each coordinate is multiplied by the GetUORPerSub factor; with factor 1000 a
                // center height of 110 becomes 110000.
                translation = DPoint3d.FromXYZ(tr.X * uorPerStorage, values[keyString].Y * uorPerStorage, values[keyString].Z * uorPerStorage);
            }
            transform.Translation = translation - DPoint3d.Zero;
            return transform;
 }    

        /// <summary>
        /// Runs only when the reference object's exact runtime type is Dictionary&lt;string,
        /// DPoint3d&gt;, so a derived type is skipped. Column X goes to M00–M02, column Y to
        /// M04–M06 and column Z to M08–M10, with translation X, Y and Z in M03, M07 and M11.
        /// </summary>
        protected void SetTransform()
        {
            object shapeParts = _bmECObject.Instance.ReferenceObject;

            if (shapeParts != null && shapeParts.GetType() == typeof(Dictionary<string, DPoint3d>))
            {
                DTransform3d transform = ComputeTransform();
                IECPropertyValue matrix = _bmECObject.Instance.FindPropertyValue("TRANSFORMATION_MATRIX", true, true, true);
                if (matrix != null)
                {
                    IECStructValue structVal = matrix as IECStructValue;
                    structVal["M00"].DoubleValue = transform.ColumnX.X;
                    structVal["M01"].DoubleValue = transform.ColumnX.Y;
                    structVal["M02"].DoubleValue = transform.ColumnX.Z;

                    structVal["M03"].DoubleValue = transform.Translation.X;

                    structVal["M04"].DoubleValue = transform.ColumnY.X;
                    structVal["M05"].DoubleValue = transform.ColumnY.Y;
                    structVal["M06"].DoubleValue = transform.ColumnY.Z;

                    structVal["M07"].DoubleValue = transform.Translation.Y;
                    
                    structVal["M08"].DoubleValue = transform.ColumnZ.X;
                    structVal["M09"].DoubleValue = transform.ColumnZ.Y;
                    structVal["M10"].DoubleValue = transform.ColumnZ.Z;

                    structVal["M11"].DoubleValue = transform.Translation.Z;
                    
                }
            }
        }
        	
        /// <summary>
        /// This override and those below throw, so key points, dimensions, drawing symbols and
        /// labels cannot be requested from a lug.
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


        #region helpers
        /// <summary>
        /// Places one plate per lug by rotating the offset (0, _radius, 0) about Z: iteration i
        /// uses i * 360 / _numLugs degrees, so four lugs sit at 0, 90, 180 and 270.
        /// </summary>
        private List<ElementHolder> CreateGeometry()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
 
            Plate localLug;
            List<ElementHolder> localElements;
            DMatrix3d localMatrix = DMatrix3d.Identity;
            DPoint3d translation;
            Angle localAngle = new Angle();
            // A zero count would give an infinite step rather than an exception; Create3DElements
            // only calls this with 1 to 36 lugs.
            double angleToTranslate = 360.0 / _numLugs;
            double localAngleDeg = 0; // in degrees
            DVector3d centerToVertex = DVector3d.FromXYZ(0, _radius, 0);
            DVector3d localResult = DVector3d.Zero;
            for (int i=0; i<_numLugs; i++)
            {
                localLug = new Plate(_lugLength, _lugWidth, _lugHeight, 0); // by creating Plate, location is introduce at teh creation of elements
                localElements = localLug.Create3DElements();
                localAngle.Degrees = -localAngleDeg;
                localMatrix.InitXYRotation(localAngle);
                localMatrix.Multiply(ref localResult, ref centerToVertex);
                translation = DPoint3d.FromXYZ(localResult.x, localResult.y, localResult.z);
                localElements = bmApp.TranslateElement(localElements, localMatrix, translation);
                elements.AddRange(localElements);
                // Decrementing here and negating at the top of the loop yields positive,
                // increasing rotation angles.
                localAngleDeg -= angleToTranslate;
            }
            return elements;
        }
        #endregion

        #region Create Graphics
        /// <summary>
        /// Any exception is swallowed, and whatever elements were collected so far are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            try
            {
                elements.Clear();
                Setup();

                // The 1 to 36 range matches the check in CalculateLugsPoints; outside it no plates
                // are built, but marking, symbology and SetTransform still run on the empty list.
                if (_numLugs > 0 && _numLugs < 37)
                {
                    object shapeParts = _bmECObject.Instance.ReferenceObject;

                    if (shapeParts != null && shapeParts.GetType() == typeof(Dictionary<string, DPoint3d>))
                    {
                        Dictionary<string, DPoint3d> values = (Dictionary<string, DPoint3d>)shapeParts;

                        // 1. compute radius
                        DPoint3d localOrigin = DPoint3d.Zero;

                        string keyString = "itemLocation";
                        if (values.ContainsKey(keyString))
                        {
                            DPoint3d origin = values[keyString];
                            localOrigin = DPoint3d.FromXYZ(origin.X, values[keyString].Y, values[keyString].Z);
                        }
                        DPoint3d localCenter = DPoint3d.Zero;
                    
                        keyString = "itemRadialCenter";
                        if (values.ContainsKey(keyString))
                        {
                            DPoint3d center = values[keyString];
                            localCenter = DPoint3d.FromXYZ(center.X, values[keyString].Y, values[keyString].Z);
                        }
                
                        DVector3d distanceVector = DVector3d.FromXYZ(localCenter.X - localOrigin.X, localCenter.Y - localOrigin.Y, localCenter.Z - localOrigin.Z);
                        // Radius is the distance between itemLocation and itemRadialCenter; since
                        // CalculateLugsPoints puts both at the same height, loc (0, 5, 110) and
                        // center (0, 0, 110) give 5.
                        _radius = distanceVector.Magnitude;

                    }

                    // 2. Create elements 

                    List<ElementHolder> createdElements = CreateGeometry();
                    elements.AddRange(createdElements);
                }

                MarkAsModel(elements, 0);
                
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                                         BMSymbolBasisType.Line, _bmECObject);
                // Runs last, after the graphics exist; it writes the matrix even when no plates
                // were made.
                SetTransform();

              }
            catch (Exception)
            {
            }
            return elements;
        }
        #endregion

        /// <summary>
        /// Exceptions are swallowed, so fields read before a failure hold their new values while
        /// the later ones keep their old values.
        /// </summary>
        public override void Setup()
        {
            try
            {
                _lugLength = _bmECObject.GetDoubleValue("LENGTH");
                _lugHeight = _bmECObject.GetDoubleValue("PARAM_R");
                _lugWidth  = _bmECObject.GetDoubleValue("PARAM_T");
                _numLugs   = _bmECObject.GetIntValue("PARAM_D");
            }
            catch (Exception)
            {
            }
        }
     
    }

}
