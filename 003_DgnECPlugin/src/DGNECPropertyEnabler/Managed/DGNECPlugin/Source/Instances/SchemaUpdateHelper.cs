using Bentley.ECObjects;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Schema;
using Bentley.Dgn.ECObjects;
using Bentley.ECPersistence.Updater.DiffGram;
using Bentley.Exceptions;
using Bentley.ECPersistence.Updater;
using Bentley.ECPersistence.Updater.Rules;
using Bentley.ECObjects.Instance;
using Bentley.DgnPlatformNET;
using Bentley.ECObjects.Logging;
using Bentley.ECObjects.Transformation;

namespace Bentley.DGNECPlugin
{
    internal sealed class SchemaUpdateHelper
    {
        private SchemaUpdateHelper()
        {
        }
    }
}
