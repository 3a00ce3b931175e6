namespace Bentley.MicroStation.Templates.Support
{
    public unsafe partial class DgnFileEntry
    {
        /// <summary>The file's name, as IECXDataTreeNodeCollectionOwner asks for it.</summary>
        public virtual string DgnFileName
            { get { return FileName; } }

        /// <summary>Whether the entry is the file of that name (full path, or file name alone; case ignored).</summary>
        public bool IsSameFile (string fileName)
            {
            string entryName = FileName;
            if (string.IsNullOrEmpty (fileName) || string.IsNullOrEmpty (entryName))
                return false;
            return string.Equals (entryName, fileName, System.StringComparison.OrdinalIgnoreCase) ||
                   string.Equals (System.IO.Path.GetFileName (entryName), fileName, System.StringComparison.OrdinalIgnoreCase);
            }
    }
}
