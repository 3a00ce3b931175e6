/*
 * Looks up a UI string by key in the OPMCommon.CentralLocalized resources of the executing
 * assembly, using the current UI culture. When no entry is found, it returns a marked form of the
 * key.
 */
using System;
using System.Resources;
using System.Reflection;

namespace OPMCommon
{
    /// <summary>
    /// Central class for String UIStrings
    /// </summary>
    public class Localized
    {
        /// <summary>
        /// Get the localized string for the key.
        /// </summary>
        /// <param name="key">ID of the resource</param>
        /// <returns></returns>
        public static String GetString(String key)
        {
            if (key == null)
            {
                return null;
            }
            if (key.Length == 0)
            {
                return "";
            }
            ResourceManager resourceManager = new ResourceManager("OPMCommon.CentralLocalized", Assembly.GetExecutingAssembly());

            //Target String
            String targetString = null;

            if (resourceManager == null)
            {
                return string.Format("R**{0}**R", key);
            }
            else
            {
                try
                {
                    targetString = resourceManager.GetString(key);
                    // A key containing spaces gets a second try with each space replaced by an
                    // underscore, for example "Pipe Size" then "Pipe_Size".
                    if (string.IsNullOrEmpty(targetString) && key.Contains(" "))
                    {
                        targetString = resourceManager.GetString(key.Replace(" ", "_"));
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // A miss on both tries yields X**key**X, for example X**Pipe Size**X, with the
            // original spaces kept.
            if (targetString == null)
            {
                return string.Format("X**{0}**X", key);

            }
            else
            {
                return targetString;
            }
        }
    }
}
