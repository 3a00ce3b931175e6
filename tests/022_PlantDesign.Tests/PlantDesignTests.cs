/*
 * These tests check localized string lookup, the datum axis vectors, and the sorted constant lists
 * behind drop-downs.
 */
using Bentley.Geometry;
using OPMCommon;
using OPMCommon.Equipment;
using Xunit;

public class PlantDesignTests
{
    [Fact]
    public void LocalizedStringsComeFromTheCentralResource()
    {
        Assert.Equal("Add datum", Localized.GetString("Add_Datum"));
        Assert.Equal(CentralLocalized.Add_Datum, Localized.GetString("Add Datum")); // spaces fall back to underscores
        // A missing key comes back wrapped in X** and **X. Empty text gives empty text, and null
        // gives null.
        Assert.Equal("X**NoSuchKey**X", Localized.GetString("NoSuchKey"));
        Assert.Equal("", Localized.GetString(""));
        Assert.Null(Localized.GetString(null));
        Assert.Equal("Bend B placed for elbow E", string.Format(CentralLocalized.Elbow_replaced_with_bend_SHORT, "B", "E"));
    }

    [Fact]
    public void DatumAxesRunFromTheOriginToTheAxisPoints()
    {
        var datum = new DatumStructure { Origin = DPoint3d.FromXYZ(1, 2, 3), ZAxisPt = DPoint3d.FromXYZ(1, 2, 8), YAxisPt = DPoint3d.FromXYZ(1, 6, 3) };
        // Each axis is its point minus the origin: (1,2,8) minus (1,2,3) is (0,0,5), and (1,6,3)
        // minus (1,2,3) is (0,4,0).
        Assert.Equal(DVector3d.FromXYZ(0, 0, 5), datum.ZAxis);
        Assert.Equal(DVector3d.FromXYZ(0, 4, 0), datum.YAxis);
    }

    [Fact]
    public void ConstantListsAreSortedDropDownValues()
    {
        // The two leg types come in sorted order, RECTANGULAR before ROUND.
        Assert.Equal(new object[] { OPMConstants.RECTANGULAR, OPMConstants.ROUND }, OPMConstantLists.LEGTYPES.ToArray());
        var heads = OPMConstantLists.HEADTYPES.ToArray();
        Assert.Equal(4, heads.Length);
        Assert.Contains(OPMConstants.HEMISPHERICAL, heads);
        // A sorted copy of the head types must equal the list itself, which shows the list is
        // already sorted.
        var sorted = (object[])heads.Clone();
        System.Array.Sort(sorted);
        Assert.Equal(sorted, heads);
        var kept = OPMConstantLists.HEADTYPES;
        Assert.Equal(2, OPMConstantLists.LEGTYPES.Count);
        Assert.Equal(heads, kept.ToArray()); // a kept list stays as it was
    }
}
