namespace Bentley.Building.Mechanical.ComponentLibrary.Fixture
{
    /// <summary>The rest of Fixture: the members of IBMechComponent of a component that draws nothing (NonDrawingComponent).</summary>
    public partial class Fixture : NonDrawingComponent
    {
    }
}
