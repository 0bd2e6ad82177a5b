/*
 * Edits one MortgageReference in place. Begin stores the model and its provider callbacks, fills
 * the controls from the model, builds the derived total and loan displays, and then sets whether
 * the controls are enabled. While the view is in a window, edits to the text fields or the switch
 * go through OnUserChangeValueOfProject. That handler copies every control back into the model
 * through UpdateViewToModel and refreshes only the displays the edited control affects. The
 * _willIgnoreViewEvent flag blocks these handlers until Begin has finished populating. The Back
 * button commits the model and passes it to the controller.
 */
using System;

using MonoMac.Foundation;
using MonoMac.AppKit;

using Lib.OSX;
using Lib.OSX.AppCore;
using Lib.Common.Modes;

using App.JalvaVan.Common.ModifyMortgageReferenceMode;
using App.JalvaVan.Common.Externals;

namespace App.JalvaVan.OSX
{
	[Register ("ModifyMortgageReferenceModeViewController")]
	public partial class ModifyMortgageReferenceModeViewController :  CANibViewController, IModifyMortgageReferenceModeUserInterface
	{

		/// <summary>
		/// Starts true so that no view event can write into _project or call the providers before
		/// Begin has supplied them.
		/// </summary>
		private bool _willIgnoreViewEvent = true;

		/// <summary>
		/// UpdateTotalPanel calls the total and tag-line providers without a null check, so Begin
		/// must supply both; the investment provider may be null, which yields an empty investment
		/// line.
		/// </summary>
		private Func<MortgageReference, double> _totalProvider;
		private Func<MortgageReference, bool> _tagLineVisibleProvider;
		/// <summary>
		/// The model is mutated directly by UpdateViewToModel, so the controller receives this same
		/// instance in ModifyComplete.
		/// </summary>
		private MortgageReference _project;
		private string _currencySymbol;
		private Func<MortgageReference, string> _investmentLineProvider;
		private bool _enabled;
		
		public ModifyMortgageReferenceModeViewController (IModifyMortgageReferenceModeController controller)
			: base (typeof (ModifyMortgageReferenceModeView))
		{
	
			Controller = controller;
		}

		public IModifyMortgageReferenceModeController Controller { get; private set; }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Tab order runs from description to loan amount to property value.
			TextFieldLoadAmount.NextKeyView = TextFieldValueAmount;
			ViewHelper.SetupTextField (TextFieldDescription);
			TextFieldDescription.NextKeyView = TextFieldLoadAmount;
		}
		
		public override void ViewDidMoveToWindow (NSView view)
		{
			// Handlers are detached before being reattached, so repeated moves between windows
			// don't stack duplicate EditingEnded subscriptions, and a view that has left its
			// window stops writing to the model.
			base.ViewDidMoveToWindow (view);
			TextFieldDescription.EditingEnded -= OnUserChangeValueOfProject;

			TextFieldLoadAmount.EditingEnded -= OnUserChangeValueOfProject;
			TextFieldValueAmount.EditingEnded -= OnUserChangeValueOfProject;
			SwitchViewEnableFastTrack.OnChanged -= OnUserChangeValueOfProject;

			if (View.Window != null) {
				TextFieldDescription.EditingEnded += OnUserChangeValueOfProject;

				TextFieldLoadAmount.EditingEnded += OnUserChangeValueOfProject;
				TextFieldValueAmount.EditingEnded += OnUserChangeValueOfProject;
				SwitchViewEnableFastTrack.OnChanged += OnUserChangeValueOfProject;
			}

			TextFieldLoadAmount.Changed += Lib.OSX.DisplayUtils.TextFieldPriceValueChanged;
			TextFieldValueAmount.Changed += Lib.OSX.DisplayUtils.TextFieldPriceValueChanged;
		
		}

		private void OnDescriptionChanged (object sender, EventArgs e)
		{
			UpdateViewToModel ();
		}



		void OnUserChangeValueOfProject (object sender, EventArgs e)
		{
			if (_willIgnoreViewEvent) {
				return;
			}

			UpdateViewToModel ();

			// A handler can receive an NSNotification as its sender, so it is unwrapped to the
			// control that raised it before the identity comparisons below.
			if (sender is NSNotification) {
				sender = ((NSNotification)sender).Object; 
			}

			// Only the two amount fields change the loan-to-value figure; the total panel also
			// depends on the fast-track switch through _totalProvider, while a description edit
			// refreshes neither.
			if ((sender == TextFieldLoadAmount) || (sender == TextFieldValueAmount)) {
				UpdateLoanTextFields ();
			}
			
			if ((sender == TextFieldLoadAmount) || (sender == TextFieldValueAmount) || (sender == SwitchViewEnableFastTrack)) {
				UpdateTotalPanel ();
			}
		}

		public override void UpdateTitleView ()
		{
			base.UpdateTitleView ();
			if (HeaderView == null) {
				return;
			}
			HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}

		private void GoToDashboard ()
		{
			if (Controller == null) {
				return;
			}
			Controller.ShowDashboard ();
		}

		private void GoBack ()
		{
			// Back does nothing until Begin has supplied a model.
			if (_project == null) {
				return;
			}

			UpdateViewToModel ();
			// Times ModifyComplete in milliseconds for debug output only.
			DateTime now = DateTime.Now;
			Controller.ModifyComplete (_project);
			DebugUtils.WriteLine ("Mortgagement: " + (DateTime.Now - now).TotalMilliseconds);
		}

		public void Begin (
			string title,
			string salesTaxSuffix,
			string currencySymbol,
			string tagLine, 
			bool showDashboard,
			MortgageReference project,
			Func<MortgageReference, double> totalProvider,
			Func<MortgageReference, bool> tagLineVisibleProvider,
			Func<MortgageReference, string> investmentLineProvider, 
			bool enabled)
		{
			// Setting field values and switch state below must not fire the handlers and write
			// half-populated values back; the flag is cleared only after the derived displays are
			// built.
			_willIgnoreViewEvent = true;
			_tagLineVisibleProvider = tagLineVisibleProvider;
			_totalProvider = totalProvider;
			_investmentLineProvider = investmentLineProvider;
			_project = project;
			_currencySymbol = currencySymbol;
			_enabled = enabled;

			// Menu goes to the dashboard. Back commits the edits first through GoBack.
			if (showDashboard) {

				HeaderView.LeftHeaderButtonViewModels = new[] {
					new HeaderButtonViewModel (ButtonTypeEnum.Menu, Lib.OSX.WeakSubscription.Weak.WeakAction (GoToDashboard)),
					new HeaderButtonViewModel (ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction (GoBack)),
				};

			} else {
				HeaderView.LeftHeaderButtonViewModels = new[] {
					new HeaderButtonViewModel (ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction (GoBack)),
				};
			}

			Title = title;

			TextFieldDescription.StringValue = project.Description;
		
			TextFieldCurrencySymbol1.StringValue = currencySymbol;
			TextFieldCurrencySymbol2.StringValue = currencySymbol;
			TextFieldTagLine.StringValue = tagLine ?? string.Empty;

			SwitchViewEnableFastTrack.SetOn (_project.FastTrack, false, true);
			// The two radio cells are set as complements of one flag; UpdateViewToModel reads only
			// the monthly cell back.
			ButtonRadioMonthly.State = _project.MonthlyNotUpFront ? NSCellStateValue.On : NSCellStateValue.Off;
			ButtonRadioUpFront.State = _project.MonthlyNotUpFront ? NSCellStateValue.Off : NSCellStateValue.On;

			UpdateTotalPanel ();
			UpdateLoanTextFields ();

			_willIgnoreViewEvent = false;
			// Disabling affects input only: Back still runs UpdateViewToModel and commits whatever
			// the controls hold.
			TextFieldDescription.Enabled = _enabled;
			TextFieldLoadAmount.Enabled = _enabled;
			TextFieldValueAmount.Enabled = _enabled;
			SwitchViewEnableFastTrack.IsEnabled = _enabled;

			ButtonRadioMonthly.Enabled = _enabled;
			ButtonRadioUpFront.Enabled = _enabled;
		}

		[Action ("OnMatrixRadioPaymentValueChanged:")]
		void OnMatrixRadioPaymentValueChanged (NSObject sender)
		{
			if (_willIgnoreViewEvent) {
				return;
			}

			// The model update is queued on the main thread instead of running inside the action,
			// so the radio cells are read after this action returns.
			BeginInvokeOnMainThread (() => {
				UpdateViewToModel ();
				UpdateTotalPanel ();
			});
		}

		private void UpdateTotalPanel ()
		{
			// With symbol "£" the field reads "£ " followed by FormatPrice of the provider's
			// total.
			TextFieldTotalPrice.StringValue = _currencySymbol + " " + DisplayUtils.FormatPrice (_totalProvider (_project));
			TextFieldTagLine.Hidden = !_tagLineVisibleProvider (_project);
			TextFieldInvestmentLine.StringValue = _investmentLineProvider != null ? _investmentLineProvider (_project) : string.Empty;
		}

	
		void UpdateLoanTextFields ()
		{
			// Writing the model values back replaces what the user typed with the formatted form
			// of what was parsed.
			TextFieldLoadAmount.StringValue = DisplayUtils.FormatPrice (_project.AmountBorrowed);
			TextFieldValueAmount.StringValue = DisplayUtils.FormatPrice (_project.ValueOfProperty);
			double loanToValueRate = _project.LoanToValue ();
			
			// The ratio is shown as it comes from LoanToValue with no scaling, so it must already
			// be a percentage; 62.5 shows as "62.5%" and 80 as "80.0%".
			TextFieldLoanTextValue.StringValue = loanToValueRate.ToString ("N1") + "%";
		}

		private void UpdateViewToModel ()
		{
			// Every control is copied back on each call, so an edit to any single field also
			// commits the current state of all the others.
			_project.Description = ViewHelper.GetText (TextFieldDescription);
			_project.AmountBorrowed = DisplayUtils.ParsePrice (TextFieldLoadAmount.StringValue, _project.AmountBorrowed); 
			_project.ValueOfProperty = DisplayUtils.ParsePrice (TextFieldValueAmount.StringValue, _project.ValueOfProperty);
			_project.FastTrack = SwitchViewEnableFastTrack.On;
			_project.MonthlyNotUpFront = ButtonRadioMonthly.State == NSCellStateValue.On;
		}


	}
}
