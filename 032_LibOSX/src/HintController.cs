using System;
using MonoMac.AppKit;
using Lib.Common;

namespace Lib.OSX
{
	/// <summary>
	/// Lazily created single instance sharing one popup controller for all hint pop-ups.
	/// </summary>
	public class HintController
	{
		private static HintController _shared;
		private PopupTextViewController _popupController;
		private HintController(){
			_popupController = new PopupTextViewController ();
		}

		public static HintController Shared{
			get{ if (_shared == null) {
					_shared = new HintController ();
				}
				return _shared; }
		}

		public void ShowModal(NSWindow window, NSColor headColor, string title, string text, string videoUrl){
			// The video URL is accepted but not passed on to the popup.
			_popupController.ShowAsync (window, headColor, title, text, false, false);
		}

		public void ShowModal(NSWindow window, NSColor headColor, Hint hint){
			ShowModal (window, headColor, hint.Title, hint.Text, hint.VideURL);
		}

		public void ShowModal(NSWindow window, NSColor headColor, Hint[] hints){
			// Only the first hint is shown; an empty array throws.
			ShowModal (window, headColor, hints [0]);
		}

		public void ShowDocument(String relativedDocumentPath){
		}
	}
}
