/*
 * Checks that a PropertyContainerChangedEvent keeps the source and tier it is given, names the
 * property container manager as its application, and has event code 0.
 */
using Bentley.ApplicationFramework.Events;
using Xunit;

public class EventTests
{
    [Fact]
    public void PropertyContainerChangedEventCarriesSourceTierAndApplication()
    {
        object source = new object(), tier = "tier";
        var e = new PropertyContainerChangedEvent(source, tier);
        Assert.Same(source, e.Source);
        Assert.Same(tier, e.EventTier);
        Assert.Equal("Bentley.ApplicationFramework.PropertyContainerManager", e.Application);
        Assert.Equal(0, e.EventCode);
    }
}
