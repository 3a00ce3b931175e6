using Xunit;
public class Smoke { [Fact] public void Parses() { Assert.Equal(2, HostStandIn.DesignFile.Parse("element Line 0,0 1,1\nelement Arc").ActiveModel.Elements.Count); } }
