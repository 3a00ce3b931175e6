// Stand-in for Bentley.EC.Presentation.View.FieldDisplayInfo (EC framework): one column (field) a content group shows.
namespace Bentley.EC.Presentation.View
{
    public class FieldDisplayInfo
    {
        public FieldDisplayInfo(string fieldName) { FieldName = fieldName; }

        public string FieldName { get; }

        public override string ToString() => FieldName;
    }
}
