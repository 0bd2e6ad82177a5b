/*
 * Keeps one lazily created instance that passes hints to the shared hint controller. A hint with a
 * document URL opens that document. Any other hint shows a modal on the given view's window with
 * its title, text and video link. A null hint does nothing.
 */
using MonoMac.AppKit;
using Lib.Common;
using Lib.OSX;

namespace App.RP.OSX
{
	public class HintUIHelper
	{
		static HintUIHelper _sharedInstance;

		HintUIHelper()
		{
		}

		public static HintUIHelper SharedInstance
		{
			get
			{
				if (_sharedInstance == null)
				{
					_sharedInstance = new HintUIHelper();
				}
				return _sharedInstance;
			}
		}

		public void ShowModal(NSView view, Hint hint)
		{
			if(hint != null)
			{
				if (hint.DocumentURL == null)
				{
					Lib.OSX.HintController.Shared.ShowModal(view.Window, Resources.Colors.APP_TINT, hint.Title, hint.Text, hint.VideURL);
				}
				else
				{
					Lib.OSX.HintController.Shared.ShowDocument(hint.DocumentURL);
				}
			}

		}
	}
}
