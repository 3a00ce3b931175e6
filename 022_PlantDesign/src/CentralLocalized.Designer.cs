namespace OPMCommon
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class CentralLocalized
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal CentralLocalized()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("OPMCommon.CentralLocalized", typeof(CentralLocalized).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AcceptOrResetToFinish
        {
            get
            {
                return ResourceManager.GetString("AcceptOrResetToFinish", resourceCulture);
            }
        }

        public static string Add_Datum
        {
            get
            {
                return ResourceManager.GetString("Add_Datum", resourceCulture);
            }
        }

        public static string AdvancedReplace
        {
            get
            {
                return ResourceManager.GetString("AdvancedReplace", resourceCulture);
            }
        }

        public static string AllSpecValues
        {
            get
            {
                return ResourceManager.GetString("AllSpecValues", resourceCulture);
            }
        }

        public static string Apply_all_changes
        {
            get
            {
                return ResourceManager.GetString("Apply_all_changes", resourceCulture);
            }
        }

        public static string ApplySlope
        {
            get
            {
                return ResourceManager.GetString("ApplySlope", resourceCulture);
            }
        }

        public static string Change_Y
        {
            get
            {
                return ResourceManager.GetString("Change_Y", resourceCulture);
            }
        }

        public static string Change_Y_Axis
        {
            get
            {
                return ResourceManager.GetString("Change_Y_Axis", resourceCulture);
            }
        }

        public static string Change_Z
        {
            get
            {
                return ResourceManager.GetString("Change_Z", resourceCulture);
            }
        }

        public static string Change_Z_Axis
        {
            get
            {
                return ResourceManager.GetString("Change_Z_Axis", resourceCulture);
            }
        }

        public static string Connect_item_to_existing_component
        {
            get
            {
                return ResourceManager.GetString("Connect_item_to_existing_component", resourceCulture);
            }
        }

        public static string Copy_items_values
        {
            get
            {
                return ResourceManager.GetString("Copy_items_values", resourceCulture);
            }
        }

        public static string Custom
        {
            get
            {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }

        public static string Datapoint_for_new_origin
        {
            get
            {
                return ResourceManager.GetString("Datapoint_for_new_origin", resourceCulture);
            }
        }

        public static string Datapoint_to_define_datums_origin
        {
            get
            {
                return ResourceManager.GetString("Datapoint_to_define_datums_origin", resourceCulture);
            }
        }

        public static string Datapoint_to_define_datums_axis
        {
            get
            {
                return ResourceManager.GetString("Datapoint_to_define_datums_axis", resourceCulture);
            }
        }

        public static string Datapoint_to_define_datums_y_axis
        {
            get
            {
                return ResourceManager.GetString("Datapoint_to_define_datums_y_axis", resourceCulture);
            }
        }

        public static string Datapoint_to_define_datums_z_axis
        {
            get
            {
                return ResourceManager.GetString("Datapoint_to_define_datums_z_axis", resourceCulture);
            }
        }

        public static string Datum_Manager
        {
            get
            {
                return ResourceManager.GetString("Datum_Manager", resourceCulture);
            }
        }

        public static string Delete
        {
            get
            {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        public static string Delete_item
        {
            get
            {
                return ResourceManager.GetString("Delete_item", resourceCulture);
            }
        }

        public static string DragToFlip
        {
            get
            {
                return ResourceManager.GetString("DragToFlip", resourceCulture);
            }
        }

        public static string DragToPositionAlongAxis
        {
            get
            {
                return ResourceManager.GetString("DragToPositionAlongAxis", resourceCulture);
            }
        }

        public static string DragToRevolve
        {
            get
            {
                return ResourceManager.GetString("DragToRevolve", resourceCulture);
            }
        }

        public static string DragToRotate
        {
            get
            {
                return ResourceManager.GetString("DragToRotate", resourceCulture);
            }
        }

        public static string DragToSlide
        {
            get
            {
                return ResourceManager.GetString("DragToSlide", resourceCulture);
            }
        }

        public static string DragToStretch
        {
            get
            {
                return ResourceManager.GetString("DragToStretch", resourceCulture);
            }
        }

        public static string EMPTY_STRING
        {
            get
            {
                return ResourceManager.GetString("EMPTY_STRING", resourceCulture);
            }
        }

        public static string ErrorGettingValuesFrom
        {
            get
            {
                return ResourceManager.GetString("ErrorGettingValuesFrom", resourceCulture);
            }
        }

        public static string ErrorLoadingBMECHcom
        {
            get
            {
                return ResourceManager.GetString("ErrorLoadingBMECHcom", resourceCulture);
            }
        }

        public static string ErrorLoadingBMECHsystem
        {
            get
            {
                return ResourceManager.GetString("ErrorLoadingBMECHsystem", resourceCulture);
            }
        }

        public static string ErrorReadingDatagroup
        {
            get
            {
                return ResourceManager.GetString("ErrorReadingDatagroup", resourceCulture);
            }
        }

        public static string ErrorRewritingElement
        {
            get
            {
                return ResourceManager.GetString("ErrorRewritingElement", resourceCulture);
            }
        }

        public static string Export_all_items
        {
            get
            {
                return ResourceManager.GetString("Export_all_items", resourceCulture);
            }
        }

        public static string Ignored_datapoint_at_datum_origin
        {
            get
            {
                return ResourceManager.GetString("Ignored_datapoint_at_datum_origin", resourceCulture);
            }
        }

        public static string InputIncorrect
        {
            get
            {
                return ResourceManager.GetString("InputIncorrect", resourceCulture);
            }
        }

        public static string Load_as_new_items
        {
            get
            {
                return ResourceManager.GetString("Load_as_new_items", resourceCulture);
            }
        }

        public static string Move_Datum
        {
            get
            {
                return ResourceManager.GetString("Move_Datum", resourceCulture);
            }
        }

        public static string Name
        {
            get
            {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NoJointFound
        {
            get
            {
                return ResourceManager.GetString("NoJointFound", resourceCulture);
            }
        }

        public static string NoPipelinesAvailable
        {
            get
            {
                return ResourceManager.GetString("NoPipelinesAvailable", resourceCulture);
            }
        }

        public static string NoTraylinesAvailable
        {
            get
            {
                return ResourceManager.GetString("NoTraylinesAvailable", resourceCulture);
            }
        }

        public static string NoHVACSystemAvailable
        {
            get
            {
                return ResourceManager.GetString("NoHVACSystemAvailable", resourceCulture);
            }
        }

        public static string Open_Datum_Manager
        {
            get
            {
                return ResourceManager.GetString("Open_Datum_Manager", resourceCulture);
            }
        }

        public static string Paste_over_item
        {
            get
            {
                return ResourceManager.GetString("Paste_over_item", resourceCulture);
            }
        }

        public static string PressCancelToAbort
        {
            get
            {
                return ResourceManager.GetString("PressCancelToAbort", resourceCulture);
            }
        }

        public static string Processing
        {
            get
            {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }

        public static string Rename
        {
            get
            {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }

        public static string RenameAllConfirmation
        {
            get
            {
                return ResourceManager.GetString("RenameAllConfirmation", resourceCulture);
            }
        }

        public static string RenamedItemsSummary
        {
            get
            {
                return ResourceManager.GetString("RenamedItemsSummary", resourceCulture);
            }
        }

        public static string RenamingDatagroup
        {
            get
            {
                return ResourceManager.GetString("RenamingDatagroup", resourceCulture);
            }
        }

        public static string Revert_item
        {
            get
            {
                return ResourceManager.GetString("Revert_item", resourceCulture);
            }
        }

        public static string Select_equipment
        {
            get
            {
                return ResourceManager.GetString("Select_equipment", resourceCulture);
            }
        }

        public static string Select_Component
        {
            get
            {
                return ResourceManager.GetString("Select_Component", resourceCulture);
            }
        }

        public static string Select_Nozzle
        {
            get
            {
                return ResourceManager.GetString("Select_Nozzle", resourceCulture);
            }
        }

        public static string Select_part_family
        {
            get
            {
                return ResourceManager.GetString("Select_part_family", resourceCulture);
            }
        }

        public static string SelectPipeAndStartPt
        {
            get
            {
                return ResourceManager.GetString("SelectPipeAndStartPt", resourceCulture);
            }
        }

        public static string Toggle_display_of_datum
        {
            get
            {
                return ResourceManager.GetString("Toggle_display_of_datum", resourceCulture);
            }
        }

        public static string Toggle_display_of_diagram
        {
            get
            {
                return ResourceManager.GetString("Toggle_display_of_diagram", resourceCulture);
            }
        }

        public static string Toggle_transparency_of_equipment
        {
            get
            {
                return ResourceManager.GetString("Toggle_transparency_of_equipment", resourceCulture);
            }
        }

        public static string Used
        {
            get
            {
                return ResourceManager.GetString("Used", resourceCulture);
            }
        }

        public static string Elbow_replaced_with_bend_SHORT
        {
            get
            {
                return ResourceManager.GetString("Elbow_replaced_with_bend_SHORT", resourceCulture);
            }
        }

        public static string Elbow_replaced_with_bend_LONG
        {
            get
            {
                return ResourceManager.GetString("Elbow_replaced_with_bend_LONG", resourceCulture);
            }
        }
    }
}
