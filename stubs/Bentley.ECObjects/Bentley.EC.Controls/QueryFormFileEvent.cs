// Stand-in for Bentley.EC.Controls.QueryFormFileEvent (EC framework): the application of the events the query form
// triggers to save (hook code 2) or open (hook code 1) a search.
namespace Bentley.EC.Controls
{
    public static class QueryFormFileEvent
    {
        public const string APPLICATION = "Bentley.EC.Controls.QueryFormFile";
    }
}
