/*
 * Drives a completion popup made of a text field, a panel holding a table, and a pluggable
 * ICAComboboxDataSource. When editing begins, the panel is placed under the field; typing
 * repositions it and notifies the source, and ending the edit hides it. Up and down arrows move
 * the table selection, and Return or a row click copies that row's text into the field and reports
 * it to the source. The nested TableViewDataSource feeds the table from the source and remembers
 * the last selected row. The host calls TextFieldDidMovedToWindow whenever the field changes
 * window, so that moving or resizing that window hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{ 
	public class CAComboboxManager
	{
		/// <summary>
		/// Shared between the table and this manager. It owns the current source and the selection
		/// state that the key handling reads.
		/// </summary>
		readonly TableViewDataSource _tableViewSource;
		/// <summary>
		/// Holds the window notification observers; they are disposed and replaced on every
		/// TextFieldDidMovedToWindow call.
		/// </summary>
		List<NSObject> _windowNotificationTokens = new List<NSObject>();

		public CAComboboxManager (NSTextField textfield, NSPanel popupPanel, CATableView tableView)
		{
			this.Enabled = true;
			this.TextField = textfield;
			this.PanelPopup = popupPanel;
			this.TableView = tableView;
			this.RowsVisible = 10;

			this.PanelPopup.IsVisible = false;
			// The panel is only ever hidden, never released, so the same instance can be shown
			// again.
			this.PanelPopup.ReleasedWhenClosed = false;
			this.PanelPopup.Delegate = new MyWindowDelegate();

			this.TextField.EditingBegan += Lib.OSX.WeakSubscription.Weak.WeakHandler(this.HandleEditingBegan);
			this.TextField.EditingEnded += Lib.OSX.WeakSubscription.Weak.WeakHandler(this.HandleEditingEnded);
			this.TextField.Changed +=  Lib.OSX.WeakSubscription.Weak.WeakHandler( this.HandleTextChanged);
			// Routes the field's key commands here first; other commands reach the caller through
			// the DoCommandBySelector property.
			this.TextField.DoCommandBySelector = this.TextFieldControlCommand;

			this.TableView.Source = _tableViewSource = new TableViewDataSource (this);
			this.TableView.ExtendsDelegate = _tableViewSource;

			this.Source = new NullDataSource ();
		}

		public bool Enabled { get; set;}

		public NSTextField TextField { get; private set; }

		public NSPanel PanelPopup { get; private set; }
		public CATableView TableView { get; set; }
		public int RowsVisible { get; set; }

		public ICAComboboxDataSource Source
		{
			get
			{
				return this._tableViewSource.Source;
			}
			set
			{
				// Null is replaced by an empty source, so the code below never has to check Source
				// for null.
				var source = value ?? new NullDataSource ();

				this._tableViewSource.Source = source;
				this.TableView.ReloadData ();
			}
		}

		public event EventHandler Changed
		{
			add 
			{ 
				this.TextField.Changed += value; 
			}
			remove
			{
				this.TextField.Changed -= value;
			}
		}

		public string Text
		{
			get 
			{ 
				return this.TextField.StringValue;
			}
			set
			{ 
				this.TextField.StringValue = value??string.Empty;
			}
		}

		public NSControlCommand DoCommandBySelector { get; set; }

		/// <summary>
		/// Up, down and Return are always consumed. Return while the popup is hidden does nothing
		/// but still returns true; every other selector is passed to DoCommandBySelector, or
		/// reported as unhandled if that is null.
		/// </summary>
		public bool TextFieldControlCommand (NSControl control, NSTextView textView, Selector commandSelector)
		{
			if (commandSelector == new Selector ("moveUp:")) {
				this.OnUpDownPressed (true);
				return true;
			} else if (commandSelector == new Selector ("moveDown:")) {
				this.OnUpDownPressed (false);
				return true;
			} else if (commandSelector == new Selector ("insertNewline:")) {

				if(!this.IsPopupShowing)
				{
					return true;
				}

				// LastSelectedRow is kept up to date by SelectionDidChange. A value of -1 is
				// ignored by ClickedOnRow's range check.
				var selectIndex = this._tableViewSource.LastSelectedRow;
				this.ClickedOnRow (selectIndex);
				return true;
			}

			if (this.DoCommandBySelector != null) {
				return this.DoCommandBySelector (control, textView, commandSelector);
			}

			return false;
		}

		/// <summary>
		/// If the popup was hidden, the key press only opens it and clamps the selection into range
		/// without moving it. Example with 5 rows: showing, index 4, down gives 5, which is clamped
		/// back to 4; no selection (-1) with up gives 0; hidden, index 2, down stays at 2.
		/// </summary>
		void OnUpDownPressed(bool isUp)
		{
			var isShowing = this.IsPopupShowing;
			if(!isShowing)
			{
				this.ShowPopup ();
			}
			else
			{
				this.PanelPopup.OrderFront (NSApplication.SharedApplication);
			}

			if (this.TableView.RowCount == 0) {
				return;
			}

			var index = this._tableViewSource.LastSelectedRow;
			if(isUp)
			{
				if(index<=0)
				{
					index = 0;
				}
				else if(isShowing && index>0)
				{
					index--;
				}
				if(index>=this.TableView.RowCount)
				{
					index = this.TableView.RowCount-1;
				}
			}
			else
			{
				if(index<0)
				{
					index = 0;
				}
				else if(isShowing && index<=this.TableView.RowCount-1)
				{
					index++;
				}
				if(index>=this.TableView.RowCount)
				{
					index = this.TableView.RowCount-1;
				}

			}

			if(index>=0 && index<this.TableView.RowCount)
			{
				this.TableView.SelectRow (index, false);
				this.TableView.ScrollRowToVisible (index);
			}
		}



		public void ReloadData ()
		{
			this.TableView.ReloadData ();
			this.AdjustWindow (true);
		}

		/// <summary>
		/// Places the panel in screen coordinates directly below the field. Example: RowHeight 17,
		/// 25 rows and RowsVisible 10 give 10 rows, so the panel is 180 high and its bottom edge
		/// sits 182 points below the field's bottom edge, leaving a 2-point gap.
		/// </summary>
		void AdjustWindow (bool adjustSelection)
		{
			var window = this.TextField.Window;
			if (window == null) {
				return;
			}

			if (adjustSelection) {
				var selectedIndex = this.Source.GetRow (this, this.TextField.StringValue);
				// The flag stays raised while the row matching the text is selected in code, so
				// DidClickedRow does not treat that selection as a click and commit it.
				this._tableViewSource.IgnoreSelectionChange = true;

				if (selectedIndex >= 0) {
					this.TableView.SelectRow (selectedIndex, false);
				} else {
					this.TableView.DeselectAll (this.TableView);
				}
				this.TableView.ScrollRowToVisible (selectedIndex);
				this._tableViewSource.IgnoreSelectionChange = false;
			}

			var frame = this.TextField.ConvertRectToView (this.TextField.Bounds, null);
			frame = window.ConvertRectToScreen (frame);

			// Null is acceptable here because this GetRowCount override never reads its table
			// argument.
			var rows = this._tableViewSource.GetRowCount (null);
			// At least one row is reserved, so an empty list still yields a visible panel.
			rows = Math.Max (1, Math.Min (rows, this.RowsVisible));

			var popHeight = (this.TableView.RowHeight + 1) * rows;
			var popFrame = new RectangleF (frame.Left, frame.Top - popHeight - 2, frame.Width, popHeight);
			var screenFrame = window.Screen.Frame;

			if (popFrame.Right > screenFrame.Right) {
				popFrame.X = screenFrame.Right - popFrame.Width;
			}
			if (popFrame.X < screenFrame.X) {
				popFrame.X = screenFrame.X;
			}

			// If the panel would extend below y = 0, it flips above the field instead.
			if (popFrame.Y < 0) {
				popFrame.Y = frame.Y + frame.Height;
			}

			// The frame is only set when it changed, since this runs on every keystroke.
			if (popFrame != this.PanelPopup.Frame) {
				this.PanelPopup.SetFrame (popFrame, true);
			}
		}

		/// <summary>
		/// Repositions the panel without touching the selection, then tells the source, which may
		/// refilter and call ReloadData.
		/// </summary>
		void HandleTextChanged (object sender, EventArgs e)
		{
			this.AdjustWindow (false);
			this.PanelPopup.OrderFront (NSApplication.SharedApplication);
			this.Source.Changed (this);
		}

		void HandleEditingEnded (object sender, EventArgs e)
		{
			this.HidePopup ();
		}

		void HandleEditingBegan (object sender, EventArgs e)
		{
			if (!this.Enabled) {
				return;
			}

			if (!this.IsPopupShowing) {
				this.ShowPopup ();
			}
			else
			{
				this.AdjustWindow (false);
				this.PanelPopup.OrderFront (NSApplication.SharedApplication);
			}		
		}

		public void ShowPopup ()
		{
			// The field must already be in a window, since Window is dereferenced here.
			this.TextField.Window.MakeFirstResponder (this.TextField);
			// The source is told before sizing so the row count it reports is the one used for the
			// panel height.
			this.Source.PopupWillShow (this);
			this.AdjustWindow (true);
			this.PanelPopup.IsVisible = true;
			this.PanelPopup.OrderFront (NSApplication.SharedApplication);
		}

		public void HidePopup ()
		{
			this.PanelPopup.IsVisible = false;

			this.Source.PopupDidHidden (this);
		}

		public void Toggle ()
		{
			if (this.IsPopupShowing) {
				this.HidePopup ();
			} else {
				this.ShowPopup ();
			}
		}

		public bool IsPopupShowing { get { return this.PanelPopup.IsVisible; } }

		/// <summary>
		/// A null text from the source becomes an empty field, but RowSelected still receives the
		/// null. The popup is hidden before the source is notified.
		/// </summary>
		public void ClickedOnRow (int row)
		{
			if (row < 0 || row >= this.TableView.RowCount) {
				return;
			}

			var text = this.Source.GetText (this, row);
			this.TextField.StringValue = text ?? string.Empty;
			this.HidePopup ();
			this.Source.RowSelected (this, text, row);
		}

		/// <summary>
		/// The observers listen to every window, and the handler filters by the field's current
		/// window. Disposing the old tokens first keeps repeated calls from stacking observers.
		/// </summary>
		public void TextFieldDidMovedToWindow ()
		{
			foreach (var token in this._windowNotificationTokens) {
				token.Dispose ();
			}

			this._windowNotificationTokens.Clear ();

			if (this.TextField.Window != null) {
				var b1 = NSWindow.Notifications.ObserveDidMove (this.HandleWindowPositionOrFrameChanged);
				var b2 = NSWindow.Notifications.ObserveWillMove (this.HandleWindowPositionOrFrameChanged);
				var b3 = NSWindow.Notifications.ObserveWillStartLiveResize (this.HandleWindowPositionOrFrameChanged);
				var b4 = NSWindow.Notifications.ObserveDidResize (this.HandleWindowPositionOrFrameChanged);
				this._windowNotificationTokens.AddRange (new[] { b1, b2, b3, b4 });
			}
		}

		void HandleWindowPositionOrFrameChanged (object sender, NSNotificationEventArgs e)
		{
			if (e.Notification.Object == this.TextField.Window) {
				this.HidePopup ();
			}
		}

		class MyWindowDelegate : NSWindowDelegate
		{
			public MyWindowDelegate()
			{
			}
		}
		/// <summary>
		/// Holds the manager through a WeakReference, so Manager returns null once the manager has
		/// been collected.
		/// </summary>
		class TableViewDataSource : NSTableViewSource, ICATableViewExtendsDelegate
		{
			WeakReference _weakManager;
			public TableViewDataSource (CAComboboxManager manager)
			{
				this._weakManager = new WeakReference (manager);
			}

			public ICAComboboxDataSource Source { get; set;}

			public bool IgnoreSelectionChange { get; set;}

			public CAComboboxManager Manager { get { return (CAComboboxManager)this._weakManager.Target;} }

			/// <summary>
			/// Starts at 0, the default int value, until the table first reports a selection.
			/// </summary>
			public int LastSelectedRow{ get; set;}

			public override int GetRowCount (NSTableView tableView)
			{
				if (this.Source == null) {
					return 0;
				}

				return this.Source.GetRowCount (this.Manager);
			}

			public override NSObject GetObjectValue (NSTableView tableView, NSTableColumn tableColumn, int row)
			{
				var text = this.Source.GetText (this.Manager, row) ?? string.Empty;
				return new NSString (text);
			}

			public override float GetRowHeight (NSTableView tableView, int row)
			{
				return tableView.RowHeight;
			}

			public override void SelectionDidChange (NSNotification notification)
			{
				this.LastSelectedRow = ((NSTableView)notification.Object).SelectedRow;
			}

			#region ICATableViewExtendsDelegate implementation

			public void DidClickedRow (CATableView table, int row)
			{
				// Set by AdjustWindow while it selects rows in code.
				if (this.IgnoreSelectionChange) {
					return;
				}

				if (row < 0 || row >= table.RowCount) {
					return;
				}

				this.Manager.ClickedOnRow (row);
			}

			#endregion
		}
	}

	/// <summary>
	/// An empty source with no rows and no text. GetRow returns -1, so AdjustWindow clears the
	/// selection.
	/// </summary>
	class NullDataSource : ICAComboboxDataSource
	{
		#region ICAComboboxDataSource implementation

		public NullDataSource ()
		{
		}

		public int GetRowCount (CAComboboxManager manager)
		{
			return 0;
		}

		public string GetText (CAComboboxManager manager, int row)
		{
			return null;
		}

		public void RowSelected (CAComboboxManager manager,string text, int row)
		{

		}

		public void Changed (CAComboboxManager manager)
		{

		}

		public int GetRow (CAComboboxManager manager, string text)
		{
			return -1;
		}

		public void PopupWillShow (CAComboboxManager manager)
		{
		}

		public void PopupDidHidden (CAComboboxManager manager)
		{
		}
		#endregion
	}
}
