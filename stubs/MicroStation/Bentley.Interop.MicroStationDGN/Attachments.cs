// Stand-in for Bentley.Interop.MicroStationDGN.Attachments (MicroStation COM automation): the reference attachments of
// a model.
using System.Collections;
using System.Collections.Generic;

namespace Bentley.Interop.MicroStationDGN
{
    /// <summary>
    /// Keeps attachments only in a list and reports each one. Add ignores the reference points, the
    /// scale and the display flags.
    /// </summary>
    public class Attachments : IEnumerable
    {
        readonly List<Attachment> attachments = new List<Attachment>();

        public int Count => attachments.Count;

        public Attachment Add(string fileName, string modelName, string logicalName, string description, ref Point3d masterRefPoint, ref Point3d referenceRefPoint, bool trueScale, bool displayImmediately)
        {
            var attachment = new Attachment(fileName, modelName, logicalName, description);
            attachments.Add(attachment);
            HostStandIn.Session.Message("attached " + fileName + " as " + logicalName);
            return attachment;
        }

        public IEnumerator GetEnumerator() => attachments.GetEnumerator();
    }
}
