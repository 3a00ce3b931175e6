// Stand-in for a MicroStation design link to a file: its target object is the host's summary information of the
// linked file (what the property manager's generic file enabler shows); its EC instance holds Name and Path (an edit
// of them renames or retargets the link, written to the element with its tree); user data sub-ID 0x01020304 holds the
// link's public key.
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation;

namespace Bentley.DesignLinks
{
    public class FileLink : ILink, ILinkTreeLeaf, IFileDescriptor, ILinkTargetSpec
    {
        static IECClass s_class;
        readonly string handlerKey, userKey;

        public FileLink(string name, string path, string handlerKey, string userKey)
        {
            Name = name;
            Path = path;
            this.handlerKey = handlerKey;
            this.userKey = userKey;
        }

        public string Name { get; private set; }
        public string Path { get; private set; }

        public bool IsTargetValid() => System.IO.File.Exists(Path);
        public object GetTargetObject() => new Bentley.General.FileSummaryInformation(Path);
        public object GetTargetObject(string ancestorKey) => new Bentley.General.FileSummaryInformation(ancestorKey);
        public void ReleaseTargetObject(object target) { }
        public void ReleaseTargetObject(object target, string ancestorKey) { }
        public ILinkTargetSpec GetTargetSpec() => this;
        public string GetAncestryKey() => Path;
        public string GetHandlerKey() => handlerKey;
        public ILink GetLink() => this;
        public string GetUserData(uint subId) => subId == 0x01020304 ? userKey : null;
        public string GetName() => Name;
        /// <summary>The tree the link was read into (set by LinkTree).</summary>
        public ILinkTree Tree { get; internal set; }
        public ILinkTree GetTree() => Tree;

        /// <summary>The file links' icon (a blank 16 x 16 placeholder, added to the list on first use).</summary>
        public int GetImageIndex(Bentley.UI.Controls.WinForms.NamedImageList imageList, object owner)
        {
            int index = imageList.IndexOf("FileLink");
            return index >= 0 ? index : imageList.AddNamedImage("FileLink", new System.Drawing.Bitmap(16, 16));
        }

        /// <summary>Writes the link into an element record (property link.NAME = path|handlerKey|userKey).</summary>
        public void WriteTo(HostStandIn.ElementRecord record) =>
            record.Properties["link." + Name] = Path + "|" + handlerKey + (userKey == null ? "" : "|" + userKey);
        public MSDocumentMoniker CreateMonikerObject() => MSDocumentManager.GetInstance().CreateDocumentMoniker(Path, null, null, false);

        public IECInstance ToECInstance()
        {
            if (s_class == null)
            {
                var ecClass = new ECClass("FileLink");
                ecClass.Add(new ECProperty("Name", Bentley.ECObjects.ECObjects.StringType));
                ecClass.Add(new ECProperty("Path", Bentley.ECObjects.ECObjects.StringType));
                s_class = ecClass;
            }
            var instance = s_class.CreateInstance();
            instance["Name"].StringValue = Name;
            instance["Path"].StringValue = Path;
            instance.ECPropertyValueChanged += (sender, args) => { Name = instance["Name"].StringValue; Path = instance["Path"].StringValue; };
            return instance;
        }
    }
}
