using System;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseElementParamsExtender
    {
        // The sort priority the schema's properties count down from.
        private const int MAXID = 1000000;

        // The labels shown for symbology that comes from elsewhere than the element.
        private string ByLevelString    { get { return GetString ("ByLevel"); } }
        private string ByCellString     { get { return GetString ("ByCell"); } }
        private string ColorNoneString  { get { return GetString ("LABEL_None"); } }
        private string GradientString   { get { return GetString ("LABEL_Gradient"); } }
    }
}
