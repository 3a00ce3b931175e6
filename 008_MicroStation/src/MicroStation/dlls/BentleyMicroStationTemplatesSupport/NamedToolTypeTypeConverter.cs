using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// NamedToolTypeTypeConverter
    /// </summary>
    public class NamedToolTypeTypeConverter : Bentley.ECObjects.UI.ECSimpleListTypeConverter
        {
        /// <summary>
        /// NamedToolTypeTypeConverter
        /// </summary>
        public NamedToolTypeTypeConverter ()
            : base ()
            {
            }
        }
    }
