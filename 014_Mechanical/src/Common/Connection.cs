/*
 * Pairs a component object with one of its ports and a located-object count. The constructors fill
 * these fields, and Dispose only releases the object and port references.
 */
namespace Bentley.Building.Mechanical.Api
{
  public class ConnectionInfo : System.IDisposable
  {
    private void ClearReferences()
    {
      _object = null;
      _port = null;
    }

    private BMECObject _object = null;

    public BMECObject ComponentObject
    {
      get
      {
        return _object;
      }
      set
      {
        _object = value;
      }
    }

    private Bentley.Building.Mechanical.Components.Port _port = null;

    public Bentley.Building.Mechanical.Components.Port ComponentPort
    {
      get
      {
        return _port;
      }
      set
      {
        _port = value;
      }
    }

    /// <summary>
    /// Only the property reads or writes this; the two-argument constructor leaves it at 0 through
    /// this initializer.
    /// </summary>
    private int _count = 0;

    public int LocatedObjectsCount
    {
      get
      {
        return _count;
      }
      set
      {
        _count = value;
      }
    }

    public ConnectionInfo(BMECObject bmecobject, Bentley.Building.Mechanical.Components.Port port)
    {
      _object = bmecobject;
      _port = port;
    }

    public ConnectionInfo()
    {
      _object = null;
      _port = null;
      _count = 0;
    }
    /// <summary>
    /// With disposing true it nulls the object and port but keeps the count. With false it does
    /// nothing. The referenced object itself is not disposed here.
    /// </summary>
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        _object = null;
        _port = null;
        return;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
}
