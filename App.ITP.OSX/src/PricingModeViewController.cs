/*
 * Drives a pricing screen: a tax-saving summary, up to three service-level switches each with a
 * document button, an optional goodwill section and a solicitor switch. AwakeFromNib styles the
 * outlets and gathers them into arrays. Begin stores the controller's values on the main thread
 * and calls PopulateViews, which fills the text, hooks the handlers and then calls
 * ReloadServiceLevels. When a switch changes, every switch state is copied into _serviceLevels and
 * passed with the solicitor state through _serviceLevelUpdater, and the labels are rebuilt from
 * the returned array. Document buttons open a DocumentModalView with a loader that returns a path
 * and an error.
 */
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using Lib.OSX.AppCore;
using App.ITP.Common.PricingMode;
using System.Linq;
using App.ITP.Common.Externals;
using static App.ITP.OSX.Resources;
using static App.ITP.Common.Internals.IllustrationOptions;
using Lib.Common.PDF;
using Lib.OSX;
using App.ITP.Common;
namespace App.ITP.OSX
{
	[Register("PricingModeViewController")]
	public partial class PricingModeViewController : CANibViewController, IPricingModeUserInterface
	{
		#region Consts
		const string FirstLineText = "Based upon expected profits of {0} and a required income of {1} with your preferred mix of salary and dividend you cold save as much as {2} in tax every single year by forming a limited company, and over 10 years that could be amount to about {3}.";
		const string SecondLineText = "If you would like us to deal with all the work associated with setting up your limited company we would be delighted to give you a fixed price for the work so that you know exactly what it will cost.";
		const string ServiceLevelText = "Our {0} incorporation service is {1} and this is what you get";
		const string AddSolicitorText = "If you would like to a Solicitor to be involved in the incorporation process and ensure all legal aspects are covered";
		#endregion

		#region Private Variables
		private IPricingModeController _controller;

		private string _currencySymbol;
		private ServiceLevel[] _serviceLevels;
		private bool _addSolicitor;
		private float _expectedProfit;
		private float _requiredIncome;
		private float _savedAmount;
		private bool _displayGoodwillSection;
		/// <summary>
		/// Called with the current levels and the solicitor switch state, and returns the array
		/// that replaces _serviceLevels.
		/// </summary>
		private Func<ServiceLevel[], bool, ServiceLevel[]> _serviceLevelUpdater;

		private int _goodwill;
		private double _goodwillSaving;
		private double _goodwillAdditionalInvestment;
		private PlanningOptionsOnGoodwill _selectedPlanningOption;

		/// <summary>
		/// Parallel to _serviceLevels by index: element i of each array belongs to service level i.
		/// </summary>
		private NSTextField[] _lbStars;
		private CASwitchView[] _btnStars;
		private CACocoaButton[] _btnDocuments;

		private bool _enabled;
		#endregion

		public PricingModeViewController(IPricingModeController controller)
			: base(typeof(PricingModeView), (string)null)
		{
			_controller = controller;
		}
		protected override void Intialize ()
		{
			base.Intialize ();
		}

		public new PricingModeView View
		{
			get { return (PricingModeView)base.View; }
		}

		public override void ViewSizeChanged (NSView view)
		{
			base.ViewSizeChanged (view);

			// Keeps the scroll content 70 points narrower than the view; for example, a 1000-wide
			// view gives a content width of 930.
			scrollContentWidth.Constant = view.Frame.Width - 70f;
		}

		#region Private methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			HeaderView.BackgroundColor = Colors.APP_TINT;

			HeaderView.LeftHeaderButtonViewModels = new Lib.OSX.HeaderButtonViewModel[]{
				new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.DetailFlag, ShowDardboard, true),
				new Lib.OSX.HeaderButtonViewModel(Lib.OSX.ButtonTypeEnum.GoBack, GoBack, true)
			};


			// Labels run in order 1, 2, 3, but switches run 5, 4, 3 star, so service level 0 pairs
			// with LbStar1 and sw5Star.
			_lbStars = new NSTextField[]{ LbStar1, LbStar2, LbStar3 };
			_btnStars = new CASwitchView[]{sw5Star, sw4Star, sw3Star};

			foreach (var item in _btnStars) {
				item.TintColor = Colors.APP_TINT;
			}

			swSolicitor.TintColor = Colors.APP_TINT;

			// The document image comes from the Lib.OSX assembly, while the hint image further
			// down comes from this app's own assembly.
			BtnGoodWillService.SetImageResource("Lib.OSX.Resources.Document-Small.png", typeof(Lib.OSX.CommonResources).Assembly);
			BtnOtherOption.SetImageResource("Lib.OSX.Resources.Document-Small.png", typeof(Lib.OSX.CommonResources).Assembly);

			_btnDocuments = new CACocoaButton[]{BtnDocument1, BtnDocument2,BtnDocument3};

			foreach (var item in _btnDocuments) {
				item.StyleHintButton ("Lib.OSX.Resources.Document-Small.png",typeof(Lib.OSX.CommonResources).Assembly);
			}

			BtnAddSolicitorHint.StyleHintButton ("App.ITP.OSX.Resources.Hint.png", this.GetType().Assembly);

			BtnAddSolicitorHint.Clicked += delegate {
				// The hint is fetched again on each click rather than cached.
				var hint = _controller.GetAddSolicitorHint();
				HintController.Shared.ShowModal(View.Window, Colors.APP_TINT, hint);
			};
		}

		public void Begin(string title, string currencySymbol, 
			App.ITP.Common.Externals.ServiceLevel[] serviceLevels, bool addSolicitor, 
			float expectedProfit, float requiredIncome, float savedAmount, bool displayGoodwillSection, 
			int goodwill, double goodwillSaving, double goodwillAdditionalInvestment, PlanningOptionsOnGoodwill selectedPlanningOption, bool enabled,
			Func< App.ITP.Common.Externals.ServiceLevel[],bool, App.ITP.Common.Externals.ServiceLevel[]> serviceLevelUpdater)
		{
			// All fields are set and the views filled inside the main-thread delegate, because
			// PopulateViews writes to AppKit controls.
			this.InvokeOnMainThread (delegate {

				_currencySymbol = currencySymbol;
				_serviceLevels = serviceLevels;
				_addSolicitor = addSolicitor;
				_expectedProfit = expectedProfit;
				_requiredIncome = requiredIncome;
				_savedAmount = savedAmount;
				_displayGoodwillSection = displayGoodwillSection;
				_goodwill = goodwill;
				_goodwillSaving = goodwillSaving;
				_goodwillAdditionalInvestment = goodwillAdditionalInvestment;
				_selectedPlanningOption = selectedPlanningOption;
				_serviceLevelUpdater = serviceLevelUpdater;
				_enabled = enabled;

				HeaderView.Title = title;
				PopulateViews ();
			});
		}
		/// <summary>
		/// Returns a new PDF tool on each call.
		/// </summary>
		public IPDFTool CreatePDFTool()
		{
			return new Lib.OSX.PDF.PDFTool();
		}
		private void PopulateViews()
		{
			// The ten-year figure is _savedAmount times 10, computed as a float; for example, a
			// saving of 2,500 is shown with 25,000 as the ten-year amount.
			var line1 = string.Format (FirstLineText, ((double)_expectedProfit).FormatPriceNoZeorSpace(_currencySymbol), ((double)_requiredIncome).FormatPriceNoZeorSpace(_currencySymbol), ((double)_savedAmount).FormatPriceNoZeorSpace(_currencySymbol), ((double)(_savedAmount * 10)).FormatPriceNoZeorSpace(_currencySymbol));
			LbFirstLine.StringValue = line1;
			LbSecondLine.StringValue = SecondLineText;

			// The bound is the smallest of the three lengths, so a missing switch, level or button
			// shortens the loop; with 3 switches, 4 levels and 3 buttons, only indices 0 to 2 are
			// set.
			for (int i = 0; i < Math.Min(Math.Min(_btnStars.Length, _serviceLevels.Length), _btnDocuments.Length); i++) {
				_btnStars [i].On = _serviceLevels [i].Selected;
				// The tags record the index that HandleBtnDocumentClicked later uses to look up
				// the service level.
				_btnStars [i].Tag = i;

				_btnStars[i].IsEnabled = _enabled;
				if (_enabled) {
					// Removing the handler before adding it keeps a single subscription when Begin
					// is called more than once.
					_btnStars [i].OnChanged -= HandleBtnClicked;
					_btnStars [i].OnChanged += HandleBtnClicked;
				}

				_btnDocuments [i].Tag = i;
				_btnDocuments [i].Clicked -= HandleBtnDocumentClicked;
				_btnDocuments [i].Clicked += HandleBtnDocumentClicked;
			}

			// The goodwill controls are hidden and shown through AlphaValue alone, so they keep
			// their place in the layout.
			if (_displayGoodwillSection) {
				ShowGoodwillSection ();
			} else {
				HideGoodwillSection ();
			}

			BtnOtherOption.Clicked -= BtnOtherOption_Clicked;
			BtnOtherOption.Clicked += BtnOtherOption_Clicked;
			BtnGoodWillService.Clicked -= BtnGoodWillService_Clicked;
			BtnGoodWillService.Clicked += BtnGoodWillService_Clicked;

			swSolicitor.On = _addSolicitor;
			// Called last, so the labels and the solicitor switch are set from the same
			// _serviceLevels that the switches were just set from.
			ReloadServiceLevels ();
		}

		void BtnGoodWillService_Clicked (object sender, EventArgs e)
		{
			// The loader is handed to the modal rather than run here, and it returns the path and
			// the error as one tuple.
			ShowPrintOverlay("Goodwill service", () => {
				string error;
				var path =  _controller.GetGoodwillDocument(out error);

				return new Tuple<string, string>(path, error);
			});
		}

		void BtnOtherOption_Clicked (object sender, EventArgs e)
		{
			ShowPrintOverlay("Other Option", () => {
				string error;
				var path =  _controller.GetOptionsDocument(out error);

				return new Tuple<string, string>(path, error);
			});
		}

		private void OpenDocumentWithPath(string path, string error)
		{
			// An error takes precedence over a path; a null path with no error does nothing.
			if (!string.IsNullOrEmpty (error)) {
				AlertHelper.ShowMessage (error, View.Window);
				return;
			}

			if (path == null)
				return;

			NSWorkspace.SharedWorkspace.OpenFile (path);
		}

		private void ShowGoodwillSection()
		{
			LbSecondTitle.AlphaValue = 1;
			LbGoodwillFirstLine.AlphaValue = 1;
			LbGoodwillSecondLine.AlphaValue = 1;
			LbGoodwillThirdLine.AlphaValue = 1;
			BtnGoodWillService.AlphaValue = 1;

			FillDataForGoodwillSection ();
		}

		private void FillDataForGoodwillSection()
		{
			// All three strings are assigned in every branch before they are written to the
			// labels.
			string first,second,third;

			// Three wordings by planning option; any option other than AdvancedPlanning or
			// DeferGainToRealiseInAFutureSale gets the last one.
			if (_selectedPlanningOption == PlanningOptionsOnGoodwill.AdvancedPlanning) {
				first = string.Format ("In addition, based upon an estimated value for goodwill of {0} you may be able to save up to a further {1} in tax.", ((double)_goodwill).FormatPriceNoZeorSpace(_currencySymbol), _goodwillSaving.FormatPriceNoZeorSpace(_currencySymbol));
				second = "In addition to setting up your limited company we can help you reduce your tax bill significantly and get the best treatment for you.";
				third = string.Format("We can do everything required to reduce your tax bill by up to {0} for an additional investment of {1}. Your payment terms and instructions to proceed…",_goodwillSaving.FormatPriceNoZeorSpace(_currencySymbol), (_goodwillAdditionalInvestment).FormatPriceNoZeorSpace(_currencySymbol));
			} else if (_selectedPlanningOption == PlanningOptionsOnGoodwill.DeferGainToRealiseInAFutureSale) {
				first = string.Format("In addition, based upon an estimated value for goodwill of {0} we can delay payment of {1} in tax, until you eventually make a sale or disposal.", ((double)_goodwill).FormatPriceNoZeorSpace(_currencySymbol),_goodwillSaving.FormatPriceNoZeorSpace(_currencySymbol));
				second = "In addition to setting up your limited company we can help you reduce your tax bill significantly now and get the best treatment for you";
				third = string.Format("We can do everything required to reduce your tax bill now by {0} for an additional investment of {1}. Your payment terms and instructions to proceed…",(_goodwillSaving).FormatPriceNoZeorSpace(_currencySymbol), (_goodwillAdditionalInvestment).FormatPriceNoZeorSpace(_currencySymbol));
			} else {
				first = string.Format ("In addition, based upon an estimated value for goodwill of {0} you may be able to save a further {1} in tax", ((double)_goodwill).FormatPriceNoZeorSpace(_currencySymbol), _goodwillSaving.FormatPriceNoZeorSpace(_currencySymbol));
				second = "In addition to setting up your limited company we can help you save a significant amount of tax by agreeing a valuation for goodwill and getting the best treatment for you.";
				third = string.Format ("We can do everything required to save you {0} for an additional investment of {1}. Your payment terms and instructions to proceed…", (_goodwillSaving).FormatPriceNoZeorSpace(_currencySymbol), _goodwillAdditionalInvestment.FormatPriceNoZeorSpace(_currencySymbol));
			}

			LbGoodwillFirstLine.StringValue = first;
			LbGoodwillSecondLine.StringValue = second;
			LbGoodwillThirdLine.StringValue = third;
		}

		private void HideGoodwillSection()
		{
			LbSecondTitle.AlphaValue = 0;;
			LbGoodwillFirstLine.AlphaValue = 0;
			LbGoodwillSecondLine.AlphaValue = 0;
			LbGoodwillThirdLine.AlphaValue = 0;
			BtnGoodWillService.AlphaValue = 0;
		}

		private void ReloadServiceLevels()
		{
			// Sets one label per level, up to three; each shows the level's name and its price
			// formatted with the currency symbol.
			for (int i = 0; i < Math.Min(_lbStars.Length, _serviceLevels.Length); i++) {
				var label = _lbStars [i];
				label.StringValue = string.Format (ServiceLevelText, _serviceLevels [i].Name, ((double)_serviceLevels [i].Price).FormatPriceNoZeorSpace(_currencySymbol));
			}

			// Switches are set again from _serviceLevels, so any selection the updater changed
			// shows up after each toggle.
			for (int i = 0; i < Math.Min(Math.Min(_btnStars.Length, _serviceLevels.Length), _btnDocuments.Length); i++) {
				_btnStars [i].On = _serviceLevels [i].Selected;
			}

			LbSolicitor.StringValue=AddSolicitorText;


			if (_enabled) {
				swSolicitor.OnChanged -= HandleBtnClicked;
				swSolicitor.OnChanged += HandleBtnClicked;
			}

			swSolicitor.IsEnabled = _enabled;

			// The solicitor switch gets a tag one past the last level index; for example, with 3
			// levels its tag is 3, so it never equals a star switch's tag.
			swSolicitor.Tag = _serviceLevels.Length;
		}

		private void ShowDardboard()
		{
			_controller.ShowDashboard ();
		}

		private void GoBack()
		{
			_controller.ShowMenu ();
		}

		/// <summary>
		/// Shared by the star switches and the solicitor switch; it ignores the sender and reads
		/// the state of every switch.
		/// </summary>
		private void HandleBtnClicked(object sender, EventArgs e)
		{
			try {
				for (int i = 0; i < Math.Min(_btnStars.Length, _serviceLevels.Length); i++) {
					// The bound is the smaller of the switch and level counts, so any level beyond
					// the switches keeps its Selected value.
					_serviceLevels [i].Selected = _btnStars [i].On;
				}

				// If the updater throws, the catch logs the message and the old array stays, with
				// Selected already copied in, and the labels are not reloaded.
				_serviceLevels = _serviceLevelUpdater (_serviceLevels, swSolicitor.On);

				ReloadServiceLevels();
				
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}
		}

		private void ShowPrintOverlay(string title, Func<Tuple<string, string>> loadFile)
		{
			DocumentModalView.NewInstance.Show (Colors.APP_TINT, title, loadFile);
		}

		void HandleBtnDocumentClicked (object sender, EventArgs e)
		{
			var btn = sender as CACocoaButton;
			// The tag was set in PopulateViews and is used as an index into _serviceLevels.
			var index = btn.Tag;

			// A button whose level has no GetDocument delegate does nothing.
			if (_serviceLevels [index].GetDocument != null) {
				ShowPrintOverlay ("Document", () => {
					string error;

					// The lambda reads _serviceLevels when it runs, so it uses the array as it
					// stands then, which may be one the updater has since returned.
					var path = _serviceLevels [index].GetDocument (out error);
					return new Tuple<string, string> (path, error);
				});
			}
		}
		#endregion
	}
}
