/*
 * Holds the state every table cell field shares; new fields start with a black tint, enabled,
 * visible and with no bottom line.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.Common;


namespace Lib.OSX
{
	public abstract class BaseCellField
	{
		protected BaseCellField()
		{
			TintColor = NSColor.Black;
			BottomLineVisible = false;
			Enabled = true;
			IsVisible = true;
		}

		/// <summary>
		/// The lower-cased full type name, which the table source uses as the reuse identifier when
		/// asking for a view.
		/// </summary>
		public string CellId { get{ return this.GetType().ToString().ToLower(); }  }

		public bool ShouldSelectRow{ get; set;}

		public string Title { get; set; }

		public Action<string> ActionTitleChanged { get; set; }

		public NSColor TintColor { get; set; }

		public bool BottomLineVisible {get;set;}

		public bool Enabled { get; set; }

		public bool IsVisible {get;set;}

		public Hint Hint { get; set; }
	}
}
