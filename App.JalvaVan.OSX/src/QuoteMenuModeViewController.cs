/*
 * Shows a quote's menu of price-option panels in a table, with a header bar, a total-price panel
 * and an "accepted" panel, and passes user actions to an IQuoteMenuModeController. The controller
 * calls Begin, which moves to the main thread and builds panel view models, header buttons and the
 * table data. Edits such as move, delete and add are applied to the shared _panels collection, and
 * Commit sends the reordered list back to the controller. Checking a panel or changing acceptance
 * asks the controller for a new total or acceptance state, which is then drawn again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using Lib.OSX;
using App.JalvaVan.Common.QuoteMenuMode;
using Lib.OSX.WeakSubscription;
using Lib.Common;
using Lib.Common.Modes;
using System.Collections.ObjectModel;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.OSX
{
	[Register ("QuoteMenuModeViewController")]
	public partial class QuoteMenuModeViewController: CANibViewController, ICATableViewExtendsDelegate, IModeUserInterface, IQuoteMenuModeUserInterface
	{
		#region IQuoteMenuModeUserInterface

		public IQuoteMenuModeController Controller { get; private set; }

		#endregion IQuoteMenuModeUserInterface

		public QuoteMenuModeViewController (IQuoteMenuModeController quoteMenuModeController):
		base (typeof(QuoteMenuModeView), null)
		{
			Controller = quoteMenuModeController;
		}

		public bool ShowEditting
		{
			get { return _showEditting; }
		}

		public bool Enabled
		{
			get { return _enabled; }
		}

		#region table source

		/// <summary>
		/// Gets its row data from the controller through Panels, and its editing and enabled flags
		/// through _VC. When ShowEditing is set, one extra row for the add cell is appended after
		/// the panels.
		/// </summary>
		private class TableViewSource: CATableViewSource
		{
			QuoteMenuModeViewController _VC;

			ObservableCollection<QuoteMenuPanelViewModel> _panels;
			const string CELL_IDENTIFIER = "cell";
			const string CELL_EDIT_IDENTIFIER = "edit-cell";
			const string CELL_ADD_IDENTIFIER = "add-cell";

			public TableViewSource (QuoteMenuModeViewController vc)
			{
				_VC = vc;
			}

			/// <summary>
			/// For example, 3 panels with ShowEditing gives 4 rows, and row 3 is the add cell. With
			/// no panels and ShowEditing, the single row 0 is the add cell.
			/// </summary>
			private int Count
			{
				get
				{
					int count = _panels != null ? _panels.Count : 0;
                    return ShowEditing ? count + 1 : count;
				}
			}

			public ObservableCollection<QuoteMenuPanelViewModel> Panels
			{
				get { return _panels; } 
				set { _panels = value; }
			}

			public bool Enabled
			{
				get { return _VC.Enabled; }
			}

			public bool ShowEditing
			{
				get { return _VC.ShowEditting; }
			}

			public override int GetRowCount (NSTableView tableView)
			{
				return Count;
			}

			public override NSView GetViewForItem (NSTableView tableView,
				NSTableColumn tableColumn,
				int row)
			{
				// The last row is the add cell only when ShowEditing added it. Otherwise every row
				// maps directly to an index in _panels.
				if (row == Count - 1 && ShowEditing)
				{
					QuoteMenuModeAddItemCellView cellView = (QuoteMenuModeAddItemCellView) tableView.MakeView (CELL_ADD_IDENTIFIER, this);

					if (cellView == null)
					{
						cellView = new QuoteMenuModeAddItemCellView ();
						// The click handler is attached only when a new cell is created, so a cell
						// that MakeView hands back for reuse does not get the handler a second
						// time.
						cellView.OnButtonAddNewClicked += (sender, e) =>
						{
							_VC.AddNew ();
						};
					}
					cellView.Enabled = Enabled;

					return cellView;
				}
                    

				QuoteMenuPanelViewModel panel = _panels [row];
				QuoteMenuModeCellView cellView2;
				if (panel.EditButtonsVisible)
				{
					// Panels with their edit buttons showing use a separate reuse identifier, so a
					// plain cell is never reused for an editing row, or the reverse.
					cellView2 = (QuoteMenuModeCellView) tableView.MakeView (CELL_EDIT_IDENTIFIER, this);

					if (cellView2 == null)
					{
						cellView2 = new QuoteMenuModeEditingCellView ();
					}
				} else
				{
					cellView2 = (QuoteMenuModeCellView) tableView.MakeView (CELL_IDENTIFIER, this);

					if (cellView2 == null)
					{
						cellView2 = new QuoteMenuModeCellView ();
					}
				}

				cellView2.ViewModel = panel;
                cellView2.Enabled = Enabled;
				return cellView2;
			}


			/// <summary>
			/// These heights must agree with the cell choice in GetViewForItem: 100 for the add
			/// row, 144 for a panel showing edit buttons and 110 for any other panel.
			/// </summary>
			public override float GetRowHeight (NSTableView tableView, int row)
			{
				if (row == Count - 1 && ShowEditing)
					return 100f;

				QuoteMenuPanelViewModel panel = _panels [row];
				return panel.EditButtonsVisible ? 144f : 110f;
			}

			/// <summary>
			/// Returns null for the add row or any row outside the panels, so click handling can
			/// ignore such rows.
			/// </summary>
			public QuoteMenuPanelViewModel GetPanel (int row)
			{
				if (_panels == null || row < 0 || row >= _panels.Count)
					return null;

				return _panels [row];
			}
		}

		#endregion

		#region table source field
		QuoteMenuModeViewController.TableViewSource _tableSource;

		#endregion

        #region private fields

        ObservableCollection<QuoteMenuPanelViewModel> _panels;
		AcceptedQuoteMenuPanel _acceptPanel;
		string[] _panelNames;
		string _curencySymbol;
		string _salesTaxSuffix;
		bool _showOptions;
		bool _showDashboard;
		QuoteMenuPanelViewModel _totalPanelViewModel;
		bool _showEditting;
		bool _enabled;

		PopupListSelectorViewController _popupAddNewProject;

		#endregion

		#region ViewController overrides

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();

			// The table source is created here, so Begin must not run before the nib has loaded,
			// because BeginImpl writes to _tableSource.Panels.
			_tableSource = new TableViewSource(this);
			TableView.Source = _tableSource;
            TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;

			ButtonTotalDetail.SetImageResource("App.JalvaVan.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			ImageView.SetImageResource("App.JalvaVan.OSX.Resources.Proposal.png", GetType().Assembly);
			AcceptedButton.SetImageResource("App.JalvaVan.OSX.Resources.Right-arrow-black.png", GetType().Assembly);
			AcceptedImageView.SetImageResource("App.JalvaVan.OSX.Resources.Accept.png", GetType().Assembly);
		}

		/// <summary>
		/// Handlers are always removed before they are added. Each move to a window therefore
		/// leaves exactly one subscription, and PropertyChanged is attached only while the view has
		/// a window.
		/// </summary>
		public override void ViewDidMoveToWindow (NSView view)
		{
			base.ViewDidMoveToWindow (view);

			// Cleanup
			TableView.ExtendsDelegate = null;

			TotalPanelLelfView.Clicked -= OnTotalPanelClicked;

			AcceptedPanelView.Clicked -= OnQuoteAcceptClicked;
			SubscribePanelPropertyChanged (false);
			// Setup
			if (TableView != null) {
				// Wecompletly ignore previous selections because we listen for ourselves
				// and have our own super custom all powerful delegates
				TableView.ExtendsDelegate = this;

				SubscribePanelPropertyChanged(true);

				TotalPanelLelfView.Clicked += OnTotalPanelClicked;
				AcceptedPanelView.Clicked += OnQuoteAcceptClicked;
			}
		}

        void OnTotalPanelClicked (object sender, EventArgs e)
        {
            OnTotalPanelSelected ();
        }

        #endregion

        #region button events

        void ShowOptions ()
		{
			Controller.ShowOptions();
		}

		void ShowDardboard()
		{
			Controller.ShowDashboard();
		}

		void GoBack()
		{
			Controller.ShowQuotes();
		}

		/// <summary>
		/// This is reached only from the header button at index 1, which exists only when
		/// SynScreenState built the two-button array. That button becomes Save until Commit turns
		/// it back into Edit.
		/// </summary>
		void ToggleEdit()
		{
			_tableSource.IsEditing = true;
			HeaderView.RightHeaderButtonViewModels[1] = new HeaderButtonViewModel(ButtonTypeEnum.Save, Commit, true);
			HeaderView.RefreshRightButton (1);
			RefreshSpecialProjectsEditButtons();
			SyncModelToView();
		}

		void OnTotalPanelSelected()
		{
			Controller.TotalQuotePanelSelected();
		}

		/// <summary>
		/// The panels are passed to EditComplete in their current order, so any moves and deletes
		/// made while editing reach the controller here.
		/// </summary>
		private void Commit()
		{
			_tableSource.IsEditing = false;
			HeaderView.RightHeaderButtonViewModels[1] = new HeaderButtonViewModel(ButtonTypeEnum.Edit, ToggleEdit, true);
			HeaderView.RefreshRightButton(1);
			if (Controller != null) {
				IList<PriceOptionQuoteMenuPanel> newLineItems = _panels.Select (p => p.Panel as PriceOptionQuoteMenuPanel).ToArray();
				Controller.EditComplete (newLineItems.ToArray());
			}
			RefreshSpecialProjectsEditButtons();
			SyncModelToView();
		}

		[Action("OnButtonTotalDetailClicked:")]
		void OnButtonTotalDetailClicked (NSObject sender)
		{
		    OnTotalPanelSelected();
		}

		/// <summary>
		/// A non-null _popupAddNewProject means a popup is already open, so a second click does
		/// nothing until that popup's await finishes and the field is cleared.
		/// </summary>
		async void AddNew()
		{
			if (_panels == null || (_popupAddNewProject != null))
				return;

		    // Each panel name is passed twice to PopupListItem, and the chosen item's Value is
		    // later cast back to string to name the new panel.
		    var items = _panelNames.Select(pn => new PopupListItem(pn, pn, null)).ToArray();

			_popupAddNewProject = new PopupListSelectorViewController()
            {
                Title = "Select A Project Type",
				Items = items
            };
            
            var selection = await _popupAddNewProject.ShowAsync(View.Window);
			_popupAddNewProject = null;

			if (selection == null || selection.Value == null)
				return;

            string panelName = (string) selection.Value;
			Controller.NewPanelRequested(panelName);
		}

		#endregion

		#region IModeUserInterface
		/// <summary>
		/// A null Title shows as an empty label.
		/// </summary>
		public override void UpdateTitleView()
		{
			HeaderView.LabelTitle.StringValue = Title ?? String.Empty;
		}
		#endregion

		#region Add/Edit actions
		/// <summary>
		/// Only panels tagged SpecialProject, MortgageReference or YourTaxInternal get edit
		/// buttons. Up and down are judged within that subset: with three such panels, the first
		/// can only move down, the middle can move both ways and the last can only move up.
		/// </summary>
		private void RefreshSpecialProjectsEditButtons()
		{
			if (_panels == null)
				return;

			if (_tableSource.IsEditing)
			{
				var source = _panels.Where(p => ((PriceOptionQuoteMenuPanel)p.Panel).Tag is SpecialProject || ((PriceOptionQuoteMenuPanel)p.Panel).Tag is MortgageReference || ((PriceOptionQuoteMenuPanel)p.Panel).Tag is YourTaxInternal).ToArray();
				for (int i = 0; i < source.Length; i++)
				{
					source[i].EditButtonsVisible = true;
					source[i].CanMoveUp = i > 0;
					source[i].CanMoveDown = i < source.Length - 1;
				}
			}
			else
			{
				foreach (QuoteMenuPanelViewModel panel in _panels)
					panel.EditButtonsVisible = false;
			}
		}

		/// <summary>
		/// The panel moves one place in the full _panels list, not within the subset, and the edit
		/// buttons are worked out again afterwards.
		/// </summary>
		public void MoveUp(QuoteMenuPanelViewModel panel)
		{
			int index = _panels.IndexOf(panel);
			_panels.RemoveAt(index);
			_panels.Insert(index - 1, panel);
			RefreshSpecialProjectsEditButtons();
			SyncModelToView();
		}

		public void MoveDown(QuoteMenuPanelViewModel panel)
		{
			int index = _panels.IndexOf(panel);
			_panels.RemoveAt(index);
			_panels.Insert(index + 1, panel);
			RefreshSpecialProjectsEditButtons();
			SyncModelToView();
		}

		public void Delete(QuoteMenuPanelViewModel panel)
		{
			_panels.Remove(panel);
			RefreshSpecialProjectsEditButtons();
			SyncModelToView();
		}

		#endregion

		#region ICATableViewExtendsDelegate
		/// <summary>
		/// Clicks are ignored while the view model or its price option is disabled. A proposal
		/// panel opens the total whether or not editing is on, but a price option opens only when
		/// editing is off.
		/// </summary>
		void ICATableViewExtendsDelegate.DidClickedRow(CATableView table, int row)
		{
			QuoteMenuPanelViewModel panel = _tableSource.GetPanel (row);

			if (panel == null || !panel.Enabled)
				return;

			if (panel.Panel is PriceOptionQuoteMenuPanel && !((PriceOptionQuoteMenuPanel)panel.Panel).Enabled)
				return;

			if (panel.IsProposal)
				Controller.TotalQuotePanelSelected ();
			else if (!_tableSource.IsEditing)
				Controller.PriceOptionQuotePanelSelected ((PriceOptionQuoteMenuPanel)panel.Panel);
		}
		#endregion

		#region IMenuMode

		/// <summary>
		/// Callers may be on any thread, and all view work is done on the main thread in BeginImpl.
		/// </summary>
		public void Begin(string title, string currencySymbol, string salesTaxSuffix, bool showOptions, bool showDashboard, PriceOptionQuoteMenuPanel[] panels, int fixedPriceOptions, TotalQuoteMenuPanel total, AcceptedQuoteMenuPanel accept, string[] panelNames, bool showEditting, bool enabled)
		{
			BeginInvokeOnMainThread(() => BeginImpl(title, currencySymbol, salesTaxSuffix, showOptions, showDashboard, panels, fixedPriceOptions, total, accept, panelNames, showEditting, enabled));
		}

		private void BeginImpl(string title, string currencySymbol, string salesTaxSuffix, bool showOptions, bool showDashboard, PriceOptionQuoteMenuPanel[] panels, int fixedPriceOptions, TotalQuoteMenuPanel total, AcceptedQuoteMenuPanel accept, string[] panelNames, bool showEditting, bool enabled)
		{
			Title = title;

			// Handlers must come off the old collection before _panels is replaced, because
			// SubscribePanelPropertyChanged only walks the current collection.
			SubscribePanelPropertyChanged(false);

			// The same three delegates are shared by every panel view model, and MoveUp, MoveDown
			// and Delete each work on whichever panel the delegate passes in.
			Action<QuoteMenuPanelViewModel> deleteAction = Weak.WeakAction<QuoteMenuPanelViewModel>(Delete);
			Action<QuoteMenuPanelViewModel> moveUpAction = Weak.WeakAction<QuoteMenuPanelViewModel>(MoveUp);
			Action<QuoteMenuPanelViewModel> moveDownAction = Weak.WeakAction<QuoteMenuPanelViewModel>(MoveDown);
			_curencySymbol = currencySymbol;
			_salesTaxSuffix = salesTaxSuffix;
			_showOptions = showOptions;
			_showDashboard = showDashboard;
			_panelNames = panelNames;

			_totalPanelViewModel = new QuoteMenuPanelViewModel(total, currencySymbol);

			IList<HeaderButtonViewModel> leftButtons = new List<HeaderButtonViewModel>();

			// The left buttons run in this order: Pie if the dashboard is shown, then Settings if
			// options are shown, and Clients always last.
			if (_showDashboard)
				leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Pie, Weak.WeakAction(ShowDardboard), true));

			if (_showOptions)
				leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Settings, Weak.WeakAction(ShowOptions), true));

			leftButtons.Add(new HeaderButtonViewModel(ButtonTypeEnum.Clients, Weak.WeakAction(GoBack), true));

			HeaderView.LeftHeaderButtonViewModels = leftButtons.ToArray();

			_panels = new ObservableCollection<QuoteMenuPanelViewModel>(panels.Select(p => new QuoteMenuPanelViewModel(p, currencySymbol)
			{
				DeleteAction = deleteAction,
				MoveUpAction = moveUpAction,
				MoveDownAction = moveDownAction
			}));

			_tableSource.Panels = _panels;
			_showEditting = showEditting;
			_enabled = enabled;
			SynScreenState();
			SyncModelToView ();

			// Accepted Panel
			_acceptPanel = accept;
			SyncAcceptedPanel();

			// Subscribe To changes
			SubscribePanelPropertyChanged(true);

            TotalPricePanelView.TintColor = Resources.Colors.APP_TINT;
		}

		/// <summary>
		/// The right header holds Add at index 0 and Edit at index 1, both enabled according to
		/// _enabled. With editing off, the header has no right buttons.
		/// </summary>
		private void SynScreenState()
		{
			if (_showEditting)
			{
                HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[] { new HeaderButtonViewModel(ButtonTypeEnum.Add, Weak.WeakAction(AddNew), "Add Another Item", _enabled), new HeaderButtonViewModel(ButtonTypeEnum.Edit, Weak.WeakAction(ToggleEdit), _enabled) };
			}
			else
			{
				HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[0];
			}

			if (TableView != null)
				TableView.ReloadData();
		}

		private void SyncModelToView()
		{
			if (TableView != null)
				TableView.ReloadData();

			SyncBottomRightPanel();
		}

		private void SyncAcceptedPanel()
		{
			AcceptedTitleTextField.StringValue = _acceptPanel.ButtonTitle;
			AcceptedDescriptionTextField.StringValue = _acceptPanel.ButtonDescription;
			// The handler is removed while On is set from the model, so any change event raised by
			// that assignment does not reach OnAcceptedSwitchViewChanged.
			AcceptedSwitchView.OnChanged -= OnAcceptedSwitchViewChanged;
			AcceptedSwitchView.On = _acceptPanel.Selected;
			AcceptedSwitchView.OnChanged += OnAcceptedSwitchViewChanged;
			AcceptedSwitchView.IsEnabled = _acceptPanel.Enabled;
			AcceptedPanelView.IsEnabled = _acceptPanel.Enabled;
		}

		/// <summary>
		/// Turning the switch on opens the date popup. Turning it off clears the date and
		/// selection. In both cases the controller returns the panel to keep and may change
		/// _enabled through the ref argument, so the header is rebuilt as well.
		/// </summary>
		private void OnAcceptedSwitchViewChanged (object sender, EventArgs e)
		{
			if (AcceptedSwitchView.On)
			{
				OnQuoteAcceptClicked(sender, e);
			}
			else
			{
				_acceptPanel.Date = null;
				_acceptPanel.Selected = false;
				_acceptPanel = Controller.AcceptedQuotePanelChanged(_acceptPanel, ref _enabled);
				SynScreenState();
				SyncAcceptedPanel();
			}
		}

		async void OnQuoteAcceptClicked (object sender, EventArgs e)
		{
			var dateSelector = new DateSelectionPopupController ();
			dateSelector.Title = "Select A Date";
			var df = new DateField ();
			df.DateTime = DateTime.Now;
			// A cancelled popup gives null, which keeps the date the quote had, so a quote not
			// yet accepted stays not accepted.
			var selectedDate = await dateSelector.ShowAsync (View.Window, df);
			_acceptPanel.Date = selectedDate ?? _acceptPanel.Date;
			_acceptPanel.Selected = _acceptPanel.Date.HasValue;
			_acceptPanel = Controller.AcceptedQuotePanelChanged (_acceptPanel, ref _enabled);
			SynScreenState ();
			SyncAcceptedPanel ();
		}

		/// <summary>
		/// This does nothing until BeginImpl has set the total view model.
		/// </summary>
		private void SyncBottomRightPanel()
		{
			if (_totalPanelViewModel == null)
				return;

			TotalQuoteMenuPanel panel = (TotalQuoteMenuPanel)_totalPanelViewModel.Panel;

			TotalPricePanelView.UpdateDetails(panel.FirstRowDetails,
										panel.FirstRowValue,
										panel.SecondRowDetails,
										panel.SecondRowValue,
										_curencySymbol,
										_salesTaxSuffix,
										String.Empty,
										String.Empty);
		}
		#endregion

		#region post construction wiring

		/// <summary>
		/// Passing false only removes the handlers. Passing true also adds them back, but only
		/// while the view is in a window.
		/// </summary>
		private void SubscribePanelPropertyChanged(bool enabled)
		{
			if (_panels == null)
				return;

			foreach (QuoteMenuPanelViewModel panel in _panels)
			{
				panel.PropertyChanged -= OnPanelPropertyChanged;
				if (enabled && View.Window != null)
					panel.PropertyChanged += OnPanelPropertyChanged;
			}
		}

		/// <summary>
		/// Only a change to "IsChecked" sends the panel to the controller. A null total leaves the
		/// bottom-right panel as it is, and a non-null total replaces its view model and redraws
		/// it.
		/// </summary>
		private void OnPanelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				QuoteMenuPanel panel = ((QuoteMenuPanelViewModel)sender).Panel;
				PriceOptionQuoteMenuPanel priceOption = panel as PriceOptionQuoteMenuPanel;
				TotalQuoteMenuPanel total = Controller.PriceOptionQuotePanelChanged(priceOption);

				if (total != null)
				{
					_totalPanelViewModel = new QuoteMenuPanelViewModel(total, _curencySymbol);
					SyncBottomRightPanel();
				}
			}
		}
		#endregion
	}
}
