using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;




namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// built-in <see cref="ComponentLibraryBase"/> for equipment reserved area
    /// </summary>    
    public class ReservedArea : BaseEquipment
    {
        /// <summary>
        /// Holds the length of dumy
        /// </summary>
        protected double Length;

        /// <summary>
        /// Holds the value of height of dummy
        /// </summary>
        protected double Height;

        /// <summary>
        /// Holds the value of width of dummy
        /// </summary>
        protected double Width;

        /// <summary>
        /// Holds the value of width of equipment
        /// </summary>
        private double ewidth;

        /// <summary>
        /// Holds the value of height of equipment
        /// </summary>
        private double eheight;

        /// <summary>
        /// Initalize variables
        /// </summary>
        public ReservedArea()
        {
            this._app = new BMApplication();
            this._fluidPorts = new List<Port>();
            this._placementPoints = new List<PlacementPoint>();
        }

        /// <summary>
        /// Retrieve values from the dialog box
        /// </summary>
        public override void Setup()
        {
            // Nothing adds placement points back here, so after each Setup the reserved area has
            // none.
            _placementPoints.Clear();            

            Length = _bmECObject.GetDoubleValue("LENGTH");
            ewidth = _bmECObject.GetDoubleValue("WIDTH");
            eheight = _bmECObject.GetDoubleValue("HEIGHT");
            // E_WIDTH and E_HEIGHT only give a sign. The sizes always come from WIDTH and HEIGHT,
            // which overwrite Width and Height below.
            Width = _bmECObject.GetDoubleValue("E_WIDTH");
            Height = _bmECObject.GetDoubleValue("E_HEIGHT");

            //To set the dummy box only on one side of the equipment,
            //making the dimensions negative
            if (Width < 0.0)
            {
                // A negative E_WIDTH flips the sign of WIDTH, so WIDTH 2 with E_WIDTH -1 gives
                // Width -2. A WIDTH that is already negative becomes positive.
                ewidth = ewidth * -1;
                Width = ewidth;
            }
            else
            {
                Width = ewidth;
            }

            if (Height < 0.0)
            {
                eheight = eheight * -1;
                Height = eheight;
            }
            else
            {
                Height = eheight;
            }



        }

        /// <summary>
        /// To create dummy walls of the equipment
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Setup runs on every call, so the box always uses the current property values.
            Setup();

            List<ElementHolder> list = new List<ElementHolder>();

            BMGatheredElement g = this._app.CreateGatheredElement();

            double eWidth = Width / 2.0;
            double eHeight = Height / 2.0;
            
            // The cursor sits at half the signed width and height, so the offset follows the sign:
            // Width -2 puts it at y -1.
            DPoint3d point = new DPoint3d(0, eWidth, eHeight);
            g.Cursor.Location = point;

            g.AddRectangularSolid(Width, Length, Height, BMdGraphicsType.Midlevel, BMdComponentType.NotLogically);

            list.Add(g.Create());


            // Send symbology for the geometry we created.            
            BaseGeometry.SetSymbologyForElementTypes(list, 0, -1, BMSymbolBasisType.ERIC, _bmECObject);

            return list;

        }


    }
}
