// Stand-in for the element access of MicroStation's native API (ustation.dll) that Building Mechanical's native half
// (016's BMApplication, BMGatheredElement, ElementHolder, ComponentHelper, BMCursor) made and changed its elements with:
// an element descriptor carries a HostStandIn.ElementRecord (see Mdl.cs); these hand its type, points, named values
// and symbology as plain values, and read the cells of a cell library (a design-file stand-in whose models are the
// cells, found as named or in the folders of config MS_CELL).
using System;
using System.Collections.Generic;
using System.IO;
using HostStandIn;

public static unsafe partial class Mdl
{
    /// <summary>A new element descriptor: an element of that type through the points (x, y, z each).</summary>
    public static msElementDescr* mdlElmdscr_new(string type, IEnumerable<double[]> points)
    {
        var element = new ElementRecord { Type = type };
        element.Points.AddRange(points);
        return CreateElmdscr(element);
    }

    /// <summary>The points of the descriptor's element as it holds them: changing them moves the element.</summary>
    public static List<double[]> mdlElmdscr_getPoints(msElementDescr* pEd) => ElementOf(pEd).Points;

    /// <summary>The named values of the descriptor's element as it holds them.</summary>
    public static IDictionary<string, string> mdlElmdscr_getProperties(msElementDescr* pEd) => ElementOf(pEd).Properties;

    public static void mdlElmdscr_getSymbology(msElementDescr* pEd, out string level, out int color, out int weight, out int style)
    {
        var element = ElementOf(pEd);
        level = element.Level; color = element.Color; weight = element.Weight; style = element.Style;
    }

    /// <summary>Sets the level, colour, weight and style of the descriptor's element; a null level or a negative value
    /// leaves that one as it is.</summary>
    public static void mdlElmdscr_setSymbology(msElementDescr* pEd, string level, int color, int weight, int style)
    {
        var element = ElementOf(pEd);
        if (level != null) element.Level = level;
        if (color >= 0) element.Color = color;
        if (weight >= 0) element.Weight = weight;
        if (style >= 0) element.Style = style;
    }

    /// <summary>A copy of the elements of the cell of that name in the cell library; null when the library or the cell
    /// is missing.</summary>
    public static msElementDescr* mdlCell_getElmDscr(string cellName, string cellLibrary)
    {
        if (string.IsNullOrEmpty(cellLibrary) || string.IsNullOrEmpty(cellName)) return null;
        var candidates = new List<string> { cellLibrary };
        if (Session.ActiveFile.ConfigVariables.TryGetValue("MS_CELL", out var folders))
            foreach (var folder in folders.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                candidates.Add(Path.Combine(folder.Trim(), cellLibrary));
        foreach (var candidate in candidates)
        {
            if (!File.Exists(candidate)) continue;
            foreach (var model in DesignFile.Open(candidate).Models)
            {
                if (!string.Equals(model.Name, cellName.Trim(), StringComparison.OrdinalIgnoreCase) || model.Elements.Count == 0) continue;
                msElementDescr* pCell = null, pCopy = null;
                foreach (var element in model.Elements) mdlElmdscr_initOrAddToChain(&pCell, CreateElmdscr(element));
                mdlElmdscr_duplicate(&pCopy, pCell);
                mdlElmdscr_freeAll(&pCell);
                return pCopy;
            }
        }
        return null;
    }
}
