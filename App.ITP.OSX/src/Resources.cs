/*
 * Collects the app's fixed look-and-feel values: colors, button geometry and the names of images
 * embedded in this assembly. UI and the mode view controllers read them as static members, so
 * nothing needs to be constructed.
 */
using MonoMac.AppKit;

namespace App.ITP.OSX
{
	public class Resources
	{
		public Resources ()
		{

		}

		public static class Colors
		{
			/// <summary>
			/// Components are device RGB values from 0 to 1 with full alpha. APP_TINT is shared by
			/// both selection view controllers and by the popup header in UI.AskUser.
			/// </summary>
			public static readonly NSColor APP_TINT = NSColor.FromDeviceRgba(1.0f, 0.3372549f, 0.33333334f, 1.0f);
			/// <summary>
			/// Equal components of 0.2 give a dark neutral gray.
			/// </summary>
			public static readonly NSColor DEFAULT_TEXT_COLOR = NSColor.FromDeviceRgba(0.2f, 0.2f, 0.2f, 1.0f);
			/// <summary>
			/// Equal components just under 1 give a very light neutral gray.
			/// </summary>
			public static readonly NSColor TEXTFIELD_BORDER = NSColor.FromDeviceRgba(0.92941177f, 0.92941177f, 0.92941177f, 1.0f);
		}

		public static class Sizes
		{
			/// <summary>
			/// All four edges get the same 11.5-point inset, so the order of NSEdgeInsets arguments
			/// does not matter here.
			/// </summary>
			public static readonly NSEdgeInsets INSETS_BTN_TOOLBAR = new NSEdgeInsets(11.5f, 11.5f, 11.5f, 11.5f) ;
			public static readonly float BUTTON_RADIUS = 20.0f;
		}

		public static class Images
		{
			/// <summary>
			/// Each name below is a full manifest resource name: this prefix followed by the file
			/// name. Each must match the embedded file exactly, because UI loads images by this
			/// string from this assembly.
			/// </summary>
			public const string RESOURCE_PREFIX = "App.ITP.OSX.Resources.";
			/// <summary>
			/// UI.GetApplicationIcon chooses between this name and the _DISABLE variant using its
			/// disabled flag.
			/// </summary>
			public const string DARHBOARD_ITP_ICON = "App.ITP.OSX.Resources.Incorporation-Tax-Planner-256.png";
			public const string DARHBOARD_ITP_ICON_DISABLE = "App.ITP.OSX.Resources.Incorporation-Tax-Planner-Unavailable-256.png";
			public const string IMG_PROPOSAL = "App.ITP.OSX.Resources.Proposal.png";
			public const string IMG_GREEN_CHECK = "App.ITP.OSX.Resources.Accept.png";
			public const string IMG_ARROW = "App.ITP.OSX.Resources.Right-arrow-black.png";
			public const string BTN_HINT = "App.ITP.OSX.Resources.Hint.png";
			public const string BTN_PARTNER = "App.ITP.OSX.Resources.partner.png";
			public const string BTN_RESULTMENU = "App.ITP.OSX.Resources.ResultsMenu@2x.png";
			public const string BTN_SUMMARYMENU = "App.ITP.OSX.Resources.SummaryMenu@2x.png";
			public const string BTN_PRICINGMENU = "App.ITP.OSX.Resources.PricingMenu@2x.png";
			public const string BTN_ADD_RED = "App.ITP.OSX.Resources.ic_add_red-32.png";
			public const string BTN_BACK = "App.ITP.OSX.Resources.Back.png";
			public const string BTN_REMOVE = "App.ITP.OSX.Resources.Delete_gray.png";
			public const string BTN_RED_DELETE = "App.ITP.OSX.Resources.btnRedDelete.png";
			public const string PARNER_CHECK = "App.ITP.OSX.Resources.Check.png";
			public const string BTN_DELETE_32 = "App.ITP.OSX.Resources.Delete-32.png";
			public const string BTN_DOWN_ARROW_32 = "App.ITP.OSX.Resources.Down-arrow-32.png";
			public const string BTN_DOWN_SINGLE_ARROW_32 = "App.ITP.OSX.Resources.Down-single-arrow-32.png";
			public const string BTN_UP_SINGLE_ARROW_32 = "App.ITP.OSX.Resources.Up-single-arrow-32.png";
			public const string BTN_EDIT_32 = "App.ITP.OSX.Resources.Edit2-32.png";
			public const string BTN_UP_ARROW_32 = "App.ITP.OSX.Resources.Up-arrow-32.png";
		}
	}
}
