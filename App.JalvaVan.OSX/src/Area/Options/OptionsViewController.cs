using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using Lib.OSX;
using Lib.Common.PDF;
using Lib.OSX.PDF;
using Lib.Common.DocPicker;
using Lib.Common.Modes;
using App.JalvaVan.Common;
using App.JalvaVan.Common.ModifyOptionsMode;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using Res = App.JalvaVan.OSX.Resources;

namespace App.JalvaVan.OSX.Area.Options
{
	/// <summary>
	/// Class for Options Management Options View Controller
	/// </summary>
	[Register ("OptionsViewController")]
	public class OptionsViewController : CANibViewController, IModifyOptionsModeUserInterface
	{
		#region Private variables
		/// <summary>
		/// Held weakly so the static accessor never keeps a closed controller alive; Current
		/// returns null once it has been collected.
		/// </summary>
		static WeakReference _weakCurrent;
		//
		// Use readonly make it constant and thread safe, don't recreate the instance all the time
		// The list table view data source
		readonly ListPageTableViewSource _listPagesTableViewSource = new ListPageTableViewSource ();

		// The detail table view data source
		readonly App.JalvaVan.OSX.Area.Options.FieldViewModels.FieldTableViewSource _pageDetailTableViewSource = new App.JalvaVan.OSX.Area.Options.FieldViewModels.FieldTableViewSource ();

		// Current instance of data presentation
		Common.Externals.Options _options;

		// Data page
		OptionsPageViewModel[] _pages;
		// Whether editable
		bool _editable;
		// Whether it is quote or not division or options
		bool _quoteNotDivisionOptions;
		// Whether company options can be edited
		bool _canEditCompanyOptions;

		// Private easy to read parameters
		bool _allowYourBusiness;

		bool _allowYourTax;

		bool _allowMRT;

		bool _allowSpecialProject;

		int _allowPMI;

		int _allowTotalAccountingSolutionServiceLevel;

		int _allowTotalAccountingSolutionExtraGroup;
		//
		// Update function
		Func<Common.Externals.Options, Common.Externals.Options> _updateProvider;
		// Current data presentation page
		OptionsPageViewModel _selectedPage;
		#endregion

		#region Properties
		/// <summary>
		/// To simplify the complex code refactor, make the view controller singleton.
		/// This makes the logic simpler, It simplifies the simple thing to the limit, is the easy thing
		/// This class is only used as a singleton
		/// </summary>
		/// <value>The current.</value>
		public static OptionsViewController Current {
			get {
				// Access the terminal logical defense should be like this 
				if (_weakCurrent == null)
					return null;
				return (OptionsViewController)_weakCurrent.Target;
			}
			private set {
				// The nil reference should cover the real reference and overwrite it
				if (_weakCurrent == null)
					_weakCurrent = new WeakReference (value);
				else
					_weakCurrent.Target = value;
			}
		}
		/// <summary>
		/// Gets or sets the controller.
		/// </summary>
		/// <value>The controller.</value>
		public IModifyOptionsModeController Controller { get; set; }
		#endregion

		public OptionsViewController (IModifyOptionsModeController controller) : base (typeof(OptionsView))
		{
			Controller = controller;
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Title bar setting style
			HeaderView.LeftHeaderButtonViewModels =
				new HeaderButtonViewModel[]{
				new HeaderButtonViewModel (ButtonTypeEnum.ShowMenu, Lib.OSX.WeakSubscription.Weak.WeakAction (ShowMenu), true),
				new HeaderButtonViewModel (ButtonTypeEnum.GoBack, Lib.OSX.WeakSubscription.Weak.WeakAction (GoBack), true)
			};

			// Attach to the left table view
			ListPagesTableView.Source = _listPagesTableViewSource;

			// Attach to the detailed view
			PageDetailTableView.Source = _pageDetailTableViewSource;

			PageDetailTableView.EnclosingScrollView.ScrollerStyle = NSScrollerStyle.Overlay;
		}

		public override void UpdateTitleView ()
		{
			// Update text
			base.UpdateTitleView ();
			HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
		}

		public override void ViewDidMoveToWindow (NSView view)
		{
			base.ViewDidMoveToWindow (view);

			// Removing before adding keeps a single subscription however often the view moves
			// between windows; with no window both handlers stay detached.
			_listPagesTableViewSource.SelectionDidChangedEvent -= OnListPagesTableViewSelectionDidChanged;
			if (View.Window != null)
				_listPagesTableViewSource.SelectionDidChangedEvent += OnListPagesTableViewSelectionDidChanged;
			SubscribeFieldPropertyChanged (View.Window != null);
		}

		void OnListPagesTableViewSelectionDidChanged (CATableViewSource sender, NSTableView tableView)
		{
			SyncSelectedPage ();
		}

		void ShowMenu ()
		{
			Controller.ShowDashboard ();
		}

		void GoBack ()
		{
			Controller.ShowPrevious ();
		}

		/// <summary>
		/// Begin onto this mode, begin transition to this mode (animation).
		/// </summary>
		/// <param name="options">Options.</param>
		public void Begin (
			string title,
			string previousMode,
			bool showDashboard,
			bool noSBInterfaceEnabled,
			App.JalvaVan.Common.Externals.Options options, 
			bool editable,
			bool quoteNotDivisionOptions,
			bool canEditCompanyOptions,
			string wordDocumentPickerURL,
			string pdfDocumentPickerURL,
			bool allowYourBusiness,
			bool allowYourTax,
			bool allowMRT,
			bool allowSpecialProject,
			int allowPMI,
			int allowTotalAccountingSolutionServiceLevel,
			int allowTotalAccountingSolutionExtraGroup,
			Func<Common.Externals.Options, Common.Externals.Options> updateProvider, 
			Func<string, int, bool, Task<int>> docPickerProvider)
		{
			// Begin sets every piece of state before SyncViewState, which reads all of it to build
			// the pages.
			Current = this;
			Title = title;
			_options = options;
			_editable = editable;
			_quoteNotDivisionOptions = quoteNotDivisionOptions;
			_canEditCompanyOptions = canEditCompanyOptions;
			_allowYourBusiness = allowYourBusiness;
			_allowYourTax = allowYourTax;
			_allowMRT = allowMRT;
			_allowSpecialProject = allowSpecialProject;
			_allowPMI = allowPMI;
			_allowTotalAccountingSolutionServiceLevel = allowTotalAccountingSolutionServiceLevel;
			_allowTotalAccountingSolutionExtraGroup = allowTotalAccountingSolutionExtraGroup;
			_updateProvider = updateProvider;
			// These are shared static settings, so the latest Begin call wins for every picker and
			// file field.
			DocPicker.SharedInstance.NoSBInterfaceEnabled = noSBInterfaceEnabled;
			DocPicker.SharedInstance.DocPickerProvider = docPickerProvider;
			BrowserFilePickerFieldViewModel.WordStartUri = wordDocumentPickerURL;
			BrowserFilePickerFieldViewModel.PDFStartUri = pdfDocumentPickerURL;
			CategoryManagement.NewSession ();

			if (showDashboard) {
				HeaderView.LeftHeaderButtonViewModels =
					new HeaderButtonViewModel[]{
					new HeaderButtonViewModel (ButtonTypeEnum.ShowMenu, Lib.OSX.WeakSubscription.Weak.WeakAction (ShowMenu), true),
					new HeaderButtonViewModel (ButtonTypeEnum.GoBack, Lib.OSX.WeakSubscription.Weak.WeakAction (GoBack), previousMode, true)
				};
			} else {
				HeaderView.LeftHeaderButtonViewModels =
					new HeaderButtonViewModel[]{
					new HeaderButtonViewModel (ButtonTypeEnum.GoBack, Lib.OSX.WeakSubscription.Weak.WeakAction (GoBack), previousMode, true)
				};
			}
			// Refresh back to last step
			SyncViewState ();
		}


		public IPDFTool CreatePDFTool ()
		{
			return new PDFTool ();
		}

		public IDocPickerTool CreateDocPickerTool ()
		{
			return new DocPickerTool (View.Window, Res.Colors.APP_TINT);
		}

		/// <summary>
		/// Sync view state, focus on the key points, and keep the logic is clear
		/// </summary>
		void SyncViewState ()
		{
			// 1. Generate paging data
			SubscribeFieldPropertyChanged (false);
			_pages = OptionsPageFactory.BuildPages (_options, _editable, _quoteNotDivisionOptions, _canEditCompanyOptions, _allowYourBusiness, _allowYourTax, _allowMRT, _allowSpecialProject, _allowPMI, _allowTotalAccountingSolutionServiceLevel, _allowTotalAccountingSolutionExtraGroup, Controller);
			// Associated data list
			_listPagesTableViewSource.Pages = _pages;
			// The selected row is read before reloading because ReloadData may change or clear it.
			var lastRowSelected = ListPagesTableView.SelectedRow;
			// 2. After obtaining the page data, the interface is refreshed, mainly the left table data ReloadData
			ReloadLeftTable ();

			// Set the selected state of the table data
			if (_pages != null && lastRowSelected < _pages.Length) {
				SetListPagesTableViewIndexIgnoreEvent (lastRowSelected);
			}

			// 3. Synchronize the details data view
			SyncSelectedPage ();
			SubscribeFieldPropertyChanged (true);
		}

		/// <summary>
		/// Synchronize the selected details, from the left table view selected value, synchronized to the details of the preparation of the data source
		/// </summary>
		void SyncSelectedPage ()
		{
			if (ListPagesTableView == null || PageDetailTableView == null)
				return;

			// Details view data source
			// Unbind details data and subscribe to data
			SubscribeFieldPropertyChanged (false);

			if (_pages != null) {
				var index = ListPagesTableView.SelectedRow;
				// Data filtering has led the default selection index to exceed the new data range
				if (index < 0 || index >= _pages.Length) {
					// An empty page array still reaches this line, and index 0 then throws, so
					// BuildPages is expected to return at least one page or null.
					index = 0;
					// The default selection is set to 0.
					SetListPagesTableViewIndexIgnoreEvent (index);
				}
				_selectedPage = _pages [index];
			} else {
				_selectedPage = null;
			}

			if (_selectedPage != null) {
				_pageDetailTableViewSource.Fields = _selectedPage.Fields;
				HeaderView.RightHeaderButtonViewModels = _selectedPage.HeaderButtons;
			} else {
				_pageDetailTableViewSource.Fields = null;
				HeaderView.RightHeaderButtonViewModels = null;
			}
	
			// Subsequent refresh details
			PageDetailTableView.ReloadData ();
			// Subscribe to new data
			SubscribeFieldPropertyChanged (true);
		}

		#region Common
		/// <summary>
		/// Reloads the left table.
		/// </summary>
		void ReloadLeftTable ()
		{
			// Notice that you do not need to compare the current source is not the same
			// Right after ReloadData, select other rows, trigger the event
			_listPagesTableViewSource.SelectionDidChangedEvent -= OnListPagesTableViewSelectionDidChanged;
			// The selection handler is detached around ReloadData so a reload-driven selection
			// change does not call SyncSelectedPage re-entrantly.
			if (ListPagesTableView != null) {
				ListPagesTableView.ReloadData ();
			}
			_listPagesTableViewSource.SelectionDidChangedEvent += OnListPagesTableViewSelectionDidChanged;
		}

		/// <summary>
		/// Sets the list pages table view index ignore event.
		/// </summary>
		/// <param name="selectedIndex">Selected index.</param>
		void SetListPagesTableViewIndexIgnoreEvent (int selectedIndex)
		{
			_listPagesTableViewSource.SelectionDidChangedEvent -= OnListPagesTableViewSelectionDidChanged;
			// Selecting programmatically would raise the selection event; it is detached so
			// callers decide when to sync the detail view.
			ListPagesTableView.SelectRow (selectedIndex, false);
			_listPagesTableViewSource.SelectionDidChangedEvent += OnListPagesTableViewSelectionDidChanged;
		}

		/// <summary>
		/// Responsible for binding and unbinding events
		/// </summary>
		/// <param name="subscribe">If set to <c>true</c> subscribe.</param>
		void SubscribeFieldPropertyChanged (bool subscribe)
		{
			if (_selectedPage == null || _selectedPage.Fields == null)
				return;
			foreach (var field in _selectedPage.Fields) {
				// Always removing first avoids double subscription when this runs twice with true.
				field.PropertyChanged -= OnFieldPropertyChanged;
				if (subscribe)
					field.PropertyChanged += OnFieldPropertyChanged;
			}
		}

		/// <summary>
		/// When the display Row
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			// If Field is preceded by an interface
			// Update Row One
			if (sender is IKnowRowHeightField && e.PropertyName == "RowHeight") {
				if (_selectedPage == null || _selectedPage.Fields == null)
					return;
				for (int i = 0; i < _selectedPage.Fields.Length; i++) {
					// Reference comparison finds the row of the field whose height changed, so
					// only that row is re-measured.
					if (_selectedPage.Fields [i] == sender) {
						PageDetailTableView.NoteHeightOfRowsWithIndexesChanged (new NSIndexSet (i));
					}
				}
			}
			// When the text control data needs to be changed. 
			else if (e.PropertyName == "Value") {
				// Every Value change is saved at once; a successful or failed save both rebuild
				// the pages and rebind the fields.
				PersistChanges ();
			}
		}

		/// <summary>
		/// Persists the changes.
		/// </summary>
		/// <returns>The updated.</returns>
		public Common.Externals.Options PersistChanges ()
		{
			if (_updateProvider == null || _options == null)
				// Directly to the current database data does not change
				return _options;
			try {
				// Processing changes before applying changes
				OptionsPageFactory.PreparePersistChanges (_options);

				// Can I modify it successfully 
				var options = _updateProvider (_options);
				// An update error still replaces the local options with the returned copy, so the
				// screen shows what the provider kept, not what the user typed.
				if (string.IsNullOrEmpty (options.UpdateError)) {
					_options = options;

					// Successful preservation, synchronous data, and refresh interface
					SyncViewState ();
				} else {
					// If not, is there some other information? Hint
					_options = options;
					// Hint, but not return
					AlertHelper.ShowMessage (_options.UpdateError, View.Window);
					SyncViewState ();
				}
			} catch (Exception) {
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break ();
				// Any exception drops the options and leaves the screen; later calls return null
				// early because _options is null.
				_options = null;
				GoBack ();
			}
			return _options;
		}
		#endregion

		#region Auto generated
		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSTableView ListPagesTableView { get; set; }

		[Outlet]
		NSTableView PageDetailTableView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ListPagesTableView != null) {
				ListPagesTableView.Dispose ();
				ListPagesTableView = null;
			}
			if (PageDetailTableView != null) {
				PageDetailTableView.Dispose ();
				PageDetailTableView = null;
			}
			if(HeaderView != null)
			{
				HeaderView.Dispose ();
				HeaderView = null;
			}
		}
		#endregion

		/// <summary>
		/// Data source of the left page list.
		/// </summary>
		class ListPageTableViewSource : CATableViewSource
		{
			public OptionsPageViewModel[] Pages { get; set; }

			public override int GetRowCount (NSTableView tableView)
			{
				// A null page array shows an empty list rather than failing.
				return Pages != null ? Pages.Length : 0;
			}

			public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				var cellView = (NSTableCellView)tableView.MakeView (tableColumn.Identifier, this);
				cellView.TextField.StringValue = Pages [row].Label ?? string.Empty;
				return cellView;
			}
		}
	}
}
