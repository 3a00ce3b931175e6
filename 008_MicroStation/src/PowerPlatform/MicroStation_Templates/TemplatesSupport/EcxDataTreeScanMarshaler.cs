/*
 * Holds an empty data-tree scan marshaler class with only a constructor.
 */
namespace Bentley.MicroStation.Templates.Support
{

public class EcxDataTreeScanMarshaler
	{
	/// <summary>Constructor</summary>
	public EcxDataTreeScanMarshaler() {  }
	}

}
