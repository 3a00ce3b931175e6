using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.ECObjects.Instance;

using Bentley.ECObjects.Schema;

using Bentley.ECObjects.XML;
using Bentley.ECObjects;

using Bentley.Geometry;


namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
	/// Provides a standup interface for creating a mechanical component 
	/// step-by-step process... first create ports, then the drawing symbol, 
	/// and finally the 3d graphics.
    /// 
	/// IBMechComponent is an interface to the implementation of methods to render graphic elements  
	/// for mechanical business object components.  Due to the abundance and 
	/// variety of mechanical component types, and part types there will be a large
	/// set of incremental implementations of IBMechComponent.
    /// 
	/// This interface defines the rendering methods. The standard orientation is:
	/// 
	/// - Top view, left to right, starting left. This also is the plan
	/// or piping view.
    ///
	/// For Business Objects produced by this package, flow will always be to the right.
	/// 
	/// The naming convention for private methods that produce graphic primitives is to
	/// append the function with "Vertex".
	/// </summary>
    public interface IBMechComponent
        {
        /// <summary>
		/// Provides the concrete implementation class that relays all the catalog data
        /// including the ports and also handles all the port substitution machinery.
        /// </summary>
        IBMECObject BMECObject
            {
            // Both get and set are declared, so the catalog data object behind the component can
            // be swapped after construction.
            get;
            set;
            }

        /// <summary>
        /// Provides access to the ports for the connected item.
        /// </summary>
        List<Port> Ports
            {
            get;
            }

        /// <summary>
		/// Provides access to the components positioning points such as
		/// Top Center &amp; Bottom Center, Left or Right, or Port locations.
        /// </summary>
        List<PlacementPoint> PlacementPoints 
            {
            get;
            }

        /// <summary>
        /// Getter only, so the list cannot be replaced through this interface.
        /// </summary>
        List<BMechEndData> EndDataCollection
            {
            get;
            }

        /// <summary>
		/// Creates the 3d graphic data representing this components's
		/// unique features and other features. It returns a list of one or more
		/// ElementHolder structures. 
        /// It is assumed that the calling program puts these into the current 
		/// design file.
        /// </summary>
        List<ElementHolder> Create3DElements();

        /// <summary>
        /// Provides access to the component's overridden drawing symbol formatting
        /// </summary>
        DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings);

        /// <summary>
        /// The label, dimension and key point builders return ElementHolder lists, the same shape
        /// as Create3DElements, so one call may yield several elements.
        /// </summary>
        List<ElementHolder> CreateLabel(string propertyName);

        List<ElementHolder> CreateDimensions();

        List<ElementHolder> CreateKeyPoints();

        /// <summary>
        /// This call fetches all the ports from the catalog database and sets them up for the 
        /// connected item accordingly.
        /// </summary>
        void Setup();

		/// <summary>
		/// Determines if the current item is a flow break point or not
		/// </summary>
		/// <returns></returns>
        [return: MarshalAs (UnmanagedType.U1)]
        bool IsFlowBreak();

		/// <summary>
		/// Determines if the current item has ports outside its discipline or not
		/// </summary>
		/// <returns></returns>
        [return: MarshalAs (UnmanagedType.U1)]
        bool HasNonDisciplinePorts();

        /// <summary>
        /// The U1 marshalling makes the bool cross to native code as one byte rather than as the
        /// default four-byte Win32 BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]  
        bool Convert();

        /// <summary>
        /// The flag is marshalled as one byte, matching the bool return values above.
        /// </summary>
        CenterlineTraversal GetCenterlineTraversal([MarshalAs (UnmanagedType.U1)] bool scaleToUORs);
        }
    }
