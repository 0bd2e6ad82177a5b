/*
 * Constants shared by the macOS UI: a toolbar button inset, user-facing strings and format
 * strings, three device RGB colours, and the manifest names of images embedded in this assembly.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public static class CommonResources
	{
		public static class Sizes {
			/// <summary>
			/// An equal 11.5-point inset on the top, left, bottom and right sides.
			/// </summary>
			public static readonly NSEdgeInsets INSETS_BTN_TOOLBAR = new NSEdgeInsets(11.5f, 11.5f, 11.5f, 11.5f);
		}

		public static class Strings {
			public const string OK = "Ok";
			public const string CANCEL = "Cancel";
			public const string TITLE_TIMEUP_WINDOW = "TimeUp";
			public const string TITLE_POUP_PAYROLL = "Payroll";
			public const string TITLE_EDIT_CLIENT = "Edit Client";
			public const string TITLE_ADD_CLIENT = "New Client";
			public const string TITLE_EXTRA_CATEGORY_BUSINESS = "Choose Options Extras Category";
            /// <summary>
            /// Unlike its neighbours this is a static field, not a const. It can be reassigned at
            /// runtime and is read at each use rather than compiled into callers.
            /// </summary>
            public static string TITLE_PDF_GENERATE_ERROR = "Can not generate pdf now. Please try again later.";
			public const string MESSAGE_CLIENT_MISSING_FIELD = "Required fields not filled in";
			/// <summary>
			/// The {0} placeholder takes the name of the single item being deleted.
			/// </summary>
			public const string MESSAGE_FORMAT_CONFIRM_DELETE_ONE_ITEM = "Are you sure you want to delete {0}?";
			/// <summary>
			/// The {0} placeholder takes the number of items, for example 3 gives "delete these 3
			/// items".
			/// </summary>
			public const string MESSAGE_FORMAT_CONFIRM_DELETE_MORE_ITEM = "Are you sure you want to delete these {0} items?";
            /// <summary>
            /// The {0} placeholder takes the document's name or path.
            /// </summary>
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
            /// A static readonly field, not a const, so callers read it at runtime.
            /// </summary>
            public static readonly string CELL_IDENTIFIER = "Cell";
            /// <summary>
            /// A browser-style user-agent string.
            /// </summary>
            public const string CustomUserAgent = "Mozilla/5.0 AppleWebKit/600.5.17 Version/8.0.5 Safari/600.5.17";
		}

		public static class Colors {
			/// <summary>
			/// FromDeviceRgba takes components from 0 to 1. Multiplying by 255 gives 255, 86 and 85
			/// for red, green and blue, at full opacity.
			/// </summary>
			public static readonly NSColor ITP_APP_TINT = NSColor.FromDeviceRgba (1.0f, 0.3372549f, 0.33333334f, 1.0f);
			/// <summary>
			/// A dark grey; 0.2 of 255 is 51 for each channel.
			/// </summary>
			public static readonly NSColor ITP_DEFAULT_TEXT_COLOR = NSColor.FromDeviceRgba (0.2f, 0.2f, 0.2f, 1.0f);
			/// <summary>
			/// A light grey; 0.92941177 of 255 is 237 for each channel.
			/// </summary>
			public static readonly NSColor TEXTFIELD_BORDER = NSColor.FromDeviceRgba (0.92941177f, 0.92941177f, 0.92941177f, 1f);
		}

		public static class Images {
			/// <summary>
			/// Every image name below begins with this prefix. The names are passed with an
			/// assembly, as in TextFieldWithHint's SetImageResource call, to load the embedded
			/// resource.
			/// </summary>
			public const string RESOURCE_PREFIX = "Lib.OSX.Resources.";
			public const string BTN_QUESTION_MARK = "Lib.OSX.Resources.ic_question_mark.png";
			public const string BTN_MENU =  "Lib.OSX.Resources.Dashboard.png";
			public const string BTN_SETTING = "Lib.OSX.Resources.Options.png";
			public const string BTN_SYNC = "Lib.OSX.Resources.Sync.png";
			public const string BTN_EDIT = "Lib.OSX.Resources.Edit.png";
			public const string BTN_ADD = "Lib.OSX.Resources.Add.png";
			public const string BTN_BACK = "Lib.OSX.Resources.Back.png";
			public const string BTN_COMMIT = "Lib.OSX.Resources.Done.png";
			public const string BTN_REMOVE = "Lib.OSX.Resources.Delete_gray.png";
			public const string BTN_PRINT = "Lib.OSX.Resources.Print.png";
			public const string BTN_EMAIL = "Lib.OSX.Resources.Email.png";
			public const string BTN_SIGN = "Lib.OSX.Resources.Sign.png";
			public const string IMG_SYTEM_BUILDER_DOCUMENT = "Lib.OSX.Resources.System-Builder-document@2x.png";
			public const string IMG_Document_Small = "Lib.OSX.Resources.Document-Small.png";
			public const string IC_CALENDAR = "Lib.OSX.Resources.ic_calendar.png";
			public const string IC_COMBOBOX_DROPDOWN = "Lib.OSX.Resources.ic_combobox_dropdown.png";
			public const string BTN_YOUR_SOLUTION = "Lib.OSX.Resources.ic_show_solutions.png";
			public const string BTN_CUSTOM_SOLUTION = "Lib.OSX.Resources.ic_custom_solutions.png";
			public const string BTN_PRICING = "Lib.OSX.Resources.ic_quotes.png";
			public const string IMG_RIGHT_ARROW_BLACK = "Lib.OSX.Resources.Right-arrow-black.png";
			public const string IMG_HINT_RED = "Lib.OSX.Resources.Hint_Red.png";
			public const string IC_CONFIRM_GREEN = "Lib.OSX.Resources.ic_confirm.png";
			public const string IMG_NEW_EDIT_READ = "Lib.OSX.Resources.Edit2-32.png";
			public const string IC_UPLOAD = "Lib.OSX.Resources.Upload.png";
			public const string IC_UNDO = "Lib.OSX.Resources.Undo.png";
			public const string IC_DOWNLOAD = "Lib.OSX.Resources.Download.png";
            public const string IC_POWER = "Lib.OSX.Resources.Power.png";
            public const string EMAILWORD = "Lib.OSX.Resources.Word.png";
		}
	}
}
