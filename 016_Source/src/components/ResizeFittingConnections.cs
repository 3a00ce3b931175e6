/*
 * Pairs a list of connecting orders with a list of resize fittings. Both lists are created in the
 * constructor and exposed without setters, so callers fill them in place.
 */
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.Components
{
  public class ResizeFittingConnections
  {
    private List<ConnectingOrder> _connectingOrderList;
    private List<ResizeFitting> _resizeFittingList;

    public ResizeFittingConnections()
    {
      _connectingOrderList = new List<ConnectingOrder>();
      _resizeFittingList = new List<ResizeFitting>();
    }

    public List<ConnectingOrder> ConnectingOrderList { get { return _connectingOrderList; } }
    public List<ResizeFitting> ResizeFittingList { get { return _resizeFittingList; } }
  }
}
