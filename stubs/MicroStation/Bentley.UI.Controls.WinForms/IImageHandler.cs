// Stand-in for Bentley.UI.Controls.WinForms.IImageHandler (Bentley UI controls): supplies named images to a control.
namespace Bentley.UI.Controls.WinForms
{
    public interface IImageHandler
    {
        NamedImageList ImageList { get; }
        int AddNamedImage(NamedImageList imageList, string name);
    }
}
