/*
 * Holds the app's fixed UI values in nested static classes: edge insets, colors, display strings
 * and the names of embedded image resources. Nothing here changes after type initialization. The
 * string constants are compiled into each caller, while the readonly colors and insets are built
 * once, when their class is first used. Image names are passed with this assembly to the resource
 * image loader, as UI.GetApplicationIcon does for the dashboard icon.
 */
using System;
using App.RP.Common;
using Lib.OSX.AppCore;
using AF.Common;
using Lib.Common;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac;
using Lib.OSX;

namespace App.RP.OSX
{
	public static class Resources
	{
		public static class Sizes
		{
			/// <summary>
			/// NSEdgeInsets takes top, left, bottom and right. With 11.5 on every side the argument
			/// order does not matter, and the insets total 23 along each axis.
			/// </summary>
			public static readonly MonoMac.AppKit.NSEdgeInsets INSETS_BTN_TOOLBAR = new NSEdgeInsets (11.5f, 11.5f, 11.5f, 11.5f);
		}

		public static class Colors
		{
			/// <summary>
			/// Each channel is a 0–255 value divided by 255 to reach the 0–1 range that
			/// FromDeviceRgba takes, e.g. 78/255 ≈ 0.306, 201/255 ≈ 0.788 and 126/255 ≈ 0.494. The
			/// f suffixes keep this from being integer division, which would give 0.
			/// </summary>
			public static readonly NSColor APP_TINT = NSColor.FromDeviceRgba(78f/255f, 201f/255f, 126f/255f, 1);
			public static readonly NSColor APP_TINT_SELECTED =  NSColor.FromDeviceRgba(200f/255f, 244f/255f, 217f/255f, 1);
			/// <summary>
			/// Static initializers run in textual order, so APP_TINT must stay declared above this
			/// line. Moved below it, APP_TINT would still be null here and type initialization
			/// would fail.
			/// </summary>
			public static readonly CGColor APP_TINT_CGCOLOR = Resources.Colors.APP_TINT.CGColor;

			/// <summary>
			/// Gives 0.2 for red, green and blue directly in the 0–1 range, about 51 on a 0–255
			/// scale, at full opacity.
			/// </summary>
			public static readonly NSColor DEFAULT_TEXT_COLOR = NSColor.FromDeviceRgba(0.2f, 0.2f, 0.2f, 1.0f);
		}

		public static class Strings
		{
			public const string OK = "Ok";
			public const string CANCEL = "Cancel";

			public const string TITLE_TIMEUP_WINDOW = "TimeUp";
			public const string TITLE_POUP_PAYROLL = "Payroll";

			public const string TITLE_EDIT_CLIENT = "Edit Client";
			public const string TITLE_ADD_CLIENT = "New Client";

			public const string TITLE_EXTRA_CATEGORY_BUSINESS = "Choose Options Extras Category"; 

			public const string MESSAGE_CLIENT_MISSING_FIELD = "Required fields not filled in";

			/// <summary>
			/// {0} is a .NET composite-format placeholder; for example, string.Format with the
			/// MORE_ITEM text and 3 gives "Are you sure you want to delete these 3 items?".
			/// </summary>
			public const string MESSAGE_FORMAT_CONFIRM_DELETE_ONE_ITEM = "Are you sure you want to delete {0}?";
			public const string MESSAGE_FORMAT_CONFIRM_DELETE_MORE_ITEM = "Are you sure you want to delete these {0} items?";
			public const string MESSAGE_FORMAT_CAN_NOT_OPEN_DOUCMENT = "There is not application set to open document {0}";

			public const string QUOTE_BASIC = "Quote Basics";
			public const string TRADING_ENTITY = "Trading Entity";
			public const string YEAR_END = "Year End";
			public const string SIC_2007 = "SIC 2007";
			public const string BUSINESS_TYPE = "Business Type";
			public const string AUDIT_RISK_TYPE = "Audit Risk Type";
			public const string ACCOUNTING_SYSTEM = "Accounting System";
			public const string TURNOVER_RANGE = "Turnover Range";
			public const string SERVICE_LEVELS = "Service Levels";
			public const string REQUIRED_FIELD = "Required Field";
            public static string TITLE_PDF_GENERATE_ERROR = "Can not generate pdf now. Please try again later.";

		}

		public static class Images
		{
			/// <summary>
			/// Every image name below writes this prefix out in full rather than building on it, so
			/// changing the prefix means changing each string as well.
			/// </summary>
			public const string RESOURCE_PREFIX = "App.RP.OSX.Resources.";

			/// <summary>
			/// Names follow the embedded-resource form of namespace, folder and file name.
			/// UI.GetApplicationIcon picks the _DISABLE variant when its flag is true.
			/// </summary>
			public const string DARHBOARD_RP_ICON = "App.RP.OSX.Resources.ic_rp_enable.png";
			public const string DARHBOARD_RP_ICON_DISABLE = "App.RP.OSX.Resources.ic_rp_disable.png";

			public const string BTN_MENU = "App.RP.OSX.Resources.Dashboard.png";
			public const string BTN_SETTING = "App.RP.OSX.Resources.Options.png";
			public const string BTN_SYNC = "App.RP.OSX.Resources.Sync.png";
			public const string BTN_EDIT = "App.RP.OSX.Resources.Edit.png";
			public const string BTN_ADD = "App.RP.OSX.Resources.Add.png";
			public const string BTN_BACK = "App.RP.OSX.Resources.Back.png";
			public const string BTN_COMMIT = "App.RP.OSX.Resources.Done.png";
			public const string BTN_OPTION_EXTRA = "App.RP.OSX.Resources.Optional-extras.png";
			public const string BTN_REMOVE = "App.RP.OSX.Resources.Delete_gray.png";
			public const string BTN_PRINT = "App.RP.OSX.Resources.Print.png";
			public const string BTN_EMAIL = "App.RP.OSX.Resources.Email.png";
			public const string BTN_SIGN = "App.RP.OSX.Resources.Sign.png";
			public const string BTN_YOUR_SOLUTION = "App.RP.OSX.Resources.ic_show_solutions.png";
			public const string BTN_CUSTOM_SOLUTION = "App.RP.OSX.Resources.ic_custom_solutions.png";
			public const string BTN_DATA_ENTRY = "App.RP.OSX.Resources.ic_quotes.png";
			public const string BTN_QUESTION_MARK = "App.RP.OSX.Resources.ic_question_mark.png";
			public const string BTN_ADD_GREEN = "App.RP.OSX.Resources.ic_add_green.png";

			public const string IC_CALENDAR = "App.RP.OSX.Resources.ic_calendar.png";
			public const string IC_COMBOBOX_DROPDOWN = "App.RP.OSX.Resources.ic_combobox_dropdown.png";
			public const string IC_DIRECTOR = "App.RP.OSX.Resources.mock-person.png";
			public const string IC_CHECKBOX_UNCHECKED = "App.RP.OSX.Resources.ic_unselected.png";
			public const string IC_CHECKBOX_CHECKED = "App.RP.OSX.Resources.ic_selected.png";

			public const string IMG_SYTEM_BUILDER_DOCUMENT = "App.RP.OSX.Resources.System-Builder-document@2x.png";
			public const string IMG_PROPOSAL = "App.RP.OSX.Resources.Proposal.png";
			public const string IMG_ACCEPTED = "App.RP.OSX.Resources.Accept.png";
			public const string IMG_DATA_ENTRY = "App.RP.OSX.Resources.Data-entry.png";
			public const string IMG_PRICING = "App.RP.OSX.Resources.Pricing.png"; 
			public const string IMG_CUSTOM_SOLUTION = "App.RP.OSX.Resources.Custom-solution.png"; 
			public const string IMG_YOUR_SOLUTION = "App.RP.OSX.Resources.Your-solution.png"; 

			public const string IC_CONFIRM = "App.RP.OSX.Resources.ic_confirm.png";
			public const string IC_DELETE = "App.RP.OSX.Resources.ic_delete.png";

			public const string IMG_RIGHT_ARROW_GRAY = "App.RP.OSX.Resources.Right-arrow-grey.png";
			public const string IMG_RIGHT_ARROW_BLACK = "App.RP.OSX.Resources.Right-arrow-black.png";

			public const string IMG_NEW_DELETE = "App.RP.OSX.Resources.Delete.png";
			public const string IMG_NEW_DOWN_ARROW = "App.RP.OSX.Resources.Down-arrow.png";
			public const string IMG_NEW_EDIT2 = "App.RP.OSX.Resources.Edit2.png";
			public const string IMG_NEW_UP_ARROW = "App.RP.OSX.Resources.Up-arrow.png";
			public const string IMG_NEW_Add = "App.RP.OSX.Resources.ic_add_red-32.png";
		}
	}
}
