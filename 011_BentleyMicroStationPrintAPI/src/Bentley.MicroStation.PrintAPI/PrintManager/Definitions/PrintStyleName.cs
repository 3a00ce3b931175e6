 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Used to contain the name of a print style with the option to be configured with a separate
    /// source file. Also used as a wrapper, so that we can charaacterize this style as a print style.
    /// This, in turn, let us print a useful text string in the print dialog whenever this style is
    /// selected. It also prevents us from processing these names in switches intended for other types
    /// of print style names (e.g. color tables).
    /// </summary>
    public sealed class PrintStyleName
    {
        private string m_sourceFileName;
        private string m_name;

        /// <summary>
        /// The source file name is the optional part and may be passed as null.
        /// </summary>
        public PrintStyleName(string sourceFileName, string name)
        {
            m_sourceFileName = sourceFileName;
            m_name = name;
        }

        public string SourceFileName
        {
            get { return m_sourceFileName; }
            set { m_sourceFileName = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// A null Name makes ToString return null as well, so string users must allow for that.
        /// </summary>
        public override string ToString()
        {
            // Just return the Name.  This lets users put objects of this type anywhere
            // a string could go. For example, it can be displayed as-is in standard
            // combo boxes, combined into strings via functions like string.Format or
            // string.Concat, and inserted into print expressions.
            return m_name;
        }
    }
}
