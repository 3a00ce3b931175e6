// Stand-in for Bentley.UI.Controls.WinForms.GradientDisplayMode (Bentley UI controls library).
namespace Bentley.UI.Controls.WinForms
{
    public enum GradientDisplayMode
    {
        Linear,
        Curved,
        Cylindrical,
        Spherical,
        Hemispherical,
    }
}
