/*
 * Pages the content table through a first page plus one page per Set, and shows optional summary
 * fields in the right table. Page changes come through the page control's ShouldChangeToPageIndex
 * callback, which asks CanChangeContentToPageIndex, loads the page's fields and refreshes the
 * arrow buttons. Property changes of shown fields call PersistChanges, and table selection changes
 * update SelectedField. Field and selection subscriptions are kept while the view is in a window,
 * and the page callback is set only then.
 */
using System;

using App.JalvaVan.Common.Externals;

using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
	public class SetItemsCommonModifyProjectviewController : CommonModifyProjectviewController
	{
		#region Constructors

		public SetItemsCommonModifyProjectviewController () :
			base()
		{	
		}

		#endregion
		

		#region View model properties

		protected ViewModelField[] ContentFields { get; private set; }

		protected ViewModelField[] SumaryFields { get; private set; }

		protected FieldsTableViewSource ContentTableViewSource { get; private set; }

		protected FieldsTableViewSource SummaryTableViewSource { get; private set; }

		protected Set[] Sets { get; private set; }

		#endregion

		public ViewModelField SelectedField {get; private set;}
		
		
		#region Initialization

		protected override void Intialize ()
		{
			base.Intialize ();
			ContentTableViewSource = new FieldsTableViewSource ();
			SummaryTableViewSource = new FieldsTableViewSource ();
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// The summary table starts hidden and both content arrows start disabled until fields
			// and pages are set.
			ShowSummaryRightTable (false);
			
			TableViewContent.Source = ContentTableViewSource;

			UpdateContentNavigateButtons (false, false);
		}

		#endregion

		#region Overrides

		public override void ViewDidMoveToWindow (MonoMac.AppKit.NSView view)
		{
			base.ViewDidMoveToWindow (view);
			
			// Everything is detached first and reattached only when the view has a window, so
			// repeated moves never leave duplicate handlers.
			PageControlContent.ShouldChangeToPageIndex = null;
			ContentTableViewSource.SelectionDidChangedEvent -= HandleTableViewContentSelectionChanged;
			SubscribeContentFieldsChanged (false);
			
			if (View.Window != null) {
				SubscribeContentFieldsChanged (true);
				ContentTableViewSource.SelectionDidChangedEvent += HandleTableViewContentSelectionChanged;
				PageControlContent.ShouldChangeToPageIndex = PageControl_ShouldChangeToPageIndex;
			}
		}

		#endregion


		#region Content pages

		bool PageControl_ShouldChangeToPageIndex (int oldIndex, int newIndex)
		{
			var ret = CanChangeContentToPageIndex (oldIndex, newIndex);
			if (ret) {
				ShowPage (newIndex);
				UpdateContentNavigateButtons (newIndex);
			}
			return ret;
		}

		/// <summary>
		/// Example: with two Sets PageCount is 3. On page 0, previous is off and next asks
		/// CanChangeContentToPageIndex(0, 1). On page 2, next asks (2, 3), which the default check
		/// refuses because 3 is not below PageCount.
		/// </summary>
		protected virtual void UpdateContentNavigateButtons (int pageIndex)
		{
			bool canPrev;
			if (pageIndex < 1)
				canPrev = false;
			else
				canPrev = CanChangeContentToPageIndex (pageIndex, pageIndex - 1);
			
			bool canNext;
			if (pageIndex >= PageCount)
				canNext = false;
			else
				canNext = CanChangeContentToPageIndex (pageIndex, pageIndex + 1);
				
			UpdateContentNavigateButtons (canPrev, canNext);
		}

		protected virtual bool CanChangeContentToPageIndex (int oldIndex, int newIndex)
		{
			return newIndex >= 0 && newIndex < PageCount;
		}

		/// <summary>
		/// The selected row is read before the reload and restored afterwards when asked and still
		/// in range. The selection handler is detached during the reload so it does not fire for
		/// the intermediate state; SelectedField is updated once at the end instead.
		/// </summary>
		protected virtual void SetContentFields (ViewModelField[] fields, bool keepSelection)
		{
			int row = TableViewContent.SelectedRow;
			
			ContentTableViewSource.SelectionDidChangedEvent -= HandleTableViewContentSelectionChanged;
			ContentFields = fields;
			ContentTableViewSource.Fields = fields;
			if (TableViewContent != null)
				TableViewContent.ReloadData ();
			SubscribeContentFieldsChanged (true);
			ContentTableViewSource.SelectionDidChangedEvent += HandleTableViewContentSelectionChanged;
			if (keepSelection && row >= 0 && row < TableViewContent.RowCount) {
				TableViewContent.SelectRow (row, false);
			}

			UpdateCurrentSelectedField ();
		}
		
		protected virtual void SetSummaryFields (ViewModelField[] fields)
		{			
			SubscribeSummaryFieldsChanged(false);
			SumaryFields = fields;
			SummaryTableViewSource.Fields = fields;
			SubscribeSummaryFieldsChanged(true);

			if (TableViewSummary != null)
				TableViewSummary.ReloadData ();

			// The right table is shown only when there is at least one summary field.
			ShowSummaryRightTable (fields != null && fields.Length > 0);
		}

		protected virtual void ShowPage (int index)
		{
			// Keeps the selection only when the requested page equals the current PageIndex. Page
			// 0 uses GetFirstPageFields, and page n uses Sets[n - 1]; an index beyond Sets gives
			// null fields.
			var needKeepSelection = PageIndex == index;

			ViewModelField[] fields = null;
			
			if (index == 0) { // ShowFirstPage
				fields = GetFirstPageFields ();
			} else {
				index--;
				if (Sets != null && index < Sets.Length) {
					fields = FieldsItemSetHelper.CreateFields (Sets [index]);
				}
			}

			SetContentFields (fields, needKeepSelection);
		}

		protected virtual ViewModelField[] GetFirstPageFields ()
		{		
			return null;
		}

		protected void ApplySets (Set[] sets)
		{
			Sets = sets;
		}

		/// <summary>
		/// Removing before adding leaves at most one subscription per field when this is called
		/// repeatedly.
		/// </summary>
		void SubscribeContentFieldsChanged (bool value)
		{
			var list = ContentFields;
			if (list == null)
				return;
			foreach (var field in list) {
				field.PropertyChanged -= OnPropertyOfContentFieldChanged;

				if (value)
					field.PropertyChanged += OnPropertyOfContentFieldChanged;
			}
		}

		void SubscribeSummaryFieldsChanged (bool value)
		{
			var list = SumaryFields;
			if (list == null)
				return;
			foreach (var field in list) {
				field.PropertyChanged -= OnPropertyOfSummaryFieldChanged;
				
				if (value)
					field.PropertyChanged += OnPropertyOfSummaryFieldChanged;
			}
		}

		public virtual void PersistChanges ()
		{			
		}

		#endregion

		#region Field events


		protected virtual void OnPropertyOfContentFieldChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			PersistChanges ();
		}

		protected virtual void OnPropertyOfSummaryFieldChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			PersistChanges ();
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// One first page plus one page per Set, so a null or empty Sets still gives 1.
		/// </summary>
		protected virtual int PageCount {
			get {
				var len = 0;
				if (Sets != null)
					len = Sets.Length;
				
				return len + 1;
			}
		}

		/// <summary>
		/// A missing list or out-of-range row sets SelectedField to null;
		/// OnContentSelectedFieldChanged is called in both cases.
		/// </summary>
		protected void UpdateCurrentSelectedField(){
			var row = TableViewContent.SelectedRow;
			var list = ContentFields;
			
			if (list == null || row < 0 || row >= list.Length) {
				SelectedField = null;
				OnContentSelectedFieldChanged ();
				return;
			}
			
			SelectedField = list [row];
			OnContentSelectedFieldChanged ();
		}

		protected virtual void OnContentSelectedFieldChanged ()
		{			
		}

		public int PageIndex{
			get{
				return PageControlContent.Index;
			}
			set{
				PageControlContent.Index = value;
			}
		}

		#endregion

		#region Events

		private void HandleTableViewContentSelectionChanged(CATableViewSource sender, NSTableView tableView)
		{
			UpdateCurrentSelectedField ();
		}

		#endregion
	}



}
