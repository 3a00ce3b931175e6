using System.Collections.Generic;
using System.Linq;
using Bentley.DGNCommonGeometry;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.Collections;
using Bentley.Ustn.Element;
using HostStandIn;
using Xunit;

public unsafe class CommonGeometryTests
{
    /// <summary>
    /// Wraps the element in a native handle and converts it. With curvesOnly the third argument is
    /// true, and a closed shape then comes back as an ILineString instead of an IPolygon.
    /// </summary>
    static IGeometry ToCG(long id, bool curvesOnly = false)
    {
        var eh = NativeMethods.ElemHandleOf(Session.ActiveModel.Find(id));
        return curvesOnly ? Out.ElemHandleToCG(&eh, null, true) : Out.ElemHandleToCG(&eh, null);
    }

    static void Open(string text)
    {
        // Session is static and shared by every test, so it is reset before the new file goes in;
        // otherwise elements and models from an earlier test would still be found.
        Session.Reset();
        Session.ActiveFile = DesignFile.Parse(text);
    }

    [Fact]
    public void AddInRegistersItsKeyinTable()
    {
        Session.Reset();
        // Loading the add-in's assembly registers its key-ins; the assertions expect exactly one
        // loaded DGNCommonGeometryApp, and an empty string as the result of running Test2.
        Session.LoadAssembly(typeof(DGNCommonGeometryApp).Assembly);
        Assert.Contains("DGNCommonGeometry Test1", Session.Keyins);
        Assert.Contains("DGNCommonGeometry Test2", Session.Keyins);
        Assert.Single(Session.Loaded.OfType<DGNCommonGeometryApp>());
        Assert.Equal("", Session.RunKeyin("DGNCommonGeometry Test2"));
    }

    [Fact]
    public void ElementsBecomeCommonGeometry()
    {
        // The first six lines carry no id and are read back as ids 1 to 6 in file order. Children
        // name their owner with parent=: cell 20 holds a line and an arc, chain 30 holds a line
        // string, and solid 40 holds a base shape and a rail line.
        Open("element Line color=3 weight=2 style=1 0,0 10,0\nelement Shape 0,0 4,0 4,4 0,0\nelement Ellipse primary=3 secondary=1 sweep=180 1,1\n" +
             "element BsplineCurve order=3 0,0 1,1 2,0\nelement BsplineCurve interpolating=true 0,0 1,1 2,0\nelement Text 0,0\n" +
             "element Cell id=20\nelement Line parent=20 0,0 1,0\nelement Arc parent=20 radius=1 start=90 sweep=90 0,0\n" +
             "element ComplexChain id=30\nelement LineString parent=30 0,0 1,0 1,1\nelement Solid id=40\nelement Shape parent=40 0,0 1,0 1,1 0,0\nelement Line parent=40 0,0 0,0,5");
        var line = Assert.IsAssignableFrom<ILineSegment>(ToCG(1));
        Assert.Equal(new DPoint3d(10, 0, 0), line.EndPoint);
        // Symbology is carried over as extended data on the geometry: color=3 becomes the
        // "DGN.Color" entry.
        Assert.Equal(3, ((IExtendable)line).ExtendedData["DGN.Color"]);
        // The shape lists four points, with its first point repeated at the end, and all four are
        // kept.
        Assert.Equal(4, Assert.IsAssignableFrom<IPolygon>(ToCG(2)).Points().Count);
        Assert.IsAssignableFrom<ILineString>(ToCG(2, curvesOnly: true));
        var ellipse = Assert.IsAssignableFrom<IEllipticArc>(ToCG(3));
        // sweep=180 is in degrees and comes back in radians as PI, compared to nine decimal
        // places.
        Assert.Equal(System.Math.PI, ellipse.SweepAngle, 9);
        Assert.Equal(3, Assert.IsAssignableFrom<IBsplineCurve>(ToCG(4)).Order);
        Assert.Equal(3, Assert.IsAssignableFrom<IInterpolatingCurve>(ToCG(5)).FitPoints().Count);
        // A text element has no common-geometry form, so the conversion gives null.
        Assert.Null(ToCG(6));
        var cell = Assert.IsAssignableFrom<IGroup>(ToCG(20)).Members();
        Assert.IsAssignableFrom<ILineSegment>(cell[0]);
        Assert.Equal(System.Math.PI / 2, Assert.IsAssignableFrom<ICircularArc>(cell[1]).StartAngle, 9);
        Assert.IsAssignableFrom<ILineString>(Assert.IsAssignableFrom<ICurveGroup>(ToCG(30)).Curves().Single());
        // A solid of a shape and a line becomes a swept solid, with the shape as a line string for
        // its base and the line as its rail.
        var solid = Assert.IsAssignableFrom<ISolidBySweptSurface>(ToCG(40));
        Assert.IsAssignableFrom<ILineString>(solid.GetBaseGeometry());
        Assert.IsAssignableFrom<ILineSegment>(solid.GetRailCurve());
    }

    [Fact]
    public void StringKeptAsExtendedDataIsReadBack()
    {
        Open("element Line 0,0 10,0");
        var line = ToCG(1);
        ((IExtendable)line).ExtendedData["DGN.Name"] = "Wall";
        // the translators' base class is internal to the part
        var deref = typeof(Out).Assembly.GetType("Bentley.DGNCommonGeometry.TranslatorBase").GetMethod("DerefString");
        var args = new object[] { line, "DGN.Name", null };
        Assert.True((bool)deref.Invoke(null, args));
        Assert.Equal("Wall", args[2]);
    }

    [Fact]
    public void CommonGeometryBecomesElements()
    {
        Open("");
        var f = Factory.DefaultFactory;
        // Only three corners are given, and the stored shape has four points.
        var square = f.CreatePolygon(new[] { new DPoint3d(0, 0, 0), new DPoint3d(2, 0, 0), new DPoint3d(2, 2, 0) });
        ((IExtendable)square).ExtendedData["DGN.Color"] = 5;
        ((IExtendable)square).ExtendedData["DGN.Weight"] = 1;
        ((IExtendable)square).ExtendedData["DGN.Style"] = 0;
        var move = DTransform3d.Identity;
        // A translation of 7 in z, so every stored point's z (index 2) should be 7.
        move.Translation = new DVector3d(0, 0, 7);
        long id;
        // The new element's id comes back through the pointer and is used to find the element.
        Assert.True(GeometryToMicroStation.AddGeometryToCurrentModel(square, &move, &id));
        var shape = Session.ActiveModel.Find(id);
        Assert.Equal("Shape", shape.Type);
        Assert.Equal(5, shape.Color);
        Assert.Equal(4, shape.Points.Count);
        Assert.Equal(7, shape.Points[1][2]);

        var sweep = f.CreateSurfaceBySweptCurve(f.CreateCircularArc(new DPoint3d(0, 0, 0), 1, 0, 1), f.CreateLineSegment(new DPoint3d(0, 0, 0), new DPoint3d(0, 0, 3)));
        Assert.True(GeometryToMicroStation.AddGeometryToCurrentModel(sweep));
        // The swept surface is stored as a Surface element followed by its Arc profile and Line
        // rail.
        Assert.Equal(new[] { "Surface", "Arc", "Line" }, Session.ActiveModel.Elements.Skip(1).Select(e => e.Type));
        // The arc's parent is "2", the id of the surface, which is the model's second element.
        Assert.Equal("2", Session.ActiveModel.Elements[2].Properties["parent"]);

        var points = f.CreatePointGroup(new[] { new DPoint3d(1, 1, 0), new DPoint3d(2, 2, 0) });
        // Goes through the active model's cache with no transform; the two points come back as a
        // Cell holding two Line elements.
        Assert.True(GeometryToMicroStation.AddGeometryToDgnCache(points, NativeMethods.mdlModelRef_getCache(NativeMethods.mdlModelRef_getActive()), null));
        Assert.Equal(new[] { "Cell", "Line", "Line" }, Session.ActiveModel.Elements.Skip(4).Select(e => e.Type));
        // a geometry the converter has no element for
        Assert.False(GeometryToMicroStation.AddGeometryToCurrentModel(f.CreateGroup(new List<IGeometry>())));
    }

    [Fact]
    public void GroupGoesIntoAnotherModelsCacheWithEachMembersSymbology()
    {
        // The cell's own color 8 differs from its members' 3 and 5. The model line adds a second,
        // empty model.
        Open("element Cell id=1 color=8\nelement Line parent=1 color=3 0,0 1,0\nelement Line parent=1 color=5 1,0 1,1\nmodel Second");
        var second = Session.ActiveFile.Models[1];
        Assert.True(GeometryToMicroStation.AddGeometryToDgnCache(ToCG(1), Mdl.mdlModelRef_getCache(Mdl.ModelRefOf(second))));
        // Only the members are written, each with its own color; the cell's 8 is not applied to
        // them.
        Assert.Equal(new[] { 3, 5 }, second.Elements.Select(e => e.Color));
    }
}
