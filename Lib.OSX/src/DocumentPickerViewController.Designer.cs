using MonoMac.Foundation;
using System.CodeDom.Compiler;

namespace Lib.OSX
{
	partial class DocumentPickerViewController
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		Lib.OSX.AppCore.CAButton ButtonBack { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		Lib.OSX.AppCore.CAButton ButtonRemove { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextField TextFieldTitle { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.WebKit.WebView WebView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		Lib.OSX.AppCore.CABackgroundColorView viewHeader { get; set; }

		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
			if (ButtonBack != null) {
				ButtonBack.Dispose ();
				ButtonBack = null;
			}

			if (ButtonRemove != null) {
				ButtonRemove.Dispose ();
				ButtonRemove = null;
			}

			if (TextFieldTitle != null) {
				TextFieldTitle.Dispose ();
				TextFieldTitle = null;
			}

			if (WebView != null) {
				WebView.Dispose ();
				WebView = null;
			}

			if (viewHeader != null) {
				viewHeader.Dispose ();
				viewHeader = null;
			}
		}
	}
}
