// Stand-in for the context the MicroStation property pane hands a row's type converter and UI editor: its descriptor
// holds the row's value, and it is the editor service that shows the editor's drop-down control or modal form (shown
// as a modal window, which the host closes with its answer).
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    class PaneContext : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        Form dropDown;

        public PaneContext(IECPropertyValue value)
        {
            PropertyDescriptor = new ECEnumerablePropertyDescriptor(value.AccessString, new[] { value });
            Instance = value.Instance;
        }

        public PropertyDescriptor PropertyDescriptor { get; }
        public object Instance { get; }
        public IContainer Container => null;
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;

        public DialogResult ShowDialog(Form dialog) => dialog.ShowDialog();

        /// <summary>The drop-down: a modal window holding the editor's control (named "Value"), until the editor closes it.
        /// Its OK stands for the user's Enter on the item chosen (a list takes the item of the answer's Value=TEXT).</summary>
        public void DropDownControl(Control control)
        {
            if (string.IsNullOrEmpty(control.Name)) control.Name = "Value";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            ok.Click += (sender, e) => typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new KeyEventArgs(Keys.Enter) });
            using (dropDown = new Form { Text = "drop-down " + PropertyDescriptor.Name, AcceptButton = ok })
            {
                control.Dock = DockStyle.Fill;
                dropDown.Controls.Add(control);
                dropDown.Controls.Add(ok);
                dropDown.ShowDialog();
                dropDown.Controls.Remove(control);
            }
            dropDown = null;
        }

        public void CloseDropDown() => dropDown?.Close();
    }
}
