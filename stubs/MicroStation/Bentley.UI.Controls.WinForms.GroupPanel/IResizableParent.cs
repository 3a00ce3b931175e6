// Stand-in for Bentley.UI's GroupPanel contract (Bentley.UI.Controls.WinForms.GroupPanel.IResizableParent):
// a control that can be asked to resize its parent.
using System.Drawing;

namespace Bentley.UI.Controls.WinForms.GroupPanel
{
    public interface IResizableParent
    {
        bool AllowParentResize { get; }
        Size MaximumPossibleSize { get; }
        void OnParentResizeRequested(Size requestedClientSizeIn);
    }
}
