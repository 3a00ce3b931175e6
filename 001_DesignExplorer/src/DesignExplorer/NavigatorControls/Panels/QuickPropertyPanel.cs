/*
 * A panel that forwards its IResizableParent members to the control passed to its constructor, so
 * resize permission, size limits and resize requests all come from that control.
 */
using System.Windows.Forms;
using Bentley.UI.Controls.WinForms.GroupPanel;
using System.Drawing;

public class QuickPropertyParentPanel : Panel, IResizableParent
    {
    private IResizableParent m_routedControl;

    public QuickPropertyParentPanel (IResizableParent routedControlIn)
        {
        // If the assignment throws, the flag stays false and the finally block disposes the partly
        // built panel before the exception leaves.
        bool succeeded = false;
        try
            {
            m_routedControl = routedControlIn;
            succeeded = true;
            }
        finally
            {
            if (!succeeded)
                Dispose(true);
            }
        }

    public virtual bool AllowParentResize { get { return m_routedControl.AllowParentResize; } }

    public virtual Size MaximumPossibleSize { get { return m_routedControl.MaximumPossibleSize; } }

    public virtual void OnParentResizeRequested(Size requestedClientSizeIn) { m_routedControl.OnParentResizeRequested (requestedClientSizeIn); }
    }
