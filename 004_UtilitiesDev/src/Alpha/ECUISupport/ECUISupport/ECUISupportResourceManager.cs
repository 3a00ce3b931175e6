using System.Resources;
using System.Globalization;

namespace Bentley.ECUISupport
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Manager for localized Strings.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public sealed class ECUISupportResourceManager
    {
        #region private fields
        
        /// <summary>
        /// Created on the first lookup and reused for every later call.
        /// </summary>
        private static ResourceManager s_resources;
        
        #endregion

        #region private methods

        private ECUISupportResourceManager()
        {
        }

        #endregion

        #region public methods

        // ---------------------------------------------------------------------------------
        /// <summary>
        /// Gets the string resource for the specified key, 
        /// returns "XX-&lt;key&gt;-XX" if the resource cannot be found.
        /// </summary>
        /// <returns>The localized string to display.</returns>
        /// ---------------------------------------------------------------------------------
        public static string GetLocalizedString(string key)
        {
            string localizedString = null;

            // This runs before the null-key check, so even a call with a null key creates the
            // manager.
            if (null == s_resources)
                s_resources = new ResourceManager("Bentley.ECUISupport", typeof(ECUISupportResourceManager).Assembly);

            // A null key returns null rather than the marker string, so callers must handle null.
            if (null == key)
                return null;

            if (null != s_resources)
                localizedString = s_resources.GetString(key);

            // A missing resource yields a visible marker: key "ButtonApplyText" gives
            // "XX-<ButtonApplyText>-XX".
            if (null != localizedString)
                return localizedString; /* got the appropriate localized text */
            else
                return string.Format(CultureInfo.CurrentCulture, "XX-<{0}>-XX", new object[] { key });
        }

        #endregion
    }
}
