namespace Bentley.Building.Mechanical.ComponentLibrary.Diffusers.Square
{
    /// <summary>The rest of RoundConnection: the members of IBMechComponent of a component that draws nothing (NonDrawingComponent).</summary>
    public partial class RoundConnection : NonDrawingComponent
    {
    }
}
