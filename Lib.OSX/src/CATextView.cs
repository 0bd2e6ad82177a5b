/*
 * A text view that raises OnKeyDown before its default key handling; a handler can set Handled to
 * stop the base KeyDown. One args object is reused for every key press and reset by Setup, so
 * handlers must not keep it.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace Lib.OSX
{
	[Register("CATextView")]
	public class CATextView: NSTextView
	{
		private readonly KeyDownEventArgs _keydownEventArgs = new KeyDownEventArgs ();
		
		public CATextView (IntPtr ptr): base (ptr)
		{
		}

		public CATextView ()
		{

		}

		public event EventHandler<KeyDownEventArgs> OnKeyDown;

		public override void KeyDown (NSEvent theEvent)
		{
			var keydown = this.OnKeyDown;
			var args = this._keydownEventArgs.Setup (theEvent);
			if (keydown != null) {
				keydown (this, args);
			}

			if (this._keydownEventArgs.Handled) {
				return;
			}

			base.KeyDown (theEvent);
		}
	}

	public class KeyDownEventArgs : EventArgs
	{
		public KeyDownEventArgs ()
		{
		}

		public NSEvent TheEvent { get; private set;}
		public bool Handled { get; set;}

		internal KeyDownEventArgs Setup (NSEvent theEvent)
		{
			this.TheEvent = theEvent;
			this.Handled = false;
			return this;
		}
	}
}
