/*
 * Shows three price options, each with a switch and a report button, and is driven by a controller
 * through IShowPricesModeUserInterface. Begin stores the title, editability, currency, company
 * size, option list and two callbacks, then fills the view. After that, every change goes through
 * a callback that returns a fresh option list, which replaces _options before FillPriceOptions
 * redraws. The mode switch asks the solution provider for a new list, each option switch reports
 * its option as the selected one, and each document button opens a modal that builds a report for
 * that option. The header buttons route to the controller's dashboard and illustration screens.
 */
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System;
using Lib.OSX.AppCore;
using Lib.Common.Modes;
using App.RP.Common.ShowPricesMode;
using App.RP.Common.Externals;
using System.Collections.Generic;
using Lib.Common.PDF;
using static App.RP.OSX.Resources;
using Lib.OSX.PDF;
using Lib.OSX;

namespace App.RP.OSX
{
	/// <summary>
	/// Register exposes the class to the Objective-C runtime under this name so the nib can refer
	/// to it.
	/// </summary>
	[Register("ShowPricesModeViewController")]
	public class ShowPricesModeViewController : CANibViewController, IShowPricesModeUserInterface
	{
		/// <summary>
		/// Passed with every amount to Helper.FormatNoZeroes.
		/// </summary>
		string _currencySymbol;
		/// <summary>
		/// The switches, the document buttons and the fill read indexes 0 to 2 of this list. It is
		/// replaced whole by each callback result and is not edited in place here.
		/// </summary>
		IList<PriceOption> _options;
		/// <summary>
		/// When false, the third option's tax amount is hidden instead of shown.
		/// </summary>
		bool _isLargeCompany;
		/// <summary>
		/// Called with the inverse of the mode switch's state, and returns the new option list.
		/// </summary>
		Func<bool, IList<PriceOption>> _updateSolutionProvider;
		/// <summary>
		/// Called with the option whose switch changed, and returns the whole updated list.
		/// </summary>
		Func<PriceOption, IList<PriceOption>> _updateSeletedPriceOption;
		/// <summary>
		/// Gates all four switches in FillPriceOptions; the document buttons ignore it.
		/// </summary>
		bool _editable;

		public ShowPricesModeViewController (IShowPricesModeController controller) : base(typeof(ShowPricesModeView), null)
		{
			// The controller handles navigation and report generation.
			Controller = controller;
		}

		public IShowPricesModeController Controller{ get; private set; }

		#region ANibViewController

		protected override void Intialize ()
		{
			base.Intialize ();
		}

		public override void UpdateTitleView ()
		{
			base.UpdateTitleView ();
			// A null title shows as an empty label.
			HeaderView.LabelTitle.StringValue = Title ?? String.Empty;
		}

		#endregion

		#region Outlets

		[Outlet]
		CACocoaButton BtnDocAdvanced { get; set; }

		[Outlet]
		CACocoaButton BtnDocPremium { get; set; }

		[Outlet]
		CACocoaButton BtnDocPremiumPlus { get; set; }

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSTextField LblAdvancedAmountOfTax { get; set; }

		[Outlet]
		NSTextField LblAdvancedInvestion { get; set; }

		[Outlet]
		NSTextField LblPremiumAmountOfTax { get; set; }

		[Outlet]
		NSTextField LblPremiumInvestion { get; set; }

		[Outlet]
		NSTextField LblPremiumPlusAmountOfTax { get; set; }

		[Outlet]
		NSTextField LblPremiumPlusInvestion { get; set; }

		[Outlet]
		NSTextField op1Des { get; set; }

		[Outlet]
		NSTextField op1LbAmountTax { get; set; }

		[Outlet]
		NSTextField op1LbInvestment { get; set; }

		[Outlet]
		NSTextField op1Title { get; set; }

		[Outlet]
		NSTextField op2Des { get; set; }

		[Outlet]
		NSTextField op2LbAmountTax { get; set; }

		[Outlet]
		NSTextField op2LbInvestment { get; set; }

		[Outlet]
		NSTextField op2Title { get; set; }

		[Outlet]
		NSTextField op3Des { get; set; }

		[Outlet]
		NSTextField op3LbAmountTax { get; set; }

		[Outlet]
		NSTextField op3LbInvestment { get; set; }

		[Outlet]
		NSTextField op3Title { get; set; }

		[Outlet]
		CASwitchView SwitchAdvanced { get; set; }

		[Outlet]
		CASwitchView SwitchDocPremium { get; set; }

		[Outlet]
		CASwitchView SwitchMode { get; set; }

		[Outlet]
		CASwitchView SwitchPremiumPlus { get; set; }

		/// <summary>
		/// Disposes each connected outlet and nulls it, so later access sees null and not a
		/// disposed object.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (SwitchAdvanced != null) {
				SwitchAdvanced.Dispose ();
				SwitchAdvanced = null;
			}

			if (SwitchPremiumPlus != null) {
				SwitchPremiumPlus.Dispose ();
				SwitchPremiumPlus = null;
			}

			if (SwitchDocPremium != null) {
				SwitchDocPremium.Dispose ();
				SwitchDocPremium = null;
			}

			if (BtnDocAdvanced != null) {
				BtnDocAdvanced.Dispose ();
				BtnDocAdvanced = null;
			}

			if (BtnDocPremium != null) {
				BtnDocPremium.Dispose ();
				BtnDocPremium = null;
			}

			if (BtnDocPremiumPlus != null) {
				BtnDocPremiumPlus.Dispose ();
				BtnDocPremiumPlus = null;
			}

			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (LblAdvancedAmountOfTax != null) {
				LblAdvancedAmountOfTax.Dispose ();
				LblAdvancedAmountOfTax = null;
			}

			if (LblAdvancedInvestion != null) {
				LblAdvancedInvestion.Dispose ();
				LblAdvancedInvestion = null;
			}

			if (LblPremiumAmountOfTax != null) {
				LblPremiumAmountOfTax.Dispose ();
				LblPremiumAmountOfTax = null;
			}

			if (LblPremiumInvestion != null) {
				LblPremiumInvestion.Dispose ();
				LblPremiumInvestion = null;
			}

			if (LblPremiumPlusAmountOfTax != null) {
				LblPremiumPlusAmountOfTax.Dispose ();
				LblPremiumPlusAmountOfTax = null;
			}

			if (LblPremiumPlusInvestion != null) {
				LblPremiumPlusInvestion.Dispose ();
				LblPremiumPlusInvestion = null;
			}

			if (op1Des != null) {
				op1Des.Dispose ();
				op1Des = null;
			}

			if (op1LbAmountTax != null) {
				op1LbAmountTax.Dispose ();
				op1LbAmountTax = null;
			}

			if (op1LbInvestment != null) {
				op1LbInvestment.Dispose ();
				op1LbInvestment = null;
			}

			if (op1Title != null) {
				op1Title.Dispose ();
				op1Title = null;
			}

			if (op2Des != null) {
				op2Des.Dispose ();
				op2Des = null;
			}

			if (op2LbAmountTax != null) {
				op2LbAmountTax.Dispose ();
				op2LbAmountTax = null;
			}

			if (op2LbInvestment != null) {
				op2LbInvestment.Dispose ();
				op2LbInvestment = null;
			}

			if (op2Title != null) {
				op2Title.Dispose ();
				op2Title = null;
			}

			if (op3Des != null) {
				op3Des.Dispose ();
				op3Des = null;
			}

			if (op3LbAmountTax != null) {
				op3LbAmountTax.Dispose ();
				op3LbAmountTax = null;
			}

			if (op3LbInvestment != null) {
				op3LbInvestment.Dispose ();
				op3LbInvestment = null;
			}

			if (op3Title != null) {
				op3Title.Dispose ();
				op3Title = null;
			}

			if (SwitchMode != null) {
				SwitchMode.Dispose ();
				SwitchMode = null;
			}
		}

		#endregion

		#region ANibContentView

		/// <summary>
		/// Handlers are added here without being removed first, so this must run once per instance
		/// or each change would fire twice.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Home goes to the dashboard and back goes to the illustration screen, both through
			// the controller.
			HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
				new HeaderButtonViewModel(ButtonTypeEnum.GoHome, ShowDashboard, true),
				new HeaderButtonViewModel(ButtonTypeEnum.GoBack, GoBack, true),
			};

			// Styling runs here and again in ViewDidMoveToWindow whenever the view joins a window.
			StyleView ();

			SwitchMode.OnChanged += (sender, e) => {
				UpdatePricingBySwitch();
			};

			// Each switch captures a fixed index: Advanced is 0, PremiumPlus is 1 and DocPremium
			// is 2. These match the labels FillPriceOptions writes for each option.
			SwitchAdvanced.OnChanged += (sender, e) => {
				SelectPriceOption(0);
			};

			SwitchPremiumPlus.OnChanged += (sender, e) => {
				SelectPriceOption(1);
			};

			SwitchDocPremium.OnChanged += (sender, e) => {
				SelectPriceOption(2);
			};

			// The buttons use the same mapping as the switches: Advanced is 0, PremiumPlus is 1
			// and Premium is 2.
			BtnDocAdvanced.Clicked += (sender, e) => {
				SelectDocumentPriceOption(0);
			};

			BtnDocPremiumPlus.Clicked += (sender, e) => {
				SelectDocumentPriceOption(1);
			};

			BtnDocPremium.Clicked += (sender, e) => {
				SelectDocumentPriceOption(2);
			};
		}
		#endregion

		/// <summary>
		/// Index 0, 1 and 2 map to the first, second and third option in the list. The callback
		/// returns the whole new list, which replaces the cached one before the view is refilled.
		/// </summary>
		private void SelectPriceOption(int index)
		{
			// The option is read from the current list before the callback replaces that list, so
			// the callback receives the object from the old list.
			var option = _options[index];
			_options = _updateSeletedPriceOption(option);
			FillPriceOptions ();
		}

		/// <summary>
		/// The report is produced lazily, inside the modal's callback, for the option captured when
		/// the button was pressed.
		/// </summary>
		private void SelectDocumentPriceOption(int index)
		{
			var option = _options[index];
			// The option's button title becomes the modal's title. The delegate returns the report
			// data paired with its file name.
			DocumentModalView.NewInstance.Show (Colors.APP_TINT, option.ButtonTitle, () => {
				string fileName;
				// GenerateReport fills fileName through the out parameter.
				var data = Controller.GenerateReport (option, out fileName);
				return new Tuple<string, string>(data, fileName);
			});
		}

		/// <summary>
		/// Styling is applied again each time the view joins a window. A null window means it was
		/// removed, so nothing is restyled.
		/// </summary>
		public override void ViewDidMoveToWindow (NSView view)
		{
			base.ViewDidMoveToWindow (view);
			if (view.Window != null) {
				StyleView ();
			}
		}

		/// <summary>
		/// Gives all three report buttons the same document icon and all four switches the app
		/// tint.
		/// </summary>
		private void StyleView()
		{
			StyleDocButton (BtnDocAdvanced);
			StyleDocButton (BtnDocPremiumPlus);
			StyleDocButton (BtnDocPremium);

			SwitchMode.TintColor = Colors.APP_TINT;
			SwitchAdvanced.TintColor = Colors.APP_TINT;
			SwitchPremiumPlus.TintColor = Colors.APP_TINT;
			SwitchDocPremium.TintColor = Colors.APP_TINT;
		}

		private void StyleDocButton(CACocoaButton button)
		{
			// The icon is resolved against the assembly of CommonResources and not this app's
			// assembly, because the resource name belongs to the shared library.
			StyleHelper.StyleHintButton(button, "Lib.OSX.Resources.Document-Small.png", typeof(CommonResources).Assembly);
		}

		#region IShowPricesModeUserInterface

		/// <summary>
		/// All state is set on the main thread before the first fill. The mode switch shows on when
		/// the screen is not reached from your solutions, and its off state is what is passed to
		/// the solution provider.
		/// </summary>
		public void Begin(string title, bool editable, String currencySymbol, bool isLargeCompany, IList<PriceOption> options, bool isFromYourSolutions, Func<bool, IList<PriceOption>> updateSolutionProvider, Func<PriceOption, IList<PriceOption>> updateSeletedPriceOption)
		{
			// Every field is assigned before FillPriceOptions, so the fill sees this call's values
			// and not stale ones.
			InvokeOnMainThread (() => {
				Title = title;
				_editable = editable;
				_currencySymbol = currencySymbol;
				_isLargeCompany = isLargeCompany;
				_options = options;
				_updateSolutionProvider = updateSolutionProvider;
				_updateSeletedPriceOption = updateSeletedPriceOption;
				// For example, isFromYourSolutions true turns SwitchMode off. A later toggle on
				// then calls the provider with false.
				SwitchMode.On = !isFromYourSolutions;
				FillPriceOptions ();
			});
		}

		#endregion

		#region IShowPricesModeUserInterface

		public IPDFTool CreatePDFTool()
		{
			// Each call returns a new PDFTool.
			return new PDFTool ();
		}

		#endregion

		private void GoBack()
		{
			Controller.ShowIllustration ();
		}

		private void ShowDashboard()
		{
			Controller.ShowDashboard ();
		}

		#region Private

		/// <summary>
		/// Expects at least three options; indexes 0 to 2 are read without checks. Label names do
		/// not follow screen order: option 1 uses the PremiumPlus labels and option 2 uses the
		/// Premium ones.
		/// </summary>
		private void FillPriceOptions()
		{
			// Only the switches follow the editable flag, so the report buttons stay usable when
			// editing is off.
			SwitchAdvanced.IsEnabled = _editable;
			SwitchDocPremium.IsEnabled = _editable;
			SwitchPremiumPlus.IsEnabled = _editable;
			SwitchMode.IsEnabled = _editable;

			op1Title.StringValue = _options [0].Title;
			op1Des.StringValue = _options [0].Description;
			// Captions are written on every fill, so a caption changed for the third option never
			// leaks into options one and two.
			op1LbAmountTax.StringValue = "This option could save you this amount of tax:";
			op1LbInvestment.StringValue = "Your investment in this option is just:";
			// Each amount is formatted with the currency symbol that Begin cached.
			LblAdvancedAmountOfTax.StringValue = Helper.FormatNoZeroes (_options [0].AmountOfTaxSaved, _currencySymbol);
			LblAdvancedInvestion.StringValue = Helper.FormatNoZeroes (_options [0].AmountInvestment, _currencySymbol);
			SwitchAdvanced.On = _options [0].Selected;

			op2Title.StringValue = _options [1].Title;
			op2Des.StringValue = _options [1].Description;
			op2LbAmountTax.StringValue = "This option could save you this amount of tax:";
			op2LbInvestment.StringValue = "Your investment in this option is just:";
			LblPremiumPlusInvestion.StringValue = Helper.FormatNoZeroes (_options [1].AmountInvestment, _currencySymbol);
			LblPremiumPlusAmountOfTax.StringValue = Helper.FormatNoZeroes (_options [1].AmountOfTaxSaved, _currencySymbol);
			SwitchPremiumPlus.On = _options [1].Selected;

			op3Title.StringValue = _options [2].Title;
			op3Des.StringValue = _options [2].Description;
			LblPremiumInvestion.StringValue = Helper.FormatNoZeroes (_options [2].AmountInvestment, _currencySymbol);
			op3LbInvestment.StringValue = "Your investment in this option is just:";
			SwitchDocPremium.On = _options [2].Selected;

			// For a company that is not large, the third option's tax amount is hidden by alpha,
			// not by clearing it, so a value from an earlier large-company fill stays in the
			// field. The else branch sets the text but leaves alpha as it is.
			if (!_isLargeCompany) {
				op3LbAmountTax.StringValue = "This option won’t save you any tax it but it will take away all the hassle of paperwork.";
				LblPremiumAmountOfTax.AlphaValue = 0;
			} else {
				// Restores the tax caption that the small-company branch replaced on an earlier
				// fill.
				op3LbAmountTax.StringValue = "This option could save you this amount of tax:";
				LblPremiumAmountOfTax.StringValue = Helper.FormatNoZeroes (_options [2].AmountOfTaxSaved, _currencySymbol);
			}
		}

		/// <summary>
		/// The provider runs on the calling thread, but the view refill is queued to the main
		/// thread.
		/// </summary>
		private void UpdatePricingBySwitch()
		{
			// The provider gets the inverse of SwitchMode: switch on passes false. This matches
			// Begin, where on means the screen was not reached from your solutions.
			_options = _updateSolutionProvider (!SwitchMode.On);
			BeginInvokeOnMainThread (() => {
				FillPriceOptions ();
			});
		}

		#endregion
	}
}
