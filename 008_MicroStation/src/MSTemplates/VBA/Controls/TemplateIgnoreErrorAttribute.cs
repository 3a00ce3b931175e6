/*
 * Gives the partial TemplateIgnoreErrorAttribute class a public parameterless constructor that
 * does nothing.
 */
namespace Bentley.MicroStation.Templates.Support
    {
    public partial class TemplateIgnoreErrorAttribute
        {
        public TemplateIgnoreErrorAttribute
            (
            )
            {
            }
        }
    }
