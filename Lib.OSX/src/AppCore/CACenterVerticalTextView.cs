/*
 * An NSTextView whose Layout override only calls the base implementation.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX.AppCore
{
	public class CACenterVerticalTextView : NSTextView
	{
		public CACenterVerticalTextView()
		{
		}
		public CACenterVerticalTextView(IntPtr ptr):base(ptr)
		{
		}

		public override void Layout ()
		{
			base.Layout();
		}
	}
}
