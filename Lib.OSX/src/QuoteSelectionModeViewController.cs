/*
 * Drives a quote-selection screen. It loads selection items through a caller-supplied function off
 * the main thread, wraps them in row view models, groups them by Group and hands the groups to the
 * group table source. The header switches between a normal mode (Add, Edit) and an editing mode
 * (Commit) in which rows can be ticked, which reveals Delete and Duplicate buttons. Clicks, adds,
 * deletes and duplicates are forwarded to the IQuoteSelectionModeController. Row change events are
 * subscribed only while the view is in a window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Reflection;
using Lib.OSX.AppCore;
using Lib.Common.Modes;
using Lib.Common.Pages;
using Lib.Common.Selection;
using System.Threading.Tasks;

namespace Lib.OSX {
	[Register("QuoteSelectionModeViewController")]
	public class QuoteSelectionModeViewController : CANibViewController, IModeController, ICATableViewExtendsDelegate, IQuoteSelectionModeUserInterface
	{
		private SelectionItemViewModelCollection<QuotePage> _viewModels;
		private Func<IList<SelectionItem<QuotePage>>> _itemFunc;
		private object _State;
		private bool _editing;
		private string _quoteHeader;
		/// <summary>
		/// Shared source for the grouped list; SyncEditingViewState keeps its IsEditing equal to
		/// _editing.
		/// </summary>
		private readonly QuoteSelectionGroupTableSource _groupTableSource = new QuoteSelectionGroupTableSource() { IsEditing = false };

		public QuoteSelectionModeViewController(IQuoteSelectionModeController controller,
		                                   NSColor appTintColor, string quoteHeader) : base(typeof(QuoteSelectionModeView))
		{
			this.Controller = controller;
			
			this.HeaderView.BackgroundColor = appTintColor;
			// Kept until Begin, which copies it into TxtQuoteHeader on the main thread.
			this._quoteHeader = quoteHeader;
		}

		[Outlet]
		private NSButton ButtonDeleteSelected { get; set; }

		[Outlet]
		private NSButton ButtonDuplicateSelected { get; set; }

		[Outlet]
		private NSScrollView EditingScrollView { get; set; }

		[Outlet]
		private CATableView EdittingTableView { get; set; }

		[Outlet]
		private NSScrollView GroupScrollView { get; set; }

		[Outlet]
		private CATableView GroupTableView { get; set; }

		[Outlet]
		private HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		private NSTextField TxtQuoteHeader { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and clears it, so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if(ButtonDeleteSelected != null)
			{
				ButtonDeleteSelected.Dispose();
				ButtonDeleteSelected = null;
			}
			if(ButtonDuplicateSelected != null)
			{
				ButtonDuplicateSelected.Dispose();
				ButtonDuplicateSelected = null;
			}
			if(EditingScrollView != null)
			{
				EditingScrollView.Dispose();
				EditingScrollView = null;
			}
			if(EdittingTableView != null)
			{
				EdittingTableView.Dispose();
				EdittingTableView = null;
			}
			if(GroupScrollView != null)
			{
				GroupScrollView.Dispose();
				GroupScrollView = null;
			}
			if(GroupTableView != null)
			{
				GroupTableView.Dispose();
				GroupTableView = null;
			}
			if(HeaderView != null)
			{
				HeaderView.Dispose();
				HeaderView = null;
			}
			if(TxtQuoteHeader != null)
			{
				TxtQuoteHeader.Dispose();
				TxtQuoteHeader = null;
			}
		}
		
		public IQuoteSelectionModeController Controller {
			get;
			set;
		}
		
		/// <summary>
		/// Both action buttons start hidden; the sync calls after this reveal them only once view
		/// models exist and build the header buttons for the current mode.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			_State = Assembly.GetExecutingAssembly();
					
			this.ButtonDeleteSelected.Hidden = true;
			this.ButtonDuplicateSelected.Hidden = true;
			this.GroupTableView.Source = _groupTableSource;
			this.GroupTableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			this.GroupScrollView.BorderType = NSBorderType.NoBorder;
			this.SyncDeleteAndDuplicateButtonState();
			this.SyncEditingViewState();

		}

		/// <summary>
		/// Detaches delegates and row subscriptions first and reattaches them only when a window
		/// exists. Moving between windows therefore never doubles the handlers, and a removed view
		/// stops reacting to row changes.
		/// </summary>
		public override void ViewDidMoveToWindow(NSView view)
		{
			base.ViewDidMoveToWindow(view);

			this.EdittingTableView.ExtendsDelegate = null;
			this.GroupTableView.ExtendsDelegate = null;
			SubscrideViewModelEvent(false);
					
			if(this.View.Window != null)
			{
				this.EdittingTableView.ExtendsDelegate = this;
				this.GroupTableView.ExtendsDelegate = this;
				SubscrideViewModelEvent(true);
			}
		}
		
		/// <summary>
		/// With false it only unsubscribes. With true it removes and then re-adds each handler, so
		/// repeated calls leave one subscription per row, and it resyncs the buttons to catch ticks
		/// made while detached.
		/// </summary>
		private void SubscrideViewModelEvent(bool value)
		{
			if(_viewModels == null)
			{
				return;
			}
			
			foreach(var x in _viewModels)
			{
				x.PropertyChanged -= OnViewModelRowValueChanged;
				if(value)
				{
					x.PropertyChanged += OnViewModelRowValueChanged;
				}
			}
			
			if(value)
			{
				SyncDeleteAndDuplicateButtonState();
			}
		}
		
		private void OnViewModelRowValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			SyncDeleteAndDuplicateButtonState();
		}
		
		
		/// <summary>
		/// Delete shows when AnyTicked holds and Duplicate when SingleTicked holds; both are
		/// recomputed after every row property change.
		/// </summary>
		private void SyncDeleteAndDuplicateButtonState()
		{
			if(_viewModels == null)
			{
				return;
			}
						
			ButtonDeleteSelected.Hidden = _viewModels.AnyTicked()  == false;
			ButtonDuplicateSelected.Hidden = _viewModels.SingleTicked()  == false;
		}
		
		private void SyncEditingViewState()
		{

			// Assigns _editing to the table source and branches on that value: editing shows only
			// Commit, otherwise Add and Edit, and both Commit and Edit toggle the mode.
			if(_groupTableSource.IsEditing = _editing)
			{
				this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]{
					new HeaderButtonViewModel(ButtonTypeEnum.Commit,OnButtonEditClicked,true)};
			}
			else
			{
				this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]{
					new HeaderButtonViewModel(ButtonTypeEnum.Add,OnButtonAddClicked,true),
					new HeaderButtonViewModel(ButtonTypeEnum.Edit,OnButtonEditClicked,true)
				};
			}
			
			// The grouped table stays visible in both modes; the editing scroll view stays hidden,
			// and editing is carried by the group source's IsEditing.
			this.EditingScrollView.Hidden = true;
			this.GroupScrollView.Hidden = false;
			
			this.GroupTableView.ReloadData();
			
			SyncDeleteAndDuplicateButtonState();
		}
		
		private void ShowDashboard()
		{
			this.Controller.ShowDashboard();
		}
		
		private void OnButtonAddClicked()
		{		
			this.Controller.ItemSelected(null);
		}
		
		private void OnButtonEditClicked()
		{
			_editing = !_editing;
			SyncEditingViewState();
		}
		
		
		private void GoBack()
		{
			this.Controller.ShowClients();
		}
		
		public new QuoteSelectionModeView View {
			get {
				return (QuoteSelectionModeView) base.View;
			}
		}
		
		/// <summary>
		/// Stores the item function before RefreshItems reads it; showDashboard puts a Dashboard
		/// button before Back in the left header.
		/// </summary>
		public void Begin(String title,bool showDashboard,Func<IList<SelectionItem<QuotePage>>> itemsFunc)
		{
			this.HeaderView.Title = title;
			this._itemFunc = itemsFunc;

			if(showDashboard)
			{			
				this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]{
					new HeaderButtonViewModel(ButtonTypeEnum.Dashboard,ShowDashboard,true),
					new HeaderButtonViewModel(ButtonTypeEnum.Back,GoBack,true)
				};
			}
			else
			{
				this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]{				
					new HeaderButtonViewModel(ButtonTypeEnum.Back,GoBack,true)
				};
			}
			
			this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]{
					new HeaderButtonViewModel(ButtonTypeEnum.Add,OnButtonAddClicked,true),
					new HeaderButtonViewModel(ButtonTypeEnum.Edit,OnButtonEditClicked,true)
				};

			RefreshItems();
			
			// The header text is set on the main thread and skipped while the outlet is unset.
			InvokeOnMainThread(() => {				
				if(this.TxtQuoteHeader != null)
				{
					this.TxtQuoteHeader.StringValue = _quoteHeader;
				}
			});
		}
		
		/// <summary>
		/// A click selects the row's item only when a view model with a SelectionItem exists, it is
		/// Selectable, the screen is not editing and the item is non-null; otherwise it is ignored.
		/// </summary>
		void ICATableViewExtendsDelegate.DidClickedRow (CATableView table, int row)
		{
			var itemViewModel = _groupTableSource.GetQuoteItemViewModel(row);			
			if(itemViewModel == null || itemViewModel.SelectionItem == null)
			{
				return;
			}
			
			if(itemViewModel.Selectable == false)
			{
				return;
			}
			
			if(_editing)
			{
				return;
			}
			
			var item = itemViewModel.SelectionItem.Item;
			if(item == null)
			{
				return;
			}
			
			this.Controller.ItemSelected(item);
		}
		
		
		/// <summary>
		/// Runs the item function on the thread pool. Any exception is swallowed and leaves items
		/// null, which still goes to the new collection. Rows are then grouped by Group in
		/// first-seen order, and events are subscribed for the new rows.
		/// </summary>
		private async void RefreshItems()
		{
			var items = (IList<SelectionItem<QuotePage>>) null;
			try
			{
				var fn = this._itemFunc;
				if(fn != null)
				{
					items = await Task.Run(fn);
				}
			}
			catch (System.Exception ) {
				
			}
			
			this._viewModels = new SelectionItemViewModelCollection<QuotePage>(items);
			
			var groups = new List<QuoteGroupViewModel>();
			foreach(var grp in _viewModels.GroupBy(x => x.Group))
			{
				groups.Add(new QuoteGroupViewModel(grp.Key, grp.ToList().ToArray()));
			}
			
			this._groupTableSource.Groups = groups.ToArray();
			if(this.GroupTableView != null)
			{
				
				this.GroupTableView.ReloadData();
			}
			SubscrideViewModelEvent(true);
		}
		
		[Action("OnButtonDeleteSelectedClicked:")]
		private void OnButtonDeleteSelectedClicked (NSObject sender)
		{			
			// Deletes each ticked row through the controller and removes it locally. An exception
			// ends the loop at that row, and either way RefreshItems then reloads the list from
			// the item function.
			var viewModels = _viewModels.GetTiskedViewModels();
			if(viewModels.Length ==0)
			{
				return;
			}
			
			try {
				foreach(var x in viewModels)
				{
					this.Controller.ItemDeleted(x.SelectionItem.Item);				
					_viewModels.Remove(x);
				}
			}
			catch(Exception) {
				
			}
			
			RefreshItems();
		}
		
		[Action("OnButtonDuplicateSelectedClicked:")]
		private void OnButtonDuplicateSelectedClicked (NSObject sender)
		{
			if(_viewModels == null)
			{
				return;
			}
			
			// Acts on the first ticked row, which is the row the Duplicate button refers to when
			// SingleTicked has made the button visible.
			var viewModel = _viewModels.FirstOrDefault(x => x.IsTicked);
			if(viewModel == null)
			{
				return;
			}
			
			Controller.ItemDuplication( viewModel.SelectionItem.Item);			
		}

	}
}
