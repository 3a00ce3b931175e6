// Stand-in for Bentley.Internal.MicroStation.Elements.IDynamicViewSettingsHost (MicroStation host API): an element that
// carries dynamic view settings (a clip volume, a callout).
namespace Bentley.Internal.MicroStation.Elements
{
    public interface IDynamicViewSettingsHost
    {
        DynamicViewSettings GetDynamicViewSettings();
        void SetDynamicViewSettings(DynamicViewSettings settings);
        /// <summary>Whether the element's display follows its dynamic view settings.</summary>
        bool UsesDynamicViewSettings();
    }
}
