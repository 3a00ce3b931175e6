namespace Bentley.Plant.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// OpenPlantRSSFeed class
    /// </summary>
    public class OpenPlantRSSFeed : Form
    {
        #region Members

        /// <summary>
        /// Get WindowContent
        /// </summary>
        private Bentley.Windowing.WindowContent mainFormWindowContent;

        /// <summary>
        /// Designer components container
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Timer tracking the history
        /// </summary>
        private System.Windows.Forms.Timer tmrTrackHistory;

        /// <summary>
        /// Browser showing the RSS feed
        /// </summary>
        private System.Windows.Forms.WebBrowser RSSBrowser;

        #endregion       

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the OpenPlantRSSFeed class
        /// </summary>
        public OpenPlantRSSFeed()
        {
            // Copies the icons and stylesheets from embedded resources into the settings folder
            // before the feed loads, since the generated page there links the stylesheet by file
            // path. Existing files are not overwritten, so an edited copy in that folder is kept.
            InitializeComponent();

            //Extract icon files
            ExtractBitmap("education.bmp");
            ExtractBitmap("general.bmp");
            ExtractBitmap("important.bmp");
            ExtractBitmap("releases.bmp");
            ExtractBitmap("news.bmp");

            //Extract stylesheet
            ExtractResourceStyleSheet("OpenPlantRSSFeed.xslt");
            ExtractResourceStyleSheet("OpenPlantRSSFeed.css");

            //Start tracking it
            tmrTrackHistory.Enabled = true;

            Bentley.Windowing.WindowManager windowManager = Bentley.Windowing.WindowManager.GetForMicroStation();

            object wMainFormUserName = "OpenPlant Modeler RSS Feed";
            string wMainFormDescription = "OpenPlant Modeler RSS Feed";
            // Hosts the form as a panel docked on the right of the MicroStation window instead of
            // showing it as a standalone window.
            mainFormWindowContent = windowManager.DockPanel(this, wMainFormUserName, wMainFormDescription, Bentley.Windowing.DockLocation.Right);
            mainFormWindowContent.CanDockHorizontally = true;
            mainFormWindowContent.CanDockVertically = true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the active RSS Feed
        /// </summary>
        private void LoadRSSFeed()
        {
            // settingsFolder is joined directly with file names, so it must end with a path
            // separator.
            string settingsFolder = WorkspaceUtilities.GetSettingFolder();

            // Load the stylesheet and perform the transformation
            // the feed file or address the setting OPM_RSS_FEED names, else OpenPlant's
            string rssFeed = WorkspaceUtilities.GetConfigVar("OPM_RSS_FEED");
            if (rssFeed == "")
                rssFeed = "http://feeds.rapidfeeds.com/75387/";

            System.Xml.XmlReader rssReader = System.Xml.XmlReader.Create(rssFeed);

            System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
            xslt.Load(settingsFolder + "OpenPlantRSSFeed.xslt");
            StringBuilder rssResult = new StringBuilder();
            System.IO.TextWriter rssResultWriter = new System.IO.StringWriter(rssResult);

            xslt.Transform(rssReader, null, rssResultWriter);
            rssReader.Close();

            // rss.html is rewritten on every load, with the stylesheet link written ahead of the
            // transformed feed.
            string rssFilePath = settingsFolder + "rss.html";
            System.IO.StreamWriter rssFile = System.IO.File.CreateText(rssFilePath);

            // Tack the stylesheet on to the RSS feed, so the WebBrowser can pick it up
            rssFile.Write("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + settingsFolder + @"OpenPlantRSSFeed.css""/>");
            string contents = rssResult.ToString();
            // An empty transform result is taken to mean no connection and is replaced by a fixed
            // message page.
            if (contents == "")
                contents = @"<HTML>Internet not available, Cross check your internet connectivity and try again<HTML/>";
            rssFile.Write(contents);
            rssFile.Close();

            // Navigate the WebBrowser to the local file so it can render.
            RSSBrowser.Url = new Uri(rssFilePath);
        }
        #endregion

        #region Events
        /// <summary>
        /// Extracts resource style sheet
        /// </summary>
        /// <param name="resourceName">Stylesheet resource name</param>
        private void ExtractResourceStyleSheet(string resourceName)
        {
            // The resource is found by its bare name, so it must be embedded under exactly that
            // manifest name.
            string filePath = WorkspaceUtilities.GetSettingFolder() + resourceName;
            if (System.IO.File.Exists(filePath)) return;
            System.Reflection.Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
           
            System.IO.Stream resource = thisExe.GetManifestResourceStream(resourceName);

            System.IO.StreamReader reader = new System.IO.StreamReader(resource);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath);
            writer.Write(reader.ReadToEnd());
            reader.Close();
            writer.Close();
        }

        /// <summary>
        /// Extracts resource bitmap to setting folder
        /// </summary>
        /// <param name="resourceName">Bitmap resource name</param>
        private void ExtractBitmap(string resourceName)
        {
            string filePath = WorkspaceUtilities.GetSettingFolder() + resourceName;
            if (System.IO.File.Exists(filePath)) return;
            System.Reflection.Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            System.IO.Stream resource = thisExe.GetManifestResourceStream(resourceName);
            Bitmap bitmap = new Bitmap(resource);
            bitmap.Save(filePath);
        }
        
        /// <summary>
        /// Handles the Form Load event 
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Attempt to load the RSS feed.
            try
            {
                // Any failure while loading is shown in a message box and does not propagate out
                // of the Load event.
                LoadRSSFeed();
            }
            catch (Exception except)
            {
                MessageBox.Show(LocalizableStrings.ErrorLoadfeed + "\n" + except.Message, LocalizableStrings.ErrorLoadfeedTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the form controls
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenPlantRSSFeed));
            this.tmrTrackHistory = new System.Windows.Forms.Timer(this.components);
            this.RSSBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // RSSBrowser
            // 
            this.RSSBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RSSBrowser.Location = new System.Drawing.Point(0, 0);
            this.RSSBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.RSSBrowser.Name = "RSSBrowser";
            this.RSSBrowser.Size = new System.Drawing.Size(938, 336);
            this.RSSBrowser.TabIndex = 2;
            // 
            // OpenPlantRSSFeed
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkRed;
            this.ClientSize = new System.Drawing.Size(938, 336);
            this.Controls.Add(this.RSSBrowser);
            this.ForeColor = System.Drawing.Color.Gainsboro;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OpenPlantRSSFeed";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "OpenPlant Modeler RSS Feed";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
