using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX.AppCore
{
	/// <summary>
	/// A row of page tabs, one per PageItem, the current one shown on. Every change of Index, by
	/// code or by a click, is first offered to ShouldChangeToPageIndex(oldIndex, newIndex) and then
	/// raises PageChanged.
	/// </summary>
	[Register("CAPageControl")]
	public class CAPageControl : CAView
	{
		private IList<PageItem> _pageItems = new PageItem[0];
		private NSButton[] _buttons = new NSButton[0];
		private int _index;

		public CAPageControl()
		{
			Initialize();
		}

		public CAPageControl(RectangleF frame) : base(frame)
		{
			Initialize();
		}

		public CAPageControl(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public CAPageControl(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{
			AutoresizesSubviews = false;
		}

		public event EventHandler PageChanged;

		/// <summary>
		/// Asked with the current and the wanted index before a change; false keeps the page. Null
		/// allows every change.
		/// </summary>
		public Func<int, int, bool> ShouldChangeToPageIndex { get; set; }

		/// <summary>
		/// Setting the items rebuilds the tabs and brings Index into the new range without asking
		/// or raising PageChanged.
		/// </summary>
		public IList<PageItem> PageItems
		{
			get { return _pageItems; }
			set {
				_pageItems = value ?? new PageItem[0];
				_index = Math.Max(0, Math.Min(_index, _pageItems.Count - 1));
				BuildButtons();
			}
		}

		public int Count
		{
			get { return _pageItems.Count; }
		}

		/// <summary>
		/// An index outside the pages, or the current one, changes nothing.
		/// </summary>
		public int Index
		{
			get { return _index; }
			set { ChangeToPageIndex(value); }
		}

		public NSButton[] PageButtons
		{
			get { return _buttons; }
		}

		public void GoNext()
		{
			ChangeToPageIndex(_index + 1);
		}

		public void GoBack()
		{
			ChangeToPageIndex(_index - 1);
		}

		private bool ChangeToPageIndex(int newIndex)
		{
			if (newIndex < 0 || newIndex >= Count || newIndex == _index)
				return false;
			var should = ShouldChangeToPageIndex;
			if (should != null && !should(_index, newIndex))
				return false;
			_index = newIndex;
			SyncButtons();
			var handler = PageChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
			return true;
		}

		private void BuildButtons()
		{
			foreach (var button in _buttons) {
				button.Activated -= OnButtonActivated;
				button.RemoveFromSuperview();
			}
			_buttons = _pageItems.Select((item, i) => {
				var button = new NSButton { Tag = i, Bordered = false };
				button.SetButtonType(NSButtonType.PushOnPushOff);
				button.Activated += OnButtonActivated;
				AddSubview(button);
				return button;
			}).ToArray();
			SyncButtons();
			LayoutButtons();
		}

		private void SyncButtons()
		{
			for (int i = 0; i < _buttons.Length; i++) {
				var item = _pageItems[i];
				_buttons[i].Title = item == null ? string.Empty : item.Title ?? string.Empty;
				_buttons[i].Enabled = item != null && item.Enabled;
				_buttons[i].State = i == _index ? NSCellStateValue.On : NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// A click on a disabled tab never arrives; a refused change turns the tab back off.
		/// </summary>
		private void OnButtonActivated(object sender, EventArgs e)
		{
			var button = (NSButton)sender;
			if (!ChangeToPageIndex(button.Tag)) {
				SyncButtons();
			}
		}

		public override void SetFrameSize(SizeF newSize)
		{
			base.SetFrameSize(newSize);
			LayoutButtons();
		}

		public override void Layout()
		{
			base.Layout();
			LayoutButtons();
		}

		/// <summary>
		/// The tabs share the width equally.
		/// </summary>
		private void LayoutButtons()
		{
			if (_buttons.Length == 0)
				return;
			var bounds = Bounds;
			float width = bounds.Width / _buttons.Length;
			for (int i = 0; i < _buttons.Length; i++) {
				_buttons[i].Frame = new RectangleF(i * width, 0, width, bounds.Height);
			}
		}
	}
}
