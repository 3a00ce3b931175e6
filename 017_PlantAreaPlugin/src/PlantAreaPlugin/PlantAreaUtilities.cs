/*
 * Reads the plant area class hierarchy from the plant schema and wraps a few MicroStation
 * application calls. A class counts as a plant area class when it carries a VOLUMEDEFCLASS custom
 * attribute. That attribute's CHILDREN array names its child classes, and a parent is found by
 * scanning all such classes for a CHILDREN entry naming the class. Relationship lookups take the
 * first relationship class with the class at the wanted end, falling back to the first one
 * touching AREA_CLASS. Many methods catch exceptions and return an empty or null result, and
 * CheckIfPlantAreaFileLoaded sets the static edit-mode flag that the menu code reads.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;

using Bentley.Interop.MicroStationDGN;

using Bentley.Plant.Utilities;

using MSApp = Bentley.Interop.MicroStationDGN.Application;

namespace Bentley.Plant.PlantAreaBrowser
{
    // ----------------------------------------------------------------------
    /// <summary>
    /// PlantAreaUtilities provide access to configuration information, 
    /// 
    /// </summary>
    public class PlantAreaUtilities
    {
        /// <summary>
        /// Each PlantAreaUtilities instance opens its own MicroStation application object,
        /// including the extra one created inside CheckIfPlantAreaFileLoaded.
        /// </summary>
        MSApp m_MSApp = new ApplicationClass();

        /// <summary>
        /// Get Value for a MicroStation Configuration Variable
        /// </summary>
        /// <param name="configVar">Path and Name of a MicroStation Configuration Variable</param>
        /// <returns>Current Value of the MicroStation Configuration Variable</returns>
        public string GetMicroStationEnvVariable(string configVar)
        {
            // Returns "" on any failure. Callers treat "" as "not defined", as
            // CheckIfPlantAreaFileLoaded does for OPM_FILE_PLANTAREAS.
            string retPath = "";
            try
            {
                retPath = m_MSApp.ActiveWorkspace.ConfigurationVariableValue(configVar, true);
            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                retPath = "";
            }
            return retPath;
        }

        /// <summary>
        /// Gets the path of the Active MicroStation DGN File
        /// </summary>
        /// <returns>string path of the MicroStation DGN File</returns>
        public string GetActiveDgnPath()
        {
            return m_MSApp.ActiveDesignFile.FullName;
        }

        public void LoadDesignFile(string dgnName)
        {
            m_MSApp.OpenDesignFile(dgnName, false, MsdV7Action.msdV7ActionUpgradeToV8);
        }

        /// <summary>
        /// Compares the full path case-insensitively against each attachment's design file. No path
        /// normalisation is done, so a relative path and an absolute path to the same file do not
        /// match.
        /// </summary>
        public bool IsFileReferenced(string dgnName)
        {
            Attachments attachments = m_MSApp.ActiveModelReference.Attachments;
            System.Collections.IEnumerator myEnumerator = attachments.GetEnumerator();
            myEnumerator.Reset();
            while (myEnumerator.MoveNext())
            {
                ModelReference modelRef = myEnumerator.Current as ModelReference;
                if (dgnName.ToLower() == modelRef.DesignFile.FullName.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Example: with A {CHILDREN: B, C}, asking for C scans A, matches the trimmed, lower-cased
        /// entry "c" and returns A. The first class in schema order that lists the name wins. When
        /// no class lists it, which marks a top-level class, the result is null.
        /// </summary>
        public IECClass GetParentClass(IECClass ecClass)
        {
            IECClass retClass = null;
            try
            {

                ArrayList allPlantAreaClasses = GetAllPlantAreaClasses();
                for (int i = 0; i < allPlantAreaClasses.Count; i++)
                {
                    retClass = allPlantAreaClasses[i] as IECClass;
                    // Re-fetches the class from PlantSchema by name before reading its attributes.
                    retClass = SchemaUtilities.PlantSchema[retClass.Name] as IECClass;
                    IECInstance customAttribute = retClass.GetCustomAttributes("VOLUMEDEFCLASS");
                    // A scanned class without the attribute ends the whole search with null rather
                    // than moving on to the next class.
                    if (customAttribute == null)
                        return null;
                    IECArrayValue children = (customAttribute.GetPropertyValue("CHILDREN") as IECArrayValue);
                    if (children != null)
                    {
                        for (int j = 0; j < children.Count; j++)
                        {
                            string childStr = children[j].StringValue;
                            if (childStr.Trim().ToLower() == ecClass.Name.ToLower())
                                return retClass;
                        }
                    }
                    // Reset so that a class with no matching child does not leak out as the result
                    // when the loop ends.
                    retClass = null;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return retClass;
        }

        /// <summary>
        /// Same search keyed by a class name. Only the CHILDREN entries are trimmed, not the name
        /// passed in.
        /// </summary>
        public IECClass GetParentClass(string ecClass)
        {
            IECClass retClass = null;
            try
            {

                ArrayList allPlantAreaClasses = GetAllPlantAreaClasses();
                for (int i = 0; i < allPlantAreaClasses.Count; i++)
                {
                    retClass = allPlantAreaClasses[i] as IECClass;
                    retClass = SchemaUtilities.PlantSchema[retClass.Name] as IECClass;
                    IECInstance customAttribute = retClass.GetCustomAttributes("VOLUMEDEFCLASS");
                    if (customAttribute == null)
                        return null;
                    IECArrayValue children = (customAttribute.GetPropertyValue("CHILDREN") as IECArrayValue);
                    if (children != null)
                    {
                        for (int j = 0; j < children.Count; j++)
                        {
                            string childStr = children[j].StringValue;
                            if (childStr.Trim().ToLower() == ecClass.ToLower())
                                return retClass;
                        }
                    }
                    retClass = null;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return retClass;
        }

        /// <summary>
        /// Keeps the order of the CHILDREN array. A missing attribute or array gives an empty list.
        /// Unlike GetParentClass, entries are looked up without trimming. If an exception occurs
        /// partway, the classes already added are still returned.
        /// </summary>
        public ArrayList GetChildClasses(IECClass ecClass)
        {
            ArrayList childClasses = new ArrayList();
            IECClass childClass = null;
            try
            {
                IECClass curClass = SchemaUtilities.PlantSchema[ecClass.Name];
                IECInstance customAttribute = curClass.GetCustomAttributes("VOLUMEDEFCLASS");
                if (customAttribute == null)
                    return childClasses;
                IECArrayValue children = (customAttribute.GetPropertyValue("CHILDREN") as IECArrayValue);
                if (children == null)
                    return childClasses;
                for (int i = 0; i < children.Count; i++)
                {
                    string childStr = children[i].StringValue;
                    childClass = SchemaUtilities.PlantSchema.GetClass(childStr);
                    childClasses.Add(childClass);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return childClasses;
        }

        /// <summary>
        /// Same as the class overload, keyed by a class name that is used for a direct schema
        /// lookup.
        /// </summary>
        public ArrayList GetChildClasses(string ecClass)
        {
            ArrayList childClasses = new ArrayList();
            IECClass childClass = null;
            try
            {
                IECClass curClass = SchemaUtilities.PlantSchema[ecClass];
                IECInstance customAttribute = curClass.GetCustomAttributes("VOLUMEDEFCLASS");
                if (customAttribute == null)
                    return childClasses;
                IECArrayValue children = (customAttribute.GetPropertyValue("CHILDREN") as IECArrayValue);
                if (children == null)
                    return childClasses;
                for (int i = 0; i < children.Count; i++)
                {
                    string childStr = children[i].StringValue;
                    childClass = SchemaUtilities.PlantSchema.GetClass(childStr);
                    childClasses.Add(childClass);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return childClasses;
        }

        /// <summary>
        /// Takes the relationship class from the parent's class as source, then sets the parent and
        /// child ends. Any failure gives null.
        /// </summary>
        public ECRelationshipInstance CreateRelationshipInstance(IECInstance ParentInstance, IECInstance ChildInstance)
        {
            ECRelationshipInstance retInstance = null;
            try
            {
                IECRelationshipClass rel = GetRelationshipToChildClass(ParentInstance.ClassDefinition);
                retInstance = rel.CreateInstance() as ECRelationshipInstance;
                retInstance.Source = ParentInstance;
                retInstance.Target = ChildInstance;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                retInstance = null;
            }
            return retInstance;
        }

        /// <summary>
        /// Looks for a relationship with the class as source. If none exists, it takes the first
        /// relationship touching AREA_CLASS at either end, so a leaf class still yields a
        /// relationship class.
        /// </summary>
        public IECRelationshipClass GetRelationshipToChildClass(IECClass ecClass)
        {
            IECRelationshipClass relationshipClass = GetRelationship(ecClass, RelationshipEndpoint.Source);
            if (relationshipClass == null)
            {
                IECClass rootClass = SchemaUtilities.PlantSchema.GetClass("AREA_CLASS");
                IECRelationshipClass[] rels = SchemaUtilities.PlantSchema.GetRelationshipClasses(rootClass, RelationshipEndpoint.Both, null, null);
                if (rels != null)
                    return rels.GetValue(0) as IECRelationshipClass;
            }
            return relationshipClass;
        }

        /// <summary>
        /// Keeps schema order and filters with IsPlantArea. GetParentClass and GetTopPlantAreaClass
        /// depend on this order for their first-match results.
        /// </summary>
        public ArrayList GetAllPlantAreaClasses()
        {
            ArrayList classes = new ArrayList();
            IECSchema plantAreaSchema = SchemaUtilities.PlantSchema;
            IECClass[] classArray = plantAreaSchema.GetClasses();
            int length = classArray.GetLength(0);
            for (int i = 0; i < length; i++)
            {
                IECClass ecClass = classArray.GetValue(i) as IECClass;
                if (this.IsPlantArea(ecClass))
                    classes.Add(ecClass);
            }
            return classes;
        }

        /// <summary>
        /// Mirror of GetRelationshipToChildClass, with the class as target, and the same AREA_CLASS
        /// fallback.
        /// </summary>
        public IECRelationshipClass GetRelationshipToParentClass(IECClass ecClass)
        {
            IECRelationshipClass relationshipClass = GetRelationship(ecClass, RelationshipEndpoint.Target);
            if (relationshipClass == null)
            {
                IECClass layerClass = SchemaUtilities.PlantSchema.GetClass("AREA_CLASS");
                IECRelationshipClass[] rels = SchemaUtilities.PlantSchema.GetRelationshipClasses(layerClass, RelationshipEndpoint.Both, null, null);
                if (rels != null)
                    return rels.GetValue(0) as IECRelationshipClass;
            }
            return relationshipClass;
        }

        /// <summary>
        /// Takes the first of possibly several matching relationship classes. Returns null when
        /// there are none or when the lookup throws.
        /// </summary>
        private IECRelationshipClass GetRelationship(IECClass ecClass, RelationshipEndpoint relationshipEndpoint)
        {
            IECRelationshipClass retClass = null;
            try
            {
                IECSchema plantAreaSchema = SchemaUtilities.PlantSchema;
                IECRelationshipClass[] rels = plantAreaSchema.GetRelationshipClasses(ecClass, relationshipEndpoint, null, null);
                if (rels.Length >= 1)
                    retClass = rels.GetValue(0) as IECRelationshipClass;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return retClass;
        }

        /// <summary>
        /// The class is looked up again by name in PlantSchema, so any class whose name exists
        /// there with the attribute passes.
        /// </summary>
        public bool IsPlantAreaClass(IECClass ecClass)
        {
            if (ecClass == null)
                return false;
            try
            {
                IECClass aClass = SchemaUtilities.PlantSchema.GetClass(ecClass.Name);
                if (aClass == null)
                    return false;
                IECInstance customAttributes = aClass.GetCustomAttributes("VOLUMEDEFCLASS");
                if (customAttributes != null)
                    return true;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Returns "" for a class without the attribute, "Blank" when its ICON property is null,
        /// and otherwise the ICON string.
        /// </summary>
        public string GetIconForClass(IECClass ecClass)
        {
            string retVal;
            IECClass aClass = SchemaUtilities.PlantSchema[ecClass.Name];
            IECInstance customAttributes = aClass.GetCustomAttributes("VOLUMEDEFCLASS");
            if (customAttributes == null)
                return "";
            retVal = "";
            if (customAttributes["ICON"].IsNull)
                retVal = "Blank";
            else
                retVal = customAttributes["ICON"].StringValue;
            return retVal;
        }

        /// <summary>
        /// Same test as IsPlantAreaClass. A null class, or a name missing from the schema, gives
        /// false.
        /// </summary>
        public bool IsPlantArea(IECClass ecClass)
        {
            bool retVal = false;
            try
            {
                if (ecClass == null)
                    return retVal;

                IECClass aClass = SchemaUtilities.PlantSchema.GetClass(ecClass.Name);
                if (aClass == null)
                    return false;
                
                IECInstance customAttributes = aClass.GetCustomAttributes("VOLUMEDEFCLASS");
                if (customAttributes != null)
                    retVal = true;
            }
            catch(System.Exception ex)
            {
                string msg = ex.Message;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first class in schema order that has no parent. If none is found, or on an
        /// exception, it shows a message and returns null.
        /// </summary>
        public IECClass GetTopPlantAreaClass()
        {
            IECClass topClass = null;
            try
            {
                ArrayList allClasses = GetAllPlantAreaClasses();
                for (int i = 0; i < allClasses.Count; i++)
                {
                    topClass = GetParentClass(allClasses[i] as IECClass);
                    if (topClass == null)
                    {
                        topClass = allClasses[i] as IECClass;
                        break;
                    }
                    topClass = null;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                topClass = null;
            }
            if (topClass == null)
                System.Windows.Forms.MessageBox.Show("PlantArea Hieracrchy not defined");
            return topClass;
        }

        /// <summary>
        /// Leaf classes are those with no CHILDREN. For A {B, C}, B and C are returned and A is
        /// not.
        /// </summary>
        public ArrayList GetPlantAreaClassesWithGraphics()
        {
            ArrayList graphicsCapableClasses = new ArrayList();
            try
            {
                ArrayList allClasses = GetAllPlantAreaClasses();
                for (int i = 0; i < allClasses.Count; i++)
                {
                    ArrayList children = GetChildClasses(allClasses[i] as IECClass);
                    if (children.Count == 0)
                        graphicsCapableClasses.Add(allClasses[i]);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return graphicsCapableClasses;
        }

        /// <summary>
        /// Edit mode is cleared first and is set again only when the plant area file is or becomes
        /// the active file. An unset variable shows an error and returns false. An already attached
        /// file gets a Yes/No prompt, and an unattached one gets Yes/No/Cancel. Yes opens the file
        /// in edit mode. No attaches it if needed and returns true with edit mode left off. Cancel
        /// returns false.
        /// </summary>
        public bool CheckIfPlantAreaFileLoaded()
        {
            PlantAreaContentProvider.IsRunningInEditMode = false;
            PlantAreaUtilities Util = new PlantAreaUtilities();
            string plantAreaDgnName = Util.GetMicroStationEnvVariable("OPM_FILE_PLANTAREAS");

            if (plantAreaDgnName == "")
            {
                System.Windows.Forms.MessageBox.Show("[OPM_FILE_PLANTAREAS], is not defined or not set.\nPlease define OPMFILE_PLANTAREAS and point it to a MicorStation Design File (dgn).PlantArea Browser will not load.", "OPM_FILE_PLANTAREAS Not Defined", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            string activeDgnPath = Util.GetActiveDgnPath();
            // if this file is open in the foreground the connect.  Don't load it again.
            if (plantAreaDgnName.ToLower() == activeDgnPath.ToLower())
            {
                return (PlantAreaContentProvider.IsRunningInEditMode = true);
            }
            DialogResult retVal;
            bool referenced = Util.IsFileReferenced(plantAreaDgnName);
            if (referenced)
                retVal = System.Windows.Forms.MessageBox.Show("PlantArea File: [" + plantAreaDgnName + "] is not currently active. If you want to make any changes the file needs to be your current active file. Do you want to load the design file now?", "PlantArea File Not Active", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            else
                retVal = System.Windows.Forms.MessageBox.Show("PlantArea File: [" + plantAreaDgnName + "] is not currently active. If you want to make any changes the file needs to be your current active file. Do you want to load the design file now? \n\nClick yes to open the PlantArea Design File, no to reference it.", "PlantArea File Not Active", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);

            if (retVal == DialogResult.Yes)
            {
                Util.LoadDesignFile(plantAreaDgnName);
                return (PlantAreaContentProvider.IsRunningInEditMode = true);
            }
            if (retVal == DialogResult.No && referenced == false)
            {
                // attach the dgn
                Point3d AttachOrigin = new Point3d();
                // Attaches under the logical name "OPM_FILE_PLANTAREAS", passing the same
                // zero-valued Point3d for both point arguments.
                m_MSApp.ActiveModelReference.Attachments.Add(plantAreaDgnName, "", "OPM_FILE_PLANTAREAS", "", ref AttachOrigin, ref AttachOrigin, true, true);
                return true;
            }
            if (retVal == DialogResult.No)
                return true;

            return false;
        }

        /// <summary>
        /// The class that new root volumes are created from and that the empty-space menu is
        /// labelled with.
        /// </summary>
        public IECClass GetVolumeClass()
        {
            IECSchema plantAreaSchema = SchemaUtilities.PlantSchema;
            return plantAreaSchema["AREA_CLASS"];
        }
    }
}
