/*
 * Fills the editor's list box with the user, visible levels of the active model, pairing each
 * level's display name with its name.
 */
using System;
using System.ComponentModel;
using Bentley.ECObjects.Instance;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Level editor for the xaTemplateElementLevel class
    /// </summary>
    public class LevelStructEditor : BasePropertyValuesListEditor
    {
        #region Constructor/Destructor
        public LevelStructEditor()
            : base("Value")
        { }

        #endregion

        public override void LoadPropertyList(ITypeDescriptorContext context, object value, IECPropertyValue propertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor, System.IServiceProvider provider, ListBox pListBox)
        {
            // Get all of the level names starting with ModelReference.Active
            LevelEnumerator levelEnumerator = new LevelEnumerator(ModelReference.Active, true/*userOnly*/, true/*visibleOnly*/);
            // Calling MoveNext before the do-while means an enumerator with no levels adds no
            // items.
            if (levelEnumerator.MoveNext())
            {
                do
                {
                    Level curLevel = levelEnumerator.Current;
                    // The level with code 0 is listed with an empty string in place of its name.
                    if (0 == curLevel.Code)
                        // Active Level
                        pListBox.Items.Add(new StandardStringPairMember(curLevel.DisplayName, string.Empty));
                    else
                        pListBox.Items.Add(new StandardStringPairMember(curLevel.DisplayName, curLevel.Name));
                } while (levelEnumerator.MoveNext());
            }

            // Sorted is set once every item is in, so the list box orders the whole list.
            pListBox.Sorted = true;
            // release the native resource immediately upon return
            ((IDisposable)levelEnumerator).Dispose();
        }
    }
}
