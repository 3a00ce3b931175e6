namespace Bentley.MicroStation.Templates.Support
{
	// The template-reference XAttributes need no handler of their own on the host's XAttributes; initializing records
	// that the manager has set them up.
	public partial class TemplateReferenceAttributes
		{
		private static bool HandlerInitialized;

		public static void InitializeHandler()
			{
			HandlerInitialized = true;
			}
		}
}
