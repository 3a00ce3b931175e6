/*
 * Holds process-wide static settings for rendering an icon model into vector icons, plus two small
 * data holders used with icon lists. LoadRenderSettingsFile expands a configuration-variable path,
 * reads an XML settings file and overwrites the static fields, keeping the built-in defaults for
 * any element the file lacks. The read-only properties expose those fields; the collection-backed
 * ones return fresh arrays, with built-in fallbacks when nothing was loaded. Call
 * LoadRenderSettingsFile before reading the properties, or they report the defaults.
 * IconListEntryData is a plain field bag, and ImageListAssignments pairs an ImageList with three
 * caller-filled lists of pending images and keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Bentley.ECObjects.Schema;
using Bentley.MicroStation.Templates;
using Bentley.Internal.MicroStation.Interop;

namespace Bentley.MicroStation.Templates.Support
{    
    /// <summary>
    /// Helper class for controlling settings for vector icons.
    /// </summary>
    public partial class VectorIconHelper
    {
        /// <summary>
        /// Ray-mode defaults, each kept until a loaded settings file supplies a non-empty value
        /// under RenderSettings.
        /// </summary>
        static int      s_rayBrightnessMode              = 1;
        static double   s_rayAdaptationLevel             = 150.0;
        static double   s_rayContrast                    = 1.60;
        static double   s_rayBrightnessMult              = 1.00;

        /// <summary>
        /// Defaults for the rad-prefixed settings, replaced in the same way by the matching
        /// RenderSettings elements.
        /// </summary>
        static int      s_radBrightnessMode              = 1;
        static double   s_radAdaptationLevel             =  150.0;
        static double   s_radBrightnessMult              =  5.0;
        static double   s_radContrast                    =  1.00;

        static double   s_luxContrast                    =  0.00;

        /// <summary>
        /// Stored zero-based: the loader subtracts 1 from the file's ViewToRender value, so a file
        /// value of 5 stores 4, the same as this default.
        /// </summary>
        static int      s_viewIndexToRender              = 4;
        /// <summary>
        /// The loader accepts only 0 through 12, so this field always stays within that range.
        /// </summary>
        static int      s_renderMode                     = 12;

        /// <summary>
        /// These names keep the $(...) configuration-variable form; the loader replaces them with
        /// the file's raw text.
        /// </summary>
        static string   s_seedIconModelFile              = "$(MS_VECTORICONSETUPDGN)";
        static string   s_seedIconModelName              = "Icon";
        static string   s_savedViewFile                  = "$(MS_VECTORICONSETUPDGN)";
        static string   s_renderSavedViewName            = "Icon Render";
        static string   s_lightSetupName                 = "Icons";
        static string   s_luxologySetupName              = "Icons";
        static string   s_luxologyEnvironmentName        = "Icons";

        /// <summary>
        /// While these collections are empty, the properties fall back to built-in descriptions and
        /// sizes, or return null for render levels.
        /// </summary>
        static StringCollection s_iconModelDescriptions  = new StringCollection();
        static StringCollection s_renderLevelNames       = new StringCollection();
        static List<IconSizeInfo> s_iconSizes            = new List <IconSizeInfo>();

        /// <summary>
        /// Load settings for rendering the active icon model to make vector icons.
        /// </summary>
        /// <param name="xmlSettingsFileName">File name of XML file containing vector icon rendering settings.</param>
        public static int LoadRenderSettingsFile (string xmlSettingsFileName)
        {
            // Expanding first lets callers pass a path written as a configuration variable.
            string xmlfilename = MdlConfigVar.ExpandConfigVar (xmlSettingsFileName);

            // A blank expansion or a missing file returns 32768 without touching any setting; a
            // full load returns 0.
            if ((string.IsNullOrEmpty (xmlfilename)) || (!File.Exists (xmlfilename)))
                return 32768;

            try
                {
                // The stream is closed only at the end of the try block, after every element has
                // been read.
                FileStream fs = new FileStream (xmlfilename, FileMode.Open, FileAccess.Read);              
                XmlDocument doc = new XmlDocument ();
                // With no resolver, the document loads without fetching external DTDs or entities.
                doc.XmlResolver = null;

                doc.Load (fs);

                // The "//" path matches the first SeedIconModel element anywhere in the document.
                XmlNode sivNode = doc.SelectSingleNode ("//SeedIconModel");    
                if (null != sivNode)
                    {
                    XmlNode fNode = sivNode.SelectSingleNode ("file");
                    XmlNode nNode = sivNode.SelectSingleNode ("model");     
                    // File and model are replaced together, and only when both are non-empty, so
                    // the pair always comes from one source.
                    if (!string.IsNullOrEmpty(fNode.InnerText)  &&  !string.IsNullOrEmpty(nNode.InnerText))
                        {
                        s_seedIconModelFile = fNode.InnerText;
                        s_seedIconModelName = nNode.InnerText;
                        }
                    }

                XmlNode vvNode = doc.SelectSingleNode ("//ViewToRender");
                if (null != vvNode  &&  !String.IsNullOrEmpty (vvNode.InnerText))
                    s_viewIndexToRender = Int32.Parse (vvNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo) - 1;

                XmlNode svsNode = doc.SelectSingleNode ("//NamedViews");
                if (null != svsNode)
                    {
                    XmlNode fNode = svsNode.SelectSingleNode ("file");
                    XmlNode rNode = svsNode.SelectSingleNode ("renderView");
                    // As with the seed model, the saved-view file and render view name change only
                    // as a pair.
                    if (!string.IsNullOrEmpty(fNode.InnerText)  &&  !string.IsNullOrEmpty(rNode.InnerText))
                        {
                        s_savedViewFile = fNode.InnerText;
                        s_renderSavedViewName = rNode.InnerText;
                        }
                    }

                // Each RenderSettings child is optional; an absent or empty element keeps the
                // current value, so settings persist across repeated loads.
                XmlNode rsNode = doc.SelectSingleNode ("//RenderSettings/rayAdaptationLevel");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_rayAdaptationLevel = Double.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/rayContrast");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_rayContrast = Double.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/rayBrightnessMult");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_rayBrightnessMult = Double.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                // Brightness modes are parsed as integers, so a value such as "1.0" throws
                // FormatException instead of being read.
                rsNode = doc.SelectSingleNode ("//RenderSettings/rayBrightnessMode");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_rayBrightnessMode = Int32.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/radAdaptationLevel");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_radAdaptationLevel = Double.Parse(rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/radContrast");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_radContrast = Double.Parse(rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/radBrightnessMult");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_radBrightnessMult = Double.Parse(rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/radBrightnessMode");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_radBrightnessMode = Int32.Parse(rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/luxContrast");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_luxContrast = Double.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                rsNode = doc.SelectSingleNode ("//RenderSettings/renderMode");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    {
                    // Text that is not an integer throws here; an integer outside 0 to 12, such as
                    // 13, is ignored and the previous mode stays.
                    int testMode = Int32.Parse (rsNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                    if (testMode >= 0 && testMode <= 12)
                        s_renderMode = testMode;
                    }

                // Setup, environment and light names are copied verbatim; only an empty element
                // leaves them unchanged.
                rsNode = doc.SelectSingleNode ("//RenderSettings/luxologySetupName");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_luxologySetupName = rsNode.InnerText;

                rsNode = doc.SelectSingleNode ("//RenderSettings/luxologyEnvironmentName");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_luxologyEnvironmentName = rsNode.InnerText;

                rsNode = doc.SelectSingleNode ("//RenderSettings/lightSetupName");
                if (null != rsNode && !string.IsNullOrEmpty (rsNode.InnerText))
                    s_lightSetupName = rsNode.InnerText;

                XmlNodeList sizesNode = doc.SelectNodes ("//Sizes/size");
                // The old sizes are discarded only when the file lists at least one size; if every
                // listed size then lacks width or height, the list ends empty and IconRenderSizes
                // returns its fallback set.
                if (sizesNode.Count > 0)
                    s_iconSizes.Clear ();
                foreach (XmlNode sizeNode in sizesNode)
                    {
                    XmlNode    widthNode       = sizeNode.SelectSingleNode ("width");
                    XmlNode    heightNode      = sizeNode.SelectSingleNode ("height");
                    XmlNode    isDefaultNode   = sizeNode.SelectSingleNode ("default");
                    XmlNode    toPctNode       = sizeNode.SelectSingleNode ("maxVectorPct");
                    XmlNode    filterNode      = sizeNode.SelectSingleNode ("heightWidthFilter");
                    // Width and height are required; the other three children are optional and get
                    // defaults below.
                    if (null == widthNode || null == heightNode)
                        continue;

                    int         width           = Int32.Parse (widthNode.InnerText,            System.Globalization.NumberFormatInfo.InvariantInfo);
                    int         height          = Int32.Parse (heightNode.InnerText,           System.Globalization.NumberFormatInfo.InvariantInfo);
                    // The flag is set only when the default text equals "true" in any letter case;
                    // a missing element or any other text gives false.
                    bool        defaultIndex    = null != isDefaultNode && 0 == string.Compare (isDefaultNode.InnerText, "true", StringComparison.CurrentCultureIgnoreCase);
                    double      maxPct;
                    if (null != toPctNode)
                        maxPct = Double.Parse (toPctNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                    else
                        maxPct = (0.01 * width);

                    double      cornPct;
                    if (null != filterNode)
                        cornPct = Double.Parse (filterNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                    else
                        cornPct = 1.0;

                    // The constructor takes height before width, the reverse of the parse order
                    // above.
                    s_iconSizes.Add (new IconSizeInfo (height, width, defaultIndex, maxPct, cornPct));
                    }

                XmlNodeList vdNodes = doc.SelectNodes ("//ValidIconModelDescriptions/ModelDescription");    // look for valid icon model names
                // Descriptions, like sizes, are replaced only when the file lists some, so a file
                // without them keeps the earlier list.
                if (vdNodes.Count > 0)
                    s_iconModelDescriptions.Clear();

                foreach (XmlNode vdnode in vdNodes)
                    {
                    if (!String.IsNullOrEmpty (vdnode.InnerText))
                        s_iconModelDescriptions.Add (vdnode.InnerText);
                    }

                // Unlike sizes and descriptions, levels are always cleared, so a file without
                // RenderLevels leaves none and RenderLevelNames returns null.
                s_renderLevelNames.Clear ();
                XmlNode levelNNode = doc.SelectSingleNode ("//RenderLevels"); 
                if (null != levelNNode)
                    {
                    // Only direct level children of the first RenderLevels element are read; empty
                    // ones are skipped.
                    XmlNodeList levelN = levelNNode.SelectNodes ("level");
                    foreach (XmlNode lnode in levelN)
                        {
                        if (!String.IsNullOrEmpty (lnode.InnerText))
                            s_renderLevelNames.Add (lnode.InnerText);
                        }
                    }
                
                fs.Close ();
                }
                
            catch (System.IO.IOException)
                {
                // Only IOException maps to 32768; XmlException from Load or FormatException from a
                // Parse call reaches the caller, after any settings read before the failure were
                // stored.
                return 32768;
                }

            return 0;
            }
        /// <summary>
        /// Gets ray adaptation level used to make vector icons.
        /// </summary>
        /// <value>Ray adaptation level.</value>
        public static double RayAdaptationLevel
            {
            get { return s_rayAdaptationLevel; }
            }
        /// <summary>
        /// Gets ray contrast to use when making vector icons.
        /// </summary>
        /// <value>Ray contrast.</value>
        public static double RayContrast
            {
            get { return s_rayContrast; }
            }
        /// <summary>
        /// Gets ray brightness mode to use when making vector icons.
        /// </summary>
        /// <value>Ray brightness mode.</value>
        public static int RayBrightnessMode
            {
            get { return s_rayBrightnessMode; }
            }
        /// <summary>
        /// Gets model descriptions as strings which are valid for icon models.
        /// </summary>
        public static string[] IconModelDescriptions
            {
            get 
                {
                // The returned array is new on each call, so changing it leaves the stored
                // descriptions intact.
                if (s_iconModelDescriptions.Count > 0)
                    {
                    string[] modelNames = new string[s_iconModelDescriptions.Count];
                    s_iconModelDescriptions.CopyTo (modelNames, 0);
                    return modelNames;
                    }
                else
                    return new string[] { "Icon", "2D Icon" };
                }
            }
        /// <summary>
        /// Gets the names of the render levels used for rendering vector icons.
        /// </summary>
        /// <value>Array of names of render levels.</value>
        public static string[] RenderLevelNames
            {
            get
                {
                // Callers must handle null here; this property never returns an empty array.
                if (s_renderLevelNames.Count > 0)
                    {
                    string[] renderLevelNames = new string[s_renderLevelNames.Count];
                    s_renderLevelNames.CopyTo (renderLevelNames, 0);
                    return renderLevelNames;
                    }
                else
                    return null;
                }
            }
        /// <summary>
        /// Gets array of icon sizes to process.
        /// </summary>
        /// <value>Array of icon size structures.</value>
        public static IconSizeInfo[] IconRenderSizes
            {
            get
                {
                // A new array is built on each call, so adding or removing elements in it does not
                // change the stored list.
                if (s_iconSizes.Count > 0)
                    {
                    IconSizeInfo[] sizes = new IconSizeInfo[s_iconSizes.Count];
                    s_iconSizes.CopyTo (sizes, 0);
                    return sizes;
                    }
                else
                    return new IconSizeInfo[] {
                        new IconSizeInfo (16, 16, true,  0.16, 1.0),
                        new IconSizeInfo (24, 24, true,  0.24, 0.667),
                        new IconSizeInfo (32, 32, true,  0.32, 1.0),
                        new IconSizeInfo (48, 48, false, 0.48, 1.0),
                        };
                }
            } 
        /// <summary>
        /// Gets render mode to use for rendering vector icons.
        /// </summary>
        /// <value>Render mode value.</value>
        public static int RenderMode
            {
            get { return s_renderMode; }
            }
        }
    /// <summary>
    /// Given an .i.dgn or .r256.dgn icon file, obtain the names referenced, or the RSC ID for the icon.
    /// </summary>
    public class IconListEntryData
        {
        /// <summary>
        /// For .i.dgn files this holds the icon name; for .r256.dgn files it holds the RSC ID as
        /// text.
        /// </summary>
        public string                   name;           /* will be name of icon for .i.dgn, or RSC ID for .r256.dgn */
        /// <summary>
        /// The attached file path is kept as found, without normalization.
        /// </summary>
        public string                   file;           /* name of attached file, if any - not normalized */
        public IconFormatType           iconFormat;     /* bitmap .r256.dgn or .i.dgn contents */
        /// <summary>
        /// Meaningful only when iconFormat denotes the .r256.dgn bitmap format.
        /// </summary>
        public int                      rscId;          /* value of RSC ID if iconFormat is .r256.dgn bitmap icon file */
        public int                      rscIntValue;    /* value of RSC Integer if iconFormat is .r256.dgn bitmap icon file */
        /// <summary>
        /// False when the active file lacks the model the icon file was created from.
        /// </summary>
        public bool                     hasMatchingModel;   /* false if .i.dgn or .r256.dgn does not have model in the active file used to create it */

        /// <summary>
        /// IconListEntryData
        /// </summary>
        public IconListEntryData ()
            {
            }
        }

    /// <summary>
    /// Pairs an ImageList with three parallel work lists: images and keys to add, and keys to
    /// assign. The properties return the live lists, so callers fill them in place; nothing here
    /// writes them into the ImageList.
    /// </summary>
    public class ImageListAssignments
        {
        /* make new list, and keep track of keys to add (and existing keys) and resulting indices */

        ImageList m_ImageList;
        List<Image> m_ImagesToAdd;
        List<string> m_KeysToAdd;
        List<string> m_KeysToAssign;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageListAssignments"/> class.
        /// </summary>
        /// <param name="imageList">The image list.</param>
        public ImageListAssignments (ImageList imageList)
            {
            // Only the reference is stored, so the caller and this object share one ImageList.
            m_ImageList     = imageList;
            // The capacity of 10 only reserves space; each list grows as items are added.
            m_ImagesToAdd   = new List<Image> (10);
            m_KeysToAdd     = new List<string> (10);
            m_KeysToAssign  = new List<string> (10);
            }
        /// <summary>
        /// Gets the images to add.
        /// </summary>
        /// <value>The images to add.</value>
        public List<Image> ImagesToAdd
            {
            get { return m_ImagesToAdd; }
            }
        /// <summary>
        /// Gets the keys to add.
        /// </summary>
        /// <value>The keys to add.</value>
        public List<string> KeysToAdd
            {
            get { return m_KeysToAdd; }
            }
        /// <summary>
        /// Gets the keys to assign.
        /// </summary>
        /// <value>The keys to assign.</value>
        public List<string> KeysToAssign
            {
            get { return m_KeysToAssign; }
            }
        /// <summary>
        /// Gets the image list.
        /// </summary>
        /// <value>The image list.</value>
        public ImageList ImageList
            {
            get { return m_ImageList; }
            }
        }
    }
