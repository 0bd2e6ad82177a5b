/*
 * Lets listeners see each key press in the text field and block its normal key handling by setting
 * Handled, and prints the commit selector's name after editing is committed.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace Lib.OSX
{
	[Register("CATextField")]
	public class CATextField : NSTextField
	{
		/// <summary>
		/// One args object is reused for every key press; Setup clears Handled before each event.
		/// </summary>
		private readonly KeyDownEventArgs _keydownEventArgs = new KeyDownEventArgs ();
		
		public CATextField (IntPtr ptr): base (ptr)
		{
			this.Initalize ();
		}

		public CATextField ()
		{
			this.Initalize ();
		}

		public event EventHandler<KeyDownEventArgs> OnKeyDown;

		void Initalize ()
		{

		}

		public override void KeyDown (NSEvent theEvent)
		{
			// Copying the event to a local keeps the null check and the call on the same handler
			// list.
			var keydown = this.OnKeyDown;
			if (keydown != null) {
				keydown (this, this._keydownEventArgs.Setup (theEvent));
			}

			// The base key handling is skipped only when a handler exists and set Handled during
			// this press.
			if (keydown != null && this._keydownEventArgs.Handled) {
				return;
			}

			base.KeyDown (theEvent);
		}

		public override void CommitEditing (NSObject objDelegate, Selector didCommitSelector, IntPtr contextInfo)
		{
			base.CommitEditing (objDelegate, didCommitSelector, contextInfo);
			Console.WriteLine (didCommitSelector.Name);
		}
	}
}
