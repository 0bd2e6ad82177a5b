/*
 * Builds a Mac screen for an illustration menu: a root view, plus a view controller that takes
 * data from an IIllustrationMenuModeController through Begin and sends user actions back to it.
 * Begin stores the menu panels, the totals panel and the accepted panel in fields, then fills the
 * header, up to four menu cells, the price panel and the accept row. Click handlers read those
 * fields, so they expect Begin to have run first. Accepting an illustration goes through a date
 * picker, and the panel the controller returns replaces the stored one before the row is redrawn.
 * A static helper registers the executing assembly with the Objective-C runtime the first time it
 * is called.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using App.ITP.Common.IllustrationMenuMode;
using Lib.OSX.AppCore;
using Lib.OSX.PDF;
using Lib.OSX;
using Lib.Common.PDF;

namespace App.ITP.OSX
{
	/// <summary>
	/// Root view of the screen; its only behaviour is turning its background white once the nib has
	/// loaded.
	/// </summary>
	[Register ("IllustrationMenuModeView")]
	public class IllustrationMenuModeView : CAParentView
	{
		/// <summary>
		/// Both constructors, one wrapping an existing native handle and one decoding from a nib
		/// archive, go through the same empty Initialize.
		/// </summary>
		public IllustrationMenuModeView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public IllustrationMenuModeView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		private void Initialize ()
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.BackgroundColor = NSColor.White;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Register ("IllustrationMenuModeViewController")]
	public partial class IllustrationMenuModeViewController : CANibViewController, IIllustrationMenuModeUserInterface
	{
		#region Private

		IIllustrationMenuModeController _controller;
		private IllustrationMenuPanel[] _panels;
		private AcceptedIllustrationMenuPanel _acceptedIllustrationMenuPanel;
		private TotalIllustrationMenuPanel _totalIllustrationMenuPanel;
		private string _salesTaxSuffix;

		private bool _showOptions;
		private string _currencySymbol;

		#endregion Private

		/// <summary>
		/// Passes the root view type to the base class and keeps the controller that every handler
		/// below calls.
		/// </summary>
		public IllustrationMenuModeViewController (IIllustrationMenuModeController controller) : base (typeof (IllustrationMenuModeView))
		{
			_controller = controller;
		}

		#region Protected

		protected override void Intialize()
		{
			base.Intialize ();
		}

		#endregion Protected

		#region Public

		/// <summary>
		/// Wiring runs when the nib loads. Each print button passes ShowPrintOverlay a function
		/// rather than a finished file, and that function asks the controller for the document path
		/// and its quote id.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.HeaderView.BackgroundColor = Resources.Colors.APP_TINT;
			this.ImageViewProposal.SetImageResource ("App.ITP.OSX.Resources.Proposal.png", GetType().Assembly);
			this.ImageViewIllustrationAccept.SetImageResource ("App.ITP.OSX.Resources.Accept.png", GetType().Assembly);
			this.imgViewProposalRow.SetImageResource ("App.ITP.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			this.imgViewIllustrationRow.SetImageResource ("App.ITP.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			this.PanelViewProposal.Clicked += OnPanelProposalClicked;

			//Init Footter
			this.ViewWithGrayColor.WantsLayer = true;
			// Styling is skipped if no backing layer exists even after WantsLayer is set.
			if (this.ViewWithGrayColor.Layer != null) {
				this.ViewWithGrayColor.Layer.BackgroundColor = NSColor.White.CGColor;
				this.ViewWithGrayColor.Layer.BorderColor = Resources.Colors.APP_TINT.CGColor;
				this.ViewWithGrayColor.Layer.CornerRadius = 10;
				this.ViewWithGrayColor.Layer.BorderWidth = 1f;
			}

			this.SwIllustration.TintColor = Resources.Colors.APP_TINT;
			this.PricePanelView.TintColor = Resources.Colors.APP_TINT;

			//Init Buttons
			var buttons = new [] { BtnShortReport, BtnTimeLine };
			foreach (var btn in buttons)
			{
				btn.WantsLayer = true;
				StyleHelper.StyleRoundedButton (btn, Resources.Colors.APP_TINT.CGColor, Resources.Sizes.BUTTON_RADIUS);
			}

			this.BtnShortReport.Title = "Short Report";
			this.BtnShortReport.Clicked += (sender, e) => {
				ShowPrintOverlay ("Short Report", () => {
					string quoteId;
					var filePath = _controller.GetShortReportDocument (out quoteId);
					return new Tuple<string, string>(filePath, quoteId);
				});
			};

			this.BtnTimeLine.Title = "Liability Timeline";
			this.BtnTimeLine.Clicked += (sender, e) => {
				ShowPrintOverlay ("Liability Timeline", () => {
					string quoteId;
					var filePath = _controller.GetLiabilityTimelineDocument (out quoteId);
					return new Tuple<string, string>(filePath, quoteId);
				});
			};

			// Removing the handler before adding it leaves a single subscription if this method
			// runs again.
			AcceptedPanelView.Clicked -= OnQuoteAcceptClicked;
			AcceptedPanelView.Clicked += OnQuoteAcceptClicked;
		}

		private void ShowPrintOverlay(string title, Func<Tuple<string, string>> loadFile)
		{
			DocumentModalView.NewInstance.Show (Resources.Colors.APP_TINT, title, loadFile);
		}

		/// <summary>
		/// Declared async void, so callers return before the picker closes. When it closes, the
		/// stored panel is sent to the controller, and the panel the controller returns replaces it
		/// before the controls are synced.
		/// </summary>
		private async void ActionChangeAccept ()
		{
			var ca = new DateSelectionPopupController (Resources.Colors.APP_TINT);
			ca.Title = "Select A Date";

			// The picker opens on the accepted date, or on the current time when the illustration
			// has none.
			var dateField = new DateField () { DateTime = _acceptedIllustrationMenuPanel.Date ?? DateTime.Now };

			var date = await ca.ShowAsync (this.View.Window, dateField);
			this._acceptedIllustrationMenuPanel.Date = date ?? _acceptedIllustrationMenuPanel.Date;
			// A cancelled picker returns null, which keeps the date the illustration had; one not
			// yet accepted stays unselected, so the switch turns off again after the sync.
			_acceptedIllustrationMenuPanel.Selected = _acceptedIllustrationMenuPanel.Date.HasValue;
			_acceptedIllustrationMenuPanel = this._controller.AcceptedQuotePanelChanged (this._acceptedIllustrationMenuPanel);
			SyncAcceptedPanel ();
		}

		/// <summary>
		/// Casts the base view, so it throws if the nib's root view is not an
		/// IllustrationMenuModeView.
		/// </summary>
		public new IllustrationMenuModeView View
		{
			get
			{
				return (IllustrationMenuModeView)base.View;
			}
		}

		public void ShowMessage (string title, string message)
		{
			AlertHelper.ShowMessage (title, message);
		}

		/// <summary>
		/// The body runs on the main thread because it touches views. The fields are assigned
		/// before the three populate calls because each of them reads them.
		/// </summary>
		public void Begin (string title, string salesTaxSuffix, string currencySymbol, bool showOptions, IllustrationMenuPanel[] panels, AcceptedIllustrationMenuPanel acceptedIllustrationMenuPanel, TotalIllustrationMenuPanel totalIllustrationMenuPanel)
		{
			base.InvokeOnMainThread(() =>
				{
					this.HeaderView.LabelTitle.StringValue = title;
					_panels = panels;
					_showOptions = showOptions;

					_acceptedIllustrationMenuPanel = acceptedIllustrationMenuPanel;
					_totalIllustrationMenuPanel = totalIllustrationMenuPanel;

					this._salesTaxSuffix = salesTaxSuffix;
					this._currencySymbol = currencySymbol;

					this.PopulateHeader ();
					this.PopulatePanels ();
					this.PopulateIllustrationData ();
				});
		}

		public IPDFTool CreatePDFTool ()
		{
			return new PDFTool ();
		}

		/// <summary>
		/// The options button is added only when Begin received showOptions true. Each header
		/// button maps to a controller navigation call.
		/// </summary>
		private void PopulateHeader()
		{
			if (_showOptions)
			{
				HeaderView.LeftHeaderButtonViewModels = new[]
				{
					new HeaderButtonViewModel(ButtonTypeEnum.DashboardUp, ShowDardboard),
					new HeaderButtonViewModel(ButtonTypeEnum.OptionUp,ShowOptions),
					new HeaderButtonViewModel(ButtonTypeEnum.BackUp, GoBack)
				};
				
			}
			else
			{
				HeaderView.LeftHeaderButtonViewModels = new[]
				{
					new HeaderButtonViewModel(ButtonTypeEnum.DashboardUp, ShowDardboard),
					new HeaderButtonViewModel(ButtonTypeEnum.BackUp, GoBack)
				};
			}
		}

		void FormatInput(NSTextField textField, int value)
		{
			ViewHelper.FormatInputNoSpace (textField, value);
		}

		/// <summary>
		/// Expects Begin to have stored a non-null totals panel; its row texts, values and details
		/// feed the price panel together with the stored currency symbol and tax suffix.
		/// </summary>
		private void PopulateIllustrationData()
		{
			this.PricePanelView.UpdateDetails (_totalIllustrationMenuPanel.FirstRowText, _totalIllustrationMenuPanel.FirstRowValue, _totalIllustrationMenuPanel.SecondRowText, _totalIllustrationMenuPanel.SecondRowValue, _currencySymbol, _salesTaxSuffix, _totalIllustrationMenuPanel.FirstRowDetails, _totalIllustrationMenuPanel.SecondRowDetails);

			this.TextFieldProposal.StringValue = _totalIllustrationMenuPanel.ButtonTitle;

			SyncAcceptedPanel ();
		}

		/// <summary>
		/// Redraws the accept row from the current panel. Removing OnChanged before adding it keeps
		/// one handler however often this runs, and Enabled decides whether the switch can be
		/// toggled.
		/// </summary>
		private void SyncAcceptedPanel ()
		{
			this.LbIllustrationAccept.StringValue = _acceptedIllustrationMenuPanel.ButtonTitle;
			this.LBIllustrationAcceptStt.StringValue = _acceptedIllustrationMenuPanel.ButtonDescription;

			this.SwIllustration.On = _acceptedIllustrationMenuPanel.Selected;
			this.SwIllustration.OnChanged -= SwIllustration_OnChanged;
			this.SwIllustration.OnChanged += SwIllustration_OnChanged;
			this.SwIllustration.IsEnabled = _acceptedIllustrationMenuPanel.Enabled;
		}

		/// <summary>
		/// Only indices 0 to 3 have a cell, so a fifth or later panel is never shown, and a shorter
		/// array leaves the remaining cells unpopulated. The cell's Tag stores the panel index,
		/// which OnViewPanelClicked uses to find the panel again.
		/// </summary>
		private void PopulatePanels()
		{
			for (int i = 0; i < _panels.Length; i++)
			{
				MenuCellView menuCell = null;
				if(i == 0)
					menuCell = this.Cell1;
				else if(i == 1)
					menuCell = this.Cell2;
				else if(i == 2)
					menuCell = this.Cell3;
				else if (i == 3)
					menuCell = this.Cell4;

				if(menuCell != null)
				{
					menuCell.Populate (_panels[i].ButtonTitle, ImageByTitle (_panels[i].ButtonTitle), GetType().Assembly);
					menuCell.Tag = i;
					// The handler is detached and reattached on every populate, so a second Begin
					// still makes one click call PanelSelected once.
					menuCell.DidClicked -= OnViewPanelClicked;
					menuCell.DidClicked += OnViewPanelClicked;
				}
			}
		}
		#endregion Public

		#region Action

		/// <summary>
		/// Switching on starts the date flow, and its result decides the final state. Switching off
		/// deselects at once and takes the panel the controller returns.
		/// </summary>
		void SwIllustration_OnChanged (object sender, EventArgs e)
		{
			if (SwIllustration.On)
			{
				ActionChangeAccept ();
			}
			else
			{
				this._acceptedIllustrationMenuPanel.Selected = false;
				this._acceptedIllustrationMenuPanel = this._controller.AcceptedQuotePanelChanged (this._acceptedIllustrationMenuPanel);
				this.SyncAcceptedPanel ();
			}
		}

		/// <summary>
		/// Clicking the row opens the picker only when the panel is enabled, matching the switch's
		/// IsEnabled.
		/// </summary>
		private void OnQuoteAcceptClicked(object sender, EventArgs e)
		{
			if (_acceptedIllustrationMenuPanel.Enabled)
			{
				ActionChangeAccept ();
			}
		}

		/// <summary>
		/// On every layout pass, each direct subview of MainView is stretched to MainView's width,
		/// keeping its origin and height.
		/// </summary>
		public override void ViewDidLayout (NSView view)
		{
			base.ViewDidLayout (view);

			foreach (var control in this.MainView.Subviews)
			{
				var frame = control.Frame;
				frame.Width = this.MainView.Bounds.Width;
				control.Frame = frame;
			}
		}

		private void ShowOptions()
		{
			_controller.ShowOptions ();
		}

		private void ShowDardboard()
		{
			_controller.ShowDashboard ();
		}

		private void GoBack()
		{
			_controller.ShowIllustrations();
		}

		/// <summary>
		/// Relies on the sender being a MenuCellView whose Tag was set to a panel index in
		/// PopulatePanels.
		/// </summary>
		void OnViewPanelClicked (object sender, EventArgs e)
		{
			var view = sender as MenuCellView;
			this._controller.PanelSelected (_panels [view.Tag]);
		}

		/// <summary>
		/// The proposal row selects the totals panel itself rather than one of the menu panels.
		/// </summary>
		void OnPanelProposalClicked (object sender, EventArgs e)
		{
			this._controller.PanelSelected (_totalIllustrationMenuPanel);
		}

		/// <summary>
		/// Builds an embedded resource name from the panel title, so a title of "Summary" gives
		/// "App.ITP.OSX.Resources.Summary.png".
		/// </summary>
		private string ImageByTitle (string title)
		{
			return "App.ITP.OSX.Resources." + title + ".png";
		}
		#endregion Action
	}

	/// <summary>
	/// A static flag makes repeated calls return early, so the assembly is registered only on the
	/// first call.
	/// </summary>
	public static class RegisterType
	{
		private static bool _registered = false;

		public static void Register ()
		{
			if (_registered)
			{
				return;
			}

			_registered = true;

			MonoMac.ObjCRuntime.Runtime.RegisterAssembly (System.Reflection.Assembly.GetExecutingAssembly ());
		}
	}
}
