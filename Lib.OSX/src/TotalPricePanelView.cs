/*
 * Each of the two PriceRow objects owns a caption, an amount and a detail label, all added
 * directly to the panel. UpdateDetails hands each row its text, amount and details; the row
 * decides which labels are hidden, and then the panel lays the rows out again. LayoutRows places
 * only the visible rows, so the panel's shape follows both its size and what UpdateDetails last
 * showed. Layout runs at start-up, on every frame-size change, on Layout and after each update.
 */
using System;
using System.Drawing;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	/// <summary>
	/// Bottom panel of the quote menus showing up to two totals, each as a caption, an amount with
	/// the currency and sales tax suffix, and a detail line. Built in code.
	/// </summary>
	[Register("TotalPricePanelView")]
	public class TotalPricePanelView : CABackgroundColorView
	{
		const float RowHeight = 24f;
		const float DetailsHeight = 16f;
		const float Margin = 10f;

		private NSColor _tintColor;
		private PriceRow _firstRow;
		private PriceRow _secondRow;

		public TotalPricePanelView()
		{
			Initialize();
		}

		public TotalPricePanelView(RectangleF frame) : base(frame)
		{
			Initialize();
		}

		public TotalPricePanelView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public TotalPricePanelView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{
			// The field is set directly rather than through TintColor, so amount labels keep the
			// NSLabel default colour until TintColor is assigned.
			_tintColor = NSColor.Black;
			_firstRow = new PriceRow(this);
			_secondRow = new PriceRow(this);
			AutoresizesSubviews = false;
			LayoutRows();
		}

		/// <summary>
		/// Colour of the amounts.
		/// </summary>
		public NSColor TintColor
		{
			get { return _tintColor; }
			set {
				_tintColor = value ?? NSColor.Black;
				_firstRow.SetTint(_tintColor);
				_secondRow.SetTint(_tintColor);
			}
		}

		public NSTextField FirstRowTitleLabel { get { return _firstRow.Title; } }
		public NSTextField FirstRowValueLabel { get { return _firstRow.Value; } }
		public NSTextField FirstRowDetailsLabel { get { return _firstRow.Details; } }
		public NSTextField SecondRowTitleLabel { get { return _secondRow.Title; } }
		public NSTextField SecondRowValueLabel { get { return _secondRow.Value; } }
		public NSTextField SecondRowDetailsLabel { get { return _secondRow.Details; } }

		/// <summary>
		/// A row with neither caption nor amount is hidden. Amounts are whole currency units, e.g.
		/// 1500 with "£" and "+VAT" shows "£1,500 +VAT".
		/// </summary>
		public void UpdateDetails(string firstRowText, double firstRowValue, string secondRowText, double secondRowValue,
			string currencySymbol, string salesTaxSuffix, string firstRowDetails, string secondRowDetails)
		{
			_firstRow.Update(firstRowText, firstRowValue, currencySymbol, salesTaxSuffix, firstRowDetails);
			_secondRow.Update(secondRowText, secondRowValue, currencySymbol, salesTaxSuffix, secondRowDetails);
			LayoutRows();
		}

		public override void SetFrameSize(SizeF newSize)
		{
			base.SetFrameSize(newSize);
			LayoutRows();
		}

		public override void Layout()
		{
			base.Layout();
			LayoutRows();
		}

		/// <summary>
		/// Visible rows are stacked from the top; the amount takes the right half of its row and
		/// the detail line sits under the caption.
		/// </summary>
		private void LayoutRows()
		{
			// Returns while the rows are not yet built, so a resize or layout that arrives before
			// Initialize has finished does nothing.
			if (_firstRow == null || _secondRow == null)
				return;
			var bounds = Bounds;
			float width = Math.Max(0, bounds.Width - 2 * Margin);
			// Frames count y upward from the bottom edge, so stacking starts at the top margin and
			// moves down: a height of 80 gives top = 70.
			float top = bounds.Height - Margin;
			foreach (var row in new[] { _firstRow, _secondRow }) {
				// Update always sets Title.Hidden and Value.Hidden together, so the caption alone
				// tells whether the row is shown; a hidden row takes no space.
				if (row.Title.Hidden)
					continue;
				// Continuing the example, a first row with details is 40 high, so y = 30, the
				// caption and amount sit at 46–70 and the details at 30–46; a second row without
				// details then gets y = 6.
				float height = RowHeight + (row.Details.Hidden ? 0 : DetailsHeight);
				float y = top - height;
				row.Title.Frame = new RectangleF(Margin, y + height - RowHeight, width / 2, RowHeight);
				row.Value.Frame = new RectangleF(Margin + width / 2, y + height - RowHeight, width / 2, RowHeight);
				row.Details.Frame = new RectangleF(Margin, y, width, DetailsHeight);
				top = y;
			}
		}

		/// <summary>
		/// The row only builds and fills its labels; once created they stay in the panel, and the
		/// row never removes them.
		/// </summary>
		class PriceRow
		{
			public readonly NSTextField Title;
			public readonly NSTextField Value;
			public readonly NSTextField Details;

			public PriceRow(NSView parent)
			{
				Title = new NSLabel { Font = NSFont.SystemFontOfSize(15f), BackgroundColor = NSColor.Clear, Hidden = true };
				Value = new NSLabel { Font = NSFont.BoldSystemFontOfSize(18f), BackgroundColor = NSColor.Clear, Alignment = NSTextAlignment.Right, Hidden = true };
				Details = new NSLabel { Font = NSFont.SystemFontOfSize(11f), BackgroundColor = NSColor.Clear, TextColor = NSColor.FromWhite(0.4f, 1f), Hidden = true };
				parent.AddSubview(Title);
				parent.AddSubview(Value);
				parent.AddSubview(Details);
			}

			public void SetTint(NSColor tint)
			{
				Value.TextColor = tint;
			}

			public void Update(string text, double value, string currencySymbol, string salesTaxSuffix, string details)
			{
				// A row shows when it has a caption or a non-zero amount. Empty text with 0 hides
				// the row even when details are given.
				bool visible = !string.IsNullOrEmpty(text) || value != 0;
				Title.StringValue = text ?? string.Empty;
				// The suffix is joined with one space only when it is non-empty, so a missing
				// suffix leaves no trailing space.
				Value.StringValue = ViewHelper.FormatPriceNoZeorSpace(value, currencySymbol ?? string.Empty)
					+ (string.IsNullOrEmpty(salesTaxSuffix) ? string.Empty : " " + salesTaxSuffix);
				Details.StringValue = details ?? string.Empty;
				Title.Hidden = !visible;
				Value.Hidden = !visible;
				// Empty details hide only the detail line, which shrinks the row to RowHeight in
				// LayoutRows.
				Details.Hidden = !visible || string.IsNullOrEmpty(details);
			}
		}
	}
}
