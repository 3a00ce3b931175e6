using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Components
{
    /// <summary>
    /// Provides access to manipulation of a network's route paths and their associated 
    /// system components and related openings and disconnect traversals.   
    /// </summary>
    public interface IGraphProcessor
        {
        /// <summary>
        /// The parameterless Collect methods take no source object, so they can only report on
        /// state the processor already holds, such as a graph from CreateGraph.
        /// </summary>
        void CreateGraph(IBMECObject sourceObject);

        void FreeGraph();

        /// <summary>
        /// Find all the Neighbouring Routepaths connected to this instance
        /// </summary>
        List<RoutePath> CollectRoutePaths(IBMECObject sourceObject);

        ResizeFittingConnections CollectResizeFittingConnections(IBMECObject sourceObject);

        List<SystemComponent> CollectSystemComponents ();

        List<SystemOpening> CollectSystemOpenings ();

        List<DisconnectOrder> CollectDisconnects();
    }
}
