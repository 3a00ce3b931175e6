/*
 * Plain data holders with public fields: HiddenToolData pairs a task string with two resource
 * integers, and SystemTemplateData holds a template path and an integer flag.
 */
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
{
    #region Hidden TreeView Node

    public class HiddenToolData
    {
        public string task;
        public int rscType;
        public int rscId;

        public HiddenToolData(string task, int rscType, int rscId)
        {
            this.task = task;
            this.rscType = rscType;
            this.rscId = rscId;
        }

        /// <summary>
        /// The default instance has a null task and zero type and id.
        /// </summary>
        public HiddenToolData()
        {
            this.task = null;
            this.rscType = 0;
            this.rscId = 0;
        }
    }

    #endregion

    #region SystemTemplateData

    public class SystemTemplateData
    {
        public string templatePath;
        public int isTemplate;
        public SystemTemplateData()
        {
        }
    }

    #endregion
}
