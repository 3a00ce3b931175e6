// Stand-in for BrightIdeasSoftware.FilterMenuBuilder (third-party ObjectListView control): the labels of the column
// filter menu.
namespace BrightIdeasSoftware
{
    public class FilterMenuBuilder
    {
        public static string FILTERING_LABEL = "Filtering";
        public static string CLEAR_ALL_FILTERS_LABEL = "Clear All Filters";
        public static string APPLY_LABEL = "Apply";
        public static string SELECT_ALL_LABEL = "Select All";
    }
}
