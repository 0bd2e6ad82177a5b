/*
 * Defines the embedded-resource names used to load the application icon in its normal and
 * unavailable forms.
 */
#region U S I N G S


#endregion

namespace App.SoftwareDownloads.OSX
{
    public class Resources
    {
        public static class Images
        {
            #region F I E L D S

            /// <summary>
            /// Shared by both icon names below, so changing it moves both lookups.
            /// </summary>
            public const string RESOURCE_PREFIX = "SoftwareDownloads.OSX.Resources.";

            public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "Software-256.png";
            public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "Software-256-Unavailable.png";

            #endregion
        }
    }
}
