/*
 * A lazily created single instance owns one PopupTextViewController and shows hint titles and
 * texts in it, so all hints reuse the same popup. ShowDocument opens a hint's web address in the
 * browser or its file in the default application.
 */
using System;
using System.IO;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.Common;

namespace Lib.OSX
{
	public class HintController
	{
		private static HintController _shared;
		private PopupTextViewController _popupController;
		private HintController(){
			_popupController = new PopupTextViewController ();
		}

		public static HintController Shared{
			// Created on first access; every later call returns the same instance and its popup
			// controller.
			get{ if (_shared == null) {
					_shared = new HintController ();
				}
				return _shared; }
		}

		public void ShowModal(NSWindow window, NSColor headColor, string title, string text, string videoUrl){
			_popupController.ShowAsync (window, headColor, title, text, false, false);
		}

		public void ShowModal(NSWindow window, NSColor headColor, Hint hint){
			ShowModal (window, headColor, hint.Title, hint.Text, hint.VideURL);
		}

		public void ShowModal(NSWindow window, NSColor headColor, Hint[] hints){
			// Only the first hint in the array is shown. An empty array throws
			// IndexOutOfRangeException.
			ShowModal (window, headColor, hints [0]);
		}

		/// <summary>
		/// A web address opens in the browser; a file path, absolute or relative to the
		/// application's resources, opens in its application.
		/// </summary>
		public void ShowDocument(String relativedDocumentPath){
			if (string.IsNullOrWhiteSpace (relativedDocumentPath))
				return;
			Uri uri;
			// A string that parses as an absolute, non-file URI, such as an http address, goes to
			// the workspace. File URIs and strings that do not parse fall through to the path
			// handling below.
			if (Uri.TryCreate (relativedDocumentPath, UriKind.Absolute, out uri) && !uri.IsFile) {
				NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (relativedDocumentPath));
				return;
			}
			var path = Path.IsPathRooted (relativedDocumentPath)
				? relativedDocumentPath
				: NSBundle.MainBundle.PathForResource (relativedDocumentPath, null);
			if (path != null) {
				PlatformUtils.Open (path);
			}
		}
	}
}
