// Stand-in for MonoMac (Cocoa cannot run here): view-based table views that ask their source for rows,
// heights and views, keep the views in row views, reuse them by identifier and keep the selection.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.Foundation;

namespace MonoMac.AppKit
{
	/// <summary>
	/// Builds the views of every row on reload from either one combined source or a separate data
	/// source and delegate, lays the row views out top to bottom, pools their cell views by
	/// identifier for MakeView, and keeps a sorted selection that clicks change through the
	/// delegate and code changes directly.
	/// </summary>
	public delegate bool NSTableViewPredicate(NSTableView tableView);

	public class NSTableViewDataSource : NSObject
	{
		public virtual int GetRowCount(NSTableView tableView)
		{
			return 0;
		}

		public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			return null;
		}
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			return null;
		}

		public virtual float GetRowHeight(NSTableView tableView, int row)
		{
			return tableView.RowHeight;
		}

		public virtual bool ShouldSelectRow(NSTableView tableView, int row)
		{
			return true;
		}

		public virtual bool SelectionShouldChange(NSTableView tableView)
		{
			return true;
		}

		public virtual NSIndexSet GetSelectionIndexes(NSTableView tableView, NSIndexSet proposedSelectionIndexes)
		{
			return proposedSelectionIndexes;
		}

		public virtual void SelectionDidChange(NSNotification notification)
		{
		}
	}

	/// <summary>
	/// Data source and delegate in one object.
	/// </summary>
	public class NSTableViewSource : NSObject
	{
		public NSTableViewSource()
		{
		}

		public virtual int GetRowCount(NSTableView tableView)
		{
			return 0;
		}

		public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			return null;
		}

		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			return null;
		}

		public virtual float GetRowHeight(NSTableView tableView, int row)
		{
			return tableView.RowHeight;
		}

		public virtual bool ShouldSelectRow(NSTableView tableView, int row)
		{
			return true;
		}

		public virtual bool SelectionShouldChange(NSTableView tableView)
		{
			return true;
		}

		public virtual NSIndexSet GetSelectionIndexes(NSTableView tableView, NSIndexSet proposedSelectionIndexes)
		{
			return proposedSelectionIndexes;
		}

		public virtual void SelectionDidChange(NSNotification notification)
		{
		}
	}

	public class NSTableColumn : NSObject
	{
		public NSTableColumn()
		{
			Width = 100;
		}

		public NSTableColumn(string identifier) : this()
		{
			Identifier = identifier;
		}

		public virtual string Identifier { get; set; }

		public virtual string Title { get; set; }

		public virtual bool Hidden { get; set; }

		public virtual float Width { get; set; }

		public virtual NSTableView TableView { get; internal set; }
	}

	public class NSTableRowView : NSView
	{
		public NSTableRowView()
		{
		}

		public virtual bool Selected { get; set; }

		public virtual NSColor BackgroundColor { get; set; }
	}

	public class NSTableCellView : NSView
	{
		NSTextField _textField;

		public NSTableCellView()
		{
		}

		/// <summary>
		/// The connected text field, else the first text field among the subviews.
		/// </summary>
		public virtual NSTextField TextField
		{
			// Falls back to the first text field among the subviews when none is set; Cocoa's
			// TextField is only the connected outlet and gives null when it is not connected.
			get { return _textField ?? Subviews.OfType<NSTextField>().FirstOrDefault(); }
			set { _textField = value; }
		}

		public virtual NSImageView ImageView { get; set; }

		public virtual NSObject ObjectValue { get; set; }
	}

	public class NSTableView : NSControl
	{
		sealed class Row
		{
			public NSTableRowView View;
			public NSView[] Cells;
			public float Top;
			public float Height;
		}

		readonly List<NSTableColumn> _columns = new List<NSTableColumn>();
		readonly List<Row> _rows = new List<Row>();
		readonly Dictionary<string, List<NSView>> _reusePool = new Dictionary<string, List<NSView>>();
		readonly Dictionary<string, Func<NSObject, NSView>> _prototypes = new Dictionary<string, Func<NSObject, NSView>>();
		readonly SortedSet<int> _selection = new SortedSet<int>();
		NSTableViewSource _source;
		NSTableViewDataSource _dataSource;
		NSTableViewDelegate _delegate;
		bool _sourceIsData;
		bool _sourceIsDelegate;
		bool _needsReload;
		NSTableColumn _implicitColumn;

		public NSTableView()
		{
			Init();
		}

		public NSTableView(IntPtr handle) : base(handle)
		{
			Init();
		}

		public NSTableView(NSCoder coder) : base(coder)
		{
			Init();
		}

		public NSTableView(RectangleF frameRect) : base(frameRect)
		{
			Init();
		}

		void Init()
		{
			RowHeight = 17;
			AllowsEmptySelection = true;
		}

		public override bool IsFlipped
		{
			get { return true; }
		}

		#region sources

		public NSTableViewSource Source
		{
			get { return _source; }
			set
			{
				_source = value;
				_sourceIsData = _sourceIsDelegate = value != null;
				_needsReload = true;
			}
		}

		public NSTableViewDataSource DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				_sourceIsData = false;
				_needsReload = true;
			}
		}

		public NSTableViewDelegate Delegate
		{
			get { return _delegate; }
			set
			{
				_delegate = value;
				_sourceIsDelegate = false;
				_needsReload = true;
			}
		}

		public NSTableViewPredicate SelectionShouldChange { get; set; }

		public event EventHandler SelectionDidChange;

		int AskRowCount()
		{
			if (_sourceIsData)
			{
				return _source.GetRowCount(this);
			}
			return _dataSource != null ? _dataSource.GetRowCount(this) : 0;
		}

		NSObject AskObjectValue(NSTableColumn column, int row)
		{
			if (_sourceIsData)
			{
				return _source.GetObjectValue(this, column, row);
			}
			return _dataSource != null ? _dataSource.GetObjectValue(this, column, row) : null;
		}

		NSView AskView(NSTableColumn column, int row)
		{
			if (_sourceIsDelegate)
			{
				return _source.GetViewForItem(this, column, row);
			}
			return _delegate != null ? _delegate.GetViewForItem(this, column, row) : null;
		}

		float AskRowHeight(int row)
		{
			if (_sourceIsDelegate)
			{
				return _source.GetRowHeight(this, row);
			}
			return _delegate != null ? _delegate.GetRowHeight(this, row) : RowHeight;
		}

		bool AskShouldSelect(int row)
		{
			if (_sourceIsDelegate)
			{
				return _source.ShouldSelectRow(this, row);
			}
			return _delegate == null || _delegate.ShouldSelectRow(this, row);
		}

		bool AskSelectionShouldChange()
		{
			var predicate = SelectionShouldChange;
			if (predicate != null && !predicate(this))
			{
				return false;
			}
			if (_sourceIsDelegate)
			{
				return _source.SelectionShouldChange(this);
			}
			return _delegate == null || _delegate.SelectionShouldChange(this);
		}

		NSIndexSet AskSelectionIndexes(NSIndexSet proposed)
		{
			if (_sourceIsDelegate)
			{
				return _source.GetSelectionIndexes(this, proposed);
			}
			return _delegate != null ? _delegate.GetSelectionIndexes(this, proposed) : proposed;
		}

		#endregion

		#region columns

		public virtual NSTableColumn[] TableColumns()
		{
			return _columns.ToArray();
		}

		public virtual void AddColumn(NSTableColumn tableColumn)
		{
			tableColumn.TableView = this;
			_columns.Add(tableColumn);
			_needsReload = true;
		}

		/// <summary>
		/// A table without columns shows one unnamed column.
		/// </summary>
		List<NSTableColumn> ShownColumns()
		{
			if (_columns.Count == 0)
			{
				if (_implicitColumn == null)
				{
					_implicitColumn = new NSTableColumn(string.Empty) { TableView = this, Width = Math.Max(Frame.Width, 100) };
				}
				return new List<NSTableColumn> { _implicitColumn };
			}
			return _columns.Where(c => !c.Hidden).ToList();
		}

		#endregion

		#region rows and views

		public virtual float RowHeight { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }

		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }

		public virtual bool AllowsEmptySelection { get; set; }

		public virtual bool AllowsMultipleSelection { get; set; }

		public virtual int RowCount
		{
			get
			{
				EnsureLoaded();
				return _rows.Count;
			}
		}

		internal void EnsureLoaded()
		{
			if (_needsReload)
			{
				ReloadData();
			}
		}

		/// <summary>
		/// Asks the source again for every row; the views shown so far go to the reuse pool for MakeView.
		/// </summary>
		public virtual void ReloadData()
		{
			// Every row's views are made here at once, unlike Cocoa, which makes views only for
			// visible rows, so the source is asked for offscreen rows here and never while
			// scrolling.
			_needsReload = false;
			foreach (var row in _rows)
			{
				foreach (var cell in row.Cells)
				{
					if (cell == null)
					{
						continue;
					}
					cell.RemoveFromSuperview();
					if (!string.IsNullOrEmpty(cell.Identifier))
					{
						List<NSView> pool;
						if (!_reusePool.TryGetValue(cell.Identifier, out pool))
						{
							_reusePool[cell.Identifier] = pool = new List<NSView>();
						}
						pool.Add(cell);
					}
				}
				row.View.RemoveFromSuperview();
			}
			_rows.Clear();
			var count = AskRowCount();
			var columns = ShownColumns();
			for (var i = 0; i < count; i++)
			{
				var row = new Row { View = new NSTableRowView(), Cells = new NSView[columns.Count] };
				_rows.Add(row);
				for (var c = 0; c < columns.Count; c++)
				{
					var view = AskView(columns[c], i);
					if (view == null)
					{
						var value = AskObjectValue(columns[c], i);
						if (value != null)
						{
							var label = new NSTextField { Editable = false, Bezeled = false, StringValue = value.ToString() };
							view = new NSTableCellView { ObjectValue = value };
							view.AddSubview(label);
						}
					}
					row.Cells[c] = view;
					if (view != null)
					{
						row.View.AddSubview(view);
					}
				}
				AddSubview(row.View);
			}
			_selection.RemoveWhere(r => r >= count);
			LayoutRows();
		}

		void LayoutRows()
		{
			var columns = ShownColumns();
			var width = Math.Max(Frame.Width, columns.Sum(c => c.Width));
			float top = 0;
			for (var i = 0; i < _rows.Count; i++)
			{
				var row = _rows[i];
				row.Top = top;
				row.Height = AskRowHeight(i);
				row.View.Frame = new RectangleF(0, top, width, row.Height);
				row.View.Selected = _selection.Contains(i);
				float x = 0;
				for (var c = 0; c < row.Cells.Length; c++)
				{
					var w = c < columns.Count ? columns[c].Width : 0;
					if (row.Cells[c] != null)
					{
						row.Cells[c].Frame = new RectangleF(x, 0, c == row.Cells.Length - 1 ? Math.Max(w, width - x) : w, row.Height);
					}
					x += w;
				}
				top += row.Height;
			}
			var frame = Frame;
			if (frame.Height < top || frame.Width < width)
			{
				base.Frame = new RectangleF(frame.X, frame.Y, width, Math.Max(frame.Height, top));
			}
		}

		public virtual void NoteHeightOfRowsWithIndexesChanged(NSIndexSet indexSet)
		{
			// The index set is ignored: every row's height is asked again and all rows are laid
			// out.
			EnsureLoaded();
			LayoutRows();
		}

		/// <summary>
		/// A recycled view with the identifier, else a fresh copy of the nib's prototype, else null.
		/// </summary>
		public virtual NSView MakeView(string identifier, NSObject owner)
		{
			if (identifier == null)
			{
				return null;
			}
			List<NSView> pool;
			if (_reusePool.TryGetValue(identifier, out pool) && pool.Count > 0)
			{
				var view = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				return view;
			}
			Func<NSObject, NSView> prototype;
			if (_prototypes.TryGetValue(identifier, out prototype))
			{
				var view = prototype(owner);
				if (view != null)
				{
					view.Identifier = identifier;
				}
				return view;
			}
			return null;
		}

		internal void RegisterPrototype(string identifier, Func<NSObject, NSView> make)
		{
			_prototypes[identifier] = make;
		}

		public virtual NSView GetView(int column, int row, bool makeIfNecessary)
		{
			EnsureLoaded();
			// makeIfNecessary is ignored; any row in range has a view here, where Cocoa gives null
			// for a row not shown when it is false.
			if (row < 0 || row >= _rows.Count || column < 0 || column >= _rows[row].Cells.Length)
			{
				return null;
			}
			return _rows[row].Cells[column];
		}

		public virtual NSTableRowView GetRowView(int row, bool makeIfNecessary)
		{
			EnsureLoaded();
			return row >= 0 && row < _rows.Count ? _rows[row].View : null;
		}

		/// <summary>
		/// The row under a point in the table's (flipped) coordinates, or -1.
		/// </summary>
		public virtual int GetRow(PointF point)
		{
			EnsureLoaded();
			if (point.X < 0 || point.X > Frame.Width)
			{
				return -1;
			}
			return _rows.FindIndex(r => point.Y >= r.Top && point.Y < r.Top + r.Height);
		}

		public virtual RectangleF RectForRow(int row)
		{
			EnsureLoaded();
			return row >= 0 && row < _rows.Count ? new RectangleF(0, _rows[row].Top, Frame.Width, _rows[row].Height) : RectangleF.Empty;
		}

		public virtual void ScrollRowToVisible(int row)
		{
			// Always moves the row's top to the origin, even when the row is already visible;
			// Cocoa scrolls only as far as needed.
			if (row >= 0 && row < _rows.Count)
			{
				ScrollPoint(new PointF(0, _rows[row].Top));
			}
		}

		public override void Layout()
		{
			EnsureLoaded();
			base.Layout();
		}

		#endregion

		#region selection

		public virtual int SelectedRow
		{
			get
			{
				EnsureLoaded();
				// Gives the lowest selected index; Cocoa gives the last row selected or added to
				// the selection.
				return _selection.Count == 0 ? -1 : _selection.Min;
			}
		}

		/// <summary>
		/// Selects as code does it (no delegate is asked); SelectionDidChange follows a change.
		/// </summary>
		public void SelectRow(int row, bool byExtendingSelection)
		{
			EnsureLoaded();
			var rows = byExtendingSelection ? _selection.Concat(new[] { row }) : new[] { row };
			SetSelection(rows.Where(r => r >= 0 && r < _rows.Count));
		}

		public virtual void DeselectRow(int row)
		{
			SetSelection(_selection.Where(r => r != row));
		}

		public virtual void DeselectAll(NSObject sender)
		{
			SetSelection(new int[0]);
		}

		void SetSelection(IEnumerable<int> rows)
		{
			var next = new SortedSet<int>(rows);
			if (next.SetEquals(_selection))
			{
				return;
			}
			_selection.Clear();
			_selection.UnionWith(next);
			for (var i = 0; i < _rows.Count; i++)
			{
				_rows[i].View.Selected = _selection.Contains(i);
			}
			var notification = NSNotification.FromName("NSTableViewSelectionDidChangeNotification", this);
			if (_sourceIsDelegate)
			{
				_source.SelectionDidChange(notification);
			}
			else if (_delegate != null)
			{
				_delegate.SelectionDidChange(notification);
			}
			var handler = SelectionDidChange;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A click on a row as the user makes it: the delegate may refuse or change the selection; then the action is sent.
		/// </summary>
		internal void UserSelectRow(int row)
		{
			if (!Enabled || !AskSelectionShouldChange())
			{
				return;
			}
			if (row >= 0 && !AskShouldSelect(row))
			{
				return;
			}
			var proposed = row >= 0 ? new NSIndexSet(row) : new NSIndexSet();
			var chosen = AskSelectionIndexes(proposed) ?? proposed;
			if (chosen.Count == 0 && !AllowsEmptySelection)
			{
				return;
			}
			SetSelection(chosen.Select(i => (int)i).Where(r => r < _rows.Count));
			SendAction(Action, Target);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			// Modifier keys are not read, so a click always replaces the selection with one row,
			// where Cocoa extends it with Shift or Command when multiple selection is allowed.
			var point = ConvertPointFromView(theEvent.LocationInWindow, null);
			UserSelectRow(GetRow(point));
		}

		#endregion
	}

	/// <summary>
	/// Adds nothing to the table view: no items, expansion or outline data source, unlike Cocoa's
	/// outline view.
	/// </summary>
	public class NSOutlineView : NSTableView
	{
		public NSOutlineView()
		{
		}
	}
}
