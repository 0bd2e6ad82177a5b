/*
 * An overlay that lets the user pick one item from a tree of PopupListItem values shown as a
 * table. ShowAsync fills the window's content view with this view and awaits the nested source's
 * task. Clicking an item with children moves the table down to them, and clicking a leaf completes
 * the task with that item. Close, called after a result or by the back button, detaches the view,
 * completes any pending task with null and returns the table to the top level. A description, when
 * set, shrinks the table to make room for its label.
 */
using System;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
using System.Threading.Tasks;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace Lib.OSX
{
    [Register ("PopupListSelectorViewController")]
	public class PopupListSelectorViewController : CANibViewController
	{
	    /// <summary>
	    /// Bottom gap of the table while the description label is shown, leaving room for it
	    /// beneath; the hide value lets the table reach closer to the bottom.
	    /// </summary>
	    private const int BOTTOM_MARGIN_SHOW_DESC = 80;
	    private const int BOTTOM_MARGIN_HIDE_DESC = 20;

	    private string _selectionDescription;

	    private readonly DeepTableViewController _source = new DeepTableViewController ();

        /// <summary>
        /// Kept separately so a value set before the nib loads, while ButtonBack is still null, is
        /// applied in AwakeFromNib.
        /// </summary>
        private bool _canCancel = true;

		public PopupListSelectorViewController () : base (typeof (PopupListSelectorView), null)
		{
		}

		#region Outlets

        [Outlet]
        CAButton ButtonBack { get; set; }

        [Outlet]
        CAButton ButtonCheck { get; set; }

        [Outlet]
	    NSLayoutConstraint ConstraintBottomTableView { get; set; }

        [Outlet]
        CABackgroundColorView HeaderView { get; set; }

        [Outlet]
        CATableView TableView { get; set; }

        [Outlet]
        NSTextField TextFieldDescription { get; set; }

        [Outlet]
	    NSTextField TextFieldTitle { get; set; }
	    #endregion

        private void ReleaseDesignerOutlets ()
		{
            if (ButtonBack != null) {
                ButtonBack.Dispose ();
                ButtonBack = null;
            }

            if (ButtonCheck != null) {
                ButtonCheck.Dispose ();
                ButtonCheck = null;
            }

		    if (ConstraintBottomTableView != null) {
		        ConstraintBottomTableView.Dispose ();
		        ConstraintBottomTableView = null;
            }

            if (TableView != null) {
                TableView.Dispose ();
                TableView = null;
            }

            if (TextFieldDescription != null) {
                TextFieldDescription.Dispose ();
                TextFieldDescription = null;
            }

            if (TextFieldTitle != null) {
                TextFieldTitle.Dispose ();
                TextFieldTitle = null;
            }

            if (HeaderView != null) {
                HeaderView.Dispose ();
                HeaderView = null;
            }
        }

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		    ButtonBack.SetImageResource ("Lib.OSX.Resources.Back.png", GetType ().Assembly);
            ButtonBack.Insets = CommonResources.Sizes.INSETS_BTN_TOOLBAR;
		    ButtonBack.Hidden = !CanCancel;

		    // The table starts with no description and no check button; setting
		    // SelectionDescription later reveals the label.
		    _source.AttachTableView (TableView);
            SetShowDescriptionView (false);
            ButtonCheck.Hidden = true;
		}

        public string SelectionDescription {
	        get {
	            return _selectionDescription;
	        }
	        set {
	            // Null is stored as an empty string, so setting null again still passes this
	            // check, because the stored empty string never equals null.
	            if (_selectionDescription == value) {
	                return;
	            }
	            _selectionDescription = value ?? string.Empty;
	            TextFieldDescription.StringValue = _selectionDescription;
	            // A whitespace-only description such as "  " is still written to the label but
	            // keeps it hidden and the table's bottom margin at 20.
	            var showDescription = !string.IsNullOrWhiteSpace (SelectionDescription);
	            SetShowDescriptionView (showDescription);
	        }
	    }

        public bool CanCancel {
            get {
                return _canCancel;
            }
            set {
                _canCancel = value;
                if (ButtonBack != null) {
                    ButtonBack.Hidden = !value;
                }
            }
        }

        public override void ViewDidMoveToWindow (NSView view)
        {
            base.ViewDidMoveToWindow (view);

            // Removing before adding keeps repeated moves between windows from stacking handlers;
            // while the view is in no window, no handler is attached.
            ButtonBack.Clicked -= OnButtonBackClicked;
            if (View.Window != null) {
                ButtonBack.Clicked += OnButtonBackClicked;
            }
        }

        #region Events

        protected virtual void OnButtonBackClicked (object sender, EventArgs e)
        {
            // Close completes a pending ShowAsync with null, which is how cancelling reaches the
            // caller.
            Close ();
        }

        #endregion

        #region View logics

        public override void UpdateTitleView ()
        {
            base.UpdateTitleView ();

            if (TextFieldTitle != null) {
                TextFieldTitle.StringValue = Title ?? string.Empty;
            }
        }

	    private void SetShowDescriptionView (bool value)
	    {
	        if (value) {
	            ConstraintBottomTableView.Constant = BOTTOM_MARGIN_SHOW_DESC;
            }
            else {
	            ConstraintBottomTableView.Constant = BOTTOM_MARGIN_HIDE_DESC;
	        }
	        TextFieldDescription.Hidden = !value;
        }

	    #endregion

        #region Data source

        public PopupListItem[] Items {
	        get {
	            return _source.Items;
	        }
            set {
	            _source.Items = value;
	        }
	    }

        private Task<PopupListItem> ResultAsync ()
        {
            return _source.ResultAsync ();
        }

        public async Task<PopupListItem> ShowAsync (NSWindow window)
        {
            var contentView = window.ContentView;

            View.Frame = contentView.Bounds;
            View.AutoresizingMask = ViewHelper.FillResizeMask ();
            contentView.AddSubview (View);

            // The result is captured before Close resets the source. Close then finds the task
            // already completed, so its null result is ignored and the next show gets a new task.
            var result = await ResultAsync ();
            Close ();
            return result;
        }

        public void Close ()
        {
            // Serves both cancelling and the end of a show; with nothing pending it just returns
            // the list to its top level.
            View.RemoveFromSuperview ();
            _source.SetNullResultAndReset ();
        }

        public void SetHeaderColor (NSColor headerColor)
        {
            HeaderView.BackgroundColor = headerColor;
        }

	    /// <summary>
	    /// Acts as the table's data source and click delegate. It keeps the full item array and the
	    /// level currently shown, drills into child items on click and completes a task source when
	    /// a leaf is chosen.
	    /// </summary>
	    private class DeepTableViewController : NSTableViewSource, ICATableViewExtendsDelegate
	    {
            /// <summary>
            /// Holding the table weakly means each reload silently does nothing when no table is
            /// attached or the table is gone.
            /// </summary>
            private WeakReference<CATableView> _weakTableView;
	        private PopupListItem[] _items;
	        private PopupListItem[] _visibleItems;
	        private TaskCompletionSource<PopupListItem> _tcs;

            public DeepTableViewController ()
	        {
                
	        }

            public void AttachTableView (CATableView tableView)
	        {
	            // Unhooks any previously attached table so it no longer calls into this source.
	            DetachTableView ();

	            _weakTableView = new WeakReference<CATableView> (tableView);
	            tableView.ExtendsDelegate = this;
	            tableView.Source = this;
	        }

            public void DetachTableView ()
	        {
	            if (_weakTableView == null) {
	                return;
	            }

	            CATableView tableView;
                if (_weakTableView.TryGetTarget(out tableView)) {
                    tableView.ExtendsDelegate = null;
                    tableView.Source = null;
                }
	        }

	        public override int GetRowCount (NSTableView tableView)
	        {
                if (_visibleItems == null) {
	                return 0;
	            }

	            return _visibleItems.Length;
            }

	        public override NSObject GetObjectValue (NSTableView tableView, NSTableColumn tableColumn, int row)
	        {
	            if (_visibleItems == null || row >= _visibleItems.Length) {
	                return null;
	            }
	            var item = _visibleItems[row];
	            // Each row shows only the item's text, with null text shown as empty.
	            var text = item.Text ?? string.Empty;
                return new NSString (text);
	        }

	        #region Public

            public PopupListItem[] Items {
                get {
                    return _items;
                }
	            set {
	                // Assigning items also returns the view to the top level.
	                _items = value;
	                _visibleItems = value;
	                ReloadData ();
	            }
	        }

            public void ReloadData ()
	        {
	            CATableView tableView = null;
                if (_weakTableView != null && _weakTableView.TryGetTarget (out tableView)) {
                    tableView.ReloadData ();
                    // The chosen row is the first visible item that is selected or has a selected
                    // child. The old selection is cleared first because SelectRow is told to
                    // extend the selection.
                    var selectedRow = GeSelectedItemIndex (_visibleItems);
                    tableView.DeselectAll (tableView);
                    tableView.SelectRow (selectedRow, true);
                }
	        }

	        /// <summary>
	        /// Linear scan returning the first match: for items A, B, C where only B's child is
	        /// selected, the result is 1; no match or null items give -1.
	        /// </summary>
	        private int GeSelectedItemIndex (PopupListItem[] items)
	        {
	            if (items == null) {
	                return -1;
	            }
	            for (int i = 0; i < items.Length; i++) {
	                if (items[i].IsThisOrChildSelected) {
	                    return i;
	                }
	            }
	            return -1;
	        }

	        public void DidClickedRow (CATableView table, int row)
	        {
	            var item = _visibleItems[row];

	            // An item with children replaces the shown level with those children. There is no
	            // step back up, only a reset to the top through SetNullResultAndReset or a new
	            // Items value.
	            if (item.Items != null && item.Items.Length > 0) {
	                _visibleItems = item.Items;
	                ReloadData ();
	            }
	            else if (_tcs != null) {
	                _tcs.TrySetResult (item);
	            }
	        }

	        public void SetNullResultAndReset ()
	        {
                if (_tcs != null) {
                    _tcs.TrySetResult (null);
                }

                // Dropping the task source makes the next ResultAsync create a fresh one instead
                // of returning the completed task.
                _tcs = null;
	            _visibleItems = _items;
                ReloadData ();
            }

            public Task<PopupListItem> ResultAsync ()
            {
                // Repeated calls while a show is pending share one task.
                if (_tcs == null) {
                    _tcs = new TaskCompletionSource<PopupListItem> ();
                }
                return _tcs.Task;
            }
            #endregion
	    }

	    #endregion
	}
}
