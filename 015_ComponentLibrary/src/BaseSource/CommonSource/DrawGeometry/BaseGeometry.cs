/*
 * Provides the abstract base for geometry builders and static helpers that tag and style their
 * element lists. Subclasses must supply Create3DElements, and insulation defaults to null unless a
 * subclass overrides CreateInsulation. SetSymbologyForElementTypes sorts a range of elements by
 * graphics type and applies model, insulation or centerline symbology from the lookup for the
 * given basis. The Mark methods set those graphics types so the sorting puts elements in the right
 * group.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
  {
  public abstract class BaseGeometry
    {
    protected BMApplication bmApp;
    protected bool drawInsulationFlag;
    protected double insulationThickness;

    public BaseGeometry()
      {
      bmApp = new BMApplication();
      }

    public abstract List<ElementHolder> Create3DElements();

    public virtual List<ElementHolder> CreateInsulation(double insulationThickness)
      {
      // A null result means this builder produces no insulation.
      return null;
      }

    public static void SetSymbologyForElementTypes(List<ElementHolder> graphics,int startPos, int endPos, BMSymbolBasisType basis, IBMECObject bmECObject)
      {
      List<ElementHolder> flowElements=new List<ElementHolder>();
      List<ElementHolder> insulationElements=new List<ElementHolder>();
      List<ElementHolder> centerlineElements=new List<ElementHolder>();
      
      // An endPos of -1 or past the end clamps to the list count; example: 5 elements, startPos 1
      // and endPos -1 process indices 1 to 4.
      if(endPos > graphics.Count || -1 == endPos)
        {
        endPos = graphics.Count;           
        }
      for(int i=startPos; i<endPos; ++i)
        {
        // Skip NULLs..
        if(null !=  graphics[i])
          {
          if(graphics[i].GetGraphicsType()==BMdGraphicsType.BMdGraphicsType_Insulation)
            {
            insulationElements.Add(graphics[i]);
            }
          else if(graphics[i].GetGraphicsType()==BMdGraphicsType.BMdGraphicsType_Centerline)
            {
             centerlineElements.Add(graphics[i]);
            }
          else
            {
            // Anything not tagged insulation or centerline, including untagged elements, is styled
            // as flow geometry.
            flowElements.Add(graphics[i]);
            }
          }
        }
      BMECApi bmecapi=BMECApi.Instance;
      // Each group is styled as a whole (0 to -1) and only when it has elements, so empty groups
      // make no API call.
      if(0 < flowElements.Count)
        {
        BMECApi.SetElementListSymbology(flowElements, 0, -1, SymbologyTypeLookup.GetModelSymbology(basis), bmECObject);
        }
      if(0 < insulationElements.Count)
        {
        BMECApi.SetElementListSymbology(insulationElements, 0, -1, SymbologyTypeLookup.GetInsulationSymbology(basis), bmECObject);
        }
      if(0 < centerlineElements.Count)
        {
        BMECApi.SetElementListSymbology(centerlineElements, 0, -1, SymbologyTypeLookup.GetCenterLineSymbology(basis), bmECObject);
        }
      } 

    public void MarkAsCenterline(List<ElementHolder>graphics)
      {
      foreach( ElementHolder element in graphics )
        {
        // The fixed weight and style are applied before the tag, so later symbology for centerline
        // elements can override them.
        element.LineWeight=1;
        element.LineStyle=4;
        element.SetGraphicsType(BMdGraphicsType.BMdGraphicsType_Centerline, false);
        }
      }

    public void MarkAsInsulation(List<ElementHolder>graphics)
      {
      foreach( ElementHolder element in graphics )
        {
        element.SetGraphicsType(BMdGraphicsType.BMdGraphicsType_Insulation, false);
        }
      }

    } // class BaseGeometry
  }
