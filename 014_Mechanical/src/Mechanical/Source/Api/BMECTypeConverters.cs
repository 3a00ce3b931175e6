using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Bentley.Building.Mechanical.Api
{
    // Property-pane converters and editor that BMECInstanceManager.SetUpTypeConverters registers for the extended types
    // MAINWIDTH_LIST, MAINHEIGHT_LIST, BEND_POINT_RADIUS_LIST, SYSTEM_CLASSIFICATION and UNIT_CLASSIFICATION.

    public class HVACWidthTypeConverter : TypeConverter
    {
    }

    public class HVACHeightTypeConverter : TypeConverter
    {
    }

    public class BendRadiusTypeConverter : TypeConverter
    {
    }

    public class KKSSystemCodeTypeConverter : UITypeEditor
    {
    }
}
