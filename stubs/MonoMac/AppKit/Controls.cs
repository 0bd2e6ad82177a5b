// Stand-in for MonoMac (Cocoa cannot run here): cells and controls keep their values, raise their
// events and send target/action. User input comes from a driver (PerformClick, TextDidChange, ...).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace MonoMac.AppKit
{
	public delegate bool NSControlCommand(NSControl control, NSTextView textView, Selector commandSelector);

	public delegate bool NSTextPredicate(NSText textObject);

	public class NSCell : NSObject
	{
		public NSCell()
		{
			Enabled = true;
		}

		public NSCell(string aString) : this()
		{
			StringValue = aString;
		}

		/// <summary>
		/// A cell made without a string gives null here, which NSControl.StringValue turns into an
		/// empty string; Cocoa's own cells give an empty string instead of nil.
		/// </summary>
		public virtual string StringValue { get; set; }

		public virtual string Title
		{
			get { return StringValue; }
			set { StringValue = value; }
		}

		public virtual bool Enabled { get; set; }

		public virtual bool Highlighted { get; set; }

		public virtual NSCellStateValue State { get; set; }

		public virtual int Tag { get; set; }

		public virtual NSTextAlignment Alignment { get; set; }

		public virtual NSLineBreakMode LineBreakMode { get; set; }

		public virtual string PlaceholderString { get; set; }

		public virtual bool TruncatesLastVisibleLine { get; set; }

		public virtual bool UsesSingleLineMode { get; set; }

		public virtual bool Wraps { get; set; }

		public virtual NSFont Font { get; set; }

		/// <summary>
		/// An estimate of the text's size from the font size; nothing is laid out.
		/// </summary>
		public virtual SizeF CellSizeForBounds(RectangleF bounds)
		{
			var text = Title ?? string.Empty;
			var pointSize = Font != null ? Font.PointSize : 13f;
			var width = text.Length * pointSize * 0.55f + 6f;
			var height = pointSize * 1.25f + 4f;
			if (Wraps && bounds.Width > 0 && width > bounds.Width)
			{
				var lines = (float)Math.Ceiling(width / bounds.Width);
				return new SizeF(bounds.Width, height * lines);
			}
			return new SizeF(width, height);
		}
	}

	public class NSActionCell : NSCell
	{
		public virtual Selector Action { get; set; }

		public virtual NSObject Target { get; set; }
	}

	public class NSTextFieldCell : NSActionCell
	{
	}

	public class NSButtonCell : NSActionCell
	{
		public NSButtonCell()
		{
			ButtonType = NSButtonType.MomentaryPushIn;
		}

		internal NSButtonType ButtonType { get; set; }

		public virtual NSImageScale ImageScale { get; set; }

		public virtual NSImage Image { get; set; }

		public virtual void SetButtonType(NSButtonType aType)
		{
			ButtonType = aType;
		}

		/// <summary>
		/// Toggle, switch and radio cells change state when clicked.
		/// </summary>
		internal void Toggle()
		{
			switch (ButtonType)
			{
				case NSButtonType.PushOnPushOff:
				case NSButtonType.Toggle:
				case NSButtonType.Switch:
					State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
					break;
				case NSButtonType.Radio:
					State = NSCellStateValue.On;
					break;
			}
		}
	}

	public class NSDatePickerCell : NSActionCell
	{
		public virtual NSDatePickerElementFlags DatePickerElements { get; set; }

		public virtual NSDatePickerStyle DatePickerStyle { get; set; }
	}

	public class NSControl : NSView
	{
		NSCell _cell;
		Selector _action;
		NSObject _target;

		public NSControl()
		{
		}

		public NSControl(IntPtr handle) : base(handle)
		{
		}

		public NSControl(NSCoder coder) : base(coder)
		{
		}

		public NSControl(RectangleF frameRect) : base(frameRect)
		{
		}

		internal virtual NSCell MakeCell()
		{
			return new NSActionCell();
		}

		public virtual NSCell Cell
		{
			get { return _cell ?? (_cell = MakeCell()); }
			set { _cell = value; }
		}

		public virtual bool Enabled
		{
			get { return Cell.Enabled; }
			set { Cell.Enabled = value; }
		}

		public virtual string StringValue
		{
			get { return Cell.StringValue ?? string.Empty; }
			set { Cell.StringValue = value; }
		}

		/// <summary>
		/// Setting this keeps only the plain text, and getting it rebuilds the string with the
		/// control's font alone, so any other attributes that were set are lost; Cocoa keeps the
		/// attributed string's attributes.
		/// </summary>
		public virtual NSAttributedString AttributedStringValue
		{
			get { return new NSAttributedString(StringValue, Font); }
			set { StringValue = value == null ? string.Empty : value.Value; }
		}

		public virtual int IntValue
		{
			get { return (int)ParseLeadingNumber(StringValue); }
			set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double DoubleValue
		{
			get { return ParseLeadingNumber(StringValue); }
			set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
		}

		static double ParseLeadingNumber(string text)
		{
			text = (text ?? string.Empty).Trim();
			var end = 0;
			while (end < text.Length && (char.IsDigit(text[end]) || text[end] == '.' || ((text[end] == '-' || text[end] == '+') && end == 0)))
			{
				end++;
			}
			double value;
			return double.TryParse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public virtual int Tag
		{
			get { return Cell.Tag; }
			set { Cell.Tag = value; }
		}

		public virtual NSTextAlignment Alignment
		{
			get { return Cell.Alignment; }
			set { Cell.Alignment = value; }
		}

		public virtual NSFont Font
		{
			get { return Cell.Font; }
			set { Cell.Font = value; }
		}

		public virtual Selector Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public virtual NSObject Target
		{
			get { return _target; }
			set { _target = value; }
		}

		/// <summary>
		/// In this stub, Activated and Action/Target work side by side: SendAction sends the
		/// selector and also raises the event. In MonoMac, subscribing to Activated replaces the
		/// control's Target and Action, so only the event handler would run.
		/// </summary>
		public event EventHandler Activated;

		/// <summary>
		/// The window's field editor while this control is its first responder.
		/// </summary>
		public virtual NSText CurrentEditor
		{
			get { return Window != null && Window.FirstResponder == this ? Window.FieldEditor : null; }
		}

		public virtual void SizeToFit()
		{
			var size = Cell.CellSizeForBounds(new RectangleF(0, 0, float.MaxValue, float.MaxValue));
			SetFrameSize(size);
		}

		/// <summary>
		/// A click as the user makes it: nothing when disabled, else the action (Action, Target) is sent.
		/// </summary>
		public virtual void PerformClick(NSObject sender)
		{
			if (!Enabled)
			{
				return;
			}
			WillSendAction();
			SendAction(Action, Target);
		}

		internal virtual void WillSendAction()
		{
		}

		/// <summary>
		/// Sends the selector to the target (or up the responder chain when the target is null), then raises Activated.
		/// </summary>
		public virtual bool SendAction(Selector theAction, NSObject theTarget)
		{
			var sent = false;
			if (theAction != null)
			{
				sent = NSApplication.SharedApplication.SendAction(theAction, theTarget, this);
			}
			var handler = Activated;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
				sent = true;
			}
			return sent;
		}

		/// <summary>
		/// A press as AppKit's own tracking does it, released where it was pressed: the action stored
		/// in the control itself (not an overriding Action/Target) is sent.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			NSApplication.SharedApplication.CurrentEvent = theEvent;
			if (!Enabled)
			{
				return;
			}
			WillSendAction();
			SendAction(_action, _target);
		}
	}

	public class NSTextField : NSControl
	{
		bool _editing;

		public NSTextField()
		{
			Init();
		}

		public NSTextField(IntPtr handle) : base(handle)
		{
			Init();
		}

		public NSTextField(NSCoder coder) : base(coder)
		{
			Init();
		}

		public NSTextField(RectangleF frameRect) : base(frameRect)
		{
			Init();
		}

		void Init()
		{
			Editable = true;
			Selectable = true;
			Bezeled = true;
			DrawsBackground = true;
		}

		internal override NSCell MakeCell()
		{
			return new NSTextFieldCell();
		}

		/// <summary>
		/// A click in an editable or selectable field makes it the window's first responder (no action is sent).
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			if (Enabled && (Editable || Selectable) && Window != null)
			{
				Window.MakeFirstResponder(this);
			}
		}

		public virtual bool Editable { get; set; }

		public virtual bool Selectable { get; set; }

		public virtual bool Bezeled { get; set; }

		public virtual bool Bordered { get; set; }

		public virtual bool DrawsBackground { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual NSColor TextColor { get; set; }

		public virtual NSTextFieldBezelStyle BezelStyle { get; set; }

		public virtual string PlaceholderString
		{
			get { return Cell.PlaceholderString; }
			set { Cell.PlaceholderString = value; }
		}

		public NSControlCommand DoCommandBySelector { get; set; }

		public event EventHandler Changed;

		public event EventHandler EditingBegan;

		public event EventHandler EditingEnded;

		internal bool IsEditing
		{
			get { return _editing; }
		}

		/// <summary>
		/// The user starts typing into the field (raises EditingBegan).
		/// </summary>
		public virtual void TextDidBeginEditing(NSNotification notification)
		{
			_editing = true;
			var handler = EditingBegan;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The user changed the text (raises Changed; begins editing first if it had not begun).
		/// </summary>
		public virtual void TextDidChange(NSNotification notification)
		{
			if (!_editing)
			{
				TextDidBeginEditing(notification);
			}
			var handler = Changed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The user left the field (raises EditingEnded).
		/// </summary>
		public virtual void TextDidEndEditing(NSNotification notification)
		{
			_editing = false;
			var handler = EditingEnded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A key command as the field editor passes it on: the DoCommandBySelector handler first;
		/// an unhandled insertNewline: ends editing and sends the action.
		/// </summary>
		public virtual bool PerformKeyCommand(Selector commandSelector)
		{
			var handler = DoCommandBySelector;
			if (handler != null && handler(this, Window != null ? Window.FieldEditor as NSTextView : null, commandSelector))
			{
				return true;
			}
			if (commandSelector != null && commandSelector.Name == "insertNewline:")
			{
				if (_editing)
				{
					TextDidEndEditing(null);
				}
				SendAction(Action, Target);
				return true;
			}
			return false;
		}
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField()
		{
		}
	}

	public class NSComboBox : NSTextField
	{
		readonly List<NSObject> _items = new List<NSObject>();
		int _selectedIndex = -1;

		public NSComboBox()
		{
		}

		public event EventHandler SelectionChanged;

		public virtual int Count
		{
			get { return _items.Count; }
		}

		public virtual void Add(NSObject anObject)
		{
			_items.Add(anObject);
		}

		public virtual void RemoveAll()
		{
			_items.Clear();
			_selectedIndex = -1;
		}

		public virtual int SelectedIndex
		{
			get { return _selectedIndex; }
		}

		public virtual NSObject SelectedValue
		{
			get { return _selectedIndex >= 0 && _selectedIndex < _items.Count ? _items[_selectedIndex] : null; }
		}

		/// <summary>
		/// Selects the item, shows its text and raises SelectionChanged.
		/// </summary>
		public virtual void SelectItem(int index)
		{
			_selectedIndex = index >= 0 && index < _items.Count ? index : -1;
			if (_selectedIndex >= 0)
			{
				StringValue = _items[_selectedIndex].ToString();
			}
			var handler = SelectionChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	public class NSButton : NSControl
	{
		public NSButton()
		{
		}

		public NSButton(IntPtr handle) : base(handle)
		{
		}

		public NSButton(NSCoder coder) : base(coder)
		{
		}

		public NSButton(RectangleF frameRect) : base(frameRect)
		{
		}

		internal override NSCell MakeCell()
		{
			return new NSButtonCell();
		}

		public new NSButtonCell Cell
		{
			get { return (NSButtonCell)base.Cell; }
			set { base.Cell = value; }
		}

		public virtual string Title
		{
			get { return Cell.Title; }
			set { Cell.Title = value; }
		}

		/// <summary>
		/// Only the title text is stored, and every get builds a string with no attributes; Cocoa
		/// keeps the font, colour and other attributes given to the attributed title.
		/// </summary>
		public virtual NSAttributedString AttributedTitle
		{
			get { return new NSAttributedString(Cell.Title ?? string.Empty); }
			set { Cell.Title = value == null ? null : value.Value; }
		}

		public virtual NSCellStateValue State
		{
			get { return Cell.State; }
			set { Cell.State = value; }
		}

		public virtual NSImage Image
		{
			get { return Cell.Image; }
			set { Cell.Image = value; }
		}

		public virtual NSBezelStyle BezelStyle { get; set; }

		public virtual bool Bordered { get; set; }

		public virtual void SetButtonType(NSButtonType aType)
		{
			Cell.SetButtonType(aType);
		}

		internal override void WillSendAction()
		{
			Cell.Toggle();
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem(string title)
		{
			Title = title;
		}

		public virtual string Title { get; set; }

		public virtual int Tag { get; set; }
	}

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> _items = new List<NSMenuItem>();

		public NSMenu()
		{
		}

		public NSMenu(string title)
		{
			Title = title;
		}

		public static NSString DidSendActionNotification
		{
			get { return new NSString("NSMenuDidSendActionNotification"); }
		}

		internal NSPopUpButton Owner { get; set; }

		public virtual string Title { get; set; }

		public virtual int Count
		{
			get { return _items.Count; }
		}

		public virtual void AddItem(NSMenuItem newItem)
		{
			_items.Add(newItem);
		}

		public virtual void RemoveAllItems()
		{
			_items.Clear();
		}

		public virtual NSMenuItem ItemAt(int index)
		{
			return index >= 0 && index < _items.Count ? _items[index] : null;
		}

		/// <summary>
		/// The user picks the item: a pop-up selects it and sends its action; the menu then posts DidSendActionNotification.
		/// </summary>
		public virtual void PerformActionForItem(int index)
		{
			if (Owner != null)
			{
				Owner.SelectItem(index);
				Owner.SendAction(Owner.Action, Owner.Target);
			}
			NSNotificationCenter.DefaultCenter.PostNotification(NSNotification.FromName(DidSendActionNotification, this));
		}
	}

	public class NSPopUpButton : NSButton
	{
		NSMenu _menu;
		int _selected = -1;

		public NSPopUpButton()
		{
			Menu = new NSMenu();
		}

		public virtual NSMenu Menu
		{
			get { return _menu; }
			set
			{
				_menu = value;
				if (value != null)
				{
					value.Owner = this;
				}
			}
		}

		/// <summary>
		/// A title that is already in the menu is added again as a second item; Cocoa removes the
		/// existing item with that title before it adds the new one at the end.
		/// </summary>
		public virtual void AddItem(string title)
		{
			_menu.AddItem(new NSMenuItem(title));
			if (_selected < 0)
			{
				SelectItem(0);
			}
		}

		public virtual void AddItems(string[] itemTitles)
		{
			foreach (var title in itemTitles)
			{
				AddItem(title);
			}
		}

		public virtual void RemoveAllItems()
		{
			_menu.RemoveAllItems();
			_selected = -1;
		}

		public virtual void SelectItem(int index)
		{
			_selected = index >= 0 && index < _menu.Count ? index : -1;
		}

		public virtual int IndexOfSelectedItem
		{
			get { return _selected; }
		}

		public virtual string TitleOfSelectedItem
		{
			get { return _selected >= 0 ? _menu.ItemAt(_selected).Title : null; }
		}

		/// <summary>
		/// Setting the title is ignored here; Cocoa selects the item with that title on a pop-up,
		/// and adds an item with that title first if none has it.
		/// </summary>
		public override string Title
		{
			get { return TitleOfSelectedItem ?? string.Empty; }
			set { }
		}
	}

	public class NSImageView : NSControl
	{
		public NSImageView()
		{
		}

		public NSImageView(IntPtr handle) : base(handle)
		{
		}

		public NSImageView(NSCoder coder) : base(coder)
		{
		}

		public NSImageView(RectangleF frameRect) : base(frameRect)
		{
		}

		public virtual NSImage Image { get; set; }

		public virtual NSImageScale ImageScaling { get; set; }
	}

	public class NSDatePickerValidatorEventArgs : EventArgs
	{
		public NSDatePickerValidatorEventArgs(NSDate proposedDateValue)
		{
			ProposedDateValue = proposedDateValue;
		}

		public NSDate ProposedDateValue { get; set; }
	}

	public class NSDatePicker : NSControl
	{
		public NSDatePicker()
		{
			DateValue = NSDate.Now;
		}

		internal override NSCell MakeCell()
		{
			return new NSDatePickerCell();
		}

		public new virtual NSDatePickerCell Cell
		{
			get { return (NSDatePickerCell)base.Cell; }
		}

		public virtual NSDate DateValue { get; set; }

		public event EventHandler<NSDatePickerValidatorEventArgs> ValidateProposedDateValue;

		/// <summary>
		/// The user picks a date: the validators may change it, the result is kept and the action sent.
		/// </summary>
		public virtual void ProposeDateValue(NSDate date)
		{
			var args = new NSDatePickerValidatorEventArgs(date);
			var handler = ValidateProposedDateValue;
			if (handler != null)
			{
				handler(this, args);
			}
			DateValue = args.ProposedDateValue;
			SendAction(Action, Target);
		}
	}

	public class NSSlider : NSControl
	{
		public NSSlider()
		{
			MaxValue = 1;
		}

		public virtual double MinValue { get; set; }

		public virtual double MaxValue { get; set; }
	}

	public class NSSegmentedControl : NSControl
	{
		public NSSegmentedControl()
		{
			SelectedSegment = -1;
		}

		public virtual int SelectedSegment { get; set; }
	}

	public class NSMatrix : NSControl
	{
		readonly List<NSCell> _cells = new List<NSCell>();

		public NSMatrix()
		{
		}

		public virtual NSCell[] Cells
		{
			get { return _cells.ToArray(); }
		}

		internal void AddCell(NSCell cell)
		{
			_cells.Add(cell);
		}

		/// <summary>
		/// The user clicks a cell: radio cells turn the others off, then the action is sent.
		/// </summary>
		public virtual void SelectCell(NSCell aCell)
		{
			var button = aCell as NSButtonCell;
			if (button != null && button.ButtonType == NSButtonType.Radio)
			{
				foreach (var other in _cells.OfType<NSButtonCell>())
				{
					other.State = other == button ? NSCellStateValue.On : NSCellStateValue.Off;
				}
			}
			else if (button != null)
			{
				button.Toggle();
			}
			SendAction(Action, Target);
		}
	}

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicator()
		{
		}

		public virtual bool IsAnimating { get; private set; }

		public virtual void StartAnimation(NSObject sender)
		{
			IsAnimating = true;
		}

		public virtual void StopAnimation(NSObject sender)
		{
			IsAnimating = false;
		}
	}

	public class NSBox : NSView
	{
		public NSBox()
		{
		}

		public virtual string Title { get; set; }
	}

	public class NSText : NSView
	{
		bool _editing;

		public NSText()
		{
			Init();
		}

		public NSText(IntPtr handle) : base(handle)
		{
			Init();
		}

		public NSText(RectangleF frameRect) : base(frameRect)
		{
			Init();
		}

		void Init()
		{
			Value = string.Empty;
			Editable = true;
			Selectable = true;
		}

		public virtual string Value { get; set; }

		public virtual bool Editable { get; set; }

		public virtual bool Selectable { get; set; }

		public virtual NSTextAlignment Alignment { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual NSColor TextColor { get; set; }

		public virtual NSFont Font { get; set; }

		public virtual bool DrawsBackground { get; set; }

		public virtual NSRange SelectedRange { get; set; }

		public NSTextPredicate TextShouldBeginEditing { get; set; }

		public event EventHandler TextDidChange;

		public event EventHandler TextDidEndEditing;

		public virtual void AlignRight(NSObject sender)
		{
			Alignment = NSTextAlignment.Right;
		}

		/// <summary>
		/// The user typed: begins editing if allowed (TextShouldBeginEditing), then raises TextDidChange.
		/// Returns false when editing is refused.
		/// </summary>
		public virtual bool DidChangeText()
		{
			if (!_editing)
			{
				var should = TextShouldBeginEditing;
				if (!Editable || (should != null && !should(this)))
				{
					return false;
				}
				_editing = true;
			}
			var handler = TextDidChange;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			return true;
		}

		/// <summary>
		/// Ends the editing begun by DidChangeText (raises TextDidEndEditing).
		/// </summary>
		public virtual void EndEditing()
		{
			if (!_editing)
			{
				return;
			}
			_editing = false;
			var handler = TextDidEndEditing;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	public class NSTextView : NSText
	{
		public NSTextView()
		{
		}

		public NSTextView(IntPtr handle) : base(handle)
		{
		}
	}

	public class NSScrollView : NSView
	{
		NSView _documentView;

		public NSScrollView()
		{
		}

		public NSScrollView(IntPtr handle) : base(handle)
		{
		}

		public NSScrollView(RectangleF frameRect) : base(frameRect)
		{
		}

		/// <summary>
		/// The document view is a subview of the scroll view (there is no clip view here).
		/// </summary>
		public virtual NSObject DocumentView
		{
			get { return _documentView; }
			set
			{
				if (_documentView != null && _documentView.Superview == this)
				{
					_documentView.RemoveFromSuperview();
				}
				_documentView = value as NSView;
				if (_documentView != null && _documentView.Superview != this)
				{
					AddSubview(_documentView);
				}
			}
		}

		internal PointF ScrolledTo { get; set; }

		public virtual bool AutohidesScrollers { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual NSBorderType BorderType { get; set; }

		public virtual bool HasHorizontalScroller { get; set; }

		public virtual bool HasVerticalScroller { get; set; }

		public virtual NSScrollerStyle ScrollerStyle { get; set; }

		public virtual bool DrawsBackground { get; set; }

		/// <summary>
		/// The offset moves by the event's deltas with no limit, so it can go past the document's
		/// edges or below zero; Cocoa keeps the scroll position within the document view.
		/// </summary>
		public override void ScrollWheel(NSEvent theEvent)
		{
			var p = ScrolledTo;
			ScrolledTo = new PointF(p.X - theEvent.ScrollingDeltaX, p.Y - theEvent.ScrollingDeltaY);
		}
	}
}
