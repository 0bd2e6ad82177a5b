/*
 * Drives the macOS summary screen, which compares tax figures across four columns (default,
 * salary, dividend and your route) and holds the inputs that change them. The controller supplies
 * a Summary and a SummaryInput through Begin and Update, and the Populate methods copy them into
 * the nib's labels, switches, slider and steppers. Each user edit first changes _input, then
 * RequestUpdate passes it back to the controller and redraws both halves of the screen from the
 * result. AwakeFromNib must run before Begin, because Begin enables the extraction buttons that
 * AwakeFromNib collects. Confirmed full extractions run on a background task, and a timer hides
 * the slider's value label one second after the slider was last moved.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;

using Lib.Common;
using Lib.Common.Modes;
using Lib.OSX;
using Lib.OSX.AppCore;
using App.ITP.Common.SummaryMode;

using ExtModel = App.ITP.Common.Externals.Summary;
using ExtInput = App.ITP.Common.Externals.SummaryInput;
using App.ITP.Common.Externals;
using System.Timers;

namespace App.ITP.OSX
{
	[Register ("SummaryModeViewController")]
	public class SummaryModeViewController : CANibViewController, ISummaryModeUserInterface, IModeUserInterface
	{
		#region View Model
		/// <summary>
		/// Supplies data, hints and navigation. Update(ref _input) both returns a new summary and
		/// may alter the input it is given.
		/// </summary>
		private ISummaryModeController _controller;
		string _currencySymbol;
		/// <summary>
		/// Null until Begin runs, so PopulateSummary and PopulateInputs must not run before Begin.
		/// </summary>
		ExtModel _summary;
		ExtInput _input;
		/// <summary>
		/// Hint passed in through Begin. For the warning button it takes priority over the
		/// controller's hint.
		/// </summary>
		Hint _illegalDividendHint;
		/// <summary>
		/// Non-null only while a hide of the slider label is pending. StopTimer resets it to null.
		/// </summary>
		Timer _timer;
		bool _fullExtractionButtonsEnabled;
		/// <summary>
		/// Array index equals each button's Tag, and HanldeButtonClicked switches on that tag: 0 is
		/// salary, 1 is dividend and 2 is your route.
		/// </summary>
		CAButton[] ExtractButtons;
		#endregion

		#region Constructors
		/// <summary>
		/// Passes the view type to the base class, which loads the nib view and connects the
		/// outlets below.
		/// </summary>
		public SummaryModeViewController (ISummaryModeController controller)
			: base(typeof(SummaryModeView), null)
		{
			_controller = controller;
		}
		#endregion

		#region ISummaryModeUserInterface implementation
		/// <summary>
		/// Every field assignment and UI call runs inside one main-thread delegate, so the screen
		/// is never drawn from a half-set state.
		/// </summary>
		public void Begin (string title, string currencySymbol, Summary summary, SummaryInput input, bool fullExtractionButtonsEnabled, Hint illegalDividendHint)
		{
			InvokeOnMainThread (delegate {
				_fullExtractionButtonsEnabled = fullExtractionButtonsEnabled;
				_currencySymbol = currencySymbol;
				_summary = summary;
				_input = input;
				_illegalDividendHint = illegalDividendHint;
				HeaderView.Title = title;
				UpdateButtonSatus ();
				PopulateViews ();
			});
		}

		/// <summary>
		/// The fields are set on the calling thread before dispatching. The delegate reads
		/// whichever summary and input are current when it runs, so this method can be called from
		/// background work.
		/// </summary>
		public void Update (Summary summary, SummaryInput input)
		{
			_summary = summary;
			_input = input;
			InvokeOnMainThread (delegate {
				PopulateSummary ();
				PopulateInputs ();
			});
		}
		/// <summary>
		/// Removing the handler before adding it keeps exactly one handler per button when Begin is
		/// called more than once. When disabled, the handler stays attached, but Enabled is false
		/// and the button is dimmed to half opacity.
		/// </summary>
		private void UpdateButtonSatus ()
		{
			foreach (var item in ExtractButtons) {
				if (_fullExtractionButtonsEnabled) {
					item.Clicked -= HanldeButtonClicked;
					item.Clicked += HanldeButtonClicked;
					item.AlphaValue = 1;
				} else {
					item.AlphaValue = 0.5f;
				}
				item.Enabled = _fullExtractionButtonsEnabled;
			}
		}
		#endregion

		/// <summary>
		/// Hides the base View property with the typed nib view. The cast fails if the nib's root
		/// view is another type.
		/// </summary>
		public new SummaryModeView View {
			get {
				return (SummaryModeView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			HeaderView.BackgroundColor = Resources.Colors.APP_TINT;

			HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
					new HeaderButtonViewModel (ButtonTypeEnum.MODE_HOME_BUTTON, ShowDardboard),
					new HeaderButtonViewModel (ButtonTypeEnum.GO_BACK, GoBack)
				};

			HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[] {
					new HeaderButtonViewModel ("App.ITP.OSX.Resources.PricingMenu@2x.png", GetType ().Assembly, ShowPricing, "Pricing"),
					new HeaderButtonViewModel (ButtonTypeEnum.MODE_DATA_ENTRY, ShowDataEntry, "Data Entry")
				};

			// The order here fixes the tags that HanldeButtonClicked relies on. Reordering the
			// array changes which controller action each button triggers.
			ExtractButtons = new[] { BtnSalary, BtnDividend, BtnYourRoute };

			for (int i = 0; i < ExtractButtons.Length; i++) {
				var item = ExtractButtons [i];
				item.Tag = i;
				item.WantsLayer = true;
				StyleHelper.StyleRoundedButton (item, Resources.Colors.APP_TINT.CGColor, Resources.Sizes.BUTTON_RADIUS, NSFont.BoldSystemFontOfSize (18));
				item.Title = "Full Extraction";
			}

			SwEnteredData.TintColor = Resources.Colors.APP_TINT;
			SwModifiedData.TintColor = Resources.Colors.APP_TINT;
			SwEnteredData.OnChanged += HandleSwitchOnChanged;
			SwModifiedData.OnChanged += HandleSwitchOnChanged;

			// Each button's position becomes its Tag, which is the case that ShowHint switches on.
			// A new hint button must be appended here and given a matching case.
			var hintButtons = new[] { BtnWarningHInt, BtnModifiedDataHint, BtnZeroInCoHint, BtnAdjustSliderHint, BtnDefaultRouteHint, BtnSalaryRouteHint, BtnDividendHint, BtnYourRouteHint };
			for (int i = 0; i < hintButtons.Length; i++) {
				var item = hintButtons [i];
				item.Tag = i;
				StyleHelper.StyleHintButton (item, "App.ITP.OSX.Resources.Hint.png", GetType ().Assembly);
				item.Clicked += ShowHint;
			}

			StepperTaxableProfit.ValueChanged += StepperTaxableProfitValueChanged;
			StepperRequireIncome.ValueChanged += StepperRequireIncomeValueChanged;

			StepperTaxableProfit.TintColor = Resources.Colors.APP_TINT;
			StepperRequireIncome.TintColor = Resources.Colors.APP_TINT;

			lbSliderValue.WantsLayer = true;
			// Border styling is applied only when the layer exists after WantsLayer is set.
			if (lbSliderValue.Layer != null) {
				lbSliderValue.Layer.BorderColor = NSColor.LightGray.CGColor;
				lbSliderValue.Layer.BorderWidth = 1;
				// For example, a label 60 wide gets a radius of 60/2 - 10 = 20.
				lbSliderValue.Layer.CornerRadius = lbSliderValue.Bounds.Width / 2 - 10;
			}
			// Stays hidden until the slider moves and UpdateSliderTooltipPosition shows it.
			lbSliderValue.Hidden = true;


		}

		/// <summary>
		/// Looks up a hint from the sender's Tag. Tag 0 prefers the hint stored by Begin and falls
		/// back to the controller. An unknown tag or a null hint shows nothing.
		/// </summary>
		void ShowHint (object sender, EventArgs e)
		{
			Hint hint = null;
			var bt = sender as CACocoaButton;

			switch (bt.Tag) {
			case 0:
				if (_illegalDividendHint != null) {
					hint = _illegalDividendHint;
				} else {
					hint = _controller.GetIllegalDividendHint ();
				}
				break;
			case 1:
				hint = _controller.GetModifiedDataHint ();
				break;
			case 2:
				hint = _controller.GetZeroInCoHint ();
				break;
			case 3:
				hint = _controller.GetAdjustSliderBarHint ();
				break;
			case 4:
				hint = _controller.GetDefaultRouteHint ();
				break;
			case 5:
				hint = _controller.GetSalaryRouteHint ();
				break;
			case 6:
				hint = _controller.GetDividendRouteHint ();
				break;
			case 7:
				hint = _controller.GetYourRouteRouteHint ();
				break;
			default:
				break;
			}

			if (hint != null) {
				// Shown modally over the view's window, so it blocks input to this screen until it
				// is dismissed.
				HintController.Shared.ShowModal (View.Window, Resources.Colors.APP_TINT, hint);
			}
		}

		void PopulateViews ()
		{
			PopulateInputs ();
			PopulateSummary ();
		}

		/// <summary>
		/// The two switches are always set to opposite states from UseModifiedData. A single
		/// Enabled flag governs both switches and the slider.
		/// </summary>
		void PopulateInputs ()
		{
			SwEnteredData.On = !_input.UseModifiedData;
			SwModifiedData.On = _input.UseModifiedData;
			SwEnteredData.IsEnabled = _input.Enabled;
			SwModifiedData.IsEnabled = _input.Enabled;

			SliderDividend.MinValue = _input.SliderMinValue;
			SliderDividend.MaxValue = _input.SliderMaxValue;
			SliderDividend.IntValue = _input.SliderValue;
			SliderDividend.Enabled = _input.Enabled;

			FormatInputNoZero (LbDividendVal, _input.DividendValue, isCur: true);

			FormatInputNoZero (LbSalaryVal, _input.SalaryValue, isCur: true);

			StepperRequireIncome.Currency = _currencySymbol;
			StepperRequireIncome.Value = _input.RequiredIncome;
			// Resets the step to 500 on every redraw, so each stepper click changes the value by
			// 500.
			StepperRequireIncome.StepperValue = 500;

			StepperTaxableProfit.Currency = _currencySymbol;
			StepperTaxableProfit.Value = _input.TaxableProfit;
			StepperTaxableProfit.StepperValue = 500;
		}

		/// <summary>
		/// Fills the currency labels and then each tax row across the four columns, taken from
		/// DefaultValue, SalaryValue, DividendValue and YourRouteValue.
		/// </summary>
		void PopulateSummary ()
		{
			LbSoleCur.StringValue = _currencySymbol;
			LbSoleCur2.StringValue = _currencySymbol;
			LbSalaryCur.StringValue = _currencySymbol;
			LbSalaryCur2.StringValue = _currencySymbol;
			LbDividendCur.StringValue = _currencySymbol;
			LbDividendCur2.StringValue = _currencySymbol;
			LbYourRouteCur.StringValue = _currencySymbol;
			LbYourRouteCur2.StringValue = _currencySymbol;

			// Writes the same two labels as PopulateInputs. Either method alone leaves the salary
			// and dividend amounts current.
			FormatInputNoZero (LbDividendVal, _input.DividendValue, isCur: true);
			FormatInputNoZero (LbSalaryVal, _input.SalaryValue, isCur: true);

			FormatInputNoZero (LbSoleCorporationTax, _summary.CorporationTax.DefaultValue);
			FormatInputNoZero (LbSoleIncomeTax, _summary.IncomeTax.DefaultValue);
			FormatInputNoZero (LbSoleClassI, _summary.ClassINIC.DefaultValue);
			FormatInputNoZero (LbSoleClassII, _summary.ClassIIPlusIVNIC.DefaultValue);
			FormatInputNoZero (LbSoleTotalTax, _summary.TotalTax.DefaultValue, isCur: true);
			FormatInputNoZero (LbSoleNetInPocket, _summary.NetInPocket.DefaultValue);
			FormatInputNoZero (LbSoleLeftInCompany, _summary.LeftInCompany.DefaultValue);
			FormatInputNoZero (LbSoleTotals, _summary.PotentialTaxSaved.DefaultValue, isCur: true);


			FormatInputNoZero (LbSalaryCorporationTax, _summary.CorporationTax.SalaryValue);
			FormatInputNoZero (LbSalaryIncomeTax, _summary.IncomeTax.SalaryValue);
			FormatInputNoZero (LbSalaryClassI, _summary.ClassINIC.SalaryValue);
			FormatInputNoZero (LbSalaryII, _summary.ClassIIPlusIVNIC.SalaryValue);
			FormatInputNoZero (LbSalaryTotalTax, _summary.TotalTax.SalaryValue, isCur: true);
			FormatInputNoZero (LbSalaryNetInPocket, _summary.NetInPocket.SalaryValue);
			FormatInputNoZero (LbSalaryLeftInCompany, _summary.LeftInCompany.SalaryValue);
			FormatInputNoZero (LbSalaryTotals, _summary.PotentialTaxSaved.SalaryValue, isCur: true);

			FormatInputNoZero (LbDividendCorporationTax, _summary.CorporationTax.DividendValue);
			FormatInputNoZero (LbDividendIncomeTax, _summary.IncomeTax.DividendValue);
			FormatInputNoZero (LbDividendClassI, _summary.ClassINIC.DividendValue);
			FormatInputNoZero (LbDividendClassII, _summary.ClassIIPlusIVNIC.DividendValue);
			FormatInputNoZero (LbDividendTotalTax, _summary.TotalTax.DividendValue, isCur: true);
			FormatInputNoZero (LbDividendNetInPocket, _summary.NetInPocket.DividendValue);
			FormatInputNoZero (LbDividendLeftInCompany, _summary.LeftInCompany.DividendValue);
			FormatInputNoZero (LbDividendTotals, _summary.PotentialTaxSaved.DividendValue, isCur: true);

			FormatInputNoZero (LbYourRouteCorporationTax, _summary.CorporationTax.YourRouteValue);
			FormatInputNoZero (LbYourRouteIncomeTax, _summary.IncomeTax.YourRouteValue);
			FormatInputNoZero (LbYourRouteClassI, _summary.ClassINIC.YourRouteValue);
			FormatInputNoZero (LbYourRouteClassII, _summary.ClassIIPlusIVNIC.YourRouteValue);
			FormatInputNoZero (LbYourRouteTotalTax, _summary.TotalTax.YourRouteValue, isCur: true);
			FormatInputNoZero (LbYourRouteNetInPocket, _summary.NetInPocket.YourRouteValue);
			FormatInputNoZero (LbYourRouteLeftInCompany, _summary.LeftInCompany.YourRouteValue);
			FormatInputNoZero (LbYourRouteTotals, _summary.PotentialTaxSaved.YourRouteValue, isCur: true);

			// The warning panel is visible only when the summary flags an illegal dividend.
			ViewWarning.Hidden = !_summary.ShowIllegalDividend;

			FormatInputNoZero (LbTaxable1, _summary.TaxableProfit, isCur: true);
			FormatInputNoZero (LbRequireIncome1, _summary.RequiredIncome, isCur: true);

		}

		/// <summary>
		/// isCur chooses whether the currency symbol is passed to the formatter. Otherwise null is
		/// passed in its place.
		/// </summary>
		void FormatInputNoZero (NSTextField tf, int value, bool isCur = false)
		{
			tf.StringValue = ViewHelper.FormatPriceNoZeorSpace (value, isCur ? _currencySymbol : null);
		}

		/// <summary>
		/// A null value is formatted as 0.
		/// </summary>
		void FormatInputNoZero (NSTextField tf, int? value, bool isCur = false)
		{
			FormatInputNoZero (tf, value.GetValueOrDefault (), isCur);
		}

		/// <summary>
		/// Calls the controller synchronously on the caller's thread, which is the main thread for
		/// the control handlers here. The input is passed by ref, so the controller's changes to it
		/// land in _input before the redraw.
		/// </summary>
		void RequestUpdate ()
		{
			_summary = _controller.Update (ref _input);
			InvokeOnMainThread (delegate {
				PopulateSummary ();
				PopulateInputs ();
			});
		}

		void ShowDardboard ()
		{
			_controller.ShowDashboard ();
		}

		void GoBack ()
		{
			_controller.ShowMenu ();
		}

		void ShowDataEntry ()
		{
			_controller.ShowDataEntry ();
		}

		void ShowPricing ()
		{
			_controller.ShowPricing ();
		}
		/// <summary>
		/// Asks for confirmation first. RunModal returns 1 for the first button ("OK"), and only
		/// then does the tagged action run on a background task to keep the main thread free.
		/// </summary>
		void HanldeButtonClicked (object sender, EventArgs e)
		{
			NSAlert a = NSAlert.WithMessage ("Warning!", "OK", "Cancel", null,
										"This will reset your modified data. Do you wish to continue?");
			int result = a.RunModal ();
			if (result == 1) {
				var button = sender as CAButton;
				switch (button.Tag) {
				case 0:
					Task.Run (delegate {
						_controller.SalaryZeroInCompanyButton ();
					});
					break;
				case 1:
					Task.Run (delegate {
						_controller.DividendRouteZeroInCompanyButton ();
					});
					break;
				case 2:
					Task.Run (delegate {
						_controller.YourRouteZeroInCompanyButton ();
					});
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Forces the two switches to stay mutually exclusive. It then reads the mode from
		/// SwModifiedData after the toggle, whichever switch was clicked.
		/// </summary>
		void HandleSwitchOnChanged (object sender, EventArgs e)
		{
			var cv = sender as CASwitchView;
			var oppposit = cv == SwEnteredData ? SwModifiedData : SwEnteredData;
			oppposit.On = !cv.On;
			_input.UseModifiedData = SwModifiedData.On;
			RequestUpdate ();
		}

		/// <summary>
		/// Any stepper edit switches to modified data before requesting new figures.
		/// </summary>
		void StepperRequireIncomeValueChanged (object sender, EventArgs e)
		{
			_input.UseModifiedData = true;
			_input.RequiredIncome = StepperRequireIncome.Value;
			RequestUpdate ();
		}

		/// <summary>
		/// Works like the required-income stepper, but writes the taxable profit.
		/// </summary>
		void StepperTaxableProfitValueChanged (object sender, EventArgs e)
		{
			_input.UseModifiedData = true;
			_input.TaxableProfit = StepperTaxableProfit.Value;
			RequestUpdate ();
		}

		/// <summary>
		/// Wired from the nib by this selector name, so renaming the selector breaks the
		/// connection.
		/// </summary>
		[Action ("SliderDividendChanged:")]
		void SliderDividendChanged (NSObject sender)
		{
			_input.SliderValue = SliderDividend.IntValue;
			// Stopping the timer before starting a new one means the label hides one second after
			// the last move rather than the first.
			StopTimer ();
			StartTimer ();
			UpdateSliderTooltipPosition (SliderDividend.IntValue);
			RequestUpdate ();
		}

		void StopTimer ()
		{
			if (_timer != null) {
				_timer.Stop ();
				_timer = null;
			}
		}

		void StartTimer ()
		{
			// Hides the tooltip after one second
			_timer = new Timer (1000);
			// The Elapsed handler runs off the main thread, so HideTooltip marshals its work back
			// to the main thread.
			_timer.Elapsed += HideTooltip;
			_timer.Enabled = true;
		}

		/// <summary>
		/// Runs on a System.Timers thread pool thread, not the main thread, so the label's
		/// Hidden is set from the main thread.
		/// </summary>
		void HideTooltip (object source, ElapsedEventArgs e)
		{
			InvokeOnMainThread (delegate {
				lbSliderValue.Hidden = true;
				// Runs on the main thread, so _timer is cleared on the same thread that StartTimer
				// and StopTimer use.
				StopTimer ();
			});
		}

		/// <summary>
		/// Places the value label above the thumb. For example, with X=100, width 200, range 0–1000
		/// and value 750: offsetPer is 0.75 and x is 100+150-20 = 230. fractionFac is (750-500)/500
		/// = 0.5, which gives a final x of 225.
		/// </summary>
		void UpdateSliderTooltipPosition (int sliderValue)
		{
			var frame = SliderDividend.Frame;
			double sliderRange = (SliderDividend.MaxValue - SliderDividend.MinValue);
			var offset = sliderRange / 2;
			var offsetPer = (double)(sliderValue - SliderDividend.MinValue) / (sliderRange);
			var xMoving = (float)(frame.X + frame.Width * offsetPer) - 20;
			var fractionFac = ((double)sliderValue - offset) / offset;
			xMoving -= (float)(10 * fractionFac);

			// The label sits 20 points above the slider's Y and keeps its own size.
			lbSliderValue.Frame = new RectangleF (xMoving, frame.Y + 20, lbSliderValue.Bounds.Width, lbSliderValue.Bounds.Height);
			lbSliderValue.StringValue = sliderValue.ToString ();
			lbSliderValue.Hidden = false;
		}

		#region Outlets
		/// <summary>
		/// Outlets are connected by the nib loader and stay null until the view has loaded. Code
		/// that reads them must therefore run in or after AwakeFromNib.
		/// </summary>
		[Outlet]
		CACocoaButton BtnAdjustSliderHint { get; set; }

		[Outlet]
		CACocoaButton BtnDefaultRouteHint { get; set; }

		[Outlet]
		CAButton BtnDividend { get; set; }

		[Outlet]
		CACocoaButton BtnDividendHint { get; set; }

		[Outlet]
		CACocoaButton BtnModifiedDataHint { get; set; }

		[Outlet]
		CAButton BtnSalary { get; set; }

		[Outlet]
		CACocoaButton BtnSalaryRouteHint { get; set; }

		[Outlet]
		CACocoaButton BtnWarningHInt { get; set; }

		[Outlet]
		CAButton BtnYourRoute { get; set; }

		[Outlet]
		CACocoaButton BtnYourRouteHint { get; set; }

		[Outlet]
		CACocoaButton BtnZeroInCoHint { get; set; }

		[Outlet]
		NSView DocumentView { get; set; }

		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSTextField LbDividendClassI { get; set; }

		[Outlet]
		NSTextField LbDividendClassII { get; set; }

		[Outlet]
		NSTextField LbDividendCorporationTax { get; set; }

		[Outlet]
		NSTextField LbDividendCur { get; set; }

		[Outlet]
		NSTextField LbDividendCur2 { get; set; }

		[Outlet]
		NSTextField LbDividendIncomeTax { get; set; }

		[Outlet]
		NSTextField LbDividendLeftInCompany { get; set; }

		[Outlet]
		NSTextField LbDividendNetInPocket { get; set; }

		[Outlet]
		NSTextField LbDividendTotals { get; set; }

		[Outlet]
		NSTextField LbDividendTotalTax { get; set; }

		[Outlet]
		NSTextField LbDividendVal { get; set; }

		[Outlet]
		NSTextField LbRequireIncome { get; set; }

		[Outlet]
		NSTextField LbRequireIncome1 { get; set; }

		[Outlet]
		NSTextField LbSalaryClassI { get; set; }

		[Outlet]
		NSTextField LbSalaryCorporationTax { get; set; }

		[Outlet]
		NSTextField LbSalaryCur { get; set; }

		[Outlet]
		NSTextField LbSalaryCur2 { get; set; }

		[Outlet]
		NSTextField LbSalaryII { get; set; }

		[Outlet]
		NSTextField LbSalaryIncomeTax { get; set; }

		[Outlet]
		NSTextField LbSalaryLeftInCompany { get; set; }

		[Outlet]
		NSTextField LbSalaryNetInPocket { get; set; }

		[Outlet]
		NSTextField LbSalaryTotals { get; set; }

		[Outlet]
		NSTextField LbSalaryTotalTax { get; set; }

		[Outlet]
		NSTextField LbSalaryVal { get; set; }

		[Outlet]
		NSTextField lbSliderValue { get; set; }

		[Outlet]
		NSTextField LbSoleClassI { get; set; }

		[Outlet]
		NSTextField LbSoleClassII { get; set; }

		[Outlet]
		NSTextField LbSoleCorporationTax { get; set; }

		[Outlet]
		NSTextField LbSoleCur { get; set; }

		[Outlet]
		NSTextField LbSoleCur2 { get; set; }

		[Outlet]
		NSTextField LbSoleIncomeTax { get; set; }

		[Outlet]
		NSTextField LbSoleLeftInCompany { get; set; }

		[Outlet]
		NSTextField LbSoleNetInPocket { get; set; }

		[Outlet]
		NSTextField LbSoleTotals { get; set; }

		[Outlet]
		NSTextField LbSoleTotalTax { get; set; }

		[Outlet]
		NSTextField LbTaxable1 { get; set; }

		[Outlet]
		NSTextField LbYourRouteClassI { get; set; }

		[Outlet]
		NSTextField LbYourRouteClassII { get; set; }

		[Outlet]
		NSTextField LbYourRouteCorporationTax { get; set; }

		[Outlet]
		NSTextField LbYourRouteCur { get; set; }

		[Outlet]
		NSTextField LbYourRouteCur2 { get; set; }

		[Outlet]
		NSTextField LbYourRouteIncomeTax { get; set; }

		[Outlet]
		NSTextField LbYourRouteLeftInCompany { get; set; }

		[Outlet]
		NSTextField LbYourRouteNetInPocket { get; set; }

		[Outlet]
		NSTextField LbYourRouteTotals { get; set; }

		[Outlet]
		NSTextField LbYourRouteTotalTax { get; set; }

		[Outlet]
		NSSegmentedControl SegmentRequireIncome { get; set; }

		[Outlet]
		NSSegmentedControl SegmentTaxable { get; set; }

		[Outlet]
		NSSlider SliderDividend { get; set; }

		[Outlet]
		CAStepper StepperRequireIncome { get; set; }

		[Outlet]
		CAStepper StepperTaxableProfit { get; set; }

		[Outlet]
		CASwitchView SwEnteredData { get; set; }

		[Outlet]
		CASwitchView SwModifiedData { get; set; }

		[Outlet]
		NSView ViewWarning { get; set; }
		#endregion
	}
}
