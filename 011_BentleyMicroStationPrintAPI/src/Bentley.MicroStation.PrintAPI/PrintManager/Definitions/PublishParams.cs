using System; 
using System.Collections.Generic;
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Publishing parameters. 
    /// </summary>
    public sealed class PublishingParams : System.MarshalByRefObject
    {
        /// <summary>
        /// Only m_numCopies and m_accountingData get values in the constructor. Every other
        /// reference field starts null and every other bool false until it is set.
        /// </summary>
        private Bentley.Print.PrintSetAccountingData m_accountingData;
        private System.Collections.Generic.IDictionary<IPrintDefinition, Bentley.Print.FileSpec> m_printDefinitions;
        private IPrinter m_printer;
        private Bentley.Print.FileSpec m_outputFspec;
        private Bentley.Print.FileSpec m_printSetFspec;
        private bool m_collate;
        private bool m_useReverseOrder;
        private bool m_useSeparateJobs;
        private int m_numCopies;
        private int m_timeoutSec;
        private bool m_outputInSourceDirectory;
        private Bentley.Print.FolderSpec m_outputFolderspec;
        private System.Collections.Generic.IList<IPrintStyle> m_availablePrintStyles;
        private bool m_publishToConnect;

        /// <summary>
        /// NumCopies starts at 1, the same lower bound its setter enforces.
        /// </summary>
        public PublishingParams()
        {
            m_numCopies = 1;
            m_accountingData = new Bentley.Print.PrintSetAccountingData();
            m_outputInSourceDirectory = false;
        }

        /// <summary>
        /// Accounting data.
        /// </summary>
        public Bentley.Print.PrintSetAccountingData AccountingData
        {
            // Read-only: the accounting data is created once in the constructor and the same
            // instance is always returned, so callers edit it in place.
            get
            {
                return m_accountingData;
            }
        }

        /// <summary>
        /// Set of print definitions to publish.
        /// </summary>
        public System.Collections.Generic.IDictionary<IPrintDefinition, Bentley.Print.FileSpec> PrintDefinitions
        {
            get
            {
                // Null until assigned. Each print definition to publish is mapped to a file spec.
                return m_printDefinitions;
            }
            set
            {
                m_printDefinitions = value;
            }
        }

        /// <summary>
        /// Printer to use for output.
        /// </summary>
        public IPrinter Printer
        {
            get
            {
                return m_printer;
            }
            set
            {
                m_printer = value;
            }
        }

        /// <summary>
        /// File specification for output. 
        /// </summary>
        public Bentley.Print.FileSpec OutputFspec
        {
            get
            {
                return m_outputFspec;
            }
            set
            {
                m_outputFspec = value;
            }
        }

        /// <summary>
        /// Output folder specification. 
        /// </summary>
        public Bentley.Print.FolderSpec OutputFolderspec
        {
            get
            {
                return m_outputFolderspec;
            }
            set
            {
                m_outputFolderspec = value;
            }
        }

        /// <summary>
        /// When true publishes to source directory.
        /// </summary>
        public bool OutputInSourceDirectory
        {
            get
            {
                // This flag and OutputFolderspec are stored independently; neither setter changes
                // the other.
                return m_outputInSourceDirectory;
            }
            set
            {
                m_outputInSourceDirectory = value;
            }
        }

        /// <summary>
        /// File specification for Print Set file.
        /// </summary>
        public Bentley.Print.FileSpec PrintSetFspec
        {
            get
            {
                return m_printSetFspec;
            }
            set
            {
                m_printSetFspec = value;
            }
        }
    
        /// <summary>
        /// Collation flag.
        /// </summary>
        public bool Collate
        {
            get
            {
                return m_collate;
            }
            set
            {
                m_collate = value;
            }
        }

        /// <summary>
        /// Sets the number of copies to print.
        /// </summary>
        public int NumCopies
        {
            get
            {
                return m_numCopies;
            }
            set
            {
                // Values below 1 are clamped, so setting 0 or -5 stores 1. Larger values are kept
                // as given.
                m_numCopies = value;
                // We don't allow zero or negative number of copies
                if (m_numCopies < 1)
                    m_numCopies = 1;
            }
        }

        /// <summary>
        /// Flag for stop on error.
        /// </summary>
        public bool StopOnError
        {
            get
            {
                // There is no field of its own here. The result is the inverse of UseSeparateJobs,
                // so setting that to true makes this false, and the other way round.
                return !m_useSeparateJobs;
            }
        }

        /// <summary>
        /// Timeout in seconds.
        /// </summary>
        public int TimeoutSec
        {
            get
            {
                return m_timeoutSec;
            }
            set
            {
                // Stored as given and starts at 0. The setter does no range check.
                m_timeoutSec = value;
            }
        }

        /// <summary>
        /// If true the files are published in reverse order.
        /// </summary>
        public bool UseReverseOrder
        {
            get
            {
                return m_useReverseOrder;
            }
            set
            {
                m_useReverseOrder = value;
            }
        }

        /// <summary>
        /// If true the files are printed in separate jobs.
        /// </summary>
        public bool UseSeparateJobs
        {
            get
            {
                return m_useSeparateJobs;
            }
            set
            {
                m_useSeparateJobs = value;
            }
        }

        /// <summary>
        /// Available Print Style IPrintStyles
        /// </summary>
        public System.Collections.Generic.IList<IPrintStyle> AvailablePrintStyles
        {
            get
            {
                return m_availablePrintStyles;
            }
            set
            {
                m_availablePrintStyles = value;
            }
        }

        /// <summary>
        /// If true the files are published to Connect.
        /// </summary>
        public bool PublishToConnect
        {
            get
            {
                return m_publishToConnect;
            }
            set
            {
                m_publishToConnect = value;
            }
        }
    }
}
