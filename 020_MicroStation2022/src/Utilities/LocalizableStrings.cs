/*
 * Exposes named text entries from the embedded resource set as static string properties, each of
 * which looks up its own key through one shared ResourceManager. The manager is built the first
 * time any property is read and is reused afterwards. Every lookup passes the static culture
 * override, so a value assigned to Culture changes the language of every later read for all
 * callers. With no override set, lookups follow the calling thread's current UI culture and fall
 * back through parent cultures to the neutral resources. Callers need no setup call.
 */
using System.Text;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    ///  Provides access to localized, compiled strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizableStrings
    {

        /// <summary>
        /// Cached manager. It stays null until the ResourceManager getter first runs, and is then
        /// reused for every lookup in the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Culture override passed to every GetString call. It is null by default, and then
        /// ResourceManager resolves each read against the calling thread's CurrentUICulture at the
        /// moment of that read, not once at startup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// The constructor is internal and empty, and every member is static, so no instance is
        /// needed to read a string. The attribute silences the analysis rule about uncalled private
        /// code.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizableStrings()
        {
        }

        /// <summary>
        /// The Advanced browsable state hides this from ordinary code completion, but code in the
        /// same assembly can still call it.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            // Lazy getter. The first call pays the cost of creating the manager, and later calls
            // return the cached field.
            get
            {
                // ReferenceEquals compares against null directly, so the check does not depend on
                // any overloaded equality operator.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must equal the manifest name of the embedded resources in this
                    // assembly, which is the namespace plus the resource file name. If either is
                    // renamed without updating this literal, constructing the manager still
                    // succeeds. The failure shows up later as a MissingManifestResourceException
                    // from the first GetString, because resources are only loaded on lookup.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bentley.Plant.Utilities.LocalizableStrings", typeof(LocalizableStrings).Assembly);
                    // The manager is built in a local first and only then stored, so the field
                    // changes from null to a fully constructed object in a single assignment.
                    resourceMan = temp;
                }
                // On every call after the first, the getter goes straight here and returns the
                // manager created earlier.
                return resourceMan;
            }
        }

        /// <summary>
        /// Setting this affects every string property below, because all of them read the same
        /// static field. The setting applies to the whole process, not to one thread. For example,
        /// after Culture is set to a French culture, Apply returns the French entry if one exists,
        /// and otherwise the neutral value.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                // Returns the stored override only. A null result means lookups currently follow
                // the thread's UI culture, not that no culture is in effect.
                return resourceCulture;
            }
            set
            {
                // Assigning null restores lookup by each calling thread's current UI culture on
                // later reads.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property below follows one pattern. The property name and the resource key are the
        /// same literal, the key is looked up with the current override, and the text is returned
        /// without being cached here. If a key is missing from the requested culture and from every
        /// fallback, including the neutral set, GetString returns null rather than throwing.
        /// Callers that display the result should therefore allow for null if an entry is removed
        /// from the resources.
        /// </summary>
        internal static string AllAssociatedJointItemsFound
        {
            get { return ResourceManager.GetString("AllAssociatedJointItemsFound", resourceCulture); }
        }

        internal static string AllowPlacement
        {
            get { return ResourceManager.GetString("AllowPlacement", resourceCulture); }
        }

        internal static string Apply
        {
            get { return ResourceManager.GetString("Apply", resourceCulture); }
        }

        /// <summary>
        /// GetString returns the entry text unchanged. If an entry contains format markers, filling
        /// them in is left to the caller.
        /// </summary>
        internal static string AreYouSureDelete
        {
            get { return ResourceManager.GetString("AreYouSureDelete", resourceCulture); }
        }

        internal static string AssociatedItemsFound
        {
            get { return ResourceManager.GetString("AssociatedItemsFound", resourceCulture); }
        }

        internal static string AssociatedItemsRequired
        {
            get { return ResourceManager.GetString("AssociatedItemsRequired", resourceCulture); }
        }

        internal static string AssociatedJointItemsNotFound
        {
            get { return ResourceManager.GetString("AssociatedJointItemsNotFound", resourceCulture); }
        }

        internal static string Associations
        {
            get { return ResourceManager.GetString("Associations", resourceCulture); }
        }

        internal static string AvailableItems
        {
            get { return ResourceManager.GetString("AvailableItems", resourceCulture); }
        }

        internal static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        internal static string CancelPlacement
        {
            get { return ResourceManager.GetString("CancelPlacement", resourceCulture); }
        }

        /// <summary>
        /// Adding a new string requires both a resource entry and a property here whose literal key
        /// matches it exactly. Adding only the property compiles but yields null at run time.
        /// </summary>
        internal static string CheckingConnectivity
        {
            get { return ResourceManager.GetString("CheckingConnectivity", resourceCulture); }
        }

        internal static string ChooseDetails
        {
            get { return ResourceManager.GetString("ChooseDetails", resourceCulture); }
        }

        internal static string ClearAllFilter
        {
            get { return ResourceManager.GetString("ClearAllFilter", resourceCulture); }
        }

        internal static string CompatibilityCheckFailed
        {
            // The key literal, not the property name, decides what is fetched, so renaming this
            // property alone leaves the lookup unchanged.
            get { return ResourceManager.GetString("CompatibilityCheckFailed", resourceCulture); }
        }

        internal static string CompatibleJoints
        {
            get { return ResourceManager.GetString("CompatibleJoints", resourceCulture); }
        }

        internal static string Component1Properties
        {
            get { return ResourceManager.GetString("Component1Properties", resourceCulture); }
        }

        internal static string Component2Properties
        {
            get { return ResourceManager.GetString("Component2Properties", resourceCulture); }
        }

        internal static string CompsConnectionValidationFailed
        {
            get { return ResourceManager.GetString("CompsConnectionValidationFailed", resourceCulture); }
        }

        internal static string CompsIncompatible
        {
            get { return ResourceManager.GetString("CompsIncompatible", resourceCulture); }
        }

        internal static string CompsIncompatibleDesc
        {
            get { return ResourceManager.GetString("CompsIncompatibleDesc", resourceCulture); }
        }

        internal static string Create
        {
            get { return ResourceManager.GetString("Create", resourceCulture); }
        }

        internal static string DefinePWWorkflow
        {
            // The key is used exactly as written. Its abbreviation belongs to the resource entry
            // name and must stay in step with it.
            get { return ResourceManager.GetString("DefinePWWorkflow", resourceCulture); }
        }

        internal static string DeleteInstanceTitle
        {
            get { return ResourceManager.GetString("DeleteInstanceTitle", resourceCulture); }
        }

        internal static string DesignStatesNotDefined
        {
            get { return ResourceManager.GetString("DesignStatesNotDefined", resourceCulture); }
        }

        internal static string DgnIsReadonly
        {
            get { return ResourceManager.GetString("DgnIsReadonly", resourceCulture); }
        }

        internal static string DgnIsReadonlyCaption
        {
            get { return ResourceManager.GetString("DgnIsReadonlyCaption", resourceCulture); }
        }

        internal static string DontShowMessage
        {
            get { return ResourceManager.GetString("DontShowMessage", resourceCulture); }
        }

        internal static string DuplicateTag
        {
            // DuplicateTag, DuplicateTags and DuplicateTagTitle are separate keys that resolve
            // independently. One culture may therefore supply one of them while another falls back
            // to the neutral text.
            get { return ResourceManager.GetString("DuplicateTag", resourceCulture); }
        }

        internal static string DuplicateTags
        {
            get { return ResourceManager.GetString("DuplicateTags", resourceCulture); }
        }

        internal static string DuplicateTagTitle
        {
            get { return ResourceManager.GetString("DuplicateTagTitle", resourceCulture); }
        }

        internal static string Edit
        {
            get { return ResourceManager.GetString("Edit", resourceCulture); }
        }

        internal static string EditingInstanceTitle
        {
            get { return ResourceManager.GetString("EditingInstanceTitle", resourceCulture); }
        }

        internal static string ErrorLoadfeed
        {
            get { return ResourceManager.GetString("ErrorLoadfeed", resourceCulture); }
        }

        internal static string ErrorLoadfeedTitle
        {
            get { return ResourceManager.GetString("ErrorLoadfeedTitle", resourceCulture); }
        }

        internal static string FailedToExecute
        {
            get { return ResourceManager.GetString("FailedToExecute", resourceCulture); }
        }

        internal static string FailedToPersist
        {
            get { return ResourceManager.GetString("FailedToPersist", resourceCulture); }
        }

        internal static string FastenerFound
        {
            get { return ResourceManager.GetString("FastenerFound", resourceCulture); }
        }

        internal static string FastenerNotFound
        {
            get { return ResourceManager.GetString("FastenerNotFound", resourceCulture); }
        }

        internal static string Filtering
        {
            get { return ResourceManager.GetString("Filtering", resourceCulture); }
        }

        internal static string GeneralError
        {
            get { return ResourceManager.GetString("GeneralError", resourceCulture); }
        }

        internal static string GeneratingNetwork
        {
            get { return ResourceManager.GetString("GeneratingNetwork", resourceCulture); }
        }

        internal static string GroupBy
        {
            get { return ResourceManager.GetString("GroupBy", resourceCulture); }
        }

        internal static string GroupbyComponentType
        {
            // GroupbyComponentType and GroupByType differ in letter case and are distinct keys.
            // Lookup is case-sensitive unless the manager's IgnoreCase is switched on, and nothing
            // here switches it on.
            get { return ResourceManager.GetString("GroupbyComponentType", resourceCulture); }
        }

        internal static string GroupByType
        {
            get { return ResourceManager.GetString("GroupByType", resourceCulture); }
        }

        internal static string Help
        {
            get { return ResourceManager.GetString("Help", resourceCulture); }
        }

        internal static string Hide
        {
            get { return ResourceManager.GetString("Hide", resourceCulture); }
        }

        internal static string Highlight
        {
            get { return ResourceManager.GetString("Highlight", resourceCulture); }
        }

        internal static string IncompatibleComps
        {
            get { return ResourceManager.GetString("IncompatibleComps", resourceCulture); }
        }

        internal static string InvalidClass
        {
            get { return ResourceManager.GetString("InvalidClass", resourceCulture); }
        }

        internal static string Isolate
        {
            get { return ResourceManager.GetString("Isolate", resourceCulture); }
        }

        internal static string Item
        {
            get { return ResourceManager.GetString("Item", resourceCulture); }
        }

        internal static string JointSelection
        {
            get { return ResourceManager.GetString("JointSelection", resourceCulture); }
        }

        internal static string JointTypeSelectionDefault
        {
            get { return ResourceManager.GetString("JointTypeSelectionDefault", resourceCulture); }
        }

        internal static string LockGroupingOnComponentType
        {
            // LockGroupingOnComponentType and UnlockGroupingFromComponentType further down are
            // independent entries. Neither is derived from the other.
            get { return ResourceManager.GetString("LockGroupingOnComponentType", resourceCulture); }
        }

        internal static string More
        {
            get { return ResourceManager.GetString("More", resourceCulture); }
        }

        internal static string MoveDown
        {
            get { return ResourceManager.GetString("MoveDown", resourceCulture); }
        }

        internal static string MoveUp
        {
            get { return ResourceManager.GetString("MoveUp", resourceCulture); }
        }

        internal static string MultipleJoints
        {
            get { return ResourceManager.GetString("MultipleJoints", resourceCulture); }
        }

        internal static string NetworksFound
        {
            get { return ResourceManager.GetString("NetworksFound", resourceCulture); }
        }

        internal static string NoDeleteDescAssocCompFound
        {
            get { return ResourceManager.GetString("NoDeleteDescAssocCompFound", resourceCulture); }
        }

        internal static string NoDeleteDescCreateOrphans
        {
            get { return ResourceManager.GetString("NoDeleteDescCreateOrphans", resourceCulture); }
        }

        internal static string NoDeleteDescRefOut
        {
            get { return ResourceManager.GetString("NoDeleteDescRefOut", resourceCulture); }
        }

        internal static string NoDeleteTitle
        {
            get { return ResourceManager.GetString("NoDeleteTitle", resourceCulture); }
        }

        internal static string NoEditDesc
        {
            get { return ResourceManager.GetString("NoEditDesc", resourceCulture); }
        }

        internal static string NoEditTitle
        {
            get { return ResourceManager.GetString("NoEditTitle", resourceCulture); }
        }

        internal static string NoJointInfo
        {
            get { return ResourceManager.GetString("NoJointInfo", resourceCulture); }
        }

        internal static string None
        {
            // None is an ordinary entry name here and has no special meaning to ResourceManager.
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        internal static string NoSpecReader
        {
            get { return ResourceManager.GetString("NoSpecReader", resourceCulture); }
        }

        internal static string NotAllAssociatedJointItemsFound
        {
            get { return ResourceManager.GetString("NotAllAssociatedJointItemsFound", resourceCulture); }
        }

        internal static string NotConnectedToPW
        {
            get { return ResourceManager.GetString("NotConnectedToPW", resourceCulture); }
        }

        internal static string NotValidPWWorkflow
        {
            get { return ResourceManager.GetString("NotValidPWWorkflow", resourceCulture); }
        }

        internal static string NumberOfSelectedComponents
        {
            get { return ResourceManager.GetString("NumberOfSelectedComponents", resourceCulture); }
        }

        internal static string OK
        {
            // Short keys such as OK and OR are looked up like any other key, with the same
            // case-sensitive match and culture fallback.
            get { return ResourceManager.GetString("OK", resourceCulture); }
        }

        internal static string OPMFILESTANDARDPREFDBNotDefined
        {
            // The key is used verbatim, including its upper-case leading part. Any change to the
            // letters or case must be made in the resource entry as well.
            get { return ResourceManager.GetString("OPMFILESTANDARDPREFDBNotDefined", resourceCulture); }
        }

        internal static string OR
        {
            get { return ResourceManager.GetString("OR", resourceCulture); }
        }

        internal static string PleaseWait
        {
            // PleaseWait and Processingpleasewait further down are different keys with their own
            // entries. Changing the text of one does not change the other.
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        internal static string PluralLiteral
        {
            get { return ResourceManager.GetString("PluralLiteral", resourceCulture); }
        }

        internal static string PortOfComponent
        {
            get { return ResourceManager.GetString("PortOfComponent", resourceCulture); }
        }

        internal static string PortOfComponentTap
        {
            get { return ResourceManager.GetString("PortOfComponentTap", resourceCulture); }
        }

        internal static string ProcessingComps
        {
            get { return ResourceManager.GetString("ProcessingComps", resourceCulture); }
        }

        internal static string Processingpleasewait
        {
            get { return ResourceManager.GetString("Processingpleasewait", resourceCulture); }
        }

        internal static string Properties
        {
            get { return ResourceManager.GetString("Properties", resourceCulture); }
        }

        internal static string PropertyName
        {
            get { return ResourceManager.GetString("PropertyName", resourceCulture); }
        }

        internal static string PWDStates
        {
            // The key is used exactly as written, with its capitalised prefix. It is matched as a
            // whole string and is not split or expanded.
            get { return ResourceManager.GetString("PWDStates", resourceCulture); }
        }

        internal static string ReadOnlyInstance
        {
            get { return ResourceManager.GetString("ReadOnlyInstance", resourceCulture); }
        }

        internal static string ReadOnlyInstanceTitle
        {
            // ReadOnlyInstance and ReadOnlyInstanceTitle are fetched separately, so each needs its
            // own entry in every culture that should translate it.
            get { return ResourceManager.GetString("ReadOnlyInstanceTitle", resourceCulture); }
        }

        internal static string Save
        {
            get { return ResourceManager.GetString("Save", resourceCulture); }
        }

        internal static string Select
        {
            get { return ResourceManager.GetString("Select", resourceCulture); }
        }

        internal static string SelectAll
        {
            get { return ResourceManager.GetString("SelectAll", resourceCulture); }
        }

        internal static string SelectColumns
        {
            get { return ResourceManager.GetString("SelectColumns", resourceCulture); }
        }

        internal static string SelectDetails
        {
            get { return ResourceManager.GetString("SelectDetails", resourceCulture); }
        }

        internal static string Show
        {
            get { return ResourceManager.GetString("Show", resourceCulture); }
        }

        internal static string SortAscendingBy
        {
            // SortAscendingBy and SortDescendingBy resolve independently. A culture that
            // translates only one of them falls back to the neutral text for the other.
            get { return ResourceManager.GetString("SortAscendingBy", resourceCulture); }
        }

        internal static string SortDescendingBy
        {
            get { return ResourceManager.GetString("SortDescendingBy", resourceCulture); }
        }

        internal static string SpecifyPWWorkflow
        {
            get { return ResourceManager.GetString("SpecifyPWWorkflow", resourceCulture); }
        }

        internal static string TagNotSet
        {
            get { return ResourceManager.GetString("TagNotSet", resourceCulture); }
        }

        internal static string TagNotSetTitle
        {
            get { return ResourceManager.GetString("TagNotSetTitle", resourceCulture); }
        }

        internal static string toolStrip1
        {
            // This key keeps its lowercase first letter, and the lookup depends on that exact
            // case. Renaming the property alone would leave this key and its result as they are.
            get { return ResourceManager.GetString("toolStrip1", resourceCulture); }
        }

        internal static string TurnOffGroups
        {
            get { return ResourceManager.GetString("TurnOffGroups", resourceCulture); }
        }

        internal static string UnlockGroupingFromComponentType
        {
            get { return ResourceManager.GetString("UnlockGroupingFromComponentType", resourceCulture); }
        }

        internal static string Unsort
        {
            get { return ResourceManager.GetString("Unsort", resourceCulture); }
        }

        internal static string ValidatingJoint
        {
            get { return ResourceManager.GetString("ValidatingJoint", resourceCulture); }
        }

        internal static string ValidatingPhisicalConn
        {
            // The key string is spelled to match the resource entry. Changing the spelling in only
            // one of the two places makes this property return null.
            get { return ResourceManager.GetString("ValidatingPhisicalConn", resourceCulture); }
        }

        internal static string Zoom
        {
            // Each read asks the manager again. The manager keeps the resource sets it has already
            // loaded, so repeated reads do not reload the embedded resources.
            get { return ResourceManager.GetString("Zoom", resourceCulture); }
        }
    }
}
