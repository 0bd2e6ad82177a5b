/*
 * Defines embedded-resource names for the application icon, in its normal and unavailable forms.
 */
namespace App.WhatsNew.OSX
{
    public class Resources
    {
        public Resources()
        {
        }

        public static class Images
        {
            public const string RESOURCE_PREFIX = "WhatsNew.OSX.Resources.";

            public const string DARHBOARD_SB_ICON = RESOURCE_PREFIX + "WhatsNew-256.png";
            /// <summary>
            /// Used in place of the normal icon when a disabled icon is requested.
            /// </summary>
            public const string DARHBOARD_SB_ICON_DISABLE = RESOURCE_PREFIX + "WhatsNew-256-Unavailable.png";
        }
    }
}
