/*
 * Builds a scrollable comparison table: a caption column, then one right-aligned column of figures
 * per solution, with separator lines drawn across all columns. Build places the "Company costs"
 * title, the caption column and each solution column from left to right, then sizes itself around
 * them. Rows line up across columns only because both column builders add the same rows in the
 * same order with the same margins. BuildHeaderColumn records separator offsets in a list that
 * Build creates first, reads afterwards and then clears.
 */
using System;
using System.Drawing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib;
using Lib.OSX;
using App.RP.Common.ShowYourSolutionMode;
using Lib.OSX.AppCore;
using Lib.Common;
using App.RP.Common.Externals;
using System.Collections.Generic;

namespace App.RP.OSX
{
	public class ShowYourSolutionModeContentView : CABackgroundColorView
	{

		#region Constructors

		public ShowYourSolutionModeContentView()
		{
			Initialize();
		}

		public ShowYourSolutionModeContentView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ShowYourSolutionModeContentView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{

		}

		#endregion
		// So that it's flipped to Origin at UL
		public override bool IsFlipped
		{
			get { return true; }
		}

		/// <summary>
		/// Gap above the first row of each column, and below the "Individual costs" heading.
		/// </summary>
		private const int HeaderMargin = 15;
		private const int ItemMargin = 2;
		/// <summary>
		/// Gap below the last row of a block; a separator is drawn 10 points into it, halfway down.
		/// </summary>
		private const int SeperateSpacing = 20;
		/// <summary>
		/// Together with SpacingToHintButton this makes the 29-point shift used to align values
		/// under a hinted title.
		/// </summary>
		private const int HintButtonSize = 24;
		private const int SpacingToHintButton = 5;


		/// <summary>
		/// Separator offsets measured down from the top of the caption column. The list exists only
		/// during Build, so BuildHeaderColumn must not run outside it.
		/// </summary>
		List<float> _listSeperateVerticalCordinates;

		public void Build(IShowYourSolutionModeController controller, string currencySymbol, IList<Solution> solutions)
		{
			this._listSeperateVerticalCordinates = new List<float> ();

			RectangleF f;

			var fullWorkingTitle = CreateHeaderLabel("Company costs");
			fullWorkingTitle.SizeToFit();

			f = fullWorkingTitle.Frame;
			f.X = 49;
			f.Y = 40;
			fullWorkingTitle.Frame = f;
			AddSubview(fullWorkingTitle);

			var headerColumn = this.BuildHeaderColumn(controller, currencySymbol);
			f = headerColumn.Frame;
			f.X = 49;
			// This view is flipped, so Bottom (Y plus height) is the title's lower edge, and the
			// columns start right below it.
			f.Y = fullWorkingTitle.Frame.Bottom;
			headerColumn.Frame = f;
			this.AddSubview(headerColumn);

			// Tracks the tallest column so the view can hold all of them.
			float height = headerColumn.Bounds.Height;

			float x = headerColumn.Frame.Right;

			foreach (var solution in solutions)
			{
				var solutionColumn = this.BuildSolutionColumn(controller, solution);
				f = solutionColumn.Bounds;
				f.X = x;
				f.Y = fullWorkingTitle.Frame.Bottom;
				solutionColumn.Frame = f;
				AddSubview(solutionColumn);
				// Each column starts at the previous right edge: a caption column ending at 300
				// and columns 170 and 200 wide give x = 470, then 670.
				x += f.Width;
				height = Math.Max(height, f.Height);
			}

			// Adds 100 points of right padding, plus 40 above and 50 below the tallest column.
			// This frame gives the scroll view its document size.
			var totalWidth = x + 100;
			var totalHeight = 40 + height + 50;

			this.Frame = new RectangleF(0, 0, totalWidth, totalHeight);

			foreach (var floatValue in _listSeperateVerticalCordinates)
			{
				// Each line runs from the left margin to the full width at the recorded offset
				// below the title, so it crosses every solution column.
				NSBox seperatorLine = new NSBox
				{
					Frame = new RectangleF(49, fullWorkingTitle.Frame.Bottom + floatValue, totalWidth - 49, 5),
					Title = string.Empty
				};
				AddSubview(seperatorLine);
			}

			_listSeperateVerticalCordinates = null;
		}

		/// <summary>
		/// Adds the captions top-down, records a separator offset after each block that ends with
		/// SeperateSpacing, then sizes and mirrors the column. Adding or moving a caption needs the
		/// same change in BuildSolutionColumn.
		/// </summary>
		CABackgroundColorView BuildHeaderColumn(IShowYourSolutionModeController controller, string currencySymbol)
		{
			var contentView = new CABackgroundColorView();

			var fullWorking = this.CreateBoldLabel($"Full Working ({currencySymbol})");
			var profitBeforeDirector = CreateLabel("Profit before director's salary");
			var lessDirectorSalary = CreateLabel("Less: Director's salary");
			var lessEmployerNicWas = CreateLabel("Less: Employer's NIC was");
			var existingProfitChargerable = CreateBoldLabel("Existing profit chargeable to corporation tax");
			var lessBonus = CreateLabel("Less: Bonus");
			var lessEmployerNic2 = CreateLabel("Less: Employer's NIC");
			var lessThirdPartyFees = CreateLabel("Less: Third party fees (estimate)");
			var lessInterestOnLoan = CreateLabel("Less: Interests on loan accounts");
			var lessHedgeFundTrade = CreateLabel("Less: Alpha Index Trades");
			var revisedProfitChargerable = CreateBoldLabel("Revised profit chargeable to corporation tax");
			var corporationTax = CreateLabel("Corporation tax");
			var dividend = CreateLabel("Dividend");
			var retainedProfit = CreateBoldLabel("Retained profit");
			var individualCost = CreateHeaderLabel("Individual costs");
			var effectiveRatePersonalTax = CreateLabel("Effective rate of personal tax");
			var additionalEmpNic = CreateLabel("Additional employees' NIC");
			var additionalPersonalTax = CreateLabel("Additional personal tax");
			var thirdPartyPersonalTax = CreateLabel("Third party personal fees");
			var netAmountReceived = CreateBoldLabel("Net amount recieved");
			var effectiveTax = CreateBoldLabel("Effective tax rate on extraction - incl fees (%)");
			var potentialTaxSaving = CreateHeaderLabel("Potential tax saving", true);

			fullWorking.SizeToFit();
			profitBeforeDirector.SizeToFit();
			lessDirectorSalary.SizeToFit();
			lessEmployerNicWas.SizeToFit();
			existingProfitChargerable.SizeToFit();
			lessBonus.SizeToFit();
			lessEmployerNic2.SizeToFit();
			lessThirdPartyFees.SizeToFit();
			lessInterestOnLoan.SizeToFit();
			lessHedgeFundTrade.SizeToFit();
			revisedProfitChargerable.SizeToFit();
			corporationTax.SizeToFit();
			dividend.SizeToFit();
			retainedProfit.SizeToFit();
			individualCost.SizeToFit();
			effectiveRatePersonalTax.SizeToFit();
			additionalEmpNic.SizeToFit();
			additionalPersonalTax.SizeToFit();
			thirdPartyPersonalTax.SizeToFit();
			netAmountReceived.SizeToFit();
			effectiveTax.SizeToFit();
			potentialTaxSaving.SizeToFit();

			float y = HeaderMargin;
			y = this.AddRow(contentView, fullWorking, y, ItemMargin);
			y = this.AddRow(contentView, profitBeforeDirector, y, ItemMargin);
			y = this.AddRow(contentView, lessDirectorSalary, y, ItemMargin);
			y = this.AddRow(contentView, lessEmployerNicWas, y, SeperateSpacing);
			// y is 20 points below the last row, so y - 10 centres the line in the gap: a row
			// ending at 180 gives y = 200 and a line at 190.
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, existingProfitChargerable, y, ItemMargin);
			y = this.AddRow(contentView, lessBonus, y, ItemMargin);
			y = this.AddRow(contentView, lessEmployerNic2, y, ItemMargin);
			y = this.AddRow(contentView, lessThirdPartyFees, y, ItemMargin);
			y = this.AddRow(contentView, lessInterestOnLoan, y, ItemMargin);
			y = this.AddRow(contentView, lessHedgeFundTrade, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, revisedProfitChargerable, y, ItemMargin);
			y = this.AddRow(contentView, corporationTax, y, ItemMargin);
			y = this.AddRow(contentView, dividend, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, retainedProfit, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, individualCost, y, HeaderMargin);
			// AddHintRow advances y as much as AddRow does, so this caption stays level with the
			// plain value row in each solution column.
			y = this.AddHintRow(contentView, effectiveRatePersonalTax, controller.GetEffectiveRatePersonalTaxHint(), y, ItemMargin);

			y = this.AddRow(contentView, additionalEmpNic, y, ItemMargin);
			y = this.AddRow(contentView, additionalPersonalTax, y, ItemMargin);
			y = this.AddRow(contentView, thirdPartyPersonalTax, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, netAmountReceived, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			y = this.AddRow(contentView, effectiveTax, y, SeperateSpacing);
			_listSeperateVerticalCordinates.Add(y - 10);

			// The heading is first placed as a plain row, then moved into a hint holder, so y
			// advances twice for it.
			y = this.AddRow(contentView, potentialTaxSaving, y, ItemMargin);
			y = this.AddHintRow(contentView, potentialTaxSaving, controller.GetPotentialTaxSavingYourSolutionsHint(), y, ItemMargin);

			// The width comes from this one caption plus 10, not from the widest row.
			contentView.Frame = new RectangleF(0, 0, existingProfitChargerable.Bounds.Width + 10, y);

			// Turns top-down positions into bottom-up ones within height y, e.g. with y=500 a
			// 17-high row at Y=15 moves to 468, so the first row ends up at the top.
			foreach (NSView view in contentView.Subviews)
			{
				var eachViewFrame = view.Frame;
				eachViewFrame.Y = y - eachViewFrame.Y - eachViewFrame.Height;
				view.Frame = eachViewFrame;
			}

			return contentView;
		}

		/// <summary>
		/// Builds one solution's figures row for row in step with BuildHeaderColumn, then mirrors
		/// the column, right-aligns it and sets its width.
		/// </summary>
		CABackgroundColorView BuildSolutionColumn(IShowYourSolutionModeController controller, Solution solution)
		{

			var title = this.CreateBoldLabel(solution.Title);
			var profitBeforeDirector = CreateLabel(solution.ProfitBeforeDirectorSalary);
			var lessDirectorSalary = CreateLabel(solution.LessDirectorSalary);
			var lessEmployerNicWas = CreateLabel(solution.LessEmployersNICWas);
			var existingProfitChargerable = CreateBoldLabel(solution.ExistingProfitChareableToCorporationTax);
			var lessBonus = CreateLabel(solution.LessBonus);
			var lessEmployerNic2 = CreateLabel(solution.LessEmployersNIC);
			var lessThirdPartyFees = CreateLabel(solution.LessThirdPartyFees);
			var lessInterestOnLoan = CreateLabel(solution.LessInterestOnLoanAccounts);
			var lessHedgeFundTrade = CreateLabel(solution.LessHedgeFundTrade);
			var revisedProfitChargerable = CreateBoldLabel(solution.RevisedProfitChareableToCorporationTax);
			var corporationTax = CreateLabel(solution.LessCorporationTax);
			var dividend = CreateLabel(solution.LessDividend);
			var retainedProfit = CreateBoldLabel(solution.RetainedProfit);
			// A hidden placeholder in the same slot as the "Individual costs" heading, so the rows
			// beneath stay level.
			var individualCost = CreateHeaderLabel("Individual cost");
			individualCost.Hidden = true;
			var effectiveRatePersonalTax = CreateLabelPercent(solution.EffectiveRateOfPersonalTax);
			var additionalEmpNic = CreateLabel(solution.AdditionalEmployeesNIC);
			var additionalPersonalTax = CreateLabel(solution.AdditionalPersonalTax);
			var thirdPartyPersonalTax = CreateLabel(solution.ThirdPartyPersonalFees);
			var netAmountReceived = CreateBoldLabel(solution.NetAmountRecieved);
			// Formatted directly, so a zero rate shows as a percentage rather than "-".
			var effectiveTax = CreateBoldLabel(solution.EffectiveTaxRateOnExtractionIncludingFees.ToString("P"));
			// Only a positive saving is shown, as a grouped whole number (12345.6 gives 12,346);
			// zero or less gives "-".
			var potentialTaxSaving = CreateHeaderLabel(solution.PotentialTaxSaving > 0 ? $"{solution.PotentialTaxSaving:#,0}" : "-", true);

			title.SizeToFit();
			profitBeforeDirector.SizeToFit();
			lessDirectorSalary.SizeToFit();
			lessEmployerNicWas.SizeToFit();
			existingProfitChargerable.SizeToFit();
			lessBonus.SizeToFit();
			lessEmployerNic2.SizeToFit();
			lessThirdPartyFees.SizeToFit();
			lessInterestOnLoan.SizeToFit();
			lessHedgeFundTrade.SizeToFit();
			revisedProfitChargerable.SizeToFit();
			corporationTax.SizeToFit();
			dividend.SizeToFit();
			retainedProfit.SizeToFit();
			individualCost.SizeToFit();
			effectiveRatePersonalTax.SizeToFit();
			additionalEmpNic.SizeToFit();
			additionalPersonalTax.SizeToFit();
			thirdPartyPersonalTax.SizeToFit();
			netAmountReceived.SizeToFit();
			effectiveTax.SizeToFit();
			potentialTaxSaving.SizeToFit();

			var contentView = new CABackgroundColorView();

			float y = 0;
			var hasHint = false;

			// The checks run in this order and the first match picks the hint, so a title
			// containing both "Bonus" and "Dividend" gets the bonus hint. Matching is
			// case-sensitive.
			if (solution.Title.Contains("Bonus"))
			{
				y = this.AddHintRow(contentView, title, controller.GetBonusHint(), HeaderMargin, ItemMargin);
				hasHint = true;
			}
			else if (solution.Title.Contains("Dividend"))
			{
				y = this.AddHintRow(contentView, title, controller.GetDividendHint(), HeaderMargin, ItemMargin);
				hasHint = true;
			}
			else if (solution.Title.Contains("Interest"))
			{
				y = this.AddHintRow(contentView, title, controller.GetInterestHint(), HeaderMargin, ItemMargin);
				hasHint = true;
			}
			else if (solution.Title.Contains("Alpha Index Trades"))
			{
				y = this.AddHintRow(contentView, title, controller.GetAlphaIndexTradesHint(), HeaderMargin, ItemMargin);
				hasHint = true;
			}
			else
			{
				y = this.AddRow(contentView, title, HeaderMargin, ItemMargin);
			}

			y = this.AddRow(contentView, profitBeforeDirector, y, ItemMargin);
			y = this.AddRow(contentView, lessDirectorSalary, y, ItemMargin);
			y = this.AddRow(contentView, lessEmployerNicWas, y, SeperateSpacing);
			y = this.AddRow(contentView, existingProfitChargerable, y, ItemMargin);
			y = this.AddRow(contentView, lessBonus, y, ItemMargin);
			y = this.AddRow(contentView, lessEmployerNic2, y, ItemMargin);
			y = this.AddRow(contentView, lessThirdPartyFees, y, ItemMargin);
			y = this.AddRow(contentView, lessInterestOnLoan, y, ItemMargin);
			y = this.AddRow(contentView, lessHedgeFundTrade, y, SeperateSpacing);
			y = this.AddRow(contentView, revisedProfitChargerable, y, ItemMargin);
			y = this.AddRow(contentView, corporationTax, y, ItemMargin);
			y = this.AddRow(contentView, dividend, y, SeperateSpacing);
			y = this.AddRow(contentView, retainedProfit, y, SeperateSpacing);
			y = this.AddRow(contentView, individualCost, y, HeaderMargin);
			y = this.AddRow(contentView, effectiveRatePersonalTax, y, ItemMargin);
			y = this.AddRow(contentView, additionalEmpNic, y, ItemMargin);
			y = this.AddRow(contentView, additionalPersonalTax, y, ItemMargin);
			y = this.AddRow(contentView, thirdPartyPersonalTax, y, SeperateSpacing);
			y = this.AddRow(contentView, netAmountReceived, y, SeperateSpacing);
			y = this.AddRow(contentView, effectiveTax, y, SeperateSpacing);
			// The saving figure sits 25 points below the running y.
			y = this.AddRow(contentView, potentialTaxSaving, y + 25, ItemMargin);

			float width = 0;

			// Mirrors positions as in the caption column and finds the widest subview. A hinted
			// title is a plain NSView holder, so it is not realigned here.
			foreach (NSView view in contentView.Subviews)
			{
				var eachViewFrame = view.Frame;
				eachViewFrame.Y = y - eachViewFrame.Y - eachViewFrame.Height;
				view.Frame = eachViewFrame;

				if (view is NSTextField)
				{
					var eachViewTextField = view as NSTextField;
					eachViewTextField.Alignment = NSTextAlignment.Right;
				}
				width = Math.Max(width, view.Bounds.Width);
			}

			// At least 170 points, otherwise the widest row plus 50: widest 90 gives 170, widest
			// 150 gives 200.
			width = Math.Max(170, width + 50);
			int shift = hasHint ? 29 : 0;

			// The first subview holds the title
			var subviews = contentView.Subviews;
			// Right-aligns each row to the column width. Rows after a hinted title move left by
			// 29: with width 200, a 60-wide value gets X = 111 and ends at 171, where the title's
			// label ends.
			for (int i = 0; i < subviews.Length; i++)
			{
				var view = subviews[i];
				var eachViewFrame = view.Frame;
				if (i == 0)
				{
					eachViewFrame.X = width - eachViewFrame.Width;
				}
				else
				{
					eachViewFrame.X = width - eachViewFrame.Width - shift;
				}
				view.Frame = eachViewFrame;
			}

			contentView.Frame = new RectangleF(0, 0, width, y);

			return contentView;
		}

		// Add to parent => parent have top-left coordinator
		float AddRow(NSView parent, NSView row, float y, int bottomMargin)
		{
			// Places the row at (0, y) at its own size and returns the next row's Y: y=15, height
			// 17, margin 2 gives 34.
			var eachRow = row.Bounds;
			eachRow.Y = y;
			eachRow.X = 0;
			row.Frame = eachRow;
			parent.AddSubview(row);
			return y + eachRow.Height + bottomMargin;
		}


		/// <summary>
		/// Wraps the row and a hint button in a holder that is as tall as the taller of the two. y
		/// still advances only by the label height plus bottomMargin. Example: label 17, y=100,
		/// margin 2: AddRow gets 93 and returns 119, then the holder moves back to Y=100.
		/// </summary>
		float AddHintRow(NSView parent, NSView row, Hint hint, float y, int bottomMargin)
		{
			var bound = row.Bounds.Size;
			float hintButtonSize = HintButtonSize;
			float width = bound.Width + SpacingToHintButton + hintButtonSize;
			float height = Math.Max(bound.Height, hintButtonSize);
			var buttonHint = new CACocoaButton
			{
				Frame = new RectangleF(width - hintButtonSize, 0, hintButtonSize, hintButtonSize)
			};

			// Each button captures its own hint and passes itself, so the hint opens on the
			// button's window.
			buttonHint.Clicked += (sender, e) =>
			{
				var button = (NSView)sender;
				HintUIHelper.SharedInstance.ShowModal(button, hint);
			};
			StyleHelper.StyleHintButton(buttonHint, "App.RP.OSX.Resources.ic_question_mark.png", this.GetType().Assembly);
			// Centres the label vertically in the holder, e.g. (24 - 17) / 2 = 3.5.
			row.Frame = new RectangleF(
				0,
				(height - bound.Height) / 2,
				bound.Width,
				bound.Height);

			var newHolder = new NSView();
			newHolder.Frame = new RectangleF(0, 0, width, height);
			newHolder.AddSubview(row);
			newHolder.AddSubview(buttonHint);

			y = this.AddRow(parent, newHolder, y + bound.Height - height, bottomMargin);

			var newHolderFrame = newHolder.Frame;
			newHolderFrame.Y = newHolderFrame.Y + height - bound.Height;
			newHolder.Frame = newHolderFrame;

			return y;
		}

		/// <summary>
		/// Set after StyleLabel, so the tint replaces the default text colour. The label is 17
		/// points and not bold unless asked.
		/// </summary>
		NSTextField CreateHeaderLabel(string text, bool bold = false, float fontSize = 17f)
		{
			NSTextField output = CreateLabel(text, bold, fontSize);
			output.TextColor = Resources.Colors.APP_TINT;
			return output;
		}

		NSTextField CreateBoldLabel(string text)
		{
			return CreateLabel(text, true);
		}

		/// <summary>
		/// Zero and negative values both show "-".
		/// </summary>
		NSTextField CreateBoldLabel(double value)
		{
			string text = "-";
			if (value > 0)
			{
				text = value.FormatNoZeroes();
			}
			return CreateBoldLabel(text);
		}

		NSTextField CreateLabel(string text, bool bold = false, float fontSize = 14f)
		{
			// Null text becomes empty. With no background or border, the field reads as plain
			// text.
			NSTextField output = new NSTextField { StringValue = text ?? string.Empty, DrawsBackground = false, Bordered = false };
			StyleLabel(output, bold, fontSize);
			return output;
		}

		/// <summary>
		/// Only zero shows "-"; negatives are formatted, e.g. -1234.4 gives -1,234.
		/// </summary>
		NSTextField CreateLabel(double value, bool bold = false, float fontSize = 14f)
		{
			string text = "-";
			if (value != 0)
			{
				text = value.FormatNoZeroes();
			}
			return CreateLabel(text, bold, fontSize);
		}

		/// <summary>
		/// "p" formats like "P", e.g. 0.2 shows as 20.00 with a percent sign.
		/// </summary>
		NSTextField CreateLabelPercent(double value, bool bold = false, float fontSize = 14f)
		{
			string text = "-";
			if (value != 0)
			{
				text = value.ToString("p");
			}
			return CreateLabel(text, bold, fontSize);
		}

		/// <summary>
		/// Makes the label read-only and unselectable. Bold uses the bold system font, otherwise
		/// the label font; both use the default text colour.
		/// </summary>
		void StyleLabel(NSTextField textField, bool bold, float fontSize)
		{
			textField.Editable = false;
			textField.Selectable = false;
			if (bold)
			{
				textField.Font = NSFont.BoldSystemFontOfSize(fontSize);
				textField.TextColor = Resources.Colors.DEFAULT_TEXT_COLOR;
			}
			else
			{
				textField.Font = NSFont.LabelFontOfSize(fontSize);
				textField.TextColor = Resources.Colors.DEFAULT_TEXT_COLOR;
			}
		}
	}
}
