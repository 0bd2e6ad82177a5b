/*
 * Holds the app's shared constants: toolbar button insets, two colors, user-facing strings and the
 * names of image resources. Image names are built as RESOURCE_PREFIX plus a file name. The cell
 * views pass them with an assembly to SetImageResource, so changing the prefix changes every image
 * name at once.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using App.JalvaVan.Common;

namespace App.JalvaVan.OSX
{
	public static class Resources
	{
		public static class Sizes
		{
			/// <summary>
			/// The same inset of 11.5 on all four sides.
			/// </summary>
			public static readonly NSEdgeInsets INSETS_BTN_TOOLBAR = new NSEdgeInsets (11.5f, 11.5f, 11.5f, 11.5f);
		}

		public static class Colors
		{
			/// <summary>
			/// Components are device RGB in the 0 to 1 range with alpha 1, so the color is fully
			/// opaque.
			/// </summary>
			public static readonly NSColor APP_TINT = NSColor.FromDeviceRgba (0.31372549f, 0.76078431f, 0.81960784f, 1f);
			public static readonly NSColor DEFAULT_TEXT_COLOR = NSColor.FromDeviceRgba (0.2f, 0.2f, 0.2f, 1f);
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
			public const string TITLE_SELECT_DOCUMENT = "Select a document";
			public const string MESSAGE_CLIENT_MISSING_FIELD = "Required fields not filled in";
			/// <summary>
			/// These format strings take one argument at {0}. For example,
			/// string.Format(MESSAGE_FORMAT_CONFIRM_DELETE_MORE_ITEM, 3) gives "Are you sure you
			/// want to delete these 3 items?".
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

			/// <summary>
			/// Unlike the other strings this is a static field, not a const, so it is read at run
			/// time and can be reassigned.
			/// </summary>
			public static string TITLE_PDF_GENERATE_ERROR = "Can not generate pdf now. Please try again later.";
		}

		public static class Images
		{
			/// <summary>
			/// Every image constant below starts with this prefix. For example, IMG_YOUR_TAX
			/// becomes App.JalvaVan.OSX.Resources.Your-tax.png.
			/// </summary>
			public const string RESOURCE_PREFIX = "App.JalvaVan.OSX.Resources.";
			public const string DARHBOARD_TIMEUP_ICON = RESOURCE_PREFIX + "timeup_64x64@2x.png";
			public const string DARHBOARD_TIMEUP_ICON_DISABLE = RESOURCE_PREFIX + "timeup_disable_64x64@2x.png";

			public const string TIMEUP_ICON = RESOURCE_PREFIX + "timeup_64x64.png";
			public const string TIMEUP_ICON_DISABLE = RESOURCE_PREFIX + "timeup_disable_64x64.png";

			public const string BTN_MENU = RESOURCE_PREFIX + "Dashboard.png";
			public const string BTN_SETTING = RESOURCE_PREFIX + "Options.png";
			public const string BTN_SYNC = RESOURCE_PREFIX + "Sync.png";
			public const string BTN_EDIT = RESOURCE_PREFIX + "Edit.png";
			public const string BTN_ADD = RESOURCE_PREFIX + "Add.png";
			public const string BTN_BACK = RESOURCE_PREFIX + "Back.png";
			public const string BTN_COMMIT = RESOURCE_PREFIX + "Done.png";
			public const string BTN_OPTION_EXTRA = RESOURCE_PREFIX + "Optional-extras.png";
			public const string BTN_REMOVE = RESOURCE_PREFIX + "Delete_gray.png";
			public const string BTN_PREVIOUS_ARROW = RESOURCE_PREFIX + "Left-arrow.png";
			public const string BTN_PREVIOUS_ARROW_DISABLE = RESOURCE_PREFIX + "Left-arrow-grey.png";
			public const string BTN_NEXT_ARROW = RESOURCE_PREFIX + "Right-arrow.png";
			public const string BTN_NEXT_ARROW_DISABLE = RESOURCE_PREFIX + "Right-arrow-grey.png";
			public const string BTN_PRINT = RESOURCE_PREFIX + "Print.png";
			public const string BTN_EMAIL = RESOURCE_PREFIX + "Email.png";
			public const string BTN_SIGN = RESOURCE_PREFIX + "Sign.png";


			public const string IMG_YOUR_BUSINESS = RESOURCE_PREFIX + "Your-business.png";
			public const string IMG_SPECICAL_PROJECT = RESOURCE_PREFIX + "Special-projects.png";
			public const string IMG_MORGAGE_REFERENCE = RESOURCE_PREFIX + "Morgage-reference.png";
			public const string IMG_PROPOSAL = RESOURCE_PREFIX + "Proposal.png";
			public const string IMG_ACCEPTED = RESOURCE_PREFIX + "Accept.png";

			public const string IMG_SYNCHRONIZING = RESOURCE_PREFIX + "synchronizing.png";
			public const string IMG_SYTEM_BUILDER_DOCUMENT = RESOURCE_PREFIX + "System-Builder-document@2x.png";


			public const string IMG_OPTIONS_EDIT = RESOURCE_PREFIX + "Edit2.png";
			public const string IMG_OPTIONS_DOWN_ARROW = RESOURCE_PREFIX + "Down-arrow.png";
			public const string IMG_OPTIONS_UP_ARROW= RESOURCE_PREFIX + "Up-arrow.png";
			public const string IMG_OPTIONS_DELETE = RESOURCE_PREFIX + "Delete.png";

			/// <summary>
			/// Has the same file name as BTN_NEXT_ARROW_DISABLE, so both constants name one
			/// resource.
			/// </summary>
			public const string IMG_RIGHT_ARROW_GRAY = RESOURCE_PREFIX + "Right-arrow-grey.png";

			/// <summary>
			/// The cell views switch between this arrow and the gray one depending on whether the
			/// panel is enabled.
			/// </summary>
			public const string IMG_RIGHT_ARROW_BLACK = RESOURCE_PREFIX + "Right-arrow-black.png";

			public const string IC_CALENDAR = RESOURCE_PREFIX + "ic_calendar.png";
			public const string IC_COMBOBOX_DROPDOWN = RESOURCE_PREFIX + "ic_combobox_dropdown.png";

			public const string IMG_YOUR_TAX = RESOURCE_PREFIX + "Your-tax.png";

			/// <summary>
			/// Used for the editing cell's move up, move down and delete buttons.
			/// </summary>
			public const string IMG_QUOTE_UP = RESOURCE_PREFIX + "Quote-Up.png";
			public const string IMG_QUOTE_DOWN = RESOURCE_PREFIX + "Quote-Down.png";
			public const string IMG_QUOTE_DELETE = RESOURCE_PREFIX + "Quote-Delete.png";
		}

	}
}
