/*
 * Runs the illustration-mode screen. A controller passes a title, currency symbol, tax suffix,
 * menu panels, an accepted-quote panel and a total-quote panel through Begin, which writes them
 * into nib outlets, so the nib must be loaded first. Panels are wrapped in view models, and each
 * model's list index is stored as its cell's Tag so that a click maps back to the model. Cell,
 * proposal, header and accepted-quote actions all report to the controller. For an accepted-quote
 * change, the controller returns a replacement panel, and the view shows that panel again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX;
using static App.RP.OSX.Resources;
using Lib.OSX.AppCore;
using App.RP.Common.ShowIllustrationMode;

namespace App.RP.OSX
{
	[Register("ShowIllustrationModeViewController")]
	public partial class ShowIllustrationModeViewController : CANibViewController, IShowIllustrationModeUserInterface
	{
		/// <summary>
		/// Index in this list equals the Tag of the matching cell; the last entry belongs to the
		/// proposal panel rather than to a cell.
		/// </summary>
		IList<IllustrationMenuPanelViewModel> _panels;
		string _salesTaxSuffix;
		string _currencySymbol;
		AcceptedIllustrationMenuPanel _acceptedIllustrationMenuPanel;
		TotalQuoteMenuPanel _totalQuoteMenuPanel;
		IShowIllustrationModeController Controller { get; set; }

		public ShowIllustrationModeViewController (IShowIllustrationModeController controller) : base(typeof(ShowIllustrationModeView), null)
		{
			Controller = controller;
		}

		#region CALifeCycle implementation

		protected override void Intialize ()
		{
			base.Intialize ();
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			HeaderView.LeftHeaderButtonViewModels = new [] {
				new HeaderButtonViewModel (ButtonTypeEnum.home, ShowDardboard),
				new HeaderButtonViewModel (ButtonTypeEnum.options, ShowOptions),
				new HeaderButtonViewModel (ButtonTypeEnum.back, GoBack)
			};
			ImageViewProposal.SetImageResource ("App.RP.OSX.Resources.Proposal.png", GetType ().Assembly);
			ProposalPanelView.Clicked += OnProposalPanelViewClicked;

			AcceptedButton.SetImageResource ("App.RP.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			BtnProposalIndicator.SetImageResource ("App.RP.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			AcceptedImageView.SetImageResource ("App.RP.OSX.Resources.Accept.png", GetType().Assembly);
			AcceptedSwitchView.TintColor = Colors.APP_TINT;

			PricePanelView.TintColor = Colors.APP_TINT;
		}

		void OnProposalPanelViewClicked (object sender, EventArgs e)
		{
			// The last panel is the one PopulatePanels leaves out of the cells.
			SelectPanel (_panels.Last ());
		}

		void OnViewPanelClicked (object sender, EventArgs e)
		{
			var menuCellView = sender as MenuCellView;
			// Tag holds the panel index written by PopulatePanels.
			SelectPanel (_panels [menuCellView.Tag]);
		}

		void SelectPanel (IllustrationMenuPanelViewModel viewModel)
		{
			Controller.PanelSelected (viewModel.Model);
		}

		void AddNew ()
		{
			Controller.PanelSelected (null);
		}

		#region implemented abstract members of CANibViewController

		public override void UpdateTitleView ()
		{
			base.UpdateTitleView ();
			// A null title becomes an empty string before it reaches the label.
			HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}

		#endregion

		#region IShowIllustrationModeUserInterface implementation

		public void Begin (string title, string currencySymbol, string salesTaxSuffix, bool showOptions, IList<IllustrationMenuPanel> panels, AcceptedIllustrationMenuPanel acceptedIllustrationMenuPanel, TotalQuoteMenuPanel totalQuoteMenuPanel)
		{
			Title = title;
			_currencySymbol = currencySymbol;
			_salesTaxSuffix = salesTaxSuffix;
			// Panel order from the controller decides which cell shows which panel.
			_panels = panels != null ? panels.Select (x => new IllustrationMenuPanelViewModel (x)).ToArray () : null;
			_totalQuoteMenuPanel = totalQuoteMenuPanel;

			// The currency symbol and tax suffix are assigned above because this call passes them
			// to the price panel.
			SyncBottomRightPanel ();

			_acceptedIllustrationMenuPanel = acceptedIllustrationMenuPanel;
			// The panel field must be assigned first, since the sync reads every value from it.
			SyncAcceptedPanel ();

			PopulatePanels ();
		}

		void PopulatePanels ()
		{
			// Stops one short of Count. With five panels, indices 0 to 3 fill Cell1 to Cell4 and
			// index 4 is left to the proposal panel; indices of 4 or more would get no cell.
			for (int i = 0; i < _panels.Count -  1; i++) {
				MenuCellView existingControl = null;
				if (i == 0)
					existingControl = Cell1;
				else if (i == 1)
					existingControl = Cell2;
				else if (i == 2)
					existingControl = Cell3;
				else if (i == 3)
					existingControl = Cell4;
				
				if (existingControl != null) {
					existingControl.Populate (_panels[i].Title, ImageByIndex (i), GetType().Assembly);
					existingControl.Tag = i;
					existingControl.DidClicked += OnViewPanelClicked;
				}
			} 
		}

		public override void ViewDidLayout (NSView view)
		{
			base.ViewDidLayout (view);

			// Widens each direct subview of MainView to the full width while keeping its origin
			// and height.
			foreach (var view1 in MainView.Subviews) {
				var frame = view1.Frame;
				frame.Width = MainView.Bounds.Width;
				view1.Frame = frame;
			}
		}

		public override void ViewDidMoveToWindow (NSView view)
		{
			base.ViewDidMoveToWindow (view);
			// Removing before adding leaves exactly one handler, however many times the view moves
			// to a window.
			AcceptedPanelView.Clicked -= OnQuoteAcceptClicked;
			AcceptedPanelView.Clicked += OnQuoteAcceptClicked;
		}

		void SyncAcceptedPanel ()
		{
			AcceptedTitleTextField.StringValue = _acceptedIllustrationMenuPanel.ButtonTitle;
			AcceptedDescriptionTextField.StringValue = _acceptedIllustrationMenuPanel.ButtonDescription;
			// Detaching the handler around the assignment keeps a programmatic state change from
			// being treated as a user toggle.
			AcceptedSwitchView.OnChanged -= OnAcceptedSwitchViewChanged;
			AcceptedSwitchView.On = _acceptedIllustrationMenuPanel.Selected;
			AcceptedSwitchView.OnChanged += OnAcceptedSwitchViewChanged;
			// A disabled panel also makes OnQuoteAcceptClicked return before showing the popup.
			AcceptedSwitchView.IsEnabled = _acceptedIllustrationMenuPanel.Enabled;
		}

		void OnAcceptedSwitchViewChanged (object sender, EventArgs e)
		{
			// Switching on goes through the date popup. Switching off only clears Selected and
			// leaves Date as it was.
			if (AcceptedSwitchView.On) {
				OnQuoteAcceptClicked (sender, e);
			} else {
				_acceptedIllustrationMenuPanel.Selected = false;
				// The controller returns the panel to use from now on, which replaces the field
				// before the resync.
				_acceptedIllustrationMenuPanel = Controller.AcceptedQuotePanelChanged (_acceptedIllustrationMenuPanel);
				SyncAcceptedPanel ();
			}
		}

		async void OnQuoteAcceptClicked (object sender, EventArgs e)
		{
			if (_acceptedIllustrationMenuPanel.Enabled == false)
				return;
			DateSelectionPopupController dateSelectionPopupController = new DateSelectionPopupController (Colors.APP_TINT);
			dateSelectionPopupController.Title = "Select A Date";
			dateSelectionPopupController.PanelDescription = _acceptedIllustrationMenuPanel.PanelDescription;
			// The popup starts at the quote's stored date, or at the current time when none is
			// set.
			var dateField = new DateField {
				DateTime = (_acceptedIllustrationMenuPanel.Date.HasValue) ? _acceptedIllustrationMenuPanel.Date.Value : DateTime.Now
			};
			DateTime? dateSelection = await dateSelectionPopupController.ShowAsync (View.Window, dateField);
			_acceptedIllustrationMenuPanel.Date = dateSelection ?? _acceptedIllustrationMenuPanel.Date;
			// A dismissed popup yields null, which keeps the date the quote had, so a quote not
			// yet accepted stays not accepted.
			_acceptedIllustrationMenuPanel.Selected = _acceptedIllustrationMenuPanel.Date.HasValue;
			// Same hand-off as on the switch-off path: the controller's returned panel becomes the
			// current one.
			_acceptedIllustrationMenuPanel = Controller.AcceptedQuotePanelChanged (_acceptedIllustrationMenuPanel);
			SyncAcceptedPanel ();
		}

		void SyncBottomRightPanel ()
		{
			// With no total panel, the price panel keeps whatever it showed before.
			if (_totalQuoteMenuPanel == null) {
				return;
			}
			PricePanelView.UpdateDetails (_totalQuoteMenuPanel.FirstRowDetails, _totalQuoteMenuPanel.FirstRowValue, _totalQuoteMenuPanel.SecondRowDetails, _totalQuoteMenuPanel.SecondRowValue,
				_currencySymbol, _salesTaxSuffix, String.Empty, String.Empty);
		}
		#endregion

		/// <summary>
		/// Index 1 gives Your-solution, 2 gives Custom-solution and 3 gives Pricing. Index 0 and
		/// any other value fall through to Data-entry.
		/// </summary>
		string ImageByIndex (int index)
		{
			if (index == 1)
				return "App.RP.OSX.Resources.Your-solution.png";
			if (index == 2)
				return "App.RP.OSX.Resources.Custom-solution.png";
			if (index == 3)
				return "App.RP.OSX.Resources.Pricing.png";
			return "App.RP.OSX.Resources.Data-entry.png";
		}

		void ShowOptions ()
		{
			Controller.ShowOptions ();
		}

		void ShowDardboard ()
		{
			Controller.ShowDashboard ();
		}

		void GoBack ()
		{
			Controller.ShowIllustrations ();
		}
	}

	/// <summary>
	/// Holds the model so that selecting its cell can hand the same object back to the controller.
	/// The title is read through from the model on each access.
	/// </summary>
	public class IllustrationMenuPanelViewModel
	{
		public IllustrationMenuPanelViewModel (IllustrationMenuPanel model)
		{
			Model = model;
		}

		public IllustrationMenuPanel Model { get; private set; }

		public string Title
		{
			get
			{
				return Model.Title;
			}
		}
	}
}
