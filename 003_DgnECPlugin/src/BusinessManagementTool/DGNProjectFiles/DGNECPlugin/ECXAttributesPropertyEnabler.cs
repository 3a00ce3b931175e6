namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// The plugin's property enabler for the schemas stored in the file: the strategy of the ECXAttributesExtension puts
    /// the instances stored on an element into the property pane. Created once, when a connection first registers the
    /// plugin's extensions and the host's PropertyManager holds its element enablers.
    /// </summary>
    internal sealed class ECXAttributesPropertyEnabler : StrategyAdapterForPropertyEnabler
        {
        static ECXAttributesPropertyEnabler s_instance;

        protected override string ExtensionName { get { return typeof (ECXAttributesExtension).FullName; } }
        protected override string EnablerDisplayLabel { get { return "DGN EC Instances"; } }
        protected override void CloseConnectionPreCleanUp () { }
        protected override void CloseConnectionPostCleanUp () { }

        internal static void Register ()
            {
            if (null == s_instance && null != Bentley.Properties.PropertyManager.Instance.ElementPropertyEnablers)
                s_instance = new ECXAttributesPropertyEnabler ();
            }
        }
    }
