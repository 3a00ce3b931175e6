/*
 * Linear searches over a port list that return the first matching port, or null when nothing
 * matches or the list is empty.
 */
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.Components
{
  public class PortHelper
  {
    #region Static methods 
    public static Port GetPortByName(List<Port> ports, string name)
    {
      foreach (Port p in ports)
      {
        if (p._instance["NAME"].StringValue == name)
        {
          return p;
        }
      }
      return null;
    }

    public static Port GetPortBySequence(List<Port> ports, int sequenceNumber)
    {
      foreach (Port p in ports)
      {
        // ID reads as 0 for a port that has no sequence number, so a search for 0 can match such a
        // port.
        if (p.ID == sequenceNumber)
        {
          return p;
        }
      }
      return null;
    }
    #endregion
  } // end PortHelper 
}
