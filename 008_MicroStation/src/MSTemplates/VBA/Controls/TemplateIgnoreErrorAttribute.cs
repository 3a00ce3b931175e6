namespace Bentley.MicroStation.Templates.Support
    {
    public class TemplateIgnoreErrorAttribute
        {
        public TemplateIgnoreErrorAttribute
            (
            )
            {
            }
        }
    }
