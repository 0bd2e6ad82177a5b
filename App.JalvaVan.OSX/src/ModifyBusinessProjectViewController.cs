/*
 * Drives a macOS screen for editing a business quote project. The screen pages through a "Quote
 * Basics" page and then one page per set, with a summary table on the right and swappable panels
 * at the bottom right (price, payment method, office use) and bottom left (description, discount).
 * Begin stores display settings and the update provider, then ApplyProject rebuilds pages, panels
 * and button states from the project. Edits to page fields, checked summary fields, the payment
 * method or bottom-left panels all call PersistChanges. PersistChanges runs the update provider
 * off the main thread and reapplies the project it returns. Event handlers stay attached only
 * while the view is in a window.
 */
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace App.JalvaVan.OSX
{
	using Common;
	using Lib.Common.Modes;
	using Common.Externals;
	using Common.ModifyYourBusinessProjectMode;

	/// <summary>
	/// The registered name must match the class name used in the nib, or Cocoa cannot bind the
	/// outlets and actions declared here.
	/// </summary>
	[Register("ModifyBusinessProjectViewController")]
	public class ModifyBusinessProjectViewController : CANibViewController, IModifyYourBusinessProjectModeUserInterface
	{
		[Outlet]
		HeaderButtonsView HeaderView { get; set; }
		[Outlet]
		NSView ViewHostPage { get; set; }
		[Outlet]
		NSTableView TableView { get; set; }
		[Outlet]
		NSView ViewHostBottomRight { get; set; }
		[Outlet]
		NSView ViewHostBottomLeft { get; set; }
		[Outlet]
		NSTableView RightTable { get; set; }
		[Outlet]
		CAPageControl PageControl { get; set; }
		[Outlet]
		NSLayoutConstraint ConstraintRightMarginHostChildView { get; set; }
		[Outlet]
		CACocoaButton ButtonPreviousPage { get; set; }
		[Outlet]
		CACocoaButton ButtonNextPage { get; set; }
		[Outlet]
		CACocoaButton ButtonBottomRightPrevious { get; set; }
		[Outlet]
		CACocoaButton ButtonBottomRightNext { get; set; }
		[Outlet]
		CACocoaButton ButtonBottomLeftPrevious { get; set; }
		[Outlet]
		CACocoaButton ButtonBottomLeftNext { get; set; }

		/// <summary>
		/// Right margin set in the nib for the page host. It is captured before the summary table
		/// is first hidden, so it can be restored when summary items appear.
		/// </summary>
		float _showRightTableConstant;

		readonly FieldsTableViewSource _tableSource = new FieldsTableViewSource();

		/// <summary>
		/// Sets of the current project. Page index n (n &gt;= 1) shows _sets[n - 1], because page 0
		/// is the Quote Basics page.
		/// </summary>
		Set[] _sets;
		/// <summary>
		/// Always the number of sets plus one for the Quote Basics page, or 1 when the project has
		/// no sets.
		/// </summary>
		int _pageCount;
		YourBusinessProject _project;
		/// <summary>
		/// Fields shown in the main table for the current page. SubscribeFieldsChanged hooks these,
		/// so any property change on them triggers a save.
		/// </summary>
		ViewModelField[] _fields;
		/// <summary>
		/// Fields built from the project's summary items for the right table. Only their IsChecked
		/// changes trigger a save.
		/// </summary>
		ViewModelField[] _summaryFields;
		/// <summary>
		/// Function supplied through Begin. PersistChanges passes it the current project and
		/// applies whatever project it returns.
		/// </summary>
		Func <YourBusinessProject, YourBusinessProject> _updateProviderFunc;

		/// <summary>
		/// At most one of these three bottom-right controllers is non-null at a time, because each
		/// Show method clears all three before creating its own. The navigation buttons read which
		/// one is set.
		/// </summary>
		PricePanelViewController _pricePanelViewController;
		OfficeUsePanelViewController _officeUseViewController;
		PaymentMethodPanelViewController _paymentMethodViewController;
		/// <summary>
		/// Same exclusivity for the two bottom-left controllers, enforced by
		/// RemoveAllBottomLeftPanels.
		/// </summary>
		DescriptionPanelViewController _bottomLeftDescriptionController;
		DiscountPanelViewController _bottomLeftDiscountController;

		string _salesTaxSuffix;
		string _currencySymbol;
		bool _panelEditable;

		/// <summary>
		/// Row chosen in the main table. The bottom-left panels show only when its Tag is a SetItem
		/// and a set page is active.
		/// </summary>
		ViewModelField _selectedField;

		public ModifyBusinessProjectViewController(Common.ModifyYourBusinessProjectMode.IModifyYourBusinessProjectModeController controller) : base(typeof(ModifyBusinessProjectView)) {
			this.Controller = controller;
		}

		public IModifyYourBusinessProjectModeController Controller { get; set; }

		public YourBusinessProject Project {
			get { return _project; }
		}

		internal string CurrencySymbol {
			get { return _currencySymbol; }
		}

		internal bool PanelEditable {
			get { return _panelEditable; }
		}

		public override void AwakeFromNib ()
		{
			// Outlets are connected only from this point on, so all set-up that touches them has
			// to run after the base call.
			base.AwakeFromNib ();

			((CABackgroundColorView)this.HeaderView).BackgroundColor = Resources.Colors.APP_TINT;

			this.HeaderView.Title = "Your Business";

			// Read before ShowSummaryRightTable(false) overwrites the constant with 40; reading it
			// later would lose the nib value.
			this._showRightTableConstant = this.ConstraintRightMarginHostChildView.Constant;
			this.ShowSummaryRightTable (false);

			// The price panel is created before any project is applied, so
			// ApplyProjectForBottomRightPanel has a panel to populate.
			this.ShowPricePanel ();
			this.ShowQuoteBasicScreen ();

			// Covers Begin having run before the nib loaded. The project stored then is applied
			// now that the outlets exist.
			if (this._project != null) {
				this.ApplyProject (this._project);
			}

			this.ShowBottomLeftDescriptionPanel ();
			this.TableView.Source = this._tableSource;
			this.SyncPageNavigateButtons ();
		}

		public override void ViewDidMoveToWindow (NSView view)
		{
			base.ViewDidMoveToWindow (view);

			// Every handler is detached first and reattached only when the view is in a window, so
			// repeated moves never attach a handler twice and a view with no window keeps none.
			this.PageControl.ShouldChangeToPageIndex = null;
			this.PageControl.PageChanged -= this.OnPageChanged;
			this._tableSource.SelectionDidChangedEvent -= this.OnTableViewSelectionChanged;
			this.SubscribeFieldsChanged (false);
			this.SubscribeSummaryFieldsChanged (false);

			if (this.View.Window != null) {
				this._tableSource.SelectionDidChangedEvent += this.OnTableViewSelectionChanged;
				this.PageControl.ShouldChangeToPageIndex = this.PageControlShouldChangeToPageIndex;
				this.PageControl.PageChanged += this.OnPageChanged;
				this.SubscribeFieldsChanged (true);
				this.SubscribeSummaryFieldsChanged (true);
			}
		}

		void ShowDashboard ()
		{
			this.Controller.ShowDashboard ();
		}

		void ShowExtras ()
		{
			// Rechecks the same condition that enables the header button, so a stale button cannot
			// open extras without a selected service level or an editable panel.
			if (Controller == null || !CanOpenOptionalExtras) {
				return;
			}

			this.Controller.ShowExtras ();
		}

		void GoBack ()
		{
			this.Controller.ShowQuoteMenu ();
		}

		/// <summary>
		/// Each handler is removed before it is optionally added again, so calling this twice with
		/// true still leaves one subscription per field. Passing false detaches all of them. A null
		/// field array is a no-op.
		/// </summary>
		private void SubscribeFieldsChanged (bool value)
		{
			if (this._fields == null) {
				return;
			}

			foreach (var field in this._fields) {
				field.PropertyChanged -= this.OnPropertyOfFieldChanged;

				if (value) {
					field.PropertyChanged += this.OnPropertyOfFieldChanged;
				}
			}
		}

		private void SubscribeSummaryFieldsChanged (bool value)
		{
			if (this._summaryFields == null) {
				return;
			}

			foreach (var field in this._summaryFields) {
				field.PropertyChanged -= this.OnPropertyOfSummaryFieldChanged;

				if (value) {
					field.PropertyChanged += this.OnPropertyOfSummaryFieldChanged;
				}
			}
		}

		private void OnPropertyOfSummaryFieldChanged (object sender, PropertyChangedEventArgs e)
		{
			// Other property changes on summary fields, such as display updates, are ignored; only
			// a toggled check box is worth a save.
			if (e.PropertyName == "IsChecked") {
				this.PersistChanges ();
			}
		}

		/// <summary>
		/// Any property change on a page field saves the whole project, so a single edit can
		/// rebuild the page through ApplyProject.
		/// </summary>
		private void OnPropertyOfFieldChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.PersistChanges ();
		}

		//
		// IModifyYourBusinessProjectModeUserInterface
		//
		public void Begin (string salesTaxSuffix, string currencySymbol, bool showDashboard, YourBusinessProject project, bool panelEditable, Func<YourBusinessProject, YourBusinessProject> updateProvider)
		{
			// Callers may be on any thread, while every step of BeginImpl touches AppKit views, so
			// the work is queued to the main thread.
			this.InvokeOnMainThread (()=>{
				this.BeginImpl(salesTaxSuffix, currencySymbol, showDashboard, project, panelEditable, updateProvider);
			});
		}

		/// <summary>
		/// Meant to be called off the main thread. It posts the value popup to the main thread and
		/// blocks until the popup closes, then returns the same SetItem instance it was given.
		/// </summary>
		public SetItem GetSetItemChoice(SetItem setItem)
		{
			// Blocking the main thread on tcs would wait forever, because the popup needs the main
			// thread to run. So on the main thread the item is handed back at once without a
			// popup, and a debugger break flags the call when a debugger is attached.
			if (NSThread.IsMain) {
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break ();
				
				return setItem;
			}
			var tcs = new System.Threading.Tasks.TaskCompletionSource<object>();

			this.BeginInvokeOnMainThread ( async ()=> 
			{
				using(new AutoreleaseSubscription("Load jobs")) {
					this.ConfirmDeleteJobAsync(this.PageControl, setItem, 
						() => {
							tcs.SetResult(setItem);
					});
				}
			});

			// Blocks the calling thread until done fires in ConfirmDeleteJobAsync's finally block.
			// That block runs even if the popup throws.
			tcs.Task.Wait();

			return setItem;
		}

		/// <summary>
		/// Shows the value popup of a chosen set item in the window of the anchor; done runs when
		/// it closes, however it closes, so the waiting caller is always released.
		/// </summary>
		private async System.Threading.Tasks.Task ConfirmDeleteJobAsync (CAPageControl anchor, SetItem item, Action done)
		{
			try {
				await FieldsItemSetHelper.ShowEditorPopup (anchor.Window, item);
			} finally {
				done ();
			}
		}

		/// <summary>
		/// Runs on the main thread. The display settings are stored before ApplyProject because the
		/// bottom-right price panel reads the tax suffix and currency symbol while ApplyProject
		/// runs.
		/// </summary>
		void BeginImpl (string salesTaxSuffix, string currencySymbol, bool showDashboard, YourBusinessProject project, bool panelEditable, Func<YourBusinessProject, YourBusinessProject> updateProvider)
		{
			this._salesTaxSuffix = salesTaxSuffix;
			this._currencySymbol = currencySymbol;
			this._panelEditable = panelEditable;

			this._updateProviderFunc = updateProvider;

			// The Dashboard button is added only when asked for. The Back button, which returns to
			// the quote menu, is always present.
			if (showDashboard) {
				this.HeaderView.LeftHeaderButtonViewModels = new []{
					new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, this.ShowDashboard),
					new HeaderButtonViewModel(ButtonTypeEnum.Back, this.GoBack)
				};
			} else {
				this.HeaderView.LeftHeaderButtonViewModels = new []{
					new HeaderButtonViewModel(ButtonTypeEnum.Back, this.GoBack)
				};
			}

			this.ApplyProject (project);
		}

		/// <summary>
		/// Rebuilds the whole screen from a project: page list, current page, summary table, both
		/// bottom panels, all navigation buttons and the extras button. The project must not be
		/// null, because its members are read without a check.
		/// </summary>
		private void ApplyProject (Common.Externals.YourBusinessProject project)
		{
			this._project = project;

			this._sets = this._project.Sets;
			// For example, three sets give four pages: Quote Basics plus one per set.
			this._pageCount = this._sets != null ? this._sets.Length + 1 : 1;
			this.Title = this._project.Title;

			// Each set becomes a page item that is enabled per its Available flag. A null Sets
			// array yields no set pages.
			var pageItems = (this._sets ?? new Set[0]).Select(s => new PageItem() {Title = s.Title, Enabled = s.Available}).ToList();
			pageItems.Insert(0, new PageItem() {Title = "Quote Basics", Enabled = true});

			this.PageControl.PageItems = pageItems;

			// Clamps the current index into the new page range. With three sets (four pages), an
			// index of 5 becomes 3, and a negative index becomes 0.
			var newIndex = Math.Max(0, Math.Min(this.PageControl.Index, this._pageCount - 1));

			// Only when the clamped index equals the current one is the page rebuilt here directly
			// with ShowPageAtIndex.
			if (this.PageControl.Index != newIndex) {
				this.PageControl.Index = newIndex;
			} else {
				this.ShowPageAtIndex(this.PageControl.Index);
			}

			this.ApplyProjectForSummaryRightPanel ();
			this.ApplyProjectForBottomRightPanel ();
			this.ApplyProjectForBottomLeftPanel ();

			this.SyncBottomRightNavigateButtons ();
			this.SyncBottomLeftNavigateButtons ();
			this.SyncPageNavigateButtons ();

			// Rebuilt on every apply so the extras button's enabled state follows
			// CanOpenOptionalExtras for the new project.
			this.HeaderView.RightHeaderButtonViewModels = new [] {
				new HeaderButtonViewModel("App.JalvaVan.OSX.Resources.Optional-extras.png", this.GetType().Assembly, this.ShowExtras, "Show Extras", this.CanOpenOptionalExtras)
			};
		}

		/// <summary>
		/// Also called from outside the class and on every page change. Each arrow gets a coloured
		/// or grey image to match its enabled state.
		/// </summary>
		internal void SyncPageNavigateButtons()
		{
			var assembly = typeof(ModifyBusinessProjectViewController).Assembly;

			// Right
			if (this.PageControl.Index < this.PageControl.Count - 1 && this.CanProjectCanNavigateNextPage) {
				this.ButtonNextPage.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow.png", assembly);
				this.ButtonNextPage.Enabled = true;
			} else {
				this.ButtonNextPage.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow-grey.png", assembly);
				this.ButtonNextPage.Enabled = false;
			}

			// Left
			if (this.PageControl.Index > 0) {
				this.ButtonPreviousPage.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow.png", assembly);
				this.ButtonPreviousPage.Enabled = true;
			} else {
				this.ButtonPreviousPage.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow-grey.png", assembly);
				this.ButtonPreviousPage.Enabled = false;
			}
		}

		public bool CanProjectCanNavigateNextPage {
			// Every page past Quote Basics is gated on this: at least one service level must be
			// selected. Page control navigation and the next arrow both check it.
			get { return this._project != null && this._project.ServiceLevels.Any (x => x.Selected); }
		}

		public bool CanOpenOptionalExtras {
			// Extras also need the panel to be editable, on top of the service-level rule above.
			get { return this._project != null && this._project.ServiceLevels.Any (x => x.Selected) && this._panelEditable; }
		}

		void Print (string title, Common.Externals.YourBusinessProject project)
		{
		}

		/// <summary>
		/// Fire-and-forget save. It snapshots the project and provider into locals, runs the
		/// provider on the thread pool, then reapplies the result. A null provider or project
		/// returns at once. Any exception is caught and dropped, which leaves the screen showing
		/// the previous project. The debug lines log the provider time, the apply time and the
		/// total time in milliseconds.
		/// </summary>
		internal async void PersistChanges ()
		{
			DateTime startTime, projectUpdatedTime, endTime;

			try {
				var project = this._project;
				var updateProviderFunc = this._updateProviderFunc;

				if (updateProviderFunc == null || project == null) {
					return;
				}

				startTime = DateTime.Now;
				Lib.OSX.DebugUtils.WriteLine ("1 - Start UpdateProvider: ");

				// The provider may be slow, so it runs on a worker thread to keep the main thread
				// free while it computes.
				project = await System.Threading.Tasks.Task.Run(()=>{
					return updateProviderFunc(project);
				});

				projectUpdatedTime = DateTime.Now;
				Lib.OSX.DebugUtils.WriteLine ("2 - End UpdateProvider: " + (projectUpdatedTime - startTime).TotalMilliseconds);

				this.ApplyProject (project);

				endTime = DateTime.Now;
				Lib.OSX.DebugUtils.WriteLine ("3 - End ApplyProject: {0}", (endTime - projectUpdatedTime).TotalMilliseconds);
				Lib.OSX.DebugUtils.WriteLine ("----------------------------------------   " + (endTime - startTime).TotalMilliseconds);
			} catch (Exception) {
			}
		}

		private void OnPageChanged (object sender, EventArgs e)
		{
			this.SyncPageNavigateButtons ();
		}

		private void OnTableViewSelectionChanged (CATableViewSource sender, NSTableView tableView)
		{
			// SelectedRow is -1 when no row is selected, so the index check returns without
			// changing the selection.
			var index = this.TableView.SelectedRow;

			if (this._fields == null || index < 0 || index > this._fields.Length) {
				return;
			}

			this._selectedField = this._fields [index];

			// A newly selected set item refreshes the bottom-left panel. This runs only when the
			// panel may be shown, which needs a set page and a SetItem tag.
			if (this.SyncBottomLeftPanelVisibleState ()) {
				this.ShowBottomLeftDescriptionPanel ();
			}
		}

		/// <summary>
		/// Veto hook for the page control. Returning false keeps the old page. Moving to any page
		/// past Quote Basics is refused until a service level is selected, and a page that fails to
		/// build is also refused.
		/// </summary>
		public bool PageControlShouldChangeToPageIndex (int oldIndex, int newIndex)
		{
			if (newIndex > 0 && !this.CanProjectCanNavigateNextPage) {
				// Prevent user navigate to next page if requirement not meet
				return false;
			}

			// Implicit animations are switched off inside a transaction, so the table content
			// swaps without animating.
			MonoMac.CoreAnimation.CATransaction.Begin ();

			try {
				MonoMac.CoreAnimation.CATransaction.DisableActions = true;

				if (this.ShowPageAtIndex (newIndex)) {
					// The old selection belongs to the previous page, so it is cleared and the
					// bottom-left panel is hidden by the visibility sync.
					this._selectedField = null;
					this.SyncBottomLeftPanelVisibleState ();

					return true;
				}
			} finally {
				MonoMac.CoreAnimation.CATransaction.DisableActions = true;
				MonoMac.CoreAnimation.CATransaction.Commit ();
			}

			return false;
		}

		[Action ("ShowNextPage:")]
		void ShowNextPage (NSObject sender)
		{
			this.PageControl.GoNext ();
		}

		[Action ("ShowPreviousPage:")]
		void ShowPreviousPage (NSObject sender)
		{
			this.PageControl.GoBack ();
		}

		/// <summary>
		/// Page 0 is rebuilt from the project's basic fields; page n builds fields from _sets[n -
		/// 1]. Negative indexes and indexes past the last set return false. For example, with four
		/// pages an index of 4 gives setIndex 3, which is at or above 3, so it fails.
		/// </summary>
		private bool ShowPageAtIndex (int newIndex)
		{
			if (newIndex < 0) {
				return false;
			}

			if (newIndex == 0) {
				// Show Quote Basic screen
				this.ShowQuoteBasicScreen ();
				return true;
			}

			var setIndex = newIndex - 1;

			if (setIndex >= this._pageCount - 1) {
				return false;
			}

			var set = this._sets [setIndex];

			var fields = FieldsItemSetHelper.CreateFields (set);
			this.SetCurrentPageFields (fields);

			return true;
		}

		/// <summary>
		/// Replaces the table's fields and reloads the table. The new fields are subscribed right
		/// away, so their edits trigger saves.
		/// </summary>
		void SetCurrentPageFields (ViewModelField[] fields)
		{
			this._fields = fields;
			this.SubscribeFieldsChanged (true);

			this._tableSource.Fields = fields;
			this.TableView.ReloadData ();
		}

		/// <summary>
		/// Builds page 0: a header, description, trading entity, year end and SIC 2007 fields, then
		/// the four typed choice fields with their titles set, then a Service Levels section
		/// listing every service level. Does nothing without a project.
		/// </summary>
		void ShowQuoteBasicScreen ()
		{
			if (this._project == null) {
				return;
			}

			var businessTypeField = FieldsItemSetHelper.CreateField (this._project.BusinessType);
			businessTypeField .Title = "Business Type";

			var auditRiskTypeField = FieldsItemSetHelper.CreateField (this._project.AuditRiskType);
			auditRiskTypeField.Title = "Audit Risk Type";

			var accountingSystemField = FieldsItemSetHelper.CreateField (this._project.AccountingSystem);
			accountingSystemField.Title = "Accounting System";

			var turnoverRangeField = FieldsItemSetHelper.CreateField (this._project.TurnoverRange);
			turnoverRangeField.Title = "Turnover Range";

			var descriptionField = FieldsItemSetHelper.CreateField (this._project.Description);

			var yearEndField = FieldsItemSetHelper.CreateField (this._project.YearEnd);

			List<ViewModelField> viewModelFields;

			viewModelFields = new List<ViewModelField> {
				new HeaderField {Title = "Quote Basics"}, 
				descriptionField,
				new StringField{ Title = "Trading Entity", Value = this._project.TradingEntity }, 
				yearEndField, 
				new StringField{ Title = "SIC 2007", Value = this._project.SIC2007 }
			};

			viewModelFields.Add (businessTypeField);
			viewModelFields.Add (auditRiskTypeField);
			viewModelFields.Add (accountingSystemField);
			viewModelFields.Add (turnoverRangeField);

			viewModelFields.Add (new SectionField{ Title = "Service Levels" }); 

			viewModelFields.AddRange (FieldsItemSetHelper.CreateFields (this._project.ServiceLevels));

			this.SetCurrentPageFields (viewModelFields.ToArray());
		}

		/// <summary>
		/// Showing restores the margin captured in AwakeFromNib. Hiding narrows the margin to 40
		/// and detaches the table's data source and delegate. Both cases flag the view and the page
		/// host for a constraint update so the new margin takes effect.
		/// </summary>
		private void ShowSummaryRightTable (bool show)
		{
			if (show) {
				this.ConstraintRightMarginHostChildView.Constant = this._showRightTableConstant;

				this.RightTable.Hidden = false;
			} else {
				this.ConstraintRightMarginHostChildView.Constant = 40;
				this.RightTable.Hidden = true;
				this.RightTable.DataSource = null;
				this.RightTable.Delegate = null;
			}

			this.View.NeedsUpdateConstraints = true;
			this.ViewHostPage.NeedsUpdateConstraints = true;

		}

		/// <summary>
		/// Arrow state follows which bottom-right panel is showing. Previous is disabled on the
		/// price panel (the first) and Next on the office use panel (the last). Without a project
		/// both arrows are grey and disabled.
		/// </summary>
		private void SyncBottomRightNavigateButtons()
		{
			var assembly = this.GetType().Assembly;

			if (this._project == null) {
				this.ButtonBottomRightPrevious.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow-grey.png", assembly);
				this.ButtonBottomRightNext.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow-grey.png", assembly);

				this.ButtonBottomRightNext.Enabled = false;
				this.ButtonBottomRightPrevious.Enabled = false;
				return;
			}

			if (this._pricePanelViewController == null) {
				this.ButtonBottomRightPrevious.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow.png", assembly);
				this.ButtonBottomRightPrevious.Enabled = true;
			} else {
				this.ButtonBottomRightPrevious.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow-grey.png", assembly);
				this.ButtonBottomRightPrevious.Enabled = false;
			}

			if (this._officeUseViewController == null) {
				this.ButtonBottomRightNext.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow.png", assembly);
				this.ButtonBottomRightNext.Enabled = true;
			} else {
				this.ButtonBottomRightNext.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow-grey.png", assembly);
				this.ButtonBottomRightNext.Enabled = false;
			}
		}

		/// <summary>
		/// Pushes project values into whichever bottom-right panel exists. If the payment method
		/// panel is showing but the project no longer offers payment options, it falls back to the
		/// price panel. That call re-enters this method with the payment controller already
		/// cleared, so it cannot loop.
		/// </summary>
		private void ApplyProjectForBottomRightPanel ()
		{
			if (this._pricePanelViewController != null && this._project != null) {
				this._pricePanelViewController.Populate (new PricePanelViewController.ViewModel () {
					SalesTaxSuffix = this._salesTaxSuffix,
					CurrencySymbol = this._currencySymbol,
					DisplayCalculateButton = this._project.DisplayCalculateButton,
					TagLine = this._project.TagLine,
					TagLineVisible = true,
					Price = this._project.Price,
					InvestmentLine = this._project.InvestmentLine
				});
			}

			if (this._officeUseViewController != null) {
				this._officeUseViewController.SyncView ();
			}

			if (this._paymentMethodViewController != null) {
				if (this._project == null || !this._project.DisplayPayMethodOptions) {
					this.RemoveAllBottomRightPanel ();
					this.ShowPricePanel ();
				} else {
					this._paymentMethodViewController.Populate (this._project.MonthlyNotUpfrontPaymentMethod ? PaymentMethodPanelViewController.PaymentMethod.Monthly : PaymentMethodPanelViewController.PaymentMethod.UpFront, this._panelEditable);
				}
			}
		}

		/// <summary>
		/// Panel order is price, then payment method (only when the project displays pay options),
		/// then office use. This steps one panel forward from the current one.
		/// </summary>
		[Action("ShowNextBottomRightPanel:")]
		private void ShowNextBottomRightPanel (NSObject sender)
		{
			if (this._project == null) {
				return;
			}

			if (this._pricePanelViewController != null) {
				if (this._project.DisplayPayMethodOptions) {
					this.ShowPaymentMethodsPanel ();
				} else {
					this.ShowOfficeUsePanel ();
				}
			} else if (this._paymentMethodViewController != null) {
				this.ShowOfficeUsePanel ();
			}
		}

		/// <summary>
		/// Steps one panel back in the same order, skipping payment method when the project does
		/// not display pay options.
		/// </summary>
		[Action("ShowPreviousBottomRightPanel:")]
		private void ShowPreviousBottomRightPanel (NSObject sender)
		{
			if (this._project == null) {
				return;
			}

			if (this._officeUseViewController != null) {
				if (this._project.DisplayPayMethodOptions) {
					this.ShowPaymentMethodsPanel ();
				} else {
					this.ShowPricePanel ();
				}
			} else if (this._paymentMethodViewController != null) {
				this.ShowPricePanel ();
			}
		}

		/// <summary>
		/// Reuses an existing price panel and only refreshes it. Otherwise it clears the other
		/// panels, hosts a new one and populates it.
		/// </summary>
		private void ShowPricePanel ()
		{
			if (this._pricePanelViewController != null) {
				this.ApplyProjectForBottomRightPanel ();
				return;
			}

			this.RemoveAllBottomRightPanel ();

			this._pricePanelViewController = new PricePanelViewController ();
			this.ShowInBottomRightHostView (this._pricePanelViewController.View);

			this.ApplyProjectForBottomRightPanel ();
		}

		private void ShowOfficeUsePanel ()
		{
			if (this._officeUseViewController != null) {
				this.ApplyProjectForBottomRightPanel ();
				return;
			}

			this.RemoveAllBottomRightPanel ();

			this._officeUseViewController = new OfficeUsePanelViewController(this);
			this.ShowInBottomRightHostView (this._officeUseViewController.View);

			this.ApplyProjectForBottomRightPanel ();
		}

		/// <summary>
		/// Does nothing when the project offers no payment options. The selection callback is
		/// wrapped as a weak action.
		/// </summary>
		private void ShowPaymentMethodsPanel ()
		{
			if (this._project == null || !this._project.DisplayPayMethodOptions) {
				return;
			}

			if (this._paymentMethodViewController != null) {
				this.ApplyProjectForBottomRightPanel ();
				return;
			}

			this.RemoveAllBottomRightPanel ();

			this._paymentMethodViewController = new PaymentMethodPanelViewController (Lib.OSX.WeakSubscription.Weak.WeakAction<PaymentMethodPanelViewController.PaymentMethod> (this.PaymentMethodSelectionDidChanged));
			this.ShowInBottomRightHostView (this._paymentMethodViewController.View);

			this.ApplyProjectForBottomRightPanel ();
		}

		/// <summary>
		/// Rebuilds the summary fields on every apply and shows the right table only when there is
		/// at least one summary item. The new fields are subscribed for IsChecked saves.
		/// </summary>
		private void ApplyProjectForSummaryRightPanel()
		{
			var summaryItems = this._project != null ? this._project.SummaryItems : null;

			var fields = FieldsItemSetHelper.CreateFields(summaryItems, true);
			this._summaryFields = fields;
			this.RightTable.Source = new FieldsTableViewSource() {Fields = fields };

			if (summaryItems != null && summaryItems.Length > 0) {
				this.ShowSummaryRightTable (true);
			} else {
				this.ShowSummaryRightTable (false);
			}

			this.SubscribeSummaryFieldsChanged (true);
		}

		private void RemoveAllBottomRightPanel()
		{
			if (this._pricePanelViewController != null) {
				this._pricePanelViewController.View.RemoveFromSuperview ();
				this._pricePanelViewController = null;
			}

			if (this._officeUseViewController != null) {
				this._officeUseViewController.View.RemoveFromSuperview ();
				this._officeUseViewController = null;
			}

			if (this._paymentMethodViewController != null) {
				this._paymentMethodViewController.View.RemoveFromSuperview ();
				this._paymentMethodViewController = null;
			}
		}

		/// <summary>
		/// Sizes the panel to the host bounds with a fill resize mask, so the host's size drives
		/// the panel, then refreshes the arrows for the new panel.
		/// </summary>
		private void ShowInBottomRightHostView(NSView view)
		{
			view.AutoresizingMask = ViewHelper.FillResizeMask ();
			view.Frame = this.ViewHostBottomRight.Bounds;
			view.Hidden = false;
			view.TranslatesAutoresizingMaskIntoConstraints = true;

			this.ViewHostBottomRight.AddSubview (view);

			this.SyncBottomRightNavigateButtons ();
		}

		/// <summary>
		/// Writes the choice straight onto the current project, Monthly mapping to true, and then
		/// saves it through PersistChanges.
		/// </summary>
		private void PaymentMethodSelectionDidChanged(PaymentMethodPanelViewController.PaymentMethod method)
		{
			var project = this.Project;
			if (project == null) {
				return;
			}

			project.MonthlyNotUpfrontPaymentMethod = method == PaymentMethodPanelViewController.PaymentMethod.Monthly;

			this.PersistChanges ();
		}

		/// <summary>
		/// Refreshes the bottom-left panel for the selected set item, or hides it when it may not
		/// show. A discount panel whose item is no longer selected gives way to the description
		/// panel.
		/// </summary>
		private void ApplyProjectForBottomLeftPanel ()
		{
			if (!this.SyncBottomLeftPanelVisibleState ()) {
				return;
			}

			var setItem = (SetItem)this._selectedField.Tag;

			if (this._bottomLeftDiscountController != null) {
				if (this.CanShowBottomeLeftDiscountPanel ()) {
					this._bottomLeftDiscountController.Populate (setItem, this._currencySymbol);
				} else {
					this.ShowBottomLeftDescriptionPanel ();
				}

				return;
			}

			if (this._bottomLeftDescriptionController != null) {
				this._bottomLeftDescriptionController.Populate (setItem);
				return;
			}
		}

		[Action("ShowNextBottomLeftPanel:")]
		private void ShowNextBottomLeftPanel (NSObject sender)
		{
			this.ShowBottomLeftDiscountPanel ();
		}

		[Action("ShowPreviousBottomLeftPanel:")]
		private void ShowPreviousBottomLeftPanel (NSObject sender)
		{
			this.ShowBottomLeftDescriptionPanel ();
		}

		/// <summary>
		/// Hides the bottom-left host's superview and drops both panels when no panel may show.
		/// Returns whether a panel may show, and callers stop when it returns false.
		/// </summary>
		private bool SyncBottomLeftPanelVisibleState ()
		{
			if (!this.CanShowBottomLeftPanel ()) {
				this.RemoveAllBottomLeftPanels ();
				this.ViewHostBottomLeft.Superview.Hidden = true;
				return false;
			}

			this.ViewHostBottomLeft.Superview.Hidden = false;

			return true;
		}

		/// <summary>
		/// Switches to or refreshes the description panel. Its edits call PersistChanges through a
		/// weak action.
		/// </summary>
		private void ShowBottomLeftDescriptionPanel ()
		{
			if (!this.SyncBottomLeftPanelVisibleState ())
				return;

			var setItem = this._selectedField.Tag as SetItem;

			if (this._bottomLeftDescriptionController == null) {
				this.RemoveAllBottomLeftPanels ();
				this._bottomLeftDescriptionController = new DescriptionPanelViewController (Lib.OSX.WeakSubscription.Weak.WeakAction(this.PersistChanges));
				this.ShowInBottomLeftHostView (this._bottomLeftDescriptionController.View);
			}

			this._bottomLeftDescriptionController.Populate (setItem);

			this.SyncBottomLeftNavigateButtons ();
		}

		/// <summary>
		/// Switches to or refreshes the discount panel. SyncBottomLeftNavigateButtons enables the
		/// route here only when the item is selected.
		/// </summary>
		private void ShowBottomLeftDiscountPanel ()
		{
			if (!this.SyncBottomLeftPanelVisibleState ())
				return;

			var setItem = this._selectedField.Tag as SetItem;

			if (this._bottomLeftDiscountController == null) {
				this.RemoveAllBottomLeftPanels ();
				this._bottomLeftDiscountController = new DiscountPanelViewController (Lib.OSX.WeakSubscription.Weak.WeakAction(this.PersistChanges));
				this.ShowInBottomLeftHostView (this._bottomLeftDiscountController.View);
			}

			this._bottomLeftDiscountController.Populate (setItem, this._currencySymbol);

			this.SyncBottomLeftNavigateButtons ();
		}

		private void ShowInBottomLeftHostView(NSView view)
		{
			view.AutoresizingMask = ViewHelper.FillResizeMask ();
			view.Frame = this.ViewHostBottomLeft.Bounds;
			view.Hidden = false;
			view.TranslatesAutoresizingMaskIntoConstraints = true;

			this.ViewHostBottomLeft.AddSubview (view);

			this.SyncBottomLeftNavigateButtons ();
		}

		private void RemoveAllBottomLeftPanels()
		{
			if (this._bottomLeftDescriptionController != null) {
				this._bottomLeftDescriptionController.View.RemoveFromSuperview ();
				this._bottomLeftDescriptionController = null;
			}

			if (this._bottomLeftDiscountController != null) {
				this._bottomLeftDiscountController.View.RemoveFromSuperview ();
				this._bottomLeftDiscountController = null;
			}
		}

		/// <summary>
		/// Next is enabled only when the discount panel may show and is not already showing.
		/// Previous is enabled whenever the description panel is not showing.
		/// </summary>
		private void SyncBottomLeftNavigateButtons()
		{
			var assembly = this.GetType().Assembly;

			if (this.CanShowBottomeLeftDiscountPanel () && this._bottomLeftDiscountController == null) {
				this.ButtonBottomLeftNext.Enabled = true;
				this.ButtonBottomLeftNext.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow.png", assembly);
			} else {
				this.ButtonBottomLeftNext.Enabled = false;
				this.ButtonBottomLeftNext.SetImageResource ("App.JalvaVan.OSX.Resources.Right-arrow-grey.png", assembly);
			}

			if (this._bottomLeftDescriptionController == null) {
				this.ButtonBottomLeftPrevious.Enabled = true;
				this.ButtonBottomLeftPrevious.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow.png", assembly);
			} else {
				this.ButtonBottomLeftPrevious.Enabled = false;
				this.ButtonBottomLeftPrevious.SetImageResource ("App.JalvaVan.OSX.Resources.Left-arrow-grey.png", assembly);
			}
		}

		/// <summary>
		/// The bottom-left panels need a set page (not page 0) and a selected field whose Tag is a
		/// SetItem.
		/// </summary>
		private bool CanShowBottomLeftPanel ()
		{
			return this.PageControl.Index != 0 && this._selectedField != null && this._selectedField.Tag is SetItem;
		}

		/// <summary>
		/// The discount panel additionally needs the selected set item to be marked Selected.
		/// </summary>
		private bool CanShowBottomeLeftDiscountPanel ()
		{
			return this.CanShowBottomLeftPanel () && ((SetItem)this._selectedField.Tag).Selected;
		}

		/// <summary>
		/// Disposes each outlet and nulls it, so no outlet property keeps a reference to a disposed
		/// native object.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (ButtonBottomLeftNext != null) {
				ButtonBottomLeftNext.Dispose ();
				ButtonBottomLeftNext = null;
			}

			if (ButtonBottomLeftPrevious != null) {
				ButtonBottomLeftPrevious.Dispose ();
				ButtonBottomLeftPrevious = null;
			}

			if (ButtonBottomRightNext != null) {
				ButtonBottomRightNext.Dispose ();
				ButtonBottomRightNext = null;
			}

			if (ButtonBottomRightPrevious != null) {
				ButtonBottomRightPrevious.Dispose ();
				ButtonBottomRightPrevious = null;
			}

			if (ButtonNextPage != null) {
				ButtonNextPage.Dispose ();
				ButtonNextPage = null;
			}

			if (ButtonPreviousPage != null) {
				ButtonPreviousPage.Dispose ();
				ButtonPreviousPage = null;
			}

			if (ConstraintRightMarginHostChildView != null) {
				ConstraintRightMarginHostChildView.Dispose ();
				ConstraintRightMarginHostChildView = null;
			}

			if (PageControl != null) {
				PageControl.Dispose ();
				PageControl = null;
			}

			if (RightTable != null) {
				RightTable.Dispose ();
				RightTable = null;
			}

			if (TableView != null) {
				TableView.Dispose ();
				TableView = null;
			}

			if (ViewHostBottomLeft != null) {
				ViewHostBottomLeft.Dispose ();
				ViewHostBottomLeft = null;
			}

			if (ViewHostBottomRight != null) {
				ViewHostBottomRight.Dispose ();
				ViewHostBottomRight = null;
			}

			if (ViewHostPage != null) {
				ViewHostPage.Dispose ();
				ViewHostPage = null;
			}
		}

	}
}
